/*
 * Runs DataFeedManager end to end for one symbol: backfilled bars and ticks go in through
 * Dispatch, and Dispose ends the run. RecordLog.ReadSeries then reads the symbol's series back
 * from a temporary account folder. That folder is stored through CredentialStore.SaveTextSeven
 * before the manager is created, and it is deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class DataFeedManagerTests
{
    [Fact]
    public void BackfilledBarsAndTicksLandInTheSymbolsHistoryFile()
    {
        string folder = Path.Combine(Path.GetTempPath(), "account-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            CredentialStore.SaveTextSeven(folder);
            DataFeedManager manager = new DataFeedManager();

            // HistoricalDataCache's result as MainForm hands it on: the ticker in Name, the feed in
            // Symbol, the date in Volume..Category, prices in Bid, Ask, High, Low and volume in Open.
            List<SecurityRecord> bars = new List<SecurityRecord> { Bar(10, 31, 100f), Bar(10, 30, 90f) };
            // The bars go in out of order, 10:31 before 10:30. The minute check below expects them
            // ascending, followed by the tick bar at 10:32.
            manager.Dispatch(UiLayer.Backfill, 1, null, bars);

            // Ticks of one minute after the backfill make one bar of that minute; a tick sent again
            // with the same time is not counted twice.
            QuoteRecord quote = new QuoteRecord("NSE", "ABC", 101f, 103f, 100f, 102f, 40f, 0f);
            quote.SetTimestamp(new DateTime(2024, 1, 2, 10, 32, 5));
            ScanResult tick = new ScanResult();
            tick.SetResults(new List<QuoteRecord> { quote });
            manager.Dispatch(UiLayer.TickData, 0, null, tick);
            quote.SetTimestamp(new DateTime(2024, 1, 2, 10, 32, 40));
            quote.SetHighPrice(105f);
            quote.SetLowPrice(99f);
            quote.SetClosePrice(104f);
            quote.SetVolume(30f);
            // The same QuoteRecord is changed and sent again. The 10:32:40 tick lifts high to 105,
            // drops low to 99, closes at 104 and adds volume 30, so 40 + 30 = 70. The next
            // dispatch repeats that timestamp and must leave the volume at 70.
            manager.Dispatch(UiLayer.TickData, 0, null, tick);
            manager.Dispatch(UiLayer.TickData, 0, null, tick);
            manager.Dispatch(UiLayer.Dispose, -1, null, null);

            // The path joins the account folder, a fixed subfolder name from StringResources, and
            // either PathProvider's data folder name or another fixed name, chosen by
            // LicenseManager.CheckOnStart.
            string history = Path.Combine(folder, StringResources.DecodeString(-1158579765), LicenseManager.CheckOnStart ? PathProvider.GetDataFolderName() : StringResources.DecodeString(-1158579750));
            LogHeader header;
            List<PriceBar3> written = RecordLog.ReadSeries(history, "ABC", 1, out header);

            Assert.Equal("ABC", header.GetSymbol());
            Assert.Equal(new[] { 30, 31, 32 }, written.ConvertAll(b => b.GetTimestamp().Minute).ToArray());
            // Bar(10, 30, 90f) comes back as open 90 from Bid, high 92 from Ask, low 89 from High,
            // close 91 from Low and volume 5 from Open.
            Assert.Equal(new double[] { 90, 92, 89, 91, 5 }, new[] { written[0].GetOpen(), written[0].GetHigh(), written[0].GetLow(), written[0].GetClose(), written[0].GetVolume() });
            Assert.Equal(new double[] { 101, 105, 99, 104, 70 }, new[] { written[2].GetOpen(), written[2].GetHigh(), written[2].GetLow(), written[2].GetClose(), written[2].GetVolume() });
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Volume, Decimals and Session hold year, month and day, Flags holds the hour and Category the
    /// minute. Open is a fixed volume of 5.
    /// </summary>
    private static SecurityRecord Bar(byte hour, byte minute, float open)
    {
        SecurityRecord bar = new SecurityRecord();
        bar.Name("ABC");
        bar.Symbol("NSE");
        bar.Volume(2024);
        bar.Decimals(1);
        bar.Session(2);
        bar.Flags(hour);
        bar.Category(minute);
        bar.Bid(open);
        bar.Ask(open + 2);
        bar.High(open - 1);
        bar.Low(open + 1);
        bar.Open(5);
        return bar;
    }
}
