/*
 * Turns a string into a displayable object. "Type Kind" or "Type,Kind" creates a
 * MahApps.Metro.IconPacks control by reflection and sets its Kind. Other strings that form a
 * well-formed URI become an Image showing a BitmapImage. Anything else leaves the target
 * unchanged.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using MahApps.Metro.IconPacks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Soldabex.ColorManager.Converters
{
    internal class IconConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str != null)
            {
                // Splitting on both comma and space means "PackIconMaterial, Home" gives three
                // parts, one of them empty, so it goes to the URI check instead of the icon path.
                var pair = str.Split(new char[] { ',', ' ' });
                if (pair.Length == 2)
                {
                    var type = pair[0];
                    var kind = pair[1];
                    var assembly = Assembly.Load("MahApps.Metro.IconPacks");
                    var t = assembly.GetType("MahApps.Metro.IconPacks." + type);
                    // The enum type is the type name plus "Kind", so "PackIconMaterial" pairs with
                    // "PackIconMaterialKind". If either type is missing, DoNothing is returned.
                    var kindT = assembly.GetType("MahApps.Metro.IconPacks." + type + "Kind");
                    if (t != null && kindT != null)
                    {
                        var icon = t.GetConstructor(new Type[] { }).Invoke(new object[] { });
                        try
                        {
                            // Kind names match case-insensitively, and an unknown kind returns
                            // null rather than DoNothing.
                            var kv = Enum.Parse(kindT, kind, true);
                            t.GetProperty("Kind").SetValue(icon, kv);
                            return icon;
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }
                else if(Uri.IsWellFormedUriString(str,UriKind.RelativeOrAbsolute))
                {
                    // Any other text is loaded as an image only if it forms a well-formed URI,
                    // absolute or relative.
                    var bitmap = new BitmapImage(new Uri(str, UriKind.RelativeOrAbsolute));
                    var image = new Image();
                    image.Source = bitmap;
                    return image;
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
