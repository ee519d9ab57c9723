// Stands in for the YD50 densitometer, a device this project does not rebuild: listens on a TCP
// port of this machine and answers the YD50 driver's protocol (55 AA frames) as the instrument
// would, measuring the spectrum it is given.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace YD50Simulator
{
    internal static class Program
    {
        private const string Usage =
            "Usage: YD50Simulator.exe [--port N] (--spectrum FILE | R400 R410 ... R700)\n" +
            "  The spectrum is 31 reflectance values (fractions 0..1) from 400 to 700 nm in 10 nm steps,\n" +
            "  given as arguments or in a file (read again at every measurement).\n" +
            "  --port N   TCP port on the loopback address (default 50450; 0 picks a free one).\n" +
            "Console commands: 'measure' sends a measurement unasked, as the instrument's button does; 'quit' ends.";

        private static int Main(string[] args)
        {
            var port = 50450;
            string spectrumFile = null;
            var values = new System.Collections.Generic.List<double>();
            try
            {
                for (int i = 0; i < args.Length; ++i)
                {
                    if (args[i] == "--port")
                        port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                    else if (args[i] == "--spectrum")
                        spectrumFile = args[++i];
                    else
                        values.Add(double.Parse(args[i], CultureInfo.InvariantCulture));
                }
                if ((spectrumFile == null) == (values.Count == 0))
                    throw new ArgumentException("Give either a spectrum file or the values.");
                if (spectrumFile == null && values.Count != Yd50Device.SpectrumCount)
                    throw new ArgumentException("The spectrum needs " + Yd50Device.SpectrumCount + " values.");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var fixedSpectrum = values.ToArray();
            var device = new Yd50Device(() => spectrumFile == null ? fixedSpectrum : ReadSpectrum(spectrumFile));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("YD50 simulator listening on {0}", listener.LocalEndpoint);

            new Thread(() =>
            {
                while (true)
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        Console.WriteLine("Connected: {0}", client.Client.RemoteEndPoint);
                        device.Serve(client.GetStream());
                        Console.WriteLine("Disconnected");
                    }
                }
            }) { IsBackground = true }.Start();

            // Without a console (stdin at its end) the simulator keeps serving until it is ended.
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    return 0;
                if (line == "measure")
                {
                    // An unreadable spectrum refuses the measurement, as it does the driver's.
                    try
                    {
                        Console.WriteLine(device.SendMeasurement() ? "Measurement sent" : "No driver connected");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Measurement refused: {0}", ex.Message);
                    }
                }
                else if (line.Length > 0)
                    Console.WriteLine("Commands: measure, quit");
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static double[] ReadSpectrum(string path)
        {
            var values = File.ReadAllText(path)
                .Split(new[] { ' ', '\t', '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, CultureInfo.InvariantCulture))
                .ToArray();
            if (values.Length != Yd50Device.SpectrumCount)
                throw new InvalidDataException(path + " holds " + values.Length + " values, not " + Yd50Device.SpectrumCount);
            return values;
        }
    }
}
