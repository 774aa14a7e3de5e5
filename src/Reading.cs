/*
 * Holds one timestamped record with a label, an optional category and six float values, and
 * converts it to and from a comma-separated text line and a compact binary record. In text form
 * the time is whole seconds counted from a fixed epoch, which the default constructor turns into
 * static seconds and ticks-per-second values; the other constructors chain to it and Parse calls
 * it. Each binary record starts with its own length byte, so SerializeAll can concatenate records
 * and DeserializeAll can walk them apart. RunSelfTest exercises both binary paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public sealed class Reading
{
    private string label;
    private string category;
    /// <summary>
    /// Unlike the other five values it starts at 0 rather than -1, the same default Parse uses when
    /// the sixth field is missing.
    /// </summary>
    private float sixthValue;
    private DateTime timestamp;
    /// <summary>
    /// Seconds from DateTime's tick origin to the fixed epoch; ToString subtracts it to get seconds
    /// since that epoch.
    /// </summary>
    private static long epochSeconds;
    /// <summary>
    /// Ten million, since a DateTime tick is 100 nanoseconds; derived once from two times one
    /// second apart.
    /// </summary>
    private static long ticksPerSecond;
    private long revision;
    /// <summary>
    /// -1 marks a value that was never set, which ToString treats as missing for the first, second
    /// and fourth values.
    /// </summary>
    private float firstValue = -1f;
    private float secondValue = -1f;
    private float thirdValue = -1f;
    private float fourthValue = -1f;
    private float fifthValue = -1f;
    /// <summary>
    /// Sequence and revision live only in memory; neither the text form nor the binary form carries
    /// them.
    /// </summary>
    private long sequence = -1L;

    public Reading()
    {
        // The setup runs only while either static is unset, so later instances skip it; since
        // every instance is built through this constructor, ToString never divides by an unset
        // ticksPerSecond.
        if ((epochSeconds <= 0L) || (ticksPerSecond <= 0L))
        {
            epochSeconds = 0L;
            DateTime time = new DateTime(0x7da, 1, 1, 0, 0, 0);
            DateTime time2 = new DateTime(0x7da, 1, 1, 0, 0, 1);
            ticksPerSecond = time2.Ticks - time.Ticks;
            epochSeconds = time.Ticks / ticksPerSecond;
        }
    }

    public Reading(string label, long seconds, float first, float second, float third, float fourth, float fifth, float sixth) : this()
    {
        // label.ToString() throws on a null label, so both constructors with arguments need a
        // non-null one.
        this.label = label.ToString();
        this.firstValue = first;
        this.secondValue = second;
        this.thirdValue = third;
        this.fourthValue = fourth;
        this.fifthValue = fifth;
        this.sixthValue = sixth;
        // seconds counts from the same fixed epoch that ToString subtracts, so a value written by
        // ToString rebuilds the same whole-second time here.
        DateTime time = new DateTime(0x7da, 1, 1, 0, 0, 0);
        this.timestamp = time.AddSeconds(seconds);
    }

    public Reading(string label, DateTime time, float first, float second, float third, float fourth, float fifth, float sixth) : this()
    {
        this.label = label.ToString();
        this.firstValue = first;
        this.secondValue = second;
        this.thirdValue = third;
        this.fourthValue = fourth;
        this.fifthValue = fifth;
        this.sixthValue = sixth;
        this.timestamp = time;
    }

    public long GetSequence()
    {
        return this.sequence;
    }

    public void SetSequence(long value)
    {
        this.sequence = value;
    }

    public string GetCategory()
    {
        return this.category;
    }

    public void SetCategory(string value)
    {
        this.category = value;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    public DateTime GetTime()
    {
        return this.timestamp;
    }

    public void SetTime(DateTime value)
    {
        this.timestamp = value;
    }

    public float GetFirstValue()
    {
        return this.firstValue;
    }

    public void SetFirstValue(float value)
    {
        this.firstValue = value;
    }

    public float GetSecondValue()
    {
        return this.secondValue;
    }

    public void SetSecondValue(float value)
    {
        this.secondValue = value;
    }

    public float GetThirdValue()
    {
        return this.thirdValue;
    }

    public void SetThirdValue(float value)
    {
        this.thirdValue = value;
    }

    public float GetFourthValue()
    {
        return this.fourthValue;
    }

    public void SetFourthValue(float value)
    {
        this.fourthValue = value;
    }

    public float GetFifthValue()
    {
        return this.fifthValue;
    }

    public void SetFifthValue(float value)
    {
        this.fifthValue = value;
    }

    public float GetSixthValue()
    {
        return this.sixthValue;
    }

    public void SetSixthValue(float value)
    {
        this.sixthValue = value;
    }

    public long GetRevision()
    {
        return this.revision;
    }

    public void SetRevision(long value)
    {
        this.revision = value;
    }

    /// <summary>
    /// Copies only the six values; the target's label, time, category, sequence and revision keep
    /// their own values. A null target is ignored.
    /// </summary>
    public void CopyValuesTo(Reading target)
    {
        if (target == null)
        {
            return;
        }
        target.fourthValue = this.fourthValue;
        target.secondValue = this.secondValue;
        target.thirdValue = this.thirdValue;
        target.sixthValue = this.sixthValue;
        target.firstValue = this.firstValue;
        target.fifthValue = this.fifthValue;
    }

    /// <summary>
    /// Always throws, so no DateTime is ever returned; value is not read.
    /// </summary>
    public static DateTime ThrowUnsupported(int value)
    {
        throw new Exception(StringResources.DecodeString(-1158656410));
    }

    /// <summary>
    /// Expects "label,seconds,v1,v2,v3,v4,v5[,v6]" with values in the invariant culture's number format.
    /// Returns null for a null or empty line, fewer than 7 fields, or any unparsable field from
    /// index 1 to 6, logging an error in the last two cases. A category prefix written by ToString
    /// stays inside the label, and the category is not restored.
    /// </summary>
    public static Reading Parse(string line)
    {
        Reading reading = null;
        if (!string.IsNullOrEmpty(line))
        {
            string text = line;
            char[] separators = new char[] { ',' };
            // Split keeps empty fields, so the trailing comma that ToString writes yields an extra
            // empty part: eight fields written come back as nine parts with the last one empty.
            string[] parts = text.Split(separators);
            if (parts.Length < 7)
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656488), new object[] { line });
            }
            else
            {
                float first = -1f;
                float second = -1f;
                float third = -1f;
                float fourth = -1f;
                float fifth = -1f;
                float sixth = 0f;
                long seconds = 0L;
                // seconds is parsed with the current culture, unlike the float fields, which use
                // the invariant culture. Each check runs only after the earlier ones passed, so
                // only the first bad field is logged.
                if (!long.TryParse(parts[1], out seconds))
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656449), new object[] { line });
                }
                else if (!float.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out first))
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656449), new object[] { line });
                }
                else if (!float.TryParse(parts[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out second))
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656296), new object[] { line });
                }
                else if (!float.TryParse(parts[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out third))
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656263), new object[] { line });
                }
                else if (!float.TryParse(parts[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fourth))
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656357), new object[] { line });
                }
                else if (!float.TryParse(parts[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fifth))
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656325), new object[] { line });
                }
                else
                {
                    // A bad sixth field is logged but does not reject the line: TryParse leaves
                    // sixth at 0 on failure and the reading is still built.
                    if ((parts.Length > 7) && !float.TryParse(parts[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out sixth))
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158656166), new object[] { line });
                    }
                    // Example: seconds 90 gives a time one minute thirty seconds after the fixed
                    // epoch, and ToString turns that time back into 90.
                    DateTime time = new DateTime(0x7da, 1, 1, 0, 0, 0);
                    time = time.AddSeconds((double) seconds);
                    // Built with the default constructor and direct field writes, so category
                    // stays null and sequence stays -1.
                    reading = new Reading();
                    reading.label = parts[0];
                    reading.timestamp = time;
                    reading.firstValue = first;
                    reading.secondValue = second;
                    reading.thirdValue = third;
                    reading.fourthValue = fourth;
                    reading.fifthValue = fifth;
                    reading.sixthValue = sixth;
                }
            }
        }
        return reading;
    }

    public override string ToString()
    {
        // Returns null when the first, second or fourth value is zero or negative, so a reading
        // with those values still at -1 yields no text; the third, fifth and sixth values are not
        // checked.
        if (((this.fourthValue <= 0f) || (this.secondValue <= 0f)) || ((this.firstValue <= 0f) || (this.fourthValue <= 0f)))
        {
            return null;
        }
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Ticks divided by ten million, minus epochSeconds, give whole seconds since the fixed
        // epoch; any fraction of a second is dropped, and a time before the epoch gives a negative
        // count.
        long seconds = this.timestamp.Ticks / ticksPerSecond;
        seconds -= epochSeconds;
        // A category equal to one of two decoded names, compared without regard to case, is
        // written in front of the label; any other category leaves the label as it is.
        if (string.Compare(this.category, StringResources.DecodeString(-1158645583), true) == 0)
        {
            builder.Append(StringResources.DecodeString(-1158645583) + this.label);
        }
        else if (string.Compare(this.category, StringResources.DecodeString(-1158656139), true) == 0)
        {
            builder.Append(StringResources.DecodeString(-1158656139) + this.label);
        }
        else
        {
            builder.Append(this.label);
        }
        builder.Append(',');
        builder.Append(seconds.ToString());
        builder.Append(',');
        // The invariant culture keeps the period as decimal point, so commas remain the only
        // separators and Parse, also using the invariant culture, reads the same values back.
        builder.Append(this.firstValue.ToString(CultureInfo.InvariantCulture));
        builder.Append(',');
        builder.Append(this.secondValue.ToString(CultureInfo.InvariantCulture));
        builder.Append(',');
        builder.Append(this.thirdValue.ToString(CultureInfo.InvariantCulture));
        builder.Append(',');
        builder.Append(this.fourthValue.ToString(CultureInfo.InvariantCulture));
        builder.Append(',');
        builder.Append(this.fifthValue.ToString(CultureInfo.InvariantCulture));
        builder.Append(',');
        builder.Append(this.sixthValue.ToString(CultureInfo.InvariantCulture));
        // The trailing comma gives Parse an extra empty field, which it ignores.
        builder.Append(',');
        return builder.ToString();
    }

    /// <summary>
    /// Layout: one size byte, the label's ASCII bytes, 8 bytes of DateTime ticks, then six 4-byte
    /// floats, 33 bytes plus the label. Example: a 3-character label gives size 36, ticks at index
    /// 4 and floats at 12, 16, 20, 24, 28 and 32. Encoding.ASCII turns non-ASCII characters into
    /// '?', and BitConverter uses the machine's byte order, so records read back correctly only on
    /// machines of the same endianness.
    /// </summary>
    public static byte[] Serialize(Reading reading)
    {
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(reading.label);
        int length = bytes.Length;
        // The size must fit in one byte, so a record can be at most 255 bytes long, which leaves
        // room for at most 222 label characters.
        byte size = (byte) ((1 + length) + 8 + 0x18);
        byte[] result = new byte[size];
        byte[] timeBytes = BitConverter.GetBytes(reading.timestamp.Ticks);
        byte[] firstBytes = BitConverter.GetBytes(reading.firstValue);
        byte[] secondBytes = BitConverter.GetBytes(reading.secondValue);
        byte[] thirdBytes = BitConverter.GetBytes(reading.thirdValue);
        byte[] fourthBytes = BitConverter.GetBytes(reading.fourthValue);
        byte[] fifthBytes = BitConverter.GetBytes(reading.fifthValue);
        byte[] sixthBytes = BitConverter.GetBytes(reading.sixthValue);
        result[0] = size;
        bytes.CopyTo(result, 1);
        timeBytes.CopyTo(result, 1 + length);
        firstBytes.CopyTo(result, (1 + length) + 8);
        secondBytes.CopyTo(result, (1 + length) + 8 + 4);
        thirdBytes.CopyTo(result, (1 + length) + 8 + 8);
        fourthBytes.CopyTo(result, (1 + length) + 8 + 12);
        fifthBytes.CopyTo(result, (1 + length) + 8 + 0x10);
        sixthBytes.CopyTo(result, (1 + length) + 8 + 20);
        return result;
    }

    public static byte[] SerializeAll(List<Reading> readings)
    {
        List<byte[]> list = new List<byte[]>();
        int total = 0;
        for (int i = 0; i < readings.Count; i++)
        {
            byte[] buffer = Serialize(readings[i]);
            if (buffer != null)
            {
                list.Add(buffer);
                total += buffer.Length;
            }
        }
        // The result is sized from the summed record lengths, so one copy pass fills it exactly in
        // list order, with no separators or count because each record begins with its own size
        // byte.
        byte[] result = new byte[total];
        int index = 0;
        for (int j = 0; j < list.Count; j++)
        {
            list[j].CopyTo(result, index);
            index += list[j].Length;
        }
        return result;
    }

    /// <summary>
    /// Reads one record at offset; length is how many bytes the caller says are available from
    /// offset on. Returns null unless the array holds offset plus length bytes, length covers the
    /// record's size byte, and the size reaches the 33 fixed bytes; the label then takes size minus
    /// 33 bytes.
    /// </summary>
    public static Reading Deserialize(byte[] data, int offset, int length)
    {
        Reading reading = null;
        // The size byte is read before any bounds check, so offset must lie inside data.
        byte size = data[offset];
        if (((data.Length >= (offset + length)) && (length >= size)) && (data.Length >= 34) && (size >= 33))
        {
            int labelLength = size - 33;
            string text = System.Text.Encoding.ASCII.GetString(data, offset + 1, labelLength);
            long ticks = BitConverter.ToInt64(data, (offset + 1) + labelLength);
            float first = BitConverter.ToSingle(data, ((offset + 1) + labelLength) + 8);
            float second = BitConverter.ToSingle(data, ((offset + 1) + labelLength) + 8 + 4);
            float third = BitConverter.ToSingle(data, ((offset + 1) + labelLength) + 8 + 8);
            float fourth = BitConverter.ToSingle(data, ((offset + 1) + labelLength) + 8 + 12);
            float fifth = BitConverter.ToSingle(data, ((offset + 1) + labelLength) + 8 + 0x10);
            float sixth = BitConverter.ToSingle(data, ((offset + 1) + labelLength) + 8 + 20);
            // Ticks restore the exact time, including fractions of a second that the text form
            // drops; category, sequence and revision come back at their defaults.
            DateTime time = new DateTime(ticks);
            reading = new Reading(text, time, first, second, third, fourth, fifth, sixth);
        }
        return reading;
    }

    /// <summary>
    /// length is the byte budget still unread; each step reads the size byte at index, deserializes
    /// that record, then advances index and lowers the budget by the size. The walk stops at a zero
    /// size, a size larger than the budget, or an exhausted budget. Example: records of 36 and 40
    /// bytes with length 76 both decode, then the budget reaches 0 and the loop ends.
    /// </summary>
    public static List<Reading> DeserializeAll(byte[] data, int length)
    {
        List<Reading> values = new List<Reading>(); int index = 0;
        while (index < data.Length)
        {
            int size = data[index];
            if ((size > length) || (length <= 0) || (size <= 0))
            {
                break;
            }
            Reading item = Deserialize(data, index, length);
            index = index + size;
            length -= size;
            // A record that fails to deserialize is dropped, but the walk has already moved past
            // it by its size byte.
            if (item != null)
            {
                values.Add(item);
            }
        }
        return values;
    }

    /// <summary>
    /// Builds a reading, sends it through Serialize and Deserialize, then packs four readings with
    /// SerializeAll and unpacks them with DeserializeAll; the results are not compared, so only an
    /// exception would stop it.
    /// </summary>
    public static void RunSelfTest()
    {
        Reading first = new Reading(StringResources.DecodeString(-1158656160), DateTime.Now, 10.1f, 10.5f, 10f, 10.3f, 1000f, 2000f);
        byte[] data = Serialize(first);
        Reading second = Deserialize(data, 0, data.Length);
        List<Reading> values = new List<Reading>();
        values.Add(first);
        values.Add(second);
        values.Add(new Reading(StringResources.DecodeString(-1158656160), DateTime.Now.AddMinutes(1.0), 11.1f, 11.5f, 11f, 11.3f, 3000f, 4000f));
        values.Add(new Reading(StringResources.DecodeString(-1158656160), DateTime.Now.AddMinutes(8.0), 12.1f, 12.5f, 12f, 12.3f, 2000f, 5000f));
        data = SerializeAll(values);
        DeserializeAll(data, data.Length);
    }
}
