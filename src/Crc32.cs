/*
 * Computes a CRC-32 checksum as a HashAlgorithm, using a 256-entry lookup table built from a
 * reflected polynomial and shared between instances through a synchronized static cache keyed by
 * polynomial. Input flows through HashCore, which folds bytes into the running register, and then
 * through HashFinal, which inverts the register, emits four bytes most significant first and
 * resets it. The helper methods wrap these two calls so one instance can hash several inputs in
 * turn. A separate static helper derives a short text signature from an MD5 hash.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Crc32
/// </summary>
public sealed class Crc32 : HashAlgorithm
{
    /// <summary>
    /// All ones; the register starts here and HashFinal XORs with it.
    /// </summary>
    protected static uint InitialCrc;
    protected static Hashtable TableCache;
    /// <summary>
    /// Read by the constructors that take no cache flag; changing it affects only instances created
    /// later.
    /// </summary>
    protected static bool CacheEnabled;
    protected uint[] Table;
    private uint crc;
    /// <summary>
    /// The common reflected CRC-32 table (polynomial 0xEDB88320), which MatchFinder hashes with.
    /// </summary>
    public static readonly uint[] CrcTable = BuildTable(0xEDB88320u);

    static Crc32()
    {
        InitialCrc = uint.MaxValue;
        TableCache = Hashtable.Synchronized(new Hashtable());
        CacheEnabled = true;
    }

    public Crc32() : this(Polynomial())
    {
    }

    public Crc32(uint polynomial) : this(polynomial, IsCacheEnabled())
    {
    }

    public Crc32(uint polynomial, bool cacheTable)
    {
        HashSizeValue = 32;
        // A cached table is reused whatever cacheTable says; that flag only decides whether a
        // newly built table is stored.
        Table = (uint[])TableCache[polynomial];
        if (Table == null)
        {
            Table = BuildTable(polynomial);
            if (cacheTable)
            {
                TableCache.Add(polynomial, Table);
            }
        }
        Initialize();
    }

    public static uint Polynomial()
    {
        return 0xEDB88320u;
    }

    public static bool IsCacheEnabled()
    {
        return CacheEnabled;
    }

    public static void IsCacheEnabled(bool value)
    {
        CacheEnabled = value;
    }

    public static void ClearCache()
    {
        TableCache.Clear();
    }

    /// <summary>
    /// Each entry is its index run through eight shift steps, XORing in the polynomial whenever the
    /// bit shifted out is one. Example: for index 128 the low bit is zero for seven shifts, leaving
    /// 1, and the eighth step yields 0 XOR the polynomial, so table[128] equals the polynomial;
    /// table[0] stays 0.
    /// </summary>
    protected static uint[] BuildTable(uint polynomial)
    {
        uint[] table = new uint[256];
        for (int i = 0; i < 256; i++)
        {
            uint value = (uint)i;
            for (int bit = 8; bit > 0; bit--)
            {
                if ((value & 1u) == 1u)
                {
                    value = (value >> 1) ^ polynomial;
                }
                else
                {
                    value >>= 1;
                }
            }
            table[i] = value;
        }
        return table;
    }

    public override void Initialize()
    {
        crc = InitialCrc;
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        for (int i = ibStart; i < ibStart + cbSize; i++)
        {
            // The low byte of the register XORed with the input byte picks the table entry, and
            // the register shifted right by eight is XORed with that entry.
            ulong index = (crc & 0xFFu) ^ array[i];
            crc >>= 8;
            crc ^= Table[index];
        }
    }

    /// <summary>
    /// Output is the register XORed with all ones, most significant byte first. The register is
    /// reset here afterwards.
    /// </summary>
    protected override byte[] HashFinal()
    {
        byte[] result = new byte[4];
        // With no input the register is still all ones, so the result is four zero bytes.
        ulong value = crc ^ InitialCrc;
        result[0] = (byte)((value >> 24) & 0xFF);
        result[1] = (byte)((value >> 16) & 0xFF);
        result[2] = (byte)((value >> 8) & 0xFF);
        result[3] = (byte)(value & 0xFF);
        Initialize();
        return result;
    }

    /// <summary>
    /// Reads 4096-byte blocks until Read returns 0; the stream is neither rewound nor closed here.
    /// </summary>
    public byte[] HashStream(Stream stream)
    {
        byte[] buffer = new byte[4096];
        int read;
        while ((read = stream.Read(buffer, 0, 4096)) > 0)
        {
            HashCore(buffer, 0, read);
        }
        return HashFinal();
    }

    public byte[] HashBytes(byte[] buffer)
    {
        return HashBytesRange(buffer, 0, buffer.Length);
    }

    public byte[] HashBytesRange(byte[] buffer, int offset, int count)
    {
        HashCore(buffer, offset, count);
        return HashFinal();
    }

    /// <summary>
    /// HashStream, HashBytesRange and this method rely on HashFinal resetting the register, so a
    /// second call on one instance starts fresh. Null is hashed as an empty string.
    /// </summary>
    public string HashString(string text)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        HashCore(bytes, 0, bytes.Length);
        byte[] hash = HashFinal();
        string result = BitConverter.ToString(hash);
        // BitConverter.ToString yields pairs of upper-case hex digits joined by hyphens; the two
        // Replace calls then remove decoded substrings from that text.
        result = result.Replace(StringResources.DecodeString(-1158660452), string.Empty);
        result = result.Replace(StringResources.DecodeString(-1158663346), string.Empty);
        return result;
    }

    public static string Md5Signature(string text)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        bytes = md5.ComputeHash(bytes);
        StringBuilder builder = new StringBuilder();
        foreach (byte b in bytes)
        {
            // Each of the 16 MD5 bytes contributes only the first character of its lower-cased
            // formatted text, so the signature has 16 characters.
            builder.Append(b.ToString(StringResources.DecodeString(-1158551599)).ToLower().Substring(0, 1));
        }
        return builder.ToString();
    }
}
