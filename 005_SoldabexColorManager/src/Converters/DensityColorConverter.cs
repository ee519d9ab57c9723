/*
 * Maps each DensityColor member to display text by running a "DensityColor"-prefixed key through
 * @_, and maps short names back to members. The two directions aren't symmetric: Convert returns
 * the @_ result, while ConvertBack expects the bare names "C", "M", "Y", "K", "Spot" or "Auto".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Soldabex.Density;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.Converters
{
    internal class DensityColorConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DensityColor)
            {
                var color = (DensityColor)value;
                // A DensityColor value outside these six cases falls through to Binding.DoNothing.
                switch (color)
                {
                    case DensityColor.Auto:
                        return "DensityColorAuto".@_();
                    case DensityColor.C:
                        return "DensityColorC".@_();
                    case DensityColor.M:
                        return "DensityColorM".@_();
                    case DensityColor.Y:
                        return "DensityColorY".@_();
                    case DensityColor.K:
                        return "DensityColorK".@_();
                    case DensityColor.Spot:
                        return "DensityColorSpot".@_();
                }
            }
            return Binding.DoNothing;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str != null)
            {
                // Matching is exact and case-sensitive, so "c" or " C" are rejected and the source
                // stays unchanged.
                switch (str)
                {
                    case "C":
                        return DensityColor.C;
                    case "M":
                        return DensityColor.M;
                    case "Y":
                        return DensityColor.Y;
                    case "K":
                        return DensityColor.K;
                    case "Spot":
                        return DensityColor.Spot;
                    case "Auto":
                        return DensityColor.Auto;
                }
            }
            return Binding.DoNothing;
        }
        #endregion
    }
}
