/*
 * Holds the fields of a fixed 148-byte file header and converts them to and from bytes. ToBytes
 * writes a 4-byte version, a 64-byte ASCII description, a 12-byte ASCII symbol and four 4-byte
 * integers (format, precision, flags, created time) in machine byte order. That fills 96 bytes and
 * leaves the rest zero. ParseHeader reads the same layout back from any offset. RecordLog writes
 * this header at the start of each data file and reads it back before the records.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class LogHeader
{
    string description;
    string symbol;
    int format = 1;
    int precision;
    int flags;
    int createdUnix;

    /// <summary>
    /// Version defaults to 400 and is written first. ParseHeader reads that slot but discards it,
    /// so a parsed header always reports 400.
    /// </summary>
    int version = 400;

    public LogHeader()
    {}

    /// <summary>
    /// Only the first 96 bytes are filled. Callers use the full 148 as the offset of the first
    /// record.
    /// </summary>
    public static int HeaderLength()
    {
        return 148;
    }
    public int GetVersion()
    {
        return version;
    }
    public void SetVersion( int i )
    {
        version = i;
    }

    public string GetDescription()
    {
        return description;
    }
    public void SetDescription( string s )
    {
        description = s;
    }
    public string GetSymbol()
    {
        return symbol;
    }
    public void SetSymbol( string s )
    {
        symbol = s;
    }
    public int GetFormat()
    {
        return format;
    }
    public void SetFormat( int i )
    {
        format = i;
    }
    public int GetPrecision()
    {
        return precision;
    }
    public void SetPrecision( int i )
    {
        precision = i;
    }
    public int GetFlags()
    {
        return flags;
    }
    public void SetFlags( int i )
    {
        flags = i;
    }
    public int GetCreatedUnix()
    {
        return createdUnix;
    }
    public void SetCreatedUnix( int i )
    {
        createdUnix = i;
    }
    /// <summary>
    /// Returns null when fewer than 148 bytes remain from startpos or when reading throws. Each
    /// byte becomes one char, and each string ends at the first zero byte or at the field width.
    /// </summary>
    public static LogHeader ParseHeader( int startpos, byte[] bytes )
    {
        LogHeader ret = null;
        if ( bytes != null && bytes.Length - startpos >= HeaderLength())
        {
            try
            {
                BitConverter.ToInt32( bytes, startpos );
                startpos += 4;
                char[] chars = new char[64];
                int i = 0;
                for ( ; i < chars.Length; i++ )
                {
                    // A 64-byte field with no zero byte gives a 64-character string. The offset
                    // then moves by the fixed width, whatever length was read.
                    chars[i] = ( char )bytes[startpos + i];
                    if ( chars[i] == 0 )
                        break;
                }
                string detailname = new string( chars, 0, i );
                startpos += 64;

                chars = new char[12];
                i = 0;
                for ( ; i < chars.Length; i++ )
                {
                    chars[i] = ( char )bytes[startpos + i];
                    if ( chars[i] == 0 )
                        break;
                }
                string name = new string( chars, 0, i );
                startpos += 12;

                int changeflag = BitConverter.ToInt32( bytes, startpos );
                startpos += 4;
                int fileno = BitConverter.ToInt32( bytes, startpos );
                startpos += 4;
                int status = BitConverter.ToInt32( bytes, startpos );
                startpos += 4;
                int uniqueid = BitConverter.ToInt32( bytes, startpos );
                startpos += 4;

                ret = new LogHeader();
                ret.description = detailname;
                ret.SetSymbol( name );
                // Slots map to setters by position: the one after the symbol goes to format, then
                // precision, flags and created time, the order ToBytes writes them.
                ret.SetFormat( changeflag );
                ret.SetPrecision( fileno );
                ret.SetFlags( status );
                ret.SetCreatedUnix( uniqueid );


            }
            catch
            { }
        }
        return ret;
    }

    public byte[] ToBytes()
    {
        byte[] bytes = new byte[HeaderLength()];
        int startpos = 0;

        byte[] value = BitConverter.GetBytes( version );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        // ASCII descriptions longer than 64 bytes are cut to 64, and shorter ones leave trailing
        // zeros that ParseHeader treats as the end. A null description makes GetBytes throw.
        value = Encoding.ASCII.GetBytes( description );
        if ( value.Length > 64 )
        {
            byte[] chopped = new byte[64];
            for ( int i = 0; i < chopped.Length; i++ )
                chopped[i] = value[i];
            value = chopped;
        }


        value.CopyTo( bytes, startpos );
        startpos += 64;

        // The symbol is cut to 12 bytes the same way. A full 12-byte symbol has no terminating
        // zero, and ParseHeader handles that by stopping at the width.
        value = Encoding.ASCII.GetBytes( symbol );
        if ( value.Length > 12 )
        {
            byte[] chopped = new byte[12];
            for ( int i = 0; i < chopped.Length; i++ )
                chopped[i] = value[i];
            value = chopped;
        }
        value.CopyTo( bytes, startpos );
        startpos += 12;

        value = BitConverter.GetBytes( format );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( precision );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( flags );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        value = BitConverter.GetBytes( createdUnix );
        value.CopyTo( bytes, startpos );
        startpos += value.Length;

        return bytes;

    }
}
