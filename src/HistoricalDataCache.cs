/*
 * Keeps price bars per symbol in local NetSQL table files and fills them from download feeds,
 * driven by events that arrive through Dispatch. TickData quotes are appended to a per-symbol
 * table by StoreQuotes. GetHistory reads the table through LoadHistory, which may replace the
 * stored bars with a download from FetchBarsSince and queue SaveBars on the thread pool. Backfill
 * downloads a day count through FetchRecentBars. Open tables are shared through a hashtable keyed
 * by lower-cased symbol, each locked on its own object, and Close waits for the pendingSaves
 * counter to reach zero before marking the service stopped.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.IO;
using NetSQL;

/// <summary>
/// Keeps historical bars in local NetSQL tables and backfills them from the data feeds.
/// </summary>
internal sealed class HistoricalDataCache : EventReporter
{
    /// <summary>
    /// Set by the constructor and on ConfigChange. It is true when LoadTextFour returns a non-empty
    /// string and the LoadTextSix file exists, or when the LoadTextNine directory exists. Together
    /// with channelCount it decides whether TickData quotes and SaveBars writes reach the local
    /// tables: both are skipped only while this is true and channelCount is zero.
    /// </summary>
    private bool externalStoreAvailable;
    /// <summary>
    /// Last count received with the channel notification event, unboxed from param2. Zero, the
    /// starting value, turns off local writes whenever an external store is available.
    /// </summary>
    private int channelCount;
    /// <summary>
    /// Lets only one GetHistory request run LoadHistory at a time. A request that finds it set
    /// returns null at once instead of waiting. It is set under the monitor on this and cleared in
    /// a finally once LoadHistory ends.
    /// </summary>
    private bool historyBusy;
    /// <summary>
    /// SaveWorker writes bars only while this equals Running. Close moves it to Stopping, waits for
    /// pendingSaves to drain, and then sets Stopped.
    /// </summary>
    private ServiceState2 serviceState;
    /// <summary>
    /// Number of SaveWorker calls in progress. It is changed only through Interlocked and read with
    /// VolatileRead by the Close handler, which polls until it reaches zero.
    /// </summary>
    private int pendingSaves;
    /// <summary>
    /// Tickers fetched over the bus with GetWatchlist. LoadHistory downloads new bars only for
    /// symbols whose GetExchange value appears here, compared without case. When the fetch yields
    /// null the check is skipped, and every symbol may download.
    /// </summary>
    private List<TickerInfo> watchlist;
    /// <summary>
    /// Open NetSQL tables keyed by the lower-cased symbol. Lookup, add and removal happen under a
    /// lock on this hashtable. Reads and writes to a table itself happen under a lock on the table
    /// object.
    /// </summary>
    private Hashtable tables = new Hashtable();
    /// <summary>
    /// Per-quote-name PositionSample holding the last stored close, volume and timestamp, which
    /// StoreQuotes uses to skip repeats. Keys are names as received, with case kept. It is touched
    /// only from StoreQuotes, which runs under the monitor on this.
    /// </summary>
    private Hashtable lastSamples = new Hashtable();
    /// <summary>
    /// Starts true and is set again on ConfigChange, so the next LoadHistory refetches the
    /// watchlist. LoadHistory also refetches while the list is null.
    /// </summary>
    private bool watchlistDirty = true;

    /// <summary>
    /// Decides at construction whether an external store is present, with the same test the
    /// ConfigChange case repeats. Example: an empty LoadTextFour string together with an existing
    /// LoadTextNine directory still gives true.
    /// </summary>
    internal HistoricalDataCache()
    {
        string text = CredentialStore.LoadTextFour();
        string file = CredentialStore.LoadTextSix();
        if (!string.IsNullOrEmpty(text) && File.Exists(file))
        {
            this.externalStoreAvailable = true;
        }
        else
        {
            string directory = CredentialStore.LoadTextNine();
            if (Directory.Exists(directory))
            {
                this.externalStoreAvailable = true;
            }
            else
            {
                this.externalStoreAvailable = false;
            }
        }
    }

    /// <summary>
    /// Single entry point for bus events. It returns bars for Backfill and GetHistory and null for
    /// every other event. param2 carries the arguments: an object array for Backfill and
    /// GetHistory, a ScanResult for TickData, and a boxed int for the channel notification. For
    /// Backfill, id is passed to FetchRecentBars as its day count.
    /// </summary>
    public override object Dispatch(UiLayer eventType, int id, object param1, object param2)
    {
        object result = null;
        // Entry trace with the event type. The matching exit trace after the switch runs for every
        // case, including those that break early.
        Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158616255), new object[] { eventType });
        switch (eventType)
        {
            case UiLayer.Backfill:
                {
                    // Expected layout is the ticker, the bar length in seconds as a boxed uint,
                    // and optionally a list of bars already in hand. A missing array or a wrong
                    // boxed type throws here, outside any try, to the caller.
                    object[] args = param2 as object[];
                    TickerInfo ticker = args[0] as TickerInfo;
                    uint secondsPerBar = (uint)args[1];
                    if (ticker == null)
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158616214), new object[0]);
                        break;
                    }
                    // Without an active license the case ends with a null result and nothing is
                    // fetched.
                    if (!LicenseGate.IsActive())
                    {
                        break;
                    }
                    List<SecurityRecord> bars = args[2] as List<SecurityRecord>;
                    // When bars are supplied, the case only normalises them and returns; no
                    // download or lock happens. Bars shorter than one minute go through
                    // BarAggregator and secondsPerBar is raised to 60. If aggregation returns null
                    // or empty, an error is logged and that null or empty list is what the caller
                    // receives.
                    if (bars != null)
                    {
                        if (secondsPerBar < 60)
                        {
                            List<SecurityRecord> aggregated = null;
                            aggregated = BarAggregator.AggregateBars(bars);
                            secondsPerBar = 60;
                            if ((aggregated == null) || (aggregated.Count == 0))
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158616291), new object[0]);
                            }
                            bars = aggregated;
                        }
                        result = bars;
                        break;
                    }
                    // Downloads run under the monitor on this, so they serialise with each other
                    // and with TickData storing. The half-second sleep happens while the lock is
                    // held, so consecutive backfills start at least that far apart.
                    object syncRoot = this;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        Thread.Sleep(500);
                        // The ticker's description goes in as the source, its exchange as the
                        // symbol, and id as the day count. FetchRecentBars returns null at once
                        // for a count of zero or less.
                        bars = this.FetchRecentBars(ticker.GetDescription(), ticker.GetExchange(), id, secondsPerBar);
                        // One bar or fewer is reported as a failed fetch, but the list, null or
                        // not, is still returned as the result.
                        if ((bars == null) || (bars.Count <= 1))
                        {
                            MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158616278) + ticker.GetExchange());
                            MessageBus.Dispatch(UiLayer.StatusBarUpdate, -1, null, StringResources.DecodeString(-1158616278) + ticker.GetExchange());
                        }
                        else
                        {
                            MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158616127) + ticker.GetExchange() + StringResources.DecodeString(-1158660452) + bars.Count.ToString());
                        }
                        result = bars;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the fetch are logged here and leave result null. These
                        // include the one FetchRecentBars throws for bars longer than an hour. The
                        // finally releases the monitor either way.
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158616065), ex);
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                    break;
                }
            case UiLayer.TickData:
                {
                    // Quotes are dropped while an external store is available and no channel has
                    // been reported; otherwise they go to the local tables. SaveBars applies the
                    // same rule.
                    if (this.externalStoreAvailable && (this.channelCount == 0))
                    {
                        break;
                    }
                    ScanResult scan = param2 as ScanResult;
                    if (scan == null)
                    {
                        break;
                    }
                    // The monitor on this serialises quote storing with Backfill downloads. It
                    // also guards lastSamples, which StoreQuotes reads and writes.
                    object syncRoot = this;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        this.StoreQuotes(scan);
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                    break;
                }
            case UiLayer.GetHistory:
                {
                    // Arguments are source, symbol, start time and bar length. The casts throw to
                    // the caller if the boxed types differ.
                    object[] args = param2 as object[];
                    string source = args[0] as string;
                    string symbol = args[1] as string;
                    DateTime startTime = (DateTime)args[2];
                    uint secondsPerBar = (uint)args[3];
                    object syncRoot = this;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        // A second request that arrives while one is running breaks out here. The
                        // finally still releases the monitor, and result stays null, so a
                        // concurrent caller gets null rather than bars.
                        if (this.historyBusy)
                        {
                            break;
                        }
                        this.historyBusy = true;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                    // LoadHistory runs outside the monitor, so TickData and Backfill are not
                    // blocked by it. Any exception is swallowed and leaves result null, and
                    // historyBusy is cleared in every case.
                    try
                    {
                        result = this.LoadHistory(source, symbol, startTime, secondsPerBar);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.historyBusy = false;
                    }
                    break;
                }
            case UiLayer.Shutdown:
                // Disposes and forgets every open table. Later requests reopen files on demand
                // through GetTable.
                this.CloseAllTables();
                break;
            case UiLayer.Close:
                // SaveWorker increments pendingSaves before it checks the state. A worker that
                // began before this write is therefore counted and awaited, and one beginning
                // after it sees Stopping and exits. The barrier keeps the state write from moving
                // after the counter read.
                this.serviceState = ServiceState2.Stopping;
                Thread.MemoryBarrier();
                // Polls once a second and logs the count. There is no timeout, so a save that
                // never finishes keeps this handler waiting.
                while (Thread.VolatileRead(ref this.pendingSaves) > 0)
                {
                    Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158616083), new object[] { this.pendingSaves });
                    Thread.Sleep(1000);
                }
                this.serviceState = ServiceState2.Stopped;
                break;
            case UiLayer.ConfigChange:
                {
                    // Flags the watchlist for refresh and re-evaluates external store availability
                    // with the constructor's rules, since the configured text, file or directory
                    // may have changed.
                    this.watchlistDirty = true;
                    string text = CredentialStore.LoadTextFour();
                    string file = CredentialStore.LoadTextSix();
                    if (!string.IsNullOrEmpty(text) && File.Exists(file))
                    {
                        this.externalStoreAvailable = true;
                    }
                    else
                    {
                        string directory = CredentialStore.LoadTextNine();
                        if (Directory.Exists(directory))
                        {
                            this.externalStoreAvailable = true;
                        }
                        else
                        {
                            this.externalStoreAvailable = false;
                        }
                    }
                    break;
                }
            case UiLayer.MivaroAmiChannelNotification:
                // Unboxes param2 straight to int; any other payload throws to the caller.
                this.channelCount = (int)param2;
                break;
            case UiLayer.Selected:
                break;
            default:
                break;
        }
        Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158616132), new object[] { eventType });
        return result;
    }

    /// <summary>
    /// Appends each selected quote of a scan as one row to its symbol's sub-day table. Quotes with
    /// no usable price, with negative volume, or with nothing new since the last stored sample are
    /// skipped. It is called only from the TickData case, under the monitor on this.
    /// </summary>
    private void StoreQuotes(ScanResult scan)
    {
        // Column names in the order of the values array below: time ticks, the byte flag, open,
        // high, low, close and volume. SaveBars and OpenTable use the same names.
        string[] fields = new string[] { StringResources.DecodeString(-1158615996), StringResources.DecodeString(-1158615949), StringResources.DecodeString(-1158615942), StringResources.DecodeString(-1158615966), StringResources.DecodeString(-1158615958), StringResources.DecodeString(-1158617267), StringResources.DecodeString(-1158616046) };
        foreach (QuoteRecord quote in scan.GetResults())
        {
            DateTime time = quote.GetTimestamp();
            // Quotes whose close is not positive, or which are not selected, are logged and
            // skipped; no table is opened for them.
            if ((time.Year <= 0) || (quote.GetClosePrice() <= 0f) || !quote.IsSelected())
            {
                Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158616038), new object[] { quote.GetName() });
            }
            else
            {
                // Tables are cached under the lower-cased name, while lastSamples uses the name as
                // given. Two spellings therefore share a table but are deduplicated separately.
                // 60 seconds per bar puts the file in the sub-day folder of GetTablePath.
                NetSQL.Table table = this.GetTable(quote.GetName(), 60);
                // A negative volume skips the quote silently, after its table has already been
                // opened.
                if (!(quote.GetVolume() < 0f))
                {
                    PositionSample sample = null;
                    // The first quote for a name is always stored. A later quote is skipped when
                    // its timestamp equals the last stored one, or when its close is unchanged and
                    // its volume is zero or less. Example: the last close is 101.5 at 10:00:05; a
                    // new quote of 101.5 at 10:00:06 with volume 0 is skipped, while the same
                    // quote with volume 3 is stored.
                    if (!lastSamples.ContainsKey(quote.GetName()))
                    {
                        sample = new PositionSample();
                        lastSamples.Add(quote.GetName(), sample);
                    }
                    else
                    {
                        sample = (PositionSample)lastSamples[quote.GetName()];
                        if ((sample.lastSeen == quote.GetTimestamp()) || ((sample.positionX == quote.GetClosePrice()) && (quote.GetVolume() <= 0)))
                        {
                            continue;
                        }
                    }
                    // The sample is updated before the insert, so a quote whose insert fails still
                    // counts as seen, and an identical repeat is skipped.
                    sample.positionX = quote.GetClosePrice();
                    sample.positionY = quote.GetVolume();
                    sample.lastSeen = quote.GetTimestamp();
                    try
                    {
                        object syncRoot = table;
                        Monitor.Enter(syncRoot);
                        try
                        {
                            // The byte column is written as 1 here. SaveBars sets it to 0 on rows
                            // in a range it is about to overwrite, and back to 1 on rows it
                            // writes.
                            long rowId = -1;
                            object[] values = new object[] { (long)time.Ticks, (byte)1, quote.GetOpenPrice(), quote.GetHighPrice(), quote.GetLowPrice(), quote.GetClosePrice(), quote.GetVolume() };
                            table.Insert(fields, values, ref rowId);
                        }
                        finally
                        {
                            Monitor.Exit(syncRoot);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed insert drops the table from the cache and disposes it, so the
                        // next GetTable for the name reopens the file. If disposing also fails,
                        // the file is deleted, and the next open creates it empty.
                        Diagnostics.LogException(ex);
                        try
                        {
                            lock (this.tables)
                            {
                                tables.Remove(quote.GetName().ToLower());
                            }
                            table.Dispose();
                        }
                        catch (Exception disposeError)
                        {
                            Diagnostics.LogException(disposeError);
                            try
                            {
                                File.Delete(table.File);
                            }
                            catch (Exception deleteError)
                            {
                                Diagnostics.LogException(deleteError);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Downloads bars for the given number of days from the feed named by source and merges in
    /// same-day bars from a second download. It then aggregates them and tags each with the
    /// caller's symbol and source. It returns null when days is zero or less, when the account is
    /// disabled, when secondsPerBar is exactly 3600, when the feed matches no branch, or on any
    /// caught error. Bars longer than an hour throw instead.
    /// </summary>
    private List<SecurityRecord> FetchRecentBars(string source, string symbol, int days, uint secondsPerBar)
    {
        List<SecurityRecord> result = null;
        if (days > 0)
        {
            object registration = null;
            // Spins with no delay until the bus answers GetRegistrationInfo with an AccountInfo;
            // the method cannot return before that.
            while ((registration == null) || (registration as AccountInfo == null))
            {
                registration = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
            }
            if ((registration as AccountInfo).GetIsEnabled())
            {
                Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158616005), new object[0]);
                // This check sits outside the try below, so the exception reaches Dispatch, which
                // logs it.
                if (secondsPerBar > 3600)
                {
                    throw new Exception(StringResources.DecodeString(-1158615851));
                }
                Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158615814), new object[] { source, symbol, days });
                if (secondsPerBar < 3600)
                {
                    try
                    {
                        string originalSymbol = symbol;
                        string feed = source;
                        // marketNow is UTC shifted by 330 minutes, that is five and a half hours.
                        // All weekday, hour and same-day tests below use it, while the Thursday
                        // arithmetic uses local DateTime.Now.
                        DateTime marketNow = DateTime.UtcNow.AddMinutes(330);
                        List<SecurityRecord> bars = null;
                        List<SecurityRecord> extraBars = null;
                        // First feed: symbols that either carry an expiry or end in one of three
                        // decoded suffixes. Each later branch tests feed again,
                        // case-insensitively, against its own decoded name; feed itself is not
                        // reassigned.
                        if (string.Compare(feed, StringResources.DecodeString(-1158654710), true) == 0)
                        {
                            Calendar calendar = CalendarFactory.GetCalendar(StringResources.DecodeString(-1158654710));
                            string contractSymbol = null;
                            string baseSymbol = null;
                            symbol = SymbolLookup.MapFromDisplay(symbol);
                            // ParseShortDate yields an expiry string when the symbol carries one,
                            // and sets baseSymbol.
                            string expiry = ScheduleParser.ParseShortDate(symbol, out baseSymbol);
                            if (string.IsNullOrEmpty(expiry))
                            {
                                // No expiry but a suffix means a rolling contract. The last two
                                // characters are cut to form baseSymbol, and an expiry is
                                // computed. Because it is then set, the extra download later takes
                                // the contract path with contractSymbol equal to the symbol.
                                if (symbol.EndsWith(StringResources.DecodeString(-1158671898)) || symbol.EndsWith(StringResources.DecodeString(-1158671891)) || symbol.EndsWith(StringResources.DecodeString(-1158671980)))
                                {
                                    contractSymbol = symbol;
                                    if (days > 1)
                                    {
                                        // History before today is fetched only when more than one
                                        // day is asked for. For a count of 1, only the extra
                                        // download below supplies bars.
                                        bars = RecordDownloader.LoadRecordsForDaysAgo(source, symbol, secondsPerBar, days);
                                    }
                                    baseSymbol = symbol.Substring(0, symbol.Length - 2);
                                    // thursdays is indexed by month minus one, and the index wraps
                                    // to 0 at 12. Start from this month's entry and move on one
                                    // month once today is past it. Example: on 20 June with the
                                    // June entry on the 16th, index goes from 5 to 6. The first
                                    // suffix then maps to the July entry, the second to August and
                                    // the third to September.
                                    DateTime[] thursdays = ScheduleParser.FindThursdays(DateTime.Now);
                                    // Year 2000 marks no match. It survives only when none of the
                                    // three suffixes is found, and then expiry stays null.
                                    DateTime expiryDate = new DateTime(2000, 1, 1);
                                    int index = (int)(DateTime.Now.Month - 1);
                                    if (DateTime.Now.Day > thursdays[(int)(DateTime.Now.Month - 1)].Day)
                                    {
                                        index++;
                                        if (index >= 12)
                                        {
                                            index = 0;
                                        }
                                    }
                                    if (symbol.EndsWith(StringResources.DecodeString(-1158671898)))
                                    {
                                        expiryDate = thursdays[index];
                                    }
                                    else
                                    {
                                        if (symbol.EndsWith(StringResources.DecodeString(-1158671891)))
                                        {
                                            index++;
                                            if (index >= 12)
                                            {
                                                index = 0;
                                            }
                                            expiryDate = thursdays[index];
                                        }
                                        else
                                        {
                                            if (symbol.EndsWith(StringResources.DecodeString(-1158671980)))
                                            {
                                                index++;
                                                index++;
                                                if (index >= 12)
                                                {
                                                    index = 0;
                                                }
                                                expiryDate = thursdays[index];
                                            }
                                        }
                                    }
                                    if (expiryDate.Year != 2000)
                                    {
                                        // The formatted expiry is used only afterwards, to send
                                        // the extra download through contractSymbol.
                                        expiry = string.Format(StringResources.DecodeString(-1158617264), expiryDate.Day, expiryDate.Month, expiryDate.Year);
                                    }
                                    else
                                    {
                                        expiry = null;
                                    }
                                }
                                else
                                {
                                    // Plain symbols, with neither expiry nor suffix, fetch history
                                    // only for counts above one. Later they take the one-day extra
                                    // download under their own name.
                                    if (days > 1)
                                    {
                                        bars = RecordDownloader.LoadRecordsForDaysAgo(source, symbol, secondsPerBar, days);
                                    }
                                }
                            }
                            else
                            {
                                // Dated contract: the expiry must be three dash-separated
                                // integers, read as day, month and year in that order. A wrong
                                // part count or an unparsable part is logged and returns null.
                                string[] parts = expiry.Split(new char[] { '-' });
                                if (parts.Length != 3)
                                {
                                    Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672176), new object[] { expiry });
                                    return result;
                                }
                                int day = 0;
                                int month = 0;
                                int year = 0;
                                if (!int.TryParse(parts[0], out day))
                                {
                                    Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672144), new object[] { parts[0] });
                                    return result;
                                }
                                if (!int.TryParse(parts[1], out month))
                                {
                                    Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672144), new object[] { parts[1] });
                                    return result;
                                }
                                if (!int.TryParse(parts[2], out year))
                                {
                                    Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672144), new object[] { parts[2] });
                                    return result;
                                }
                                // An impossible date, such as day 31 in a 30-day month, throws
                                // here. The catch at the end logs it and the result stays null.
                                DateTime expiryDate = new DateTime(year, month, day);
                                DateTime[] thursdays = ScheduleParser.FindThursdays(DateTime.Now);
                                // Classifies the expiry as the front, second or third Thursday,
                                // starting from the same index as above; a later match overwrites
                                // an earlier one. No match is logged, reported on the console, and
                                // returns null.
                                DateCodeKind kind = DateCodeKind.FAIL;
                                int index = (int)(DateTime.Now.Month - 1);
                                if (DateTime.Now.Day > thursdays[(int)(DateTime.Now.Month - 1)].Day)
                                {
                                    index++;
                                    if (index >= 12)
                                    {
                                        index = 0;
                                    }
                                }
                                else
                                {
                                    index = (int)(DateTime.Now.Month - 1);
                                }
                                if ((expiryDate.Year == thursdays[index].Year) && (expiryDate.Month == thursdays[index].Month) && (expiryDate.Day == thursdays[index].Day))
                                {
                                    kind = DateCodeKind.FRONT;
                                }
                                index++;
                                if (index >= 12)
                                {
                                    index = 0;
                                }
                                if ((expiryDate.Year == thursdays[index].Year) && (expiryDate.Month == thursdays[index].Month) && (expiryDate.Day == thursdays[index].Day))
                                {
                                    kind = DateCodeKind.SECOND;
                                }
                                index++;
                                if (index >= 12)
                                {
                                    index = 0;
                                }
                                if ((expiryDate.Year == thursdays[index].Year) && (expiryDate.Month == thursdays[index].Month) && (expiryDate.Day == thursdays[index].Day))
                                {
                                    kind = DateCodeKind.THIRD;
                                }
                                if (kind == DateCodeKind.FAIL)
                                {
                                    Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158671916), new object[] { symbol });
                                    MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158615874) + symbol);
                                    return result;
                                }
                                // The dated symbol is rewritten as the base plus the suffix for
                                // its slot, so a dated contract's data is downloaded under the
                                // rolling name.
                                contractSymbol = baseSymbol;
                                switch (kind)
                                {
                                    case DateCodeKind.FRONT:
                                        contractSymbol = contractSymbol + StringResources.DecodeString(-1158671898);
                                        break;
                                    case DateCodeKind.SECOND:
                                        contractSymbol = contractSymbol + StringResources.DecodeString(-1158671891);
                                        break;
                                    case DateCodeKind.THIRD:
                                        contractSymbol = contractSymbol + StringResources.DecodeString(-1158671980);
                                        break;
                                }
                                if (days > 1)
                                {
                                    bars = RecordDownloader.LoadRecordsForDaysAgo(source, contractSymbol, secondsPerBar, days);
                                }
                            }
                            // From here bars is never null within this branch, so the later null
                            // tests here do not fire. An empty list is logged as an error, but
                            // processing continues.
                            if (bars == null)
                            {
                                bars = new List<SecurityRecord>();
                            }
                            extraBars = null;
                            if ((bars == null) || (bars.Count == 0))
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158615737), new object[0]);
                            }
                            // Today's bars are fetched separately when the calendar reports a
                            // special session, or on a weekday when the last downloaded bar is not
                            // dated today. The bar date is read as year from Volume(), month from
                            // Decimals() and day from Session(). Example: on a Wednesday, a last
                            // bar from Tuesday triggers the extra download, while one from
                            // Wednesday skips it.
                            if (calendar.HasSpecialSessionToday() || ((marketNow.DayOfWeek != DayOfWeek.Saturday) && (marketNow.DayOfWeek != DayOfWeek.Sunday) && ((bars == null) || (bars.Count <= 0) || (bars[bars.Count - 1].Volume() != marketNow.Year) || (bars[bars.Count - 1].Decimals() != marketNow.Month) || (bars[bars.Count - 1].Session() != marketNow.Day))))
                            {
                                // Rolling symbols carry the computed expiry, so only plain symbols
                                // take the first call, which asks for one day. Dated and rolling
                                // contracts ask for the full day count under contractSymbol.
                                if (string.IsNullOrEmpty(expiry))
                                {
                                    extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, symbol, secondsPerBar, 1);
                                }
                                else
                                {
                                    extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, contractSymbol, secondsPerBar, days);
                                }
                            }
                        }

                        // Second feed: the display symbol becomes a code through the
                        // MarketCodeCache labels. Keys and the symbol are compared
                        // case-insensitively after two decoded substrings are removed from both.
                        // The first matching key, in hashtable order, gives the code.
                        if (string.Compare(feed, StringResources.DecodeString(-1158658704), true) == 0)
                        {
                            Calendar indexCalendar = CalendarFactory.GetCalendar(StringResources.DecodeString(-1158658704));
                            symbol = SymbolLookup.MapFromDisplay(symbol);
                            string code = null;
                            Hashtable labels = MarketCodeCache.GetLabels();
                            foreach (string key in labels.Keys)
                            {
                                string strippedKey = key.Replace(StringResources.DecodeString(-1158660452), string.Empty);
                                string strippedSymbol = symbol.Replace(StringResources.DecodeString(-1158660452), string.Empty);
                                strippedKey = strippedKey.Replace(StringResources.DecodeString(-1158663346), string.Empty);
                                strippedSymbol = strippedSymbol.Replace(StringResources.DecodeString(-1158663346), string.Empty);
                                if (string.Compare(strippedKey, strippedSymbol, true) == 0)
                                {
                                    code = labels[key] as string;
                                    break;
                                }
                            }
                            // Suffix symbols with no label get a code built from the decoded feed
                            // prefix plus the symbol.
                            if (string.IsNullOrEmpty(code) && (symbol.EndsWith(StringResources.DecodeString(-1158671898)) || symbol.EndsWith(StringResources.DecodeString(-1158671891)) || symbol.EndsWith(StringResources.DecodeString(-1158671980))))
                            {
                                code = StringResources.DecodeString(-1158658704) + symbol;
                            }
                            bool weekend = false;
                            // Sunday, or Saturday from 16:00 on in marketNow, counts as weekend.
                            // On those days the extra download runs only with a special session.
                            if ((marketNow.DayOfWeek == DayOfWeek.Sunday) || ((marketNow.DayOfWeek == DayOfWeek.Saturday) && (marketNow.Hour > 15)))
                            {
                                weekend = true;
                            }
                            if (days > 1)
                            {
                                bars = RecordDownloader.LoadRecordsForDaysAgo(source, code, secondsPerBar, days);
                            }
                            if (bars == null)
                            {
                                bars = new List<SecurityRecord>();
                            }
                            extraBars = null;
                            if (indexCalendar.HasSpecialSessionToday() || !weekend)
                            {
                                // The extra download drops the first three characters of the code.
                                // A code that stayed null, or is shorter than three characters,
                                // throws here, and the outer catch leaves result null.
                                string shortCode = code.Substring(3);
                                extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, shortCode, secondsPerBar, days);
                            }
                        }

                        // Third feed: the decoded feed name is prefixed to the mapped symbol, and
                        // the same weekend rule as the second feed gates the extra download.
                        if (string.Compare(feed, StringResources.DecodeString(-1158645583), true) == 0)
                        {
                            Calendar cryptoCalendar = CalendarFactory.GetCalendar(StringResources.DecodeString(-1158645583));
                            symbol = SymbolLookup.MapFromDisplay(symbol);
                            symbol = StringResources.DecodeString(-1158645583) + symbol;
                            bool weekend = false;
                            if ((marketNow.DayOfWeek == DayOfWeek.Sunday) || ((marketNow.DayOfWeek == DayOfWeek.Saturday) && (marketNow.Hour > 15)))
                            {
                                weekend = true;
                            }
                            if (days > 1)
                            {
                                bars = RecordDownloader.LoadRecordsForDaysAgo(source, symbol, secondsPerBar, days);
                            }
                            if (bars == null)
                            {
                                bars = new List<SecurityRecord>();
                            }
                            extraBars = null;
                            if (cryptoCalendar.HasSpecialSessionToday() || !weekend)
                            {
                                extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, symbol, secondsPerBar, days);
                            }
                        }

                        // Fourth feed: the feed string as passed in, rather than the decoded name,
                        // is prefixed to the symbol, so its case is kept. Here Saturday and Sunday
                        // both count as weekend, at any hour.
                        if (string.Compare(feed, StringResources.DecodeString(-1158656139), true) == 0)
                        {
                            Calendar forexCalendar = CalendarFactory.GetCalendar(StringResources.DecodeString(-1158656139));
                            symbol = SymbolLookup.MapFromDisplay(symbol);
                            symbol = feed + symbol;
                            bool weekend = false;
                            if ((marketNow.DayOfWeek == DayOfWeek.Sunday) || (marketNow.DayOfWeek == DayOfWeek.Saturday))
                            {
                                weekend = true;
                            }
                            if (days > 1)
                            {
                                bars = RecordDownloader.LoadRecordsForDaysAgo(source, symbol, secondsPerBar, days);
                            }
                            if (bars == null)
                            {
                                bars = new List<SecurityRecord>();
                            }
                            extraBars = null;
                            if (forexCalendar.HasSpecialSessionToday() || !weekend)
                            {
                                extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, symbol, secondsPerBar, days);
                            }
                        }

                        // Fifth feed: the extra download is skipped only on Sunday, and not even
                        // then when the calendar has a special session or KeyFactory says the
                        // symbol trades on Sunday.
                        if (string.Compare(feed, StringResources.DecodeString(-1158647190), true) == 0)
                        {
                            Calendar fundCalendar = CalendarFactory.GetCalendar(StringResources.DecodeString(-1158647190));
                            symbol = SymbolLookup.MapFromDisplay(symbol);
                            symbol = feed + symbol;
                            if (days > 1)
                            {
                                bars = RecordDownloader.LoadRecordsForDaysAgo(source, symbol, secondsPerBar, days);
                            }
                            if (bars == null)
                            {
                                bars = new List<SecurityRecord>();
                            }
                            extraBars = null;
                            if (fundCalendar.HasSpecialSessionToday() || (marketNow.DayOfWeek != DayOfWeek.Sunday) || KeyFactory.TradesOnSunday(symbol))
                            {
                                extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, symbol, secondsPerBar, days);
                            }
                        }

                        if ((extraBars != null) && (extraBars.Count > 0)) // add dataspan to data from other sources
                        {
                            // An extra bar counts as missing when no downloaded bar shares its
                            // year, month, day, hour and minute, read from Volume, Decimals,
                            // Session, Flags and Category. Seconds are ignored. Each check scans
                            // the whole downloaded list.
                            List<SecurityRecord> missing = new List<SecurityRecord>();
                            foreach (SecurityRecord extra in extraBars)
                            {
                                bool found = false;
                                foreach (SecurityRecord existing in bars)
                                {
                                    if (((((existing.Volume() == extra.Volume()) && (existing.Decimals() == extra.Decimals())) && (existing.Session() == extra.Session())) && (existing.Flags() == extra.Flags())) && (existing.Category() == extra.Category()))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    missing.Add(extra);
                                }
                            }
                            //it just ads mising bars if their amount is more then 20%
                            if ((missing.Count >= (extraBars.Count / 5)) || (string.Compare(feed, StringResources.DecodeString(-1158647190), true) == 0))
                            {
                                // The threshold uses integer division. Example: 12 extra bars give
                                // a threshold of 2, so one missing bar adds nothing while three
                                // missing bars are all appended. With fewer than five extra bars
                                // the threshold is 0, so missing bars are always appended. The
                                // fifth feed appends them regardless of count.
                                foreach (SecurityRecord bar in missing)
                                {
                                    bars.Add(bar);
                                }
                            }
                        }

                        // Appended bars sit after the downloaded ones in list order before
                        // aggregation. Every resulting bar is then renamed to the symbol the
                        // caller passed in and tagged with the feed, replacing the mapped and
                        // prefixed forms used for downloading.
                        if ((bars != null) && (bars.Count > 0))
                        {
                            result = BarAggregator.AggregateBars(bars);
                        }
                        if ((result != null) && (bars.Count > 0))
                        {
                            for (int i = 0; i < result.Count; i++)
                            {
                                SecurityRecord bar = result[i];
                                bar.Name(originalSymbol);
                                bar.Symbol(feed);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158615707), ex);
                    }
                }
                // A null result here also covers a feed that matched no branch, and bars of
                // exactly 3600 seconds, which skip the download entirely.
                if (result != null)
                {
                    Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158615806), new object[] { result.Count });
                }
                else
                {
                    Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158615755), new object[0]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Like FetchRecentBars, but downloads from a start time instead of a day count; LoadHistory
    /// uses it. Only two feeds are handled, and there is no special-session test. History is
    /// downloaded only when the start is not today or the market is off hours; otherwise only the
    /// same-day extra download supplies bars. It also returns null when the start is not before
    /// marketNow.
    /// </summary>
    private List<SecurityRecord> FetchBarsSince(string source, string symbol, DateTime startTime, uint secondsPerBar)
    {
        List<SecurityRecord> result = null;
        DateTime marketNow = DateTime.UtcNow.AddMinutes(330);
        // Example: a start time one hour ahead of marketNow returns null before any bus call or
        // download.
        if (marketNow <= startTime)
        {
            return null;
        }
        object registration = null;
        while ((registration == null) || (registration as AccountInfo == null))
        {
            registration = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
        }
        if ((registration as AccountInfo).GetIsEnabled())
        {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158616005), new object[0]);
            if (secondsPerBar > 3600)
            {
                throw new Exception(StringResources.DecodeString(-1158615851));
            }
            Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158615814), new object[] { source, symbol, startTime.ToString() });
            if (secondsPerBar < 3600)
            {
                try
                {
                    string originalSymbol = symbol;
                    string feed = source;
                    List<SecurityRecord> bars = null;
                    List<SecurityRecord> extraBars = null;
                    if (string.Compare(feed, StringResources.DecodeString(-1158654710), true) == 0)
                    {
                        string contractSymbol = null;
                        string baseSymbol = null;
                        symbol = SymbolLookup.MapFromDisplay(symbol);
                        string expiry = ScheduleParser.ParseShortDate(symbol, out baseSymbol);
                        // Off hours for the first feed means a weekend day, or any time before
                        // 09:00 in marketNow.
                        bool offHours = false;
                        if ((((marketNow.DayOfWeek == DayOfWeek.Sunday) || (marketNow.DayOfWeek == DayOfWeek.Saturday)) || (marketNow.Hour < 9)))
                        {
                            offHours = true;
                        }
                        if (string.IsNullOrEmpty(expiry))
                        {
                            if (symbol.EndsWith(StringResources.DecodeString(-1158671898)) || symbol.EndsWith(StringResources.DecodeString(-1158671891)) || symbol.EndsWith(StringResources.DecodeString(-1158671980)))
                            {
                                contractSymbol = symbol;
                                // Rolling suffix symbols download from startTime regardless of the
                                // hour. They then get an expiry computed with the same Thursday
                                // stepping as in FetchRecentBars.
                                bars = RecordDownloader.LoadRecordsFromDate(source, symbol, secondsPerBar, startTime);
                                baseSymbol = symbol.Substring(0, symbol.Length - 2);
                                DateTime[] thursdays = ScheduleParser.FindThursdays(DateTime.Now);
                                DateTime expiryDate = new DateTime(2000, 1, 1);
                                int index = (int)(DateTime.Now.Month - 1);
                                if (DateTime.Now.Day > thursdays[(int)(DateTime.Now.Month - 1)].Day)
                                {
                                    index++;
                                    if (index >= 12)
                                    {
                                        index = 0;
                                    }
                                }
                                if (symbol.EndsWith(StringResources.DecodeString(-1158671898)))
                                {
                                    expiryDate = thursdays[index];
                                }
                                else
                                {
                                    if (symbol.EndsWith(StringResources.DecodeString(-1158671891)))
                                    {
                                        index++;
                                        if (index >= 12)
                                        {
                                            index = 0;
                                        }
                                        expiryDate = thursdays[index];
                                    }
                                    else
                                    {
                                        if (symbol.EndsWith(StringResources.DecodeString(-1158671980)))
                                        {
                                            index++;
                                            index++;
                                            if (index >= 12)
                                            {
                                                index = 0;
                                            }
                                            expiryDate = thursdays[index];
                                        }
                                    }
                                }
                                if (expiryDate.Year != 2000)
                                {
                                    expiry = string.Format(StringResources.DecodeString(-1158617264), expiryDate.Day, expiryDate.Month, expiryDate.Year);
                                }
                                else
                                {
                                    expiry = null;
                                }
                            }
                            else
                            {
                                // During market hours, plain symbols skip the history download
                                // when startTime falls on today's day and month, leaving the extra
                                // download to cover today.
                                if ((offHours || (startTime.Day != marketNow.Day)) || (startTime.Month != marketNow.Month))
                                {
                                    bars = RecordDownloader.LoadRecordsFromDate(source, symbol, secondsPerBar, startTime);
                                }
                            }
                        }
                        else
                        {
                            // Dated contracts follow the same parse and front, second or third
                            // classification as in FetchRecentBars, returning null on any parse
                            // failure or unmatched expiry.
                            string[] parts = expiry.Split(new char[] { '-' });
                            if (parts.Length != 3)
                            {
                                Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672176), new object[] { expiry });
                                return result;
                            }
                            int day = 0;
                            int month = 0;
                            int year = 0;
                            if (!int.TryParse(parts[0], out day))
                            {
                                Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672144), new object[] { parts[0] });
                                return result;
                            }
                            if (!int.TryParse(parts[1], out month))
                            {
                                Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672144), new object[] { parts[1] });
                                return result;
                            }
                            if (!int.TryParse(parts[2], out year))
                            {
                                Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158672144), new object[] { parts[2] });
                                return result;
                            }
                            DateTime expiryDate = new DateTime(year, month, day);
                            DateTime[] thursdays = ScheduleParser.FindThursdays(DateTime.Now);
                            DateCodeKind kind = DateCodeKind.FAIL;
                            int index = (int)(DateTime.Now.Month - 1);
                            if (DateTime.Now.Day > thursdays[(int)(DateTime.Now.Month - 1)].Day)
                            {
                                index++;
                                if (index >= 12)
                                {
                                    index = 0;
                                }
                            }
                            else
                            {
                                index = (int)(DateTime.Now.Month - 1);
                            }
                            if ((expiryDate.Year == thursdays[index].Year) && (expiryDate.Month == thursdays[index].Month) && (expiryDate.Day == thursdays[index].Day))
                            {
                                kind = DateCodeKind.FRONT;
                            }
                            index++;
                            if (index >= 12)
                            {
                                index = 0;
                            }
                            if ((expiryDate.Year == thursdays[index].Year) && (expiryDate.Month == thursdays[index].Month) && (expiryDate.Day == thursdays[index].Day))
                            {
                                kind = DateCodeKind.SECOND;
                            }
                            index++;
                            if (index >= 12)
                            {
                                index = 0;
                            }
                            if ((expiryDate.Year == thursdays[index].Year) && (expiryDate.Month == thursdays[index].Month) && (expiryDate.Day == thursdays[index].Day))
                            {
                                kind = DateCodeKind.THIRD;
                            }
                            if (kind == DateCodeKind.FAIL)
                            {
                                Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158671916), new object[] { symbol });
                                MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158615874) + symbol);
                                return result;
                            }
                            contractSymbol = baseSymbol;
                            switch (kind)
                            {
                                case DateCodeKind.FRONT:
                                    contractSymbol = contractSymbol + StringResources.DecodeString(-1158671898);
                                    break;

                                case DateCodeKind.SECOND:
                                    contractSymbol = contractSymbol + StringResources.DecodeString(-1158671891);
                                    break;

                                case DateCodeKind.THIRD:
                                    contractSymbol = contractSymbol + StringResources.DecodeString(-1158671980);
                                    break;
                            }
                            // Only the day and month of startTime are compared with marketNow; the
                            // year is not part of the test.
                            if (offHours || (startTime.Day != marketNow.Day) || (startTime.Month != marketNow.Month))
                            {
                                bars = RecordDownloader.LoadRecordsFromDate(source, contractSymbol, secondsPerBar, startTime);
                            }
                        }
                        if (bars == null)
                        {
                            bars = new List<SecurityRecord>();
                        }
                        extraBars = null;
                        if ((bars == null) || (bars.Count == 0))
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158615737), new object[0]);
                        }
                        // The extra download runs on weekdays when the last bar is not from today,
                        // with no special-session test. Plain symbols ask for one day back. Dated
                        // and rolling contracts download from startTime under contractSymbol.
                        if (((marketNow.DayOfWeek != DayOfWeek.Saturday) && (marketNow.DayOfWeek != DayOfWeek.Sunday)) && ((bars == null) || (bars.Count <= 0) || (bars[bars.Count - 1].Volume() != marketNow.Year) || (bars[bars.Count - 1].Decimals() != marketNow.Month) || (bars[bars.Count - 1].Session() != marketNow.Day)))
                        {
                            if (string.IsNullOrEmpty(expiry))
                            {
                                extraBars = RecordDownloader.LoadRecordsByKindForDaysAgo(source, symbol, secondsPerBar, 1);
                            }
                            else
                            {
                                extraBars = RecordDownloader.LoadRecordsByKindFromDate(source, contractSymbol, secondsPerBar, startTime);
                            }
                        }
                    }
                    // Second feed: the same label lookup as in FetchRecentBars. For suffix symbols
                    // with no label, contractKey becomes the first label key whose value equals
                    // the built code, compared case-insensitively, for use in the quote fallback.
                    if (string.Compare(feed, StringResources.DecodeString(-1158658704), true) == 0)
                    {
                        symbol = SymbolLookup.MapFromDisplay(symbol);
                        string code = null;
                        Hashtable labels = MarketCodeCache.GetLabels();
                        foreach (string key in labels.Keys)
                        {
                            string strippedKey = key.Replace(StringResources.DecodeString(-1158660452), string.Empty);
                            string strippedSymbol = symbol.Replace(StringResources.DecodeString(-1158660452), string.Empty);
                            strippedKey = strippedKey.Replace(StringResources.DecodeString(-1158663346), string.Empty);
                            strippedSymbol = strippedSymbol.Replace(StringResources.DecodeString(-1158663346), string.Empty);
                            if (string.Compare(strippedKey, strippedSymbol, true) == 0)
                            {
                                code = labels[key] as string;
                                break;
                            }
                        }
                        bool isContract = false;
                        string contractKey = null;
                        if (string.IsNullOrEmpty(code) && (symbol.EndsWith(StringResources.DecodeString(-1158671898)) || symbol.EndsWith(StringResources.DecodeString(-1158671891)) || symbol.EndsWith(StringResources.DecodeString(-1158671980))))
                        {
                            code = StringResources.DecodeString(-1158658704) + symbol;
                            isContract = true;
                            foreach (string key in labels.Keys)
                            {
                                string value = labels[key] as string;
                                if (string.Compare(value, code, true) == 0)
                                {
                                    contractKey = key;
                                    break;
                                }
                            }
                        }
                        bool offHours = false;
                        // Off hours here are Sunday, any hour before 10:00, or Saturday from 16:00
                        // on in marketNow. They suppress the extra download entirely.
                        if ((marketNow.DayOfWeek == DayOfWeek.Sunday) || (marketNow.Hour < 10) || ((marketNow.DayOfWeek == DayOfWeek.Saturday) && (marketNow.Hour > 15)))
                        {
                            offHours = true;
                        }
                        if ((offHours || (startTime.Day != marketNow.Day)) || (startTime.Month != marketNow.Month))
                        {
                            bars = RecordDownloader.LoadRecordsFromDate(source, code, secondsPerBar, startTime);
                        }
                        if (bars == null)
                        {
                            bars = new List<SecurityRecord>();
                        }
                        extraBars = null;
                        if (!offHours)
                        {
                            // When the extra download comes back empty, quotes cached by
                            // MarketCodeCache fill in. They are looked up by symbol, or by
                            // contractKey for built contract codes; contractKey may be null when
                            // no label value matched.
                            string shortCode = code.Substring(3);
                            extraBars = RecordDownloader.LoadRecordsByKindFromDate(source, shortCode, secondsPerBar, startTime);
                            if ((extraBars == null) || (extraBars.Count == 0))
                            {
                                if (!isContract)
                                {
                                    extraBars = MarketCodeCache.GetQuotes(symbol);
                                }
                                else
                                {
                                    extraBars = MarketCodeCache.GetQuotes(contractKey);
                                }
                            }
                        }
                    }
                    // Every extra bar that shares no year-to-minute key with the list is appended,
                    // with no proportion threshold. Matching runs against the growing list, so
                    // when two extra bars fall in the same minute, only the first is added.
                    if ((extraBars != null) && (extraBars.Count > 0))
                    {
                        foreach (SecurityRecord extra in extraBars)
                        {
                            bool found = false;
                            foreach (SecurityRecord existing in bars)
                            {
                                if (((((existing.Volume() == extra.Volume()) && (existing.Decimals() == extra.Decimals())) && (existing.Session() == extra.Session())) && (existing.Flags() == extra.Flags())) && (existing.Category() == extra.Category()))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                bars.Add(extra);
                            }
                        }
                    }
                    // Aggregation and renaming match FetchRecentBars, so result bars carry the
                    // caller's symbol and feed.
                    if ((bars != null) && (bars.Count > 0))
                    {
                        result = BarAggregator.AggregateBars(bars);
                    }
                    if ((result != null) && (bars.Count > 0))
                    {
                        for (int i = 0; i < result.Count; i++)
                        {
                            SecurityRecord bar = result[i];
                            bar.Name(originalSymbol);
                            bar.Symbol(feed);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158615707), ex);
                }
            }
            if (result != null)
            {
                Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158615806), new object[] { result.Count });
            }
            else
            {
                Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158615755), new object[0]);
            }
        }
        return result;
    }

    /// <summary>
    /// Packs the save arguments into an object array and hands them to the thread pool. The call
    /// returns before anything is written, and the caller keeps using the same list object it
    /// queued.
    /// </summary>
    private void QueueSave(string source, string symbol, List<SecurityRecord> bars, uint secondsPerBar)
    {
        object[] state = new object[4];
        state[0] = source;
        state[1] = symbol;
        state[2] = bars;
        state[3] = secondsPerBar;
        ThreadPool.QueueUserWorkItem(new WaitCallback(SaveWorker), state);
    }

    private void SaveWorker(object state)
    {
        object[] args = state as object[];
        if (args != null)
        {
            string source = args[0] as string;
            string symbol = args[1] as string;
            List<SecurityRecord> bars = args[2] as List<SecurityRecord>;
            uint secondsPerBar = (uint)args[3];
            // The counter is raised before the state check, so Close, which waits for it to reach
            // zero, cannot miss a worker that has started. Any exception from SaveBars is
            // swallowed, and the finally lowers the counter on every path, including the early
            // return.
            Interlocked.Increment(ref this.pendingSaves);
            try
            {
                if (this.serviceState != ServiceState2.Running)
                {
                    return;
                }
                this.SaveBars(source, symbol, bars, secondsPerBar);
            }
            catch
            {
            }
            finally
            {
                Interlocked.Decrement(ref this.pendingSaves);
            }
        }
    }

    /// <summary>
    /// Writes a downloaded bar list into the symbol's table. It first marks stored rows in the
    /// covered time range with byte flag 0, then overwrites flagged rows one for one and inserts
    /// the rest. Stored rows left at 0 stay in the file. It runs on a thread-pool thread through
    /// SaveWorker and locks the table object for every read and write.
    /// </summary>
    private void SaveBars(string source, string symbol, List<SecurityRecord> bars, uint secondsPerBar)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158615595), new object[0]);
        if (bars != null)
        {
            if (bars.Count != 0)
            {
                // Skipped under the same condition that makes TickData drop quotes: an external
                // store is available and no channel has been reported.
                if (!this.externalStoreAvailable || (this.channelCount != 0))
                {
                    try
                    {
                        // The earliest time starts far in the future so the first bar replaces it.
                        // Each bar's time is rebuilt from Volume, Decimals, Session, Flags,
                        // Category, Exchange and Sector as year through millisecond. An invalid
                        // combination throws to the outer catch, and nothing is written.
                        DateTime firstTime = new DateTime(2900, 1, 1);
                        DateTime lastTime = new DateTime(1900, 1, 1);
                        foreach (SecurityRecord bar in bars)
                        {
                            DateTime barTime = new DateTime(bar.Volume(), bar.Decimals(), bar.Session(), bar.Flags(), bar.Category(), bar.Exchange(), bar.Sector());
                            if (barTime < firstTime)
                            {
                                firstTime = barTime;
                            }
                            if (barTime > lastTime)
                            {
                                lastTime = barTime;
                            }
                        }
                        // The upper end is then set to 100 days after now, replacing the latest
                        // bar time. The range therefore covers every stored row from the first
                        // bar's time onward, including rows later than any bar in the list.
                        lastTime = DateTime.Now.AddDays(100);
                        long fromTicks = firstTime.Ticks;
                        long toTicks = lastTime.Ticks;
                        NetSQL.Table table = this.GetTable(symbol, secondsPerBar);
                        try
                        {
                            object syncRoot = table;
                            Monitor.Enter(syncRoot);
                            try
                            {
                                // The where clause is built from decoded fragments around the two
                                // tick values. Its update sets the byte flag to 0 on every row in
                                // that range.
                                string where = StringResources.DecodeString(-1158615559) + fromTicks.ToString() + StringResources.DecodeString(-1158615580) + toTicks.ToString();
                                string[] fields = new string[] { StringResources.DecodeString(-1158615949) };
                                object[] values = new object[] { (byte)0 };
                                table.UpdateRecord(fields, values, where);
                                NetSQL.Condition condition = new NetSQL.Condition(StringResources.DecodeString(-1158615949), (object)((byte)0), ConditionOperator.Equal);
                                // The query selects every row with flag 0, not only those just
                                // marked, so rows left at 0 by an earlier save are reused too.
                                // Rows come back in the order the table returns them.
                                List<NetSQL.Row> rows = table.Query(condition);
                                // Example: 50 bars and 30 flagged rows update the 30 rows through
                                // their id column and insert the other 20. With 30 bars and 50
                                // flagged rows, 30 rows are updated and 20 stay at flag 0.
                                int reused = Math.Min(bars.Count, rows.Count);
                                for (int i = 0; i < reused; i++)
                                {
                                    NetSQL.Row row = rows[i];
                                    SecurityRecord bar = bars[i];
                                    long ticks = 0L;
                                    firstTime = new DateTime(bar.Volume(), bar.Decimals(), bar.Session(), bar.Flags(), bar.Category(), bar.Exchange(), bar.Sector());
                                    ticks = firstTime.Ticks;
                                    fields = new string[] { StringResources.DecodeString(-1158615996), StringResources.DecodeString(-1158615949), StringResources.DecodeString(-1158615942), StringResources.DecodeString(-1158615966), StringResources.DecodeString(-1158615958), StringResources.DecodeString(-1158617267), StringResources.DecodeString(-1158616046) };
                                    // Values go into the open, high, low, close and volume columns
                                    // from Bid, Ask, High, Low and Open. These are the slots
                                    // LoadHistory fills when reading, so a read followed by a save
                                    // keeps each value in its column.
                                    values = new object[] { ticks, (byte)1, bar.Bid(), bar.Ask(), bar.High(), bar.Low(), bar.Open() };
                                    table.UpdateRecord(fields, values, (long)row[StringResources.DecodeString(-1158615654)].Value);
                                }
                                // Returning inside the try still runs the finally, so the table
                                // monitor is released.
                                if (reused >= bars.Count)
                                {
                                    return;
                                }
                                for (int i = reused; i < bars.Count; i++)
                                {
                                    SecurityRecord bar = bars[i];
                                    firstTime = new DateTime(bar.Volume(), bar.Decimals(), bar.Session(), bar.Flags(), bar.Category(), bar.Exchange(), bar.Sector());
                                    long ticks = firstTime.Ticks;
                                    fields = new string[] { StringResources.DecodeString(-1158615996), StringResources.DecodeString(-1158615949), StringResources.DecodeString(-1158615942), StringResources.DecodeString(-1158615966), StringResources.DecodeString(-1158615958), StringResources.DecodeString(-1158617267), StringResources.DecodeString(-1158616046) };
                                    values = new object[] { ticks, (byte)1, bar.Bid(), bar.Ask(), bar.High(), bar.Low(), bar.Open() };
                                    long rowId = 0L;
                                    table.Insert(fields, values, ref rowId);
                                }
                            }
                            finally
                            {
                                Monitor.Exit(syncRoot);
                            }
                        }
                        catch (Exception ex)
                        {
                            // On any failure in the table work, the table is disposed under the
                            // tables lock, its file deleted, recreated empty by OpenTable and put
                            // back in the cache. The bars being saved are not written again, so
                            // the symbol's stored history stays empty until the next save or
                            // quote.
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158615679), new object[0]);
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158615595), ex);
                            lock (this.tables)
                            {
                                table.Dispose();
                                string path = GetTablePath(symbol, secondsPerBar);
                                File.Delete(path);
                                table = this.OpenTable(symbol, secondsPerBar);
                                this.tables.Remove(symbol.ToLower());
                                this.tables.Add(symbol.ToLower(), table);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when a bar time cannot be built or GetTable fails, for instance
                        // when the data path is null; nothing is written.
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158615679), new object[0]);
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158615595), ex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns stored bars for a symbol from startTime onward, sorted by time with at most one bar
    /// per minute. For watchlist symbols it may replace them with a fresh download. The result is
    /// null only when the table read fails and the symbol is missing from a non-null watchlist;
    /// otherwise it is a list, possibly empty.
    /// </summary>
    private List<SecurityRecord> LoadHistory(string source, string symbol, DateTime startTime, uint secondsPerBar)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158615636), new object[0]);
        if (this.watchlistDirty || (this.watchlist == null))
        {
            // A bus answer of any other type leaves the list null.
            this.watchlist = MessageBus.Dispatch(UiLayer.GetWatchlist, -1, this, null) as List<TickerInfo>;
        }
        List<SecurityRecord> records = null;
        NetSQL.Table table = this.GetTable(symbol, secondsPerBar);
        try
        {
            object syncRoot = table;
            Monitor.Enter(syncRoot);
            try
            {
                long startTicks = startTime.Ticks;
                // Only the time column is filtered; rows are not filtered on the byte flag.
                NetSQL.Condition condition = new NetSQL.Condition(StringResources.DecodeString(-1158615996), (object)startTicks, ConditionOperator.GreaterThanEqualTo);
                List<NetSQL.Row> rows = table.Query(condition);
                // Sorting by tick value with CompareRows puts equal minutes side by side for the
                // duplicate pass below, which compares only neighbours.
                if (rows.Count > 1)
                {
                    rows.Sort(new Comparison<NetSQL.Row>(this.CompareRows));
                }
                records = new List<SecurityRecord>();
                for (int i = 0; i < rows.Count; i++)
                {
                    NetSQL.Row row = rows[i];
                    // Each row's time is split into parts and its prices placed in record slots.
                    // Volume holds the year, Decimals the month, Session the day, Flags the hour,
                    // Category the minute, Exchange the second and Sector the millisecond. Bid
                    // holds open, Ask high, High low, Low close and Open volume, and Lot and Close
                    // are zeroed. FetchRecentBars, SaveBars and the duplicate checks read these
                    // same slots.
                    SecurityRecord record = new SecurityRecord();
                    // The casts expect long ticks and float prices, the types OpenTable creates;
                    // any other stored type throws into the catch below.
                    DateTime time = new DateTime((long)row[StringResources.DecodeString(-1158615996)].Value);
                    float openPrice = (float)row[StringResources.DecodeString(-1158615942)].Value;
                    float closePrice = (float)row[StringResources.DecodeString(-1158617267)].Value;
                    float highPrice = (float)row[StringResources.DecodeString(-1158615966)].Value;
                    float lowPrice = (float)row[StringResources.DecodeString(-1158615958)].Value;
                    float volume = (float)row[StringResources.DecodeString(-1158616046)].Value;
                    record.Name(symbol.ToString());
                    record.Symbol(source);
                    record.Low(closePrice);
                    record.Session((byte)time.Day);
                    record.Ask(highPrice);
                    record.Flags((byte)time.Hour);
                    record.High(lowPrice);
                    record.Lot((ushort)0);
                    record.Sector((ushort)time.Millisecond);
                    record.Category((byte)time.Minute);
                    record.Decimals((byte)time.Month);
                    record.Close(0f);
                    record.Bid(openPrice);
                    record.Exchange((byte)time.Second);
                    record.Open(volume);
                    record.Volume((ushort)time.Year);
                    records.Add(record);
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }
        catch (Exception ex)
        {
            // A read failure removes the table from the cache, disposes it and deletes its file,
            // so the next GetTable recreates it empty. records may be null here, if the query
            // failed, or hold the rows converted before the error.
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158615483), new object[0]);
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158615636), ex);
            lock (this.tables)
            {
                this.tables.Remove(symbol.ToLower());
            }
            string path = table.File;
            table.Dispose();
            try
            {
                File.Delete(path);
            }
            catch (Exception deleteError)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158615636), deleteError);
            }
        }
        try
        {
            // Removes each record whose year, month, day, hour and minute equal those of the
            // record before it, keeping the first. Example: sorted bars at 09:15:00, 09:15:40 and
            // 09:16:00 leave 09:15:00 and 09:16:00. After a removal, previous is unchanged, so
            // several bars in one minute collapse to one.
            int current = 0;
            int previous = -1;
            while ((records != null) && (current < records.Count))
            {
                if (previous < 0)
                {
                    current++;
                    previous++;
                }
                else
                {
                    SecurityRecord currentBar = records[current];
                    SecurityRecord previousBar = records[previous];
                    if (((((currentBar.Volume() == previousBar.Volume()) && (currentBar.Decimals() == previousBar.Decimals())) && (currentBar.Session() == previousBar.Session())) && (currentBar.Flags() == previousBar.Flags())) && (currentBar.Category() == previousBar.Category()))
                    {
                        records.RemoveAt(current);
                    }
                    else
                    {
                        current++;
                        previous++;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics.LogException(ex);
        }
        // Symbols not on the watchlist return here with stored data only, which may be null. With
        // no watchlist at all, every symbol goes on to the download step.
        if (this.watchlist != null)
        {
            bool found = false;
            foreach (TickerInfo ticker in this.watchlist)
            {
                if (string.Compare(ticker.GetExchange(), symbol, true) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                return records;
        }
        try
        {
            if (records == null)
            {
                records = new List<SecurityRecord>();
            }
            // A start year of 2000 stands for no start time and is replaced by 09:00 local time
            // seven days ago. Example: called on the 15th, the start becomes 09:00 on the 8th.
            if (startTime.Year == 2000)
            {
                DateTime weekAgo = DateTime.Now.AddDays(-7);
                startTime = new DateTime(weekAgo.Year, weekAgo.Month, weekAgo.Day, 9, 0, 0);
            }
            // ThrottleGate decides from the symbol, start time and stored records whether a
            // download may run now. A non-empty download then calls MarkBlocked, while an empty or
            // null one calls RecordAttempt.
            bool canRequest = ThrottleGate.CanRequest(symbol, startTime, records);
            if (canRequest)
            {
                // A non-empty download replaces the stored rows instead of merging with them;
                // otherwise the stored rows are returned.
                List<SecurityRecord> downloaded = this.FetchBarsSince(source, symbol, startTime, secondsPerBar);
                if ((downloaded != null) && (downloaded.Count > 0))
                {
                    records = downloaded;
                    // The save is queued with the same list object that is returned to the caller,
                    // and the write happens later on the thread pool.
                    this.QueueSave(source, symbol, records, secondsPerBar);
                    ThrottleGate.MarkBlocked(symbol);
                    MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158615451) + symbol + StringResources.DecodeString(-1158660452) + records.Count.ToString());
                    MessageBus.Dispatch(UiLayer.StatusBarUpdate, -1, null, StringResources.DecodeString(-1158615451) + symbol + StringResources.DecodeString(-1158660452) + records.Count.ToString());
                }
                else
                {
                    ThrottleGate.RecordAttempt(symbol);
                }
            }
        }
        catch { }
        // Exceptions in the download step are swallowed, so the caller still receives the stored
        // records.
        return records;
    }

    /// <summary>
    /// Orders rows ascending by the long in the time column, with null rows and null values first.
    /// If reading or casting a value throws, the error is logged and the pair compares as equal, so
    /// the sort continues.
    /// </summary>
    private int CompareRows(NetSQL.Row first, NetSQL.Row second)
    {
        try
        {
            if ((first == null) && (second == null))
            {
                return 0;
            }
            if (first == null)
            {
                return -1;
            }
            if (second == null)
            {
                return 1;
            }
            NetSQL.FieldInstance firstField = first[StringResources.DecodeString(-1158615996)];
            NetSQL.FieldInstance secondField = second[StringResources.DecodeString(-1158615996)];
            if ((firstField.Value == null) && (secondField.Value == null))
            {
                return 0;
            }
            if (firstField.Value == null)
            {
                return -1;
            }
            if (secondField.Value == null)
            {
                return 1;
            }
            long firstTicks = (long)firstField.Value;
            long secondTicks = (long)secondField.Value;
            if (firstTicks < secondTicks)
            {
                return -1;
            }
            if (firstTicks == secondTicks)
            {
                return 0;
            }
            return 1;
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158615548), ex);
            Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158615491), new object[] { first, second });
        }
        return 0;
    }

    /// <summary>
    /// Builds the table file path under the configured data path, creating missing directories on
    /// the way. Bars shorter than a day, below 86400 seconds, go to one subfolder, and daily or
    /// longer bars to another. The file is named by the symbol exactly as given, with case kept. A
    /// null data path throws.
    /// </summary>
    private string GetTablePath(string symbol, uint secondsPerBar)
    {
        string dataPath = CredentialStore.GetDataPath();
        if (dataPath == null)
        {
            throw new Exception(StringResources.DecodeString(-1158615336));
        }
        if (!Directory.Exists(dataPath))
        {
            Directory.CreateDirectory(dataPath);
        }
        string path = null;
        if (secondsPerBar < 86400)
        {
            path = Path.Combine(dataPath, StringResources.DecodeString(-1158656714));
        }
        else
        {
            path = Path.Combine(dataPath, StringResources.DecodeString(-1158645716));
        }
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        path = Path.Combine(path, symbol);
        return path;
    }

    /// <summary>
    /// Returns the cached table for a symbol, opening it on first use. The cache key is the
    /// lower-cased symbol and ignores secondsPerBar. Whichever bar length first opens a symbol
    /// therefore decides which folder's file every later caller gets; StoreQuotes, for example,
    /// opens with 60.
    /// </summary>
    private NetSQL.Table GetTable(string symbol, uint secondsPerBar)
    {
        // Under the lock, so two threads asking for the same symbol do not open its file twice.
        lock (this.tables)
        {
            NetSQL.Table table = (NetSQL.Table)this.tables[symbol.ToLower()];
            if (table == null)
            {
                table = this.OpenTable(symbol, secondsPerBar);
                this.tables[symbol.ToLower()] = table;
            }
            return table;
        }
    }

    /// <summary>
    /// When the file is missing, creates it with eight columns: a long id, the byte flag, the long
    /// time ticks, and five floats for open, high, low, close and volume. It then opens the file
    /// for reading and writing, letting other handles only read it.
    /// </summary>
    private NetSQL.Table OpenTable(string symbol, uint secondsPerBar)
    {
        NetSQL.Table table = null;
        string path = this.GetTablePath(symbol, secondsPerBar);
        if (!File.Exists(path))
        {
            string[] fields = new string[] { StringResources.DecodeString(-1158615654), StringResources.DecodeString(-1158615949), StringResources.DecodeString(-1158615996), StringResources.DecodeString(-1158615942), StringResources.DecodeString(-1158615966), StringResources.DecodeString(-1158615958), StringResources.DecodeString(-1158617267), StringResources.DecodeString(-1158616046) };
            Type[] types = new Type[] { typeof(long), typeof(byte), typeof(long), typeof(float), typeof(float), typeof(float), typeof(float), typeof(float) };
            NetSQL.TableBase.CreateTable(fields, types, 80, path);
        }
        table = new NetSQL.Table(path, FileAccess.ReadWrite, FileShare.Read);
        return table;
    }

    /// <summary>
    /// Disposes each cached table under the tables lock and empties the cache. A thread still
    /// holding a table reference from GetTable keeps the disposed object.
    /// </summary>
    private void CloseAllTables()
    {
        lock (this.tables)
        {
            foreach (NetSQL.Table table in this.tables.Values)
            {
                table.Dispose();
            }
            this.tables.Clear();
        }
    }
}
