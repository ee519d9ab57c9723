/*
 * One node of a category tree for choosing sample data. A leaf wraps a SamplePropertyInfo and
 * takes its name. A group holds child nodes, either built from property infos or passed in
 * directly. The enable and selection flags raise change notifications for binding.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    using System.Collections.Generic;
    using System.Linq;
    using Caliburn.Micro;
    using DataCore.Data;

    internal class DataCategoryModel : PropertyChangedBase
    {
        private bool _isEnable = true;
        private bool _isSelected;
        public string Name { get; }
        public DataCategoryModel[] Items { get; }
        public SamplePropertyInfo PropertyInfo => _propertyInfo;

        /// <summary>
        /// True only when every child has its own Items. Null Items gives false, and an empty array
        /// gives true, because All holds over no elements.
        /// </summary>
        public bool HasSubCategory => Items?.All(a => a.Items != null) ?? false;
        private SamplePropertyInfo _propertyInfo;

        public bool IsEnable
        {
            get => _isEnable;
            set
            {
                if (value == _isEnable) return;
                _isEnable = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                NotifyOfPropertyChange();
            }
        }

        public DataCategoryModel(SamplePropertyInfo propertyInfo)
        {
            // Leaf nodes keep Items null. propertyInfo must not be null, since its Name is read.
            _propertyInfo = propertyInfo;
            Name = propertyInfo.Name;
        }
        public DataCategoryModel(string name, IEnumerable<SamplePropertyInfo> items = null)
        {
            Name = name;
            // A null items argument leaves Items null, giving a node with neither children nor
            // PropertyInfo.
            if (items != null)
                Items = items.Select(a => new DataCategoryModel(a)).ToArray();
        }

        public DataCategoryModel(string name, params DataCategoryModel[] items)
        {
            Name = name;
            Items = items;
        }
    }
}
