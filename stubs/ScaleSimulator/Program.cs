// Starts the stand-in for the weighing terminal: ScaleSimulator ALIAS [ADDRESS]
// Each number typed on standard input sets the load on the platform; quit ends it.
using System;
using System.Globalization;
using System.Net;
using System.Threading;

namespace ScaleSimulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ScaleSimulator ALIAS [ADDRESS]");
                return 1;
            }

            var simulator = new Simulator(args[0], IPAddress.Parse(args.Length > 1 ? args[1] : "127.0.0.1"));
            simulator.Start();
            Console.WriteLine($"{simulator.Alias} listening on {simulator.Address}:{Simulator.Port}");

            string? line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                decimal load;
                if (decimal.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out load))
                    simulator.Load = load;
            }

            // At the end of the input it keeps serving.
            if (line == null)
                Thread.Sleep(Timeout.Infinite);

            simulator.Stop();
            return 0;
        }
    }
}
