/*
 * Holds one symbol's latest bar: open, high, low, close, volume and average, plus its timestamp
 * both as ticks and as an integer date and time, and a flag marking it as not yet written.
 * DeepCopy gives an independent snapshot, so a superseded bar can be queued while this instance
 * keeps receiving updates.
 */
using System;

internal sealed class IntradayItem
{
    private string _symbol;
    private string _name;
    private float _open;
    private float _high;
    private float _low;
    private float _close;
    private float _volume;
    private float _average;
    private int _date;
    private int _time;
    private bool _isUpdated;
    /// <summary>
    /// _lastTicks starts at -1000, so the first real timestamp, whose ticks are never negative,
    /// always counts as a change.
    /// </summary>
    private long _firstTicks = DefaultTicks;
    private long _lastTicks = -1000L;

    /// <summary>
    /// Shared mutable default for _firstTicks, read each time an instance is created.
    /// </summary>
    internal static int DefaultTicks = -100;

    internal IntradayItem()
    {
    }

    /// <summary>
    /// Copies every field. The strings are shared, which does not matter because strings are
    /// immutable.
    /// </summary>
    internal IntradayItem DeepCopy()
    {
        IntradayItem copy = new IntradayItem();
        copy._symbol = _symbol;
        copy._name = _name;
        copy._firstTicks = _firstTicks;
        copy._lastTicks = _lastTicks;
        copy._open = _open;
        copy._high = _high;
        copy._low = _low;
        copy._close = _close;
        copy._volume = _volume;
        copy._average = _average;
        copy._date = _date;
        copy._time = _time;
        copy._isUpdated = _isUpdated;
        return copy;
    }

    internal bool IsUpdated()
    {
        return _isUpdated;
    }

    internal void SetUpdated(bool value)
    {
        _isUpdated = value;
    }

    internal string GetSymbol()
    {
        return _symbol;
    }

    internal void SetSymbol(string value)
    {
        _symbol = value;
    }

    internal string GetName()
    {
        return _name;
    }

    internal void SetName(string value)
    {
        _name = value;
    }

    internal int GetDate()
    {
        return _date;
    }

    internal void SetDate(int value)
    {
        _date = value;
    }

    internal int GetTime()
    {
        return _time;
    }

    internal void SetTime(int value)
    {
        _time = value;
    }

    internal float GetOpen()
    {
        return _open;
    }

    internal void SetOpen(float value)
    {
        _open = value;
    }

    internal float GetHigh()
    {
        return _high;
    }

    internal void SetHigh(float value)
    {
        _high = value;
    }

    internal float GetLow()
    {
        return _low;
    }

    internal void SetLow(float value)
    {
        _low = value;
    }

    internal float GetClose()
    {
        return _close;
    }

    internal void SetClose(float value)
    {
        _close = value;
    }

    internal float GetVolume()
    {
        return _volume;
    }

    internal void SetVolume(float value)
    {
        _volume = value;
    }

    internal float GetAverage()
    {
        return _average;
    }

    internal void SetAverage(float value)
    {
        _average = value;
    }

    internal long GetFirstTicks()
    {
        return _firstTicks;
    }

    internal void SetFirstTicks(long value)
    {
        _firstTicks = value;
    }

    internal long GetLastTicks()
    {
        return _lastTicks;
    }

    internal void SetLastTicks(long value)
    {
        _lastTicks = value;
    }

    /// <summary>
    /// Formats year, month, day and hour, minute with stored format strings and parses each result
    /// as an integer. Both fields are zeroed first, so if either parse fails, both stay 0 (even
    /// when the date parsed) and the failure is logged.
    /// </summary>
    internal void SetDateTime(DateTime value)
    {
        string dateText = string.Format(StringResources.DecodeString(-1158672288), value.Year, value.Month, value.Day);
        string timeText = string.Format(StringResources.DecodeString(-1158582069), value.Hour, value.Minute);
        int dateValue = 0;
        int timeValue = 0;
        _date = 0;
        _time = 0;
        if (!int.TryParse(dateText, out dateValue))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582023) + dateText);
            return;
        }
        if (!int.TryParse(timeText, out timeValue))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + timeText);
            return;
        }
        _date = dateValue;
        _time = timeValue;
    }

    /// <summary>
    /// One formatted line with symbol, date, time, open, high, low, close and volume; the average
    /// is not included.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringResources.DecodeString(-1158582095), _symbol, _date, _time, _open, _high, _low, _close, _volume);
    }
}
