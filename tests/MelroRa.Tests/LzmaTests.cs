using System;
using System.Text;
using Xunit;

public class LzmaTests
{
    /// <summary>
    /// Bar lines like the history server's replies, packed by this machine's own xz as LZMA-alone
    /// (unknown size, end marker).
    /// </summary>
    private static byte[] MakeReply(out byte[] packed)
    {
        Random random = new Random(7);
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < 3000; i++)
        {
            int price = 50000 + random.Next(400);
            text.AppendFormat("GOLD,{0},{1},{2},{3},{4},{5}\r\n", 370000000 + i * 60, price, price + random.Next(30), price - random.Next(30), price + random.Next(10), random.Next(100000));
        }
        byte[] original = Encoding.ASCII.GetBytes(text.ToString());
        packed = RecordDownloaderTests.PackWithXz(text.ToString());
        return original;
    }

    [Fact]
    public void DecompressBytesRestoresWhatXzPacked()
    {
        byte[] packed;
        byte[] original = MakeReply(out packed);
        Assert.True(packed.Length < original.Length / 2);
        Assert.Equal(original, LzmaCodec.DecompressBytes(packed));
    }

    [Fact]
    public void CorruptStreamsThrowProcessingException()
    {
        byte[] packed;
        MakeReply(out packed);
        // Cut short: the input ends before the end marker.
        byte[] truncated = new byte[packed.Length / 2];
        Array.Copy(packed, truncated, truncated.Length);
        Assert.Throws<ProcessingException>(() => LzmaCodec.DecompressBytes(truncated));
        // lc 3, lp 0, pb 2, 1 MiB dictionary, unknown size; a code of all ones decodes a match as
        // the first packet, before there is anything to copy from.
        byte[] matchFirst = { 0x5D, 0, 0, 0x10, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0xFF, 0xFF, 0xFF, 0xFF };
        Assert.Throws<ProcessingException>(() => LzmaCodec.DecompressBytes(matchFirst));
    }
}
