using System.Text;
using Xunit;

public class Crc32Tests
{
    /// <summary>
    /// A default instance hashes with the common CRC-32: "123456789" gives its check value
    /// CBF43926, most significant byte first.
    /// </summary>
    [Fact]
    public void TheDefaultInstanceGivesTheStandardCheckValue()
    {
        byte[] hash = new Crc32().ComputeHash(Encoding.ASCII.GetBytes("123456789"));
        Assert.Equal(new byte[] { 0xCB, 0xF4, 0x39, 0x26 }, hash);
    }
}
