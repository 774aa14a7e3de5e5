/// <summary>
/// One security of a WorldChannel list: its code (display value), exchange (raw value), name (tag)
/// and security type (comment).
/// </summary>
internal sealed class LocalizedEntry
{
    private string displayValue;
    private string rawValue;
    private string tag;
    private string comment;

    internal LocalizedEntry()
    {
    }

    internal string DisplayValue()
    {
        return displayValue;
    }

    internal void SetDisplayValue(string value)
    {
        displayValue = value;
    }

    internal string RawValue()
    {
        return rawValue;
    }

    internal void SetRawValue(string value)
    {
        rawValue = value;
    }

    internal string Tag()
    {
        return tag;
    }

    internal void SetTag(string value)
    {
        tag = value;
    }

    internal string Comment()
    {
        return comment;
    }

    internal void SetComment(string value)
    {
        comment = value;
    }
}
