/// <summary>
/// Holds a name and description pair; ToString returns only the name.
/// </summary>
internal sealed class NamedValue
{
    internal string name = string.Empty;
    internal string description = string.Empty;
    public NamedValue() { }
    public override string ToString() {
        return name;
    }
}
