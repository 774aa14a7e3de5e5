using System.IO;

/// <summary>
/// Unpacks LZMA-alone data (.lzma): 5 property bytes, the unpacked size as 8 bytes least
/// significant first (all ones when unknown, and the stream then ends with an end marker), then the
/// range-coded stream.
/// </summary>
internal static class LzmaCodec
{
    public static byte[] DecompressBytes(byte[] data)
    {
        using (MemoryStream input = new MemoryStream(data))
        using (MemoryStream output = new MemoryStream())
        {
            BinaryReader reader = new BinaryReader(input);
            LzmaDecoder decoder = new LzmaDecoder();
            decoder.ReceiveBuffer(reader.ReadBytes(5));
            long outSize = reader.ReadInt64();
            decoder.CopyStreamRange(input, output, input.Length - input.Position, outSize, null);
            return output.ToArray();
        }
    }
}
