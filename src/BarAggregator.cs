/*
 * Rolls individual price records up into one-minute bars and returns them as new records in time
 * order. AggregateBars drops records that their symbol's calendar places outside the trading
 * session, groups the rest by minute in a hashtable and folds each record into that minute's
 * AggregateBar. It then turns every bar back into a record and sorts the list with CompareByTime.
 * Output records use the same slots as the input: the date sits in Volume, Decimals, Session,
 * Flags, Category and Exchange, and prices in Bid, Ask, High, Low, Close and Open, so they can be
 * read back the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class BarAggregator
{
    /// <summary>
    /// Input order does not matter, since the open and close follow the earliest and latest
    /// timestamps seen in each minute. Nothing is thrown: any exception is logged and the records
    /// built before it are returned.
    /// </summary>
    internal static List<SecurityRecord> AggregateBars(List<SecurityRecord> records)
    {
        List<SecurityRecord> result = new List<SecurityRecord>();
        long barTicks = 0L;
        Hashtable bars = new Hashtable();
        DateTime rangeStart = new DateTime(2009, 1, 1, 1, 1, 1);
        DateTime rangeEnd = new DateTime(2009, 1, 1, 1, 2, 1);
        // Width of one bar: two dates a minute apart give 60 s × 10,000,000 = 600,000,000 ticks.
        barTicks = rangeEnd.Ticks - rangeStart.Ticks;
        try
        {
            foreach (SecurityRecord record in records)
            {
                // Reads the timestamp from the date slots, with Sector as milliseconds; an
                // out-of-range part (month 0, say) makes the constructor throw, which ends the
                // whole run through the catch below.
                DateTime time = new DateTime((int)record.Volume(), (int)record.Decimals(), (int)record.Session(), (int)record.Flags(), (int)record.Category(), (int)record.Exchange(), (int)record.Sector());
                Calendar calendar = CalendarFactory.GetCalendar(record.Symbol());
                // Records whose Symbol is "TradeTiger" in any case skip the session check; for
                // others a missing calendar is only logged and the record is still aggregated.
                if (string.Compare(record.Symbol(), "TradeTiger", true) != 0)
                {
                    if (calendar != null)
                    {
                        if (!calendar.IsInSession(time, true))
                        {
                            Diagnostics.Log(TraceCategory.Debug, "The entry's timestamp is not in mas time: {0}", new object[] { record });
                            continue;
                        }
                    }
                    else
                    {
                        Diagnostics.Log(TraceCategory.Error, "We have no settings found for message symbol {0}.", new object[] { record.Symbol() });
                    }
                }
                // Integer division gives the minute number since year 1, so 10:05:00 and
                // 10:05:59.999 on one day share a key and 10:06:00 starts the next.
                long barKey = time.Ticks / barTicks;
                AggregateBar bar = bars[barKey] as AggregateBar;
                if (bar == null)
                {
                    // The first record of a minute seeds every field: the open from Bid, the close
                    // from Low, the high from Ask, the low from High, the peak from Close and the
                    // volume from Open.
                    bar = new AggregateBar();
                    bar.Source = record.Name();
                    bar.Symbol = record.Symbol();
                    bar.EarliestTime = time;
                    bar.LatestTime = time;
                    bar.ClosePrice = record.Low();
                    bar.HighPrice = record.Ask();
                    bar.LowPrice = record.High();
                    bar.PeakRate = record.Close();
                    bar.OpenPrice = record.Bid();
                    bar.Volume = record.Open();
                    record.Id(record.Id());
                    bars.Add(barKey, bar);
                }
                else
                {
                    // A record tied with the current earliest or latest time changes neither open
                    // nor close; only the volume and the extremes take it.
                    if (time < bar.EarliestTime)
                    {
                        bar.EarliestTime = time;
                        bar.OpenPrice = record.Bid();
                    }
                    else if (time > bar.LatestTime)
                    {
                        bar.LatestTime = time;
                        bar.ClosePrice = record.Low();
                    }
                    // Volume is summed, while the extremes keep the largest Ask, the largest Close
                    // and the smallest High seen.
                    bar.Volume += record.Open();
                    if (record.Close() > bar.PeakRate)
                    {
                        bar.PeakRate = record.Close();
                    }
                    if (record.Ask() > bar.HighPrice)
                    {
                        bar.HighPrice = record.Ask();
                    }
                    if (record.High() < bar.LowPrice)
                    {
                        bar.LowPrice = record.High();
                    }
                }
            }
            // Hashtable key order is not defined, which is why the list is sorted after this loop.
            foreach (long key in bars.Keys)
            {
                AggregateBar aggregate = bars[key] as AggregateBar;
                if (aggregate == null)
                {
                    Diagnostics.Log(TraceCategory.Error, "ful was found to be null unexpectedly.", new object[0]);
                    continue;
                }
                SecurityRecord output = new SecurityRecord();
                // The bar's time is the start of its minute (key × 600,000,000 ticks), so its
                // seconds come out as 0.
                DateTime barTime = new DateTime(key * barTicks);
                output.Name(aggregate.Source);
                output.Symbol(aggregate.Symbol);
                output.Low(aggregate.ClosePrice);
                output.Ask(aggregate.HighPrice);
                output.High(aggregate.LowPrice);
                output.Bid(aggregate.OpenPrice);
                // Each output record carries 60 in Id, the same value HistoryLoader stores for
                // one-minute data.
                output.Id(60u);
                output.Volume((ushort)barTime.Year);
                output.Decimals((byte)barTime.Month);
                output.Session((byte)barTime.Day);
                output.Flags((byte)barTime.Hour);
                output.Category((byte)barTime.Minute);
                output.Exchange((byte)barTime.Second);
                output.Sector((ushort)0);
                output.Lot((ushort)0);
                output.Close(aggregate.PeakRate);
                output.Open(aggregate.Volume);
                result.Add(output);
            }
            result.Sort(CompareByTime);
        }
        catch (Exception ex)
        {
            Diagnostics.Log(TraceCategory.Error, "Got messed up processing master quotes.", new object[0]);
            Diagnostics.LogMessageException("Exception from trying to format master source text file to NVDM.", ex);
        }
        return result;
    }
    /// <summary>
    /// Orders records by timestamp to the second, putting nulls first; the milliseconds in Sector
    /// are ignored, so records within one second compare equal. Invalid date parts make the
    /// DateTime constructor throw here too.
    /// </summary>
    private static int CompareByTime(SecurityRecord left, SecurityRecord right)
    {
        if (left == null)
        {
            if (right == null)
            {
                return 0;
            }
            return -1;
        }
        if (right == null)
        {
            return 1;
        }
        long leftTicks = new DateTime((int)left.Volume(), (int)left.Decimals(), (int)left.Session(), (int)left.Flags(), (int)left.Category(), (int)left.Exchange()).Ticks;
        long rightTicks = new DateTime((int)right.Volume(), (int)right.Decimals(), (int)right.Session(), (int)right.Flags(), (int)right.Category(), (int)right.Exchange()).Ticks;
        int comparison = leftTicks.CompareTo(rightTicks);
        return comparison;
    }
    /// <summary>
    /// Running state of one minute's bar; EarliestTime and LatestTime decide which record's price
    /// becomes the open and which the close.
    /// </summary>
    private sealed class AggregateBar
    {
        internal DateTime EarliestTime;
        internal DateTime LatestTime;
        internal float OpenPrice;
        internal float HighPrice;
        internal float LowPrice;
        internal float ClosePrice;
        internal float Volume;
        internal float PeakRate;
        internal uint Sequence;
        internal string Source;
        internal string Symbol;
    }
}
