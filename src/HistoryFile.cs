/*
 * Holds a history message as a header and a list of SecurityRecord entries and converts it to and
 * from a flat byte array. The layout is one byte of kind and one byte of market, then sequence,
 * checksum and record count as 16-bit values in machine byte order. Fixed-size records follow from
 * offset 8.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// HistoryFile
/// </summary>
internal sealed class HistoryFile
{
    private ExchangeSegment market;
    private ushort sequence;
    private ushort checksum;
    private List<SecurityRecord> records;
    /// <summary>
    /// Defaults to TickHistory for files built with the constructor; Deserialize overwrites it from
    /// the data.
    /// </summary>
    private MessageType kind = MessageType.TickHistory;

    internal HistoryFile()
    {
        records = new List<SecurityRecord>();
    }

    internal MessageType Kind()
    {
        return kind;
    }

    internal void Kind(MessageType value)
    {
        kind = value;
    }

    internal ExchangeSegment Market()
    {
        return market;
    }

    internal void Market(ExchangeSegment value)
    {
        market = value;
    }

    internal ushort Sequence()
    {
        return sequence;
    }

    internal void Sequence(ushort value)
    {
        sequence = value;
    }

    internal ushort Checksum()
    {
        return checksum;
    }

    internal void Checksum(ushort value)
    {
        checksum = value;
    }

    internal List<SecurityRecord> Records()
    {
        return records;
    }

    internal void Records(List<SecurityRecord> value)
    {
        records = value;
    }

    internal static HistoryFile Deserialize(byte[] data)
    {
        int recordSize = SecurityRecord.RecordSize();
        MessageType fileKind = (MessageType)data[0];
        ExchangeSegment fileMarket = (ExchangeSegment)data[1];
        ushort fileSequence = BitConverter.ToUInt16(data, 2);
        ushort fileChecksum = BitConverter.ToUInt16(data, 4);
        ushort count = BitConverter.ToUInt16(data, 6);
        HistoryFile file = null;

        // The total length must match the header count exactly, otherwise null is returned.
        // Example: with 84-byte records and a count of 2 the array must be 8 + 168 = 176 bytes.
        // Arrays shorter than 8 bytes throw from BitConverter before this check.
        if (data.Length == 8 + count * recordSize)
        {
            List<SecurityRecord> list = new List<SecurityRecord>();
            for (int pos = 8; pos < data.Length; pos += recordSize)
            {
                SecurityRecord record = SecurityRecord.FromBytesAt(data, pos);
                if (record != null)
                {
                    list.Add(record);
                }
            }

            file = new HistoryFile();
            file.Kind(fileKind);
            file.Market(fileMarket);
            file.Records(list);
            file.Sequence(fileSequence);
            file.Checksum(fileChecksum);
        }

        return file;
    }

    internal static byte[] Serialize(HistoryFile file)
    {
        int recordSize = SecurityRecord.RecordSize();
        // The array is sized from the list, while the header count is cast to ushort, so above
        // 65535 records the stored count wraps and Deserialize rejects the result.
        byte[] data = new byte[8 + file.Records().Count * recordSize];

        data[0] = (byte)file.Kind();
        data[1] = (byte)file.Market();
        int pos = 2;
        BitConverter.GetBytes(file.Sequence()).CopyTo(data, pos);
        pos += 2;
        BitConverter.GetBytes(file.Checksum()).CopyTo(data, pos);
        pos += 2;
        ushort count = (ushort)file.Records().Count;
        BitConverter.GetBytes(count).CopyTo(data, pos);
        pos += 2;

        for (int i = 0; i < file.Records().Count; i++)
        {
            // A record whose symbol or name is too long makes ToBytes return null, and this copy
            // then throws.
            SecurityRecord.ToBytes(file.Records()[i]).CopyTo(data, pos);
            pos += recordSize;
        }

        return data;
    }
}
