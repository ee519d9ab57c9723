/*
 * Plots a run of density readings as a trend chart, either as absolute densities or as differences
 * from a chosen target. Raw samples are kept in SampleList so the chart can be rebuilt whenever
 * the target, the paper white or the chart mode changes. TargetModel feeds TargetDensity, which in
 * turn fixes DensityColor, the channel every sample is read in. An Auto channel locks onto the
 * first reading's detected colour. CanShowDeltaChart depends on a target density existing;
 * IsDeltaChart is gated on it so that the subtraction always has a target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using MahApps.Metro.IconPacks;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.Communication;
using Soldabex.Density;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.LanguageTrans;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(DensityTrendViewModel), Icon = "PackIconOcticons,Graph")]
    [FunctionSetting(typeof(DensityTrendSetting))]
    internal class DensityTrendViewModel : WhiteBaseCustomizableFunctionViewModel<DensityTrendSetting>,
        IHandleMeasurement,
        IHandle<TargetChangedMessage>,
        IHandle<PaperWhiteBaseChangedMessage>,
        IHandle<MeasurementResultMessage>,
        IHandle<TargetSelectChangedMessageTordaro>
    {
        bool _isDeltaChart;

        public override string DisplayName
        {
            get { return _("DensityTrendViewModel"); }
        }

        /// <summary>
        /// This list holds every sample measured since the last clear; the chart shows only the
        /// tail selected by GetDisplayedSamples.
        /// </summary>
        public List<ISample> SampleList { get; set; } = new List<ISample>();

        public TrendChartViewModel ChartModel { get; set; }

        private ISample _targetModel;

        /// <summary>
        /// Setting a target immediately derives its density in Auto mode, and through TargetDensity
        /// this also resets DensityColor. RefreshTargetDensity may then replace that density with a
        /// paper-aware one.
        /// </summary>
        public ISample TargetModel
        {
            get { return _targetModel; }
            set
            {
                if (Equals(value, _targetModel)) return;
                _targetModel = value;
                TargetDensity = _targetModel?.GetDensityData(ColorSetting, DensityColor.Auto, false);
                NotifyOfPropertyChange(nameof(TargetModel));
                NotifyOfPropertyChange(nameof(CanShowDeltaChart));
            }
        }
        IDensityData _targetDensity;
        DensityColor _densityColor;

        /// <summary>
        /// The channel follows the target, and a null target puts it back to Auto, so the next
        /// reading picks the channel.
        /// </summary>
        IDensityData TargetDensity
        {
            get { return _targetDensity; }
            set
            {
                _targetDensity = value;
                DensityColor = value?.DensityColor ?? DensityColor.Auto;
                NotifyOfPropertyChange(nameof(CanShowDeltaChart));
            }
        }

        public DensityColor DensityColor
        {
            get { return _densityColor; }
            set
            {
                if (value == _densityColor) return;
                _densityColor = value;
                NotifyOfPropertyChange(nameof(DensityColor));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Shortcuts = new IButtonModel[]
            {
                new ViewModels.Functions.ButtonModels.SelectTargetButtonModel(Shell),
                new ViewModels.Functions.ButtonModels.MeasurePaperWhiteButtonModel(Shell)
            };

            // A setting of 0 or less means no limit, which is passed to the chart as int.MaxValue.
            ChartModel = new TrendChartViewModel(ColorSetting)
            {
                MaximumOfDisplayed = Setting.MaximumOfDisplay <= 0 ? int.MaxValue : Setting.MaximumOfDisplay
            };
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // This test uses the paper held before it is reloaded from the context. Data gathered
            // without a required paper is discarded.
            if (IsPaperWhiteBase && PaperWhite == null)
            {
                TargetDensity = null;
                SampleList.Clear();
                ChartModel.Points.Clear();
            }

            if (IsPaperWhiteBase)
                PaperWhite = WorkContext.PaperWhite;

            // The target, its density and the chart are rebuilt in this order, because
            // RefreshChart reads DensityColor and IsDeltaChart, which depend on the target
            // density.
            TargetModel = WorkContext.Target;
            RefreshTargetDensity();
            RefreshChart();
        }

        public async void DoMeasurement()
        {
            if (IsPaperWhiteBase && PaperWhite == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, _("PleaseMeasurePaper"));

                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }

            var res = await Shell.DoMeasurement(Shell);
            if (res == null)
                return;

            var message = new MeasurementResultMessage(res, MeasurementResultSource.PC);

            Handle(message);
        }

        public void Handle(MeasurementResultMessage message)
        {
            if (IsPaperWhiteBase && PaperWhite == null)
                return;

            var s = message.Result;

            // The reading is made relative to the paper whenever one is held, and absolute
            // otherwise. A sample with no density in the current channel is ignored.
            var d = PaperWhite != null
                ? s.GetDensityData(PaperWhite, ColorSetting, DensityColor)
                : s.GetDensityData(ColorSetting, DensityColor, false);

            if (d == null)
                return;

            // With an Auto channel, the first reading fixes the channel for all later ones; for
            // example, a first cyan reading makes the trend cyan.
            if (DensityColor == DensityColor.Auto)
                DensityColor = d.DensityColor;

            // IsDeltaChart is true only with a target density, so the subtraction always has one.
            // The sample is kept so that a later rebuild can reread it.
            ChartModel.Points.Add(!IsDeltaChart ? d.Density : d.Density - TargetDensity.Density);
            SampleList.Add(s);
        }

        public void Handle(TargetChangedMessage message)
        {
            // Clear(false) never awaits, so it finishes before the new target is applied and the
            // chart starts empty for that target.
            Clear(false);
            TargetModel = message.Target;
            RefreshTargetDensity();
            RefreshChart();
        }

        public void Handle(TargetSelectChangedMessageTordaro message)
        {
            Clear(false);
            TargetModel = message.SelectTarget;
            RefreshTargetDensity();
            RefreshChart();
        }

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            if (IsPaperWhiteBase)
            {
                PaperWhite = message.PaperWhite;
                RefreshTargetDensity();
                RefreshChart();
            }
        }

        private void RefreshTargetDensity()
        {
            // With basing on, a relative target density is used as is. An absolute one is rebased
            // on the paper when there is one. Otherwise, including when there is no target
            // density, the target density is null and the delta view is off.
            if (TargetModel != null)
            {
                if (IsPaperWhiteBase)
                {
                    var absoluteTarget = TargetModel.GetDensityData(ColorSetting, DensityColor.Auto, false);

                    if (absoluteTarget != null && !absoluteTarget.IsAbsolute)//target的实地色块是相对密度，相对于纯白或其他色通灰色
                        TargetDensity = absoluteTarget;
                    else if (absoluteTarget != null && PaperWhite != null)
                        TargetDensity = TargetModel.GetDensityData(PaperWhite, ColorSetting, DensityColor.Auto);
                    else
                        TargetDensity = null;
                }
                else
                {
                    // If the target yields no density here, the target itself is dropped, and
                    // through its setter TargetDensity becomes null as well.
                    TargetDensity = TargetModel.GetDensityData(ColorSetting, DensityColor.Auto, true);
                    if (TargetDensity == null) TargetModel = null;
                }
            }
        }

        private void RefreshChart()
        {
            ChartModel.Title = DensityHelper.ToLabelString(DensityColor);

            if (IsDeltaChart)
                ShowDelta();
            else
                ShowAbsolute();
        }

        private IEnumerable<ISample> GetDisplayedSamples()
        {
            // Returns every sample when the limit is 0 or less or covers the list. Otherwise it
            // returns the newest ones; for example, 25 samples with a limit of 10 skip 15.
            if (Setting.MaximumOfDisplay <= 0 || Setting.MaximumOfDisplay >= SampleList.Count)
            {
                return SampleList;
            }

            var num = System.Math.Min(SampleList.Count, Setting.MaximumOfDisplay);

            return SampleList.Skip(SampleList.Count - num);
        }

        /// <summary>
        /// Confirmation is asked only when samples exist and needToConfirm is set. Anything but Yes
        /// leaves the data untouched.
        /// </summary>
        public async void Clear(bool needToConfirm = true)
        {
            if (SampleList.Count > 0 && needToConfirm)
            {
                var result = await DialogHelper.AskUserYesNoAsync(_("s_Clear"), _("WouldYouLikeToDeleteAllSamples"));
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            SampleList.Clear();
            ChartModel.Points.Clear();
            ChartModel.Title = "";
        }

        public void ShowDelta()
        {
            // With no samples or no target, the points are left as they were rather than cleared.
            if (SampleList.Count == 0 || !CanShowDeltaChart)
                return;

            ChartModel.Points.Clear();

            foreach (var s in GetDisplayedSamples())
            {
                var d = PaperWhite == null
                    ? s.GetDensityData(ColorSetting, DensityColor, false)
                    : s.GetDensityData(PaperWhite, ColorSetting, DensityColor);

                if (d != null)
                    ChartModel.Points.Add(d.Density - TargetDensity.Density);
            }
        }

        public void ShowAbsolute()
        {
            ChartModel.Points.Clear();

            if (SampleList.Count == 0)
                return;

            foreach (var s in GetDisplayedSamples())
            {
                // Read as the live handler reads them: relative to the paper white when there is one.
                var d = PaperWhite == null
                    ? s.GetDensityData(ColorSetting, DensityColor, true)
                    : s.GetDensityData(PaperWhite, ColorSetting, DensityColor);
                if (d != null)
                {
                    // Rebuilding can also fix an Auto channel from the first readable sample.
                    if (DensityColor == DensityColor.Auto)
                        DensityColor = d.DensityColor;

                    ChartModel.Points.Add(d.Density);
                }
            }
        }


        public bool CanShowDeltaChart => TargetDensity != null;

        public bool IsDeltaChart
        {
            // The stored flag is kept, but it counts as on only while a target density exists.
            get { return CanShowDeltaChart && _isDeltaChart; }
            set
            {
                if (value == _isDeltaChart)
                    return;

                _isDeltaChart = value;

                NotifyOfPropertyChange(nameof(IsDeltaChart));

                // Switching modes rebuilds the chart from the stored samples in the chosen form.
                if (value)
                    ShowDelta();
                else
                    ShowAbsolute();
            }
        }

        public bool IsShowAll
        {
            // Both 0 or less and int.MaxValue mean show all. Turning it off caps the display at 10
            // samples, and the chart is told the new limit.
            get { return Setting.MaximumOfDisplay <= 0 || Setting.MaximumOfDisplay == int.MaxValue; }
            set
            {
                Setting.MaximumOfDisplay = value ? int.MaxValue : 10;
                NotifyOfPropertyChange(nameof(IsShowAll));

                ChartModel.MaximumOfDisplayed = Setting.MaximumOfDisplay;
            }
        }
        
    }
}
