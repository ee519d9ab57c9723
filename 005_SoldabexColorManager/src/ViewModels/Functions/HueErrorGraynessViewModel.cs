/*
 * Shows the hue error, grayness and dominant color direction of one sample, computed from its
 * cyan, magenta and yellow densities. A sample comes from DoMeasurement, from a measurement
 * message, or from the shared work context when the view activates. Each of these paths writes
 * DensityData.Sample and then calls Update, which recomputes the three values and refreshes every
 * binding. In paper-white mode the density model carries the paper-white reading, and measurements
 * are ignored until one exists. Otherwise the paper white is cleared, so densities are taken
 * without it.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Soldabex.Communication;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.Density;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(HueErrorGraynessViewModel), Icon = "PackIconFontAwesome,AdjustSolid")]
    [FunctionSetting(typeof(Settings.HueErrorGraynessSetting))]
    class HueErrorGraynessViewModel : WhiteBaseCustomizableFunctionViewModel<Settings.HueErrorGraynessSetting>,
                                      IHandleMeasurement,
                                      IHandle<PaperWhiteBaseChangedMessage>,
                                      IHandle<MeasurementResultMessage>
    {
        #region Overrides of FunctionViewModel

        public override string DisplayName
        {
            get { return S._(nameof(HueErrorGraynessViewModel)); }
        }
        #endregion

        public DensityModel DensityData { get; private set; }

        public double? HueError { get; set; }
        public double? Grayness { get; set; }

        public string ColorDirection { get; set; }

        public async void Handle(MeasurementResultMessage message)
        {
            // In paper-white mode a reading cannot be related to paper without a paper reference,
            // so it is dropped and the display stays unchanged.
            if (IsPaperWhiteBase && DensityData.PaperWhite == null)
            {
                return;
            }
            if (!IsPaperWhiteBase)
            {
                DensityData.PaperWhite = null;
            }
            DensityData.Sample = message.Result;

            Update();
        }

        void Update()
        {
            if (DensityData.Sample != null)
            {
                // The formula results are divided by 100 before display; Grayness on the next line
                // uses the same three densities and the same scaling.
                HueError = Formula.CalculateHueError(new[] { DensityData.C, DensityData.M, DensityData.Y }) / 100.0;
                Grayness = Formula.CalculateGrayness(new[] { DensityData.C, DensityData.M, DensityData.Y }) / 100.0;

                // Sorting the channels by density, lowest first, puts the strongest last. With C
                // 1.2, M 0.9 and Y 0.3, the direction reads "C -> M": strongest, then second
                // strongest.
                var descriptor = new[]
                {
                    Tuple.Create(DensityColor.C, DensityData.C), Tuple.Create(DensityColor.M, DensityData.M),
                    Tuple.Create(DensityColor.Y, DensityData.Y) 
                }.OrderBy(t => t.Item2).ToArray();
                ColorDirection = $"{descriptor[2].Item1} -> {descriptor[1].Item1}";
            }
            else
            {
                HueError = null;
                Grayness = null;
                ColorDirection = null;
            }
            // A null name tells bindings that every property changed. This is needed because
            // HueError, Grayness and ColorDirection are plain auto-properties that raise no
            // notification themselves.
            this.NotifyOfPropertyChange(null);
        }

        #region Overrides of Screen

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Shortcuts = new IButtonModel[]
            {
                new MeasurePaperWhiteButtonModel(Shell)
            };
            // DensityData starts with no sample and no paper white; OnActivate fills them in
            // before the first Update.
            DensityData = new DensityModel(ColorSetting, null, null);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            if (IsPaperWhiteBase)
            {
                if (WorkContext.PaperWhite != null)
                {
                    DensityData.PaperWhite = WorkContext.PaperWhite;
                }
                else
                {
                    // Without a stored paper white, paper-white mode shows nothing: both readings
                    // are cleared and all three values reset to null.
                    DensityData.PaperWhite = null;
                    DensityData.Sample = null;
                    Update();
                    return;
                }
            }
            else
            {
                DensityData.PaperWhite = null;
            }
            // Picks up a sample measured while another function was active, so the last shared
            // reading is shown after switching functions.
            if (WorkContext.CurrentSampleTordaro != null && DensityData.Sample != WorkContext.CurrentSampleTordaro)
            {
                DensityData.Sample = WorkContext.CurrentSampleTordaro;
            }
            Update();
        }

        #endregion

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            if (IsPaperWhiteBase)
            {
                DensityData.PaperWhite = message.PaperWhite;
            }
        }

        public async void DoMeasurement()
        {
            if (IsPaperWhiteBase && Soldabex.ColorManager.WorkContext.Instance.PaperWhite == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, S._("PleaseMeasurePaper"));
                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }
            var sample = await Shell.DoMeasurement(Shell);
            if (sample != null)
            {
                // Storing the sample in the work context makes it available to the next
                // activation. The reading then goes through the same path as a message-delivered
                // one.
                WorkContext.CurrentSampleTordaro = sample;
                Handle(new MeasurementResultMessage(sample, MeasurementResultSource.PC));
            }
        }
    }
}
