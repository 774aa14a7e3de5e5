using System;
using System.Collections.Generic;

/// <summary>
/// Limits how often HistoricalDataCache downloads a symbol's history again. A download that brought
/// bars blocks the symbol for 5 minutes; an empty one blocks it for one minute more than the empty
/// one before it, up to 30.
/// </summary>
internal static class ThrottleGate
{
    private static readonly Dictionary<string, DateTime> blockedUntil = new Dictionary<string, DateTime>();
    private static readonly Dictionary<string, int> emptyDownloads = new Dictionary<string, int>();

    /// <summary>
    /// True when the symbol is not blocked and the stored bars are missing, begin more than a day
    /// after start, or end more than a minute before now on the exchange's clock (5 h 30 min
    /// ahead of UTC, as in HistoricalDataCache).
    /// </summary>
    internal static bool CanRequest(string symbol, DateTime start, List<SecurityRecord> stored)
    {
        lock (blockedUntil)
        {
            DateTime until;
            if (blockedUntil.TryGetValue(symbol.ToLower(), out until) && (DateTime.Now < until))
            {
                return false;
            }
        }
        if ((stored == null) || (stored.Count == 0))
        {
            return true;
        }
        DateTime marketNow = DateTime.UtcNow.AddMinutes(330);
        return (BarTime(stored[0]) > start.AddDays(1)) || (BarTime(stored[stored.Count - 1]) < marketNow.AddMinutes(-1));
    }

    internal static void MarkBlocked(string symbol)
    {
        lock (blockedUntil)
        {
            blockedUntil[symbol.ToLower()] = DateTime.Now.AddMinutes(5);
            emptyDownloads.Remove(symbol.ToLower());
        }
    }

    internal static void RecordAttempt(string symbol)
    {
        lock (blockedUntil)
        {
            int count;
            emptyDownloads.TryGetValue(symbol.ToLower(), out count);
            count = Math.Min(count + 1, 30);
            emptyDownloads[symbol.ToLower()] = count;
            blockedUntil[symbol.ToLower()] = DateTime.Now.AddMinutes(count);
        }
    }

    /// <summary>
    /// Bars carry their time in Volume (year), Decimals (month), Session (day), Flags (hour) and
    /// Category (minute).
    /// </summary>
    private static DateTime BarTime(SecurityRecord bar)
    {
        return new DateTime(bar.Volume(), bar.Decimals(), bar.Session(), bar.Flags(), bar.Category(), 0);
    }
}
