/*
 * Picks the color values of a ColorSample whose measurement condition equals the parameter. A
 * string target gets their value types as a comma-separated list, and a brush target gets a brush.
 * Other inputs, no match or other target types leave the binding target unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Soldabex.ColorDb;
using Soldabex.ColorManager.DbConnection;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.Converters
{
    internal class DbColorValueGetterConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return Binding.DoNothing;

            // A parameter that isn't a string is compared by its ToString text.
            var param = parameter as string ?? parameter.ToString();
            var sample = value as ColorSample;
            if (sample != null)
            {
                var colorValues = sample.ColorValues.Where(x => x.MeasurementSpecification.MeasurementCondition == param).ToArray();
                if (colorValues.Length == 0)
                    return Binding.DoNothing;

                if (targetType == typeof(string))
                    return string.Join(", ", colorValues.Select(x => x.ColorValueType.@_()));
                if (targetType == typeof(Brush) || targetType == typeof(SolidColorBrush))
                {
                    // The brush comes from the first matching value whose type isn't "DENSITY",
                    // converted by ColorDbHelper to its pseudo color. FromRgb makes the brush
                    // fully opaque. If every match is "DENSITY", the target is left unchanged.
                    ColorValue colorValue = colorValues.FirstOrDefault(x => x.ColorValueType != "DENSITY");
                    if (colorValue != null)
                    {
                        Color.sRGB pseudoColor = ColorDbHelper.ToColorData(colorValue).PseudoColor;
                        return new SolidColorBrush(System.Windows.Media.Color.FromRgb(pseudoColor.R, pseudoColor.G, pseudoColor.B));
                    }
                }
                
            }
            return Binding.DoNothing;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
