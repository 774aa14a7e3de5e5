/// <summary>
/// The operations (futures tickers) folder (PathSettingsPanel, ImportPanel).
/// Kept in the settings file under Config/OperationsPath, empty until one is saved.
/// </summary>
internal sealed class DefaultSettings : XmlConfigStore2
{
    internal static string GetDefaultValue()
    {
        string[] values = ReadAttributeValues("Config", "OperationsPath", new string[] { "Value" });
        return (values.Length == 0 || values[0] == null) ? string.Empty : values[0];
    }

    internal static void SetDefaultValue(string value)
    {
        WriteAttributeValues("Config", "OperationsPath", new string[] { "Value" }, new string[] { value });
    }
}
