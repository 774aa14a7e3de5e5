/*
 * Turns streaming ticks into fixed-length price bars and hands them to a ZenraNixExporter, which
 * writes them under a configured output directory. Dispatch feeds each tick into a BarPeriod and
 * folds the finished bars into a per-symbol IntradayItem cache. A background loop started by
 * SetGlobalVars flushes changed items to the exporter every three seconds. The instance itself is
 * the lock shared by the tick path, the flush loop and reconfiguration. A configuration change
 * tears everything down with DoDispose and then rebuilds it with SetGlobalVars, in that order, on
 * a thread-pool thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;

internal sealed class DataFromFT : EventReporter
{
    /// <summary>
    /// Background flush thread. The loop clears this field when it exits, and DoDispose polls for
    /// that.
    /// </summary>
    private WorkerThread _thisThread = null;
    /// <summary>
    /// Exporter for the current directory and bar length. Null means not configured; SetGlobalVars
    /// disposes and replaces it.
    /// </summary>
    private ZenraNixExporter _parent = null;
    private string _outputDirectory = null;
    private ListenerState _feedState;
    /// <summary>
    /// True while the flush loop is writing; the tick path checks it and skips ticks during that
    /// window.
    /// </summary>
    private bool _writingData = false;
    private bool _specialExtendedHours = false;
    private bool _exportEnabled = false;
    private bool _refreshChart = false;
    /// <summary>
    /// Groups ticks into bars of _barMinutes * 60 and is replaced on each reconfiguration.
    /// </summary>
    private BarPeriod _timeBasedTicks = null;
    private ManualResetEvent _mreWriteEvent = new ManualResetEvent(false);
    /// <summary>
    /// Maps each symbol to an IntradayItem holding the latest bar for every symbol seen since the
    /// last reconfiguration.
    /// </summary>
    private Hashtable _htSymbols = new Hashtable();
    /// <summary>
    /// Snapshots of bars that were replaced by a newer timestamp before they were flushed; the
    /// flush loop writes these ahead of the current items.
    /// </summary>
    private List<IntradayItem> _pendingItems = new List<IntradayItem>();
    private int _barMinutes = 1;

    internal DataFromFT()
    {
        SetGlobalVars();
    }

    public override object Dispatch(UiLayer action, int internalIdentifier, object incomingObj, object optionalObj)
    {
        object outgoing = null;

        switch (action)
        {
            case UiLayer.TickData:
                // we need to add this data to our cache,  and process whatever is left over
                ScanResult tick = optionalObj as ScanResult;
                // Ticks are dropped unless the instance is fully configured, running, not
                // mid-write and export is enabled. _parent and _timeBasedTicks are read again
                // inside the lock because a restart can null them between the checks.
                if (tick != null && _parent != null && _timeBasedTicks != null && _feedState == ListenerState.Running && !_writingData && _exportEnabled)
                {
                    lock (this)
                    {
                        // A local copy, so the same BarPeriod is used for all three calls even if
                        // a restart swaps the field.
                        BarPeriod timeBasedTicks = _timeBasedTicks;
                        if (_parent != null && timeBasedTicks != null)
                        {
                            timeBasedTicks.AddStreamingData(tick);
                            // Only bars the BarPeriod treats as complete come back. ProcessTrash
                            // afterwards drops them so the next tick does not return them again.
                            List<PriceBar> tmpList = timeBasedTicks.ProcessReturnEligableData();

                            // publish this data.
                            ProcessIncomingData(tmpList);

                            // call this to clear out what we have already handled
                            timeBasedTicks.ProcessTrash();

                            _mreWriteEvent.Set();
                        }
                    }
                }
                break;

            case UiLayer.Backfill:
                List<SecurityRecord> incomingData = optionalObj as List<SecurityRecord>;
                if (incomingData != null && _parent != null && _timeBasedTicks != null && _feedState == ListenerState.Running)
                {
                    // Backfill rows are regrouped with 60 against the current market time and
                    // replace the exporter's daily data wholesale. Unlike the tick path, this path
                    // takes no lock.
                    List<SecurityRecord> outgoingData = BarPeriod.ConvertToOMCommon(60, _timeBasedTicks.CurrentMarketTime(), incomingData);
                    _parent.ReplaceDailyDataGrouped(outgoingData);
                }
                break;

            case UiLayer.ConfigChange:
                bool exportEnabled = CredentialStore.LoadToggleFourteen();
                bool refreshChart = CredentialStore.LoadToggleFifteen();
                int barMinutes = CredentialStore.LoadLimit();
                string outputDirectory = CredentialStore.LoadTextNine();
                // Builds the same path as SetGlobalVars so the comparison below compares like with
                // like. With 5-minute bars, a directory D becomes D\5, and it is created now even
                // if no restart follows.
                if (barMinutes != 1)
                {
                    outputDirectory = outputDirectory + @"\" + barMinutes.ToString();
                    if (!Directory.Exists(outputDirectory))
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }
                }
                // Only a real change restarts. The restart runs off the caller's thread because
                // DoDispose can block for about 31 seconds.
                if (outputDirectory != _outputDirectory || exportEnabled != _exportEnabled || refreshChart != _refreshChart || barMinutes != _barMinutes)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Restart));
                }
                break;

            case UiLayer.Dispose:
                DoDispose();
                break;

            default:
                break;
        }
        return outgoing;
    }

    /// <summary>
    /// Order matters: the old flush loop must be told to stop before SetGlobalVars reads the
    /// settings and sets the state back to Running.
    /// </summary>
    private void Restart(object state)
    {
        DoDispose();
        SetGlobalVars();
    }

    /// <summary>
    /// Merges finished bars into the per-symbol cache. If a symbol already has an unflushed bar and
    /// the new bar has a different timestamp, the old bar is deep-copied into _pendingItems first
    /// so it still gets written. New symbols are registered with the exporter under a key cut to 14
    /// characters; a 20-character symbol keeps its first 14, while the cache keeps the full symbol.
    /// </summary>
    private void ProcessIncomingData(List<PriceBar> list)
    {
        IntradayItem item;
        string trimKey;
        foreach (PriceBar incomingData in list)
        {
            item = null;

            // decide if we already have this security in the system or not.
            if (_htSymbols.ContainsKey(incomingData.Symbol))
            {
                // we have already been here
                item = _htSymbols[incomingData.Symbol] as IntradayItem;

                // A snapshot is taken only if the previous bar was never flushed and this bar
                // starts a new period. Bars with the same timestamp simply overwrite it.
                if (item.IsUpdated() && incomingData.Timestamp.Ticks != item.GetLastTicks())
                {
                    _pendingItems.Add(item.DeepCopy());
                }
            }
            else
            {
                item = new IntradayItem();
                _htSymbols.Add(incomingData.Symbol, item);
                item.SetSymbol(incomingData.Symbol.ToString());
                item.SetName(incomingData.Label.ToString());

                // before we add a new one,  make sure the key is not too long
                trimKey = incomingData.Symbol;
                if (trimKey.Length > 14)
                {
                    trimKey = trimKey.Substring(0, 14);
                }
                _parent.AddSecurity(trimKey, incomingData.Label);
            }

            // always update these regardless
            item.SetHigh(incomingData.High);
            item.SetOpen(incomingData.Open);
            item.SetLow(incomingData.Low);
            item.SetClose(incomingData.Close);
            item.SetVolume(incomingData.Volume);
            item.SetUpdated(true);

            // A negative average is treated as absent and leaves the previous value in place.
            if (incomingData.Average >= 0f)
            {
                item.SetAverage(incomingData.Average);
            }

            // The timestamp fields change only on a new period, which keeps the timestamp
            // comparison in the snapshot check meaningful for the next bar.
            if (item.GetLastTicks() != incomingData.Timestamp.Ticks)
            {
                item.SetLastTicks(incomingData.Timestamp.Ticks);
                item.SetDateTime(incomingData.Timestamp);
            }
        }
    }

    /// <summary>
    /// Loads the settings and rebuilds the exporter, the bar grouping and the cache. An empty or
    /// missing directory leaves the instance UnInitialized with no exporter, so every Dispatch
    /// branch that needs one is skipped.
    /// </summary>
    private void SetGlobalVars()
    {
        string outputDirectory = CredentialStore.LoadTextNine();
        _specialExtendedHours = CredentialStore.LoadToggleTwo();
        _exportEnabled = CredentialStore.LoadToggleFourteen();
        _refreshChart = CredentialStore.LoadToggleFifteen();
        _barMinutes = CredentialStore.LoadLimit();

        _timeBasedTicks = null;

        if (string.IsNullOrEmpty(outputDirectory) || !Directory.Exists(outputDirectory))
        {
            lock (this)
            {
                _parent = null;
            }
            _feedState = ListenerState.UnInitialized;
            return;
        }

        lock (this)
        {
            if (_parent != null)
            {
                // The old exporter is disposed and cleared under the same lock that the tick path
                // and the flush loop take.
                _parent.Dispose();
                _parent = null;
            }
        }
        // Cleared so that each symbol counts as new again and is registered with the new exporter
        // through AddSecurity.
        _htSymbols.Clear();

        DataFromFT me;
        Monitor.Enter(me = this);
        try
        {
            if (_barMinutes != 1)
            {
                outputDirectory = outputDirectory + @"\" + _barMinutes.ToString();

                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }
            }
            _outputDirectory = outputDirectory;
            _parent = new ZenraNixExporter(_outputDirectory, _barMinutes);
            // Bar length is passed as _barMinutes * 60; for example, 5 minutes gives 300.
            _timeBasedTicks = new BarPeriod(_barMinutes * 60);
            // Running is set before the thread check. If the last DoDispose gave up waiting,
            // _thisThread is still set, so no second loop starts, and the old loop carries on now
            // that the state is no longer ShuttingDown.
            _feedState = ListenerState.Running;

            if (_thisThread == null)
            {
                _thisThread = WorkerThread.Start(new WorkerThread.TaskCallback(ProcessIncomingData));
            }
            _mreWriteEvent.Reset();
        }
        finally
        {
            Monitor.Exit(me);
        }
    }

    /// <summary>
    /// Flush loop on the worker thread. It polls every 3 seconds until _feedState becomes
    /// ShuttingDown.
    /// </summary>
    private void ProcessIncomingData()
    {
        try
        {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158640025));
            _mreWriteEvent.Set();
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158647772), _feedState);

            while (_feedState != ListenerState.ShuttingDown)
            {
                if (_parent != null && _exportEnabled)
                {
                    try
                    {
                        List<IntradayItem> writeTradeList = new List<IntradayItem>();

                        Monitor.Enter(this);
                        try
                        {
                            // Superseded snapshots are written first, so earlier periods reach the
                            // exporter before the current bar of the same symbol.
                            _parent.UpdateIntradayBars(_pendingItems);
                            _pendingItems.Clear();

                            foreach (IntradayItem item in _htSymbols.Values)
                            {
                                if (item.IsUpdated())
                                {
                                    writeTradeList.Add(item);
                                    // The flag is cleared as the item is queued, so a bar is
                                    // written once unless a later tick updates it again.
                                    item.SetUpdated(false);
                                }
                            }

                            // Set and cleared while the lock is held, so the tick path sees it
                            // only between cycles or after a failure.
                            _writingData = true;
                            // decide whether we need to write this cycle
                            if (writeTradeList.Count > 0)
                            {
                                _parent.UpdateIntradayBars(writeTradeList);
                                if (_refreshChart)
                                {
                                    _parent.RefreshChart();
                                }
                            }
                            _writingData = false;
                        }
                        finally
                        {
                            Monitor.Exit(this);
                        }

                        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158640115), writeTradeList.Count);
                    }
                    catch (Exception exc)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158640088), exc);
                        if (exc.InnerException != null)
                        {
                            Diagnostics.LogException(exc.InnerException);
                        }
                        // When a write throws, the try block exits without resetting _writingData,
                        // so it is cleared here. Without this, every later tick would be skipped.
                        Monitor.Enter(this);
                        try
                        {
                            _writingData = false;
                        }
                        finally
                        {
                            Monitor.Exit(this);
                        }
                    }
                }
                Thread.Sleep(3000);
            }

            // Clearing this lets the wait loop in DoDispose finish.
            _thisThread = null;
        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158640088), exc);
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158639882), _feedState);
    }

    /// <summary>
    /// Tells the flush loop to stop and waits for it. It returns at once if already shutting down;
    /// otherwise it polls _thisThread once a second and gives up after 31 polls, about 31 seconds.
    /// The exporter is not disposed here; SetGlobalVars does that on restart.
    /// </summary>
    public void DoDispose()
    {
        Diagnostics.Log(TraceCategory.Info, "DoDispose");
        if (_feedState == ListenerState.ShuttingDown)
        {
            return;
        }

        // Decide that this plugin needs to be shut down.
        _feedState = ListenerState.ShuttingDown;

        int count = 0;
        while (_thisThread != null)
        {
            Diagnostics.Log(TraceCategory.Error, "DoDispose: starting loop to make sure threaded items are closed");
            _mreWriteEvent.Set();
            _feedState = ListenerState.ShuttingDown;   // just add this again to make sure we still are dead.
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
