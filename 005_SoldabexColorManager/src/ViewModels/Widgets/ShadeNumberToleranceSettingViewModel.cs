/*
 * Holds shade tolerances for the L, a and b axes, each starting at 1.0, and exchanges them through
 * a property-setting dictionary. Assigning a dictionary to PropertySetting stores it, copies
 * whichever of the three keys it contains into the tolerances, and then clears IsModified. Reading
 * PropertySetting writes the current tolerances into the stored dictionary and returns it,
 * creating and keeping an empty one when none was set. Because the same dictionary is reused,
 * every read returns one object whose other keys are left in place, while a direct edit to any
 * tolerance sets IsModified.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class ShadeNumberToleranceSettingViewModel : PropertyChangedBase, ISamplePropertySettingViewModel
    {
        private double _toleranceL = 1.0;
        private double _toleranceA = 1.0;
        private double _toleranceB = 1.0;
        private bool _isModified;
        /// <summary>
        /// Kept after a load or a first read, so later reads update and return this same instance.
        /// </summary>
        private IDictionary<string, object> _propertySetting;

        public double ToleranceL
        {
            get { return _toleranceL; }
            set
            {
                // Each setter marks the panel modified, so the data item page saves the edit.
                if (value.Equals(_toleranceL)) return;
                _toleranceL = value;
                NotifyOfPropertyChange("ToleranceL");
                IsModified = true;
            }
        }

        public double ToleranceA
        {
            get { return _toleranceA; }
            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises only one
                // notification.
                if (value.Equals(_toleranceA)) return;
                _toleranceA = value;
                NotifyOfPropertyChange("ToleranceA");
                IsModified = true;
            }
        }

        public double ToleranceB
        {
            get { return _toleranceB; }
            set
            {
                if (value.Equals(_toleranceB)) return;
                _toleranceB = value;
                NotifyOfPropertyChange("ToleranceB");
                IsModified = true;
            }
        }

        #region Implementation of ISamplePropertySettingViewModel

        public IDictionary<string, object> PropertySetting
        {
            get
            {
                if (_propertySetting == null)
                {
                    // The created dictionary is stored, so the first read fixes the instance that
                    // all later reads return.
                    _propertySetting = new Dictionary<string, object>();
                }

                // Overwrites the three keys on every read; for example, with ToleranceL at 1.5 the
                // getter stores 1.5 under ShadeTolerance_L.
                _propertySetting["ShadeTolerance_L"] = ToleranceL;
                _propertySetting["ShadeTolerance_A"] = ToleranceA;
                _propertySetting["ShadeTolerance_B"] = ToleranceB;
                return _propertySetting;
            }
            set
            {
                _propertySetting = value;
                // A null dictionary clears the stored one and returns early, so the tolerances and
                // IsModified keep their current values.
                if (_propertySetting == null) return;

                if (_propertySetting.ContainsKey("ShadeTolerance_L"))
                    ToleranceL = Convert.ToDouble(_propertySetting["ShadeTolerance_L"]);

                if (_propertySetting.ContainsKey("ShadeTolerance_A"))
                    ToleranceA = Convert.ToDouble(_propertySetting["ShadeTolerance_A"]);

                if (_propertySetting.ContainsKey("ShadeTolerance_B"))
                    ToleranceB = Convert.ToDouble(_propertySetting["ShadeTolerance_B"]);
                // Loading is not an edit.
                IsModified = false;
            }
        }

        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                if (value == _isModified) return;
                _isModified = value;
                NotifyOfPropertyChange("IsModified");
            }
        }

        #endregion
    }
}
