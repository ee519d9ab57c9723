/*
 * Combines two bool bindings into one selection state and splits that state back. Convert returns
 * true only when both inputs are true bools; otherwise it leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Soldabex.ColorManager.ViewModels.Options
{
    class DataItemSourceListIsSelectedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2 && values[0] is bool && values[1] is bool)
            {
                return ((bool)values[0] && (bool)values[1]);
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                var isSelected = (bool)value;
                if (isSelected)
                {
                    // Selecting sets both sources to true; deselecting changes only the second
                    // source and leaves the first as it is.
                    return new object[] { true, true };
                }
                else
                {
                    return new object[] { Binding.DoNothing, false };
                }
            }
            return null;
        }
    }
}
