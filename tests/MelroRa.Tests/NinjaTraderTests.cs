/*
 * Starts a local ChartServer on a free port and points ProtocolChannel's static default port at
 * it. It starts the export with a Start command through MarketDataProcessor and sends one tick.
 * The test expects a single insert line carrying the name, price and delta.
 */
using System.Collections.Generic;
using System.Threading;
using NinjaTraderServer;
using Xunit;

/// <summary>
/// The NinjaTrader export as the settings page starts it: MarketDataProcessor sends each tick
/// through QuoteClient to the stand-in server.
/// </summary>
public class NinjaTraderExportTests
{
    [Fact]
    public void TicksReachTheNinjaTraderServer()
    {
        ChartServer server = new ChartServer(0);
        server.Start();
        int defaultPort = ProtocolChannel.DefaultPort;
        // DefaultPort is static, so the old value is kept and put back in finally.
        ProtocolChannel.DefaultPort = server.Port;
        MarketDataProcessor processor = new MarketDataProcessor();
        try
        {
            Assert.Equal(true, processor.Dispatch(UiLayer.NinjaTraderCommand, (int)CommandKind.Start, null, null));
            QuoteRecord quote = new QuoteRecord();
            quote.SetName("ALPHA");
            quote.UpdateCurrentPrice(101.5f);
            quote.SetDelta(300f);
            ScanResult scan = new ScanResult();
            scan.GetResults().Add(quote);
            processor.Dispatch(UiLayer.TickData, 0, null, scan);

            // Delivery is asynchronous, so this polls up to 100 times at 100 ms, about ten
            // seconds, for the first line.
            for (int i = 0; i < 100 && server.Lines().Count == 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(new List<string> { "insert ALPHA 101.5 300 " }, server.Lines());
        }
        finally
        {
            // Stops the export before the port is restored and the server stops.
            processor.Dispatch(UiLayer.Dispose, -1, null, null);
            ProtocolChannel.DefaultPort = defaultPort;
            server.Stop();
        }
    }
}
