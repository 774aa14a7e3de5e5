using System;
using System.Text;

/// <summary>
/// Reversible text encoding for stored values: Base64 of the UTF-8 bytes. Decode throws
/// FormatException on text that is not Base64.
/// </summary>
internal static class TextCodec
{
    public static string Encode(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string Decode(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
