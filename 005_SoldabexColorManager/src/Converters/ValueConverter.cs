/*
 * Wraps a delegate as a one-way value converter. It applies the delegate only when the value is a
 * TIn and a TOut can be assigned to the requested target type.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Soldabex.ColorManager.Converters
{
    internal class ValueConverter<TIn, TOut> : IValueConverter
    {
        #region Fields

        private Func<TIn, TOut> _converter;
        #endregion
        #region Constructors

        public ValueConverter(Func<TIn, TOut> converter)
        {
            _converter = converter;
        }
        #endregion
        #region IValueConverter。

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value always fails the TIn check, even for reference or nullable types, so
            // null gives DoNothing.
            if (value is TIn && targetType.IsAssignableFrom(typeof(TOut)))
            {
                var item = (TIn)value;
                return _converter(item);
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
