using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The tick log. QuoteCache sends it the last candle of every symbol (CandleStickTick); each one
/// goes as a Reading line (name, time, open, high, low, close, volume, ratio) to the day's file in
/// the tick-log folder (text eight). A symbol gets a new line only when its candle has changed
/// since the line last written for it.
/// </summary>
internal sealed class MarketDataFeed : EventReporter
{
    private string _folder;
    private Dictionary<string, string> _lastLines = new Dictionary<string, string>();

    internal MarketDataFeed()
    {
        _folder = CredentialStore.LoadTextEight();
    }

    public override object Dispatch(UiLayer action, int code, object sender, object payload)
    {
        switch (action)
        {
            case UiLayer.TickData:
                ScanResult scan = payload as ScanResult;
                // Written before returning: QuoteCache clears the list as soon as this call ends.
                if (scan != null)
                {
                    lock (this)
                    {
                        WriteTicks(scan);
                    }
                }
                break;

            case UiLayer.ConfigChange:
                lock (this)
                {
                    if (_folder != null)
                    {
                        _folder = CredentialStore.LoadTextEight();
                    }
                }
                break;

            case UiLayer.Dispose:
                // Ticks still come after this, as QuoteCache keeps its subscribers: they are dropped.
                lock (this)
                {
                    _folder = null;
                }
                break;
        }
        return null;
    }

    private void WriteTicks(ScanResult scan)
    {
        if (string.IsNullOrEmpty(_folder) || !Directory.Exists(_folder))
        {
            return;
        }
        List<string> lines = new List<string>();
        foreach (QuoteRecord quote in scan.GetResults())
        {
            Reading reading = new Reading(quote.GetName(), quote.GetTimestamp(), quote.GetOpenPrice(), quote.GetHighPrice(), quote.GetLowPrice(), quote.GetClosePrice(), quote.GetVolume(), quote.GetRatio());
            reading.SetCategory(quote.GetCode());
            // Null for a candle without prices.
            string line = reading.ToString();
            string last;
            if (line != null && (!_lastLines.TryGetValue(quote.GetName(), out last) || last != line))
            {
                _lastLines[quote.GetName()] = line;
                lines.Add(line);
            }
        }
        // A file that can't be written is logged, so the other subscribers still get the ticks.
        try
        {
            if (lines.Count > 0)
            {
                File.AppendAllLines(Path.Combine(_folder, DateTime.Now.ToString("yyyyMMdd") + ".csv"), lines);
            }
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException("MarketDataFeed", ex);
        }
    }
}
