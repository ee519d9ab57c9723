/*
 * Holds one solid ink's density value, its density colour and an sRGB pseudo-colour for display.
 * Each property raises a change notification only when the new value differs from the old one.
 */
using Caliburn.Micro;
using Soldabex.Density;
using Soldabex.Color;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    public class SolidColorViewModel : PropertyChangedBase
    {
        #region members
        private double? _density;
        private DensityColor _densityColor;
        #endregion
        #region Properties
        public double? Density
        {
            get
            {
                return _density;
            }
            set
            {
                // Comparing nullable values means null to null counts as unchanged and raises no
                // notification.
                if (value.Equals(_density))
                    return;
                _density = value;
                NotifyOfPropertyChange(() => Density);
            }
        }
        public DensityColor DensityColor
        {
            get
            {
                return _densityColor;
            }
            set
            {
                if (value == _densityColor)
                    return;
                _densityColor = value;
                NotifyOfPropertyChange(() => DensityColor);
            }
        }
        public sRGB PseudoColor
        {
            get
            {
                return _pseudoColor;
            }
            set
            {
                if (value.Equals(_pseudoColor))
                    return;
                _pseudoColor = value;
                NotifyOfPropertyChange(() => PseudoColor);
            }
        }
        #endregion

        /// <summary>
        /// The constructor always assigns this again, using the same zero value when no
        /// pseudo-colour is given.
        /// </summary>
        private sRGB _pseudoColor = new sRGB(0u);
        #region Constructors
        public SolidColorViewModel(DensityColor densityColor, double? density = null, sRGB? pseudoColor = null)
        {
            DensityColor = densityColor;
            Density = density;
            // A missing pseudo-colour gives sRGB(0u). Because the field already holds that value,
            // no notification is raised in that case.
            PseudoColor = pseudoColor ?? new sRGB(0u);
        }
        #endregion
    }
}
