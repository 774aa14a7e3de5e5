/// <summary>
/// The equity tickers folder (ImportPanel).
/// Kept in the settings file under Config/TickersPath, empty until one is saved.
/// </summary>
internal sealed class CacheItemStore : XmlConfigStore2
{
    internal static string GetActiveName()
    {
        string[] values = ReadAttributeValues("Config", "TickersPath", new string[] { "Value" });
        return (values.Length == 0 || values[0] == null) ? string.Empty : values[0];
    }

    internal static void SetActiveName(string value)
    {
        WriteAttributeValues("Config", "TickersPath", new string[] { "Value" }, new string[] { value });
    }
}
