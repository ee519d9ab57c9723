/*
 * Edits the descending list of tint patch percentages held in ToneValueIncreaseSetting.
 * OnInitialize loads the setting, then Restore copies its array into TintPatches. Choosing a new
 * TintPatchCount replaces the rows with fixed defaults and immediately calls Accept. Accept writes
 * the rows back to the setting only when each percentage is strictly lower than the one before it.
 */
using Caliburn.Micro;
using System.Linq;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Options
{
    /// <summary>
    /// 色值增大设置模型
    /// </summary>
    class TintPatchItemModel
    {
        /// <summary>
        /// One-based position, used as the patch number in error messages.
        /// </summary>
        public int Index { get; set; }
        public double Percentage { get; set; }
    }
    /// <summary>
    /// 色增大设置
    /// </summary>
    class ToneValueIncreaseSettingViewModel : OptionBaseViewModel
    {
        /// <summary>
        /// Restore writes this backing field directly, so loading stored values does not go through
        /// the setter and replace them with defaults.
        /// </summary>
        int _tintPatchCount;
        public override string DisplayName => _(nameof(ToneValueIncreaseSettingViewModel));

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The setting must be loaded before Restore, which reads Setting.TintPatches.
            Setting = SystemConfig.GetFunctionSetting<ToneValueIncreaseSetting>();
            Restore();
        }

        ToneValueIncreaseSetting Setting { get; set; }
        /// <summary>
        /// 网点百分比集合
        /// </summary>
        public BindableCollection<TintPatchItemModel> TintPatches { get; } = new BindableCollection<TintPatchItemModel>();
        /// <summary>
        /// 网点个数集
        /// </summary>
        public int[] TintPatchCountItems { get; } = new[] { 1, 2, 3 };
        /// <summary>
        /// 网点个数
        /// </summary>
        public int TintPatchCount
        {
            get => _tintPatchCount;
            set
            {
                if (value == _tintPatchCount)
                {
                    return;
                }

                _tintPatchCount = value;
                NotifyOfPropertyChange(nameof(TintPatchCount));
                // Defaults are built first, so Accept validates and stores the new list.
                SetAsDefault();
                Accept();
            }
        }
        /// <summary>
        /// 设置为默认
        /// </summary>
        public void SetAsDefault()
        {
            // Counts other than 1, 2 or 3 leave the list empty.
            TintPatches.Clear();
            if (TintPatchCount == 1)
            {
                TintPatches.Add(new TintPatchItemModel { Index = 1, Percentage = 50 });
            }
            else if (TintPatchCount == 2)
            {
                TintPatches.AddRange(new[]
                {
                    new TintPatchItemModel
                    {
                        Index = 1,
                        Percentage = 80,
                    },
                    new TintPatchItemModel
                    {
                        Index = 2,
                        Percentage = 40

                    },
                });
            }
            else if (TintPatchCount == 3)
            {
                TintPatches.AddRange(new[]
                {
                    new TintPatchItemModel
                    {
                        Index = 1,
                        Percentage = 75,
                    },
                    new TintPatchItemModel
                    {
                        Index = 2,
                        Percentage = 50

                    },
                    new TintPatchItemModel
                    {
                        Index = 3,
                        Percentage = 25

                    },
                });
            }
        }
        /// <summary>
        /// 确定修改
        /// </summary>
        public async void Accept()
        {
            // The check requires strictly falling values. For example, 75, 50, 25 passes, while
            // 80, 80 stops at i = 1 and reports patch 2 against patch 1. The loop bound is
            // TintPatchCount, not the row count.
            for (int i = 1; i < TintPatchCount; i++)
            {
                if (TintPatches[i].Percentage >= TintPatches[i - 1].Percentage)
                {
                    await Shell.ShowErrorAsync(DisplayName, _("The patch {0} can not greater than patch {1}", i + 1, i));
                    return;
                }
            }
            // Percentages are stored as whole numbers. Math.Round rounds halves to even, so 62.5
            // becomes 62 and 63.5 becomes 64.
            Setting.TintPatches = TintPatches.Select(a => (int)System.Math.Round(a.Percentage)).ToArray();
        }

        /// <summary>
        /// 恢复上次设置
        /// </summary>
        public void Restore()
        {
            TintPatches.Clear();
            if (Setting.TintPatches != null)
            {
                // The count follows the stored array length, which may fall outside the 1–3
                // offered in TintPatchCountItems.
                _tintPatchCount = Setting.TintPatches.Length;
                TintPatches.AddRange(Enumerable.Range(0, _tintPatchCount).Select(a => new TintPatchItemModel
                {
                    Index = a + 1,
                    Percentage = Setting.TintPatches[a],
                }));
            }
            else
            {
                // With nothing stored, three default rows (75, 50, 25) are shown. They are not
                // written to the setting until Accept runs.
                _tintPatchCount = 3;
                SetAsDefault();
            }

            // The setter was bypassed, so the view is told about the new count here.
            NotifyOfPropertyChange(nameof(TintPatchCount));
        }
    }
}
