/// <summary>
/// Fills in the equity tick folder when none is set yet: the program's default ticker folder.
/// </summary>
internal static class InstallPathResolver
{
    internal static void Initialize()
    {
        if (string.IsNullOrEmpty(CacheItemStore.GetActiveName()))
        {
            CacheItemStore.SetActiveName(PathProvider.GetTickersFolder());
        }
    }
}
