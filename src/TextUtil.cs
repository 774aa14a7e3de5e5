/// <summary>
/// String helpers that do not throw on short input.
/// </summary>
internal static class TextUtil
{
    /// <summary>
    /// Substring that keeps to the text: a start past the end gives "", and a length reaching past
    /// the end is cut there. Null gives null.
    /// </summary>
    public static string SafeSubstring(string text, int start, int length)
    {
        if (text == null)
        {
            return null;
        }
        if (start < 0)
        {
            start = 0;
        }
        if (start >= text.Length || length <= 0)
        {
            return string.Empty;
        }
        if (start + length > text.Length)
        {
            length = text.Length - start;
        }
        return text.Substring(start, length);
    }
}
