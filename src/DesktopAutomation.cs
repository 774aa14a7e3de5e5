/*
 * Controls an external program through late-bound COM. Each operation creates a fresh instance
 * from one decoded ProgID and reads a property that holds the folder currently open. When that
 * folder differs from the requested one (compared case-insensitively, after one trailing separator
 * is removed), the operation switches folders, then reads or writes items and records through
 * chained InvokeMember calls. ResetApplication uses KillOrphanedProcesses to end matching
 * processes that own no visible window found by WindowFinder, and launches the executable from
 * CredentialStore or FindInstallPath when no visible instance remains. ExportRecordsToFile hands a
 * temp file to ExecuteScriptFile, and QueueFileOperation runs AddItems on a thread-pool thread.
 * Most operations log failures through Diagnostics and return false, null or an empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Static operations with no fields, so every call pays for its own Type.GetTypeFromProgID and
/// Activator.CreateInstance, and two calls never share a COM instance.
/// </summary>
sealed internal class DesktopAutomation
{
    /// <summary>
    /// Only the out parameter is read: it receives the id of the process that created the window,
    /// which KillOrphanedProcesses compares with Process.Id. The returned thread id is discarded.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowThreadProcessId(IntPtr hwnd, out int processId);

    /// <summary>
    /// Visibility decides whether a matching process is kept or killed.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool IsWindowVisible(IntPtr hwnd);

    /// <summary>
    /// Makes sure a usable instance of the external program is running and pointed at path. It
    /// launches the program when KillOrphanedProcesses reports no visible instance, then opens a
    /// COM object, switches its folder to path if it differs, and sets one decoded property to
    /// true. It returns early, before any COM work, only when no executable file can be found.
    /// </summary>
    internal static void ResetApplication(string path)
    {
        Diagnostics.LogInfo(StringResources.DecodeString(-1158546365));

        int iQtdInstancias = 0;
        int ginst = KillOrphanedProcesses(out iQtdInstancias);
        // Zero means no matching process owns a visible window, which includes the case where
        // every match was just killed, so a fresh instance is started.
        if (ginst == 0)
        {
            string moduleControlPath = null;
            // A stored executable path takes priority; the registry search in FindInstallPath runs
            // only when that value is empty or names a missing file.
            moduleControlPath = CredentialStore.LoadTextSix();
            if (string.IsNullOrEmpty(moduleControlPath) || !File.Exists(moduleControlPath))
            {
                moduleControlPath = FindInstallPath();
            }
            // Checked again because FindInstallPath returns null when every lookup fails.
            if (string.IsNullOrEmpty(moduleControlPath) || !File.Exists(moduleControlPath))
            {
                Diagnostics.LogInfo(StringResources.DecodeString(-1158546315));
                return;
            }
            string moduleName = moduleControlPath;
            string aspas = StringResources.DecodeString(-1158646776);
            // The whole argument line is path wrapped on both sides by the same decoded string; no
            // other arguments are passed.
            string arguments = aspas + path + aspas;
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(moduleName, arguments);
            // With UseShellExecute false the executable is started directly from its file path
            // rather than through the shell.
            startInfo.UseShellExecute = false;
            System.Diagnostics.Process.Start(startInfo);
            // This fixed two-second pause sits between the launch and the COM activation below;
            // shortening it gives the new process less time to start before
            // Activator.CreateInstance runs.
            System.Threading.Thread.Sleep(2000);
        }

        // Reached whether or not a process was started. Neither this lookup nor CreateInstance is
        // inside a try, so a ProgID that cannot be resolved ends this method with an exception.
        Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
        object ToInitialize = Activator.CreateInstance(t);
        object InstallationPath = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
        string path1 = InstallationPath as string;
        // Both paths lose one trailing separator before the comparison, which also ignores case:
        // C:\Data\ becomes C:\Data and then matches c:\data.
        if (path1 != null && path1.Length > 0 && path1[path1.Length - 1] == Path.DirectorySeparatorChar)
            path1 = path1.Substring(0, path1.Length - 1);
        if (path != null && path.Length > 0 && path[path.Length - 1] == Path.DirectorySeparatorChar)
            path = path.Substring(0, path.Length - 1);

        object[] args;
        // Unlike in the other operations, this decoded method runs unconditionally, before the
        // folder comparison, even when the folder already matches.
        t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod,
           null, ToInitialize, null);
        // The folder is switched by reading the decoded property with path as its argument
        // (GetProperty with one argument, not SetProperty). Every other method here uses the same
        // pattern.
        if (String.Compare(path, path1, true) != 0)
        {
            args = new object[1];
            args[0] = path;
            t.InvokeMember(StringResources.DecodeString(-1158646630),
            BindingFlags.GetProperty, null, ToInitialize,
            args);
        }

        // Setting the decoded property is the only guarded step here; a failure is logged, and the
        // method still reaches its final log line.
        try
        {
            args = new object[1];
            args[0] = true;
            t.InvokeMember(StringResources.DecodeString(-1158646599),
                BindingFlags.SetProperty, null, ToInitialize,
                args);

            // A one-second pause follows the property assignment before the method finishes.
            System.Threading.Thread.Sleep(1000);
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158646613), ex);
        }

        // This log line uses the same decoded id as the early-exit message above, so both exits
        // log the same text.
        Diagnostics.LogInfo(StringResources.DecodeString(-1158546315));
    }

    /// <summary>
    /// Walks every running process. For each one whose name matches the decoded name
    /// (case-insensitive), it looks for a window from WindowFinder that belongs to that process and
    /// is visible. A match with such a window is counted in the return value and left running; a
    /// match without one is killed and counted in iFechou. Example: three matching processes, one
    /// owning a visible window, return 1 with iFechou set to 2.
    /// </summary>
    internal static int KillOrphanedProcesses(out int iFechou)
    {
        int total = 0;
        iFechou = 0;

        // WindowFinder is queried once, before the process scan, with a single pair whose second
        // element is null; the same window list is then checked against every process.
        List<StringPair> iniSections = new List<StringPair>();
        StringPair section = new StringPair(StringResources.DecodeString(-1158646321), null);
        iniSections.Add(section);
        List<WindowInfo> inis = WindowFinder.FindWindows(iniSections);

        System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcesses();
        foreach (System.Diagnostics.Process proc in procs)
        {
            // Every process name is logged at debug level, not only the matches.
            Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158646273), proc.ProcessName);
            if (String.Compare(proc.ProcessName, StringResources.DecodeString(-1158646291), true) == 0)
            {
                bool bFoundMetasearch = false;
                foreach (WindowInfo ini in inis)
                {
                    Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158646376), ini);
                    int hwnd;
                    // The variable named hwnd receives a process id here, not a window handle.
                    GetWindowThreadProcessId(ini.GetHandle(), out hwnd);
                    // A window counts only if its creator process is this one and it is visible;
                    // an invisible window of the same process is passed over, and the search goes
                    // on to the next window.
                    if (hwnd != -1 && proc.Id == hwnd)
                    {
                        bool bIsVisible = IsWindowVisible(ini.GetHandle());
                        if (bIsVisible)
                        {
                            bFoundMetasearch = true;
                            total++;
                            // One visible window is enough; the remaining windows are not examined
                            // for this process.
                            break;
                        }
                    }
                }

                if (!bFoundMetasearch)
                {
                    // Called before each kill, so it runs once per killed process when several are
                    // ended.
                    EnvironmentChecks.DestroyTimer();
                    proc.Kill();
                    // The kill is counted as soon as Kill is called, before the exit is confirmed.
                    iFechou++;
                    // wait for exit
                    int iMaxTimeSleep = 0;
                    // Polls once a second. The counter reaches 21 on the check after the twentieth
                    // sleep, so the wait is at most about twenty seconds; an error is then logged
                    // and the scan moves on, with the process possibly still running.
                    while (!proc.HasExited)
                    {
                        iMaxTimeSleep++;
                        if (iMaxTimeSleep > 20)
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646390));
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
        }
        // Only kept visible instances are counted here; killed processes are reported through
        // iFechou.
        return total;
    }


    /// <summary>
    /// Looks for the program's executable at a fixed, ordered list of registry locations and then
    /// two fixed file paths. It stops at the first candidate that exists on disk and returns null
    /// when all fail. Each registry step has its own try, so an error is logged and the search goes
    /// on to the next step.
    /// </summary>
    internal static string FindInstallPath()
    {
        string path = null;
        Microsoft.Win32.RegistryKey key;
        // Step one reads a named value under an HKLM key; the decoded file name joined below
        // replaces the last component of that value.
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158546321));

        try
        {
            if (key != null)
            {
                string pathMetasearch = null;
                object oMetasearchPath = key.GetValue(StringResources.DecodeString(-1158546370));
                if (oMetasearchPath != null)
                {
                    pathMetasearch = oMetasearchPath.ToString();
                }
                if (!String.IsNullOrEmpty(pathMetasearch))
                {
                    // One GetDirectoryName drops the final component: a value of C:\A\B\x.exe
                    // gives C:\A\B, and the decoded file name is then joined to that folder.
                    pathMetasearch = Path.GetDirectoryName(pathMetasearch);
                    if (Directory.Exists(pathMetasearch))
                    {
                        pathMetasearch = Path.Combine(pathMetasearch, StringResources.DecodeString(-1158546385));
                        if (File.Exists(pathMetasearch))
                        {
                            path = pathMetasearch;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158546210), ex);
        }

        if (String.IsNullOrEmpty(path))
        {
            // Step two reads a different key and value, and this time the value is trimmed by two
            // components.
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158546188));
            try
            {
                if (key != null)
                {
                    string pathMetasearch = null;
                    object oMetasearchPath = key.GetValue(StringResources.DecodeString(-1158546304));
                    if (oMetasearchPath != null)
                    {
                        pathMetasearch = oMetasearchPath.ToString();
                    }
                    if (!String.IsNullOrEmpty(pathMetasearch))
                    {
                        // Two GetDirectoryName calls go up two levels, so C:\A\B\x.exe becomes
                        // C:\A. For a bare root, GetDirectoryName yields null and
                        // Directory.Exists(null) is false, so the step finds nothing.
                        pathMetasearch = Path.GetDirectoryName(pathMetasearch);
                        pathMetasearch = Path.GetDirectoryName(pathMetasearch);
                        if (Directory.Exists(pathMetasearch))
                        {
                            pathMetasearch = Path.Combine(pathMetasearch, StringResources.DecodeString(-1158546385));
                            if (File.Exists(pathMetasearch))
                            {
                                path = pathMetasearch;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158546210), ex);
            }

            if (String.IsNullOrEmpty(path))
            {
                // Step three reopens the key from step one but reads another value name and, like
                // step two, goes up two levels.
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158546321));
                try
                {
                    if (key != null)
                    {
                        string pathMetasearch = null;
                        object oMetasearchPath = key.GetValue(StringResources.DecodeString(-1158546246));
                        if (oMetasearchPath != null)
                        {
                            pathMetasearch = oMetasearchPath.ToString();
                        }
                        if (!String.IsNullOrEmpty(pathMetasearch))
                        {
                            pathMetasearch = Path.GetDirectoryName(pathMetasearch);
                            pathMetasearch = Path.GetDirectoryName(pathMetasearch);
                            if (Directory.Exists(pathMetasearch))
                            {
                                pathMetasearch = Path.Combine(pathMetasearch, StringResources.DecodeString(-1158546385));
                                if (File.Exists(pathMetasearch))
                                {
                                    path = pathMetasearch;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158546210), ex);
                }

                if (String.IsNullOrEmpty(path))
                {
                    // Steps four to seven read the default value (GetValue(null)) of keys that
                    // alternate between HKCR and HKLM. That value is used directly as the
                    // executable path, with no file name appended.
                    key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(StringResources.DecodeString(-1158546266));
                    try
                    {
                        if (key != null)
                        {
                            string pathMetasearch = null;
                            object oMetasearchPath = key.GetValue(null);
                            if (oMetasearchPath != null)
                            {
                                pathMetasearch = oMetasearchPath.ToString();
                            }
                            if (!String.IsNullOrEmpty(pathMetasearch))
                            {
                                // GetFullPath resolves a relative value against the current
                                // directory; if it throws on a value it cannot parse, this step's
                                // catch logs the error.
                                pathMetasearch = Path.GetFullPath(pathMetasearch);
                                if (File.Exists(pathMetasearch))
                                {
                                    path = pathMetasearch;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Steps four to seven share one decoded error message, separate from the
                        // one used by steps one to three.
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158546075), ex);
                    }

                    if (String.IsNullOrEmpty(path))
                    {
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158546146));
                        try
                        {
                            if (key != null)
                            {
                                string pathMetasearch = null;
                                object oMetasearchPath = key.GetValue(null);
                                if (oMetasearchPath != null)
                                {
                                    pathMetasearch = oMetasearchPath.ToString();
                                }
                                if (!String.IsNullOrEmpty(pathMetasearch))
                                {
                                    pathMetasearch = Path.GetFullPath(pathMetasearch);
                                    if (File.Exists(pathMetasearch))
                                    {
                                        path = pathMetasearch;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158546075), ex);
                        }

                        if (String.IsNullOrEmpty(path))
                        {
                            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(StringResources.DecodeString(-1158545972));
                            try
                            {
                                if (key != null)
                                {
                                    string pathMetasearch = null;
                                    object oMetasearchPath = key.GetValue(null);
                                    if (oMetasearchPath != null)
                                    {
                                        pathMetasearch = oMetasearchPath.ToString();
                                    }
                                    if (!String.IsNullOrEmpty(pathMetasearch))
                                    {
                                        pathMetasearch = Path.GetFullPath(pathMetasearch);
                                        if (File.Exists(pathMetasearch))
                                        {
                                            path = pathMetasearch;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Diagnostics.LogMessageException(StringResources.DecodeString(-1158546075), ex);
                            }

                            if (String.IsNullOrEmpty(path))
                            {
                                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158545985));
                                try
                                {
                                    if (key != null)
                                    {
                                        string pathMetasearch = null;
                                        object oMetasearchPath = key.GetValue(null);
                                        if (oMetasearchPath != null)
                                        {
                                            pathMetasearch = oMetasearchPath.ToString();
                                        }
                                        if (!String.IsNullOrEmpty(pathMetasearch))
                                        {
                                            pathMetasearch = Path.GetFullPath(pathMetasearch);
                                            if (File.Exists(pathMetasearch))
                                            {
                                                path = pathMetasearch;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158546075), ex);
                                }

                                // As a last resort, two fixed paths are tried in order, each used
                                // only if the file exists; if neither exists, path stays null.
                                if (String.IsNullOrEmpty(path))
                                {
                                    if (File.Exists(StringResources.DecodeString(-1158545895)))
                                    {
                                        path = StringResources.DecodeString(-1158545895);
                                    }
                                    else if (File.Exists(StringResources.DecodeString(-1158545883)))
                                    {
                                        path = StringResources.DecodeString(-1158545883);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Returns the first existing file found, or null.
        return path;
    }


    /// <summary>
    /// Runs the data file arquivo through the COM object for folder pasta, using a temporary
    /// one-line script chosen by mode. Returns true only when every COM call completes; a missing
    /// folder or file returns false before any COM work.
    /// </summary>
    internal static bool ExecuteScriptFile(string pasta, string arquivo, ImportMode mode)
    {
        bool retorno = false;
        string scriptFile = null;
        Diagnostics.LogInfo(StringResources.DecodeString(-1158545669));

        if (!Directory.Exists(pasta))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), pasta);
            return retorno;
        }
        if (!File.Exists(arquivo))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158545770), arquivo);
            return retorno;
        }
        // pasta cannot be empty here, because Directory.Exists is false for an empty string, so
        // reading its last character stays in range.
        if (pasta[pasta.Length - 1] == Path.DirectorySeparatorChar)
        {
            pasta = pasta.Substring(0, pasta.Length - 1);
        }

        ActivityScope scope = null;
        try
        {
            try
            {
                scope = new ActivityScope(StringResources.DecodeString(-1158545744));
                // GetTempFileName creates an empty file with a unique name; the script goes into
                // it, and it is deleted at the end whether the COM calls succeed or fail.
                scriptFile = Path.GetTempFileName();
                StreamWriter writer = new StreamWriter(scriptFile);
                // One line is written for Append, Replace or Merge; any other ImportMode value
                // leaves the script file empty.
                if (mode == ImportMode.Append)
                {
                    writer.WriteLine(StringResources.DecodeString(-1158545753));
                }
                if (mode == ImportMode.Replace)
                {
                    writer.WriteLine(StringResources.DecodeString(-1158545521));
                }
                if (mode == ImportMode.Merge)
                {
                    writer.WriteLine(StringResources.DecodeString(-1158553367));
                }
                writer.Flush();
                // The writer is flushed and disposed before the COM calls, so the file is complete
                // and closed when its path is passed on.
                writer.Dispose();

                Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
                object ToInitialize = Activator.CreateInstance(t);
                object oPasta = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
                string pasta1 = oPasta as string;
                if (pasta1 != null && pasta1.Length > 0 && pasta1[pasta1.Length - 1] == Path.DirectorySeparatorChar)
                    pasta1 = pasta1.Substring(0, pasta1.Length - 1);
                object[] args;
                // Here the decoded method before the folder switch runs only when the folder
                // differs.
                if (String.Compare(pasta, pasta1, true) != 0)
                {
                    t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    args = new object[1];
                    args[0] = pasta;
                    t.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, ToInitialize, args);
                }

                // The sequence below runs in this order: a property read with no arguments, an
                // indexed read with three arguments (0, the data file, the script file), then two
                // method calls. The same closing pair of calls also ends AddItems and
                // ImportRecords.
                t.InvokeMember(StringResources.DecodeString(-1158646641), BindingFlags.GetProperty, null, ToInitialize, null);
                args = new object[3];
                args[0] = 0;
                args[1] = arquivo;
                args[2] = scriptFile;
                t.InvokeMember(StringResources.DecodeString(-1158646018), BindingFlags.GetProperty, null, ToInitialize, args);
                t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                t.InvokeMember(StringResources.DecodeString(-1158646039), BindingFlags.InvokeMethod, null, ToInitialize, null);
                // retorno is set before the temp file is deleted, so if File.Delete throws, the
                // catch logs it but the method still returns true.
                retorno = true;
                if (File.Exists(scriptFile))
                {
                    File.Delete(scriptFile);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.LogInfo(StringResources.DecodeString(-1158553096));
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158545744), ex);
                // scriptFile is still null if the exception came before GetTempFileName;
                // File.Exists returns false for null, so nothing is deleted.
                if (File.Exists(scriptFile))
                {
                    File.Delete(scriptFile);
                }
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
            scope = null;
        }

        Diagnostics.LogInfo(StringResources.DecodeString(-1158553202));
        return retorno;
    }

    /// <summary>
    /// Writes each record's values into the COM object's data for folder pasta. For each record it
    /// indexes the collection by symbol, reads one property of that item, indexes the result by
    /// date, and assigns open, high, low, close and volume to that entry. Returns without COM work
    /// when the folder is missing or records is empty.
    /// </summary>
    internal static void ImportRecords(string pasta, List<DataRecord> records)
    {
        ActivityScope scope = null;

        if (!Directory.Exists(pasta))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), pasta);
            return;
        }
        if (records.Count == 0)
        {
            return;
        }
        // The trim runs after the existence check, which guarantees pasta is non-empty.
        if (pasta[pasta.Length - 1] == Path.DirectorySeparatorChar)
        {
            pasta = pasta.Substring(0, pasta.Length - 1);
        }

        try
        {
            try
            {
                scope = new ActivityScope(StringResources.DecodeString(-1158553175));
                Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
                object ToInitialize = Activator.CreateInstance(t);
                object oPasta = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
                string pasta1 = oPasta as string;
                if (pasta1 != null && pasta1.Length > 0 && pasta1[pasta1.Length - 1] == Path.DirectorySeparatorChar)
                    pasta1 = pasta1.Substring(0, pasta1.Length - 1);
                if (String.Compare(pasta, pasta1, true) != 0)
                {
                    t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    object[] args = new object[1];
                    args[0] = pasta;
                    t.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, ToInitialize, args);
                }

                // The collection is fetched once and reused for every record.
                object items = t.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, ToInitialize, null);
                foreach (DataRecord record in records)
                {
                    // Each record has its own try, so a failing record is logged and the loop
                    // continues with the next; no count of failures is kept.
                    try
                    {
                        // The target argument decides which COM object receives each call; t only
                        // supplies the late binding, so these calls go to items, item, values and
                        // entry.
                        object item = t.InvokeMember(StringResources.DecodeString(-1158645929), BindingFlags.GetProperty, null, items, new object[] { record.GetSymbol() });
                        object values = t.InvokeMember(StringResources.DecodeString(-1158645923), BindingFlags.GetProperty, null, item, null);
                        object entry = t.InvokeMember(StringResources.DecodeString(-1158645929), BindingFlags.GetProperty, null, values, new object[] { record.GetDate() });
                        // PutDispProperty assigns through the entry's dispatch interface; the five
                        // values are written in the order open, high, low, close, volume.
                        t.InvokeMember(StringResources.DecodeString(-1158658775), BindingFlags.PutDispProperty, null, entry, new object[] { record.GetOpen() });
                        t.InvokeMember(StringResources.DecodeString(-1158658602), BindingFlags.PutDispProperty, null, entry, new object[] { record.GetHigh() });
                        t.InvokeMember(StringResources.DecodeString(-1158658621), BindingFlags.PutDispProperty, null, entry, new object[] { record.GetLow() });
                        t.InvokeMember(StringResources.DecodeString(-1158658615), BindingFlags.PutDispProperty, null, entry, new object[] { record.GetClose() });
                        t.InvokeMember(StringResources.DecodeString(-1158593643), BindingFlags.PutDispProperty, null, entry, new object[] { record.GetVolume() });
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158552994), ex);
                    }
                }
                // These two calls run once after the loop, even when some records failed.
                t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                t.InvokeMember(StringResources.DecodeString(-1158646039), BindingFlags.InvokeMethod, null, ToInitialize, null);
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158545744), ex);
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
        }
    }

    /// <summary>
    /// Writes records as text lines to a new temp file and imports that file through
    /// ExecuteScriptFile in Append mode. This method returns nothing, so the outcome of the import
    /// shows only in the log.
    /// </summary>
    internal static void ExportRecordsToFile(string pasta, List<DataRecord> records)
    {
        string arquivo = Path.GetTempFileName();
        StreamWriter writer = null;
        try
        {
            writer = new StreamWriter(arquivo);
            foreach (DataRecord record in records)
            {
                // The date is written as month, day, year without zero padding: a record dated 3
                // July 2020 gives 7, the separator, 3, the separator, 2020.
                string separator = StringResources.DecodeString(-1158655281);
                string date = string.Concat(new string[]
                {
                    record.GetDate().Month.ToString(),
                    separator,
                    record.GetDate().Day.ToString(),
                    separator,
                    record.GetDate().Year.ToString()
                });
                // Eight arguments go in a fixed order: symbol, name, date, open, high, low, close,
                // volume. No format provider is passed, so numbers are formatted with the current
                // culture.
                string line = string.Format(StringResources.DecodeString(-1158645971), new object[]
                {
                    record.GetSymbol(),
                    record.GetName(),
                    date,
                    record.GetOpen(),
                    record.GetHigh(),
                    record.GetLow(),
                    record.GetClose(),
                    record.GetVolume()
                });
                writer.WriteLine(line);
            }
            writer.Flush();
            // The file is closed before ExecuteScriptFile reads it; an empty records list still
            // produces an empty file, which is then imported.
            writer.Dispose();
            ExecuteScriptFile(pasta, arquivo, ImportMode.Append);
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158553069), ex);
            // On failure, the writer is disposed if it was created, and the temp file is removed.
            if (writer != null)
            {
                writer.Dispose();
            }
            if (File.Exists(arquivo))
            {
                File.Delete(arquivo);
            }
        }
    }

    /// <summary>
    /// Runs AddItems on a thread-pool thread and returns at once. The three arguments travel as an
    /// object array whose order RunQueuedOperation depends on, and the result of AddItems is
    /// discarded.
    /// </summary>
    internal static void QueueFileOperation(string pasta, List<string> items, bool changePath)
    {
        object[] parms = new object[3];
        parms[0] = pasta;
        parms[1] = items;
        parms[2] = changePath;
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RunQueuedOperation), parms);
    }

    /// <summary>
    /// Unpacks the array built by QueueFileOperation; a wrong shape, a null folder or a null list
    /// is logged and nothing else happens.
    /// </summary>
    internal static void RunQueuedOperation(object param)
    {
        object[] parms = param as object[];
        if (parms == null || parms.Length != 3)
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158553082));
            return;
        }
        string pasta = parms[0] as string;
        List<string> items = parms[1] as List<string>;
        // The third element must be a boxed bool, and this cast runs before the null checks below.
        bool changePath = (bool)parms[2];
        if (pasta == null || items == null)
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158553082));
            return;
        }
        AddItems(pasta, items, changePath);
    }

    /// <summary>
    /// Adds each name in items to the COM object's collection for folder pasta. If the open folder
    /// differs and changePath is false, nothing is changed and false is returned; otherwise the
    /// folder is switched first. Returns true only when all calls complete.
    /// </summary>
    internal static bool AddItems(string pasta, List<string> items, bool changePath)
    {
        ActivityScope scope = null;
        bool retorno = false;
        Diagnostics.LogInfo(StringResources.DecodeString(-1158553048));

        if (!Directory.Exists(pasta))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), pasta);
            return retorno;
        }
        if (pasta[pasta.Length - 1] == Path.DirectorySeparatorChar)
        {
            pasta = pasta.Substring(0, pasta.Length - 1);
        }

        try
        {
            try
            {
                scope = new ActivityScope(StringResources.DecodeString(-1158645955));
                Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
                object ToInitialize = Activator.CreateInstance(t);
                object oPasta = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
                string pasta1 = oPasta as string;
                if (pasta1 != null && pasta1.Length > 0 && pasta1[pasta1.Length - 1] == Path.DirectorySeparatorChar)
                    pasta1 = pasta1.Substring(0, pasta1.Length - 1);

                bool proceed = true;
                if (String.Compare(pasta, pasta1, true) != 0)
                {
                    if (changePath)
                    {
                        t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                        object[] args = new object[1];
                        args[0] = pasta;
                        t.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, ToInitialize, args);
                    }
                    else
                    {
                        // With proceed false, every remaining COM call is skipped, including the
                        // closing pair, and retorno stays false.
                        proceed = false;
                    }
                }

                if (proceed)
                {
                    t.InvokeMember(StringResources.DecodeString(-1158646641), BindingFlags.GetProperty, null, ToInitialize, null);
                    object collection = t.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, ToInitialize, null);
                    foreach (string item in items)
                    {
                        // Each name is added by an indexed property read on the collection with
                        // the name as the index; the returned object is not used.
                        t.InvokeMember(StringResources.DecodeString(-1158645929), BindingFlags.GetProperty, null, collection, new object[] { item });
                    }
                    t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    t.InvokeMember(StringResources.DecodeString(-1158646039), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    retorno = true;
                }
            }
            catch (Exception ex)
            {
                Diagnostics.LogInfo(StringResources.DecodeString(-1158553096));
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158645955), ex);
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
        }

        Diagnostics.LogInfo(StringResources.DecodeString(-1158552892));
        return retorno;
    }

    /// <summary>
    /// Reads one comma-separated string from the COM collection for folder pasta and returns the
    /// names in it. Returns null when the folder is missing, and an empty list when a COM call
    /// fails before the split.
    /// </summary>
    internal static List<string> GetItemNames(string pasta)
    {
        ActivityScope scope = null;
        List<string> names = new List<string>();
        Diagnostics.LogInfo(StringResources.DecodeString(-1158552864));

        if (!Directory.Exists(pasta))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), pasta);
            return null;
        }
        if (pasta[pasta.Length - 1] == Path.DirectorySeparatorChar)
        {
            pasta = pasta.Substring(0, pasta.Length - 1);
        }

        try
        {
            try
            {
                scope = new ActivityScope(StringResources.DecodeString(-1158552960));
                Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
                object ToInitialize = Activator.CreateInstance(t);
                object oPasta = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
                string pasta1 = oPasta as string;
                if (pasta1 != null && pasta1.Length > 0 && pasta1[pasta1.Length - 1] == Path.DirectorySeparatorChar)
                    pasta1 = pasta1.Substring(0, pasta1.Length - 1);
                if (String.Compare(pasta, pasta1, true) != 0)
                {
                    t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    object[] args = new object[1];
                    args[0] = pasta;
                    t.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, ToInitialize, args);
                }

                object collection = t.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, ToInitialize, null);
                // Index 0 is passed to the decoded property, whose id is the same one used as this
                // method's scope name.
                object list = t.InvokeMember(StringResources.DecodeString(-1158552960), BindingFlags.GetProperty, null, collection, new object[] { 0 });
                // Empty parts are dropped before trimming, so A, B,,C gives A, B and C. A part
                // made only of spaces passes the check and becomes an empty string after Trim, so
                // "A, " gives A and an empty name.
                string[] parts = list.ToString().Split(new char[] { ',' });
                foreach (string part in parts)
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        string name = part.Trim();
                        names.Add(name);
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics.LogInfo(StringResources.DecodeString(-1158553096));
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158552960), ex);
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
        }

        Diagnostics.LogInfo(StringResources.DecodeString(-1158552908));
        return names;
    }

    /// <summary>
    /// Asks the COM collection for folder pasta about name through a decoded method and returns the
    /// result as a bool. A missing folder or any failure, including a result that is not a bool,
    /// gives false.
    /// </summary>
    internal static bool IsItemEnabled(string name, string pasta)
    {
        Diagnostics.LogInfo(StringResources.DecodeString(-1158552748));
        ActivityScope scope = null;
        bool retorno = false;

        if (!Directory.Exists(pasta))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), pasta);
        }
        else
        {
            if (pasta[pasta.Length - 1] == Path.DirectorySeparatorChar)
            {
                pasta = pasta.Substring(0, pasta.Length - 1);
            }
            try
            {
                try
                {
                    scope = new ActivityScope(StringResources.DecodeString(-1158645987));
                    Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
                    object ToInitialize = Activator.CreateInstance(t);
                    object oPasta = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
                    string pasta1 = oPasta as string;
                    if (pasta1 != null && pasta1.Length > 0 && pasta1[pasta1.Length - 1] == Path.DirectorySeparatorChar)
                        pasta1 = pasta1.Substring(0, pasta1.Length - 1);
                    if (String.Compare(pasta, pasta1, true) != 0)
                    {
                        t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                        object[] args = new object[1];
                        args[0] = pasta;
                        t.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, ToInitialize, args);
                    }

                    object collection = t.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, ToInitialize, null);
                    object oret = t.InvokeMember(StringResources.DecodeString(-1158645966), BindingFlags.InvokeMethod, null, collection, new object[] { name });
                    // The decoded instance method runs before the result is cast, so it still runs
                    // when the cast then fails.
                    t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    retorno = (bool)oret;
                }
                catch (Exception ex)
                {
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158645987), ex);
                }
            }
            finally
            {
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
        }
        return retorno;
    }

    /// <summary>
    /// Reads the series stored for name in folder pasta into a MetricsData. It finds the item,
    /// reads its count, allocates seven arrays of that length, and lets one COM method fill them by
    /// reference. Returns null when the folder is missing, the count is zero or less, or any step
    /// fails.
    /// </summary>
    internal static MetricsData LoadChartData(string name, string pasta)
    {
        Diagnostics.LogInfo(StringResources.DecodeString(-1158552748));
        ActivityScope scope = null;
        MetricsData result = null;

        if (!Directory.Exists(pasta))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158646736), pasta);
            return null;
        }
        if (pasta[pasta.Length - 1] == Path.DirectorySeparatorChar)
        {
            pasta = pasta.Substring(0, pasta.Length - 1);
        }

        try
        {
            try
            {
                scope = new ActivityScope(StringResources.DecodeString(-1158645911));
                Type t = Type.GetTypeFromProgID(StringResources.DecodeString(-1158646567));
                object ToInitialize = Activator.CreateInstance(t);
                object oPasta = t.InvokeMember(StringResources.DecodeString(-1158646544), BindingFlags.GetProperty, null, ToInitialize, null);
                string pasta1 = oPasta as string;
                if (pasta1 != null && pasta1.Length > 0 && pasta1[pasta1.Length - 1] == Path.DirectorySeparatorChar)
                    pasta1 = pasta1.Substring(0, pasta1.Length - 1);
                if (String.Compare(pasta, pasta1, true) != 0)
                {
                    t.InvokeMember(StringResources.DecodeString(-1158646555), BindingFlags.InvokeMethod, null, ToInitialize, null);
                    object[] pathArgs = new object[1];
                    pathArgs[0] = pasta;
                    t.InvokeMember(StringResources.DecodeString(-1158646630), BindingFlags.GetProperty, null, ToInitialize, pathArgs);
                }

                object collection = t.InvokeMember(StringResources.DecodeString(-1158646108), BindingFlags.GetProperty, null, ToInitialize, null);
                object item = t.InvokeMember(StringResources.DecodeString(-1158645929), BindingFlags.GetProperty, null, collection, new object[] { name });
                object data = t.InvokeMember(StringResources.DecodeString(-1158645923), BindingFlags.GetProperty, null, item, null);
                object countValue = t.InvokeMember(StringResources.DecodeString(-1158645940), BindingFlags.GetProperty, null, data, null);
                // The count is parsed from its string form; a non-numeric value throws
                // FormatException, which is caught below, so the method returns null.
                long count = long.Parse(countValue.ToString());
                if (count <= 0L)
                {
                    // Returning here still runs the finally block, so the scope is disposed.
                    return result;
                }

                // The arrays are sized by a long; a count too large for an array throws, is
                // caught, and gives null.
                DateTime[] dates = new DateTime[count];
                float[] channel4 = new float[count];
                float[] channel1 = new float[count];
                float[] channel2 = new float[count];
                float[] channel3 = new float[count];
                int[] counts = new int[count];
                int[] offsets = new int[count];

                // Argument positions are: 0 count, 1 dates, 2 to 4 channel1 to channel3, 5
                // channel4, 6 counts, 7 offsets. channel4 is allocated before channel1 but is
                // passed last of the four.
                object[] args = new object[8];
                args[0] = count;
                // VariantWrapper makes each array travel as a VARIANT, so the COM method can hand
                // it back by reference.
                args[1] = new VariantWrapper(dates);
                args[2] = new VariantWrapper(channel1);
                args[3] = new VariantWrapper(channel2);
                args[4] = new VariantWrapper(channel3);
                args[5] = new VariantWrapper(channel4);
                args[6] = new VariantWrapper(counts);
                args[7] = new VariantWrapper(offsets);

                // The modifier marks positions 1 to 7 as by-reference and leaves the count by
                // value; without it, arrays written by the COM method would not come back in args.
                ParameterModifier modifier = new ParameterModifier(8);
                modifier[0] = false;
                modifier[1] = true;
                modifier[2] = true;
                modifier[3] = true;
                modifier[4] = true;
                modifier[5] = true;
                modifier[6] = true;
                modifier[7] = true;
                ParameterModifier[] modifiers = new ParameterModifier[] { modifier };

                t.InvokeMember(StringResources.DecodeString(-1158645896), BindingFlags.InvokeMethod, null, data, args, modifiers, null, null);

                // The arrays are read back from args rather than from the locals, since the call
                // may store new arrays in those slots; an unexpected element type makes the cast
                // throw, and the catch turns that into null.
                dates = (DateTime[])args[1];
                channel1 = (float[])args[2];
                channel2 = (float[])args[3];
                channel3 = (float[])args[4];
                channel4 = (float[])args[5];
                counts = (int[])args[6];
                offsets = (int[])args[7];

                // result is assigned only after every cast succeeds, so a failure never returns a
                // half-filled object.
                result = new MetricsData();
                result.title = name;
                result.timestamps = dates;
                result.channel1 = channel1;
                result.channel2 = channel2;
                result.channel3 = channel3;
                result.channel4 = channel4;
                result.offsets = offsets;
                result.counts = counts;
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158645911), ex);
            }
        }
        finally
        {
            if (scope != null)
            {
                scope.Dispose();
            }
        }
        return result;
    }
}
