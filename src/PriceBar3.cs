/*
 * Represents one price bar (time, open, high, low, close, volume) and converts it to and from a
 * 44-byte record. The record is a 4-byte count of Unix seconds followed by five 8-byte doubles in
 * the order open, low, high, close, volume. Symbol and source exist only in memory and are not
 * part of the record. RecordLog uses ReadRecord and ToBytes to store bars after the file header.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class PriceBar3
{
    /// <summary>
    /// The Unix epoch with unspecified kind, so conversions treat times as plain clock values with
    /// no time-zone shift.
    /// </summary>
    static DateTime epoch = new DateTime( 1970, 1, 1 );
    DateTime timestamp;
    double open;
    double low;
    double high;
    double close;
    double volume;
    string symbol;
    string source;

    public PriceBar3()
    {}

    public DateTime GetTimestamp()
    {
        return timestamp;
    }
    public void SetTimestamp( DateTime datetime )
    {
        timestamp = datetime;
    }
    public double GetOpen()
    {
        return open;
    }
    public void SetOpen( double value )
    {
        open = value;
    }
    public double GetHigh()
    {
        return high;
    }
    public void SetHigh( double value )
    {
        high = value;
    }
    public double GetLow()
    {
        return low;
    }
    public void SetLow( double value )
    {
        low = value;
    }
    public double GetClose()
    {
        return close;
    }
    public void SetClose( double value )
    {
        close = value;
    }
    public double GetVolume()
    {
        return volume;
    }
    public void SetVolume( double value )
    {
        volume = value;
    }
    /// <summary>
    /// 4 bytes of time plus 5 doubles of 8 bytes gives 44, which must match ReadRecord and ToBytes.
    /// </summary>
    public static int RecordLength()
    {
        return 44;
    }
    /// <summary>
    /// RecordLog cuts tickers to this many characters before building file names.
    /// </summary>
    public static int MaxSymbolLength()
    {
        return 11;
    }
    public string GetSource()
    {
        return source;
    }
    public void SetSource( string s )
    {
        source = s;
    }

    public string GetSymbol()
    {
        return symbol;
    }
    /// <summary>
    /// Stores the symbol upper-cased under the current culture's rules; null or empty is stored
    /// unchanged.
    /// </summary>
    public void SetSymbol( string s )
    {
        symbol = s;
        if (string.IsNullOrEmpty(symbol) == false)
        {
            symbol = symbol.ToUpper();
        }
    }

    /// <summary>
    /// Date parts and values are placed into resource format strings, so the layout depends on
    /// those strings.
    /// </summary>
    public override string ToString()
    {
        string datestring = string.Format( StringResources.DecodeString(-1158579777),
            timestamp.Year, timestamp.Month, timestamp.Day, timestamp.Hour, timestamp.Minute, timestamp.Second);
        string d = string.Format( StringResources.DecodeString(-1158579640),datestring,open,high,low,close,volume);
        return d;
    }
    public static DateTime UnixToDateTime( int seconds )
    {
        DateTime newdate;
        newdate = epoch.AddSeconds( seconds );
        return newdate;
    }
    /// <summary>
    /// The cast truncates toward zero and drops fractions of a second. Example: one day and 1.9
    /// seconds after the epoch gives 86401.
    /// </summary>
    public static int DateTimeToUnix( DateTime datetime )
    {
        TimeSpan ts;
        ts = datetime - epoch;
        int v = (int)ts.TotalSeconds;
        return v;
    }
    /// <summary>
    /// Returns null when fewer than 44 bytes remain from startpos. The time is read as a signed int
    /// of seconds and turned into a DateTime.
    /// </summary>
    public static PriceBar3 ReadRecord( int startpos, byte[] bytes )
    {
        PriceBar3 ret = null;
        if ( bytes != null && bytes.Length - startpos >= RecordLength() )
        {
            try
            {
                int datetime = BitConverter.ToInt32( bytes, startpos );
                startpos += 4;
                double openValue = BitConverter.ToDouble( bytes, startpos );
                startpos += 8;
                // Low is read before high, the same order ToBytes writes. Changing only one side
                // would swap the two values for stored files.
                double lowValue = BitConverter.ToDouble( bytes, startpos );
                startpos += 8;
                double highValue = BitConverter.ToDouble( bytes, startpos );
                startpos += 8;
                double closeValue = BitConverter.ToDouble( bytes, startpos );
                startpos += 8;
                double volumeValue = BitConverter.ToDouble( bytes, startpos );
                startpos += 8;

                ret = new PriceBar3();
                ret.timestamp = UnixToDateTime( datetime );
                ret.open = openValue;
                ret.low = lowValue;
                ret.high = highValue;
                ret.close = closeValue;
                ret.volume = volumeValue;

            }
            catch
            { }
        }
        return ret;
    }

    public byte[] ToBytes()
    {
        byte[] bytes = new byte[RecordLength()];
        int startpos = 0;

        int dt = DateTimeToUnix( timestamp );
        byte[] value = BitConverter.GetBytes( dt );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( open );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( low );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( high );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( close );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( volume );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        return bytes;

    }

}
