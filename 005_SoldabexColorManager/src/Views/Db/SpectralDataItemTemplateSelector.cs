/*
 * Template selectors for the database views. One picks a spectral row's template by whether the
 * item is enabled. The other picks a tolerance editor template by the runtime type of the
 * tolerance object.
 */
using System.Windows;
using System.Windows.Controls;
using Soldabex.ColorManager.ViewModels.Db;

namespace Soldabex.ColorManager.Views.Db
{
    class SpectralDataItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTemplate { get; set; }
        
        public DataTemplate NullTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var citem = item as SpectralDataItem;
            // Disabled items, null and anything that is not a SpectralDataItem all get
            // NullTemplate.
            if(citem != null && citem.IsEnable)
                return ItemTemplate;
            return NullTemplate;
        }
    }

    class ToleranceTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CIEDE76Template { get; set; }

        public DataTemplate CIEDE00Template { get; set; }

        public DataTemplate CIEDE94Template { get; set; }

        public DataTemplate CMCDETemplate { get; set; }

        public DataTemplate DeltaLabTemplate { get; set; }

        public DataTemplate DeltaLCHTemplate { get; set; }

        public DataTemplate DensityTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The type tests run in this order, and the first match wins.
            if (item is Soldabex.ColorDb.ToleranceCIEDE1976)
                return CIEDE76Template;
            else if (item is Soldabex.ColorDb.ToleranceCIEDE1994)
                return CIEDE94Template;
            else if (item is Soldabex.ColorDb.ToleranceCIEDE2000)
                return CIEDE00Template;
            else if (item is Soldabex.ColorDb.ToleranceCMCDE)
                return CMCDETemplate;
            else if (item is Soldabex.ColorDb.ToleranceDeltaLab)
                return DeltaLabTemplate;
            else if (item is Soldabex.ColorDb.ToleranceDeltaLCH)
                return DeltaLCHTemplate;
            else if (item is Soldabex.ColorDb.ToleranceDensity)
                return DensityTemplate;
            // Unrecognised types fall through to the base selector, which returns null in WPF.
            return base.SelectTemplate(item, container);
        }
    }
}
