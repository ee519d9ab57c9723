using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using Soldabex.LanguageTrans;
using ToastNotificationMsg;

namespace Soldabex.Communication.CommDevice.Serial
{
    /// <summary>
    /// A serial port with the name and description its driver gives it.
    /// </summary>
    public class SerialPortInformation
    {
        /// <summary>e.g. COM3.</summary>
        public string PortName { get; set; }

        /// <summary>The adapter's description, e.g. USB-SERIAL CH340.</summary>
        public string Description { get; set; }

        /// <summary>The name shown to users, e.g. USB-SERIAL CH340 (COM3).</summary>
        public string Caption { get; set; }
    }

    public enum EventType
    {
        Insertion,
        Removal,
        Failure
    }

    /// <summary>
    /// Serial ports that appeared (Insertion) or went away (Removal).
    /// </summary>
    public class PortsChangedArgs : EventArgs
    {
        public PortsChangedArgs(EventType eventType, SerialPortInformation[] serialPorts)
        {
            EventType = eventType;
            SerialPorts = serialPorts;
        }

        public EventType EventType { get; }

        public SerialPortInformation[] SerialPorts { get; }
    }

    /// <summary>
    /// Lists the serial ports and watches them come and go.
    /// </summary>
    public static class SerialPortService
    {
        private const int WatchInterval = 1000;
        // The setup class of serial and parallel ports.
        private const string PortsClassGuid = "{4d36e978-e325-11ce-bfc1-08002be10318}";

        private static readonly object _watchLock = new object();
        private static EventHandler<PortsChangedArgs> _portsChanged;
        private static Timer _watchTimer;
        private static SerialPortInformation[] _knownPorts;

        /// <summary>
        /// The serial ports present now. On Windows their descriptions come from the device
        /// manager; elsewhere the port name stands for both.
        /// </summary>
        public static SerialPortInformation[] SerialPorts
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    return SerialPort.GetPortNames().Select(x => new SerialPortInformation { PortName = x, Description = x, Caption = x }).ToArray();

                var ports = new List<SerialPortInformation>();
                using (var searcher = new ManagementObjectSearcher("SELECT Caption, Description FROM Win32_PnPEntity WHERE ClassGuid = '" + PortsClassGuid + "'"))
                {
                    foreach (var device in searcher.Get())
                    {
                        var caption = device["Caption"] as string ?? string.Empty;
                        var match = Regex.Match(caption, @"\((COM\d+)\)");
                        if (match.Success)
                            ports.Add(new SerialPortInformation { PortName = match.Groups[1].Value, Description = device["Description"] as string, Caption = caption });
                    }
                }
                return ports.ToArray();
            }
        }

        /// <summary>
        /// Raised from a worker thread when ports appear or go away; the ports are looked at while
        /// anything is subscribed.
        /// </summary>
        public static event EventHandler<PortsChangedArgs> PortsChanged
        {
            add
            {
                lock (_watchLock)
                {
                    _portsChanged += value;
                    if (_watchTimer == null)
                    {
                        _knownPorts = SerialPorts;
                        _watchTimer = new Timer(Watch, null, WatchInterval, WatchInterval);
                    }
                }
            }
            remove
            {
                lock (_watchLock)
                {
                    _portsChanged -= value;
                    if (_portsChanged == null && _watchTimer != null)
                    {
                        _watchTimer.Dispose();
                        _watchTimer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Tells the user the state of the instrument connection.
        /// </summary>
        public static void showConnectStatusToastMessTordaro(EventType eventType)
        {
            // On a failure the caller has just shown why; a toast now would replace that text.
            if (eventType == EventType.Removal)
                ToastInfo.ShowToastInfo(S._("s_ThereIsNotInstrumentConnected"));
        }

        private static void Watch(object state)
        {
            if (!Monitor.TryEnter(_watchLock))
                return;
            try
            {
                var ports = SerialPorts;
                var inserted = ports.Where(x => _knownPorts.All(k => k.PortName != x.PortName)).ToArray();
                var removed = _knownPorts.Where(x => ports.All(p => p.PortName != x.PortName)).ToArray();
                _knownPorts = ports;
                if (removed.Length > 0)
                    _portsChanged?.Invoke(null, new PortsChangedArgs(EventType.Removal, removed));
                if (inserted.Length > 0)
                    _portsChanged?.Invoke(null, new PortsChangedArgs(EventType.Insertion, inserted));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Looking up the serial ports failed: {0}", ex.Message);
            }
            finally
            {
                Monitor.Exit(_watchLock);
            }
        }
    }
}
