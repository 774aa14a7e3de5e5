using System.Drawing;

/// <summary>
/// A colour setting kept as text: an HTML colour ("#RRGGBB") or a known colour name.
/// </summary>
internal sealed class ThemeColor
{
    private Color color;

    public ThemeColor()
    {
        color = Color.Empty;
    }

    /// <summary>
    /// Throws when the text is not a colour.
    /// </summary>
    public ThemeColor(string text)
    {
        color = ColorTranslator.FromHtml(text);
        if (color.IsEmpty)
        {
            throw new System.FormatException(text);
        }
    }
}
