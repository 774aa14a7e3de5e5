/*
 * Represents one security as a fixed 84-byte binary record and converts it to and from bytes. The
 * layout is a zero-padded 15-byte ASCII symbol, a zero-padded 30-byte ASCII name, a 32-bit id, a
 * 16-bit volume and five single-byte fields. Then come 16-bit sector and lot and six 32-bit floats
 * (bid, ask, high, low, open, close), all numbers in machine byte order. FromBytesAt and ToBytes
 * walk these offsets in the same order, so a field change must be made in RecordSize and in both
 * methods together. Records sort by name.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// SecurityRecord
/// </summary>
internal sealed class SecurityRecord : IComparable<SecurityRecord>
{
    private string symbol;
    private string name;
    private uint id;
    private ushort volume;
    private byte decimals;
    private byte session;
    private byte flags;
    private byte category;
    private byte exchange;
    private ushort sector;
    private ushort lot;
    private float bid;
    private float ask;
    private float high;
    private float low;
    private float open;
    private float close;

    internal SecurityRecord()
    {
    }

    internal string Symbol() { return symbol; }
    internal void Symbol(string value) { symbol = value; }

    internal string Name() { return name; }
    internal void Name(string value) { name = value; }

    internal uint Id() { return id; }
    internal void Id(uint value) { id = value; }

    internal ushort Volume() { return volume; }
    internal void Volume(ushort value) { volume = value; }

    internal byte Decimals() { return decimals; }
    internal void Decimals(byte value) { decimals = value; }

    internal byte Session() { return session; }
    internal void Session(byte value) { session = value; }

    internal byte Flags() { return flags; }
    internal void Flags(byte value) { flags = value; }

    internal byte Category() { return category; }
    internal void Category(byte value) { category = value; }

    internal byte Exchange() { return exchange; }
    internal void Exchange(byte value) { exchange = value; }

    internal ushort Sector() { return sector; }
    internal void Sector(ushort value) { sector = value; }

    internal ushort Lot() { return lot; }
    internal void Lot(ushort value) { lot = value; }

    internal float Bid() { return bid; }
    internal void Bid(float value) { bid = value; }

    internal float Ask() { return ask; }
    internal void Ask(float value) { ask = value; }

    internal float High() { return high; }
    internal void High(float value) { high = value; }

    internal float Low() { return low; }
    internal void Low(float value) { low = value; }

    internal float Open() { return open; }
    internal void Open(float value) { open = value; }

    internal float Close() { return close; }
    internal void Close(float value) { close = value; }

    /// <summary>
    /// 15 + 30 + 4 + 2 + 5 + 2 + 2 + 24 = 84 bytes.
    /// </summary>
    internal static int RecordSize()
    {
        int size = 0;
        size += 15;
        size += 30;
        size += 4;
        size += 2;
        size += 5;
        size += 2;
        size += 2;
        size += 4 * 6;
        return size;
    }

    internal static SecurityRecord FromBytes(byte[] data)
    {
        return FromBytesAt(data, 0);
    }

    /// <summary>
    /// The caller must supply at least 84 bytes from offset: the symbol starts at offset, the name
    /// at offset + 15 and the id at offset + 45.
    /// </summary>
    internal static SecurityRecord FromBytesAt(byte[] data, int offset)
    {
        int end = offset;
        // Reads up to the first zero byte or 15 bytes, whichever comes first. Example: bytes 'A',
        // 'B', 'C', 0 give end - offset = 3 and the symbol "ABC".
        for (int i = offset; i < 15 + offset; i++)
        {
            if (data[i] == 0)
            {
                break;
            }
            end++;
        }
        string recordSymbol = Encoding.ASCII.GetString(data, offset, end - offset);

        int nameStart = 15 + offset;
        end = nameStart;
        for (int i = nameStart; i < 30 + nameStart; i++)
        {
            if (data[i] == 0)
            {
                break;
            }
            end++;
        }
        string recordName = Encoding.ASCII.GetString(data, nameStart, end - nameStart);

        // From here the id sits at +45, volume at +49, the five single bytes at +51 to +55, sector
        // at +56 and lot at +58. The floats follow at +60, +64, +68, +72, +76 and +80.
        int pos = 30 + nameStart;
        SecurityRecord record = new SecurityRecord();
        record.symbol = recordSymbol;
        record.name = recordName;
        record.id = BitConverter.ToUInt32(data, pos);
        pos += 4;
        record.volume = BitConverter.ToUInt16(data, pos);
        pos += 2;
        record.decimals = data[pos++];
        record.session = data[pos++];
        record.flags = data[pos++];
        record.category = data[pos++];
        record.exchange = data[pos++];
        record.sector = BitConverter.ToUInt16(data, pos);
        pos += 2;
        record.lot = BitConverter.ToUInt16(data, pos);
        pos += 2;
        record.bid = BitConverter.ToSingle(data, pos);
        pos += 4;
        record.ask = BitConverter.ToSingle(data, pos);
        pos += 4;
        record.high = BitConverter.ToSingle(data, pos);
        pos += 4;
        record.low = BitConverter.ToSingle(data, pos);
        pos += 4;
        record.open = BitConverter.ToSingle(data, pos);
        pos += 4;
        record.close = BitConverter.ToSingle(data, pos);
        return record;
    }

    /// <summary>
    /// Returns null, without writing anything, when the symbol encodes to 15 or more bytes or the
    /// name to 30 or more. This keeps at least one zero byte after each text so FromBytesAt finds
    /// its end. Characters outside ASCII are encoded as question marks.
    /// </summary>
    internal static byte[] ToBytes(SecurityRecord record)
    {
        byte[] result = null;

        // Null texts are replaced on the record itself, so this call changes the caller's object.
        if (record.Symbol() == null)
        {
            record.Symbol(string.Empty);
        }
        if (record.Name() == null)
        {
            record.Name(string.Empty);
        }

        byte[] symbolBytes = Encoding.ASCII.GetBytes(record.Symbol());
        if (symbolBytes.Length < 15)
        {
            byte[] nameBytes = Encoding.ASCII.GetBytes(record.Name());
            if (nameBytes.Length < 30)
            {
                // The new array is all zeros, which provides the padding after the symbol and the
                // name.
                result = new byte[RecordSize()];
                symbolBytes.CopyTo(result, 0);
                nameBytes.CopyTo(result, 15);

                int pos = 45;
                pos = Put(result, pos, BitConverter.GetBytes(record.id));
                pos = Put(result, pos, BitConverter.GetBytes(record.volume));
                result[pos++] = record.decimals;
                result[pos++] = record.session;
                result[pos++] = record.flags;
                result[pos++] = record.category;
                result[pos++] = record.exchange;
                pos = Put(result, pos, BitConverter.GetBytes(record.sector));
                pos = Put(result, pos, BitConverter.GetBytes(record.lot));
                pos = Put(result, pos, BitConverter.GetBytes(record.bid));
                pos = Put(result, pos, BitConverter.GetBytes(record.ask));
                pos = Put(result, pos, BitConverter.GetBytes(record.high));
                pos = Put(result, pos, BitConverter.GetBytes(record.low));
                pos = Put(result, pos, BitConverter.GetBytes(record.open));
                Put(result, pos, BitConverter.GetBytes(record.close));
            }
        }

        return result;
    }

    /// <summary>
    /// Copies source into target at pos and returns the offset just past it, so the calls chain.
    /// </summary>
    private static int Put(byte[] target, int pos, byte[] source)
    {
        source.CopyTo(target, pos);
        return pos + source.Length;
    }

    /// <summary>
    /// Uses the culture-sensitive string comparison of the names; a record whose name was never set
    /// has a null name and throws when it is on the left side.
    /// </summary>
    public int CompareTo(SecurityRecord other)
    {
        return name.CompareTo(other.name);
    }

    public override string ToString()
    {
        // Produces volume, decimals, session, flags, category and exchange joined by a decoded
        // separator, then a second decoded string, then bid, ask, high and low joined the same
        // way. Symbol, name, id, sector, lot, open and close are left out, and numbers are
        // formatted in the current culture.
        string separator = StringResources.DecodeString(-1158655939);
        string[] parts = new string[19];
        parts[0] = volume.ToString();
        parts[1] = separator;
        parts[2] = decimals.ToString();
        parts[3] = separator;
        parts[4] = session.ToString();
        parts[5] = separator;
        parts[6] = flags.ToString();
        parts[7] = separator;
        parts[8] = category.ToString();
        parts[9] = separator;
        parts[10] = exchange.ToString();
        parts[11] = StringResources.DecodeString(-1158655281);
        parts[12] = bid.ToString();
        parts[13] = separator;
        parts[14] = ask.ToString();
        parts[15] = separator;
        parts[16] = high.ToString();
        parts[17] = separator;
        parts[18] = low.ToString();
        return string.Concat(parts);
    }
}
