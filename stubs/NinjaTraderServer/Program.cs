// Stands in for the NinjaTrader automated-trading server that MarketDataProcessor's QuoteClient
// sends quotes to. Usage: NinjaTraderServer [port] [logfile]   (default 36973, ProtocolChannel's
// default port; listens on 127.0.0.1 and prints every message, also to logfile when given)
using System;
using System.IO;

namespace NinjaTraderServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 36973;
            string logFile = args.Length > 1 ? args[1] : null;
            ChartServer server = new ChartServer(port);
            server.Received += delegate(string line)
            {
                Console.WriteLine(line);
                if (logFile != null)
                {
                    File.AppendAllText(logFile, line + Environment.NewLine);
                }
            };
            server.Start();
            Console.WriteLine("NinjaTrader stand-in on 127.0.0.1:{0}; Enter stops it.", server.Port);
            Console.ReadLine();
            server.Stop();
        }
    }
}
