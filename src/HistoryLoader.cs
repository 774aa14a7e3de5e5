/*
 * Fetches intraday price history for one symbol on one feed and returns it as records in the slot
 * layout BarAggregator reads. LoadHistory maps the symbol to the feed's naming, picks a 1- or
 * 5-minute resolution and sends a script with a temporary file path through the WebSession2
 * instance. It then parses that file's CSV rows, converts their seconds to times using the feed
 * calendar's offset and keeps rows inside the trading session. Problems while reading the file are
 * logged rather than thrown, so callers get an empty or partial list, and the temporary file is
 * removed once reading ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class HistoryLoader
{
    /// <summary>
    /// The passed-in interval is always replaced: resolution 1 or less gives 1 minute and Id 60,
    /// anything larger gives 5 minutes and Id 300 (so 15 becomes 5). Each record's Name is the
    /// caller's symbolName and its Symbol the feedName, untouched by the rewriting below;
    /// BarAggregator later looks up the calendar by that Symbol.
    /// </summary>
    internal static List<SecurityRecord> LoadHistory(string feedName, string symbolName, uint interval, int resolution)
    {
        Diagnostics.Log(TraceCategory.Debug, "TempFileConvert {0} {1} resolution {2}minute", new object[] { feedName, symbolName, resolution });
        string feed = feedName;
        string symbol = symbolName;
        List<SecurityRecord> records = new List<SecurityRecord>();
        // Empty input is only logged; execution goes on into the checks below.
        if (string.IsNullOrEmpty(symbol) || string.IsNullOrEmpty(feed))
        {
            Diagnostics.Log(TraceCategory.Error, "We don't support empty message symbols or empty feed names.", new object[0]);
        }
        // These aliases are matched case-insensitively and replaced before feed suffixes are
        // added, so "LCOc1" on Zenranix becomes "$LCO.M" unless ModuleRegistry knows it.
        if (string.Compare(symbol, "LOCC.USD", true) == 0)
        {
            symbol = "$COMP";
        }
        if (string.Compare(symbol, "LCOc1", true) == 0 || string.Compare(symbol, "LCOc1.NYM", true) == 0)
        {
            symbol = "$LCO";
        }
        if (resolution <= 1)
        {
            resolution = 1;
            interval = 60u;
        }
        else
        {
            resolution = 5;
            interval = 300u;
        }
        if (string.Compare(feed, "Zenranix", true) == 0 || string.Compare(feed, "Telenek", true) == 0 || string.Compare(feed, "TelenekSnl", true) == 0)
        {
            // These three feeds keep at most nine characters of the symbol, e.g. "ABCDEFGHIJ"
            // becomes "ABCDEFGHI".
            symbol = symbol.Length > 9 ? symbol.Substring(0, 9) : symbol;
        }
        // A symbol known to ModuleRegistry gets the "IB:" prefix and no feed suffix.
        if (ModuleRegistry.IsKnownModule(feedName, symbol))
        {
            symbol = "IB:" + symbol;
        }
        else
        {
            string format = feedName;
            // Feed names here are matched case-sensitively, unlike the checks above. A suffix is
            // added only if not already present, and any feed not listed clears the symbol, so the
            // method logs and returns an empty list.
            if (format == "Zenranix")
            {
                if (!symbol.EndsWith(".M"))
                {
                    symbol += ".M";
                }
            }
            else if (format == "Telenek")
            {
                if (!symbol.EndsWith(".W"))
                {
                    symbol += ".W";
                }
            }
            else if (!(format == "TelenekSnl" || format == "TradeTiger" || format == "TradeTiger2"))
            {
                symbol = null;
            }
        }
        if (string.IsNullOrEmpty(symbol))
        {
            Diagnostics.Log(TraceCategory.Error, "We don't know what service {0} expects for symbol format.", new object[] { feedName });
        }
        else
        {
            string tempFile = Path.GetTempFileName();
            WebSession2 session = WebSession2.GetInstance();
            if (session == null)
            {
                Diagnostics.Log(TraceCategory.Error, "Failed to create PythonScript", new object[0]);
            }
            else
            {
                string script = "        obj6_1 = QuotesFrom.IBDbxFile('{feedensymbol}',CHART_INTRADAY,{desiredoffset});obj6_1.MakeAvailable('{tempfile}')";
                // Backslashes are doubled before quotes are escaped, so the backslash added before
                // each quote is not doubled again; O'K becomes O\'K inside the single-quoted
                // script argument.
                symbol = symbol.Replace("\\", "\\\\");
                symbol = symbol.Replace("'", "\\'");
                script = script.Replace("{feedensymbol}", symbol);
                // Fills in the escaped symbol and the normalized resolution (1 or 5); the temp
                // file path reaches SendMessage as its third argument.
                script = script.Replace("{desiredoffset}", resolution.ToString());
                session.SendMessage(script, "JLT translator", tempFile);
                StreamReader reader = null;
                try
                {
                    reader = new StreamReader(tempFile);
                    Calendar calendar = CalendarFactory.GetCalendar(feedName);
                    if (calendar == null)
                    {
                        Diagnostics.Log(TraceCategory.Error, "We cant find settings for feed {0}.", new object[] { feedName });
                        // Returning here still runs the finally block, which closes the reader and
                        // deletes the temp file.
                        return records;
                    }
                    // Reference pair for time conversion: a seconds value and the DateTime it is
                    // taken to equal. A row's time is baseTime plus (seconds − baseSeconds +
                    // offsetSeconds); with an offset of 0, seconds = baseSeconds + 120 gives
                    // 03:32:00 on that date.
                    long baseSeconds = 1267155000L;
                    DateTime baseTime = new DateTime(2010, 2, 26, 3, 30, 0);
                    string line = null;
                    // Header layout: three lines are skipped, the fourth is read and dropped, and
                    // the fifth is kept unless it starts with "offset:" in any case, in which case
                    // the sixth is kept instead. A file ending before the kept line makes a later
                    // call throw, which the catch logs.
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    line = reader.ReadLine();
                    line = reader.ReadLine();
                    if (line.ToLower().StartsWith("offset:"))
                    {
                        line = reader.ReadLine();
                    }
                    // Nine more header lines are skipped before the data rows.
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    reader.ReadLine();
                    // The part between the first and second colon is parsed as the offset in
                    // seconds; if it does not parse, the calendar's session offset in minutes × 60
                    // is used, and a line with no colon throws into the catch.
                    string[] fields = line.Split(':');
                    long offsetSeconds = 0L;
                    if (!long.TryParse(fields[1], out offsetSeconds))
                    {
                        offsetSeconds = calendar.GetTradingSession().OffsetMinutes() * 60;
                    }
                    // TradeTiger always uses the calendar's offset, whatever the header says.
                    if (string.Compare(feed, "TradeTiger", true) == 0)
                    {
                        offsetSeconds = calendar.GetTradingSession().OffsetMinutes() * 60;
                    }
                    // Each data row must be seconds, open, low, high, close, volume; rows with the
                    // wrong field count, an empty field or a field that fails to parse are logged
                    // and skipped.
                    while ((line = reader.ReadLine()) != null)
                    {
                        fields = line.Split(',');
                        if (fields.Length != 6)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Header/footer or other line not matching 6 element lines ({0}).", new object[] { line });
                        }
                        else if (string.IsNullOrEmpty(fields[0]) || string.IsNullOrEmpty(fields[1]) || string.IsNullOrEmpty(fields[2]) || string.IsNullOrEmpty(fields[3]) || string.IsNullOrEmpty(fields[4]) || string.IsNullOrEmpty(fields[5]))
                        {
                            Diagnostics.Log(TraceCategory.Error, "An empty string in data fields", new object[0]);
                        }
                        else
                        {
                            long seconds = 0L;
                            float open = 0f;
                            float low = 0f;
                            float high = 0f;
                            float close = 0f;
                            float volume = 0f;
                            // Numbers are parsed in the current culture's format, since no format
                            // provider is passed.
                            if (!long.TryParse(fields[0], out seconds))
                            {
                                Diagnostics.Log(TraceCategory.Error, "long date float parsing failed.", new object[0]);
                            }
                            else if (!float.TryParse(fields[1], out open))
                            {
                                Diagnostics.Log(TraceCategory.Error, "long open float parsing failed.", new object[0]);
                            }
                            else if (!float.TryParse(fields[2], out low))
                            {
                                Diagnostics.Log(TraceCategory.Error, "long low float parsing failed.", new object[0]);
                            }
                            else if (!float.TryParse(fields[3], out high))
                            {
                                Diagnostics.Log(TraceCategory.Error, "long high float parsing failed.", new object[0]);
                            }
                            else if (!float.TryParse(fields[4], out close))
                            {
                                Diagnostics.Log(TraceCategory.Error, "long close float parsing failed.", new object[0]);
                            }
                            else if (!float.TryParse(fields[5], out volume))
                            {
                                Diagnostics.Log(TraceCategory.Error, "long volume float parsing failed.", new object[0]);
                            }
                            else
                            {
                                // This check only logs; rows with zero or negative values still go
                                // on to the session filter and can be stored.
                                if (seconds <= 0L || open <= 0f || low <= 0f || high <= 0f || close <= 0f || volume < 0f)
                                {
                                    Diagnostics.Log(TraceCategory.Error, "seconds {0} 0 f 11\nopen {1} 612 f 55\nlow {2} 180 f 53\nhigh {3} 324 f 55\nclose {4} 252 f 55\nvolume {5} 216 l 45\n", new object[] { seconds, open, low, high, close, volume });
                                }
                                long elapsed = seconds - baseSeconds + offsetSeconds;
                                DateTime time = baseTime.AddSeconds(elapsed);
                                // Minutes since midnight, e.g. 09:15 gives 555; the row is kept
                                // only if this lies between the session's start and end minutes,
                                // both ends included.
                                int minuteOfDay = time.Hour *60 + time.Minute;
                                if (minuteOfDay >= calendar.GetTradingSession().StartMinute() && minuteOfDay <= calendar.GetTradingSession().EndMinute())
                                {
                                    // Slots follow BarAggregator's layout: Bid holds open, Ask
                                    // holds high, High holds low, Low holds close, Open holds
                                    // volume and Close is 0. The date goes in the same slots the
                                    // aggregator reads.
                                    SecurityRecord record = new SecurityRecord();
                                    record.Name(symbolName);
                                    record.Symbol(feedName);
                                    record.Low(close);
                                    record.Session((byte)time.Day);
                                    record.Ask(high);
                                    record.Flags((byte)time.Hour);
                                    record.High(low);
                                    record.Lot((ushort)0);
                                    record.Sector((ushort)0);
                                    record.Category((byte)time.Minute);
                                    record.Decimals((byte)time.Month);
                                    record.Close(0f);
                                    record.Bid(open);
                                    record.Exchange((byte)time.Second);
                                    record.Open(volume);
                                    record.Volume((ushort)time.Year);
                                    record.Id(interval);
                                    records.Add(record);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.Log(TraceCategory.Error, "Some problem while handling the tempfile data in QuotesFrom", new object[0]);
                    Diagnostics.LogMessageException("QuotesFrom: ", ex);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                    // Runs on every exit from the try, including the early return and exceptions,
                    // after the reader is closed so the file is no longer held open.
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
            }
        }
        return records;
    }
}
