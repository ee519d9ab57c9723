/*
 * Edits the weighting factors of a color-difference formula through three NumericModel items; the
 * third item is hidden for the CMC kind. Assigning Factors copies the L, C and H values of a
 * recognised kind into the items. Reading Factors writes the item values back into the stored
 * object by reflection, so each read returns the object updated with the latest edits.
 * PropertySetting converts between that object and a dictionary keyed either by ColorSetting
 * property names or by whole factor objects under fixed keys. Any change to an item sets
 * IsModified, and assigning Factors clears it.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.DataCore.Data;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class ColorFormulaFactorsViewModel : PropertyChangedBase, ISamplePropertySettingViewModel
    {
        private IColorFormulaFactors _factors;
        private bool _isModified;

        public BindableCollection<NumericModel> Items { get; } = new BindableCollection<NumericModel>();

        public ColorFormulaFactorsViewModel()
        {
            // The three items stand for the L, C and H factors in that order, and Factors relies
            // on these indexes. All three are created with the same arguments and the standard
            // "F2" format, two decimal places.
            Items.AddRange(new[]
            {
                new NumericModel("KL", 1, 0.01, 9.99, 0.1, "F2"),
                new NumericModel("KC", 1, 0.01, 9.99, 0.1, "F2"),
                new NumericModel("KH", 1, 0.01, 9.99, 0.1, "F2"),
            });
            // Any property change of an item marks the view model modified, including a change of
            // IsVisible.
            foreach (var item in Items)
                item.PropertyChanged += (sender, args) => IsModified = true;
        }

        public IColorFormulaFactors Factors
        {
            get
            {
                // With no factors object stored, the items are not written anywhere and null is
                // returned.
                if (_factors == null)
                    return null;
                // The properties are looked up by name on the object's runtime type, so any kind
                // with L, C or H properties receives the current item values. A property that is
                // not found is skipped by the null-conditional call. Every read of Factors
                // performs this write-back, including each read made by PropertySetting.
                var type = _factors.GetType();
                var lPropertyInfo = type.GetProperty(nameof(ICIEDE2000Factors.L));
                var cPropertyInfo = type.GetProperty(nameof(ICIEDE2000Factors.C));
                var hPropertyInfo = type.GetProperty(nameof(ICIEDE2000Factors.H));
                lPropertyInfo?.SetValue(_factors, Items[0].Value);
                cPropertyInfo?.SetValue(_factors, Items[1].Value);
                hPropertyInfo?.SetValue(_factors, Items[2].Value);

                return _factors;
            }
            set
            {
                if (Equals(value, _factors))
                    return;
                _factors = value;
                NotifyOfPropertyChange();

                // Kinds are tested in the order 2000, 1994, CMC. A null object, or one of none of
                // these kinds, leaves the items as they were.
                if (_factors is ICIEDE2000Factors factors00)
                {
                    Items[0].Value = factors00.L;
                    Items[1].Value = factors00.C;
                    Items[2].Value = factors00.H;
                    Items[2].IsVisible = true;
                }
                else if (_factors is ICIEDE1994Factors factors94)
                {
                    Items[0].Value = factors94.L;
                    Items[1].Value = factors94.C;
                    Items[2].Value = factors94.H;
                    Items[2].IsVisible = true;
                }
                else if (_factors is ICMCFactors factorsCmc)
                {
                    Items[0].Value = factorsCmc.L;
                    Items[1].Value = factorsCmc.C;
                    // This branch sets no H value, so the third item keeps its old value and is
                    // hidden instead.
                    Items[2].IsVisible = false;
                }
                // This runs last because the item changes above fire the handlers that set
                // IsModified to true.
                IsModified = false;
            }
        }

        public IDictionary<string, object> PropertySetting
        {
            get
            {
                // Each call builds a new dictionary from the written-back result of Factors: three
                // entries for 2000 and 1994, two for CMC, and null when no recognised kind is
                // stored.
                if (Factors is ICIEDE2000Factors factors00)
                    return new Dictionary<string, object>
                    {
                        [nameof(ColorSetting.KL00)] = factors00.L,
                        [nameof(ColorSetting.KC00)] = factors00.C,
                        [nameof(ColorSetting.KH00)] = factors00.H,
                    };
                if (Factors is ICIEDE1994Factors factors94)
                    return new Dictionary<string, object>
                    {
                        [nameof(ColorSetting.KL94)] = factors94.L,
                        [nameof(ColorSetting.KC94)] = factors94.C,
                        [nameof(ColorSetting.KH94)] = factors94.H,
                    };
                if (Factors is ICMCFactors factorsCmc)
                    return new Dictionary<string, object>
                    {
                        [nameof(ColorSetting.KLcmc)] = factorsCmc.L,
                        [nameof(ColorSetting.KCcmc)] = factorsCmc.C,
                    };
                return null;
            }
            set
            {
                // A null dictionary clears the factors, and the items keep their current values.
                if (value == null)
                {
                    Factors = null;
                    return;
                }

                if (value.ContainsKey(nameof(ColorSetting.KL00)) && value.ContainsKey(nameof(ColorSetting.KC00)) &&
                    value.ContainsKey(nameof(ColorSetting.KH00)))
                {
                    Factors = new CIEDE00Factors
                    {
                        L = Convert.ToDouble(value[nameof(ColorSetting.KL00)]),
                        C = Convert.ToDouble(value[nameof(ColorSetting.KC00)]),
                        H = Convert.ToDouble(value[nameof(ColorSetting.KH00)])
                    };
                }
                else if (value.ContainsKey(nameof(ColorSetting.KLcmc)) &&
                         value.ContainsKey(nameof(ColorSetting.KCcmc)))
                {
                    Factors = new CMCDEFactors
                    {
                        L = Convert.ToDouble(value[nameof(ColorSetting.KLcmc)]),
                        C = Convert.ToDouble(value[nameof(ColorSetting.KCcmc)]),
                    };
                }
                else if (value.ContainsKey(nameof(ColorSetting.KL94)) && value.ContainsKey(nameof(ColorSetting.KC94)) &&
                         value.ContainsKey(nameof(ColorSetting.KH94)))
                {
                    Factors = new CIEDE94Factors
                    {
                        L = Convert.ToDouble(value[nameof(ColorSetting.KL94)]),
                        C = Convert.ToDouble(value[nameof(ColorSetting.KC94)]),
                        H = Convert.ToDouble(value[nameof(ColorSetting.KH94)])
                    };
                }
                else if (value.ContainsKey("CIEDE00Factors"))
                {
                    // The stored value must be an ICIEDE2000Factors or the cast throws. A new
                    // object is built from it, so later write-backs go to that new object, not the
                    // one held in the dictionary.
                    Factors = new CIEDE00Factors((ICIEDE2000Factors)value["CIEDE00Factors"]);
                }
                else if (value.ContainsKey("CIEDE94Factors"))
                {
                    Factors = new CIEDE94Factors((ICIEDE1994Factors)value["CIEDE94Factors"]);
                }
                else if (value.ContainsKey("CMCDEFactors"))
                {
                    Factors = new CMCDEFactors((ICMCFactors)value["CMCDEFactors"]);
                }
                else throw new ArgumentException();
            }
        }

        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (value == _isModified) return;
                _isModified = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
