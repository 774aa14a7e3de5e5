// Stands in for the live quote feed server (the host and port the Combo feed location names).
// Usage: QuoteFeedServer [port]   (default 9400; listens on 127.0.0.1 and ticks every second)
using System;

namespace QuoteFeedServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9400;
            FeedServer server = new FeedServer(port, true);
            server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine("Quote feed stand-in on 127.0.0.1:{0}; Enter stops it.", server.Port);
            Console.ReadLine();
            server.Stop();
        }
    }
}
