/// <summary>
/// The folder of the equity tick files the backfill page sends from, kept with the user's settings.
/// </summary>
internal static class CacheItemStore
{
    private const string ValueName = "EquityTickFolder";

    internal static string GetActiveName()
    {
        object value = CredentialStore.LoadValue(ValueName);
        return (value == null) ? string.Empty : value.ToString();
    }

    internal static void SetActiveName(string folder)
    {
        CredentialStore.SaveValue(ValueName, folder ?? string.Empty);
    }
}
