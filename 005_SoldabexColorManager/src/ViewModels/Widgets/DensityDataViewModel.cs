/*
 * Shows density values for either measured density data or spectral data, never both, because
 * assigning one of them clears the other. Density data is shown as it stands: either a single spot
 * value with its wavelength, or a single item named after its density color. UpdateData turns
 * spectral data into C, M, Y and K densities plus a spot density. It reruns when the density
 * status changes, and also when the spot wavelength changes if the user may change it. The
 * CanUserChange flags combine with the presence of spectral data to form the two IsChangeable
 * flags.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Soldabex.Density;
using Formula = Soldabex.Density.Formula;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.Color;
using Soldabex.DataCore;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class DensityDataViewModel : PropertyChangedBase
    {
        private ColorSetting _colorSetting;
        private IDensityData _densityData;
        private ISpectralData _spectralData;
        private DensityStatus _densityStatus;
        private ICollection<NumericModel> _densityItems;
        private NumericModel _spotDensity;
        private DensityWhiteBase _densityWhiteBase;
        private DensityColor? _autoDensityColor;
        private int _spotWavelength;
        private bool _isDensityStatusChangeable;
        private bool _isSpotWavelengthChangeable;
        private bool _canUserChangeDensityStatus;
        private bool _canUserChangeSpotWavelength;

        /// <summary>
        /// The status is written to the field directly, so no recalculation is attempted. With no
        /// setting, the precision format falls back to "F2", two decimal places, throughout.
        /// </summary>
        public DensityDataViewModel(ColorSetting colorSetting = null)
        {
            _colorSetting = colorSetting;
            if (colorSetting != null)
                _densityStatus = colorSetting.DensityStatus;
        }

        public IDensityData DensityData
        {
            get { return _densityData; }
            set
            {
                // No change notice is raised for DensityData itself; bindings only see the
                // properties set below. A null value just clears the field, which the SpectralData
                // setter relies on so the two setters do not call each other endlessly.
                _densityData = value;
                if (value != null)
                {
                    // The value passed is null, so the SpectralData setter only clears its field
                    // and announces the flags; it does not touch DensityData again.
                    SpectralData = null;

                    // An absolute reading uses the Absolute white base; any other reading uses
                    // MinusPaper.
                    DensityWhiteBase = value.IsAbsolute ? DensityWhiteBase.Absolute : DensityWhiteBase.MinusPaper;

                    if (value.DensityColor == DensityColor.Spot)
                    {
                        // spot density
                        SpotDensity = new NumericModel(value.Density, _colorSetting?.DensityPrecisionFormat ?? "F2");
                        // This goes through the setter, but spectral data was just cleared, so no
                        // recalculation happens.
                        SpotWavelength = value.SpotWavelength;
                        DensityItems = null;
                    }
                    else
                    {
                        // r/g/b density
                        SpotDensity = null;

                        // Spectral data is null here, so the status setter only records and
                        // announces the value.
                        DensityStatus = value.DensityStatus;

                        var densityColor = value.DensityColor;
                        // The single item is named with the density color's enum name.
                        DensityItems = new List<NumericModel>
                        {
                            new NumericModel(densityColor.ToString(), value.Density, _colorSetting?.DensityPrecisionFormat ?? "F2")
                        };
                    }
                }
            }
        }

        public ISpectralData SpectralData
        {
            get { return _spectralData; }
            set
            {
                _spectralData = value;
                NotifyOfPropertyChange(nameof(IsSpectralData));
                if (value != null)
                {
                    // Clears the density data. Because the value passed is null, that setter does
                    // not call back into this one.
                    DensityData = null;

                    UpdateData();
                }
                NotifyOfPropertyChange(nameof(IsDensityStatusChangeable));
                NotifyOfPropertyChange(nameof(IsSpotWavelengthChangeable));
            }
        }

        /// <summary>
        /// Requires _spectralData to be set. densities is read at indexes 0 to 3 as C, M, Y and K,
        /// so CalculateDensity must return at least four values. With no wavelength given, the spot
        /// density is taken at the best wavelength the formula finds; with one given, it is taken
        /// at that wavelength.
        /// </summary>
        private void UpdateData(int? spotWavelength = null)
        {

            Formula.CalculateDensity(_spectralData, DensityStatus, DensityColor.Auto, out DensityColor densityColor, out double[] densities);
            AutoDensityColor = densityColor;
            var format = _colorSetting?.DensityPrecisionFormat ?? "F2";
            DensityItems = new List<NumericModel>
                {
                    new NumericModel(DensityColor.C.ToString(), densities[0], format),
                    new NumericModel(DensityColor.M.ToString(), densities[1], format),
                    new NumericModel(DensityColor.Y.ToString(), densities[2], format),
                    new NumericModel(DensityColor.K.ToString(), densities[3], format)
                };
            if (spotWavelength == null)
            {
                SpotDensity = new NumericModel(
                    Formula.CalculateSpotDensity(_spectralData, out var bestWavelength),
                    format);
                // This is written to the field, not the property, because the setter would call
                // UpdateData again when the user may change the wavelength. The change notice is
                // raised by hand instead.
                _spotWavelength = bestWavelength;
                NotifyOfPropertyChange(nameof(SpotWavelength));
            }
            else
            {
                SpotDensity = new NumericModel(
                    Formula.CalculateSpecificSpotDensity(_spectralData, spotWavelength.Value),
                    format);
            }
        }

        public bool IsSpectralData => SpectralData != null;

        public DensityStatus DensityStatus
        {
            get { return _densityStatus; }
            set
            {
                if (value == _densityStatus) return;
                _densityStatus = value;
                NotifyOfPropertyChange();
                if (SpectralData != null)
                {
                    UpdateData();
                }
            }
        }

        public int SpotWavelength
        {
            get { return _spotWavelength; }
            set
            {
                if (value == _spotWavelength) return;
                _spotWavelength = value;
                NotifyOfPropertyChange();
                // A wavelength set while density data is shown, or while the user may not change
                // it, is stored without recalculation.
                if (SpectralData != null && CanUserChangeSpotWavelength)
                {
                    UpdateData(_spotWavelength);
                }
            }
        }

        public ICollection<NumericModel> DensityItems
        {
            get { return _densityItems; }
            set
            {
                if (Equals(value, _densityItems)) return;
                _densityItems = value;
                NotifyOfPropertyChange();
            }
        }

        public NumericModel SpotDensity
        {
            get { return _spotDensity; }
            set
            {
                if (Equals(value, _spotDensity)) return;
                _spotDensity = value;
                NotifyOfPropertyChange();
            }
        }

        public DensityWhiteBase DensityWhiteBase
        {
            get { return _densityWhiteBase; }
            set
            {
                if (value == _densityWhiteBase) return;
                _densityWhiteBase = value;
                NotifyOfPropertyChange();
            }
        }

        public DensityColor? AutoDensityColor
        {
            get { return _autoDensityColor; }
            set
            {
                if (value == _autoDensityColor) return;
                _autoDensityColor = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanUserChangeDensityStatus
        {
            get { return _canUserChangeDensityStatus; }
            set
            {
                // There is no equality check, so every assignment refreshes the derived flag.
                _canUserChangeDensityStatus = value;
                NotifyOfPropertyChange(nameof(IsDensityStatusChangeable));
            }
        }

        public bool CanUserChangeSpotWavelength
        {
            get { return _canUserChangeSpotWavelength; }
            set
            {
                // There is no equality check, so every assignment refreshes the derived flag.
                _canUserChangeSpotWavelength = value;
                NotifyOfPropertyChange(nameof(IsSpotWavelengthChangeable));
            }
        }

        /// <summary>
        /// Changes to SpectralData also announce both of these derived flags.
        /// </summary>
        public bool IsDensityStatusChangeable => CanUserChangeDensityStatus && SpectralData != null;

        public bool IsSpotWavelengthChangeable => CanUserChangeSpotWavelength && SpectralData != null;
    }
}
