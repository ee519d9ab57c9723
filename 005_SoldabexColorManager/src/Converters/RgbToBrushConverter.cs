/*
 * Converts colors held as sRGB, as a packed uint or as "#"-prefixed hex text into a
 * SolidColorBrush, and turns a SolidColorBrush back into sRGB. Both packed forms are read as ARGB,
 * with alpha in the top byte.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Soldabex.Color;

namespace Soldabex.ColorManager.Converters
{
    /// <summary>
    /// 1.色値を Brush へ変換するコンバータです。
    /// 色値は以下の形式で指定されている必要があります。
    /// - uint
    /// - string ("#" + uint)
    /// - sRGB
    /// 2.逆変換では、SolidColorBrush を sRGB へ変換します。
    /// </summary>
    public class RgbToBrushConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is sRGB)
            {
                var rgb = (sRGB)value;
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(rgb.A, rgb.R, rgb.G, rgb.B));
            }
            else if (value is uint)
            {
                var val = (uint)value;
                // GetBytes uses machine byte order. On little-endian machines 0xFF336699 gives
                // bytes 99, 66, 33, FF (hex), so index 3 is alpha and index 0 is blue.
                var bytes = BitConverter.GetBytes(val);
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]));
            }
            else
            {
                var str = value as string;
                if (str != null && str.StartsWith("#"))
                {
                    try
                    {
                        // The text after "#" is parsed as hex, so "#80FF0000" is red at about half
                        // opacity. A six-digit "#FF0000" has zero alpha and is fully transparent.
                        var val = uint.Parse(str.Substring(1), NumberStyles.HexNumber);
                        var bytes = BitConverter.GetBytes(val);
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]));
                    }
                    catch
                    {
                        // Text that isn't valid hex, or that overflows a uint, leaves the target
                        // unchanged instead of throwing.
                        return Binding.DoNothing;
                    }
                }
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var brush = value as SolidColorBrush;
            if (brush != null)
                return new sRGB(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

            return Binding.DoNothing;
        }

        #endregion
    }
}
