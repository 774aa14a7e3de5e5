using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Finds the main windows of running programs with plain .NET (Process.MainWindowHandle), so only
/// each process's main window is seen; where the system gives processes no window handle (Mono
/// outside Windows) the list is empty.
/// </summary>
internal static class WindowFinder
{
    /// <summary>
    /// A window matches a criterion when its title contains First() (ignoring case) and its
    /// process name equals Second() (ignoring case); a null part matches any. Each window is
    /// listed once, however many criteria it matches.
    /// </summary>
    public static List<WindowInfo> FindWindows(List<StringPair> criteria)
    {
        List<WindowInfo> windows = new List<WindowInfo>();
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                IntPtr handle = process.MainWindowHandle;
                if (handle == IntPtr.Zero)
                {
                    continue;
                }
                string title = process.MainWindowTitle ?? string.Empty;
                foreach (StringPair criterion in criteria)
                {
                    bool titleMatches = criterion.First() == null || title.IndexOf(criterion.First(), StringComparison.OrdinalIgnoreCase) >= 0;
                    bool processMatches = criterion.Second() == null || string.Compare(process.ProcessName, criterion.Second(), true) == 0;
                    if (titleMatches && processMatches)
                    {
                        windows.Add(new WindowInfo(handle, title, process.ProcessName));
                        break;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // The process exited while it was looked at.
            }
        }
        return windows;
    }
}
