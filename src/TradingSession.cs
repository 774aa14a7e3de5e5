/// <summary>
/// The trading hours of an exchange, as minutes since midnight in the exchange's own time, and the
/// exchange's offset from UTC in minutes.
/// </summary>
internal sealed class TradingSession
{
    private int startMinute;
    private int endMinute;
    private int offsetMinutes;

    internal TradingSession(int startMinute, int endMinute, int offsetMinutes)
    {
        this.startMinute = startMinute;
        this.endMinute = endMinute;
        this.offsetMinutes = offsetMinutes;
    }

    internal int StartMinute()
    {
        return startMinute;
    }

    internal int EndMinute()
    {
        return endMinute;
    }

    /// <summary>
    /// Exchange time minus UTC, in minutes (330 for India).
    /// </summary>
    internal int OffsetMinutes()
    {
        return offsetMinutes;
    }

    /// <summary>
    /// The start as minutes since midnight UTC, kept within one day.
    /// </summary>
    internal int GetUTCstart()
    {
        return ToUtcMinute(startMinute);
    }

    internal int GetUTCend()
    {
        return ToUtcMinute(endMinute);
    }

    private int ToUtcMinute(int minute)
    {
        return ((minute - offsetMinutes) % 1440 + 1440) % 1440;
    }
}
