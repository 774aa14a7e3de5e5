/// <summary>
/// The folder of the master quotes file (PathSettingsPanel).
/// Kept in the settings file under Config/MasterQuotesPath, empty until one is saved.
/// </summary>
internal sealed class KeyValueStore : XmlConfigStore2
{
    internal static string ReadKeyValue()
    {
        string[] values = ReadAttributeValues("Config", "MasterQuotesPath", new string[] { "Value" });
        return (values.Length == 0 || values[0] == null) ? string.Empty : values[0];
    }

    internal static void WriteKeyValue(string value)
    {
        WriteAttributeValues("Config", "MasterQuotesPath", new string[] { "Value" }, new string[] { value });
    }
}
