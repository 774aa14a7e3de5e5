using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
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

    [Fact]
    public void TheServiceDrivesTheWatchlistRefreshUntilDisposed()
    {
        // The watch list's quote server, on this machine; it answers with no quotes.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // BeginGetContext is called only once, so the server answers a single request, with an
        // empty response that keeps the default status 200.
        server.BeginGetContext(r => server.EndGetContext(r).Response.Close(), null);

        // A logged-in session, and one slot as QuoteWatchForm adds them: index 0 refreshes on every tick.
        WebSession2.SetCookies(new CookieCollection());
        Host host = new Host();
        ScanResult module = new ScanResult();
        module.SetResults(new List<QuoteRecord> { new QuoteRecord("NSE", "ABC", 0f, 0f, 0f, 0f, 0f, 0f) });
        WatchlistService.GetInstance().AddEntry(module, "http://127.0.0.1:" + port + "/q", host, 0, FetchMode.Time);
        BackgroundService service = new BackgroundService();
        try
        {
            // Waits at most 10 seconds, so a refresh that never comes fails the test instead of
            // hanging it.
            Assert.True(host.Ticked.WaitOne(10000));
            Assert.Same(module, host.Slot.GetModule());
        }
        finally
        {
            // These steps run even after a failed assertion. The entry is removed from the
            // instance that GetInstance returns, so later tests do not find this slot still
            // refreshing.
            service.Dispatch(UiLayer.Dispose, -1, null, null);
            WatchlistService.GetInstance().RemoveBySymbol(host);
            server.Close();
        }
    }
}
