using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class BackgroundServiceTests
{
    private sealed class Host : EventReporter
    {
        public readonly ManualResetEvent Ticked = new ManualResetEvent(false);
        public ModuleSlot Slot;

        public override object Dispatch(UiLayer layer, int code, object sender, object payload)
        {
            if (layer == UiLayer.TickData && sender is WatchlistService)
            {
                Slot = payload as ModuleSlot;
                Ticked.Set();
            }
            return null;
        }
    }

    /// <summary>
    /// The watch list's quote server on this machine answers every request with the reply; one
    /// slot, added as QuoteWatchForm adds them (index 0 refreshes on every tick), holds the quote.
    /// The service refreshes it until the host is told.
    /// </summary>
    private static void RefreshOnce(QuoteRecord quote, FetchMode mode, string reply)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        AsyncCallback answer = null;
        answer = r =>
        {
            try
            {
                HttpListenerResponse response = server.EndGetContext(r).Response;
                byte[] body = Encoding.ASCII.GetBytes(reply);
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
                server.BeginGetContext(answer, null);
            }
            catch (Exception)
            {
            }
        };
        server.BeginGetContext(answer, null);

        // A logged-in session.
        WebSession2.SetCookies(new CookieCollection());
        Host host = new Host();
        ScanResult module = new ScanResult();
        module.SetResults(new List<QuoteRecord> { quote });
        WatchlistService.GetInstance().AddEntry(module, "http://127.0.0.1:" + port + "/q", host, 0, mode);
        BackgroundService service = new BackgroundService();
        try
        {
            Assert.True(host.Ticked.WaitOne(10000));
            Assert.Same(module, host.Slot.GetModule());
        }
        finally
        {
            service.Dispatch(UiLayer.Dispose, -1, null, null);
            WatchlistService.GetInstance().RemoveBySymbol(host);
            server.Close();
        }
    }

    [Fact]
    public void TheServiceDrivesTheWatchlistRefreshUntilDisposed()
    {
        RefreshOnce(new QuoteRecord("NSE", "ABC", 0f, 0f, 0f, 0f, 0f, 0f), FetchMode.Time, string.Empty);
    }

    /// <summary>
    /// In price mode a row ahead of the quote's clock is taken as the day before, and kept when it
    /// is then behind that same clock. Here the quote server's offset falls back to -18000, and
    /// "AAPL" trades at -18000, so the quote's clock is the local time plus the local offset plus
    /// five hours: a row 27 hours ahead of it falls three hours behind that clock.
    /// </summary>
    [Fact]
    public void APriceRowThatIsBehindTheQuotesClockAfterTheDayRollbackIsTaken()
    {
        int localOffset = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
        DateTime row = DateTime.Now.AddSeconds(localOffset).AddHours(27);
        string line = "123.5," + row.ToString("M/d/yyyy,h:mmtt", CultureInfo.InvariantCulture) + ",120";
        QuoteRecord quote = new QuoteRecord("NSE", "AAPL", 0f, 0f, 0f, 0f, 0f, 0f);

        RefreshOnce(quote, FetchMode.Price, line + "\r\n");

        Assert.Equal(123.5f, quote.GetCurrentPrice());
    }
}
