/*
 * Lets the user pick one illuminant/observer pair from a list and exchanges the choice through a
 * property-setting dictionary. Assigning PropertySetting keeps the dictionary, selects the pair
 * found in it and clears IsModified. Reading PropertySetting writes the current selection back
 * into that same dictionary: under the Ref keys when both are present, and under the plain keys
 * otherwise. A user selection sets IsModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Soldabex.Color;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class IlluminantObserverSelectorViewModel : PropertyChangedBase, ISamplePropertySettingViewModel
    {
        private List<IlluminantObserverPair> _validIlluminantObserverPairs;
        /// <summary>
        /// Starts as the illuminant enum's default value paired with the CIE1964 observer.
        /// </summary>
        private IlluminantObserverPair _selectedIlluminantObserverPair = new IlluminantObserverPair(default(StandardIlluminant), StandardObserver.CIE1964);
        private IDictionary<string, object> _propertySetting;
        private bool _isModified;
        private string _label = S._("s_IllumSlashObs");

        /// <summary>
        /// Builds two pairs per illuminant, CIE1931 then CIE1964, and skips AllIlluminantObservers.
        /// Unlike ValidIlluminantObservers, it names these two observers explicitly rather than
        /// taking every observer value.
        /// </summary>
        public IlluminantObserverSelectorViewModel()
        {
            ValidIlluminantObserverPairs = new List<IlluminantObserverPair>();
            foreach (var illuminant in Enum.GetValues(typeof(StandardIlluminant)).OfType<StandardIlluminant>()
                .Where(x => x != StandardIlluminant.AllIlluminantObservers))
            {
                ValidIlluminantObserverPairs.Add(new IlluminantObserverPair(illuminant, StandardObserver.CIE1931));
                ValidIlluminantObserverPairs.Add(new IlluminantObserverPair(illuminant, StandardObserver.CIE1964));
            }
        }

        public IlluminantObserverSelectorViewModel(IEnumerable<IlluminantObserverPair> validPairs)
        {
            // The given pairs are copied into a new list, so later changes to the source sequence
            // do not show here.
            ValidIlluminantObserverPairs = new List<IlluminantObserverPair>(validPairs);
        }

        public List<IlluminantObserverPair> ValidIlluminantObserverPairs
        {
            get { return _validIlluminantObserverPairs; }
            set
            {
                if (Equals(value, _validIlluminantObserverPairs)) return;
                _validIlluminantObserverPairs = value;
                NotifyOfPropertyChange();
            }
        }

        public IlluminantObserverPair SelectedIlluminantObserverPair
        {
            get { return _selectedIlluminantObserverPair; }
            set
            {
                // Pairs compare by value, so reselecting an equal pair neither notifies nor marks
                // the view model modified.
                if (Equals(value, _selectedIlluminantObserverPair)) return;
                _selectedIlluminantObserverPair = value;
                NotifyOfPropertyChange();

                IsModified = true;
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                if (value == _label) return;
                _label = value;
                NotifyOfPropertyChange();
            }
        }

        public IDictionary<string, object> PropertySetting
        {
            get
            {
                // Until a dictionary is assigned, each read returns a new one with only the plain
                // keys, and nothing is stored.
                if (_propertySetting == null)
                    return new Dictionary<string, object>
                    {
                        ["Illuminant"] = SelectedIlluminantObserverPair.Illuminant,
                        ["Observer"] = SelectedIlluminantObserverPair.Observer
                    };
                // The stored dictionary is changed in place and returned, so whoever supplied it
                // sees the current selection in it.
                if (_propertySetting.ContainsKey("RefIlluminant") && _propertySetting.ContainsKey("RefObserver"))
                {
                    _propertySetting["RefIlluminant"] = SelectedIlluminantObserverPair.Illuminant;
                    _propertySetting["RefObserver"] = SelectedIlluminantObserverPair.Observer;
                }
                else
                {
                    _propertySetting["Illuminant"] = SelectedIlluminantObserverPair.Illuminant;
                    _propertySetting["Observer"] = SelectedIlluminantObserverPair.Observer;
                }
                return _propertySetting;
            }
            set
            {
                // The dictionary is kept by reference. A null value clears it and returns before
                // IsModified is touched.
                _propertySetting = value;
                if (_propertySetting == null) return;
                // The Ref keys take priority over the plain keys, as in the getter. If neither
                // complete pair is present, the previous selection stays.
                if (_propertySetting.ContainsKey("RefIlluminant") && _propertySetting.ContainsKey("RefObserver"))
                    SelectedIlluminantObserverPair =
                        new IlluminantObserverPair((StandardIlluminant)_propertySetting["RefIlluminant"],
                            (StandardObserver)_propertySetting["RefObserver"]);
                else if (_propertySetting.ContainsKey("Illuminant") && _propertySetting.ContainsKey("Observer"))
                    SelectedIlluminantObserverPair =
                        new IlluminantObserverPair((StandardIlluminant)_propertySetting["Illuminant"],
                            (StandardObserver)_propertySetting["Observer"]);
                // Values under these keys must be boxed StandardIlluminant and StandardObserver
                // values, or the casts above throw. Clearing IsModified comes last because
                // selecting a new pair above sets it.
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
                NotifyOfPropertyChange();
            }
        }
    }
}
