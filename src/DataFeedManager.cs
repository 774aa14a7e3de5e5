using System;
using System.Collections.Generic;

/// <summary>
/// Keeps MetaTrader history files of one-minute bars (RecordLog, file number 1) in the account
/// folder (text seven) up to date: each tick updates or adds the symbol's current bar, and backfilled
/// bars are merged in. A symbol's file stays open for the ticks until Dispose or a change of folder.
/// </summary>
internal sealed class DataFeedManager : EventReporter
{
    private string _folder;
    private Dictionary<string, RecordLog> _logs = new Dictionary<string, RecordLog>();
    private Dictionary<string, PriceBar3> _bars = new Dictionary<string, PriceBar3>();
    private Dictionary<string, DateTime> _lastSeen = new Dictionary<string, DateTime>();

    internal DataFeedManager()
    {
        _folder = CredentialStore.LoadTextSeven();
    }

    public override object Dispatch(UiLayer action, int code, object sender, object payload)
    {
        // A file that can't be written is logged, so the other sinks still get the data.
        try
        {
            switch (action)
            {
                case UiLayer.TickData:
                    ScanResult scan = payload as ScanResult;
                    lock (this)
                    {
                        if (scan != null && _folder != null)
                        {
                            foreach (QuoteRecord quote in scan.GetResults())
                            {
                                // A quote that has had no price yet has no bar either.
                                if (!(quote.GetClosePrice() <= 0f))
                                {
                                    AddTick(quote);
                                }
                            }
                        }
                    }
                    break;

                case UiLayer.Backfill:
                    List<SecurityRecord> records = payload as List<SecurityRecord>;
                    lock (this)
                    {
                        if (records != null && records.Count > 0 && _folder != null)
                        {
                            WriteBackfill(records);
                        }
                    }
                    break;

                case UiLayer.ConfigChange:
                    lock (this)
                    {
                        string folder = CredentialStore.LoadTextSeven();
                        if (_folder != null && string.Compare(folder, _folder, true) != 0)
                        {
                            CloseLogs();
                            _folder = folder;
                        }
                    }
                    break;

                case UiLayer.Dispose:
                    // Ticks still come after this, as QuoteCache keeps its subscribers: they are dropped.
                    lock (this)
                    {
                        CloseLogs();
                        _folder = null;
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException("DataFeedManager", ex);
        }
        return null;
    }

    private RecordLog GetLog(string ticker, string code)
    {
        RecordLog log;
        if (!_logs.TryGetValue(ticker, out log))
        {
            log = new RecordLog(_folder, ticker, code, 1);
            _logs.Add(ticker, log);
        }
        return log;
    }

    /// <summary>
    /// Ticks make one-minute bars as HistoricalDataCache stores them and BarAggregator merges them:
    /// a tick with the same time as the symbol's last one is skipped, the first tick of a minute
    /// opens its bar, and later ones raise the high, lower the low, set the close and add their
    /// volume. The bar carries the minute's start, so the file's record of that minute is rewritten.
    /// </summary>
    private void AddTick(QuoteRecord quote)
    {
        DateTime time = quote.GetTimestamp();
        DateTime lastSeen;
        if (_lastSeen.TryGetValue(quote.GetName(), out lastSeen) && lastSeen == time)
        {
            return;
        }
        _lastSeen[quote.GetName()] = time;
        DateTime minute = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
        PriceBar3 bar;
        if (!_bars.TryGetValue(quote.GetName(), out bar) || bar.GetTimestamp() != minute)
        {
            bar = CreateBar(quote);
            bar.SetTimestamp(minute);
            _bars[quote.GetName()] = bar;
        }
        else
        {
            bar.SetHigh(Math.Max(bar.GetHigh(), quote.GetHighPrice()));
            bar.SetLow(Math.Min(bar.GetLow(), quote.GetLowPrice()));
            bar.SetClose(quote.GetClosePrice());
            bar.SetVolume(bar.GetVolume() + quote.GetVolume());
        }
        GetLog(quote.GetName(), quote.GetCode()).Append(bar);
    }

    /// <summary>
    /// The bars of each symbol are merged into its file in time order.
    /// </summary>
    private void WriteBackfill(List<SecurityRecord> records)
    {
        Dictionary<string, List<PriceBar3>> barsByTicker = new Dictionary<string, List<PriceBar3>>();
        Dictionary<string, string> codes = new Dictionary<string, string>();
        foreach (SecurityRecord record in records)
        {
            if (!barsByTicker.ContainsKey(record.Name()))
            {
                barsByTicker.Add(record.Name(), new List<PriceBar3>());
                codes.Add(record.Name(), record.Symbol());
            }
            barsByTicker[record.Name()].Add(CreateBar(record));
        }
        foreach (KeyValuePair<string, List<PriceBar3>> pair in barsByTicker)
        {
            pair.Value.Sort(delegate(PriceBar3 left, PriceBar3 right) { return left.GetTimestamp().CompareTo(right.GetTimestamp()); });
            GetLog(pair.Key, codes[pair.Key]).WriteRecords(pair.Value);
        }
    }

    private void CloseLogs()
    {
        foreach (RecordLog log in _logs.Values)
        {
            log.Dispose();
        }
        _logs.Clear();
    }

    private static PriceBar3 CreateBar(QuoteRecord quote)
    {
        PriceBar3 bar = new PriceBar3();
        bar.SetTimestamp(quote.GetTimestamp());
        bar.SetOpen(quote.GetOpenPrice());
        bar.SetHigh(quote.GetHighPrice());
        bar.SetLow(quote.GetLowPrice());
        bar.SetClose(quote.GetClosePrice());
        bar.SetVolume(quote.GetVolume());
        return bar;
    }

    /// <summary>
    /// A backfilled bar keeps its date in Volume, Decimals, Session, Flags and Category, and its
    /// prices in Bid (open), Ask (high), High (low), Low (close) and Open (volume), as the other
    /// sinks of Backfill read it.
    /// </summary>
    private static PriceBar3 CreateBar(SecurityRecord record)
    {
        PriceBar3 bar = new PriceBar3();
        bar.SetTimestamp(new DateTime((int)record.Volume(), (int)record.Decimals(), (int)record.Session(), (int)record.Flags(), (int)record.Category(), 0));
        bar.SetOpen(record.Bid());
        bar.SetHigh(record.Ask());
        bar.SetLow(record.High());
        bar.SetClose(record.Low());
        bar.SetVolume(record.Open());
        return bar;
    }
}
