/// <summary>
/// One workspace entry: the folder or database it writes to (name), its data source (value), the
/// symbol group or mode (category), the import target kind (scope) and the user's key (tag).
/// </summary>
internal sealed class StoredEntry
{
    private string name;
    private string value;
    private string category;
    private string scope;
    private string tag;

    internal StoredEntry()
    {
    }

    internal string GetName()
    {
        return name;
    }

    internal void SetName(string text)
    {
        name = text;
    }

    internal string GetValue()
    {
        return value;
    }

    internal void SetValue(string text)
    {
        value = text;
    }

    internal string GetCategory()
    {
        return category;
    }

    internal void SetCategory(string text)
    {
        category = text;
    }

    internal string GetScope()
    {
        return scope;
    }

    internal void SetScope(string text)
    {
        scope = text;
    }

    internal string GetTag()
    {
        return tag;
    }

    internal void SetTag(string text)
    {
        tag = text;
    }
}
