/*
 * Edits the default lower and upper tolerances of numeric sample properties, grouped by category.
 * OnInitialize builds one ToleranceItemModel for each double-valued property in the listed
 * categories that has a stored default in ToleranceSetting, turns NaN bounds into null, and shows
 * the items through a view grouped on CategoryName. Any property change on an item sets
 * CanAcceptChanged. AcceptChanged writes every item back into the shared setting unless an item
 * reports errors, and ResetAsDefault overwrites the bounds with the software defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Options
{
    [BriefView(typeof(DefaultToleranceSettingViewModel), "DefaultToleranceSetting")]
    class DefaultToleranceSettingViewModel : OptionBaseViewModel
    {
        /// <summary>
        /// The order here sets the order in which items are added, and with it the order in which
        /// groups first appear in the view.
        /// </summary>
        static readonly SamplePropertyCategoryType[] CategoryTypes =
            {
                SamplePropertyCategoryType.Colorimetry,
                SamplePropertyCategoryType.Colorant,
                SamplePropertyCategoryType.ColorIndex,
                SamplePropertyCategoryType.ColorDifference,
                SamplePropertyCategoryType.Color
            };
        List<ToleranceItemModel> _items;
        bool _canAcceptChanged;

        public override string DisplayName { get { return S._("DefaultToleranceSetting"); } }
        public ICollectionView ToleranceItemsView { get; set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _items = new List<ToleranceItemModel>();
            var setting = SystemConfig.GetFunctionSetting<ToleranceSetting>();
            foreach (var category in CategoryTypes)
            {
                foreach (var item in SampleProperties.GetCategoryItems(category, ColorSetting.Wavelengths))
                {
                    // Properties that are not double-valued are skipped, as are properties with no
                    // stored default pair.
                    if (item.ValueType != typeof(double)) continue;
                    var pair = setting.GetDefaultToleranceOfProperty(item.Name);
                    if (pair != null)
                    {
                        var tolItem = new ToleranceItemModel(
                            categoryName: category.ToString(),
                            name: item.Name,
                            lower: double.IsNaN(pair.Lower) ? (double?) null : pair.Lower,
                            upper: double.IsNaN(pair.Upper) ? (double?) null : pair.Upper);
                        _items.Add(tolItem);
                        tolItem.PropertyChanged += TolItemChanged;
                    }
                }
            }
            // GetDefaultView returns the shared default view of this list, so the grouping added
            // next applies to every binding to _items.
            ToleranceItemsView = CollectionViewSource.GetDefaultView(_items);
            ToleranceItemsView.GroupDescriptions.Add(new PropertyGroupDescription("CategoryName"));
        }

        private void TolItemChanged(object sender, PropertyChangedEventArgs e)
        {
            CanAcceptChanged = true;
        }

        public bool CanAcceptChanged
        {
            get { return _canAcceptChanged; }
            set
            {
                if (value == _canAcceptChanged) { return; }
                _canAcceptChanged = value;
                NotifyOfPropertyChange();
            }
        }

        public void AcceptChanged()
        {
            // The warning is not awaited; the method returns at once, nothing is saved and
            // CanAcceptChanged stays true.
            if (_items.Any(x => x.HasErrors))
            {
                Shell.ShowWarningAsync(DisplayName, S._("s_ThereAreInvalidValues"));
                return;
            }
            var setting = SystemConfig.GetFunctionSetting<ToleranceSetting>();
            if (setting.DefaultSettingsOfAllTheToleranceItems == null)
            {
                setting.DefaultSettingsOfAllTheToleranceItems = new Dictionary<string, ToleranceItem>();
            }
            foreach (var item in _items)
            {
                // Every item is written, changed or not, replacing any existing entry with the
                // same name.
                setting.DefaultSettingsOfAllTheToleranceItems[item.Name] = new ToleranceItem(item.Lower, item.Upper);
            }
            CanAcceptChanged = false;
        }

        public void ResetAsDefault()
        {
            foreach (var item in _items)
            {
                var toleranceItem = ToleranceSetting.GetSoftwareDefaultToleranceItem(item.Name);
                // Only the edited items change here; the shared setting is updated only when
                // AcceptChanged runs.
                item.Lower = toleranceItem.Lower;
                item.Upper = toleranceItem.Upper;
            }
        }
    }
}
