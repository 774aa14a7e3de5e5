/*
 * Collects quote ticks into price bars keyed by symbol and timestamp, then exports them
 * periodically by writing them to a temporary file and running an external executable on it.
 * Dispatch fills the bar dictionary under the instance lock, and ProcessDataThread drains it every
 * _iWriteFileFreq seconds. WriteRecords serialises the bars and waits for the process to finish.
 * Backfill rows skip the dictionary and are written at once with a separate argument template.
 * SetGlobalVars decides from the stored settings whether the worker runs at all.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;

internal sealed class DocAquireImpl : EventReporter
{
    /// <summary>
    /// Worker running ProcessDataThread. It is cleared when the loop ends, and DoDispose waits for
    /// that.
    /// </summary>
    private WorkerThread _threadedProcess = null;
    private string _outputDirectory = null;
    private TimerState _feedState;
    private bool _specialExtendedHours;
    private bool _exportEnabled;
    /// <summary>
    /// Path of the export executable, set once from PathProvider's root on the first SetGlobalVars
    /// call.
    /// </summary>
    private string _outgoingFileName;

    /// <summary>
    /// Pending bars keyed by symbol name plus timestamp ticks; each write cycle drains and clears
    /// it.
    /// </summary>
    private Dictionary<string, PriceBar2> _htSymbols = new Dictionary<string, PriceBar2>();

    /// <summary>
    /// Seconds between write cycles; for example, 3 gives a 3000 ms sleep.
    /// </summary>
    private int _iWriteFileFreq = 3;
    /// <summary>
    /// Command-line templates. The {CFGDIR} placeholder is filled once, and a second placeholder is
    /// replaced with the temp file path on every write.
    /// </summary>
    private string _updateArguments = StringResources.DecodeString(-1158639947);
    private string _backfillArguments = StringResources.DecodeString(-1158639801);

    #region Initilization Core
    internal DocAquireImpl()
    {
        SetGlobalVars();
    }
    #endregion Initilization Core

    public override object Dispatch(UiLayer action, int internalIdentifier, object incomingObj, object optionalObj)
    {
        object outgoing = null;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158639853), action);

        switch (action)
        {
            case UiLayer.TickData:
                ScanResult scan = optionalObj as ScanResult;
                // TryEnter does not wait. Ticks that arrive while a write holds the lock,
                // including the wait for the export process, are dropped rather than blocking the
                // caller.
                if (_feedState == TimerState.Running && Monitor.TryEnter(this))
                {
                    try
                    {
                        // A null scan or a failing quote ends the loop for this tick. The error is
                        // logged and bars already stored stay.
                        try
                        {
                            foreach (QuoteRecord quote in scan.GetResults())
                            {
                                PriceBar2 bar = null;
                                // There is one entry per symbol and timestamp. A later quote with
                                // the same key updates that bar; a new timestamp adds a separate
                                // bar.
                                string key = quote.GetName() + quote.GetTimestamp().Ticks.ToString();
                                if (_htSymbols.ContainsKey(key))
                                {
                                    bar = _htSymbols[key];
                                }
                                // CreateBar can return null when the quote is filtered out and no
                                // bar existed yet. The null is stored, and WriteRecords skips it.
                                bar = CreateBar(quote, bar);
                                if (_htSymbols.ContainsKey(key))
                                {
                                    _htSymbols[key] = bar;
                                }
                                else
                                {
                                    _htSymbols.Add(key, bar);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158639814), exc);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(this);
                    }
                }
                break;

            case UiLayer.Backfill:
                List<SecurityRecord> incomingData = optionalObj as List<SecurityRecord>;
                if (incomingData == null)
                {
                    Diagnostics.Log(TraceCategory.Error, "BF : Recieved something other than a List<mmTickData>:");
                }
                else
                {
                    List<PriceBar2> bars = new List<PriceBar2>();
                    for (int i = 0; i < incomingData.Count; i++)
                    {
                        PriceBar2 bar = CreateBar(incomingData[i]);
                        bars.Add(bar);
                    }
                    // Backfill is written on the caller's thread with the backfill template,
                    // whatever the _feedState.
                    WriteRecords(bars, true);
                }
                break;

            case UiLayer.ConfigChange:
                SetGlobalVars();
                break;

            case UiLayer.Dispose:
                DoDispose();
                break;

            default:
                break;
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158639677));
        return outgoing;
    }

    /// <summary>
    /// Updates or creates a bar from a quote, or returns the existing bar unchanged when the quote
    /// is filtered out. A quote passes if its price moved, its delta is nonzero, it is flagged, or
    /// extended hours are on. It must also have a positive current price and a year of 2010 or
    /// later. A new bar's symbol is cut to 14 characters. Open is taken from the close price, and
    /// the adjustment is set to 0 only when the ratio is non-negative.
    /// </summary>
    private PriceBar2 CreateBar(QuoteRecord quote, PriceBar2 existing)
    {
        PriceBar2 bar = existing;
        if (quote.GetCurrentPrice() != quote.GetPreviousPrice() || quote.GetDelta() != 0f || _specialExtendedHours || quote.IsFlagged())
        {
            if (!(quote.GetCurrentPrice() <= 0f))
            {
                if (quote.GetTimestamp().Year < 2010)
                {
                    Diagnostics.LogInfo(StringResources.DecodeString(-1158639641), quote.GetTimestamp());
                }
                else
                {
                    if (bar == null)
                    {
                        bar = new PriceBar2();
                        bar.SetSymbol(quote.GetName().ToString());
                        bar.SetName(quote.GetCode().ToString());
                        string symbol = bar.GetSymbol();
                        if (symbol.Length > 14)
                        {
                            symbol = symbol.Substring(0, 14);
                        }
                        bar.SetSymbol(symbol);
                    }
                    bar.SetHigh(quote.GetHighPrice());
                    bar.SetOpen(quote.GetClosePrice());
                    bar.SetLow(quote.GetLowPrice());
                    bar.SetClose(quote.GetClosePrice());
                    bar.SetVolume(quote.GetVolume());
                    bar.SetDate(quote.GetTimestamp());
                    if (quote.GetRatio() >= 0f)
                    {
                        bar.SetAdjustment(0f);
                    }
                }
            }
        }
        return bar;
    }

    /// <summary>
    /// Builds a bar from a backfill record with a fixed mapping. Name becomes the symbol (cut to 14
    /// characters) and Symbol becomes the name. Ask, Bid, High, Low and Open feed high, open, low,
    /// close and volume. Volume, Decimals, Session, Flags and Category form the year, month, day,
    /// hour and minute, with seconds at 0. Out-of-range values make the DateTime constructor throw,
    /// and nothing in Dispatch catches that on this path.
    /// </summary>
    private PriceBar2 CreateBar(SecurityRecord record)
    {
        PriceBar2 bar = new PriceBar2();
        bar.SetSymbol(record.Name().ToString());
        bar.SetName(record.Symbol().ToString());
        string symbol = bar.GetSymbol();
        if (symbol.Length > 14)
        {
            symbol = symbol.Substring(0, 14);
        }
        bar.SetSymbol(symbol);
        bar.SetHigh(record.Ask());
        bar.SetOpen(record.Bid());
        bar.SetLow(record.High());
        bar.SetClose(record.Low());
        bar.SetVolume(record.Open());
        if (record.Close() >= 0f)
        {
            bar.SetAdjustment(0f);
        }
        bar.SetDate(new DateTime((int)record.Volume(), (int)record.Decimals(), (int)record.Session(), (int)record.Flags(), (int)record.Category(), 0));
        return bar;
    }

    /// <summary>
    /// Re-reads the settings and starts or stops the worker to match them.
    /// </summary>
    private void SetGlobalVars()
    {
        string outputDirectory = CredentialStore.LoadTextNine();
        _specialExtendedHours = CredentialStore.LoadToggleTwo();
        _exportEnabled = CredentialStore.LoadToggleFourteen();
        _iWriteFileFreq = CredentialStore.LoadDurationMinutes();

        // Runs only while the executable path is unset. The {CFGDIR} placeholders are therefore
        // filled from the directory configured at the first call, and later directory changes do
        // not reach them.
        if (string.IsNullOrEmpty(_outgoingFileName))
        {
            string bindir = PathProvider.GetRoot();
            _outgoingFileName = Path.Combine(bindir, "LordaTia.exe");

            _updateArguments = _updateArguments.Replace("{CFGDIR}", outputDirectory);
            _backfillArguments = _backfillArguments.Replace("{CFGDIR}", outputDirectory);
        }

        // With no executable, the method returns before touching the state, so a running worker
        // keeps running.
        if (!File.Exists(_outgoingFileName))
        {
            Diagnostics.Log(TraceCategory.Error, "DocAquire output process does not exist: ");
            return;
        }

        // A missing directory or disabled export stops a running worker and leaves the instance
        // UnInitialized, and Dispatch then drops ticks.
        if (string.IsNullOrEmpty(outputDirectory) || !Directory.Exists(outputDirectory) || !_exportEnabled)
        {
            if (_feedState == TimerState.Running)
            {
                DoDispose();
            }
            _feedState = TimerState.UnInitialized;
            return;
        }

        // A running worker is stopped first. DoDispose sets ShuttingDown, and the state is set
        // back to Running below.
        if (_outputDirectory != null && _outputDirectory.Length > 0 && Directory.Exists(_outputDirectory) && _feedState == TimerState.Running)
        {
            DoDispose();
        }

        DocAquireImpl me;
        Monitor.Enter(me = this);
        try
        {
            _outputDirectory = outputDirectory;
            _feedState = TimerState.Running;

            // If DoDispose gave up waiting, the old thread is still recorded here. No second
            // thread starts, and the old loop carries on once the state is Running again.
            if (_threadedProcess == null)
            {
                _threadedProcess = WorkerThread.Start(new WorkerThread.TaskCallback(ProcessDataThread));
            }
        }
        finally
        {
            Monitor.Exit(me);
        }
    }

    /// <summary>
    /// Write loop. When bars are pending, it copies them out and clears the dictionary under the
    /// lock, then calls WriteRecords, which takes the lock again for the whole export. It ends when
    /// _feedState is ShuttingDown and then clears _threadedProcess.
    /// </summary>
    private void ProcessDataThread()
    {
        try
        {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158647777));
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158647772), _feedState);

            while (_feedState != TimerState.ShuttingDown)
            {
                try
                {
                    // Count is read without the lock as a cheap check; the real snapshot is taken
                    // inside the lock.
                    if (_htSymbols.Count > 0)
                    {
                        List<PriceBar2> bars = new List<PriceBar2>();
                        lock (this)
                        {
                            try
                            {
                                foreach (PriceBar2 bar in _htSymbols.Values)
                                {
                                    bars.Add(bar);
                                }
                                _htSymbols.Clear();
                            }
                            catch (Exception exc)
                            {
                                Diagnostics.LogMessageException(StringResources.DecodeString(-1158640088), exc);
                                if (exc.InnerException != null)
                                {
                                    Diagnostics.LogException(exc.InnerException);
                                }
                            }
                        }
                        WriteRecords(bars, false);
                        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158582179));
                    }
                    // An exception before this line skips the sleep, so the next cycle starts
                    // immediately.
                    Thread.Sleep(_iWriteFileFreq * 1000);
                }
                catch (Exception exc)
                {
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158582154), exc);
                }
            }
            _threadedProcess = null;
        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158640088), exc);
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158639882), _feedState);
    }

    /// <summary>
    /// Writes each non-null bar's ToString, followed by a separator, to a new temp file. It puts
    /// that file's path into the update or backfill template, then runs the executable hidden and
    /// without the shell, blocking until it exits. A nonzero exit code or a start failure is
    /// logged, and the bars are not retried. Null or empty input does nothing.
    /// </summary>
    private void WriteRecords(List<PriceBar2> bars, bool backfill)
    {
        StringBuilder builder = new StringBuilder();
        string arguments = null;
        if (bars == null || bars.Count == 0)
        {
            return;
        }

        lock (this)
        {
            foreach (PriceBar2 bar in bars)
            {
                if (bar != null)
                {
                    builder.Append(bar.ToString());
                    builder.Append(StringResources.DecodeString(-1158652114));
                }
            }

            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, builder.ToString());
            if (backfill)
            {
                arguments = _backfillArguments.Replace(StringResources.DecodeString(-1158582163), tempFile);
            }
            else
            {
                arguments = _updateArguments.Replace(StringResources.DecodeString(-1158582163), tempFile);
            }

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(_outgoingFileName, arguments);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process exporter = Process.Start(startInfo);
                // Waiting inside the lock keeps exports from overlapping and makes the TickData
                // path drop ticks until the process ends.
                exporter.WaitForExit();
                if (exporter.ExitCode != 0)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158582271), exporter.ExitCode);
                }
            }
            catch (Exception exc)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158582064), exc);
            }
        }
    }

    /// <summary>
    /// Marks the state ShuttingDown, which ends the worker loop, then polls _threadedProcess once a
    /// second and gives up after 31 polls.
    /// </summary>
    public void DoDispose()
    {
        Diagnostics.Log(TraceCategory.Info, "DoDispose");
        if (_feedState == TimerState.ShuttingDown)
        {
            return;
        }

        // Decide that this plugin needs to be shut down.
        _feedState = TimerState.ShuttingDown;

        int count = 0;
        while (_threadedProcess != null)
        {
            Diagnostics.Log(TraceCategory.Error, "DoDispose: starting loop to make sure threaded items are closed");
            _feedState = TimerState.ShuttingDown;   // just add this again to make sure we still are dead.
            System.Threading.Thread.Sleep(1000);

            count++;
            if (count > 30)
            {
                Diagnostics.Log(TraceCategory.Error, "DoDispose: Forced out of while loop");
                break;
            }
        }
        Diagnostics.Log(TraceCategory.Info, "DoDispose: Complete");
    }
}
