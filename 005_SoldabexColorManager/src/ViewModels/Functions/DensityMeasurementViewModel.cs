/*
 * Shows density readings accumulated in the shared WorkContext.LatestData list. DensityData reads
 * the newest sample in the chosen density colour, and LatestC through LatestK each find the newest
 * sample whose automatically detected channel matches. Every value is computed on demand rather
 * than stored, so adding a sample or changing the colour or paper only needs a refresh of all
 * bindings. When paper-white basing is on and no paper exists, nothing is shown and new readings
 * are dropped.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.Density;
using Soldabex.DataCore;
using Soldabex.LanguageTrans;
using static Soldabex.LanguageTrans.S;
using System.Linq;
using Soldabex.DataCore.Data;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(DensityMeasurementViewModel), Icon = "PackIconMaterial,Checkerboard")]
    [FunctionSetting(typeof(DensityMeasurementSetting))]
    internal sealed class DensityMeasurementViewModel : WhiteBaseCustomizableFunctionViewModel<DensityMeasurementSetting>,
                                                 IHandleMeasurement,
                                                 IHandle<DensityColorChangedMessage>,
                                                 IHandle<PaperWhiteBaseChangedMessage>,
                                                 IHandle<MeasurementResultMessage>
    {
        //构造函数
        public DensityMeasurementViewModel()
        {
            // This evaluator returns a sample's detected density channel as a string;
            // getDensityColor calls it for each sample searched.
            _densityColorEvaluator = SampleProperties.GetPropertyInfo("Density_AutoColor").Evaluate;
        }

        bool _isShowLatest;

        public override string DisplayName
        {
            get { return _("DensityMeasurementViewModel"); }
        }


        //LatestC是C的最后一个， LatestM是M的最后一个, LatestY是Y的最后一个，LatestK是K的最后一个
        public DensityModel DensityData
        {
            // The value is rebuilt on every get from the last element of LatestData, so it follows
            // the list without a stored copy.
            get { return GetDensityData(WorkContext.LatestData.LastOrDefault(), Setting.DensityColor); }
        }

        /// <summary>
        /// Returns null when there is no sample or when a required paper white is missing.
        /// Otherwise it reads the density relative to the paper, or absolute when basing is off.
        /// </summary>
        private DensityModel GetDensityData(ISample sample, DensityColor densityColor)
        {
            if (sample == null || (IsPaperWhiteBase && WorkContext.PaperWhite == null))
                return null;

            if (IsPaperWhiteBase)
                return new DensityModel(ColorSetting, sample, WorkContext.PaperWhite) { DensityColor = densityColor };
            else
                return new DensityModel(ColorSetting, sample, null) { DensityColor = densityColor };
        }

        public string DensityColor => DensityData?.DensityLabel;

        private readonly EvaluateSampleProperty _densityColorEvaluator;
        private string getDensityColor(ISample sample)
        {
            // The evaluator receives ColorSetting under both keys, and the paper only when basing
            // is on, so detection matches how the page reads densities.
            var vars = new Dictionary<string, object>()
            {
                { "ColorSetting" ,ColorSetting},
                { "DensitySetting",ColorSetting},
            };

            var paperWhite = IsPaperWhiteBase ? WorkContext.PaperWhite : null;

            return _densityColorEvaluator(vars, sample, null, paperWhite) as string;
        }

        private DensityModel getLastSample(DensityColor densityColor)
        {

            // A sample matches only when the evaluator's string equals this enum name exactly; any
            // other string, or null, leaves the sample unmatched.
            string targetDensityColor = densityColor.ToString();
            // Searches from the end for the newest sample whose detected channel matches, and reads
            // it in that channel.
            return GetDensityData(WorkContext.LatestData.FindLast(x => getDensityColor(x) == targetDensityColor), densityColor);
        }

        /// <summary>
        /// Each getter rescans LatestData from the end and evaluates samples until one matches, so
        /// the cost grows with the list.
        /// </summary>
        public DensityModel LatestC => getLastSample(Soldabex.Density.DensityColor.C);
        public DensityModel LatestM => getLastSample(Soldabex.Density.DensityColor.M);
        public DensityModel LatestY => getLastSample(Soldabex.Density.DensityColor.Y);
        public DensityModel LatestK => getLastSample(Soldabex.Density.DensityColor.K);

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Shortcuts = new IButtonModel[]
            {
                new ViewModels.Functions.ButtonModels.SetDensityColorButtonModel(Shell,
                    () => Setting.DensityColor, ColorListType.AllColors),
                new ViewModels.Functions.ButtonModels.MeasurePaperWhiteButtonModel(Shell)
            };
        }

        /// <summary>
        /// Readings are refused while a required paper is missing. Accepted ones are appended to
        /// the shared list, and a null property name refreshes every binding, including the
        /// computed Latest values.
        /// </summary>
        public async void Handle(MeasurementResultMessage message)
        {
            if (IsPaperWhiteBase && Soldabex.ColorManager.WorkContext.Instance.PaperWhite == null)
                return;

            WorkContext.LatestData.Add(message.Result);

            // 刷新页面
            this.NotifyOfPropertyChange(null);
        }

        public async void DoMeasurement()
        {
            // When the paper is missing, the user is told and the paper flyout opens instead of a
            // measurement. A null result ends the call.
            if (IsPaperWhiteBase && Soldabex.ColorManager.WorkContext.Instance.PaperWhite == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, _("PleaseMeasurePaper"));

                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }

            var res = await Shell.DoMeasurement(Shell);
            if (res == null)
                return;

            // The reading is also kept as the current sample, which the next activation shows
            // unless LatestData already holds it.
            WorkContext.CurrentSampleTordaro = res;

            var message = new MeasurementResultMessage(res, MeasurementResultSource.PC);

            Handle(message);
        }

        public void Handle(DensityColorChangedMessage message)
        {
            if (message.DensityColor == Setting.DensityColor)
                return;

            // The setting is the only stored colour; DensityData reads it on each get.
            Setting.DensityColor = message.DensityColor;
            // The shown densities are read in the new colour.
            NotifyOfPropertyChange(null);
            // The per-channel latest values are shown only when the colour is Auto.
            IsShowLatest = Setting.DensityColor == Soldabex.Density.DensityColor.Auto;
        }

        public bool IsShowLatest
        {
            get { return _isShowLatest; }
            set
            {
                if (value == _isShowLatest)
                    return;

                _isShowLatest = value;

                NotifyOfPropertyChange(nameof(IsShowLatest));
            }
        }

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            if (IsPaperWhiteBase)
            {
                // 刷新页面
                this.NotifyOfPropertyChange(null);
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            IsShowLatest = Setting.DensityColor == Soldabex.Density.DensityColor.Auto;

            // Samples kept without a paper cannot be shown while a paper is required, so the
            // shared list is emptied.
            if (IsPaperWhiteBase && Soldabex.ColorManager.WorkContext.Instance.PaperWhite == null)
                Soldabex.ColorManager.WorkContext.Instance.LatestData.Clear();

            // The current sample (perhaps measured on another page) is added once.
            if (WorkContext.CurrentSampleTordaro != null && !WorkContext.LatestData.Contains(WorkContext.CurrentSampleTordaro))
            {
                Handle(new MeasurementResultMessage(WorkContext.CurrentSampleTordaro, MeasurementResultSource.PC));
            }
        }
    }
}
