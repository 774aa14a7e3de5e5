/// <summary>
/// Holds one key and value string pair read by ScriptTableParser from a lookup table file.
/// </summary>
class KeyValueEntry
{
    internal string Key;
    internal string Value;
    internal KeyValueEntry() : this(null, null) { }
    internal KeyValueEntry(string key, string value)
    {
        this.Key = key;
        this.Value = value;
    }
}
