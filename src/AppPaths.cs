using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Default places of the charting program and of the program's own work files.
/// </summary>
internal static class AppPaths
{
    /// <summary>
    /// The charting program's executable, as its automation server is registered with the system
    /// (the LocalServer32 entry of its ProgID's class); "" when it is not registered.
    /// </summary>
    public static string BackupConfigFile()
    {
        string progId = StringResources.DecodeString(-1158646567);
        using (RegistryKey clsidKey = Registry.ClassesRoot.OpenSubKey(progId + @"\CLSID"))
        {
            string clsid = clsidKey == null ? null : clsidKey.GetValue(null) as string;
            if (string.IsNullOrEmpty(clsid))
            {
                return string.Empty;
            }
            using (RegistryKey serverKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\LocalServer32"))
            {
                string command = serverKey == null ? null : serverKey.GetValue(null) as string;
                return ExecutableOf(command);
            }
        }
    }

    /// <summary>
    /// The folder of the charting program; "" when it is not registered.
    /// </summary>
    public static string GetConfigFilePath()
    {
        string file = BackupConfigFile();
        return string.IsNullOrEmpty(file) ? string.Empty : Path.GetDirectoryName(file);
    }

    /// <summary>
    /// Asks for a folder; "" when the user cancels.
    /// </summary>
    public static string ShowPathDialog()
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
            dialog.RootFolder = System.Environment.SpecialFolder.Desktop;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.SelectedPath;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The program's cache folder in the user's data folder, created when missing.
    /// </summary>
    public static string EnsureCacheDirectory()
    {
        string folder = Path.Combine(PathProvider.GetDataFolder(), "Cache");
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// The program file of a registered command line: the quoted part, or the text before the
    /// first switch.
    /// </summary>
    private static string ExecutableOf(string command)
    {
        if (string.IsNullOrEmpty(command))
        {
            return string.Empty;
        }
        command = command.Trim();
        if (command.StartsWith("\""))
        {
            int end = command.IndexOf('"', 1);
            return end > 0 ? command.Substring(1, end - 1) : command.Substring(1);
        }
        int switchAt = command.IndexOf(" /");
        if (switchAt < 0)
        {
            switchAt = command.IndexOf(" -");
        }
        return switchAt > 0 ? command.Substring(0, switchAt) : command;
    }
}
