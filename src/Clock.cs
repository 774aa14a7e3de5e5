using System;

/// <summary>
/// The time as the log lines and the request lines want it.
/// </summary>
internal static class Clock
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The local time of day for a console log line.
    /// </summary>
    public static string CurrentTimeText()
    {
        return DateTime.Now.ToString("HH:mm:ss");
    }

    /// <summary>
    /// Milliseconds since 1970-01-01 UTC.
    /// </summary>
    public static long UnixMilliseconds()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }
}
