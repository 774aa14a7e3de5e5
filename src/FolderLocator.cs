using System;

/// <summary>
/// Well-known folders of the user.
/// </summary>
internal static class FolderLocator
{
    public static string GetDocumentsFolder()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
}
