using System.IO;

/// <summary>
/// Range encoder state, the encoding twin of RangeDecoder. ProbabilityModel.EncodeBit narrows
/// Range and adds to Low; ShiftLow moves the settled top byte of Low to the stream. A byte is held
/// back (with any 0xFF bytes after it) until it is known whether a carry will still reach it.
/// </summary>
internal sealed class RangeCoderState
{
    public uint Range = uint.MaxValue;
    public ulong Low;
    private Stream stream;
    private byte cache;
    private long cacheSize = 1;

    public RangeCoderState(Stream output)
    {
        this.stream = output;
    }

    public void ShiftLow()
    {
        // Bit 32 of Low is a carry into the held bytes; below 0xFF000000 no later carry can come.
        if (((uint) this.Low < 0xFF000000u) || ((this.Low >> 32) != 0))
        {
            byte held = this.cache;
            do
            {
                this.stream.WriteByte((byte) (held + (this.Low >> 32)));
                held = 0xFF;
            }
            while (--this.cacheSize != 0);
            this.cache = (byte) (((uint) this.Low) >> 24);
        }
        this.cacheSize++;
        this.Low = ((uint) this.Low & 0xFFFFFFu) << 8;
    }
}
