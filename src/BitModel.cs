/// <summary>
/// Adaptive probability, out of 2048, that the next bit is 0 (1024 means even odds). The decoding
/// twin of ProbabilityModel: each decoded bit moves it 1/32 of the way toward what was seen.
/// </summary>
internal struct BitModel
{
    private uint probability;

    public void Reset()
    {
        this.probability = 1024u;
    }

    /// <summary>
    /// Splits the range at (Range / 2048) × probability: a code below the split is a 0 and keeps
    /// the lower part, anything else is a 1 and keeps the upper part.
    /// </summary>
    public uint DecodeBit(RangeDecoder decoder)
    {
        decoder.Normalize();
        uint bound = (decoder.Range >> 11) * this.probability;
        if (decoder.Code < bound)
        {
            decoder.Range = bound;
            this.probability += (2048u - this.probability) >> 5;
            return 0u;
        }
        decoder.Range -= bound;
        decoder.Code -= bound;
        this.probability -= this.probability >> 5;
        return 1u;
    }
}
