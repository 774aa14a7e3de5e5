using System.IO;

/// <summary>
/// Range decoder of an LZMA stream. Code holds the next 32 bits of input relative to the start of
/// Range. A byte is shifted in whenever Range has fallen below 2^24, before the next bit is
/// decoded, so no more bytes are read than the encoder wrote.
/// </summary>
internal sealed class RangeDecoder
{
    internal uint Range;
    internal uint Code;
    private Stream stream;

    /// <summary>
    /// Reads the five leading bytes. The encoder always writes 0 first, which is shifted out.
    /// </summary>
    public void Init(Stream input)
    {
        this.stream = input;
        this.Range = uint.MaxValue;
        this.Code = 0;
        for (int i = 0; i < 5; i++)
        {
            this.Code = (this.Code << 8) | this.ReadByte();
        }
    }

    public void ReleaseStream()
    {
        this.stream = null;
    }

    public void Normalize()
    {
        if (this.Range < 0x1000000u)
        {
            this.Range <<= 8;
            this.Code = (this.Code << 8) | this.ReadByte();
        }
    }

    /// <summary>
    /// Bits at even odds, most significant first, each taking one halving of the range.
    /// </summary>
    public uint DecodeDirectBits(int numTotalBits)
    {
        uint result = 0;
        for (int i = numTotalBits; i > 0; i--)
        {
            this.Normalize();
            this.Range >>= 1;
            uint bit = 0;
            if (this.Code >= this.Range)
            {
                this.Code -= this.Range;
                bit = 1;
            }
            result = (result << 1) | bit;
        }
        return result;
    }

    /// <summary>
    /// A stream that ends before its end marker or its stated size is corrupt.
    /// </summary>
    private uint ReadByte()
    {
        int value = this.stream.ReadByte();
        if (value < 0)
        {
            throw new ProcessingException();
        }
        return (uint) value;
    }
}
