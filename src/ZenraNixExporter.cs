/*
 * Writes quote records into a chart data directory through two MLWriterClass writers, and installs
 * the writer's support component when registering the library fails. The constructor maps a minute
 * count to an INTERVAL and then calls Install, which registers the library, creates both writers
 * and makes sure the directory exists. Install leaves _mlWriter2 holding the directory open until
 * Dispose. Each write method takes lock(this), opens the directory on _mlWriter1, and opens or
 * creates the security named by the first 14 characters of the symbol. It then writes and closes
 * the directory again in a finally block. Dates and times are packed into integers built from
 * digit strings, and EnsureSecurity creates missing securities with a time range taken from a
 * trading calendar.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System.Reflection;

using METALIBLib;
using System.Diagnostics;
using System.Security.Principal;

/// <summary>
/// Writer for Zenranix. 
/// </summary>
sealed class ZenraNixExporter : IDisposable
{
    /// <summary>
    /// Folder passed to every OpenDirectory and CreateDirectory call. It is set once in the
    /// constructor, before Install reads it.
    /// </summary>
    private string directory;

    /// <summary>
    /// Writer used by every write method. Each call opens the directory at its start and closes it
    /// in a finally block, so this writer holds no open directory between calls.
    /// </summary>
    private MLWriterClass _mlWriter1;

    /// <summary>
    /// Opened on the directory in Install and closed only in Dispose. No other member calls it.
    /// </summary>
    private MLWriterClass _mlWriter2;

    /// <summary>
    /// True while a write method holds the directory open on _mlWriter1. Only the IntradayItem
    /// overload of UpdateIntradayBars reads it. That overload checks it before taking the lock and
    /// drops its whole batch when it is set, rather than waiting.
    /// </summary>
    private bool writerInUse = false;

    /// <summary>
    /// Bar interval used to check, open and create securities. It is chosen once in the
    /// constructor.
    /// </summary>
    INTERVAL _interval = INTERVAL.INTRADAY_1_MINUTE;


    #region constructor, installation, destructor
    /// <summary>
    /// Constructor.
    /// </summary>
    internal ZenraNixExporter(string directory, int interval)
    {
        this.directory = directory;


        // Only the minute counts 1, 2, 3, 5, 6, 10, 15, 20, 30 and 60 have a matching INTERVAL.
        // Any other value, for example 4 or 45, falls through to the 1-minute default without any
        // message.
        switch (interval)
        {
            case (1):
                _interval = INTERVAL.INTRADAY_1_MINUTE;
                break;
            case (2):
                _interval = INTERVAL.INTRADAY_2_MINUTE;
                break;
            case (3):
                _interval = INTERVAL.INTRADAY_3_MINUTE;
                break;
            case (5):
                _interval = INTERVAL.INTRADAY_5_MINUTE;
                break;
            case (6):
                _interval = INTERVAL.INTRADAY_6_MINUTE;
                break;
            case (10):
                _interval = INTERVAL.INTRADAY_10_MINUTE;
                break;
            case (15):
                _interval = INTERVAL.INTRADAY_15_MINUTE;
                break;
            case (20):
                _interval = INTERVAL.INTRADAY_20_MINUTE;
                break;
            case (30):
                _interval = INTERVAL.INTRADAY_30_MINUTE;
                break;
            case (60):
                _interval = INTERVAL.INTRADAY_60_MINUTE;
                break;
            default:
                _interval = INTERVAL.INTRADAY_1_MINUTE;
                break;
        }
        // Install has to run before any write method because it creates both writer instances. It
        // is called last so that directory and _interval are already set.
        Install();
    }

    /// <summary>
    /// Registers the library and then builds fresh writers. Calling it again, as the SecurityRecord
    /// overload of UpdateIntradayBars does after a failure, replaces both writer fields with new
    /// instances.
    /// </summary>
    private void Install()
    {
        //add registration information
        try
        {
            // Entries 0 and 1 are read, so GetRequestKeys must return at least two keys. With
            // fewer, the index throws and control passes to the fallback in the catch block.
            string[] registration = LicenseManager.GetRequestKeys();
            MelroRa.Zenranix.MLRegistrationClass reg = new MelroRa.Zenranix.MLRegistrationClass();
            reg.SetRegistrationInfo(registration[0], registration[1]);
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158582000), ex);
            // When the product code is 65, the component install is skipped. For any other code
            // RegisterComponent is tried, and any exception it throws is swallowed so the fallback
            // registration below still runs.
            if (LicenseManager.ProductCode != 65)
            {
                try
                {
                    RegisterComponent();
                }
                catch { };
            }

            // This second registration uses two fixed decoded strings. It runs whenever the first
            // attempt threw, whatever RegisterComponent returned.
            MelroRa.Zenranix.MLRegistrationClass mlreg1 = new MelroRa.Zenranix.MLRegistrationClass();
            mlreg1.SetRegistrationInfo(StringResources.DecodeString(-1158626862), StringResources.DecodeString(-1158626870));
        }

        _mlWriter1 = new MLWriterClass();
        _mlWriter2 = new MLWriterClass();

        // An exception from OpenDirectory is taken to mean the folder is missing, and
        // CreateDirectory is called instead. A failure of CreateDirectory is not caught here; it
        // leaves Install after the finally block has run.
        try
        {
            try
            {
                _mlWriter1.OpenDirectory(directory);
            }
            catch
            {
                _mlWriter1.CreateDirectory(directory);
            }
        }
        finally
        {
            // The finally block runs even when creating the folder failed. _mlWriter2 keeps the
            // directory open until Dispose, while _mlWriter1 closes it so that each write call can
            // reopen it.
            _mlWriter2.OpenDirectory(directory);
            _mlWriter1.CloseDirectory();
        }
    }
    
    #endregion




    /// <summary>
    /// Copies the support file from the program folder into the system directory and runs the setup commands for it.
    /// </summary>
    /// <returns>True if the last setup command succeeded.</returns>
    internal bool RegisterComponent()
    {
        // result stays false on every path except a zero exit code from the second started
        // process.
        bool result = false;
        WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);

        // When both the 64-bit check and the WOW64 check pass, the work goes to
        // InstallSupportSlow64, which uses a different target folder and repeats the administrator
        // check. The administrator flag computed here is not used on that path.
        bool isOsWin2k = PathProvider.IsOsMinimumWin2KFamilyAt64Bit();
        bool runsAtWow64 = PathProvider.Wow64Mode();

        if(isOsWin2k)
        {
            if(runsAtWow64)
            {
                return InstallSupportSlow64();
            }
        }


        // Without administrator rights, only a message box is shown and false is returned. Nothing
        // is copied or started.
        if (hasAdministrativeRight == false)
        {
            MessageBox.Show(StringResources.DecodeString(-1158582005));
        }
        else
        {
            // CodeBase is a URI, so GetDirectoryName yields a path with a "file:\" prefix. For
            // example, "file:\C:\App" becomes "C:\App" once the 6 characters are cut. The prefix
            // check ignores case because the path is lower-cased first.
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if(path.ToLower().StartsWith(@"file:\"))
            {
                path = path.Substring(6);
            }
            string source = System.IO.Path.Combine(path, StringResources.DecodeString(-1158581838));
            // If the support file is not next to the assembly, the user sees a message, a warning
            // with the full source path is logged, and false is returned.
            if (!System.IO.File.Exists(source))
            {
                MessageBox.Show(StringResources.DecodeString(-1158581856));
                Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158581755), source);
            }
            else
            {
                // The file is copied into the system directory under the same decoded name,
                // overwriting any existing copy.
                string destination = System.Environment.SystemDirectory;
                destination = System.IO.Path.Combine(destination, StringResources.DecodeString(-1158581838));
                try
                {
                    System.IO.File.Copy(source, destination, true);
                }
                catch (Exception ex)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158581700));
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158581519), ex);
                }


                // The first command gets the source path in the program folder and starts through
                // the shell with the decoded verb. The call blocks until the process ends, and its
                // exit code is not checked.
                string cmd = StringResources.DecodeString(-1158581525);
                string args = StringResources.DecodeString(-1158581608) + source;
                ProcessStartInfo psi = new ProcessStartInfo(cmd, args);
                psi.UseShellExecute = true;
                psi.Verb = StringResources.DecodeString(-1158581621);

                Process p = Process.Start(psi);   //don't worry, this program (themselves) is installing the stuff for zenranix
                p.WaitForExit();

                // The second command gets the destination path. Only this process's exit code
                // decides the return value.
                cmd = StringResources.DecodeString(-1158581525);
                args = StringResources.DecodeString(-1158581577) + destination;
                psi = new ProcessStartInfo(cmd, args);
                psi.RedirectStandardError = false;
                psi.RedirectStandardOutput = false;
                p = Process.Start(psi);   //don't worry, this program (themselves) is installing the stuff for zenranix
                p.WaitForExit();

                if (p.ExitCode != 0)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158581571));
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Follows the same steps as RegisterComponent, but places the file in a folder beside the
    /// system directory and takes the command from that folder.
    /// </summary>
    private bool InstallSupportSlow64()
    {
        bool result = false;
        
        
        WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);

        bool isOsWin2k = PathProvider.IsOsMinimumWin2KFamilyAt64Bit();
        bool runsAtWow64 = PathProvider.Wow64Mode();

        // As in RegisterComponent, a caller without administrator rights only gets a message and a
        // false result.
        if (hasAdministrativeRight == false)
        {
            MessageBox.Show(StringResources.DecodeString(-1158582005));
        }
        else
        {
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            if (path.ToLower().StartsWith(@"file:\"))
            {
                path = path.Substring(6);
            }
            string source = System.IO.Path.Combine(path, StringResources.DecodeString(-1158581838));
            // A missing source file shows a different decoded message than in RegisterComponent,
            // logs the same warning with the path, and returns false.
            if (!System.IO.File.Exists(source))
            {
                MessageBox.Show(StringResources.DecodeString(-1158581411));
                Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158581755), source);
            }
            else
            {
                // The target folder is the parent of the system directory joined with a decoded
                // folder name. For example, a system directory of C:\Windows\System32 gives the
                // parent C:\Windows.
                string folder = System.Environment.SystemDirectory;
                string destination = null;
                folder = System.IO.Path.GetDirectoryName(folder);
                folder = System.IO.Path.Combine(folder, StringResources.DecodeString(-1158581472));
                destination = System.IO.Path.Combine(folder, StringResources.DecodeString(-1158581838));

                // A copy failure is logged with its own message, and execution continues with the
                // commands.
                try
                {
                    System.IO.File.Copy(source, destination, true);
                }
                catch (Exception ex)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158581295));
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158581519), ex);
                }

                // Unlike RegisterComponent, the command path is built inside the target folder,
                // and both processes start through the shell with the same verb.
                string cmd = System.IO.Path.Combine(folder, StringResources.DecodeString(-1158581525));
                string args = StringResources.DecodeString(-1158581608) + source;
                ProcessStartInfo psi = new ProcessStartInfo(cmd, args);
                psi.UseShellExecute = true;
                psi.Verb = StringResources.DecodeString(-1158581621);
                psi.RedirectStandardError = false;
                psi.RedirectStandardOutput = false;
                Process p = Process.Start(psi);   //don't worry, this program (themselves) is installing the stuff for zenranix
                p.WaitForExit();




                // Only the arguments change for the second run; the command path from the first
                // run is reused.
                args = StringResources.DecodeString(-1158581577) + destination;
                psi = new ProcessStartInfo(cmd, args);
                psi.UseShellExecute = true;
                psi.Verb = StringResources.DecodeString(-1158581621);
                psi.RedirectStandardError = false;
                psi.RedirectStandardOutput = false;
                p = Process.Start(psi);   //don't worry, this program (themselves) is installing the stuff for zenranix
                p.WaitForExit();



                // As in RegisterComponent, only the second process's exit code counts.
                if (p.ExitCode != 0)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158581571));
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }
        return result;
    }


    #region change functionality
    /// <summary>
    /// Datafeeding for ZenraNix. Write a block of intraday items to their securities.
    /// </summary>
    internal void UpdateIntradayBars(List<IntradayItem> quotes)
    {
        // The decoded message logged here is also the tag used for the exceptions logged inside
        // the loop.
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158581051));

        // Null or empty input, and any batch that arrives while writerInUse is set, are skipped
        // without writing anything. The closing log line still runs.
        if (quotes != null && quotes.Count != 0 && !writerInUse)
        {
            string symbol;

            // The lock is taken after the flag check. Monitor locks are reentrant on the same
            // thread, so the lock inside EnsureSecurity does not block this call.
            lock (this)
            {
                try
                {
                    try
                    {
                        // If opening the directory throws, the empty catch below ends the batch
                        // without logging. The finally block still closes the directory and clears
                        // writerInUse.
                        _mlWriter1.OpenDirectory(directory);
                        writerInUse = true;

                        foreach (IntradayItem quote in quotes)
                        {
                            //if not finished symbol yet, open it

                            symbol = quote.GetSymbol();
                            // Symbols are cut to their first 14 characters before any lookup. Two
                            // symbols that share those 14 characters therefore write to the same
                            // security.
                            if (symbol.Length > 14)
                            {
                                symbol = symbol.Substring(0, 14);
                            }

                            try
                            {
                                try
                                {
                                    try
                                    {
                                        // An existing security is opened by name at _interval. A
                                        // missing one is created by EnsureSecurity with
                                        // noOpenDirectory set to true, so it uses the directory
                                        // already open here and leaves it open.
                                        if (_mlWriter1.get_bSymbolExistsEx2(symbol, _interval))
                                        {
                                            _mlWriter1.OpenSecurityByNameEx(symbol, PERIODICITY.INTRADAY, _interval);
                                        }
                                        else
                                        {
                                            //bSymbolExistsEx2 has been false - create a new security
                                            EnsureSecurity(symbol, quote.GetName(), _interval, true);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // When the existence check or the open throws, the
                                        // exception and the symbol are logged and creation is
                                        // tried anyway. EnsureSecurity returns early if the symbol
                                        // exists after all.
                                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158581051), ex);
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580998) + symbol);
                                        EnsureSecurity(symbol, quote.GetName(), _interval, true);
                                    }

                                    // When the bar's time has not changed since the last write, the
                                    // last record is overwritten in place instead of a new one being
                                    // appended.
                                    if (quote.GetFirstTicks() == quote.GetLastTicks())
                                    {
                                        // Passes the same eight values, in the same order, as the
                                        // append below; the price and volume values are narrowed
                                        // to float.
                                        _mlWriter1.ChangeLastPriceRecord(
                                            quote.GetDate(),
                                            quote.GetTime(),
                                            (float)quote.GetOpen(),
                                            (float)quote.GetHigh(),
                                            (float)quote.GetLow(),
                                            (float)quote.GetClose(),
                                            (float)quote.GetVolume(),
                                            quote.GetAverage()
                                            );
                                    }
                                    else
                                    {
                                        // For an item never written (DefaultTicks), any record
                                        // already at the same date and time is deleted first so the
                                        // append does not leave two. A failing delete is ignored.
                                        if (quote.GetFirstTicks() == IntradayItem.DefaultTicks)
                                        {
                                            try
                                            {
                                                // The delete runs only on an item's first write,
                                                // because after the append its first ticks no longer
                                                // equal DefaultTicks.
                                                _mlWriter1.DeleteIntradaySecRecord(quote.GetDate(), quote.GetTime());
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        _mlWriter1.AppendIntradayDataRec(
                                            quote.GetDate(),
                                            quote.GetTime(),
                                            (float)quote.GetOpen(),
                                            (float)quote.GetHigh(),
                                            (float)quote.GetLow(),
                                            (float)quote.GetClose(),
                                            (float)quote.GetVolume(),
                                            quote.GetAverage()
                                            );
                                        // Storing the time sends the next call with an unchanged
                                        // time to the ChangeLastPriceRecord branch.
                                        quote.SetFirstTicks(quote.GetLastTicks());
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure while writing one item is logged, and the loop
                                    // continues with the next item.
                                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158581051), ex);
                                }
                            }
                            finally
                            {
                                // Every item closes its security, so the next item opens its own
                                // security again, even when consecutive items share a symbol.
                                _mlWriter1.CloseSecurity();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    try
                    {
                        // A failure to close is only logged. writerInUse is cleared afterwards in
                        // either case, so later batches are not dropped.
                        _mlWriter1.CloseDirectory();
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158581100), ex);
                    }

                    writerInUse = false;
                }

            } // lock(this) end
        }

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158581088));
    }

    /// <summary>
    /// Datafeeding for ZenraNix. Write a block of quotes to the current security.
    /// </summary>
    internal void UpdateIntradayBars(List<SecurityRecord> quotes)
    {

        // Null or empty input returns before anything is logged or opened.
        if (quotes == null || quotes.Count == 0)
        {
            return;
        }
        // The log line names only the first record, together with the record count.
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580908), quotes[0].Name(), quotes.Count);

        string symbol;

        lock (this)
        {
            try
            {
                try
                {
                    // The flag is set before the directory is opened, so the IntradayItem overload
                    // drops its batches while this call runs.
                    writerInUse = true;
                    _mlWriter1.OpenDirectory(directory);

                    //if not finished symbol yet, open it

                    symbol = quotes[0].Name();
                    // Only the first record's name is read, so every record in the list is written
                    // to that one security.
                    if (symbol.Length > 14)
                    {
                        symbol = symbol.Substring(0, 14);
                    }

                    try
                    {
                        // If the open fails, the security is created through EnsureSecurity.
                        // quotes[0].Symbol() is passed as the name used for the calendar lookup,
                        // and the directory opened above is reused.
                        _mlWriter1.OpenSecurityByNameEx(symbol, PERIODICITY.INTRADAY, _interval);
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158580880), ex);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580881));
                        EnsureSecurity(symbol, quotes[0].Symbol(), _interval, true);
                    }

                    for (int n = 0; n < quotes.Count; n++)
                    {
                        SecurityRecord quote = quotes[n];

                        // Builds the date integer. For example, Volume 12, Decimals 3 and Session
                        // 4 give "120304", which parses to 120304. The first value has no padding,
                        // while the other two are padded to two digits.
                        string mlDateGuardString = string.Format("{0}{1:00}{2:00}", quote.Volume(), quote.Decimals(), quote.Session());
                        // Builds the time integer. For example, Flags 9 and Category 5 give
                        // "0905", which parses to 905; the leading zero disappears in the int.
                        string mlTi = string.Format("{0:00}{1:00}", quote.Flags(), quote.Category());

                        int mlDateGuard = 0;
                        int mlTime = 0;

                        // A record whose digit string is not a valid int, for example one beyond
                        // the int range, is logged and skipped. The remaining records are still
                        // written.
                        if (!int.TryParse(mlDateGuardString, out mlDateGuard))
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582023) + mlDateGuardString);
                            continue;
                        }

                        if (!int.TryParse(mlTi, out mlTime))
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + mlTi);
                            continue;
                        }


                        // When a point with this date and time exists, ChangePriceFieldsIntraday
                        // gets the date and the time each twice, as the start and end of a
                        // one-point range. Otherwise the record is appended, and the same values
                        // are then written again through ChangeLastPriceRecord.
                        if (_mlWriter1.get_bTimeExists(mlDateGuard, mlTime))
                        {
                            _mlWriter1.ChangePriceFieldsIntraday(mlDateGuard, mlDateGuard, mlTime, mlTime,
                                quote.Bid(),
                                quote.Ask(),
                                quote.High(),
                                quote.Low(),
                                quote.Open(),
                                quote.Close()
                                );
                        }
                        else
                        {
                            _mlWriter1.AppendIntradayDataRec(mlDateGuard, mlTime, quote.Bid(), quote.Ask(), quote.High(), quote.Low(), quote.Open(), quote.Close());
                            _mlWriter1.ChangeLastPriceRecord(mlDateGuard, mlTime, quote.Bid(), quote.Ask(), quote.High(), quote.Low(), quote.Open(), quote.Close());
                        }
                    }

                    //sort only once after a feeding round
                    _mlWriter1.Sort();

                    // The security is closed only on the success path. After an exception, only
                    // the directory close in the finally block follows.
                    _mlWriter1.CloseSecurity();
                }
                catch (Exception ex)
                {
                    // Any failure is logged, and Install runs again, replacing both writers. The
                    // finally block then calls CloseDirectory on the new _mlWriter1, and any error
                    // from that call is logged.
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158580982), ex);
                    Install();
                }
            }
            finally
            {
                try
                {
                    _mlWriter1.CloseDirectory();
                }
                catch (Exception ex)
                {
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158580959), ex);
                }

                writerInUse = false;
            }
        } // lock (this) end

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580791));
    }

    /// <summary>
    /// Replaces the stored data for every day the records cover. It sorts the records, deletes
    /// points on each of those days, appends all records that parse in one array call, and sorts
    /// the security.
    /// </summary>
    internal void ReplaceDailyData(List<SecurityRecord> quotes)
    {

        if (quotes == null || quotes.Count == 0)
        {
            return;
        }

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580908), quotes[0].Name(), quotes.Count);


        // Sorts the caller's list in place by date and time through Write. This makes the first
        // and last entries the bounds of the day range deleted below.
        quotes.Sort(Write);

        string symbol;

        try
        {
            lock (this)
            {
                try
                {
                    try
                    {
                        writerInUse = true;
                        _mlWriter1.OpenDirectory(directory);

                        // The first record's name selects the only security that is written.
                        symbol = quotes[0].Name();
                        if (symbol.Length > 14)
                        {
                            symbol = symbol.Substring(0, 14);
                        }

                        #region delete points

                        try
                        {
                            _mlWriter1.OpenSecurityByNameEx(symbol, PERIODICITY.INTRADAY, _interval);


                            // Volume, Decimals and Session serve as year, month and day. A
                            // combination that is not a valid date throws, and the catch below
                            // then tries to create the security.
                            DateTime dtStart = new DateTime(quotes[0].Volume(), quotes[0].Decimals(), quotes[0].Session());
                            DateTime dtEnd = new DateTime(quotes[quotes.Count - 1].Volume(), quotes[quotes.Count - 1].Decimals(), quotes[quotes.Count - 1].Session());
                            // One day is added so that the last record's day is included. When the
                            // first and last records fall on the same day, the loop runs once.
                            dtEnd = dtEnd.AddDays(1);

                            while (dtStart < dtEnd)
                            {
                                string al1 = string.Format("{0}{1:00}{2:00}", dtStart.Year, dtStart.Month, dtStart.Day);
                                // al2 and al3 are fixed to "0104" and "0500", which parse to 104
                                // and 500. These two values are passed with every day to
                                // DeleteIntradaySecRecordEx.
                                string al2 = string.Format("{0:00}{1:00}", 1, 4);
                                string al3 = string.Format("{0:00}{1:00}", 5, 0);


                                int k1 = 0;
                                int k2 = 0;
                                int k3 = 0;

                                // A parse failure returns from inside the lock. The finally blocks
                                // still clear writerInUse, close the directory and write the
                                // closing log line.
                                if (!int.TryParse(al1, out k1))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582023) + al1);
                                    return;
                                }

                                if (!int.TryParse(al2, out k2))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + al2);
                                    return;
                                }

                                if (!int.TryParse(al3, out k3))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + al3);
                                    return;
                                }


                                try
                                {
                                    // Days without data are skipped. A failed delete is logged,
                                    // and the loop moves on to the next day.
                                    if (_mlWriter1.get_bDateExists(k1) == true)
                                    {
                                        _mlWriter1.DeleteIntradaySecRecordEx(k1, k2, k3);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158580880), ex2);
                                }
                                dtStart = dtStart.AddDays(1);
                            }
                        
                        
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158580880), ex);
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580881));

                            // Creation reuses the directory already open on _mlWriter1, and the
                            // append below goes ahead afterwards.
                            EnsureSecurity(symbol, quotes[0].Symbol(), this._interval, true);
                        }

                        #endregion

                        // These lists are parallel: index i of each list belongs to the same
                        // record. A record is added only when both its date and its time parse.
                        ArrayList aeDates = new ArrayList();
                        ArrayList aeTimes = new ArrayList();
                        ArrayList aeOpens = new ArrayList();
                        ArrayList aeHighs = new ArrayList();
                        ArrayList aeLows = new ArrayList();
                        ArrayList alCloses = new ArrayList();
                        ArrayList alVolumes = new ArrayList();
                        ArrayList alOpenInts = new ArrayList();


                        for (int j = 0; j < quotes.Count; j++)
                        {
                            SecurityRecord quote = quotes[j];

                            string mlDateGuardString = string.Format("{0}{1:00}{2:00}", quote.Volume(), quote.Decimals(), quote.Session());
                            string mlTi = string.Format("{0:00}{1:00}", quote.Flags(), quote.Category());

                            int mlDateGuard = 0;
                            int mlTime = 0;

                            if (!int.TryParse(mlDateGuardString, out mlDateGuard))
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582023) + mlDateGuardString);
                                continue;
                            }

                            if (!int.TryParse(mlTi, out mlTime))
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + mlTi);
                                continue;
                            }

                            aeDates.Add(mlDateGuard);
                            aeTimes.Add(mlTime);
                            // Values go in the order Bid, Ask, High, Low, Open, Close into the six
                            // value lists. These fill argument positions three to eight of the
                            // array append call.
                            aeOpens.Add(quote.Bid());
                            aeHighs.Add(quote.Ask());
                            aeLows.Add(quote.High());
                            alCloses.Add(quote.Low());
                            alVolumes.Add(quote.Open());
                            alOpenInts.Add(quote.Close());
                        }


                        int iCount = aeDates.Count;

                        // When every record failed to parse, the method logs and returns without
                        // appending or sorting. The finally blocks still run.
                        if (iCount <= 0)
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580844));
                            return;
                        }


                        int[] aiDates = new int[iCount];
                        int[] aiTimes = new int[iCount];
                        float[] afOpen = new float[iCount];
                        float[] afHigh = new float[iCount];
                        float[] afLow = new float[iCount];
                        float[] afClose = new float[iCount];
                        float[] afVolume = new float[iCount];
                        float[] aiOpenInt = new float[iCount];
                        // The unboxing casts succeed only when the boxed values are exactly int
                        // and float. Any other type throws InvalidCastException, which is caught
                        // and logged by the outer handler.
                        for (int uw = 0; uw < iCount; uw++)
                        {
                            aiDates[uw] = (int)aeDates[uw];
                            aiTimes[uw] = (int)aeTimes[uw];
                            afOpen[uw] = (float)aeOpens[uw];
                            afHigh[uw] = (float)aeHighs[uw];
                            afLow[uw] = (float)aeLows[uw];
                            afClose[uw] = (float)alCloses[uw];
                            afVolume[uw] = (float)alVolumes[uw];
                            aiOpenInt[uw] = (float)alOpenInts[uw];
                        }


                        // The typed arrays are passed as System.Array references because
                        // AppendDataRecArrayEx takes its arguments by ref in that form.
                        System.Array aDates = aiDates;
                        System.Array aTimes = aiTimes;
                        System.Array aOpens = afOpen;
                        System.Array aHighs = afHigh;
                        System.Array aLows = afLow;
                        System.Array aCloses = afClose;
                        System.Array aVolumes = afVolume;
                        System.Array aOpenInts = aiOpenInt;

                        // An exception from the bulk append is swallowed without logging, and the
                        // sort after it still runs.
                        try
                        {
                            _mlWriter1.AppendDataRecArrayEx(ref aDates, ref aTimes, ref aOpens, ref aHighs, ref aLows, ref aCloses, ref aVolumes, ref aOpenInts);
                        }
                        catch { }

                        //sort only once after a feeding round
                        _mlWriter1.Sort();

                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158580982), ex);
                    }
                }
                finally
                {
                    // The flag is cleared before the close, so a failing CloseDirectory still
                    // leaves it false.
                    writerInUse = false;
                    try
                    {
                        _mlWriter1.CloseDirectory();
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158580959), ex);
                    }
                }
            } // lock (this) end
        }
        finally
        {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580791));
        }
    }



    /// <summary>
    /// Works like ReplaceDailyData, but deletion runs in its own directory session, and the records
    /// are appended in groups that share a date string.
    /// </summary>
    internal void ReplaceDailyDataGrouped(List<SecurityRecord> quotes)
    {

        if (quotes == null || quotes.Count == 0)
        {
            return;
        }

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580908), quotes[0].Name(), quotes.Count);



        quotes.Sort(Write);



        string symbol;

        try
        {
            lock (this)
            {
                // The symbol is read inside the lock, before the directory is opened. It is cut to
                // 14 characters inside the try block below.
                symbol = quotes[0].Name();

                #region delete points

                try
                {
                    try
                    {
                        writerInUse = true;
                        _mlWriter1.OpenDirectory(directory);

                        if (symbol.Length > 14)
                        {
                            symbol = symbol.Substring(0, 14);
                        }

                        try
                        {
                            _mlWriter1.OpenSecurityByNameEx(symbol, PERIODICITY.INTRADAY, this._interval);


                            // Uses the same date parts, day range and fixed 104 and 500 arguments
                            // as ReplaceDailyData. An invalid date falls into the catch that
                            // creates the security.
                            DateTime dtStart = new DateTime(quotes[0].Volume(), quotes[0].Decimals(), quotes[0].Session());
                            DateTime dtEnd = new DateTime(quotes[quotes.Count - 1].Volume(), quotes[quotes.Count - 1].Decimals(), quotes[quotes.Count - 1].Session());
                            dtEnd = dtEnd.AddDays(1);

                            while (dtStart < dtEnd)
                            {
                                string al1 = string.Format("{0}{1:00}{2:00}", dtStart.Year, dtStart.Month, dtStart.Day);
                                string al2 = string.Format("{0:00}{1:00}", 1, 4);
                                string al3 = string.Format("{0:00}{1:00}", 5, 0);


                                int k1 = 0;
                                int k2 = 0;
                                int k3 = 0;

                                if (!int.TryParse(al1, out k1))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582023) + al1);
                                    // A return here skips the append phase completely. The delete
                                    // phase's finally block still closes the directory, but
                                    // writerInUse stays set until a later write method clears it.
                                    return;
                                }

                                if (!int.TryParse(al2, out k2))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + al2);
                                    return;
                                }

                                if (!int.TryParse(al3, out k3))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + al3);
                                    return;
                                }


                                try
                                {
                                    if (_mlWriter1.get_bDateExists(k1) == true)
                                    {
                                        _mlWriter1.DeleteIntradaySecRecordEx(k1, k2, k3);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158580880), ex2);
                                }
                                dtStart = dtStart.AddDays(1);
                            }


                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158580880), ex);
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580881));
                            EnsureSecurity(symbol, quotes[0].Symbol(), this._interval, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures of the directory open, or of the security creation path, are
                        // logged. The append phase still runs.
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158580880), ex);
                    }
                }
                finally
                {
                    // This finally block always closes the directory after the delete phase. An
                    // exception from this close is not caught here, and it skips the append phase.
                    _mlWriter1.CloseDirectory();
                }

                #endregion

                try
                {
                    try
                    {
                        // The second session reopens the directory and the security. There is no
                        // EnsureSecurity fallback here, so a failed open goes to the catch below
                        // and nothing is appended.
                        _mlWriter1.OpenDirectory(directory);
                        _mlWriter1.OpenSecurityByNameEx(symbol, PERIODICITY.INTRADAY, this._interval);

                        ArrayList aeDates = new ArrayList();
                        ArrayList aeTimes = new ArrayList();
                        ArrayList aeOpens = new ArrayList();
                        ArrayList aeHighs = new ArrayList();
                        ArrayList aeLows = new ArrayList();
                        ArrayList alCloses = new ArrayList();
                        ArrayList alVolumes = new ArrayList();
                        ArrayList alOpenInts = new ArrayList();


                        for (int j = 0; j < quotes.Count; j++)
                        {
                            SecurityRecord quote = quotes[j];

                            string mlDateGuardString = string.Format("{0}{1:00}{2:00}", quote.Volume(), quote.Decimals(), quote.Session());
                            string mlTi = string.Format("{0:00}{1:00}", quote.Flags(), quote.Category());

                            int mlDateGuard = 0;
                            int mlTime = 0;

                            if (!int.TryParse(mlDateGuardString, out mlDateGuard))
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582023) + mlDateGuardString);
                                continue;
                            }

                            if (!int.TryParse(mlTi, out mlTime))
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582123) + mlTi);
                                continue;
                            }

                            aeDates.Add(mlDateGuard);
                            aeTimes.Add(mlTime);
                            aeOpens.Add(quote.Bid());
                            aeHighs.Add(quote.Ask());
                            aeLows.Add(quote.High());
                            alCloses.Add(quote.Low());
                            alVolumes.Add(quote.Open());
                            alOpenInts.Add(quote.Close());

                            // The last record is compared with an empty string, so its group is
                            // always flushed.
                            string mlDateGuardStringNext = null;
                            if (j + 1 >= quotes.Count)
                            {
                                mlDateGuardStringNext = string.Empty;
                            }
                            else
                            {
                                SecurityRecord quote2 = quotes[j + 1];
                                mlDateGuardStringNext = string.Format("{0}{1:00}{2:00}", quote2.Volume(), quote2.Decimals(), quote2.Session());
                            }



                            // A group ends when the next record's date string differs. For sorted
                            // dates A, A, B, the first flush carries two records and the second
                            // carries one. A record that fails to parse skips this check, so if it
                            // was the last record of its day, that day's records stay in the lists
                            // and join the next flush.
                            if (mlDateGuardStringNext != mlDateGuardString)
                            {

                                int iCount2 = aeDates.Count;

                                if (iCount2 <= 0)
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580844));
                                    return;
                                }


                                int[] aiDates = new int[iCount2];
                                int[] aiTimes = new int[iCount2];
                                float[] afOpen = new float[iCount2];
                                float[] afHigh = new float[iCount2];
                                float[] afLow = new float[iCount2];
                                float[] afClose = new float[iCount2];
                                float[] afVolume = new float[iCount2];
                                float[] aiOpenInt = new float[iCount2];
                                for (int uw = 0; uw < iCount2; uw++)
                                {
                                    aiDates[uw] = (int)aeDates[uw];
                                    aiTimes[uw] = (int)aeTimes[uw];
                                    afOpen[uw] = (float)aeOpens[uw];
                                    afHigh[uw] = (float)aeHighs[uw];
                                    afLow[uw] = (float)aeLows[uw];
                                    afClose[uw] = (float)alCloses[uw];
                                    afVolume[uw] = (float)alVolumes[uw];
                                    aiOpenInt[uw] = (float)alOpenInts[uw];
                                }


                                System.Array aDates = aiDates;
                                System.Array aTimes = aiTimes;
                                System.Array aOpens = afOpen;
                                System.Array aHighs = afHigh;
                                System.Array aLows = afLow;
                                System.Array aCloses = afClose;
                                System.Array aVolumes = afVolume;
                                System.Array aOpenInts = aiOpenInt;

                                try
                                {
                                    // A failed group append is logged under a fixed tag, and the
                                    // remaining groups are still written.
                                    _mlWriter1.AppendDataRecArrayEx(ref aDates, ref aTimes, ref aOpens, ref aHighs, ref aLows, ref aCloses, ref aVolumes, ref aOpenInts);
                                }
                                catch (Exception ex)
                                {
                                    Diagnostics.LogMessageException("WriteQuotesSingleDate", ex);
                                }

                                // New lists start the next group, so no record is appended twice.
                                aeDates = new ArrayList();
                                aeTimes = new ArrayList();
                                aeOpens = new ArrayList();
                                aeHighs = new ArrayList();
                                aeLows = new ArrayList();
                                alCloses = new ArrayList();
                                alVolumes = new ArrayList();
                                alOpenInts = new ArrayList();

                            }
                        }

                        // The security is sorted once, after all groups have been appended.
                        _mlWriter1.Sort();
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158580982), ex);
                    }
                }
                finally
                {
                    // Clears the flag that was set at the start of the delete phase, after both
                    // sessions have ended.
                    writerInUse = false;
                    try
                    {
                        _mlWriter1.CloseDirectory();
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158580959), ex);
                    }

                }
            } // lock (this) end
        }
        finally
        {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580791));
        }
    }
    #endregion



    /// <summary>
    /// Creates the security at the configured interval if it is missing. The directory is opened
    /// and closed by EnsureSecurity itself.
    /// </summary>
    internal void AddSecurity(string symbol, string extendedName)
    {
        EnsureSecurity(symbol, extendedName, this._interval, false);
    }

    /// <summary>
    /// Creates an intraday security unless one with this symbol and interval already exists. When
    /// noOpenDirectory is true, the caller must already have the directory open on _mlWriter1, and
    /// it is left open. Errors are logged and not rethrown.
    /// </summary>
    internal void EnsureSecurity(string symbol, string extendedName, INTERVAL interval, bool noOpenDirectory)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580653));
        Calendar calendar;
        string st1, st2;
        int si1, si2, si3, si4;
        int iStartTime;
        int iStopTime;
        try
        {
            // Callers that already hold the lock re-enter it without blocking, because Monitor
            // locks are reentrant on the same thread.
            lock (this)
            {
                try
                {
                    if (!noOpenDirectory)
                    {
                        _mlWriter1.OpenDirectory(directory);
                    }
                    // For an existing security the method returns at once. The finally block still
                    // closes the directory if this call opened it.
                    if (_mlWriter1.get_bSymbolExistsEx2(symbol, interval))
                    {
                        return;
                    }

                    // The calendar is chosen by extendedName. Its trading session start and end
                    // minutes set the security's time range.
                    calendar = CalendarFactory.GetCalendar(extendedName);

                    si1 = calendar.GetTradingSession().StartMinute();
                    si2 = calendar.GetTradingSession().EndMinute();

                    // Converts minutes to HHMM. A start of 570 gives 9 hours and 30 minutes,
                    // "0930", which parses to 930. An end of 960 gives 16 and 0, "1600", which
                    // parses to 1600.
                    si3 = si1 / 60;
                    si4 = si2 / 60;

                    si1 -= si3 * 60;
                    si2 -= si4 * 60;

                    st1 = string.Format("{0:00}{1:00}", si3, si1);
                    st2 = string.Format("{0:00}{1:00}", si4, si2);

                    iStartTime = 0;
                    iStopTime = 0;
                    if (!int.TryParse(st1, out iStartTime))
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580657) + st1);
                        return;
                    }
                    if (!int.TryParse(st2, out iStopTime))
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158580626) + st2);
                        return;
                    }
                    // The symbol is passed as both name arguments; extendedName is used only for
                    // the calendar lookup.
                    _mlWriter1.AppendIntradaySecurity(symbol, symbol, interval, iStartTime, iStopTime);
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so callers carry on and try to write
                    // to the security anyway.
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158580721), ex);
                }
                finally
                {
                    if (!noOpenDirectory)
                    {
                        try
                        {
                            _mlWriter1.CloseDirectory();
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158580959), ex);
                        }
                    }
                }
            }
        }
        finally
        {
            // The closing log line is written on every path, including the early returns.
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158580699));
        }
    }
    /// <summary>
    /// Call zenranix API to Update. Use at end of feeding loop.
    /// </summary>
    internal void RefreshChart()
    {
        // Calls UpdateChart on _mlWriter1 without taking the lock or opening the directory.
        _mlWriter1.UpdateChart();
    }



    /// <summary>
    /// Compares two records by their date and time.
    /// </summary>
    private int Write(SecurityRecord left, SecurityRecord right)
    {
        // Comparison used by List.Sort in both replace methods. A null record sorts before any
        // non-null record, and two nulls compare as equal.
        try
        {
            if (left == null && right == null)
            {
                return 0;
            }
            if (left == null)
            {
                return -1;
            }
            if (right == null)
            {
                return 1;
            }


            // Volume, Decimals, Session, Flags, Category and Exchange serve as year, month, day,
            // hour, minute and second. For example, the parts (12, 3, 4, 9, 5, 0) sort before (12,
            // 3, 4, 9, 6, 0).
            DateTime one = new DateTime(left.Volume(), left.Decimals(), left.Session(), left.Flags(), left.Category(), left.Exchange());
            DateTime two = new DateTime(right.Volume(), right.Decimals(), right.Session(), right.Flags(), right.Category(), right.Exchange());

            long oneSeconds = one.Ticks;
            long twoSeconds = two.Ticks;

            if (oneSeconds < twoSeconds)
            {
                return -1;
            }
            else if (oneSeconds == twoSeconds)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        catch (Exception ex)
        {

            // When either record's parts do not form a valid DateTime, both records are logged and
            // the pair compares as equal.
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158615548), ex);
            Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158615491), left, right);
        }
        return 0;
    }

    #region idisposoable
    /// <summary>
    /// Handle the data streams.
    /// </summary>
    public void Dispose()
    {
        // Closes only the directory that _mlWriter2 has held since Install. _mlWriter1 closes its
        // directory at the end of each write call.
        _mlWriter2.CloseDirectory();
    }
    #endregion



}
