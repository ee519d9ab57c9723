/*
 * Compares a bound value with the converter parameter to give a bool, and on the way back turns
 * true into the parameter. String parameters are parsed to match int, double or enum values, and
 * other pairs use object equality.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Soldabex.ColorManager.Converters
{
    internal class BoolEquationConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var param = parameter as string;
                if (param != null)
                {
                    if (value is int)
                    {
                        var i = (int)value;
                        return i == int.Parse(param);
                    }
                    if (value is double)
                    {
                        var d = (double)value;
                        // Doubles count as equal within 1e-6, and parsing uses the invariant
                        // culture, so "0.5" matches 0.5000001 whatever the UI culture.
                        return Math.Abs(d - double.Parse(param, CultureInfo.InvariantCulture)) < 1e-6;
                    }
                    if (value is Enum)
                        return Equals(value, Enum.Parse(value.GetType(), param));

                }
            }
            catch
            {
                // A parameter that can't be parsed, such as "abc" against an int, gives false
                // instead of throwing.
                return false;
            }
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                var param = parameter as string;
                if (param != null)
                {
                    try
                    {
                        if (targetType == typeof(int))
                            return int.Parse(param);
                        if (targetType == typeof(double))
                            return double.Parse(param, CultureInfo.InvariantCulture);
                        if (targetType.IsSubclassOf(typeof(Enum)))
                            return Enum.Parse(targetType, param);
                    }
                    catch
                    {
                    }

                }
                // If parsing fails or the target type is none of these, the raw parameter is
                // written back.
                return parameter;
            }

            // Only true writes back; any other value leaves the source unchanged.
            return Binding.DoNothing;
        }
        #endregion
    }
}
