/*
 * Edits an RGB color system choice and a gamma value for a sample, and exchanges them through a
 * property-setting dictionary. Assigning a dictionary to PropertySetting copies the keys it
 * contains into the selection and gamma, then clears IsModified. After that, a new system name or
 * any change notification from the gamma model sets IsModified again. Reading PropertySetting
 * writes the current values back under the same two keys, into the last assigned dictionary so its
 * other entries survive, or into a fresh two-entry dictionary when none was assigned. In the
 * dictionary, the default-system sentinel is stored as null.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Soldabex.ColorManager.Models;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class RgbSettingViewModel : PropertyChangedBase, ISamplePropertySettingViewModel
    {
        private NumericModel _gamma;
        private string _rgbColorSystemName;
        private string[] _rgbColorSystemNames;
        private IDictionary<string, object> _propertySetting;
        private bool _isModified;

        public RgbSettingViewModel()
        {
            RgbColorSystemNames = new[]
            {
                "s_DefaultRgbColorSystem", "DellPhosphors", "EBUsystem",
                "LongPersistencePhosphors", "NTSCsystem", "PAL_SECAMsystem", "SMPTEsystem",
                "ShortPersistencePhosphors"
            };
            // The first entry is the sentinel for the default system, so a new panel starts on it,
            // unmodified.
            _rgbColorSystemName = RgbColorSystemNames[0];

            _gamma = new NumericModel("s_Gamma", 1d, 0.01d, 9.99d, 0.1d, "F2");
            // Any PropertyChanged from the gamma model flags the panel modified, whatever property
            // raised it, including changes made while a dictionary is being loaded.
            _gamma.PropertyChanged += (sender, args) => { IsModified = true; };
        }

        public string[] RgbColorSystemNames
        {
            get { return _rgbColorSystemNames; }
            set
            {
                if (Equals(value, _rgbColorSystemNames)) return;
                _rgbColorSystemNames = value;
                NotifyOfPropertyChange("RgbColorSystemNames");
            }
        }

        public string RgbColorSystemName
        {
            get { return _rgbColorSystemName; }
            set
            {
                if (value == _rgbColorSystemName) return;
                _rgbColorSystemName = value;
                NotifyOfPropertyChange("RgbColorSystemName");
                IsModified = true;
            }
        }

        public NumericModel Gamma
        {
            get { return _gamma; }
        }

        #region Implementation of ISamplePropertySettingViewModel

        public IDictionary<string, object> PropertySetting
        {
            get
            {
                // The sentinel is stored as null, so a saved null means the default system; a name
                // such as "NTSCsystem" is stored unchanged.
                var colorSystem = RgbColorSystemName == "s_DefaultRgbColorSystem" ? null : RgbColorSystemName;
                // With no assigned dictionary, a new one is built on every read, so changes made
                // to the returned object are not kept.
                if (_propertySetting == null)
                {
                    return new Dictionary<string, object>
                    {
                        {"RgbColorSystem", colorSystem},
                        {"RgbGamma", Gamma.Value}
                    };
                }

                // Writes into the caller's dictionary, so keys other than these two stay as they
                // were.
                _propertySetting["RgbColorSystem"] = colorSystem;
                _propertySetting["RgbGamma"] = Gamma.Value;
                return _propertySetting;
            }
            set
            {
                _propertySetting = value;
                if (_propertySetting == null) return;

                if (_propertySetting.ContainsKey("RgbColorSystem"))
                    RgbColorSystemName = (string) _propertySetting["RgbColorSystem"] ?? "s_DefaultRgbColorSystem";

                if (_propertySetting.ContainsKey("RgbGamma"))
                    Gamma.Value = Convert.ToDouble(_propertySetting["RgbGamma"]);

                // Must come last, because the two assignments above set IsModified through the
                // name setter and the gamma change handler.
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
