/*
 * Chooses a list template for each item: a DataCategoryModel with sub-categories gets
 * HierarchicalTemplate, any other DataCategoryModel gets DefaultTemplate, and all other items fall
 * back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Soldabex.ColorManager.ViewModels.Options
{
    class DataItemListContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate HierarchicalTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var dataCategoryModel = item as DataCategoryModel;
            if (dataCategoryModel == null) { return base.SelectTemplate(item, container); }
            if (dataCategoryModel.HasSubCategory) { return HierarchicalTemplate; }
            return DefaultTemplate;
        }
    }
}
