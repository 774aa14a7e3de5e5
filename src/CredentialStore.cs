/*
 * Reads and writes per-user settings as named values under one registry key of the current user.
 * LoadValue and SaveValue are the only registry access; texts, toggles, numbers, the window
 * rectangle and the accounts are built on them, and each public accessor is bound to one fixed
 * value name. Every call opens the key and closes it again, so nothing is cached and a save is
 * seen by the next load. There is no order of calls to keep: a load before any save simply gets
 * the fallback.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

/// <summary>
/// The user's own settings: numbered text and toggle slots, the window position, the accounts and a
/// few single values. They are kept in the current user's registry key; a value never saved reads
/// as an empty text, false or the default given beside it.
/// </summary>
internal static class CredentialStore
{
    /// <summary>
    /// Every value lives under this one subkey of HKEY_CURRENT_USER; a different path would make
    /// all earlier saved settings read as never saved.
    /// </summary>
    private const string KeyPath = @"Software\MelroRa";

    /// <summary>
    /// Null both when the key has never been created and when the value is absent; otherwise the
    /// raw registry object, such as a boxed int for a DWORD or a string.
    /// </summary>
    internal static object LoadValue(string name)
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
        {
            return (key == null) ? null : key.GetValue(name);
        }
    }

    /// <summary>
    /// CreateSubKey opens the key or makes it on the first save, so no setup step is needed; the
    /// registry type follows the value's type, an int becoming a DWORD and a string a text value.
    /// </summary>
    internal static void SaveValue(string name, object value)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
        {
            key.SetValue(name, value);
        }
    }

    private static string LoadText(string name)
    {
        object value = LoadValue(name);
        // A value that is not text comes back through ToString, so a number saved with SaveValue,
        // e.g. 5, reads as "5".
        return (value == null) ? string.Empty : value.ToString();
    }

    private static void SaveText(string name, string value)
    {
        // Null is written as an empty text, so after this save the value exists and LoadValue no
        // longer returns null for it.
        SaveValue(name, value ?? string.Empty);
    }

    private static bool LoadToggle(string name)
    {
        // Any nonzero number reads as true; a value that is not an integer, e.g. the text "true",
        // falls back to 0 and so reads false.
        return LoadNumber(name, 0) != 0;
    }

    private static void SaveToggle(string name, bool value)
    {
        SaveValue(name, value ? 1 : 0);
    }

    private static int LoadNumber(string name, int defaultValue)
    {
        object value = LoadValue(name);
        int number;
        // Handles both DWORD and text values, since both go through ToString; NumberStyles.Integer
        // allows a sign and surrounding spaces, and the invariant culture keeps parsing the same
        // on every locale. Example: "-3" gives -3, while "3.5" gives defaultValue.
        return (value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) ? number : defaultValue;
    }

    /// <summary>
    /// Each accessor pair below is tied to its value name; a renamed name leaves whatever was
    /// stored under the old one unread.
    /// </summary>
    public static string LoadTextOne() { return LoadText("TextOne"); }
    public static void SaveTextOne(string value) { SaveText("TextOne", value); }
    public static string LoadTextTwo() { return LoadText("TextTwo"); }
    public static void SaveTextTwo(string value) { SaveText("TextTwo", value); }
    public static string LoadTextFour() { return LoadText("TextFour"); }
    public static void SaveTextFour(string value) { SaveText("TextFour", value); }
    public static string LoadTextSix() { return LoadText("TextSix"); }
    public static void SaveTextSix(string value) { SaveText("TextSix", value); }
    public static string LoadTextSeven() { return LoadText("TextSeven"); }
    public static void SaveTextSeven(string value) { SaveText("TextSeven", value); }
    public static string LoadTextEight() { return LoadText("TextEight"); }
    public static void SaveTextEight(string value) { SaveText("TextEight", value); }
    public static string LoadTextNine() { return LoadText("TextNine"); }
    public static void SaveTextNine(string value) { SaveText("TextNine", value); }
    public static string LoadTextTen() { return LoadText("TextTen"); }
    public static void SaveTextTen(string value) { SaveText("TextTen", value); }
    public static string LoadTextEleven() { return LoadText("TextEleven"); }
    public static void SaveTextEleven(string value) { SaveText("TextEleven", value); }
    public static string LoadTextTwelve() { return LoadText("TextTwelve"); }
    public static void SaveTextTwelve(string value) { SaveText("TextTwelve", value); }
    public static string LoadTextThirteen() { return LoadText("TextThirteen"); }
    public static void SaveTextThirteen(string value) { SaveText("TextThirteen", value); }
    public static string LoadTextFourteen() { return LoadText("TextFourteen"); }
    public static void SaveTextFourteen(string value) { SaveText("TextFourteen", value); }
    public static bool LoadToggleOne() { return LoadToggle("ToggleOne"); }
    public static bool LoadToggleTwo() { return LoadToggle("ToggleTwo"); }
    public static bool LoadToggleFour() { return LoadToggle("ToggleFour"); }
    public static void SaveToggleFour(bool value) { SaveToggle("ToggleFour", value); }
    public static bool LoadToggleFive() { return LoadToggle("ToggleFive"); }
    public static void SaveToggleFive(bool value) { SaveToggle("ToggleFive", value); }
    public static bool LoadToggleSix() { return LoadToggle("ToggleSix"); }
    public static void SaveToggleSix(bool value) { SaveToggle("ToggleSix", value); }
    public static bool LoadToggleSeven() { return LoadToggle("ToggleSeven"); }
    public static void SaveToggleSeven(bool value) { SaveToggle("ToggleSeven", value); }
    public static bool LoadToggleEight() { return LoadToggle("ToggleEight"); }
    public static void SaveToggleEight(bool value) { SaveToggle("ToggleEight", value); }
    public static bool LoadToggleNine() { return LoadToggle("ToggleNine"); }
    public static void SaveToggleNine(bool value) { SaveToggle("ToggleNine", value); }
    public static bool LoadToggleTen() { return LoadToggle("ToggleTen"); }
    public static void SaveToggleTen(bool value) { SaveToggle("ToggleTen", value); }
    public static bool LoadToggleEleven() { return LoadToggle("ToggleEleven"); }
    public static void SaveToggleEleven(bool value) { SaveToggle("ToggleEleven", value); }
    public static bool LoadToggleTwelve() { return LoadToggle("ToggleTwelve"); }
    public static void SaveToggleTwelve(bool value) { SaveToggle("ToggleTwelve", value); }
    public static bool LoadToggleThirteen() { return LoadToggle("ToggleThirteen"); }
    public static void SaveToggleThirteen(bool value) { SaveToggle("ToggleThirteen", value); }
    public static bool LoadToggleFourteen() { return LoadToggle("ToggleFourteen"); }
    public static void SaveToggleFourteen(bool value) { SaveToggle("ToggleFourteen", value); }
    public static bool LoadToggleFifteen() { return LoadToggle("ToggleFifteen"); }
    public static void SaveToggleFifteen(bool value) { SaveToggle("ToggleFifteen", value); }
    public static bool LoadToggleSixteen() { return LoadToggle("ToggleSixteen"); }
    public static void SaveToggleSixteen(bool value) { SaveToggle("ToggleSixteen", value); }
    public static bool LoadToggleSeventeen() { return LoadToggle("ToggleSeventeen"); }
    public static void SaveToggleSeventeen(bool value) { SaveToggle("ToggleSeventeen", value); }
    public static bool LoadToggleEighteen() { return LoadToggle("ToggleEighteen"); }
    public static void SaveToggleEighteen(bool value) { SaveToggle("ToggleEighteen", value); }
    public static bool LoadToggleNineteen() { return LoadToggle("ToggleNineteen"); }
    public static void SaveToggleNineteen(bool value) { SaveToggle("ToggleNineteen", value); }
    public static bool LoadToggleTwenty() { return LoadToggle("ToggleTwenty"); }
    public static void SaveToggleTwenty(bool value) { SaveToggle("ToggleTwenty", value); }

    /// <summary>
    /// An empty rectangle when no position was saved.
    /// </summary>
    public static Rectangle LoadBounds()
    {
        // A missing or empty value splits into one part, so the length check returns
        // Rectangle.Empty; "10,20,300,200" gives the four parts needed.
        string[] parts = LoadText("Bounds").Split(',');
        int[] numbers = new int[4];
        if (parts.Length != 4)
        {
            return Rectangle.Empty;
        }
        for (int i = 0; i < 4; i++)
        {
            // One unparsable number, e.g. "10,x,300,200", voids the whole rectangle rather than
            // giving a partial one.
            if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out numbers[i]))
            {
                return Rectangle.Empty;
            }
        }
        return new Rectangle(numbers[0], numbers[1], numbers[2], numbers[3]);
    }

    public static void SaveBounds(Rectangle bounds)
    {
        // The invariant culture writes plain digits and '-', so LoadBounds reads them back on any
        // locale; a window at (-8,-8) of size 1296x1000 is stored as "-8,-8,1296,1000".
        SaveText("Bounds", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", bounds.X, bounds.Y, bounds.Width, bounds.Height));
    }

    /// <summary>
    /// True while no state has been stored for this user.
    /// </summary>
    public static bool IsStateDefault() { return LoadValue("State") == null; }

    public static bool GetEnabled() { return LoadToggle("Enabled"); }
    /// <summary>
    /// GetEnabled reads false until SetEnabled(true) has stored 1.
    /// </summary>
    public static void SetEnabled(bool value) { SaveToggle("Enabled", value); }

    /// <summary>
    /// Whether the log file is written.
    /// </summary>
    public static bool LoadFlag() { return LoadToggle("LogEnabled"); }

    /// <summary>
    /// The log file sits directly in the folder PathProvider reports, beside the Data folder of
    /// GetDataPath.
    /// </summary>
    public static string GetStoragePath() { return Path.Combine(PathProvider.GetDataFolder(), "MelroRa.log"); }

    /// <summary>
    /// The folder of the history tables.
    /// </summary>
    public static string GetDataPath() { return Path.Combine(PathProvider.GetDataFolder(), "Data"); }

    /// <summary>
    /// Gives 1 when nothing parsable is stored.
    /// </summary>
    public static int LoadLimit() { return LoadNumber("Limit", 1); }
    /// <summary>
    /// Limit and Count are written as numbers, which LoadNumber reads back through ToString.
    /// </summary>
    public static void SaveLimit(int value) { SaveValue("Limit", value); }
    public static void SaveCount(int value) { SaveValue("Count", value); }

    /// <summary>
    /// Seconds between two writes of the bar file.
    /// </summary>
    public static int LoadDurationMinutes() { return LoadNumber("Duration", 3); }

    public static string LoadEntryList() { return LoadText("EntryList"); }

    /// <summary>
    /// The proxy is used when an address has been stored.
    /// </summary>
    public static ProxySettings LoadProfile() { return new ProxySettings(LoadText("ProxyAddress")); }

    /// <summary>
    /// Each account keeps two values, its prefix plus User and plus Password, e.g. AccountUser and
    /// AccountPassword.
    /// </summary>
    public static Credentials LoadAccount() { return LoadCredentials("Account"); }
    public static Credentials LoadBackupAccount() { return LoadCredentials("BackupAccount"); }
    public static void SaveAccount(Credentials account) { SaveCredentials("Account", account); }
    public static void SaveBackupAccount(Credentials account) { SaveCredentials("BackupAccount", account); }

    /// <summary>
    /// A user or password never saved is null.
    /// </summary>
    private static Credentials LoadCredentials(string name)
    {
        // The as string cast also gives null for a value stored with a type other than text.
        return new Credentials(LoadValue(name + "User") as string, LoadValue(name + "Password") as string);
    }

    private static void SaveCredentials(string name, Credentials account)
    {
        // A null user or password goes through SaveText and is stored as empty text, so the next
        // load returns "" instead of null.
        SaveText(name + "User", account.Key());
        SaveText(name + "Password", account.Value());
    }
}
