/*
 * Shows the numeric values of one sample's color data in a chosen color space. Picking a color
 * space rebuilds the list of NumericModel items and a matching table of evaluators keyed by item
 * name. UpdateValues then fills each item by calling its evaluator with the shared setting
 * dictionary and the sample. Changing the illuminant/observer writes both members into that
 * dictionary and recomputes. Assigning new color data stores it in the sample, may adopt the
 * data's own illuminant/observer, and recomputes. The two CanUserChange flags feed the derived
 * IsIlluminantObserverSelectable flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Soldabex.Color;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Utility;
using Soldabex.LanguageTrans;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class ColorDataViewModel : PropertyChangedBase
    {
        private IEnumerable<ColorSpace> _colorSpaces;
        private IEnumerable<IlluminantObserverPair> _illuminantObserverPairs;
        private Sample _sample;
        private ColorSpace _selectedColorSpace;
        private IlluminantObserverPair _illuminantObserver;
        private ICollection<NumericModel> _items;
        private Dictionary<string, EvaluateSampleProperty> _evaluators;
        private Dictionary<string, object> _propertySetting;
        private bool _canUserChangeIlluminantObserver;
        private bool _canUserChangeColorSpace;

        /// <summary>
        /// Setting SelectedColorSpace here builds Items and _evaluators. The guard in its setter
        /// lets this first call through even though the value equals the field's default.
        /// </summary>
        public ColorDataViewModel()
        {
            _sample = new Sample();
            _propertySetting = new Dictionary<string, object>();
            SelectedColorSpace = default(ColorSpace);
        }

        /// <summary>
        /// Recomputes every item from the current sample and _propertySetting, and does nothing
        /// while the sample has no color data. Each evaluator's result is unboxed to double, so it
        /// must return a boxed double. Every item name needs an entry in _evaluators, which
        /// SelectedColorSpace keeps in step with Items.
        /// </summary>
        private void UpdateValues()
        {
            if (_sample.GetColorData() == null)
                return;
            foreach (var item in Items)
                item.Value = (double)_evaluators[item.Name].Invoke(_propertySetting, _sample);
        }

        public ICollection<NumericModel> Items
        {
            get { return _items; }
            private set
            {
                if (Equals(value, _items))
                    return;
                _items = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// True only when the user may change the pair and the current data carries spectral data;
        /// with no data at all it is false.
        /// </summary>
        public bool IsIlluminantObserverSelectable => CanUserChangeIlluminantObserver && ColorData?.SpectralData != null;

        public IlluminantObserverPair IlluminantObserver
        {
            get { return _illuminantObserver; }
            set
            {
                if (Equals(value, _illuminantObserver))
                    return;
                _illuminantObserver = value;
                NotifyOfPropertyChange();

                // The keys are the plain names "Illuminant" and "Observer", which the evaluators
                // read from this shared dictionary. value must not be null, since its members are
                // read here.
                _propertySetting[nameof(IlluminantObserver.Illuminant)] = value.Illuminant;
                _propertySetting[nameof(IlluminantObserver.Observer)] = value.Observer;

                UpdateValues();
            }
        }

        public ColorSpace SelectedColorSpace
        {
            get { return _selectedColorSpace; }
            set
            {
                // Without the _items check, the constructor's call would return early, because
                // default(ColorSpace) already equals the field, and the item list would never be
                // built.
                if (value == _selectedColorSpace && _items != null) return;
                _selectedColorSpace = value;
                NotifyOfPropertyChange();

                // refresh models
                Items = SampleProperties.GetColorItems(_selectedColorSpace)
                    .Select(propertyName => new {propertyName, range = SampleProperties.GetItemValueRange(propertyName)})
                    .Select(entry => new {entry, range = entry.range ?? Tuple.Create(double.NegativeInfinity, double.PositiveInfinity)})
                    .Select(x => new NumericModel
                    {
                        Name = x.entry.propertyName,
                        Minimum = x.range.Item1,
                        Maximum = x.range.Item2,
                        StringFormat = FormatHelper.GetStringFormat(x.entry.propertyName),
                    })
                    .ToList();

                // Items has just been rebuilt from the names SampleProperties lists for the color
                // space; an item whose range is null gets bounds from negative to positive
                // infinity. The evaluator table is built from the same names, and ToDictionary
                // throws if two items share a name.
                _evaluators = Items.ToDictionary(x => x.Name, x => SampleProperties.GetPropertyInfo(x.Name).Evaluate);

                UpdateValues();
            }
        }

        public IColorData ColorData
        {
            get { return _sample.GetColorData(); }
            set
            {
                // Unchanged data is ignored. Note that no change notice is raised for ColorData
                // itself, only for the selectable flag.
                if (Equals(_sample.GetColorData(), value)) return;
                _sample.SetColorData(value);
                if (value == null)
                {
                    NotifyOfPropertyChange(nameof(IsIlluminantObserverSelectable));
                    return;
                }
                // Without spectral data, the data's own illuminant and observer become the
                // selection. That assignment also writes them into _propertySetting and recomputes
                // once, and the UpdateValues below then runs again.
                if (value.SpectralData == null)
                    IlluminantObserver = new IlluminantObserverPair(value.Illuminant, value.Observer);

                // Clearing the data raises the selectable flag above; the values stay as they were.
                NotifyOfPropertyChange(nameof(IsIlluminantObserverSelectable));
                UpdateValues();
            }
        }

        public IEnumerable<ColorSpace> ColorSpaces
        {
            get { return _colorSpaces; }
            set
            {
                if (Equals(value, _colorSpaces)) return;
                _colorSpaces = value;
                NotifyOfPropertyChange();
            }
        }

        public IEnumerable<IlluminantObserverPair> IlluminantObserverPairs
        {
            get { return _illuminantObserverPairs; }
            set
            {
                if (Equals(value, _illuminantObserverPairs)) return;
                _illuminantObserverPairs = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanUserChangeIlluminantObserver
        {
            get { return _canUserChangeIlluminantObserver; }
            set
            {
                if (value == _canUserChangeIlluminantObserver)
                    return;
                _canUserChangeIlluminantObserver = value;
                NotifyOfPropertyChange();
                // The derived flag depends on this value, so it is announced too.
                NotifyOfPropertyChange(nameof(IsIlluminantObserverSelectable));
            }
        }

        public bool CanUserChangeColorSpace
        {
            get { return _canUserChangeColorSpace; }
            set
            {
                if (value == _canUserChangeColorSpace)
                    return;
                _canUserChangeColorSpace = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
