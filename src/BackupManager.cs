using System.IO;

/// <summary>
/// Local copies of files the forms show, such as the logo.
/// </summary>
internal static class BackupManager
{
    /// <summary>
    /// A new empty file in the temp folder to hold a local copy.
    /// </summary>
    public static string GetBackupPath()
    {
        return Path.GetTempFileName();
    }

    /// <summary>
    /// Copies source (a URL or a local path) to dest. A failure is logged by the downloader and
    /// leaves dest as it was.
    /// </summary>
    public static void ProtectFile(string source, string dest)
    {
        FileDownloader.DownloadFile(source, dest, 3);
    }
}
