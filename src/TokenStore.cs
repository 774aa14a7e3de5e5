/// <summary>
/// The folder of the terminal's incoming files (PathSettingsPanel).
/// Kept in the settings file under Config/IncomingFilesPath, empty until one is saved.
/// </summary>
internal sealed class TokenStore : XmlConfigStore2
{
    internal static string ReadToken()
    {
        string[] values = ReadAttributeValues("Config", "IncomingFilesPath", new string[] { "Value" });
        return (values.Length == 0 || values[0] == null) ? string.Empty : values[0];
    }

    internal static bool TokenExists(string value)
    {
        return WriteAttributeValues("Config", "IncomingFilesPath", new string[] { "Value" }, new string[] { value });
    }
}
