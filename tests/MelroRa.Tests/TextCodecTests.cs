using System;
using Xunit;

public class TextCodecTests
{
    /// <summary>
    /// LicenseStore stores TextCodec.Encode's text and reads it back through Decode; text that was
    /// never encoded makes Decode throw, which those readers catch.
    /// </summary>
    [Fact]
    public void DecodeReversesEncodeAndRefusesPlainText()
    {
        string stored = "client;key;2024/3/9 ünï";
        Assert.NotEqual(stored, TextCodec.Encode(stored));
        Assert.Equal(stored, TextCodec.Decode(TextCodec.Encode(stored)));
        Assert.Throws<FormatException>(() => TextCodec.Decode("client;key"));
    }
}
