/*
 * Backs a tolerance settings panel that offers tolerance models and optional lists of measurement
 * conditions, illuminant/observer pairs, density statuses and density types, and tracks the
 * selection in each. The constructor selects the first entry of every list it receives; a null
 * list leaves its selection null and, where a Settable flag exists for it, makes that flag false.
 * Derived flags such as HasColorDiffFormulaFactors and IsIlluminantObserverSettable are read from
 * ToleranceModel and are re-announced when their inputs change. DensityStatus and IsAbsolute
 * translate between the selected strings and typed values, with sentinel strings standing for
 * "all". Static factories supply the defaults used by the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Soldabex.ColorDb;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.DataCore.Data;
using Soldabex.Density;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class ToleranceSettingViewModel : PropertyChangedBase
    {
        private ICollection<string> _illuminantObserverPairs;
        private string _selectedIlluminantObserver;
        private ICollection<ToleranceModel> _toleranceModels;
        private bool _isColorDiffFormulaFactorsEditable;
        private ToleranceModel _toleranceModel;
        private ICollection<string> _measurementConditions;
        private string _selectedMeasurementCondition;
        private ICollection<string> _densityStatusValues;
        private ICollection<string> _densityTypes;
        private string _selectedDensityStatus;
        private string _selectedDensityType;


        /// <summary>
        /// Uses all the default tolerance models and density lists, but passes null for measurement
        /// conditions and illuminant/observer pairs, so both of those selectors are not settable.
        /// </summary>
        public ToleranceSettingViewModel()
            : this(GetDefaultToleranceModels(), null, null, GetDefaultDensityStatusValues(), GetDefaultDensityTypes())
        {
        }

        public ToleranceSettingViewModel(ICollection<ToleranceModel> toleranceModels,
            ICollection<string> measurementConditions = null,
            ICollection<string> illuminantObserverPairs = null,
            ICollection<string> densityStatusValues = null,
            ICollection<string> densityTypes = null,
            bool isColorDiffFormulaFactorsEditable = false)
        {
            _toleranceModels = toleranceModels;
            if (_toleranceModels != null)
            {
                // First throws on an empty collection, so any non-null list passed here must have
                // at least one entry; the same holds for each list below.
                _toleranceModel = _toleranceModels.First();
            }

            _illuminantObserverPairs = illuminantObserverPairs;
            if (_illuminantObserverPairs != null)
            {
                // Reads through the property, which returns the field assigned just above.
                _selectedIlluminantObserver = IlluminantObserverPairs.First();
            }

            _isColorDiffFormulaFactorsEditable = isColorDiffFormulaFactorsEditable;

            _measurementConditions = measurementConditions;
            if (_measurementConditions != null)
                _selectedMeasurementCondition = _measurementConditions.First();

            _densityStatusValues = densityStatusValues;
            if (_densityStatusValues != null)
                _selectedDensityStatus = _densityStatusValues.First();

            _densityTypes = densityTypes;
            if (_densityTypes != null)
                _selectedDensityType = _densityTypes.First();
        }

        public bool IsColorDiffFormulaFactorsEditable
        {
            get { return _isColorDiffFormulaFactorsEditable; }
            set
            {
                if (value == _isColorDiffFormulaFactorsEditable) return;
                _isColorDiffFormulaFactorsEditable = value;
                NotifyOfPropertyChange("IsColorDiffFormulaFactorsEditable");
                // HasColorDiffFormulaFactors depends on this flag, so it is re-announced as well.
                NotifyOfPropertyChange("HasColorDiffFormulaFactors");
            }
        }

        #region Tolerance Type

        public bool CanCommit
        {
            get
            {
                // With no model selected, or a model without items, there is nothing to validate,
                // so commit is allowed.
                if (ToleranceModel?.ToleranceItems == null)
                {
                    return true;
                }
                // Evaluated on every read; nothing in this class announces a change to CanCommit,
                // so a binding sees a new value only when it reads again.
                return ToleranceModel.ToleranceItems.All(x => !x.HasErrors);
            }
        }

        public ICollection<ToleranceModel> ToleranceModels
        {
            get { return _toleranceModels; }
            set
            {
                if (!Equals(value, _toleranceModels))
                {
                    _toleranceModels = value;
                    NotifyOfPropertyChange("ToleranceModels");
                }
            }
        }

        public ToleranceModel ToleranceModel
        {
            get { return _toleranceModel; }
            set
            {
                if (Equals(value, _toleranceModel))
                {
                    return;
                }
                _toleranceModel = value;
                NotifyOfPropertyChange("ToleranceModel");
                // Both derived flags read ToleranceModel, so they are announced together with it.
                NotifyOfPropertyChange("HasColorDiffFormulaFactors");
                NotifyOfPropertyChange("IsIlluminantObserverSettable");
            }
        }

        /// <summary>
        /// Builds new model instances on every call, so each caller gets its own editable set. With
        /// withNone true, a None model with no items and no factors comes first, giving eight
        /// models; with withNone false there are seven, starting with CIEDE1976.
        /// </summary>
        public static ToleranceModel[] GetDefaultToleranceModels(bool withNone = false)
        {
            var toleranceModels = new[]
            {
                new ToleranceModel
                {
                    // No Factors are set here, so HasFactors and HasColorDiffFormulaFactors are
                    // both false while CIEDE1976 is selected.
                    Name = ToleranceType.CIEDE1976.ToString(),
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiffFormula_DE1976", null, 1d)
                    }
                },
                new ToleranceModel
                {
                    Name = ToleranceType.CIEDE1994.ToString(),
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiffFormula_DE1994", null, 1d)
                    },
                    Factors = new[]
                    {
                        new NumericModel("KL94", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}"),
                        new NumericModel("KC94", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}"),
                        new NumericModel("KH94", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}")
                    }
                },
                new ToleranceModel
                {
                    Name = ToleranceType.CIEDE2000.ToString(),
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiffFormula_DE2000", null, 1d)
                    },
                    Factors = new[]
                    {
                        new NumericModel("KL00", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}"),
                        new NumericModel("KC00", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}"),
                        new NumericModel("KH00", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}")
                    }
                },
                new ToleranceModel
                {
                    Name = ToleranceType.CMCDE.ToString(),
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiffFormula_CMCDE", null, 1d)
                    },
                    Factors = new[]
                    {
                        new NumericModel("KLcmc", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}"),
                        new NumericModel("KCcmc", 1d, 0.01d, 9.99d, 0.1d, "{0:F2}")
                    }
                },
                new ToleranceModel
                {
                    Name = ToleranceType.DeltaLab.ToString(),
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiff_CIELAB_L", -0.8,
                            0.8),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiff_CIELAB_a", -0.8,
                            0.8),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiff_CIELAB_b", -0.8,
                            0.8)
                    }
                },
                new ToleranceModel
                {
                    Name = ToleranceType.DeltaLCH.ToString(),
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiff_CIELAB_L", -0.8,
                            0.8),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiff_CIELCH_C", -0.8,
                            0.8),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "ColorDiff_CIELCH_H", -0.8,
                            0.8)
                    }
                },
                new ToleranceModel
                {
                    Name = ToleranceType.Density.ToString(),
                    IsDensityTolerance = true,
                    ToleranceItems = new[]
                    {
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "DensityDiff_C", -0.1, 0.1),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "DensityDiff_M", -0.1, 0.1),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "DensityDiff_Y", -0.1, 0.1),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "DensityDiff_K", -0.1, 0.1),
                        new ToleranceItemModel(SamplePropertyCategoryType.Sample.ToString(), "DensityDiff_Spot", -0.1,
                            0.1)
                    }
                }
            };

            // The None model leaves ToleranceItems null, so CanCommit is true while it is
            // selected, and IsDensityTolerance stays false.
            return withNone
                ? new[]
                {
                    new ToleranceModel()
                    {
                        Name = ToleranceType.None.ToString()
                    }
                }.Concat(toleranceModels).ToArray()
                : toleranceModels;
        }

        #endregion

        #region IlluminantObseremr

        public bool IsIlluminantObserverSettable
        {
            // Uses `== false` rather than `!` so that a null ToleranceModel gives false, since the
            // lifted comparison of null with false is false. For example, the Density model gives
            // false, and DeltaLab with pairs present gives true.
            get { return IlluminantObserverPairs != null && ToleranceModel?.IsDensityTolerance == false; }
        }

        public bool HasColorDiffFormulaFactors
        {
            get
            {
                // Factors are offered only when editing is enabled; then CMCDE gives true and
                // DeltaLab gives false, because DeltaLab's Factors is null.
                if (IsColorDiffFormulaFactorsEditable)
                {
                    return ToleranceModel?.Factors != null;
                }
                return false;
            }
        }

        public ICollection<string> IlluminantObserverPairs
        {
            get { return _illuminantObserverPairs; }
            set
            {
                if (Equals(value, _illuminantObserverPairs)) return;
                _illuminantObserverPairs = value;
                NotifyOfPropertyChange("IlluminantObserverPairs");
                // IsIlluminantObserverSettable checks this list for null, so it is re-announced
                // here.
                NotifyOfPropertyChange("IsIlluminantObserverSettable");
            }
        }

        public string SelectedIlluminantObserver
        {
            get { return _selectedIlluminantObserver; }
            set
            {
                if (Equals(value, _selectedIlluminantObserver)) return;
                _selectedIlluminantObserver = value;
                NotifyOfPropertyChange("SelectedIlluminantObserver");
            }
        }

        #endregion

        #region DensityStatus

        public ICollection<string> DensityStatusValues
        {
            get { return _densityStatusValues; }
            set
            {
                if (Equals(value, _densityStatusValues)) return;
                _densityStatusValues = value;
                NotifyOfPropertyChange("DensityStatusValues");
            }
        }

        public string SelectedDensityStatus
        {
            get { return _selectedDensityStatus; }
            set
            {
                if (value == _selectedDensityStatus) return;
                _selectedDensityStatus = value;
                NotifyOfPropertyChange("SelectedDensityStatus");
            }
        }

        public DensityStatus? DensityStatus
        {
            get
            {
                // The sentinel means no status filter and maps to null.
                if (this.SelectedDensityStatus == "s_AllDensityStatus")
                {
                    return null;
                }
                // Requires the selection to be a DensityStatus member name; Enum.Parse throws on
                // null and on any unknown name.
                return (DensityStatus) Enum.Parse(typeof(DensityStatus), this.SelectedDensityStatus);
            }
            set
            {
                // Round trip with the getter: null maps to the sentinel, and a member maps to its
                // own name.
                this.SelectedDensityStatus = value == null ? "s_AllDensityStatus" : value.ToString();
            }
        }

        #endregion

        #region DensityType

        public ICollection<string> DensityTypes
        {
            get { return _densityTypes; }
            set
            {
                if (Equals(value, _densityTypes)) return;
                _densityTypes = value;
                NotifyOfPropertyChange("DensityTypes");
            }
        }

        public string SelectedDensityType
        {
            get { return _selectedDensityType; }
            set
            {
                if (value == _selectedDensityType) return;
                _selectedDensityType = value;
                NotifyOfPropertyChange("SelectedDensityType");
            }
        }

        public bool? IsAbsolute
        {
            get
            {
                // Three results: the sentinel gives null (no filter), the Absolute name gives
                // true, and anything else gives false, including MinusPaper, a null selection or
                // an unknown string.
                if (this.SelectedDensityType == "s_AllDensityTypes")
                {
                    return null;
                }
                if (this.SelectedDensityType == DensityWhiteBase.Absolute.ToString())
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Mirrors the getter; false always selects the MinusPaper name.
                if (value == null)
                {
                    this.SelectedDensityType = "s_AllDensityTypes";
                }
                else if (value == true)
                {
                    this.SelectedDensityType = DensityWhiteBase.Absolute.ToString();
                }
                else
                {
                    this.SelectedDensityType = DensityWhiteBase.MinusPaper.ToString();
                }
            }
        }

        #endregion

        #region MeasurementCondition

        public ICollection<string> MeasurementConditions
        {
            get { return _measurementConditions; }
            set
            {
                if (Equals(value, _measurementConditions)) return;
                _measurementConditions = value;
                NotifyOfPropertyChange("MeasurementConditions");
                // IsMeasurementConditionSettable is derived from this list, so it is re-announced
                // here.
                NotifyOfPropertyChange("IsMeasurementConditionSettable");
            }
        }

        public string SelectedMeasurementCondition
        {
            get { return _selectedMeasurementCondition; }
            set
            {
                if (value == _selectedMeasurementCondition) return;
                _selectedMeasurementCondition = value;
                NotifyOfPropertyChange("SelectedMeasurementCondition");
            }
        }

        public bool IsMeasurementConditionSettable
        {
            // False only when no measurement condition list was given.
            get { return MeasurementConditions != null; }
        }

        public bool IsToleranceTypeSettable
        {
            // False only when no tolerance model list is set.
            get { return ToleranceModels != null; }
        }

        #endregion

        public static string[] GetDefaultDensityStatusValues()
        {
            // The sentinel comes first, so the constructor's First() selects "all" by default; it
            // is followed by every DensityStatus name in the order Enum.GetNames returns them.
            List<string> densityStatusValues = new List<string>
            {
                "s_AllDensityStatus"
            };
            densityStatusValues.AddRange(Enum.GetNames(typeof(DensityStatus)));
            return densityStatusValues.ToArray();
        }

        public static string[] GetDefaultDensityTypes()
        {
            // The sentinel comes first for the same reason; the other two entries are exactly the
            // strings that IsAbsolute produces and recognizes.
            return new[]
            {
                "s_AllDensityTypes",
                DensityWhiteBase.Absolute.ToString(),
                DensityWhiteBase.MinusPaper.ToString()
            };
        }
    }
}
