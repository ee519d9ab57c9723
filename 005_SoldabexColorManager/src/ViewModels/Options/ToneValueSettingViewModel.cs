/*
 * Edits the tone value formula in ToneValueSetting and, for the Yule-Nielsen formula, one factor
 * per density colour. OnInitialize loads the setting. OnActivate pushes the stored formula through
 * its setter, which builds one editable row per stored factor, and then works out whether all
 * factors are equal. Coefficient copies a single value to every row, and IsAllTheSame seeds that
 * value from the first row. OnDeactivate writes the formula back, and also the row factors when
 * Yule-Nielsen is chosen.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.Density;
using static Soldabex.LanguageTrans.S;
using DensityColor = Soldabex.Density.DensityColor;

namespace Soldabex.ColorManager.ViewModels.Options
{

    /// <summary>
    /// One editable factor row for a density colour, raising change notifications so its bound
    /// field refreshes.
    /// </summary>
    class ToneValueCoefficientItemModel : PropertyChangedBase
    {
        double _coefficient;
        public DensityColor DensityColor { get; set; }
        public double Coefficient
        {
            get => _coefficient;
            set
            {
                // Exact equality: assigning the current value raises no notification.
                if (value.Equals(_coefficient))
                {
                    return;
                }

                _coefficient = value;
                NotifyOfPropertyChange(nameof(Coefficient));
            }
        }

        public ToneValueCoefficientItemModel(DensityColor densityColor, double coefficient)
        {
            DensityColor = densityColor;
            Coefficient = coefficient;
        }
    }
    /// <summary>
    /// 网点增大模型
    /// </summary>
    [BriefView(typeof(ToneValueSettingViewModel), nameof(ToneValueSetting))]
    internal class ToneValueSettingViewModel : OptionBaseViewModel
    {
        ToneValueFormula _toneValueFormula;
        bool _hasCoefficients;
        ToneValueCoefficientItemModel[] _coefficients;
        
        bool _isAllTheSame;
        double _coefficient;

        ToneValueSetting Setting { get; set; }
        public override string DisplayName => _(nameof(ToneValueSetting));
        /// <summary>
        /// 色值计算公式
        /// </summary>
        public ToneValueFormula ToneValueFormula
        {
            get => _toneValueFormula;
            set
            {
                if (value == _toneValueFormula)
                {
                    return;
                }

                _toneValueFormula = value;
                NotifyOfPropertyChange(nameof(ToneValueFormula));

                // Only Yule-Nielsen carries factors. Other formulas clear the rows, so the view
                // hides them.
                HasCoefficients = value == ToneValueFormula.YuleNielsen;
                if (value == ToneValueFormula.YuleNielsen)
                {
                    // Rows are rebuilt from the stored factors on every switch to Yule-Nielsen, so
                    // edits made before switching away are not kept.
                    Coefficients = Setting.YuleNielsenFactors
                        .Select(x => new ToneValueCoefficientItemModel(x.Key, x.Value))
                        .ToArray();
                }
                else
                {
                    Coefficients = null;
                }
            }
        }

        /// <summary>
        /// 网点增大系数
        /// </summary>
        public ToneValueCoefficientItemModel[] Coefficients
        {
            get => _coefficients;
            set
            {
                // Compares array references, not contents.
                if (Equals(value, _coefficients))
                {
                    return;
                }

                _coefficients = value;
                NotifyOfPropertyChange(nameof(Coefficients));
            }
        }

        /// <summary>
        /// 是否包含网点增大系数
        /// </summary>
        public bool HasCoefficients
        {
            get => _hasCoefficients;
            set
            {
                if (value == _hasCoefficients)
                {
                    return;
                }

                _hasCoefficients = value;
                NotifyOfPropertyChange(nameof(HasCoefficients));
            }
        }
        /// <summary>
        /// 系数是否全部相同
        /// </summary>
        public bool IsAllTheSame
        {
            get => _isAllTheSame;
            set
            {
                if (value == _isAllTheSame)
                {
                    return;
                }

                _isAllTheSame = value;
                NotifyOfPropertyChange(nameof(IsAllTheSame));
                if (value && HasCoefficients)
                {
                    // The first row's factor goes through the Coefficient setter, which copies it
                    // to each row when it differs from the current shared value. For example, rows
                    // 1.2 and 1.5 both become 1.2.
                    Coefficient = Coefficients[0].Coefficient;
                }
            }
        }
        /// <summary>
        /// 网点增大系数
        /// </summary>
        public double Coefficient
        {
            get => _coefficient;
            set
            {
                if (value.Equals(_coefficient))
                {
                    return;
                }

                _coefficient = value;
                NotifyOfPropertyChange(nameof(Coefficient));
                // Rows are null whenever the formula is not Yule-Nielsen.
                if (Coefficients != null)
                {
                    foreach (var item in Coefficients)
                    {
                        item.Coefficient = value;
                    }
                }
            }
        }
        protected override void OnInitialize()
        {
            Setting = SystemConfig.GetFunctionSetting<ToneValueSetting>();
            // The setting is loaded here, before OnActivate reads it.
            base.OnInitialize();
        }
        protected override void OnActivate()
        {
            base.OnActivate();
            // Assigned through the setter so that HasCoefficients and the rows follow the stored
            // formula.
            ToneValueFormula = Setting.ToneValueFormula;

            // The Y factor is the reference value for the all-equal check.
            var firstCoefficient = Setting.YuleNielsenFactors[DensityColor.Y];

            //系数全部一样
            _isAllTheSame = Setting.YuleNielsenFactors.Values.All(x => x == firstCoefficient);
            _coefficient = IsAllTheSame ? firstCoefficient : 1;
        }
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Stored factors are updated only under Yule-Nielsen. Other formulas leave them as
            // they were.
            Setting.ToneValueFormula = ToneValueFormula;
            if (ToneValueFormula == ToneValueFormula.YuleNielsen)
            {
                foreach (var item in Coefficients)
                {
                    // Each row overwrites the entry for its own colour.
                    Setting.YuleNielsenFactors[item.DensityColor] = item.Coefficient;
                }
            }
        }
    }
}
