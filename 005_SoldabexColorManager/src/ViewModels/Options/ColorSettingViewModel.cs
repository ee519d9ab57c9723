/*
 * Mirrors the color and tolerance options as bindable properties and copies the whole set back
 * into the shared ColorSetting and into the ToleranceSetting from SystemConfig whenever one of
 * them changes. OnActivate loads the stored values while _isLoaded is false, so the calls that the
 * setters make to UpdateColorSettingTordaro do nothing during loading. After loading, each edit
 * writes everything back, and so does OnDeactivate. OnInitialize must run before OnActivate,
 * because activation reads the tolerance editor it creates. Changes to illuminant and observer are
 * also pushed into the device measurement configuration as integers.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    using System;
    using System.Linq;
    using Color;
    using ColorDb;
    using Core;
    using DataCore;
    using DataCore.Data;
    using Density;
    using InstrumentCore.Densitometer;
    using Settings;
    using ViewModels.Widgets;

    [BriefView(typeof(ColorSettingViewModel))]
    internal sealed class ColorSettingViewModel : OptionBaseViewModel
    {
        private MeasurementCondition _measurementCondition;
        /// <summary>
        /// The field starts at D50. If the stored illuminant is also D50, activation returns early
        /// in the setter and leaves the device configuration's illuminant unwritten.
        /// </summary>
        private StandardIlluminant _illuminant = StandardIlluminant.D50;
        private StandardObserver _observer;
        private DensityStatus _densityStatus;
        private DensityPrecision _densityPrecision;
        private DeltaEMethod _deltaEMethod;
        private bool _isShowPassOrNotIndication;
        private IColorFormulaFactors _factors;
        private bool _hasFactorH;
        private ToleranceSettingViewModel _toleranceSettingViewModel;
        /// <summary>
        /// Stays false while OnActivate copies stored values in, so the setters cannot write a
        /// half-loaded state back.
        /// </summary>
        private bool _isLoaded;

        public MeasurementCondition MeasurementCondition
        {
            get => _measurementCondition;
            set
            {
                if (value == _measurementCondition)
                    return;
                _measurementCondition = value;
                UpdateColorSettingTordaro();
                NotifyOfPropertyChange();
            }
        }

        public StandardIlluminant Illuminant
        {
            get => _illuminant;
            set
            {
                if (value == _illuminant) return;
                _illuminant = value;
                // The device configuration gets the enum's integer value. This sits outside the
                // _isLoaded guard, so it also happens during loading.
                DeviceMeasConfigInfo.InterfaceSetInfo.IllumTordaro = (int)value;
                UpdateColorSettingTordaro();
                NotifyOfPropertyChange();
            }
        }

        public StandardObserver Observer
        {
            get => _observer;
            set
            {
                if (value == _observer) return;
                _observer = value;
                DeviceMeasConfigInfo.InterfaceSetInfo.ObserTordaro = (int)value;
                UpdateColorSettingTordaro();
                NotifyOfPropertyChange();
            }
        }

        public DensityStatus DensityStatus
        {
            get => _densityStatus;
            set
            {
                if (value == _densityStatus) return;
                _densityStatus = value;
                UpdateColorSettingTordaro();
                NotifyOfPropertyChange();
            }
        }

        public DensityPrecision DensityPrecision
        {
            get => _densityPrecision;
            set
            {
                if (value == _densityPrecision) return;
                _densityPrecision = value;
                UpdateColorSettingTordaro();
                NotifyOfPropertyChange();
            }
        }

        public DeltaEMethod DeltaEMethod
        {
            get => _deltaEMethod;
            set
            {
                if (value == _deltaEMethod) return;
                _deltaEMethod = value;
                NotifyOfPropertyChange();
                UpdateColorSettingTordaro();
                // Choosing a method replaces Factors with that method's defaults from
                // ColorSetting. The Factors setter then recomputes HasFactorH.
                Factors = ColorSetting.GetDeMethodFactors(value);
            }
        }

        public bool IsShowPassOrNotIndication
        {
            get => _isShowPassOrNotIndication;
            set
            {
                if (value == _isShowPassOrNotIndication) return;
                _isShowPassOrNotIndication = value;
                UpdateColorSettingTordaro();
                NotifyOfPropertyChange();
            }
        }

        public IColorFormulaFactors Factors
        {
            get => _factors;
            set
            {
                if (Equals(value, _factors)) return;
                _factors = value;
                NotifyOfPropertyChange();
                UpdateColorSettingTordaro();
                // HasFactorH becomes false only when the factors implement ICMCFactors. Any other
                // factors, including null, set it to true.
                HasFactorH = !(_factors is ICMCFactors);
            }
        }

        public bool HasFactorH
        {
            get => _hasFactorH;
            set
            {
                if (value == _hasFactorH) return;
                _hasFactorH = value;
                NotifyOfPropertyChange();
            }
        }

        public ToleranceSettingViewModel ToleranceSettingViewModel
        {
            get => _toleranceSettingViewModel;
            set
            {
                if (Equals(value, _toleranceSettingViewModel)) return;
                _toleranceSettingViewModel = value;
                NotifyOfPropertyChange();
                UpdateColorSettingTordaro();
            }
        }

        protected override void OnInitialize()
        {
            // Builds the tolerance editor from the default tolerance models. OnActivate later
            // picks its model from ToleranceModels, so this must have run first.
            this.ToleranceSettingViewModel = new ToleranceSettingViewModel(
                ToleranceSettingViewModel.GetDefaultToleranceModels(true), null, null, null, null, false);
        }

        protected override void OnActivate()
        {
            // load from Setting; nothing is written back until every value is loaded
            _isLoaded = false;
            var cs = ColorSetting;

            this.MeasurementCondition = cs.MeasurementCondition;
            this.Illuminant = cs.Illuminant;
            this.Observer = cs.Observer;
            this.DensityStatus = cs.DensityStatus;
            this.DensityPrecision = cs.DensityPrecision;
            this.DeltaEMethod = cs.DeltaEMethod;
            this.IsShowPassOrNotIndication = cs.IsShowPassOrNotIndication;
            // Setting DeltaEMethod above already assigned that method's default factors. This line
            // replaces them with the factors stored in cs.
            this.Factors = cs.GetDeMethodFactors();

            var toleranceSetting = SystemConfig.GetFunctionSetting<ToleranceSetting>();
            // First throws if no model's Name equals the stored ToleranceType name.
            var model = this.ToleranceSettingViewModel.ToleranceModels.First(x => x.Name == toleranceSetting.ToleranceType.ToString());
            this.ToleranceSettingViewModel.ToleranceModel = model;

            // load from SystemConfig
            if (model.ToleranceItems != null)
            {
                // Only items whose names the stored setting knows get their stored bounds. All
                // other items keep the defaults from the model.
                foreach (var item in model.ToleranceItems)
                {
                    var toleranceItem = toleranceSetting.GetToleranceItem(item.Name);
                    if (toleranceItem != null)
                    {
                        item.Lower = toleranceItem.Lower;
                        item.Upper = toleranceItem.Upper;
                    }
                }
            }

            // No write-back happened during loading, so the stored values stay untouched until the
            // next edit or until deactivation.
            _isLoaded = true;
            base.OnActivate();
        }

        private void UpdateColorSettingTordaro()
        {
            if (!_isLoaded)
                return;
            var cs = ColorSetting;
            cs.MeasurementCondition = this.MeasurementCondition;
            // F2 is never stored. Choosing F2 writes D50 to cs.Illuminant, while this view model
            // and the device configuration keep F2.
            cs.Illuminant = Illuminant == StandardIlluminant.F2 ? StandardIlluminant.D50 : Illuminant;
            cs.Observer = this.Observer;
            cs.DensityStatus = this.DensityStatus;
            cs.DensityPrecision = this.DensityPrecision;
            cs.DeltaEMethod = this.DeltaEMethod;
            cs.IsShowPassOrNotIndication = this.IsShowPassOrNotIndication;

            // The tolerance is written only when the editor reports CanCommit. The color values
            // above are written in every case once loading has finished.
            if (this.ToleranceSettingViewModel.CanCommit)
            {
                var toleranceSetting = SystemConfig.GetFunctionSetting<ToleranceSetting>();
                // When ToleranceItems is null, SetTolerance receives a null dictionary instead of
                // an empty one.
                var model = this.ToleranceSettingViewModel.ToleranceModel;
                // Model names must parse as ToleranceType names, or Enum.Parse throws.
                toleranceSetting.SetTolerance(
                    (ToleranceType)Enum.Parse(typeof(ToleranceType), model.Name),
                    model.ToleranceItems?.ToDictionary(x => x.Name, x => new ToleranceItem(x.Lower, x.Upper)));
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Writes the current values once more on leaving the page, so edits made inside the
            // tolerance editor are saved even if no property here changed afterward.
            UpdateColorSettingTordaro();
            base.OnDeactivate(close);
        }
    }
}
