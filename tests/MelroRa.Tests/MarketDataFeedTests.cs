/*
 * Checks that MarketDataFeed writes one text line for each new candle into a file in the work
 * folder saved through CredentialStore. It also checks that a repeated dispatch of an unchanged
 * candle adds nothing. The test makes three dispatches and parses the single file back with
 * Reading.Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class MarketDataFeedTests
{
    [Fact]
    public void CandleTicksAreLoggedAsReadingLinesOnlyWhenTheCandleChanges()
    {
        string folder = Path.Combine(Path.GetTempPath(), "ticklog-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            // The feed writes into the folder saved here, so this must come before any dispatch.
            CredentialStore.SaveTextEight(folder);
            MarketDataFeed feed = new MarketDataFeed();

            // What QuoteCache sends its CandleStickTick subscribers: the last candle of each symbol.
            QuoteRecord quote = new QuoteRecord("NSE", "ABC", 10f, 12f, 9f, 11f, 500f, 0f);
            quote.SetTimestamp(new DateTime(2024, 1, 2, 10, 15, 0));
            quote.SetRatio(3f);
            ScanResult candles = new ScanResult();
            candles.SetResults(new List<QuoteRecord> { quote });
            candles.SetEndTicks(7);

            feed.Dispatch(UiLayer.TickData, -1, null, candles);
            // The same candle a second time must add no line.
            feed.Dispatch(UiLayer.TickData, -1, null, candles);
            // A new close makes the third dispatch a changed candle, which gives the second line.
            quote.SetClosePrice(11.5f);
            feed.Dispatch(UiLayer.TickData, -1, null, candles);

            string[] lines = File.ReadAllLines(Directory.GetFiles(folder)[0]);
            Assert.Equal(2, lines.Length);
            Reading first = Reading.Parse(lines[0]);
            Assert.Equal("ABC", first.GetLabel());
            Assert.Equal(new DateTime(2024, 1, 2, 10, 15, 0), first.GetTime());
            // The sixth value is the ratio 3 from SetRatio, not the constructor's last 0.
            Assert.Equal(new float[] { 10f, 12f, 9f, 11f, 500f, 3f }, new float[] { first.GetFirstValue(), first.GetSecondValue(), first.GetThirdValue(), first.GetFourthValue(), first.GetFifthValue(), first.GetSixthValue() });
            Assert.Equal(11.5f, Reading.Parse(lines[1]).GetFourthValue());
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
