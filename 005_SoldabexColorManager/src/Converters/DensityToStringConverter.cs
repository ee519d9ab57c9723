/*
 * Formats a density as text. The density comes from a double, a SampleModel or a DensityModel, and
 * it is formatted with the precision format of the ColorSetting reached through the shell from
 * Caliburn.Micro's IoC.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;

namespace Soldabex.ColorManager.Converters
{
    internal class DensityToStringConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // NaN means no density: unsupported inputs such as null and models whose Density is
            // NaN both end up showing "-----".
            double density = double.NaN;
            if (value is double)
            {
                var val = (double)value;
                density = val;
            }
            else
            {
                var sampleModel = value as SampleModel;
                if (sampleModel != null)
                    density = sampleModel.Density;
                else
                {
                    var densityModel = value as DensityModel;
                    if (densityModel != null)
                        density = densityModel.Density;
                }
            }
            // The shell lookup runs on every call, even when the result is only the dashes.
            var setting = IoC.Get<IShell>().SystemConfig.GetFunctionSetting<ColorSetting>();
            if (!double.IsNaN(density))
                return density.ToString(setting.DensityPrecisionFormat);
            return "-----";
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
