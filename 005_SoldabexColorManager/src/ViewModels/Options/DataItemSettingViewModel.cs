/*
 * Backs an options page where the user picks which sample properties appear in the sample list,
 * and edits settings for each property. InitCategories builds a category tree from
 * SampleProperties. InitDisplayedItems then fills DisplayedItems from the stored SampleListSetting
 * by matching stored names against the leaf items of that tree, so Categories must exist first. A
 * CollectionChanged handler keeps each item's IsEnable the opposite of its membership in
 * DisplayedItems and raises the dirty flags. Settings editors are created on first selection and
 * cached by setting key. Accept writes the displayed names and any modified cached settings into
 * the shared setting object, while Restore reloads from it and drops the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Soldabex.Color;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Widgets;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Options
{
    sealed class DataItemSettingViewModel : OptionBaseViewModel
    {
        DataCategoryModel _currentCategory;
        bool _canAddSelectedItems;
        bool _canRemoveSelectedItems;
        bool _isDisplayItemsChanged;
        bool _canRestore;
        /// <summary>
        /// Cache of settings editors keyed by SampleListSetting.GetPropertySettingKey, filled by
        /// GetPropertySettingViewModel; Accept reads and clears IsModified on these entries, and
        /// Restore empties the cache.
        /// </summary>
        Dictionary<string, ISamplePropertySettingViewModel> _propertySettingsViewModelsDict;
        /// <summary>
        /// Editor for the displayed item that is selected now, or null when that property has no
        /// editable settings.
        /// </summary>
        object _propertySettingsModel;

        public override string DisplayName { get { return S._("DataItemSettingViewModel"); } }
        public List<DataCategoryModel> Categories { get; set; }
        public object PropertySettingsModel
        {
            get { return _propertySettingsModel; }
            set
            {
                if (object.Equals(value, _propertySettingsModel)) { return; }
                _propertySettingsModel = value;
                NotifyOfPropertyChange();
            }
        }
        public RelayCommand AddSelectedItemsCommand { get; private set; }
        public RelayCommand RemoveSelectedItemsCommand { get; private set; }
        public RelayCommand AcceptCommand { get; private set; }
        public RelayCommand RestoreCommand { get; private set; }

        public DataCategoryModel CurrentCategory
        {
            get { return _currentCategory; }
            set
            {
                if (object.Equals(value, _currentCategory)) { return; }
                _currentCategory = value;
                NotifyOfPropertyChange();
                // if the current category has sub categories and none of them is selected, select its first sub-category
                if (_currentCategory != null && _currentCategory.HasSubCategory && _currentCategory.Items.Length > 0)
                {
                    // Auto-selects only when no sub-category is selected, so coming back to a
                    // category keeps the earlier sub-category choice.
                    if (_currentCategory.Items.All(x => !x.IsSelected))
                    {
                        _currentCategory.Items[0].IsSelected = true;
                    }
                }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            AddSelectedItemsCommand = new RelayCommand(
                o => AddSelectedItems(),
                o => CanAddSelectedItems);
            RemoveSelectedItemsCommand = new RelayCommand(
                o => RemoveSelectedItems(),
                o => CanRemoveSelectedItems);
            // Accept is enabled when the displayed list changed or any cached editor reports
            // unsaved edits; the null check covers the state before any item has been selected.
            AcceptCommand = new RelayCommand(
                o =>Accept(),
                o => IsDisplayItemsChanged || (_propertySettingsViewModelsDict != null && _propertySettingsViewModelsDict.Values.Any(x => x.IsModified)));
            RestoreCommand = new RelayCommand(
                o => Restore(),
                o => CanRestore);
            InitCategories();
            InitDisplayedItems();
            // The handler is attached after the first fill, so loading the stored items does not
            // mark the page as changed.
            DisplayedItems.CollectionChanged += (sender, e) =>
            {
                switch (e.Action)
                {
                    // Only the first element of NewItems or OldItems is read, which covers the
                    // single-item events that ObservableCollection raises for Add, Remove and
                    // indexer set; each case then jumps to Move to set the dirty flags.
                    case NotifyCollectionChangedAction.Add:
                        ((DataCategoryModel)e.NewItems[0]).IsEnable = false;
                        goto case NotifyCollectionChangedAction.Move;
                    case NotifyCollectionChangedAction.Remove:
                        ((DataCategoryModel)e.OldItems[0]).IsEnable = true;
                        goto case NotifyCollectionChangedAction.Move;
                    case NotifyCollectionChangedAction.Replace:
                        ((DataCategoryModel)e.OldItems[0]).IsEnable = true;
                        ((DataCategoryModel)e.NewItems[0]).IsEnable = false;
                        goto case NotifyCollectionChangedAction.Move;
                    case NotifyCollectionChangedAction.Move:
                    // Clear raises Reset, which only sets the flags; InitDisplayedItems re-enables
                    // the old items itself before clearing.
                    case NotifyCollectionChangedAction.Reset:
                        IsDisplayItemsChanged = true;
                        CanRestore = true;
                        break;
                    // The cases above cover all five NotifyCollectionChangedAction values, so this
                    // branch is reached only for a value outside the enum.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };
        }

        void InitDisplayedItems()
        {
            // Releases the previous items before the list is cleared: IsEnable true makes them
            // addable again and IsSelected false drops a stale selection, because the Reset event
            // does not re-enable anything.
            foreach (var item in DisplayedItems)
            {
                item.IsEnable = true;
                item.IsSelected = false;
            }
            DisplayedItems.Clear();
            var setting = SystemConfig.GetFunctionSetting<SampleListSetting>();
            var allDataItems = GetAllDataItems();
            // Stored names with no matching leaf are skipped, and the stored order is kept; if two
            // leaves share a name, the first one found is used.
            foreach (var displayedItem in setting.DisplayedItems)
            {
                var item = allDataItems.FirstOrDefault(a => a.Name == displayedItem);
                if (item != null)
                {
                    // Set here because at first load the handler is not attached yet.
                    item.IsEnable = false;
                    DisplayedItems.Add(item);
                }
            }
        }

        void InitCategories()
        {
            Categories = new List<DataCategoryModel>();
            foreach (var category in SampleProperties.GetPropertyCategories(
                    Enumerable.Range(0, 31).Select(a => 400 + a * 10)      // 400 to 700 in steps of 10
                ))
            {
                if (category.SubCategories != null)        // has sub category
                {
                    var subCategories = category.SubCategories
                                                .Select(x => new DataCategoryModel(x.Name, x.Properties))
                                                .ToArray();
                    // A parent node holds its sub-category models as its Items, so its leaves sit
                    // two levels down.
                    Categories.Add(new DataCategoryModel(category.Name, subCategories));
                }
                else if (category.Properties != null)
                {
                    Categories.Add(new DataCategoryModel(category.Name, category.Properties));
                }
            }
            // Selecting the first category also runs the setter's sub-category auto-selection.
            CurrentCategory = Categories[0];
        }

        // get all data items, explode all sub items
        List<DataCategoryModel> GetAllDataItems()
        {
            var allDataItems = new List<DataCategoryModel>();
            foreach (DataCategoryModel category in Categories)
            {
                if (!category.HasSubCategory)
                {
                    allDataItems.AddRange(category.Items);
                }
                else
                {
                    // Exactly two levels are flattened: the items of a sub-category are added as
                    // they are, without checking them for further children.
                    foreach (var subCategory in category.Items)
                    {
                        allDataItems.AddRange(subCategory.Items);
                    }
                }
            }
            return allDataItems;
        }

        public ObservableCollection<DataCategoryModel> DisplayedItems { get; } = new ObservableCollection<DataCategoryModel>();
        public bool CanAddSelectedItems
        {
            get
            {
                return _canAddSelectedItems;
            }
            set
            {
                if (value == _canAddSelectedItems) { return; }
                _canAddSelectedItems = value;
                NotifyOfPropertyChange();
                // Asks the CommandManager to raise RequerySuggested so command sources check
                // CanExecute again and the add and remove buttons update at once.
                CommandManager.InvalidateRequerySuggested();
            }
        }
        public bool CanRemoveSelectedItems
        {
            get
            {
                return _canRemoveSelectedItems;
            }
            set
            {
                if (value == _canRemoveSelectedItems) { return; }
                _canRemoveSelectedItems = value;
                NotifyOfPropertyChange();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public void AddSelectedItems()
        {
            if (CurrentCategory == null) { return; }
            IEnumerable<DataCategoryModel> selectedItems;
            if (CurrentCategory.HasSubCategory)
            {
                // With sub-categories, only the first sub-category that is both enabled and
                // selected is used, and its enabled, selected leaves are taken; the result is null
                // when no sub-category qualifies. Example: if sub-categories A and B are both
                // selected, only A's leaves are added.
                selectedItems = CurrentCategory.Items.FirstOrDefault(a => a.IsEnable && a.IsSelected)?.Items
                                    .Where(a => a.IsEnable && a.IsSelected);
            }
            else
            {
                selectedItems = CurrentCategory.Items.Where(a => a.IsEnable && a.IsSelected);
            }
            if (selectedItems != null)
            {
                // selectedItems is a lazy query over the Items array; clearing IsSelected and
                // IsEnable on a leaf that has already been yielded does not disturb the
                // enumeration of the later ones.
                foreach (var si in selectedItems)
                {
                    si.IsSelected = false;
                    si.IsEnable = false;
                    DisplayedItems.Add(si);
                }
            }
            // Adding saves at once through Accept, which also clears the dirty flags that the
            // handler has just set.
            Accept();
        }
        public void RemoveSelectedItems()
        {
            // copy & enumerate the selected items
            foreach (var selectedItem in DisplayedItems.Where(a => a.IsSelected).ToArray())
            {
                DisplayedItems.Remove(selectedItem);
                selectedItem.IsSelected = false;
                selectedItem.IsEnable = true;
            }
            // If this removal emptied the list, Accept shows a notice and returns without saving,
            // so the flags set by the handler stay on and Restore stays available.
            Accept();
        }
        /// <summary>
        /// Called from the view with the list's current selection. Any selection enables Remove,
        /// and curSelItem chooses the settings editor by its PropertyInfo.Name; a null curSelItem
        /// clears the editor.
        /// </summary>
        public void OnDisplayItemListSelectionChanged(IList selectedItems, DataCategoryModel curSelItem)
        {
            CanRemoveSelectedItems = selectedItems.Count > 0;
            PropertySettingsModel = (curSelItem == null ? null : GetPropertySettingViewModel(curSelItem.PropertyInfo.Name));
        }

        ISamplePropertySettingViewModel GetPropertySettingViewModel(string propertyName)
        {
            if (_propertySettingsViewModelsDict == null)
            {
                _propertySettingsViewModelsDict = new Dictionary<string, ISamplePropertySettingViewModel>();
            }
            var setting = SystemConfig.GetFunctionSetting<SampleListSetting>();
            var propertySettingKey = SampleListSetting.GetPropertySettingKey(propertyName);
            // if the view model of the type is already existed, return it
            if (_propertySettingsViewModelsDict.ContainsKey(propertySettingKey))
            {
                return _propertySettingsViewModelsDict[propertySettingKey];
            }
            // else, init the view model

            ISamplePropertySettingViewModel vm = null;
            // Each case builds an editor around the stored settings dictionary for the property;
            // some cases fall back to a default dictionary built from ColorSetting.
            switch (propertyName)
            {
                case "ColorDiffFormula_CMCDE":
                case "ColorDiffFormula_DLcmc":
                case "ColorDiffFormula_DCcmc":
                case "ColorDiffFormula_DHcmc":
                case "ColorDiffFormula_DE2000":
                case "ColorDiffFormula_DL2000":
                case "ColorDiffFormula_DC2000":
                case "ColorDiffFormula_DH2000":
                case "ColorDiffFormula_DE1994":
                case "ColorDiffFormula_DL1994":
                case "ColorDiffFormula_DC1994":
                case "ColorDiffFormula_DH1994":
                    var dictOfColorDiffFormulaFactors = setting.GetPropertySetting(propertyName);
                    vm = new ColorFormulaFactorsViewModel { PropertySetting = dictOfColorDiffFormulaFactors };
                    // When a difference-formula property has no stored settings, the editor gets
                    // its factors from ColorSetting for the matching delta-E method, and
                    // PropertySetting stays null.
                    if (dictOfColorDiffFormulaFactors == null)
                    {
                        var formulaFactorsVm = (ColorFormulaFactorsViewModel)vm;
                        if (SampleProperties.IsCieDe00Item(propertyName))
                        {
                            formulaFactorsVm.Factors = ColorSetting.GetDeMethodFactors(DeltaEMethod.CIEDE2000);
                        }
                        else if (SampleProperties.IsCieDe94Item(propertyName))
                        {
                            formulaFactorsVm.Factors = ColorSetting.GetDeMethodFactors(DeltaEMethod.CIEDE1994);
                        }
                        else if (SampleProperties.IsCmcDeItem(propertyName))
                        {
                            formulaFactorsVm.Factors = ColorSetting.GetDeMethodFactors(DeltaEMethod.CMCDE);
                        }
                    }
                    break;
                case "ColorIndex_MI":
                    var dictOfMIIlluminantObserver = setting.GetPropertySetting(propertyName)
                                                   ?? SampleListSetting.GetDefaultPropertySetting(propertyName, ColorSetting);
                    vm = new IlluminantObserverSelectorViewModel(
                                        SampleProperties
                                            .GetValidIlluminantObserverTuples(propertyName)
                                            .Select(x => new IlluminantObserverPair
                                            (
                                                x.Item1, x.Item2
                                            )))
                    {
                        Label = S._("s_RefIlluminantObserver"),
                        PropertySetting = dictOfMIIlluminantObserver,
                    };
                    break;
                case "ColorIndex_555Shade":
                    var dictOf555ShadeS = setting.GetPropertySetting(propertyName)
                                                   ?? SampleListSetting.GetDefaultPropertySetting(propertyName, ColorSetting);
                    vm = new ShadeNumberToleranceSettingViewModel { PropertySetting = dictOf555ShadeS };
                    break;
                case "Color_RGB_R":
                case "Color_RGB_G":
                case "Color_RGB_B":
                case "Color_PseudoColor":
                    var dictOfRGB = setting.GetPropertySetting(propertyName)
                                       ?? SampleListSetting.GetDefaultPropertySetting(propertyName, ColorSetting);
                    vm = new RgbSettingViewModel { PropertySetting = dictOfRGB };
                    break;
                default:
                    var dict = setting.GetPropertySetting(propertyName);
                    // Default case: the stored settings are used first. Defaults are used only
                    // when SampleProperties reports that the property has settings. A null result
                    // means no editor, and nothing is cached.
                    if (dict == null
                        && SampleProperties.HasPropertySettings(propertyName))
                    {
                        dict = SampleListSetting.GetDefaultPropertySetting(propertyName, ColorSetting);
                    }
                    if (dict == null) { return null; }
                    // Only a dictionary with exactly the two keys Illuminant and Observer gets the
                    // illuminant and observer picker; any other shape leaves vm null.
                    if (dict.Count == 2 && dict.ContainsKey("Illuminant") && dict.ContainsKey("Observer"))
                    {
                        vm = new IlluminantObserverSelectorViewModel(
                                    SampleProperties.GetValidIlluminantObserverTuples(propertyName)
                                        .Select(x => new IlluminantObserverPair
                                        (
                                            x.Item1, x.Item2
                                        )))
                        { PropertySetting = dict };
                    }
                    break;
            }
            // Null results are not cached, so such properties are looked up again on every
            // selection.
            if (vm != null)
            {
                _propertySettingsViewModelsDict[propertySettingKey] = vm;
            }
            return vm;
        }

        /// <summary>
        /// Uses the same rule as AddSelectedItems, so Add is enabled only when that method would
        /// add at least one leaf; CanAddSelectedItems is set nowhere else, so this must run
        /// whenever the selection or the current category changes.
        /// </summary>
        public void UpdateCanAddSelectedItems()
        {
            if (CurrentCategory != null)
            {
                var items = CurrentCategory.HasSubCategory
                    ? CurrentCategory.Items.FirstOrDefault(a => a.IsEnable && a.IsSelected)?.Items
                    : CurrentCategory.Items;
                CanAddSelectedItems = items != null && items.Any(a => a.IsEnable && a.IsSelected);
            }
            else
            {
                CanAddSelectedItems = false;
            }
        }

        public bool IsDisplayItemsChanged
        {
            get { return _isDisplayItemsChanged; }
            set
            {
                if (value == _isDisplayItemsChanged) { return; }
                _isDisplayItemsChanged = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanRestore
        {
            get { return _canRestore; }
            set
            {
                if (value == _canRestore) { return; }
                _canRestore = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// async void, so callers such as AddSelectedItems go on before the notice closes, and
        /// nothing can await this method.
        /// </summary>
        public async void Accept()
        {
            if (DisplayedItems.Count == 0)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, S._("DisplayedItemCantBeEmpty"));
                // at least one item should be displayed
                return;
            }
            // The flags are cleared before the write; the stored list is then replaced as a whole,
            // in displayed order.
            CanRestore = false;
            IsDisplayItemsChanged = false;
            var setting = SystemConfig.GetFunctionSetting<SampleListSetting>();
            setting.DisplayedItems.Clear();
            setting.DisplayedItems.AddRange(DisplayedItems.Select(a => a.Name));
            // Only settings of properties that are still displayed are saved; edits cached for a
            // removed property keep IsModified true and keep Accept enabled.
            if (_propertySettingsViewModelsDict != null)
            {
                foreach (var item in setting.DisplayedItems)
                {
                    var key = SampleListSetting.GetPropertySettingKey(item);
                    if (_propertySettingsViewModelsDict.ContainsKey(key) && _propertySettingsViewModelsDict[key].IsModified)
                    {
                        setting.SetPropertySetting(item, _propertySettingsViewModelsDict[key].PropertySetting);
                        _propertySettingsViewModelsDict[key].IsModified = false;
                    }
                }
            }
            // Marks the shared setting object as modified; nothing here writes it to storage.
            setting.IsModified = true;
        }

        public void Restore()
        {
            // The reload raises collection events that set the flags, so the flags are cleared
            // after it. Clearing the cache drops unsaved editor edits, and later selections build
            // editors from the stored values.
            InitDisplayedItems();
            CanRestore = false;
            IsDisplayItemsChanged = false;
            _propertySettingsViewModelsDict?.Clear();
        }
    }
}
