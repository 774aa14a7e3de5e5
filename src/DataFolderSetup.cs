using System.IO;

/// <summary>
/// Creates the data folders the setup wizard and the end-of-day workspace ask for, each at the
/// path stored for it: the main data folder (text four), the Zenranix folder (text nine) and the
/// download folder (text fourteen). A path never set is left alone.
/// </summary>
internal static class DataFolderSetup
{
    internal static void CreateMainFolders()
    {
        CreateFolder(CredentialStore.LoadTextFour());
    }

    internal static void CreateAltFolders()
    {
        CreateFolder(CredentialStore.LoadTextNine());
    }

    internal static void CreateLegacyFolders()
    {
        CreateFolder(CredentialStore.LoadTextFourteen());
    }

    private static void CreateFolder(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
