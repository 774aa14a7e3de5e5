using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Picks folders and files for the download settings, and keeps named paths in a small file of
/// "name=value" lines in the user's data folder.
/// </summary>
internal static class AddressPicker
{
    private static string GetStoreFile()
    {
        return Path.Combine(PathProvider.GetDataFolder(), "addresses.ini");
    }

    /// <summary>
    /// The default download folder, in the user's data folder; it is not created here.
    /// </summary>
    public static string GetDirectoryNameInAppData()
    {
        return Path.Combine(PathProvider.GetDataFolder(), "Database");
    }

    /// <summary>
    /// The value of the first stored entry; null when nothing is stored.
    /// </summary>
    public static void ReadStringFromFile(out string value)
    {
        value = null;
        List<KeyValuePair<string, string>> entries = ReadEntries();
        if (entries.Count > 0)
        {
            value = entries[0].Value;
        }
    }

    /// <summary>
    /// Stores value under key, replacing an earlier value of that key.
    /// </summary>
    public static void WriteStringToFile(string key, string value)
    {
        List<KeyValuePair<string, string>> entries = ReadEntries();
        int index = entries.FindIndex(e => string.Compare(e.Key, key, true) == 0);
        KeyValuePair<string, string> entry = new KeyValuePair<string, string>(key, value);
        if (index >= 0)
        {
            entries[index] = entry;
        }
        else
        {
            entries.Add(entry);
        }
        WriteEntries(entries);
    }

    /// <summary>
    /// Removes the entry of that key, if any.
    /// </summary>
    public static void DeleteKeyNameFromFile(string key)
    {
        List<KeyValuePair<string, string>> entries = ReadEntries();
        if (entries.RemoveAll(e => string.Compare(e.Key, key, true) == 0) > 0)
        {
            WriteEntries(entries);
        }
    }

    /// <summary>
    /// Asks for a folder. cancelled is true, and the result null, when the user cancels.
    /// </summary>
    public static string GetDirectoryNameFromSelection(out bool cancelled)
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            cancelled = dialog.ShowDialog() != DialogResult.OK;
            return cancelled ? null : dialog.SelectedPath;
        }
    }

    /// <summary>
    /// Asks for an existing file. cancelled is true, and the result null, when the user cancels.
    /// </summary>
    public static string PickPath(out bool cancelled)
    {
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
            dialog.CheckFileExists = true;
            dialog.Multiselect = false;
            cancelled = dialog.ShowDialog() != DialogResult.OK;
            return cancelled ? null : dialog.FileName;
        }
    }

    private static List<KeyValuePair<string, string>> ReadEntries()
    {
        List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
        string file = GetStoreFile();
        if (!File.Exists(file))
        {
            return entries;
        }
        foreach (string line in File.ReadAllLines(file))
        {
            int split = line.IndexOf('=');
            if (split > 0)
            {
                entries.Add(new KeyValuePair<string, string>(line.Substring(0, split), line.Substring(split + 1)));
            }
        }
        return entries;
    }

    private static void WriteEntries(List<KeyValuePair<string, string>> entries)
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> entry in entries)
        {
            lines.Add(entry.Key + "=" + entry.Value);
        }
        File.WriteAllLines(GetStoreFile(), lines.ToArray());
    }
}
