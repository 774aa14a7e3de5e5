using System;
using System.Collections.Generic;
using MelroRa.Utils;

/// <summary>
/// What the program knows of one exchange: its name, token range and decimals (IndexSet), kind,
/// trading session and the days with a special trading session. Without a session the exchange
/// trades the whole day in the machine's own time zone.
/// </summary>
internal sealed class Calendar
{
    private string name;
    private IndexSet indexSet;
    private ExchangeType exchangeType;
    private TradingSession session;
    private List<DatedLabel> specialSessions;

    internal Calendar(string name, IndexSet indexSet, ExchangeType exchangeType, TradingSession session, List<DatedLabel> specialSessions)
    {
        this.name = name;
        this.indexSet = indexSet;
        this.exchangeType = exchangeType;
        if (session == null)
        {
            session = new TradingSession(0, 1439, (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes);
        }
        this.session = session;
        this.specialSessions = (specialSessions == null) ? new List<DatedLabel>() : specialSessions;
    }

    internal IndexSet GetIndexSet()
    {
        return indexSet;
    }

    internal ExchangeType GetExchangeType()
    {
        return exchangeType;
    }

    internal TradingSession GetTradingSession()
    {
        return session;
    }

    /// <summary>
    /// The exchange's own time at the given local time.
    /// </summary>
    internal DateTime GetTradingDateBasedonTime(DateTime time)
    {
        return DateTime.SpecifyKind(time.ToUniversalTime().AddMinutes(session.OffsetMinutes()), DateTimeKind.Unspecified);
    }

    /// <summary>
    /// True when the time of day of an exchange time lies in the session: from the start minute up
    /// to the end minute, which counts only when includeEnd is set.
    /// </summary>
    internal bool IsInSession(DateTime time, bool includeEnd)
    {
        int minute = time.Hour * 60 + time.Minute;
        if (minute < session.StartMinute())
        {
            return false;
        }
        return includeEnd ? minute <= session.EndMinute() : minute < session.EndMinute();
    }

    /// <summary>
    /// True when today, in the exchange's time, has a special trading session.
    /// </summary>
    internal bool HasSpecialSessionToday()
    {
        DateTime today = GetTradingDateBasedonTime(DateTime.Now).Date;
        foreach (DatedLabel day in specialSessions)
        {
            if (day.Stamp().Date == today)
            {
                return true;
            }
        }
        return false;
    }
}
