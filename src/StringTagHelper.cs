using System;
using System.Net;
using System.Text.RegularExpressions;

/// <summary>
/// Cuts HTML pages by tag name, for the importers that read tables and values out of web pages.
/// Tag names match ignoring case, and "tr" does not match "&lt;track&gt;".
/// </summary>
internal static class StringTagHelper
{
    /// <summary>
    /// The index just past the first opening tag (past its '>'), or -1 when there is none.
    /// </summary>
    public static int FindTagIndex(string tag, string text)
    {
        int start = FindTag("<" + tag, text, 0);
        if (start < 0)
        {
            return -1;
        }
        int end = text.IndexOf('>', start);
        return end < 0 ? -1 : end + 1;
    }

    /// <summary>
    /// The index of the first closing tag ("&lt;/tag") at or after start, or -1 when there is none.
    /// </summary>
    public static int FindTagIndexFrom(string tag, string text, int start)
    {
        return FindTag("</" + tag, text, start);
    }

    /// <summary>
    /// The text between the first opening tag and its closing tag; null when either is missing.
    /// </summary>
    public static string ExtractTagValue(string tag, string text)
    {
        int start = FindTagIndex(tag, text);
        if (start < 0)
        {
            return null;
        }
        int end = FindTagIndexFrom(tag, text, start);
        return end < 0 ? null : text.Substring(start, end - start);
    }

    /// <summary>
    /// The text without its markup, with entities such as "&amp;amp;" and "&amp;nbsp;" decoded and
    /// the ends trimmed.
    /// </summary>
    public static string StripTags(string text)
    {
        return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty)).Trim();
    }

    /// <summary>
    /// The index of the first "&lt;tag" or "&lt;/tag" at or after start that is followed by the end of
    /// the name ('>', '/', white space or the end of the text).
    /// </summary>
    private static int FindTag(string open, string text, int start)
    {
        while (start <= text.Length)
        {
            int at = text.IndexOf(open, start, StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return -1;
            }
            int next = at + open.Length;
            if (next == text.Length || text[next] == '>' || text[next] == '/' || char.IsWhiteSpace(text[next]))
            {
                return at;
            }
            start = at + 1;
        }
        return -1;
    }
}
