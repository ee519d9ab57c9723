/*
 * Runs bound values through the @_ extension and handles keys shaped like "Spectral…_At_<digits>"
 * specially. Non-strings use their ToString text, and null becomes an empty string.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.Converters
{
    internal class StringTranslationConverter : IValueConverter
    {
        #region Methods

        public static object Translate(string key)
        {
            // For "SpectralValue_At_450" the key becomes "SpectralValue_At$0$", and "450" is
            // passed to @_ as its extra argument.
            var match =
                Regex.Match(key, "^(Spectral\\w+_At)_(\\d+)$");
            if (match.Success)
                return (match.Groups[1].Value + "$0$").@_(match.Groups[2].Value);
            return key.@_();
        }
        #endregion
        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str != null)
                return Translate(str);

            return value != null ? value.ToString().@_() : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
