using System;
using System.Configuration;
using System.IO;

namespace Soldabex.ColorManager
{
    /// <summary>
    /// The program's configuration file: the colour database connection, the instrument plug-in and the theme.
    /// </summary>
    internal static class AppConfig
    {
        public static Configuration Configuration { get; } =
            ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        public static string AppBaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Where the instrument plug-ins are kept.</summary>
        public static string InstrumentDllDirectory => Path.Combine(AppBaseDirectory, "Instruments");

        /// <summary>The path of the chosen instrument plug-in (stored relative to the program, or full).</summary>
        public static string InstrumentProvider
        {
            get
            {
                var path = GetAppSetting(nameof(InstrumentProvider));
                return string.IsNullOrEmpty(path) ? null : Path.GetFullPath(Path.Combine(AppBaseDirectory, path));
            }
            set => SetAppSetting(nameof(InstrumentProvider), value);
        }

        public static string GetAppSetting(string key)
        {
            return Configuration.AppSettings.Settings[key]?.Value;
        }

        public static void SetAppSetting(string key, string value)
        {
            var settings = Configuration.AppSettings.Settings;
            settings.Remove(key);
            if (value != null)
                settings.Add(key, value);
            Configuration.Save(ConfigurationSaveMode.Modified);
        }
    }
}
