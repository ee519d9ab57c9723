using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using MahApps.Metro;
using Soldabex.ColorManager.Core;
using Soldabex.Communication.CommDevice.Serial;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager
{
    /// <summary>
    /// Starts the program: the saved language and theme, the saved settings, the MEF container with what the shell
    /// imports, the serial-port watcher and the main window; saves the settings and closes the instrument on exit.
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        private CompositionContainer _container;
        private SystemConfig _systemConfig;

        public AppBootstrapper()
        {
            Initialize();
        }

        /// <summary>The settings file, beside the saved language.</summary>
        internal static string SystemConfigPath => Path.Combine(Path.GetDirectoryName(LocalUtil.SettingFile), "SystemConfig.json");

        protected override void Configure()
        {
            LocalUtil.LoadCulture();
            _systemConfig = LoadSystemConfig();
            var eventAggregator = new EventAggregator();
            _container = new CompositionContainer(new AggregateCatalog(AssemblySource.Instance.Select(x => new AssemblyCatalog(x))));
            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(eventAggregator);
            batch.AddExportedValue(_container);
            batch.AddExportedValue(_systemConfig);
            batch.AddExportedValue<IFunctionProvider>(new FunctionProvider(GetType().Assembly));
            _container.Compose(batch);

            SerialPortService.PortsChanged += (sender, e) => eventAggregator.PublishOnUIThread(e);
        }

        /// <summary>The saved settings, read with every function setting type known; new ones when there are none.</summary>
        private SystemConfig LoadSystemConfig()
        {
            if (File.Exists(SystemConfigPath))
            {
                var settingTypes = GetType().Assembly.GetTypes()
                    .Where(x => typeof(IFunctionSetting).IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface);
                try
                {
                    return SystemConfig.Load(SystemConfigPath, settingTypes) ?? new SystemConfig();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("Reading the settings \"{0}\" failed: {1}", SystemConfigPath, ex.Message);
                }
            }
            return new SystemConfig();
        }

        /// <summary>The registered export of the contract, or null when there is none.</summary>
        protected override object GetInstance(Type service, string key)
        {
            var contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
            return _container.GetExportedValues<object>(contract).FirstOrDefault();
        }

        /// <summary>Applies the saved theme to the loaded application resources, then shows the shell.</summary>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            ThemeManager.ChangeAppStyle(Application.Current, ThemeManager.GetAccent(AppConfig.GetAppSetting("AccentColorName")),
                ThemeManager.GetAppTheme(AppConfig.GetAppSetting("AppThemeName")));
            DisplayRootViewFor<IShell>();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SystemConfigPath));
            _systemConfig.Save(SystemConfigPath);
            var shell = IoC.Get<IShell>();
            shell.Densitometer?.Close();
            shell.ColorDb?.Dispose();
        }
    }
}
