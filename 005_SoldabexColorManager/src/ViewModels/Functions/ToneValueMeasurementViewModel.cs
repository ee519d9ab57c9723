/*
 * Measures the tone value of one tint in two steps: the first accepted reading is the solid, and
 * every later one is the tint. Each reading is converted against the current paper white and
 * tagged with the setting's density colour. The setters drive the state: a new solid clears the
 * tint and the tone value, and a new tint recomputes ToneValue from paper white, solid and tint
 * using the setting's formula and Yule-Nielsen factors. A colour change recomputes the result, and
 * a paper white change resets to the solid step.
 */
using System.Windows;
using Caliburn.Micro;
using Soldabex.Density;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Dialogs;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.ColorManager.ViewModels.Options;
using Soldabex.DataCore;
using SD = System.Diagnostics;
using MessageBox = System.Windows.MessageBox;
using LS = Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(ToneValueMeasurementViewModel), null, "PackIconFontAwesome,ThSolid")]
    [FunctionSetting(typeof(ToneValueSetting), typeof(ToneValueSettingViewModel))]
    sealed class ToneValueMeasurementViewModel : FunctionViewModel<ToneValueSetting>,
        IHandle<DensityColorChangedMessage>, IHandle<PaperWhiteBaseChangedMessage>, IHandle<MeasurementResultMessage>
    {
        /// <summary>
        /// Values of CurrentStep: the step moves to MEASURE_TINT after the solid and goes back to
        /// MEASURE_SOLID only when the paper white changes.
        /// </summary>
        const int MEASURE_SOLID = 0;
        const int MEASURE_TINT = 1;

        private DensityModel _solidColor;
        private DensityModel _tintColor;
        private double? _toneValue;
        private int _currentStep;
        public override string DisplayName
        {
            get { return LS._(nameof(ToneValueMeasurementViewModel)); }
        }

        /// <summary>
        /// Label of the measured solid; it is null until a solid is taken.
        /// </summary>
        public string DensityColor => SolidColor?.DensityLabel;
        public ISample PaperWhite { get; set; }

        public DensityModel SolidColor
        {
            get { return _solidColor; }
            set
            {
                if (Equals(value, _solidColor)) return;
                _solidColor = value;
                NotifyOfPropertyChange(() => SolidColor);
                NotifyOfPropertyChange(() => DensityColor);
                // A tint measured against the previous solid no longer applies, so it is cleared,
                // and clearing it also clears ToneValue.
                TintColor = null;
            }
        }

        public DensityModel TintColor
        {
            get { return _tintColor; }
            set
            {
                if (Equals(value, _tintColor)) return;
                _tintColor = value;
                NotifyOfPropertyChange(() => TintColor);
                // With no tint there is no tone value, and returning here keeps Update from
                // running.
                if (value == null)
                {
                    ToneValue = null;
                    return;
                }
                Update();
            }
        }

        public double? ToneValue
        {
            get { return _toneValue; }
            set
            {
                if (value.Equals(_toneValue)) return;
                _toneValue = value;
                NotifyOfPropertyChange(() => ToneValue);
            }
        }

        public int CurrentStep
        {
            get { return _currentStep; }
            set
            {
                if (value == _currentStep)
                    return;
                _currentStep = value;
                NotifyOfPropertyChange(nameof(CurrentStep));
            }
        }

        public async void Handle(MeasurementResultMessage message)
        {
            if (PaperWhite == null)
            {
                // Instrument readings are dropped quietly when there is no paper white; readings
                // from other sources get a prompt and the paper white flyout.
                if(message.Source == MeasurementResultSource.Instrument)
                {
                    return;
                }
                await MessageBoxViewModel.ShowMessageBoxAsync(DisplayName, LS._("PleaseMeasurePaper"), MessageBoxButton.OK, MessageBoxImage.Asterisk, "This is a help text");
                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }
            var density = new DensityModel(ColorSetting, message.Result, PaperWhite);
            density.DensityColor = Setting.DensityColor;
            if (CurrentStep == MEASURE_SOLID)
            {
                SolidColor = density;
                // After the solid the step stays on tint, so every later reading replaces the tint
                // and recomputes the tone value.
                CurrentStep = MEASURE_TINT;
            }
            else
            {
                TintColor = density;
            }
        }

        void Update()
        {
            // Until both readings exist, ToneValue keeps its current value.
            if (SolidColor != null && TintColor != null)
            {
                ToneValue = DensityHelper.CalculateToneValue(ColorSetting, PaperWhite, SolidColor.Sample, TintColor.Sample, Setting.DensityColor, Setting.ToneValueFormula, Setting.YuleNielsenFactors);
            }
        }

        public void Handle(DensityColorChangedMessage message)
        {
            // A message that repeats the current colour is ignored.
            if (message.DensityColor != Setting.DensityColor)
            {
                Setting.DensityColor = message.DensityColor;
                if (SolidColor != null)
                {
                    // Only the solid is retagged; the calculation takes its colour from the
                    // setting.
                    SolidColor.DensityColor = message.DensityColor;
                    Update();
                }
                NotifyOfPropertyChange(nameof(DensityColor));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Shortcuts = new IButtonModel[]
            {
                new SetDensityColorButtonModel(Shell, () => Setting.DensityColor, ColorListType.AllColors),
                new MeasurePaperWhiteButtonModel(Shell)
            };
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // The existing paper white is kept when the work context has none.
            if (WorkContext.PaperWhite != null)
            {
                this.PaperWhite = WorkContext.PaperWhite;
            }
        }

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            if (message.PaperWhite != null)
            {
                this.PaperWhite = message.PaperWhite;
            }
            // Readings taken against the old paper white are discarded, and the next reading is the
            // solid again; clearing the solid already clears tint and tone value.
            CurrentStep = MEASURE_SOLID;
            SolidColor = null;
            TintColor = null;
            ToneValue = null;
        }
    }
}
