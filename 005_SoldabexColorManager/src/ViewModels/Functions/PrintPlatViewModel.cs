/*
 * Computes one tone value from three readings taken in order: paper, solid, then tint. CurrentStep
 * decides what each incoming measurement is, and both density models keep the paper reading as
 * their reference. Once at step 2 the step no longer advances, so each further reading replaces
 * the tint and recomputes the tone value against the same solid.
 */
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.Communication;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.Density;
using Soldabex.LanguageTrans;
namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(PrintPlatViewModel), Icon = "PackIconFontAwesome,PrintSolid")]
    internal sealed class PrintPlatViewModel : FunctionViewModel<PrintPlatSetting>, IHandle<MeasurementResultMessage>
    {
        /// <summary>
        /// 0 expects the paper, 1 the solid and 2 the tint.
        /// </summary>
        private int _currentStep;
        private double? _toneValue;

        public ISample Paper { get; set; }

        public DensityModel SolidColor { get; private set; }

        public DensityModel TintColor { get; private set; }

        public int CurrentStep
        {
            get => _currentStep;
            set
            {
                if (value == _currentStep)
                {
                    return;
                }
                _currentStep = value;
                NotifyOfPropertyChange();
            }
        }

        public double? ToneValue
        {
            get => _toneValue;
            set
            {
                if (value.Equals(_toneValue))
                {
                    return;
                }
                _toneValue = value;
                NotifyOfPropertyChange();
            }
        }

        public override string DisplayName
        {
            get { return S._(nameof(PrintPlatViewModel)); }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            SolidColor=new DensityModel(ColorSetting,null,null);
            TintColor=new DensityModel(ColorSetting,null,null);
        }

        public void Handle(MeasurementResultMessage message)
        {
            if (CurrentStep == 0)
            {
                // A new paper reading discards the previous solid, tint and result, since they
                // were relative to the old paper.
                Paper = message.Result;
                SolidColor.Sample = null;
                SolidColor.PaperWhite = Paper;
                TintColor.Sample = null;
                TintColor.PaperWhite = Paper;
                ToneValue = null;
                CurrentStep++;
            }
            else if (CurrentStep == 1)
            {
                SolidColor.Sample = message.Result;
                CurrentStep++;
            }
            else if (CurrentStep == 2)
            {
                TintColor.Sample = message.Result;
                // The tint is evaluated on the solid's density channel, so both densities describe
                // the same color.
                TintColor.DensityColor = SolidColor.DensityColor;
                // Both densities are already relative to the paper, so the paper density passed is 0.
                ToneValue = Formula.CalculateToneValueByYuleNielsen(0,
                                                                    SolidColor.Density,
                                                                    TintColor.Density,
                                                                    Setting.YuleNielsonFactor);
            }
        }
    }
}
