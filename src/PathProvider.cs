using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Where the program and its data live, and what it asks the system: the clock of a time server,
/// the kind of session and the run-at-logon entry.
/// </summary>
internal static class PathProvider
{
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string TimeServiceKeyPath = @"SYSTEM\CurrentControlSet\Services\W32Time\Parameters";

    /// <summary>
    /// The folder of the program's files.
    /// </summary>
    public static string GetAppFolderPath()
    {
        return Path.GetDirectoryName(PathNormalizer.GetCurrentModuleLocation());
    }

    public static string GetRoot()
    {
        return GetAppFolderPath();
    }

    /// <summary>
    /// The user's data folder of the program; it is created when missing.
    /// </summary>
    public static string GetDataFolder()
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MelroRa");
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// The default folder of the ticker files.
    /// </summary>
    public static string GetTickersFolder()
    {
        return Path.Combine(GetDataFolder(), "Tickers");
    }

    /// <summary>
    /// The base name of the product's own files: the program's file name without extension.
    /// </summary>
    public static string cux()
    {
        return Path.GetFileNameWithoutExtension(PathNormalizer.GetCurrentModuleLocation());
    }

    /// <summary>
    /// Clock tamper check: true when the program's file of that name was written later than the
    /// clock now says, so the clock has been set back.
    /// </summary>
    public static bool cux(string name)
    {
        string path = Path.Combine(GetAppFolderPath(), name);
        return File.Exists(path) && File.GetLastWriteTimeUtc(path) > DateTime.UtcNow;
    }

    public static string GetAccountName()
    {
        return Environment.UserName;
    }

    public static string GetDataFolderName()
    {
        return GetAccountName();
    }

    public static string GetTerminalDirectory()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MetaTrader 5");
    }

    /// <summary>
    /// The terminal's last run left its error log behind.
    /// </summary>
    public static bool IsRestartRequired()
    {
        return File.Exists(Path.Combine(GetTerminalDirectory(), "logs.txt"));
    }

    public static bool IsRemoteSession()
    {
        return SystemInformation.TerminalServerSession;
    }

    public static bool IsOsMinimumWin2KFamilyAt64Bit()
    {
        return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 5 && Environment.Is64BitOperatingSystem;
    }

    public static bool Wow64Mode()
    {
        return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
    }

    /// <summary>
    /// A date on a weekend is closed; the trading day before it is given instead.
    /// </summary>
    public static bool IsClosedDate(DateTime date, out DateTime openDate)
    {
        openDate = date;
        while (openDate.DayOfWeek == DayOfWeek.Saturday || openDate.DayOfWeek == DayOfWeek.Sunday)
        {
            openDate = openDate.AddDays(-1);
        }
        return openDate != date;
    }

    public static void CompleteInitialization()
    {
        GetDataFolder();
    }

    /// <summary>
    /// Puts the program into the user's run-at-logon entries.
    /// </summary>
    public static void ApplyStartupSetting()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
        {
            key.SetValue("BarStrengthServer", "\"" + PathNormalizer.GetCurrentModuleLocation() + "\"");
        }
    }

    /// <summary>
    /// Asks the time server that the system's time service names.
    /// </summary>
    public static bool TryGetServerTime(out DateTime utc)
    {
        string servers = null;
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TimeServiceKeyPath))
        {
            if (key != null)
            {
                servers = key.GetValue("NtpServer") as string;
            }
        }
        utc = DateTime.MinValue;
        return !string.IsNullOrEmpty(servers) && TryGetNtpTime(servers.Split(' ', ',')[0], out utc);
    }

    /// <summary>
    /// Asks the system's default time server.
    /// </summary>
    public static bool TryGetServerTimeFallback(out DateTime utc)
    {
        return TryGetNtpTime("time.windows.com", out utc);
    }

    /// <summary>
    /// One SNTP request; the reply's transmit time is the server's UTC time.
    /// </summary>
    private static bool TryGetNtpTime(string server, out DateTime utc)
    {
        utc = DateTime.MinValue;
        try
        {
            byte[] message = new byte[48];
            message[0] = 0x1B;
            using (UdpClient client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 3000;
                client.Connect(server, 123);
                client.Send(message, message.Length);
                IPEndPoint remote = null;
                message = client.Receive(ref remote);
            }
            ulong seconds = ((ulong)message[40] << 24) | ((ulong)message[41] << 16) | ((ulong)message[42] << 8) | message[43];
            ulong fraction = ((ulong)message[44] << 24) | ((ulong)message[45] << 16) | ((ulong)message[46] << 8) | message[47];
            utc = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000UL);
            return true;
        }
        catch (Exception exception)
        {
            Diagnostics.LogException(exception);
            return false;
        }
    }
}
