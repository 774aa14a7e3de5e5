/*
 * Two tests drive the backfill worker and the historical data cache through a MainWindow
 * registered on the static MessageBus, so each test registers its window first and clears the
 * registration in finally. The first posts raw ticks for two tickers and blocks on a monitor until
 * both backfill results come back; the second stores quote scans and reads minute history back. In
 * the bars read back, Bid holds the open, Ask the high, High the low, Low the close and Open the
 * volume, as the assertions show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>
/// The backfill and history jobs from where they begin, behind the licence check: the test's main
/// window routes Backfill_Int and Backfill as MainForm.Dispatch does and answers the registration
/// and watchlist requests itself.
/// </summary>
public class HistoryTests
{
    private sealed class MainWindow : EventReporter
    {
        internal BackfillWorker BackfillWorker = new BackfillWorker();
        internal HistoricalDataCache HistoricalDataCache = new HistoricalDataCache();
        /// <summary>
        /// Each entry is the ticker from payload slot 0, the bars the cache returned and the id of
        /// the thread that delivered them; the list doubles as the monitor the first test waits on,
        /// so it is only touched under its lock.
        /// </summary>
        internal List<object[]> Backfills = new List<object[]>();
        internal List<TickerInfo> Watchlist = new List<TickerInfo>();
        internal bool DownloadsEnabled = true;
        /// <summary>
        /// Set when the window is built on the test thread, so a different id in Backfills proves
        /// the backfill ran on another thread.
        /// </summary>
        internal int CallerThread = Thread.CurrentThread.ManagedThreadId;

        public override object Dispatch(UiLayer layer, int code, object sender, object payload)
        {
            switch (layer)
            {
                // Only forwarded, with no reply; the first test relies on the worker coming back
                // later through the Backfill case below.
                case UiLayer.Backfill_Int:
                    BackfillWorker.Dispatch(layer, code, sender, payload);
                    return null;
                case UiLayer.Backfill:
                    object bars = HistoricalDataCache.Dispatch(UiLayer.Backfill, code, sender, payload);
                    lock (Backfills)
                    {
                        Backfills.Add(new object[] { ((object[])payload)[0], bars, Thread.CurrentThread.ManagedThreadId });
                        // Wakes the test blocked in Monitor.Wait so it can recount Backfills.
                        Monitor.PulseAll(Backfills);
                    }
                    return bars;
                // The licence check asks here; clearing DownloadsEnabled makes the account report
                // disabled.
                case UiLayer.GetRegistrationInfo:
                    AccountInfo account = new AccountInfo();
                    account.SetIsEnabled(DownloadsEnabled);
                    return account;
                case UiLayer.GetWatchlist:
                    return Watchlist;
            }
            return null;
        }
    }

    /// <summary>
    /// The timestamp is packed into small fields: Volume holds the year 2024, Decimals month 3,
    /// Session day 5, Flags hour 10, Category the minute and Exchange the second, so Tick(..., 0,
    /// 40, ...) is 2024-03-05 10:00:40. The price goes to all four price fields and Open carries
    /// the volume.
    /// </summary>
    private static SecurityRecord Tick(string symbol, string feed, int minute, int second, float price, float volume)
    {
        SecurityRecord tick = new SecurityRecord();
        tick.Name(symbol);
        tick.Symbol(feed);
        tick.Volume((ushort)2024);
        tick.Decimals((byte)3);
        tick.Session((byte)5);
        tick.Flags((byte)10);
        tick.Category((byte)minute);
        tick.Exchange((byte)second);
        tick.Bid(price);
        tick.Ask(price);
        tick.High(price);
        tick.Low(price);
        tick.Open(volume);
        tick.Id(1u);
        return tick;
    }

    [Fact]
    public void BackfillOfTwoTickersRunsOnTheWorkerAndGivesMinuteBarsInOrder()
    {
        MainWindow window = new MainWindow();
        MessageBus.Register(window);
        try
        {
            // The exchange list (from the vendor server, kept beside the program) lists no exchange
            // here, so no feed is held to a trading session.
            string exchanges = Path.Combine(PathProvider.GetAppFolderPath(), StringResources.DecodeString(-1158655325));
            // Written only when absent, so a file already beside the program is kept; the content
            // is an empty root element.
            if (!File.Exists(exchanges))
            {
                File.WriteAllText(exchanges, "<" + StringResources.DecodeString(-1158654672) + " />");
            }
            // Out of time order on purpose: the minute 1 tick comes first, yet the result must
            // list minute 0 then 1. Minute 0 merges 00:05 at 100 and 00:40 at 99: open 100, close
            // 99, low 99, volume 3 + 2 = 5.
            List<SecurityRecord> first = new List<SecurityRecord> { Tick("ALPHA", "MCX", 1, 10, 101f, 5f), Tick("ALPHA", "MCX", 0, 40, 99f, 2f), Tick("ALPHA", "MCX", 0, 5, 100f, 3f) };
            // Both ticks fall in minute 7, giving one bar: open 20, close 22, high 22.
            List<SecurityRecord> second = new List<SecurityRecord> { Tick("BETA", "MCX", 7, 30, 20f, 1f), Tick("BETA", "MCX", 7, 50, 22f, 1f) };
            // Returns at once; the payload is the ticker, a uint of 1 and the tick list, in that
            // order.
            MessageBus.Dispatch(UiLayer.Backfill_Int, 0, window, new object[] { new TickerInfo("ALPHA", "ALPHA", "MCX"), 1u, first });
            MessageBus.Dispatch(UiLayer.Backfill_Int, 0, window, new object[] { new TickerInfo("BETA", "BETA", "MCX"), 1u, second });
            lock (window.Backfills)
            {
                while (window.Backfills.Count < 2)
                {
                    // Monitor.Wait returns false after 10 seconds without a pulse, so a stalled
                    // worker fails the test instead of hanging it; the loop rechecks the count
                    // after each wakeup.
                    Assert.True(Monitor.Wait(window.Backfills, 10000));
                }
            }

            Assert.Equal("ALPHA", ((TickerInfo)window.Backfills[0][0]).GetExchange());
            Assert.NotEqual(window.CallerThread, window.Backfills[0][2]);
            List<SecurityRecord> alpha = (List<SecurityRecord>)window.Backfills[0][1];
            Assert.Equal(new byte[] { 0, 1 }, alpha.ConvertAll(bar => bar.Category()).ToArray());
            // Minute 0: open from 00:05, close from 00:40, volumes summed.
            Assert.Equal(100f, alpha[0].Bid());
            Assert.Equal(99f, alpha[0].Low());
            Assert.Equal(99f, alpha[0].High());
            Assert.Equal(5f, alpha[0].Open());
            List<SecurityRecord> beta = (List<SecurityRecord>)window.Backfills[1][1];
            Assert.Single(beta);
            Assert.Equal(20f, beta[0].Bid());
            Assert.Equal(22f, beta[0].Low());
            Assert.Equal(22f, beta[0].Ask());
        }
        finally
        {
            // Stops the worker even when an assertion failed, before the bus registration is
            // cleared.
            window.BackfillWorker.Dispatch(UiLayer.Shutdown, -1, null, null);
            MessageBus.Register(null);
        }
    }

    private static QuoteRecord Quote(string symbol, DateTime time, float close, float volume)
    {
        QuoteRecord quote = new QuoteRecord(symbol, symbol, close - 1f, close + 1f, close - 2f, close, volume, close);
        quote.SetTimestamp(time);
        quote.SetSelected(true);
        return quote;
    }

    [Fact]
    public void LiveQuotesOfTwoTickersAreStoredAndHistoryReturnsThemInOrderOnePerMinute()
    {
        MainWindow window = new MainWindow();
        MessageBus.Register(window);
        // Fresh random symbols keep stored files from earlier runs out of the results; the cleanup
        // below deletes files by these names.
        string[] symbols = { "H" + Guid.NewGuid().ToString("N").Substring(0, 8), "H" + Guid.NewGuid().ToString("N").Substring(0, 8) };
        try
        {
            HistoricalDataCache cache = window.HistoricalDataCache;
            // A channel count other than 0 lets quotes be stored even when an external store is
            // configured on this machine.
            cache.Dispatch(UiLayer.MivaroAmiChannelNotification, -1, null, 1);
            DateTime start = new DateTime(2024, 3, 5, 10, 0, 0);
            // Minutes arrive as 2, 0, 1. Symbol 0 quotes at the minute with close 100 + minute and
            // volume 10; symbol 1 quotes 30 seconds later with close 50 + minute and volume 4.
            foreach (int minute in new[] { 2, 0, 1 })
            {
                ScanResult scan = new ScanResult();
                scan.GetResults().Add(Quote(symbols[0], start.AddMinutes(minute), 100f + minute, 10f));
                scan.GetResults().Add(Quote(symbols[1], start.AddMinutes(minute).AddSeconds(30), 50f + minute, 4f));
                cache.Dispatch(UiLayer.TickData, -1, null, scan);
            }
            // A second quote in minute 0 is stored but the history keeps the earlier one.
            ScanResult late = new ScanResult();
            // At 10:00:45 with close 107, after the minute 0 quote at close 100; minute 0 below
            // still reads 100.
            late.GetResults().Add(Quote(symbols[0], start.AddSeconds(45), 107f, 3f));
            cache.Dispatch(UiLayer.TickData, -1, null, late);
            // The cache still answers GetHistory after Shutdown, as the next lines show.
            cache.Dispatch(UiLayer.Shutdown, -1, null, null);

            // The payload is a feed name, the symbol, the start time and 60u. From 10:00, symbol 0
            // gives minutes 0, 1, 2 with closes 100, 101, 102; minute 0 opens at 99 (close minus
            // 1) with volume 10.
            List<SecurityRecord> history = (List<SecurityRecord>)cache.Dispatch(UiLayer.GetHistory, -1, null, new object[] { "feed", symbols[0], start, 60u });
            Assert.Equal(new byte[] { 0, 1, 2 }, history.ConvertAll(bar => bar.Category()).ToArray());
            Assert.Equal(new float[] { 100f, 101f, 102f }, history.ConvertAll(bar => bar.Low()).ToArray());
            Assert.Equal(99f, history[0].Bid());
            Assert.Equal(10f, history[0].Open());
            // Starting at 10:01 leaves out minute 0, so only minutes 1 and 2 with closes 51 and
            // 52.
            List<SecurityRecord> later = (List<SecurityRecord>)cache.Dispatch(UiLayer.GetHistory, -1, null, new object[] { "feed", symbols[1], start.AddMinutes(1), 60u });
            Assert.Equal(new byte[] { 1, 2 }, later.ConvertAll(bar => bar.Category()).ToArray());
            Assert.Equal(new float[] { 51f, 52f }, later.ConvertAll(bar => bar.Low()).ToArray());
            // A watched symbol whose download gives nothing keeps its stored bars.
            window.DownloadsEnabled = false;
            window.Watchlist.Add(new TickerInfo(symbols[1], symbols[1], "MCX"));
            later = (List<SecurityRecord>)cache.Dispatch(UiLayer.GetHistory, -1, null, new object[] { "feed", symbols[1], start.AddMinutes(1), 60u });
            Assert.Equal(new byte[] { 1, 2 }, later.ConvertAll(bar => bar.Category()).ToArray());
            cache.Dispatch(UiLayer.Shutdown, -1, null, null);
        }
        finally
        {
            window.BackfillWorker.Dispatch(UiLayer.Shutdown, -1, null, null);
            MessageBus.Register(null);
            foreach (string symbol in symbols)
            {
                // Removes, in every subfolder of the data path, files named exactly after a test
                // symbol.
                if (Directory.Exists(CredentialStore.GetDataPath()))
                {
                    foreach (string file in Directory.GetFiles(CredentialStore.GetDataPath(), symbol, SearchOption.AllDirectories))
                    {
                        File.Delete(file);
                    }
                }
            }
        }
    }
}
