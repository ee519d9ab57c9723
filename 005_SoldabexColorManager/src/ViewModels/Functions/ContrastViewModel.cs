/*
 * Computes a contrast figure from two readings taken in order: a solid patch first, then a tint
 * patch. Each incoming reading passes through Handle(MeasurementResultMessage) and is stored in
 * SolidColor or TintColor according to CurrentStep. UpdateContract then recalculates Contrast once
 * both models are valid. The paper white and the density colour can change through messages;
 * either change is pushed into both DensityModels so that the two stay comparable. OnInitialize
 * must create the models before any handler or the PaperWhite setter runs, because those code
 * paths dereference them.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.Color;
using Soldabex.Density;
using Formula = Soldabex.Density.Formula;
using Soldabex.DataCore;
using Soldabex.LanguageTrans;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(ContrastViewModel), Icon = "PackIconMaterial,Compare")]
    [FunctionSetting(typeof(ContrastSetting))]
    internal sealed class ContrastViewModel : WhiteBaseCustomizableFunctionViewModel<ContrastSetting>,
                                       IHandleMeasurement,
                                       IHandle<DensityColorChangedMessage>,
                                       IHandle<PaperWhiteBaseChangedMessage>,
                                       IHandle<MeasurementResultMessage>
    {
        /// <summary>
        /// CurrentStep takes one of these two values. This class only ever moves it from
        /// MEASURE_SOLID to MEASURE_TINT; the public setter is the only way back.
        /// </summary>
        private const int MEASURE_SOLID = 0;
        private const int MEASURE_TINT = 1;

        ISample _paper;
        int _currentStep;
        double? _contrast;

        public override string DisplayName
        {
            get { return _("ContrastViewModel"); }
        }

        public DensityModel SolidColor { get; private set; }
        public DensityModel TintColor { get; private set; }

        /// <summary>
        /// The setter writes the paper into both density models, so it needs OnInitialize to have
        /// run first. It raises no change notification of its own; callers follow it with
        /// UpdateContract.
        /// </summary>
        public ISample PaperWhite
        {
            get { return _paper; }
            set
            {
                if (value != _paper)
                {
                    _paper = value;
                    SolidColor.PaperWhite = _paper;
                    TintColor.PaperWhite = _paper;
                }
            }
        }

        public double? Contrast
        {
            get { return _contrast; }
            set
            {
                if (value != _contrast)
                {
                    _contrast = value;
                    NotifyOfPropertyChange(nameof(Contrast));
                }
            }
        }

        /// <summary>
        /// Any value other than MEASURE_SOLID is treated as the tint step by Handle, so only 0
        /// starts a new solid/tint pair.
        /// </summary>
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

        /// <summary>
        /// The tint is read in the solid's DensityColor, so both densities come from the same
        /// channel. The formula's result is divided by 100; for example, 45 is stored as 0.45.
        /// Contrast becomes null until both models are valid.
        /// </summary>
        private void UpdateContract()
        {
            if (SolidColor.IsValid && TintColor.IsValid)
            {
                Contrast = Formula.CalculateContrast(SolidColor.Density, TintColor.GetDensity(SolidColor.DensityColor)) / 100.0;
            }
            else
            {
                Contrast = null;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Without paper-white basing, the paper is dropped so that densities are absolute.
            // With paper-white basing and no paper known yet, the shared context's paper is taken.
            // If that is missing too, both samples are cleared so that no stale contrast survives.
            if (!IsPaperWhiteBase)
            {
                PaperWhite = null;
            }
            else if (PaperWhite == null)
            {
                if (WorkContext.PaperWhite != null)
                {
                    PaperWhite = WorkContext.PaperWhite;
                }
                else
                {
                    SolidColor.Sample = null;
                    TintColor.Sample = null;
                }
            }

            UpdateContract();
        }

        /// <summary>
        /// Readings are discarded while a paper white is required but absent. A new solid clears
        /// the old tint, because a tint measured against another solid would give a mismatched
        /// contrast. Later readings replace only the tint.
        /// </summary>
        public void Handle(MeasurementResultMessage message)
        {
            if (IsPaperWhiteBase && PaperWhite == null)
                return;

            if (CurrentStep == MEASURE_SOLID)
            {
                SolidColor.Sample = message.Result;
                TintColor.Sample = null;

                CurrentStep = MEASURE_TINT;
            }
            else
            {
                TintColor.Sample = message.Result;
            }

            UpdateContract();
        }

        /// <summary>
        /// When the paper white is missing, the user is told and the paper flyout opens instead of
        /// a measurement. A null result ends the call. A successful reading is routed through the
        /// same Handle as externally received results.
        /// </summary>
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

        public void Handle(DensityColorChangedMessage message)
        {
            // Receiving the colour that is already set changes nothing. A new colour is saved to
            // the setting and to both models, and the contrast is then recomputed in it.
            if (message.DensityColor == Setting.DensityColor)
            {
                return;
            }

            Setting.DensityColor = message.DensityColor;

            SolidColor.DensityColor = message.DensityColor;
            TintColor.DensityColor = message.DensityColor;

            UpdateContract();
        }

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            if (!IsPaperWhiteBase)
                return;

            PaperWhite = message.PaperWhite;
            UpdateContract();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Shortcuts = new IButtonModel[]
            {
                new ViewModels.Functions.ButtonModels.SetDensityColorButtonModel(Shell,
                    () => Setting.DensityColor, ColorListType.AllColors),
                new ViewModels.Functions.ButtonModels.MeasurePaperWhiteButtonModel(Shell)
            };

            // Both models start in the stored density colour; the paper white is attached later by
            // the PaperWhite setter.
            SolidColor = new DensityModel(ColorSetting) { DensityColor = Setting.DensityColor };
            TintColor = new DensityModel(ColorSetting) { DensityColor = Setting.DensityColor };
        }
    }
}
