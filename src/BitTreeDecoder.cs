/// <summary>
/// Decodes a fixed number of bits with one BitModel per tree node: the bits read so far, behind a
/// leading 1, pick the model of the next bit, so models[1] serves the first bit.
/// </summary>
internal struct BitTreeDecoder
{
    private BitModel[] models;
    private int numBitLevels;

    public BitTreeDecoder(int numBitLevels)
    {
        this.numBitLevels = numBitLevels;
        this.models = new BitModel[1 << numBitLevels];
    }

    public void Init()
    {
        for (int i = 0; i < this.models.Length; i++)
        {
            this.models[i].Reset();
        }
    }

    /// <summary>
    /// Most significant bit first. For example, with 3 levels the bits 1, 0, 1 walk nodes 1, 3 and
    /// 6, end on node 13, and give 13 - 8 = 5.
    /// </summary>
    public uint Decode(RangeDecoder decoder)
    {
        uint node = 1;
        for (int level = this.numBitLevels; level > 0; level--)
        {
            node = (node << 1) + this.models[node].DecodeBit(decoder);
        }
        return node - (1u << this.numBitLevels);
    }

    public uint ReverseDecode(RangeDecoder decoder)
    {
        return ReverseDecodeWith(this.models, 0u, decoder, this.numBitLevels);
    }

    /// <summary>
    /// Least significant bit first, walking the tree whose node 1 is models[startIndex + 1].
    /// </summary>
    public static uint ReverseDecodeWith(BitModel[] models, uint startIndex, RangeDecoder decoder, int numBitLevels)
    {
        uint node = 1;
        uint symbol = 0;
        for (int bit = 0; bit < numBitLevels; bit++)
        {
            uint value = models[startIndex + node].DecodeBit(decoder);
            node = (node << 1) + value;
            symbol |= value << bit;
        }
        return symbol;
    }
}
