/*
 * Builds a comma-separated description of a Tolerance. It starts with its tolerance type run
 * through @_, then adds details that depend on its subtype, and ends with its measurement
 * condition. Values that aren't a Tolerance leave the target unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Soldabex.ColorDb;
using Soldabex.ColorManager.DbConnection;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.Converters
{
    internal class DbToleranceNameConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tol = value as Tolerance;
            if (tol != null)
            {
                var result = new List<string>();
                result.Add(tol.ToleranceType.ToString().@_());

                var colorTol = tol as ColorTolerance;
                if (colorTol != null)
                {
                    // For color tolerances the pair "<illuminant>/<observer>°" is added only when
                    // both an illuminant and an observer are set.
                    if (colorTol.Illuminant != null)
                    {
                        if (colorTol.Observer.HasValue)
                            result.Add(string.Format("{0}/{1}°", colorTol.Illuminant, colorTol.Observer));

                    }
                }
                else
                {
                    var densityTol = tol as ToleranceDensity;
                    if (densityTol != null)
                    {
                        if (densityTol.IsAbsolute.HasValue)
                        {
                            // IsAbsolute picks the name of either the Absolute or the MinusPaper
                            // member of Settings.DensityWhiteBase, which is then run through @_. A
                            // null IsAbsolute adds nothing here.
                            var val = densityTol.IsAbsolute.Value ? Settings.DensityWhiteBase.Absolute.ToString() : Settings.DensityWhiteBase.MinusPaper.ToString();
                            result.Add(val.@_());
                        }
                        if (densityTol.DensityStatus != null)
                            result.Add(densityTol.DensityStatus.@_());
                    }
                }


                // The id is resolved to a measurement condition through ColorDbHelper, and that
                // condition's text is appended last.
                if (tol.MeasurementSpecificationId.HasValue)
                    result.Add(ColorDbHelper.GetMeasurementCondition(tol.MeasurementSpecificationId.Value).ToString().@_());

                return string.Join(", ", result);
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
