/*
 * Hosts the main window as a MEF-exported Caliburn.Micro conductor that shows one screen at a
 * time. On initialization it opens the color database, asking for a connection when none is
 * configured. It then builds the options screen and selects the first function catalog, whose
 * active functions decide which option pages exist. Once the view loads, it loads the instrument
 * provider and starts a background worker that scans serial ports, possibly through a Bluetooth
 * dongle, until a densitometer opens; port insertion and removal events restart or end that
 * connection. Calibration and measurement run on the thread pool behind progress dialogs, and
 * results reach other screens as messages published through the event aggregator.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Microsoft.Data.ConnectionUI;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.IO.Ports;
using Config = System.Configuration.Configuration;
using ToastNotificationMsg;

namespace Soldabex.ColorManager.ViewModels
{
    using DataCore;
    using ColorDb;
    using InstrumentCore;
    using Communication.CommDevice.Serial;
    using ColorManager.Core;
    using DbConnection;
    using Settings;
    using ColorManager.ViewModels.Options;
    using System.Text.RegularExpressions;
    using Db;
    using MahApps.Metro.IconPacks;
    using MahApps.Metro.Controls;
    using ColorManager.ViewModels.Db;
    using Soldabex.ColorManager.Models;
    using Soldabex.LanguageTrans;
    using Utility;
    using Communication.EhMc17;

    /// <summary>
    /// Exported to MEF as IShell. The constructor subscribes the instance to the event aggregator,
    /// so the three Handle methods receive language, instrument-provider and port-change messages.
    /// </summary>
    [Export(typeof(IShell))]
    public sealed class ShellViewModel : Conductor<object>.Collection.OneActive, IShell
        , IHandle<LanguageChangedMessage>
        , IHandle<Options.InstrumentProviderChangedMessage>
        , IHandle<PortsChangedArgs>
    {
        /// <summary>
        /// Holds a single element, created in OnInitialize; UpdateOptions always fills element 0.
        /// </summary>
        private OptionsViewModel[] _optionsViewModels;
        private IFunctionCatalog _currentCatalog;
        /// <summary>
        /// Materialized array of the current catalog's functions. Its Lazy entries are the items
        /// that ActivateItem and Measure receive.
        /// </summary>
        private IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> _activeFunctions;
        /// <summary>
        /// Backing field for Densitometer. Only the property setter assigns it, which keeps the
        /// result-event subscription paired with the current instrument.
        /// </summary>
        private IDensitometer _densitometer;
        private IWindowManager _windowManager;

        public string VersionInfo
        {
            // The version comes from the executing assembly's name and is appended, with no
            // separator, to the text returned for the key.
            get { return S._("SoftWareVerionTordaro") + Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Filled on demand by ToggleFlyout and GetFlyoutViewModel; each entry is found again later
        /// by its view model.
        /// </summary>
        public BindableCollection<FlyoutModel> Flyouts { get; } = new BindableCollection<FlyoutModel>();

        [ImportingConstructor]
        public ShellViewModel(
            CompositionContainer container,
            IEventAggregator eventAggregator,
            IWindowManager windowManager,
            SystemConfig systemConfig)
        {
            _windowManager = windowManager;
            CompositionContainer = container;
            EventAggregator = eventAggregator;
            EventAggregator.Subscribe(this);
            SystemConfig = systemConfig;
            var assembly = typeof(ShellViewModel).Assembly;
            // GetCustomAttribute returns null when the assembly has no AssemblyTitleAttribute, so
            // the title attribute must be present for construction to succeed.
            DisplayName = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
        }

        public ColorDbContext ColorDb { get; private set; }

        public IFunctionProvider FunctionProvider { get; set; }

        public IWindowManager WindowManager => _windowManager;

        public IFunctionCatalog CurrentCatalog
        {
            get => _currentCatalog;
            set
            {
                // Order matters: the name is stored in SystemConfig and bound views are notified
                // before UpdateActiveFunctions rebuilds the function list and the option pages. A
                // null value fails at the Name access.
                _currentCatalog = value;
                SystemConfig.CurrentCatalog = CurrentCatalog.Name;
                NotifyOfPropertyChange(nameof(CurrentCatalog));
                UpdateActiveFunctions(_currentCatalog.ActiveFunctions);
            }
        }

        /// <summary>
        /// Rebuilds the pages of OptionsViewModels[0]: the provider's common options first, then
        /// one page for each active function whose target type has a function-setting attribute
        /// naming a view-model type. Each added page is created lazily through that type's
        /// parameterless constructor, so nothing is instantiated until the options screen reads it.
        /// OptionsViewModels and FunctionProvider must be set first, as OnInitialize does.
        /// </summary>
        private void UpdateOptions()
        {
            Trace.Assert(CurrentCatalog != null);
            var optionsViewModel = OptionsViewModels[0];
            // The common options are copied into a new list, so adding function pages leaves
            // FunctionProvider.CommonOptions unchanged.
            var options = new List<Lazy<IOptionViewModel, BriefViewAttribute>>(FunctionProvider.CommonOptions);
            foreach (var function in ActiveFunctions)
            {
                var functionSettingAttr = function.Metadata.TargetType.GetFunctionSettingAttribute();

                var type = functionSettingAttr?.ViewModelType;
                if (type != null)
                {
                    var ctor = type.GetConstructor(Type.EmptyTypes);
                    // Trace.Assert only reports a type without a public parameterless constructor;
                    // it does not stop execution.
                    Trace.Assert(ctor != null);
                    // The page's metadata is the view-model type's own BriefViewAttribute, not the
                    // function's.
                    options.Add(new Lazy<IOptionViewModel, BriefViewAttribute>(() => (IOptionViewModel)ctor.Invoke(new object[0]), type.GetBriefViewAttribute()));
                }
            }
            optionsViewModel.SetOptions(options);
        }

        public void UpdateActiveFunctions(IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> activeFunctions)
        {
            // ToArray takes a snapshot, so later changes to the catalog's sequence do not appear
            // until this method runs again.
            ActiveFunctions = activeFunctions.ToArray();
            UpdateOptions();
        }

        public IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> ActiveFunctions
        {
            get => _activeFunctions;
            private set
            {
                // Comparison is by reference. Assigning the same instance raises no notification.
                if (Equals(value, _activeFunctions)) return;
                _activeFunctions = value;
                NotifyOfPropertyChange(nameof(ActiveFunctions));
            }
        }

        public OptionsViewModel[] OptionsViewModels
        {
            get => _optionsViewModels;
            set
            {
                if (Equals(value, _optionsViewModels)) return;
                _optionsViewModels = value;
                NotifyOfPropertyChange(() => OptionsViewModels);
            }
        }

        /// <summary>
        /// Order matters: the database opens first, then FunctionProvider is resolved and
        /// OptionsViewModels created. Only after that is CurrentCatalog set, because its setter
        /// calls UpdateOptions, which reads both.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            InitColorDb();

            FunctionProvider = IoC.Get<IFunctionProvider>();

            var cfully = new OptionsViewModel(EventAggregator);

            OptionsViewModels = new[]
            {
                cfully
            };


            // First throws when the provider exposes no catalogs.
            CurrentCatalog = FunctionProvider.Catalogs.First();
        }
        /// <summary>
        /// Uses the connection string named DefaultDbConnection, matched case-insensitively.
        /// Without one it shows the connection dialog. Accepting the dialog creates ColorDb inside
        /// SetDatabaseConnection; cancelling falls back to a context built from the SQLite provider
        /// name alone.
        /// </summary>
        private void InitColorDb()
        {
            ConnectionHelper.PrintProviderFactories();

            var css = AppConfig.Configuration.ConnectionStrings.ConnectionStrings.OfType<ConnectionStringSettings>()
                .FirstOrDefault(x => string.Compare(x.Name, "DefaultDbConnection", StringComparison.OrdinalIgnoreCase) == 0);

            if (css == null)
            {
              ///第一次启动执行该代码
                if (SetDatabaseConnection())
                {
                    return;
                }

                ColorDb = ColorDbContext.CreateDbContext("System.Data.SQLite");
            }
            else
            {
                ColorDb = ColorDbContext.CreateDbContext(ConnectionHelper.CreateDbConnection(css.ProviderName, css.ConnectionString));
                // Every SQL command Entity Framework runs on this context is written to trace
                // output.
                ColorDb.Database.Log = s => Trace.TraceInformation(s);
            }
        }

        /// <summary>
        /// The screen activated by the last ActivateItem call. It is remembered so it can be
        /// deactivated when another item replaces it, and brought back when null is activated.
        /// </summary>
        private IScreen PrevActiveItem { get; set; }

        /// <summary>
        /// The conductor's items are Lazy wrappers or OptionsViewModel, so this method drives the
        /// wrapped screen's lifecycle itself. Example: with function A showing, activating flyout B
        /// first calls base. It then deactivates A's screen and finally activates B's screen and
        /// stores it in PrevActiveItem.
        /// </summary>
        public override void ActivateItem(object item)
        {
            if (item == null)
            {
                item = PrevActiveItem;
                PrevActiveItem = null;
            }
            base.ActivateItem(item);
            if (PrevActiveItem != null && PrevActiveItem != item)
            {
                // Deactivate(false) only deactivates the previous screen; it is not closed.
                PrevActiveItem.Deactivate(false);
                PrevActiveItem = null;
            }
            if (item is Lazy<IFunctionViewModel, BriefViewAttribute> lazy)
            {
                // The function receives the current catalog's name before its screen is activated.
                lazy.Value.CatalogName = CurrentCatalog.Name;
                PrevActiveItem = lazy.Value as IScreen;
                PrevActiveItem?.Activate();
            }
            else
            {
                if (item is Lazy<IFlyoutViewModel, BriefViewAttribute> flyout)
                {
                    PrevActiveItem = flyout.Value as IScreen;
                    PrevActiveItem?.Activate();
                }
                else if (item is OptionsViewModel vm)
                {
                    PrevActiveItem = vm;
                    PrevActiveItem?.Activate();
                }
            }

        
        }

        /// <summary>
        /// Loads the instrument provider asynchronously. Only if that succeeds is the connection
        /// worker created and started with no argument, which means every serial port is scanned.
        /// If loading fails, _connectionWorker stays null, and later port insertions start no
        /// search.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            try
            {
                InstrumentProvider = await InstrumentProviderHelper.LoadInstrumentProviderAsync(AppConfig.InstrumentProvider);
            }
            catch (Exception ex)
            {
                ToastInfo.ShowToastInfo(S._("ConnectToInstrumentFailed$0$", ex.Message));
                SerialPortService.showConnectStatusToastMessTordaro(EventType.Failure);
                Trace.TraceInformation(S._("ConnectToInstrumentFailed$0$", "failure"));
                // Setting Densitometer to null also raises CanMeasure.
                Densitometer = null;
                return;
            }

            _connectionWorker =new BackgroundWorker();
            // Progress reports carry both status texts and the device-selection request back to
            // the thread that created the worker.
            _connectionWorker.WorkerSupportsCancellation = true;
            _connectionWorker.WorkerReportsProgress = true;
            _connectionWorker.DoWork += DoConnectionWork;
            _connectionWorker.ProgressChanged += ConnectionProgressChanged;
            _connectionWorker.RunWorkerCompleted += ConnectionCompleted;
            _connectionWorker.RunWorkerAsync();
        }

        private void ConnectionCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A search that threw has no result: its error is reported instead.
            if (e.Error != null)
            {
                ToastInfo.ShowToastInfo(S._("ConnectToInstrumentFailed$0$", e.Error.Message));
                return;
            }
            var result = e.Result;
        }

        private BackgroundWorker _connectionWorker;
        /// <summary>
        /// Written on the UI thread by ConnectionProgressChanged and read by the worker after
        /// _selectDeviceDoneEvent is set; null means the dialog was cancelled.
        /// </summary>
        private object _selectedDevice;
        /// <summary>
        /// Slave devices from the last scan, strongest signal first, stored by the worker before it
        /// asks for the selection dialog.
        /// </summary>
        private EhMc17AtInterface.SlaveDevice[] _bluetoothModuleSlaveDevices;
        /// <summary>
        /// Handshake between the two threads: the worker resets it, requests the dialog and blocks
        /// on it, and ConnectionProgressChanged sets it when the dialog closes.
        /// </summary>
        private ManualResetEvent _selectDeviceDoneEvent = new ManualResetEvent(false);

        /// <summary>
        /// Runs on the UI thread. A string state becomes a toast, and a ConnectionProgressRequest
        /// state opens the Bluetooth device dialog over the last scan's devices.
        /// </summary>
        private async void ConnectionProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is string message)
            {
                ToastInfo.ShowToastInfo(message);
            }
            else
            {
                var body = e.UserState;
                if (body is ConnectionProgressRequest req)
                {
                    var model = new SelectBluetoothViewModel(_bluetoothModuleSlaveDevices);
                    _selectedDevice = null;
                    if (await DialogHelper.ShowDialogAsync(model) == true)
                    {
                        _selectedDevice = model.BlueToothDevice;
                    }
                    // The event is set whether the dialog was accepted or cancelled. Otherwise
                    // DoConnectionWork would wait forever. On cancel, _selectedDevice stays null.
                    _selectDeviceDoneEvent.Set();
                }
              
            }
        }

        /// <summary>
        /// Runs on the worker thread. A string argument limits the search to that port name;
        /// otherwise every known port is tried in order. Only Bluetooth dongle ports and ports that
        /// pass IsSCIUsb2Serial are attempted, and the first port where a densitometer opens ends
        /// the search. If none opens, Densitometer holds the result of the last attempt.
        /// </summary>
        private void DoConnectionWork(object sender, DoWorkEventArgs args)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker == null) return;

            var argument = args.Argument;

            var step = 1; // reported progress starts at 1

            SerialPortInformation[] availablePort;

            if (argument is string portName)
            {
                // A name that is not in SerialPortService.SerialPorts gives an empty array, and no
                // port is tried.
                availablePort = SerialPortService.SerialPorts.Where(x => x.PortName == portName).ToArray();
            }
            else
            {
                // The lookup message is reported only for a full scan; a single-port search starts
                // without it.
                worker.ReportProgress(step, S._("LookingUpDevice"));

                availablePort = SerialPortService.SerialPorts;
            }



            foreach (var port in availablePort)
            {
                if (port.IsBluetoothDonglePort() || port.IsSCIUsb2Serial())
                {
                    if (port.IsBluetoothDonglePort())
                    {
                        // The dongle is driven at 115200 baud through its AT interface before the
                        // densitometer itself is opened on the same port name.
                        SerialPort serialPort = new SerialPort(port.PortName, 115200);
                        try
                        {
                            serialPort.Open();

                            worker.ReportProgress(step++, S._("TryingConnectingToBluetoothDongle"));

                            EhMc17AtInterface.SlaveDevice slaveDevice = null;

                            // Each failed step inside this block closes the port and skips to the
                            // next one: dongle init, an empty scan, a cancelled selection or a
                            // failed connect. The finally block still runs on continue.
                            using (EhMc17AtInterface bModule = new EhMc17AtInterface(serialPort))
                            {
                                if (!bModule.InitDongle())
                                {
                                    serialPort.Close();
                                    continue;
                                }

                                worker.ReportProgress(step++, S._("LookingUpBluetoothSlaveDevices"));

                                var list = bModule.ScanSlaveDevices(5000);

                                // A null list and an empty list are treated alike; both skip the
                                // port.
                                if (list == null || list.Length == 0)
                                {
                                    serialPort.Close();
                                    continue;
                                }

                                // A single device is used directly; with several, the user chooses
                                // one.
                                if (list.Length > 1)
                                {

                                    // Sorted by descending SignalIntensity, so the strongest
                                    // device comes first in the dialog.
                                    _bluetoothModuleSlaveDevices = list.OrderByDescending(x => x.SignalIntensity).ToArray();
                                    // Reset before reporting, so a Set left over from an earlier
                                    // search cannot release the wait early.
                                    _selectDeviceDoneEvent.Reset();
                                    // The value only marks the request; ConnectionProgressChanged
                                    // tests the type of the state, not the value.
                                    worker.ReportProgress(step++, (ConnectionProgressRequest)0);
                                    // Blocks the worker until the UI thread has closed the
                                    // selection dialog.
                                    _selectDeviceDoneEvent.WaitOne();
                                    if (_selectedDevice == null)
                                    {                                        
                                        serialPort.Close();
                                        continue;
                                    }

                                    slaveDevice = _selectedDevice as EhMc17AtInterface.SlaveDevice;
                                }
                                else
                                {
                                    slaveDevice = list[0];
                                }

                                string errorMessage = null;
                                // Connect is given only the device name; the errorMessage filled
                                // by ref is not read here.
                                if (!bModule.Connect(slaveDevice.Name, ref errorMessage))
                                {
                                    serialPort.Close();
                                    continue;
                                }
                            }


                            // Reached only after a successful connect.
                            worker.ReportProgress(step++, S._("TryingConnectingTo") + " " + slaveDevice.Name + ", " + slaveDevice.Address + "...");
                        }
                        catch (Exception ex)
                        {
                            // An exception here is only traced. Execution still goes on to
                            // OpenDensitometer for this port.
                            Trace.TraceInformation(S._("TryingConnectingTo") + " \"" + port.PortName + "\" " + S._("S_Failed") + ": " + ex.Message);
                        }
                        finally
                        {
                            // Whichever path was taken, an open port is closed and disposed before
                            // the densitometer is opened on the same port name.
                            if (serialPort != null && serialPort.IsOpen)
                            {
                                serialPort.Close();
                                serialPort.Dispose();
                            }

                            // Pauses 3000 ms after every dongle attempt, whether it succeeded or
                            // not.
                            Thread.Sleep(3000);
                        }
                    }


                    // Assigning through the property moves the result-event subscription to the
                    // new instrument and raises CanMeasure; here the setter runs on the worker
                    // thread.
                    Densitometer = OpenDensitometer(port);

                    // The port counts as connected only when the instrument is non-null and
                    // reports IsOpen. The search then stops and later ports are not tried.
                    if (Densitometer != null && Densitometer.IsOpen)
                    {
                        worker.ReportProgress(step++, S._("S_ConnectedTo") + ":" + Densitometer.CommunicationDeviceName + "," + Densitometer.InstrumentInformation.InstrumentModel);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates an instrument from the provider and opens it on the given port; a null info
        /// passes a null port name to Open. Returns null when no provider is loaded, when the
        /// instrument is not a densitometer (it is then disposed), or when Open throws (the message
        /// is toasted and the instrument closed).
        /// </summary>
        private IDensitometer OpenDensitometer(SerialPortInformation info = null)
        {
            if (InstrumentProvider == null)
            {
                return null;
            }

            IInstrument instrument = InstrumentProvider.CreateInstrumentInstance();

            if (instrument is IDensitometer den)
            {
                try
                {
                    den.Open(info?.PortName);
                }
                catch (Exception ex)
                {
                    var message = ex.Message;
                    ToastInfo.ShowToastInfo(ex.Message);
                    den.Close();
                    return null;
                }
                // On success the densitometer's communication device is kept in the static
                // CommDevTordaro field.
                CommDevTordaro = den.GetCommDevTordaro();
                return den;
            }
            else
            {
                instrument.Dispose();
            }

            return null;
        }
       /// <summary>
       /// Static, so one value is shared across all ShellViewModel instances; it is replaced each
       /// time a densitometer opens successfully.
       /// </summary>
       public static IDisposable CommDevTordaro;

        private Task<IDensitometer> OpenDensitometerAsync(SerialPortInformation info = null)
        {
            return Task.Run(() =>
            {
                SerialPort sp = new SerialPort(info.PortName);
                sp.Open();


                byte[] buffer1 = { 0x55, 0xAA, 0xA1, 0x00, 0x00, 0x00, 0x02, 0x00, 0x02 };
                sp.Write(buffer1, 0, buffer1.Length);
                string content = sp.ReadLine();



                if (InstrumentProvider == null)
                {
                    return null;
                }
                IInstrument instrument = InstrumentProvider.CreateInstrumentInstance();

                if (instrument is IDensitometer den)
                {
                    try
                    {
                        den.Open(info?.PortName);
                    }
                    catch (Exception ex)
                    {
                        var message = ex.Message;
                        ToastInfo.ShowToastInfo(ex.Message);
                        den.Close();
                        return null;
                    }
                    CommDevTordaro = den.GetCommDevTordaro();
                    return den;
                }
                else
                {
                    instrument.Dispose();
                }

                return null;
            });
        }


        /// <summary>
        /// Shows the connection dialog filled in from the DefaultDbConnection entry, or, when there
        /// is none, from a SQLite file colors.db in the application directory. On OK it saves the
        /// dialog's configuration and writes the connection string and provider into the
        /// application configuration. It then replaces ColorDb with a context on the new connection
        /// and returns true. On cancel nothing changes and it returns false.
        /// </summary>
        public bool SetDatabaseConnection()
        {
            string providerName;

            #region Load configuration.

            DataConnectionDialog dcd = new DataConnectionDialog();
            var dc = new DataConnectionConfiguration(AppConfig.AppBaseDirectory);
            // Loads the dialog's data sources and providers from the configuration kept under
            // AppConfig.AppBaseDirectory.
            dc.LoadConfiguration(dcd);

            var css = AppConfig.Configuration.ConnectionStrings.ConnectionStrings.OfType<ConnectionStringSettings>()
                .FirstOrDefault(x => string.Compare(x.Name, "DefaultDbConnection", StringComparison.OrdinalIgnoreCase) == 0);

            string connectionString;
            if (css != null)
            {
                providerName = css.ProviderName;
                connectionString = css.ConnectionString;
            }
            else
            {
                connectionString = $"Data Source={Path.Combine(AppConfig.AppBaseDirectory, "colors.db")}";
                providerName = "System.Data.SQLite";
            }

            // The provider is matched by its invariant name. When nothing matches, the dialog
            // opens without a preselected data source.
            var provider = dcd.UnspecifiedDataSource.Providers.FirstOrDefault(x => x.Name == providerName);
             
            if (provider != null)
            {
                var dataSource = dcd.DataSources.FirstOrDefault(x => x.DefaultProvider.Name == provider.Name);
                dcd.SelectedDataSource = dataSource;
                if (dataSource.Providers.Count > 1)
                    dcd.SelectedDataProvider = provider;
            }

            dcd.ConnectionString = connectionString;

            #endregion

            if (DataConnectionDialog.Show(dcd) == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog's chosen source and provider are saved before the connection string
                // is stored.
                dc.SaveConfiguration(dcd);

                if (css == null)
                {
                    css = new ConnectionStringSettings("DefaultDbConnection", dcd.ConnectionString, dcd.SelectedDataProvider.Name);

                    AppConfig.Configuration.ConnectionStrings.ConnectionStrings.Add(css);
                }
                else
                {
                    css.ConnectionString = dcd.ConnectionString;
                    css.ProviderName = dcd.SelectedDataProvider.Name;
                }

                // Only modified sections are written back, so the next start finds
                // DefaultDbConnection and skips the dialog.
                AppConfig.Configuration.Save(ConfigurationSaveMode.Modified);

                // The previous context, if any, is disposed before the new one replaces it.
                ColorDb?.Dispose();

                ColorDb = ColorDbContext.CreateDbContext(ConnectionHelper.CreateDbConnection(css.ProviderName, css.ConnectionString));
                ColorDb.Database.Log = s => Trace.TraceInformation(s);

                return true;
            }

            return false;
        }

        /// <summary>
        /// When no open densitometer exists, a warning is shown instead. Exceptions from the
        /// configuration dialog are written to the console and rethrown; since the method is async
        /// void, they surface on the caller's synchronization context and are not returned.
        /// </summary>
        public async void SetupInstrument()
        {
            if (!(Densitometer?.IsOpen == true))
            {
                await ShowWarningAsync(S._("s_SetupInstrument"), S._("s_ThereIsNotInstrumentConnected"));
                
                return;
            }

            try
            {
                Densitometer.ShowConfigDialog();
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
                throw;
            }
        }

        public void ManageColorDatabase()
        {
            // The database manager opens as a non-modal window and receives this shell.
            ColorDatabaseManagementViewModel colorDatabaseManagementViewModel = new ColorDatabaseManagementViewModel(this);
            _windowManager.ShowWindow(colorDatabaseManagementViewModel);

        }

        /// <summary>
        /// Calibrates in two steps, white then black. Each step needs the user's OK and runs on the
        /// thread pool behind a progress dialog that is closed whether the step succeeds or fails.
        /// Returns true only when both steps finish. A refused prompt, or an exception (shown as an
        /// error), returns false and skips what remains.
        /// </summary>
        public async Task<bool> DoCalibration(object dialogContext)
        {
            var whiteCalib = await DialogHelper.AskUserOkCancelAsync(S._("Calibration"), S._("WhiteCalibrationPrompt"), MessageBoxResult.OK);
            
            if (whiteCalib != MessageBoxResult.OK) return false;

            // The final false makes the progress dialog non-cancelable.
            var controller = await DialogCoordinator.Instance.ShowProgressAsync(dialogContext, S._("s_PleaseWaiting"), S._("ProgressInCalibrating"), false);

            try
            {
                await Task.Run(() =>
                {
                    Densitometer.CalibrateWhite();
                });
                await controller.CloseAsync();
            }
            catch (Exception ex)
            {
                await controller.CloseAsync();
                await DialogHelper.ShowErrorAsync(S._("Calibration"), ex.Message, ex);
                return false;
            }

            var blackCalib = await DialogHelper.AskUserOkCancelAsync(S._("Calibration"), S._("BlackCalibrationPrompt"), MessageBoxResult.OK);
            
            if (blackCalib != MessageBoxResult.OK) return false;

            controller = await DialogCoordinator.Instance.ShowProgressAsync(dialogContext, S._("s_PleaseWaiting"), S._("ProgressInCalibrating"), false);

            try
            {
                await Task.Run(() => { Densitometer.CalibrateBlack(); });
                await controller.CloseAsync();
            }
            catch (Exception ex)
            {
                await controller.CloseAsync();
                await DialogHelper.ShowErrorAsync(S._("Calibration"), ex.Message, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a sample, or null when the user cancels, when changing the condition or
        /// measuring fails, or when a calibration had to run first. When the instrument's
        /// measurement condition differs from the color setting, the user chooses which one wins.
        /// Switching into or out of M3 asks for the filter to be inserted or removed and forces a
        /// recalibration; null is then returned, and a new measurement is needed.
        /// </summary>
        public async Task<ISample> DoMeasurement(object dialogContext)
        {
            var colorSetting = SystemConfig.GetFunctionSetting<ColorSetting>();

            var condition = Densitometer.MeasurementCondition;

            if (colorSetting.MeasurementCondition != condition)
            {
                bool saveToColorSetting = (await DialogHelper.AskUserYesNoAsync(S._("Measurement"), S._("PromptMeasurementConditionDifferentWithColorSetting"), MessageBoxResult.Yes)) == MessageBoxResult.Yes;
                
                bool recalibrate = false;

                if (saveToColorSetting)
                {
                    // Example: setting M3 and instrument on another condition asks to insert the
                    // filter; instrument on M3 and setting on another asks to take it out. Between
                    // two non-M3 conditions there is no prompt and no recalibration.
                    if (colorSetting.MeasurementCondition == Soldabex.InstrumentCore.Densitometer.MeasurementCondition.M3)
                    {
                        if ((await DialogHelper.AskUserOkCancelAsync(S._("s_ChangeMeasurementCondition"), S._("s_PleaseInputFilter"), MessageBoxResult.OK)) != MessageBoxResult.OK)
                        {
                            return null;
                        }
                        recalibrate = true;
                    }
                    else if (condition == Soldabex.InstrumentCore.Densitometer.MeasurementCondition.M3)
                    {
                        if ((await DialogHelper.AskUserOkCancelAsync(S._("s_ChangeMeasurementCondition"), S._("s_PleaseTakeOutFilter"), MessageBoxResult.OK)) != MessageBoxResult.OK)
                        {
                            return null;
                        }
                        recalibrate = true;
                    }

                    try
                    {
                        // Applied only after any filter prompt was accepted; if the instrument
                        // rejects the change, an error is shown and null returned.
                        Densitometer.MeasurementCondition = colorSetting.MeasurementCondition;
                    }
                    catch (Exception e)
                    {
                        await DialogHelper.ShowErrorAsync(S._("Measurement"), S._("CannotChangeTheMeasurementCondition"), e);
                        return null;
                    }
                    if (recalibrate)
                    {
                        // The calibration result is ignored; this measurement ends with null
                        // either way.
                        await DoCalibration(this);
                        return null;
                    }
                }
                else
                {
                    // The setting now follows the instrument. The active function (the value of its
                    // Lazy entry) is refreshed so that it shows the new condition.
                    colorSetting.MeasurementCondition = Densitometer.MeasurementCondition;

                    if ((ActiveItem as Lazy<IFunctionViewModel, BriefViewAttribute>)?.Value is PropertyChangedBase propertyChanged)
                    {
                        propertyChanged.Refresh();
                    }
                }
            }

            // An uncalibrated instrument is never measured. The user is offered calibration, and
            // null is returned even when it succeeds.
            if (!Densitometer.IsCalibrated)
            {
                var toCalibrate = await DialogHelper.AskUserOkCancelAsync(S._("Measurement"), S._("PromptToCalibrate"), MessageBoxResult.OK);
                
                if (toCalibrate != MessageBoxResult.OK) return null;
                
                await DoCalibration(this);

                return null;
            }

            var progressController = await DialogCoordinator.Instance.ShowProgressAsync(dialogContext, S._("s_PleaseWaiting"), S._("ProgressInMeasuring"), false);

            ISample measureResult = null;

            try
            {
                // Measure runs on the thread pool, and the progress dialog is closed on both
                // paths.
                measureResult = await Task.Run(() => Densitometer.Measure());
                await progressController.CloseAsync();
            }
            catch (Exception ex)
            {
                await progressController.CloseAsync();
                
                await DialogHelper.ShowErrorAsync(S._("Measurement"), S._("MeasuringFailed$0$", ex.Message), ex);
                
                return null;
            }
            measureResultToSaveTordaro = measureResult;


            return measureResult;
        }

        /// <summary>
        /// Only DoMeasurement writes this field, keeping the last successful sample.
        /// </summary>
        private ISample measureResultToSaveTordaro;

        public async void Measure(Lazy<IFunctionViewModel, BriefViewAttribute> function)
        {
            // The function measures as the user sees it: it is opened first unless it is on
            // screen (activating it again would restart its sequence).
            if (ActiveItem != function)
                ActivateItem(function);

            // A function implementing IHandleMeasurement runs its own measurement. The shell then
            // neither measures nor publishes anything.
            if (function.Value is IHandleMeasurement handleMeasure)
            {
                handleMeasure.DoMeasurement();
                return;
            }

            var measureResult = await DoMeasurement(this);

            // Null covers cancelling, failure and calibration-only runs; nothing is published for
            // them.
            if (measureResult == null) return;

            // Tagged PC to tell it apart from results the instrument pushes by itself, which
            // OnMeasurementResultReceived tags Instrument.
            EventAggregator.PublishOnUIThread(new MeasurementResultMessage(measureResult, MeasurementResultSource.PC));
        }

        public void PrintMeasureResultTordaro()
        {            
            // The report builder is created and run without any data from the shell.
            PrintReport.SpireDocCreateWordFileV2 word = new PrintReport.SpireDocCreateWordFileV2();
            word.SpireDocToWordFileV2();           
        }

        public void PrintMeasureResultToPrinterTordaro()
        {
            PrintReport.PrintToPrinter p = new PrintReport.PrintToPrinter();
            p.PrintToPrinterExecuted();
        }

        public void BestMatchingTordaro()
        {
            // Shown as a modal dialog with this shell passed in.
            var bestMatchViewModel=new Soldabex.ColorManager.ViewModels.Match.BestMatchV3ViewModel(this);
            _windowManager.ShowDialog(bestMatchViewModel);

        }


        /// <summary>
        /// Guard for Measure by Caliburn.Micro's Can-prefix convention; it is true only while a
        /// densitometer exists and is open. The Densitometer setter and port removal raise its
        /// change notification.
        /// </summary>
        public bool CanMeasure
        {
            get
            {
                var result = Densitometer?.IsOpen == true;
                return result;
            }
        }

        public void Handle(LanguageChangedMessage message)
        {
            // A null property name tells bindings that every property changed, so all bound texts
            // are read again.
            NotifyOfPropertyChange((string)null);
        }

        /// <summary>
        /// Reloads from AppConfig.InstrumentProvider, not from the message's path, which only has
        /// to be non-null. On failure the error is traced and the previous provider stays.
        /// </summary>
        public async void Handle(InstrumentProviderChangedMessage message)
        {
            if (message.InstrumentProviderPath == null) return;

            try
            {
                InstrumentProvider = await InstrumentProviderHelper.LoadInstrumentProviderAsync(AppConfig.InstrumentProvider);
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(S._("ConnectToInstrumentFailed$0$", ex.Message));
            }
        }

        /// <summary>
        /// Reacts only once an instrument provider is loaded, and reads only the first port in each
        /// message.
        /// </summary>
        public async void Handle(PortsChangedArgs message)
        {
            if (InstrumentProvider == null) return;

            if (message.EventType == EventType.Insertion)
            {
                if (!(Densitometer?.IsOpen == true))
                {
                    Trace.TraceInformation("Detected the insertion of a serial port device: {0}", message.SerialPorts[0].Caption);

                    try
                    {
                        // A search already running is left alone and this insertion is ignored.
                        // The port name becomes the worker's argument, so only that port is tried.
                        if (_connectionWorker != null && !_connectionWorker.IsBusy)
                        {
                            _connectionWorker.RunWorkerAsync(message.SerialPorts[0].PortName);
                        }
                    }
                    catch (Exception ex)
                    {
                        ToastInfo.ShowToastInfo(S._("ConnectToInstrumentFailed$0$", ex.Message));

                        Trace.TraceWarning("Tried to connect to the device failed: {0}", ex.Message);
                    }
                }
            }
            else if (message.EventType == EventType.Removal)
            {
                SerialPortService.showConnectStatusToastMessTordaro(EventType.Removal);

                Trace.TraceInformation("Detected the Removal of a serial port device: {0}", message.SerialPorts[0].Caption);

                // Only removal of the port the densitometer uses closes it. The instance itself is
                // kept, and CanMeasure is re-evaluated.
                if (message.SerialPorts[0].PortName == Densitometer?.CommunicationDeviceName)
                {
                    Trace.TraceInformation("Connection has disconnected.");
                    Densitometer.Close();
                    NotifyOfPropertyChange(nameof(CanMeasure));
                }
            }
        }

        public SystemConfig SystemConfig { get; internal set; }

        public IEventAggregator EventAggregator { get; }

        public IInstrumentProvider InstrumentProvider { get; private set; }

        /// <summary>
        /// Moves the MeasurementResultReceived handler from the old instrument to the new one, so
        /// only the current instrument's pushed results are published. Assigning the same instance
        /// does nothing.
        /// </summary>
        public IDensitometer Densitometer
        {
            get => _densitometer;
            set
            {
                if (Equals(value, _densitometer)) return;

                if (_densitometer is IMeasureByInstrument byInstrument)
                {
                    byInstrument.MeasurementResultReceived -= OnMeasurementResultReceived;
                }

                _densitometer = value;

                if (_densitometer is IMeasureByInstrument measure)
                {
                    measure.MeasurementResultReceived += OnMeasurementResultReceived;
                }

                NotifyOfPropertyChange(nameof(Densitometer));
                NotifyOfPropertyChange(nameof(CanMeasure));
            }
        }

        private void OnMeasurementResultReceived(object sender, ISample e)
        {
            // Results pushed by the instrument are published on the UI thread and tagged
            // Instrument.
            EventAggregator.PublishOnUIThread(new MeasurementResultMessage(e, MeasurementResultSource.Instrument));
        }

        public CompositionContainer CompositionContainer { get; }

        public void ToggleFlyout<T>()
             where T : IFlyoutViewModel
        {
            // This overload only opens: IsOpen is set to true and never flipped.
            var flyout = GetFlyoutViewModel<T>();
            flyout.IsOpen = true;
        }

        public void ToggleFlyout<T>(T viewModel, Position position)
        {
            // Looks up the flyout by view-model equality, or adds one at the given position, then
            // flips IsOpen. An existing flyout keeps the position it was created with.
            var flyout = Flyouts.FirstOrDefault(x => x.ViewModel.Equals(viewModel));
            if (flyout == null)
            {
                flyout = new FlyoutModel
                {
                    ViewModel = viewModel,
                    Position = position,
                };
                Flyouts.Add(flyout);
            }
            flyout.IsOpen = !flyout.IsOpen;
        }

        /// <summary>
        /// Resolves in this order: an existing flyout whose view model has exactly type T, the
        /// function provider's flyout entry for T, IoC, and finally a public parameterless
        /// constructor. The first three store a flyout in Flyouts, so later calls return the same
        /// instance. The constructor path stores nothing, so every such call builds a new object.
        /// Throws ArgumentException when no path produces a view model.
        /// </summary>
        public T GetFlyoutViewModel<T>()
        {
            var type = typeof(T);
            // The runtime type must equal T exactly; subclasses of T are not matched here.
            var flyout = Flyouts.FirstOrDefault(x => x.ViewModel.GetType() == type);
            if (flyout != null) return (T)flyout.ViewModel;

            Lazy<IFlyoutViewModel, BriefViewAttribute> entry = FunctionProvider.Flyouts.FirstOrDefault(x => x.Metadata.TargetType == type);
            if (entry != null)
            {
                flyout = new FlyoutModel { ViewModel = entry.Value };
                Flyouts.Add(flyout);
                return (T)flyout.ViewModel;
            }

            var viewModel = IoC.Get<T>();
            if (viewModel != null)
            {
                flyout = new FlyoutModel { ViewModel = viewModel };
                Flyouts.Add(flyout);
                return viewModel;
            }

            if (!type.IsAbstract)
            {
                var ctor = type.GetConstructor(Type.EmptyTypes);
                if (ctor != null)
                {
                    if (!ctor.IsAbstract)
                    {
                        return (T)ctor.Invoke(new object[0]);
                    }
                }
            }

            throw new ArgumentException("Unregistered type '" + type.FullName + "'");
        }


        public Task ShowInformationAsync(string title, string message)
        {
            // These three methods only forward to DialogHelper, so screens holding the shell can
            // show dialogs through it.
            return DialogHelper.ShowInfoAsync(title, message);
        }

        public Task ShowWarningAsync(string title, string message)
        {
            return DialogHelper.ShowWarningAsync(title, message);
        }

        public Task ShowErrorAsync(string title, string message, Exception ex = null)
        {
            return DialogHelper.ShowErrorAsync(title, message, ex);
        }

        /// <summary>
        /// 提示是否要应用到标准
        /// </summary>
        /// <returns></returns>
        public bool DialogSetToBeStandardEnsure(string str = null)
        {
            // A blocking message box with an empty caption showing the prompt, a colon and str
            // (nothing when null). The result is true only for OK.
            if (MessageBox.Show(S._("SetToBeStandardEnsureTordaro") + ":" +str, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


    }

}
