/*
 * Polls quote data for the saved workspace watchlist and for a world-indices list, and publishes
 * each parsed result on the message bus. Dispatch routes bus events: timer ticks go to OnTimer,
 * which counts ticks and calls RefreshQuotes once watchlistElapsed reaches refreshInterval, and
 * RefreshWorldIndices once indicesElapsed reaches indicesInterval. RefreshQuotes calls
 * RebuildQuoteTable when the minute changes or a rebuild is pending, downloads the query result to
 * a temp file and lets ParseWatchlist pair response lines with records by position. ReloadSettings
 * loads the workspace and intervals, so it runs from the constructor and again on every
 * configuration change.
 */
using System;
using System.Threading;
using System.IO;
using System.Net;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;

/// <summary>
/// Script for watchlist data
/// </summary>
internal sealed class WatchlistRefresher : EventReporter, IDisposable
{
    /// <summary>
    /// Detail query built from the watchlist symbols
    /// </summary>
    private string detailsQuery;

    /// <summary>
    /// URL to refresh watchlist
    /// </summary>
    private string watchlistUrl;

    /// <summary>
    /// URL to refresh world indices
    /// </summary>
    private string worldIndicesUrl;

    /// <summary>
    /// Refreshed watchlist
    /// </summary>
    private ScanResult watchlist;

    /// <summary>
    /// Refreshed world indices
    /// </summary>
    private ScanResult worldIndices;

    /// <summary>
    /// Saved watch list
    /// </summary>
    private List<TickerInfo> savedWatchlist = null;

    /// <summary>
    /// Current minute
    /// </summary>
    private int currentMinute = -1;

    /// <summary>
    /// Number of refreshes in progress
    /// </summary>
    private int refreshCount = 0;

    /// <summary>
    /// Whther watchlist has to be built from scratch
    /// </summary>
    private bool rebuildWatchlist = true;

    /// <summary>
    /// Interval in minutes for reloading watch list
    /// </summary>
    private int refreshInterval = 6;

    /// <summary>
    /// Current workspace
    /// </summary>
    private string currentWorkspace;

    /// <summary>
    /// Whether items are included regardless of their calendar state
    /// </summary>
    private bool includeAllItems = false;

    /// <summary>
    /// Duration for which the script hasn't refreshed
    /// </summary>
    private int watchlistElapsed = 1000;

    /// <summary>
    /// Number of items loaded when not registered
    /// </summary>
    private int unregisteredLimit = 1;

    /// <summary>
    /// Whether to show indies or normal watchlist
    /// </summary>
    private bool showIndices;

    /// <summary>
    /// Previous calendar states of the items
    /// </summary>
    private Hashtable sideStates = new Hashtable();

    /// <summary>
    /// Trading day changed
    /// </summary>
    private bool dayChanged;

    /// <summary>
    /// Nesting depth of refresh calls
    /// </summary>
    private int refreshDepth;

    /// <summary>
    /// Duration for reloading world indices
    /// </summary>
    private int indicesInterval = 3600;

    /// <summary>
    /// Duration for which the script hasn't refreshed world indices
    /// </summary>
    private int indicesElapsed;

    /// <summary>
    /// Constructor
    /// </summary>
    internal WatchlistRefresher()
    {
        // Runs before any timer tick can arrive, so savedWatchlist, the intervals and the pending
        // rebuild flag are set up before the first refresh.
        ReloadSettings();
    }

    /// <summary>
    /// A licensed provider without a live feed polls through a refresher. Every refresher serves
    /// the saved workspace watchlist; the provider only names it in the log.
    /// </summary>
    internal WatchlistRefresher(DataProvider provider) : this()
    {
        Diagnostics.Log(TraceCategory.Info, "Watchlist polling for {0}", provider);
    }

    #region IDisposable Members
    /// <summary>
    /// Callback that gets called when script gets closed . Perform all resource cleanup in this callback
    /// </summary>
    public void Dispose()
    {
    }
    #endregion

    #region IScript Members
    /// <summary>
    /// Event processor
    /// </summary>
    /// <param name="type">Event type</param>
    /// <param name="id">Client id</param>
    /// <param name="sender">Event initiator</param>
    /// <param name="arg">Event parameters</param>
    /// <returns>Returns the saved watch list when it is requested, otherwise null</returns>
    public override object Dispatch(UiLayer type, int id, object sender, object arg)
    {
        // Stays null for every event except a GetWatchlist request that gets registration info
        // back.
        object ret = null;

        switch (type)
        {
            case UiLayer.Timer:
                {
                    OnTimer();
                } break;

            case UiLayer.Refresh:
                {
                    // Pushes both tick counters past their thresholds, so the next timer tick
                    // refreshes the watchlist and the world indices, as long as the intervals are
                    // below these values (indicesInterval is 3600).
                    indicesElapsed = 100000;
                    watchlistElapsed = 10000;
                } break;

            case UiLayer.ConfigChange:
                {
                    // A configuration change reloads the workspace, which also makes the next
                    // watchlist refresh rebuild its query and the next indices refresh rebuild its
                    // list.
                    ReloadSettings();
                } break;

            case UiLayer.GetWatchlist:
                {
                    // The watchlist is handed out only when the registration request returns an
                    // AccountInfo; any other answer leaves ret null.
                    object ret0 = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null);
                    AccountInfo task = ret0 as AccountInfo;

                    if (task == null)
                    {
                        break;
                    }

                    // Hands back the same list object that LoadEntries stored, so callers see
                    // every later reload of savedWatchlist only after asking again.
                    ret = savedWatchlist;
                } break;

            case UiLayer.Dispose:
                {
                    Dispose();
                } break;
        }

        return ret;
    }

    /// <summary>
    /// Load config
    /// </summary>
    protected void ReloadSettings()
    {
        Diagnostics.Log(TraceCategory.Info, "Configuration reloaded");
        // Clearing this lets RebuildQuoteTable force one more full rebuild after the reload when
        // includeAllItems is set.
        dayChanged = false;

        // Load config
        includeAllItems = CredentialStore.LoadToggleTwo();

        // Watchlist refresh interval
        int timeoutMinutes = ConfigStore.GetTimeoutMinutes();
        // A missing or non-positive timeout falls back to 60 minutes; it is used only to validate
        // the refresh interval below.
        if (timeoutMinutes <= 0)
        {
            timeoutMinutes = 60;
        }

        // Watchlist index refresh interval
        this.refreshInterval = ConfigStore.GetIntervalMinutes();
        // The interval must be positive and divide the timeout evenly: with a timeout of 60, an
        // interval of 15 is kept, while 7 (60 % 7 = 4) or 0 is replaced by 6.
        if (this.refreshInterval <= 0 || timeoutMinutes % this.refreshInterval != 0)
        {
            this.refreshInterval = 6;
        }

        // Get default workspace
        currentWorkspace = XmlSettingsStore.ReadCurrentName();

        // Backward compatibility for avoiding existing duplicates
        if (string.IsNullOrEmpty(currentWorkspace))
        {
            // With no current workspace recorded, the first stored workspace becomes current and
            // is written back, so later reloads skip this branch.
            List<string> workspaces = XmlSettingsStore.ListNames();
            if (workspaces.Count > 0)
            {
                currentWorkspace = workspaces[0];
                XmlSettingsStore.WriteCurrentName(currentWorkspace);
            }
            else
            {
                // No workspaces existing. Create default one
                currentWorkspace = StringResources.DecodeString(-1158642740);
                // Creates the default workspace, seeds it with one sample entry and stores it as
                // current, so the next reload finds a name and does not create it again.
                XmlSettingsStore.CreateGroup(currentWorkspace);

                // Sample project
                XmlSettingsStore.AddEntry(currentWorkspace, "RELIANCE.NS", "NSE");
                XmlSettingsStore.WriteCurrentName(currentWorkspace);
            }
        }

        // Config other vars
        LoadEntries(currentWorkspace);

        // Resetting the interval and clearing the indices query makes the next world-indices
        // refresh call BuildWorldIndicesQuery again.
        indicesInterval = 3600;
        worldIndicesUrl = null;
    }

    /// <summary>
    /// Load given watchlist
    /// </summary>
    /// <param name="project"></param>
    protected void LoadEntries(string project)
    {
        // A null or empty result is replaced by a new empty list, so savedWatchlist is never null
        // after a load.
        List<TickerInfo> wl = XmlSettingsStore.ReadEntries(project);
        if (wl == null || wl.Count == 0)
        {
            wl = new List<TickerInfo>();
        }

        // Max limit
        while (wl.Count > 300)
        {
            // Entries are dropped from the front, so the last 300 are kept; a workspace of 305
            // entries loses its first 5.
            wl.RemoveAt(0);
        }

        savedWatchlist = wl;
        // Both the flag and the impossible minute -1 make the next RefreshQuotes call
        // RebuildQuoteTable, because DateTime.Minute is always 0 to 59.
        rebuildWatchlist = true;
        currentMinute = -1;
    }

    /// <summary>
    /// Build the watchlist query
    /// </summary>
    /// <returns></returns>
    protected bool RebuildQuoteTable()
    {
        // Starts as the pending rebuild request; it becomes true on a calendar change, or on the
        // first call after a reload when includeAllItems is set, and the result is returned to the
        // caller.
        bool flag = rebuildWatchlist;
        // Two query templates whose {0} is replaced by the URL-encoded, comma-joined symbol list;
        // the first is chosen when showIndices is set, the second otherwise.
        string url = "?i={0}&f=sl228b16v5mda7o4y1n:nd";
        string url2 = "?i={0}&f=sl228bv228mda7o4y1n:nd";
        string httpargs = null;

        // Update tasks
        AccountInfo task = null;
        // Repeats the registration request until an AccountInfo comes back; its enabled state
        // later decides whether the unregistered item limit applies.
        do
        {
            object ret1 = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
            task = ret1 as AccountInfo;
        } while (task == null);

        task.GetIsEnabled();

        // Get the watch tokens
        if (savedWatchlist == null || savedWatchlist.Count == 0)
        {
            // No items in watch list
            watchlist = null;
            // With nothing saved, watchlist is set to null, which makes RefreshQuotes skip the
            // download.
            rebuildWatchlist = false;
            return flag;
        }

        // Refresh time each day
        if (includeAllItems && !dayChanged)
        {
            // With includeAllItems set, the first call after ReloadSettings always rebuilds;
            // dayChanged then stays true until the next reload, so later calls rebuild only on
            // calendar changes.
            flag = true;
            dayChanged = true;
        }

        if (rebuildWatchlist)
        {
            // Clearing the stored states on a full rebuild makes every item with a calendar count
            // as new in the loop below, which sets flag.
            sideStates.Clear();
        }

        // Check if user switched sides or changed the expiry
        bool calendarState;
        // Records, for each item that has a calendar, whether it has a special session today; a
        // first sighting or a changed value sets flag so that the filtered record list is rebuilt.
        // Items without a calendar get no entry.
        foreach (TickerInfo item in savedWatchlist)
        {
            calendarState = false;
            Calendar feed = CalendarFactory.GetCalendar(item.GetDescription());
            if (feed != null)
            {
                calendarState = feed.HasSpecialSessionToday();
                if (sideStates[item.GetDescription()] == null)
                {
                    flag = true;
                    sideStates[item.GetDescription()] = calendarState;
                }
                else if (calendarState != (bool)sideStates[item.GetDescription()])
                {
                    flag = true;
                    sideStates[item.GetDescription()] = calendarState;
                }
            }
        }

        // Nothing to refresh yet
        if (flag)
        {
            // A rebuild creates new records in a new ScanResult, so values parsed into the
            // previous records are not carried over.
            watchlist =
                new ScanResult();

            watchlist
                .SetResults(new List<QuoteRecord>());

            QuoteRecord item;
            bool side;
            int count = 0;
            foreach (TickerInfo index in savedWatchlist)
            {
                item = new QuoteRecord();
                // An item with no calendar has no state and counts as closed.
                side = sideStates[index.GetDescription()] is bool && (bool)sideStates[index.GetDescription()];

                // Without includeAllItems, only items whose stored state is true get a record and
                // a query symbol, which keeps the record list and the query symbol list the same
                // length and order.
                if (includeAllItems == false && side == false)
                {
                    continue;
                }

                item.SetCode(index.GetDescription());
                item.SetName(index.GetExchange());

                // The URL-encoded comma goes before every symbol after the first, since httpargs
                // is still null until the first symbol is appended.
                if (httpargs != null)
                {
                    httpargs += "%2C";
                }

                // For an account that is not enabled, the loop stops once unregisteredLimit
                // records are built; a limit of 0 or less means no limit.
                if (task.GetIsEnabled() == false)
                {
                    // We are passed in duration for making a set of indices
                    if (unregisteredLimit > 0 && count >= unregisteredLimit)
                    {
                        break;
                    }
                }

                string exp = index.GetExchange();

                // Build future instrument name
                if (ModuleRegistry.IsKnownModule(index.GetDescription(), exp))
                {
                    // Stocks
                    exp = "%2520" + exp;
                }
                else
                {
                    // Symbols of other descriptions are adjusted by exchange: NSE symbols are cut
                    // to 9 characters and get ".NS" unless they already end with it, so
                    // "ABCDEFGHIJK" becomes "ABCDEFGHI.NS"; NIDX symbols get ".NI"; CUR symbols
                    // are only cut to 9 characters; any other description is left as it is.
                    switch (index.GetDescription())
                    {
                        case "NSE":
                            {
                                exp = (exp.Length > 9 ? exp.Substring(0, 9) : exp);
                                if (exp.EndsWith(".NS"))
                                    break;

                                exp += ".NS";
                            } break;

                        case "NIDX":
                            {
                                if (exp.EndsWith(".NI"))
                                    break;

                                exp += ".NI";

                            } break;

                        case "CUR":
                            {
                                exp = (exp.Length > 9 ? exp.Substring(0, 9) : exp);
                            } break;
                    }
                }

                // Change '&' to '%26'
                exp = exp.Replace("&", "%26");

                // Change same characters as Marketfeed does
                exp = exp.Replace("-", "%252D");

                // Add index
                httpargs += exp;

                // The record name is the uppercased symbol text mapped to its display form;
                // ParseWatchlist maps it back with MapFromDisplay to check each response line.
                item.SetName(SymbolLookup.MapToDisplay(item.GetName().ToUpper()));
                watchlist.GetResults().Add(item);
                // Counts only the records actually added, which is what the unregistered limit
                // compares against.
                count++;
            }

            if (showIndices)
            {
                watchlistUrl = url.Replace("{0}", httpargs);
            }
            else
            {
                watchlistUrl = url2.Replace("{0}", httpargs);
            }
            detailsQuery = "?i={0}&f=119b16pdd28k1t".Replace("{0}", httpargs);
        }

        // Cleared on every non-empty path, so the next call rebuilds only when flag is raised by a
        // calendar or day change.
        rebuildWatchlist = false;

        return flag;
    }

    /// <summary>
    /// Load world indices list
    /// </summary>
    private void BuildWorldIndicesQuery()
    {
        // Starts empty rather than null because the separator below depends on the loop index, not
        // on the string.
        string httpargs = string.Empty;
        string url = "?i={0}&f=sl228bv228mda7o4y1n:nd";

        // Pick up default world indices
        List<LocalizedEntry> international = FeedDataLoader.DownloadEntries();
        // The results are tagged with the world-indices source before being filled, and are
        // published through the same WatchlistRefresh event as the watchlist.
        worldIndices = new ScanResult();

        worldIndices
            .SetResults(new List<QuoteRecord>());

        worldIndices
            .SetSource(FeedDataType.WorldIndicesLTP);

        // Update tasks
        AccountInfo task = null;
        // Repeats the registration request until an AccountInfo comes back, as in
        // RebuildQuoteTable.
        do
        {
            object ret1 = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
            task = ret1 as AccountInfo;
        } while (task == null);

        // Each non-null entry adds one record and one query symbol in the same order, which
        // FillWorldIndices relies on; an account that is not enabled gets only the entries at
        // positions 0 and 1.
        for (int i = 0; i < international.Count; i++)
        {
            QuoteRecord item = new QuoteRecord();
            LocalizedEntry thisIndex = international[i];
            if (thisIndex != null)
            {
                if (task.GetIsEnabled() == false)
                {
                    // We are passed in duration for making a set of indices
                    if (i >= 2)
                    {
                        break;
                    }
                }

                if (i != 0)
                {
                    httpargs = httpargs + "%2C";
                }

                // The display value goes to the notes and the tag becomes both the record name and
                // the query symbol, with '&' encoded for the URL.
                item.SetNotes(thisIndex.DisplayValue());
                item.SetName(thisIndex.Tag());

                string exp = thisIndex.Tag();

                // Change '&' to '%26'
                exp = exp.Replace("&", "%26");

                // Add index
                httpargs = httpargs + exp;

                worldIndices.GetResults().Add(item);
            }
        }

        // Once this is set, RefreshWorldIndices reuses the query until ReloadSettings clears it.
        worldIndicesUrl = url.Replace("{0}", httpargs);
    }

    /// <summary>
    /// Refresh data
    /// </summary>
    private void OnTimer()
    {
        // Both counters count timer ticks, so refreshInterval and indicesInterval are measured in
        // ticks, not in wall-clock time.
        this.watchlistElapsed++;
        this.indicesElapsed++;

        // Don't re-enter into instrument reloading code
        if (this.refreshDepth > 2)
        {
            return;
        }

        // The counter is reset only after RefreshQuotes returns normally; on an exception it keeps
        // growing, so the next tick tries again.
        if (this.watchlistElapsed >= refreshInterval)
        {
            this.refreshDepth++;
            try
            {
                RefreshQuotes();
                this.watchlistElapsed = 0;
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException("", ex);
                throw ex;
            }
            finally
            {
                // The finally block lowers the depth even when the exception is passed on.
                this.refreshDepth--;
            }
        }

        // World indices refresh
        if (this.indicesElapsed >= this.indicesInterval)
        {
            // The counter is reset before the refresh, so a failed indices refresh waits a full
            // interval before the next try.
            this.indicesElapsed = 0;
            this.RefreshWorldIndices();
        }
    }

    protected void RefreshQuotes()
    {
        IMessagePublisher ret = null;
        Diagnostics.Log(TraceCategory.Info, "Script premier refresh loop before monitor : {0}", this.refreshCount);

        // Stop if software is not licensed
        if (LicenseGate.IsActive() == false)
        {
            // Returns before refreshCount is raised, so no matching decrement is needed on this
            // path.
            return;
        }

        // Is data refreshing already in progress?
        lock (this)
        {
            // refreshCount counts RefreshQuotes calls in progress and is decremented at the end,
            // also when the refresh throws.
            this.refreshCount++;
        }

        try
        {
            // Reload if change in minute
            DateTime now = DateTime.Now;
            // The table is rebuilt at most once per change of the minute value, or sooner when a
            // reload has flagged a rebuild.
            if (now.Minute != this.currentMinute || rebuildWatchlist == true)
            {
                lock (this)
                {
                    // Only a call that finds itself the sole refresh in progress rebuilds;
                    // overlapping calls use the table as it stands.
                    if (this.refreshCount == 1)
                    {
                        // First data download call
                        RebuildQuoteTable();
                        this.currentMinute = DateTime.Now.Minute;
                    }
                }
            }

            // A null watchlist (empty workspace) or one with no records after filtering skips the
            // download entirely.
            if (this.watchlist != null && this.watchlist.GetResults().Count > 0)
            {
                ret = WebSession2.AcquireSession(false);

                // Without a session nothing is downloaded, and the watchlist keeps its old values.
                if (ret != null)
                {
                    // The response goes to a temp file, which the finally block below deletes
                    // whether or not parsing succeeds.
                    string path = System.IO.Path.GetTempFileName();
                    try
                    {
                        // Record current refresh sequence
                        Int64 index = this.watchlist.GetStartTicks();

                        // Record the refresh time
                        this.watchlist.SetTimestamp(DateTime.Now);

                        // The order is download, parse, then publish, so listeners of
                        // WatchlistRefresh get records already updated from this response.
                        ret
                            .SendMessageWithFlag(this.watchlistUrl, "GET", path, true);

                        this.ParseWatchlist(path);

                        MessageBus.Dispatch(UiLayer.WatchlistRefresh, -1, this, this.watchlist);

                        // The start-ticks value read before the download is compared with the
                        // value after publishing; if it grew in between, this is logged, and the
                        // counter is then raised by one for this refresh.
                        if (index < this.watchlist.GetStartTicks())
                        {
                            Diagnostics.Log(TraceCategory.Info, "Refresh order is tampered with");
                        }

                        this.watchlist
                            .SetStartTicks(
                            this.watchlist.GetStartTicks() + 1);
                    }
                    catch (Exception ex)
                    {
                        // Download and parse errors are logged and not rethrown, so OnTimer still
                        // treats the refresh as done and resets its counter.
                        Diagnostics.Log(TraceCategory.Error, "", ex.Message, ex.StackTrace);
                    }
                    finally
                    {
                        // Delete the file
                        try
                        {
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogMessageException("Deleting file", ex);
                        }
                    }
                }
            }
        }
        finally
        {
            lock (this)
            {
                // Runs on every path after the increment, including exceptions, so refreshCount
                // returns to its earlier value.
                this.refreshCount--;
            }
        }
        Diagnostics.Log(TraceCategory.Info, "Script premier refresh loop after monitor : {0}", this.refreshCount);
    }

    /// <summary>
    /// Fill watch list values
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    private bool ParseWatchlist(string file)
    {
        FileStream cfile = null;
        StreamReader sr = null;
        bool flag = true;

        // Every record is deselected first; only records matched by a line of this response are
        // selected again, so a record missing from the response stays unselected.
        foreach (QuoteRecord field in this.watchlist.GetResults())
        {
            field.SetSelected(false);
        }

        try
        {
            cfile = new FileStream(file, FileMode.Open, FileAccess.Read);
            sr = new StreamReader(cfile);

            string str = null;
            // k is the record index paired with the current line; every path through the loop
            // advances it, including skipped lines, so line i always maps to record i.
            int k = 0;
            while ((str = sr.ReadLine()) != null)
            {
                try
                {
                    str = str.Trim();
                    Diagnostics.Log(TraceCategory.Info, str);

                    string[] data = str.Split(StringResources.DecodeString(-1158650266).ToCharArray());

                    if (this.showIndices == true)
                    {
                        // Indices mode needs only two fields: field 0 is read as the price and
                        // field 1 as the second value.
                        if (data == null || data.Length < 2)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Less fields than expected");
                            k++;
                            continue;
                        }
                    }
                    else
                    {
                        // Normal mode needs at least 9 fields; field 2 holds a date and field 3 a
                        // time, both possibly quoted.
                        if (data == null || data.Length < 9)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Less fields than expected");
                            k++;
                            continue;
                        }

                        string date = data[2];
                        string time = data[3];
                        date = date.Trim(' ', '\"');
                        time = time.Trim(' ', '\"');
                        string[] ds = date.Split('/');
                        if (ds.Length != 3)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Unknown date format : {0}", date);
                            k++;
                            continue;
                        }
                        int dsH = 0;
                        int dsM = 0;
                        int dsY = 0;

                        // The three date parts are passed to DateTime as year dsY, month dsH and
                        // day dsM, so the first part is used as the month and the second as the
                        // day.
                        if (int.TryParse(ds[0], out dsH) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Bad date format : {0}", date);
                            k++;
                            continue;
                        }

                        if (int.TryParse(ds[1], out dsM) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Bad date format : {0}", date);
                            k++;
                            continue;
                        }

                        if (int.TryParse(ds[2], out dsY) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Bad date format : {0}", date);
                            k++;
                            continue;
                        }

                        string[] ts = time.Split(':');
                        if (ts.Length != 2)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Unknown time format : {0}", time);
                            k++;
                            continue;
                        }
                        int tsH = 0;
                        int tsM = 0;

                        // The last two characters of the minute part are the am/pm marker:
                        // "3:45pm" gives minute "45" and marker "pm"; a minute part shorter than
                        // two characters throws and is handled by the per-line catch.
                        int l = ts[1].Length;
                        string minute = ts[1].Substring(0, l - 2);
                        string ind = ts[1].Substring(l - 2, 2);

                        if (int.TryParse(ts[0], out tsH) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Bad time format : {0}", time);
                            k++;
                            continue;
                        }
                        if (int.TryParse(minute, out tsM) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Bad time format : {0}", time);
                            k++;
                            continue;
                        }
                        // Converts to a 24-hour clock: "3:45pm" becomes 15:45, "12:10am" becomes
                        // 0:10, and "12:10pm" stays 12:10; any other marker skips the line.
                        if (string.Compare(ind, "pm", true) == 0)
                        {
                            if (tsH < 12)
                            {
                                tsH += 12;
                            }
                        }
                        else if (string.Compare(ind, "am", true) == 0)
                        {
                            if (tsH >= 12)
                            {
                                tsH -= 12;
                            }
                        }
                        else
                        {
                            Diagnostics.Log(TraceCategory.Error, "Bad time format : {0}", time);
                            k++;
                            continue;
                        }


                        // Out-of-range date or time parts make the DateTime constructor throw,
                        // which the per-line catch logs before moving to the next record.
                        DateTime dt = new DateTime(dsY, dsH, dsM, tsH, tsM, 00);
                        // The reference clock is UTC shifted by 330 minutes (5.5 hours), and a
                        // line is skipped when its day of month differs from that clock's day.
                        DateTime dtNow = DateTime.UtcNow.AddMinutes(330);
                        // Too old
                        if (dt.Day != dtNow.Day)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Data is too old : '{0}' '{1}'", date, time);
                            k++;
                            continue;
                        }
                    }

                    // A response with more lines than records makes this index throw, which the
                    // per-line catch logs.
                    QuoteRecord mField = this.watchlist.GetResults()[k];

                    string lt = null;
                    string ptl = null;
            
                    if (this.showIndices == true)
                    {
                        lt = data[0].Trim().ToLower();
                        ptl = data[1].Trim();
                    }
                    else
                    {

                        // In normal mode the price comes from field 1 and the second value from
                        // field 8.
                        lt = data[1].Trim().ToLower();
                        ptl = data[8].Trim();

                        // Check of the symbol is valid
                        string symbolname = data[0];
                        if (string.IsNullOrEmpty(symbolname) == false)
                        {
                            symbolname = symbolname.Trim('\"', '^');

                            string[] componenets = symbolname.Split('.');

                            symbolname = componenets[0];

                            string sym = SymbolLookup.MapFromDisplay(mField.GetName());

                            // The symbol is stripped of quotes and '^' and cut at the first dot,
                            // so "\"RELIANCE.NS\"" gives "RELIANCE". The line is used only if the
                            // saved entry that the record at the same position was built from
                            // starts with it.
                            if (sym.StartsWith(symbolname) == false)
                            {
                                k++;
                                continue;
                            }
                        }
                    }


                    // Parsing uses en-GB with only a decimal point and an exponent allowed, so
                    // text such as "-1.5" or "1,234.5" fails; TryParse then leaves 0, which is
                    // logged and still used below.
                    float flt = 0;
                    float fch = 0;
                    if (float.TryParse(lt, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.GetCultureInfo("en-GB"), out flt) == false)
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158640135));
                    }
                    if (float.TryParse(ptl, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.GetCultureInfo("en-GB"), out fch) == false)
                    {
                        Diagnostics.Log(TraceCategory.Error, "Not a number");
                    }

                    // A price above 100000 ends the whole parse and makes it return false; records
                    // after this one stay unselected.
                    if (flt > 100000)
                    {
                        Diagnostics.Log(TraceCategory.Error, "More than hunderd thousand. Shouldnt happen for futures");
                        k++;
                        flag = false;
                        break;
                    }

                    // With a stored price, the percent change decides: from 200 to 230 is +15,
                    // which is rejected and logged; from 200 to 150 is -25, which is accepted
                    // because only rises above 10 are refused.
                    if (mField.GetCurrentPrice() > 0)
                    {
                        //Price difference should be maximum 10%
                        double diff = (flt - mField.GetCurrentPrice()) * 100 / mField.GetCurrentPrice();
                        if (diff <= 10)
                        {
                            mField.UpdateCurrentPrice(flt);
                            mField.SetLastPrice(fch);
                        }
                        else
                        {
                            Diagnostics.Log(TraceCategory.Error, "Price difference is more than allowed : {0} {1}", mField.GetCurrentPrice(), flt);
                        }
                    }
                    else
                    {
                        // A record without a stored price takes the parsed values without the
                        // percent check.
                        mField.UpdateCurrentPrice(flt);
                        mField.SetLastPrice(fch);
                    }

                    mField.SetSelected(true);
                    k++;
                }
                catch (Exception ex)
                {
                    // Any exception within one line is logged and k still advances, so the
                    // following lines keep their pairing with records.
                    Diagnostics.Log(TraceCategory.Error, "", ex.Message, ex.StackTrace);
                    k++;
                }
            }
        }
        catch (WebException x)
        {
            // Errors opening or reading the file end the parse here and are only logged; flag
            // keeps its value.
            Diagnostics.Log(TraceCategory.Error, "", x.Message, x.StackTrace);
        }
        catch (NotSupportedException x)
        {
            Diagnostics.Log(TraceCategory.Error, "", x.Message, x.StackTrace);
        }
        catch (Exception x)
        {
            Diagnostics.Log(TraceCategory.Error, "", x.Message, x.StackTrace);
        }
        finally
        {
            // The reader and the stream are closed in the finally block, whichever way the parse
            // ends.
            if (cfile != null)
            {
                cfile.Close();
                cfile.Dispose();
            }
            if (sr != null)
            {
                sr.Dispose();
            }
        }
        return flag;
    }

    /// <summary>
    /// Refresh world indices online
    /// </summary>
    private void RefreshWorldIndices()
    {
        IMessagePublisher ret = null;
        // Without a session the method returns before the query is built or any request is made.
        ret = WebSession2.AcquireSession(false);

        if (ret == null)
        {
            return;
        }

        // The query and records are built on first use and again after ReloadSettings has cleared
        // worldIndicesUrl.
        if (this.worldIndicesUrl == null)
        {
            BuildWorldIndicesQuery();
        }

        if (this.worldIndices != null)
        {
            // An empty list, for example when the download of entries returned nothing, skips the
            // request.
            if (this.worldIndices.GetResults().Count == 0)
            {
                return;
            }

            string path = System.IO.Path.GetTempFileName();
            try
            {
                // Record the refresh time
                this.worldIndices.SetTimestamp(DateTime.Now);

                // Download, fill and publish run in this order, so the published ScanResult
                // already holds this response's values.
                ret
                    .SendMessage(this.worldIndicesUrl, "GET", path);

                this.FillWorldIndices(path);

                MessageBus.Dispatch(UiLayer.WatchlistRefresh, -1, this, this.worldIndices);

                // The start ticks are raised by one after each successful publish; errors skip
                // this and are only logged.
                this.worldIndices
                    .SetStartTicks(
                    this.worldIndices.GetStartTicks() + 1);
            }
            catch (Exception ex)
            {
                Diagnostics.Log(TraceCategory.Error, "", ex.Message, ex.StackTrace);
            }
            finally
            {
                // Delete the file
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.LogMessageException("Deleting file", ex);
                }
            }
        }
    }

    /// <summary>
    /// Fill world indices list
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    private void FillWorldIndices(string file)
    {
        FileStream cfile = null;
        StreamReader sr = null;

        try
        {
            cfile = new FileStream(file, FileMode.Open, FileAccess.Read);
            sr = new StreamReader(cfile);

            string str = null;
            int k = 0;
            while ((str = sr.ReadLine()) != null)
            {
                str = str.Trim();
                Diagnostics.Log(TraceCategory.Info, str);

                string[] data = str.Split(StringResources.DecodeString(-1158650266).ToCharArray());

                // Each line needs at least 9 fields; a short line still advances k so that later
                // lines stay paired with their records.
                if (data == null || data.Length < 9)
                {
                    Diagnostics.Log(TraceCategory.Error, "Less fields than expected");
                    k++;
                    continue;
                }

                // Records are matched by position with the symbols in the query; more lines than
                // records throws, which ends the loop through the outer catch.
                QuoteRecord mField = this.worldIndices.GetResults()[k];

                string lt = null;
                string price = null;
                string name = null;
                string chp = null;
                string chtp = null;
                string code = null;

                // Field mapping: 1 is the price, 2 the quoted name, 4 the code, and 5, 6 and 7 the
                // values stored as minimum, target and stop prices.
                lt = data[1].Trim();
                name = data[2].Trim();
                code = data[4].Trim();
                chp = data[5].Trim();
                chtp = data[6].Trim();
                price = data[7].Trim();

                float flt = 0;
                float fch = 0;
                float cchg = 0;
                float fchtp = 0;

                // These parses use the current culture, unlike ParseWatchlist, and a failed parse
                // leaves 0 in the value.
                float.TryParse(lt, out flt);
                // Drops the first and last character, the surrounding quotes; a name shorter than
                // two characters throws, and since this loop has no per-line handler, the outer
                // catch stops reading the remaining lines.
                name = name.Substring(1, name.Length - 2);

                float.TryParse(chp, out fch);
                float.TryParse(chtp, out cchg);
                float.TryParse(price, out fchtp);

                mField.UpdateCurrentPrice(flt);
                mField.SetMinPrice(fch);
                mField.SetTargetPrice(cchg);
                mField.SetStopPrice(fchtp);

                // The tag joins name and code, so a name "X" with code "Y" gives "X : Y".
                string symbol = name + " : " + code;

                mField.SetTag(symbol);
                k++;
            }
        }
        catch (WebException x)
        {
            Diagnostics.Log(TraceCategory.Error, "", x.Message, x.StackTrace);
        }
        catch (NotSupportedException x)
        {
            Diagnostics.Log(TraceCategory.Error, "", x.Message, x.StackTrace);
        }
        catch (Exception x)
        {
            Diagnostics.Log(TraceCategory.Error, "", x.Message, x.StackTrace);
        }
        finally
        {
            if (cfile != null)
            {
                cfile.Close();
                cfile.Dispose();
            }
            if (sr != null)
            {
                sr.Dispose();
            }
        }
    }
    #endregion
}
