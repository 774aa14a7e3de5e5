/*
 * Collects a bar's symbol, name, time and prices one field at a time and writes them out as one
 * comma-separated line. Only the symbol can be read back; the other fields leave only through
 * ToString.
 */
using System;
using System.Globalization;

/// <summary>
/// One bar handed to the external converter by DocAquireImpl, one line of text per bar.
/// </summary>
internal sealed class PriceBar2
{
    private string symbol;
    private string name;
    private DateTime date;
    private float open;
    private float high;
    private float low;
    private float close;
    private float volume;
    private float adjustment;

    internal string GetSymbol() { return symbol; }
    internal void SetSymbol(string value) { symbol = value; }
    internal void SetName(string value) { name = value; }
    internal void SetDate(DateTime value) { date = value; }
    internal void SetOpen(float value) { open = value; }
    internal void SetHigh(float value) { high = value; }
    internal void SetLow(float value) { low = value; }
    internal void SetClose(float value) { close = value; }
    internal void SetVolume(float value) { volume = value; }
    internal void SetAdjustment(float value) { adjustment = value; }

    /// <summary>
    /// symbol,name,yyyyMMdd,HH:mm:ss,open,high,low,close,volume,adjustment with invariant numbers,
    /// e.g. "ABC,NSE,20240105,09:15:00,101.5,102,101,101.75,1200,0".
    /// </summary>
    public override string ToString()
    {
        // Format item 2 appears twice, once as the date and once as the time of day, so one
        // DateTime fills both columns. Invariant culture keeps the decimal point a dot on any
        // locale, so 101.5 is never written as 101,5. Unset text fields print as empty.
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2:yyyyMMdd},{2:HH:mm:ss},{3},{4},{5},{6},{7},{8}",
            symbol, name, date, open, high, low, close, volume, adjustment);
    }
}
