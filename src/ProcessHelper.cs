using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Questions about the programs running on this machine.
/// </summary>
internal static class ProcessHelper
{
    /// <summary>
    /// True when a process of that program runs. With fullPath, exeName is the full path of the
    /// program file; else its file name, with or without ".exe", compared ignoring case.
    /// </summary>
    public static bool IsExecutableRunning(string exeName, bool fullPath)
    {
        if (string.IsNullOrEmpty(exeName))
        {
            return false;
        }
        string name = Path.GetFileNameWithoutExtension(exeName);
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                if (string.Compare(process.ProcessName, name, true) != 0)
                {
                    continue;
                }
                if (!fullPath || string.Compare(process.MainModule.FileName, exeName, true) == 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // The process exited, or its module can't be read from here.
            }
        }
        return false;
    }

    /// <summary>
    /// The folder of the first running program whose folder holds a file of that name, or null.
    /// </summary>
    public static string GetProcessDirectory(string fileName)
    {
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                string folder = Path.GetDirectoryName(process.MainModule.FileName);
                if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, fileName)))
                {
                    return folder;
                }
            }
            catch (Exception)
            {
                // The process exited, or its module can't be read from here.
            }
        }
        return null;
    }
}
