using System.Collections.Generic;
using System.IO;

/// <summary>
/// Index of the tick files under a folder, one subfolder per exchange.
/// </summary>
internal static class ResourceIndex
{
    /// <summary>
    /// Maps each file's name without extension (the ticker) to "path|exchange", the exchange being
    /// the name of the folder that holds the file. A ticker found twice keeps the last file.
    /// </summary>
    internal static Dictionary<string, string> ScanDirectoryFiles(string folder)
    {
        Dictionary<string, string> files = new Dictionary<string, string>();
        foreach (string path in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
        {
            files[Path.GetFileNameWithoutExtension(path)] = path + "|" + Path.GetFileName(Path.GetDirectoryName(path));
        }
        return files;
    }
}
