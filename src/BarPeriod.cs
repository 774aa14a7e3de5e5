using System;
using System.Collections.Generic;

/// <summary>
/// Folds streamed quotes into bars of a fixed number of seconds, one current bar per symbol. A bar
/// starts at a whole multiple of the period, so with 300 seconds a quote at 09:17:40 belongs to the
/// 09:15:00 bar.
/// </summary>
internal sealed class BarPeriod
{
    private long periodTicks;
    private Dictionary<string, PriceBar> bars = new Dictionary<string, PriceBar>();
    /// <summary>
    /// Bars changed since the last ProcessTrash, in the order they first changed.
    /// </summary>
    private List<PriceBar> changed = new List<PriceBar>();
    private DateTime marketTime = DateTime.MinValue;

    internal BarPeriod(int periodSeconds)
    {
        periodTicks = periodSeconds * TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// Quotes with no positive price, or whose price neither moved nor traded, are skipped. The
    /// quote's delta is the volume traded since its last quote.
    /// </summary>
    internal void AddStreamingData(ScanResult scan)
    {
        foreach (QuoteRecord quote in scan.GetResults())
        {
            float price = quote.GetCurrentPrice();
            if (price <= 0f || (price == quote.GetPreviousPrice() && !(quote.GetDelta() > 0f)))
            {
                continue;
            }
            DateTime time = quote.GetTimestamp();
            if (time > marketTime)
            {
                marketTime = time;
            }
            DateTime start = new DateTime(time.Ticks / periodTicks * periodTicks);
            PriceBar bar;
            if (!bars.TryGetValue(quote.GetName(), out bar) || bar.Timestamp != start)
            {
                string label = quote.GetDisplayName() ?? quote.GetName();
                bar = new PriceBar(quote.GetName(), label, start, price, price, price, price, 0f, -1f);
                bars[quote.GetName()] = bar;
            }
            bar.High = Math.Max(bar.High, price);
            bar.Low = Math.Min(bar.Low, price);
            bar.Close = price;
            if (quote.GetDelta() > 0f)
            {
                bar.Volume += quote.GetDelta();
            }
            if (!changed.Contains(bar))
            {
                changed.Add(bar);
            }
        }
    }

    /// <summary>
    /// The bars changed since the last ProcessTrash.
    /// </summary>
    internal List<PriceBar> ProcessReturnEligableData()
    {
        return new List<PriceBar>(changed);
    }

    /// <summary>
    /// Forgets the changes already handed out.
    /// </summary>
    internal void ProcessTrash()
    {
        changed.Clear();
    }

    /// <summary>
    /// The time of the latest quote seen, or now before any quote.
    /// </summary>
    internal DateTime CurrentMarketTime()
    {
        return marketTime == DateTime.MinValue ? DateTime.Now : marketTime;
    }

    /// <summary>
    /// Groups backfill records into bars of periodSeconds per symbol, laid out as BarAggregator
    /// lays them out (time in Volume to Exchange, open in Bid, high in Ask, low in High, close in
    /// Low, volume in Open, the sixth value in Close, the period in Id). The bar still open at
    /// marketTime is left to the live feed. The result is sorted by time.
    /// </summary>
    internal static List<SecurityRecord> ConvertToOMCommon(int periodSeconds, DateTime marketTime, List<SecurityRecord> records)
    {
        long period = periodSeconds * TimeSpan.TicksPerSecond;
        long openBar = marketTime.Ticks / period;
        Dictionary<string, SecurityRecord> grouped = new Dictionary<string, SecurityRecord>();
        List<SecurityRecord> result = new List<SecurityRecord>();
        foreach (SecurityRecord record in records)
        {
            DateTime time = new DateTime((int)record.Volume(), (int)record.Decimals(), (int)record.Session(), (int)record.Flags(), (int)record.Category(), (int)record.Exchange());
            long barKey = time.Ticks / period;
            if (barKey >= openBar)
            {
                continue;
            }
            string key = record.Symbol() + "|" + barKey;
            SecurityRecord bar;
            if (!grouped.TryGetValue(key, out bar))
            {
                DateTime start = new DateTime(barKey * period);
                bar = new SecurityRecord();
                bar.Name(record.Name());
                bar.Symbol(record.Symbol());
                bar.Id((uint)periodSeconds);
                bar.Volume((ushort)start.Year);
                bar.Decimals((byte)start.Month);
                bar.Session((byte)start.Day);
                bar.Flags((byte)start.Hour);
                bar.Category((byte)start.Minute);
                bar.Exchange((byte)start.Second);
                bar.Bid(record.Bid());
                bar.Ask(record.Ask());
                bar.High(record.High());
                bar.Low(record.Low());
                bar.Close(record.Close());
                bar.Open(0f);
                grouped.Add(key, bar);
                result.Add(bar);
            }
            // Records come in time order, so the last one closes the bar.
            bar.Ask(Math.Max(bar.Ask(), record.Ask()));
            bar.High(Math.Min(bar.High(), record.High()));
            bar.Low(record.Low());
            bar.Close(record.Close());
            bar.Open(bar.Open() + record.Open());
        }
        result.Sort(delegate(SecurityRecord left, SecurityRecord right)
        {
            return new DateTime(left.Volume(), left.Decimals(), left.Session(), left.Flags(), left.Category(), left.Exchange())
                .CompareTo(new DateTime(right.Volume(), right.Decimals(), right.Session(), right.Flags(), right.Category(), right.Exchange()));
        });
        return result;
    }
}
