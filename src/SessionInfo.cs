/// <summary>
/// The current user's id, as saved from the About box (ConfigStore.SaveSelectedValue writes it to
/// Config/SetLatestVersion, attribute Version). Empty until one is saved.
/// </summary>
internal static class SessionInfo
{
    public static string GetUserId()
    {
        string[] values = XmlConfigStore2.ReadAttributeValues("Config", "SetLatestVersion", new string[] { "Version" });
        if (values.Length == 0 || values[0] == null)
        {
            return string.Empty;
        }
        return values[0];
    }
}
