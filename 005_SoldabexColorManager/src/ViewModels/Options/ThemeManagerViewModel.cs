/*
 * Lists the MahApps accents and app themes as brush swatches and preselects the pair currently
 * applied to the application. A selection is applied only through DoChangeTheme or DoChangeAccent.
 * On deactivation, the names of the theme and accent then in effect are saved to the app settings.
 * In each DetectAppStyle result, Item1 is the app theme and Item2 the accent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using MahApps.Metro;
using Soldabex.ColorManager.Core;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Options
{
    class ThemeListItemData
    {
        public string Name { get; set; }
        public System.Windows.Media.Brush BorderColorBrush { get; set; }
        public System.Windows.Media.Brush ColorBrush { get; set; }
    }
    /// <summary>
    /// 主题管理
    /// </summary>
    [BriefView(typeof(ThemeManagerViewModel))]
    sealed class ThemeManagerViewModel : Screen, IOptionViewModel
    {
        public override string DisplayName => _(nameof(ThemeManagerViewModel));
        public List<ThemeListItemData> Accents { get; set; }
        public List<ThemeListItemData> AppThemes { get; set; }
        public ThemeListItemData AccentColor { get; set; }
        public ThemeListItemData AppTheme { get; set; }
        public ThemeManagerViewModel()
        {
            {
                // An accent swatch carries only a fill brush. The as-cast gives null when the
                // resource is missing or is not a Brush.
                Accents = ThemeManager.Accents.Select(a => new ThemeListItemData()
                    {
                        Name = a.Name,
                        ColorBrush = a.Resources["AccentColorBrush"] as System.Windows.Media.Brush
                    })
                    .ToList();
                // A theme swatch uses its white brush as the fill and its black brush as the
                // border, previewing background against foreground.
                AppThemes = ThemeManager.AppThemes.Select(a => new ThemeListItemData()
                    {
                        Name = a.Name,
                        ColorBrush = a.Resources["WhiteColorBrush"] as System.Windows.Media.Brush,
                        BorderColorBrush = a.Resources["BlackColorBrush"] as System.Windows.Media.Brush,
                    })
                    .ToList();

                var theme = ThemeManager.DetectAppStyle(Application.Current);
                // Items are matched by name. A name absent from the list leaves the selection
                // null.
                AppTheme = AppThemes.FirstOrDefault(a => a.Name == theme.Item1.Name);
                AccentColor = Accents.FirstOrDefault(a => a.Name == theme.Item2.Name);
            }
        }
        protected override void OnDeactivate(bool close)
        {
            var theme = ThemeManager.DetectAppStyle(Application.Current);
            // The saved values come from what is actually applied, so a selection left without a
            // Do call is not persisted.
            AppConfig.SetAppSetting("AccentColorName", theme.Item2.Name);
            AppConfig.SetAppSetting("AppThemeName", theme.Item1.Name);
            base.OnDeactivate(close);
        }
        public void DoChangeTheme()
        {
            // Uses the selected AppTheme, which must be non-null.
            ThemeManager.ChangeAppTheme(Application.Current, AppTheme.Name);
        }
        public void DoChangeAccent()
        {
            var theme = ThemeManager.DetectAppStyle(Application.Current);
            // The detected app theme is passed back so that only the accent changes.
            ThemeManager.ChangeAppStyle(Application.Current, ThemeManager.GetAccent(AccentColor.Name), theme.Item1);
        }
    }
}
