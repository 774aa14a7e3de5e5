/*
 * Exports historical price records per symbol as formatted text lines. WriteReport builds a
 * temporary file for every symbol in an entry's category, then hands it to one of three importers
 * chosen by the entry's scope. WriteReportEntries writes the same line format for explicit
 * symbol/category pairs straight to a given path. Both get their data from LoadRecords, which
 * builds a request URL, fetches the response through a session client, decompresses it if needed
 * and parses one DataRecord per valid comma-separated line. Both obtain the account display name
 * by polling the message bus until it answers with an AccountInfo. WriteReportEntries caches that
 * name in a static field shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class ReportExporter
{
    private AppController controller;
    /// <summary>
    /// Filled on the first WriteReportEntries call and reused by every later call on any instance;
    /// WriteReport does not read it.
    /// </summary>
    static string displayName;

    internal ReportExporter(AppController owner)
    {
        controller = owner;
    }

    static ReportExporter()
    {
    }

    /// <summary>
    /// Writes all records for the entry's category into a temp file, then imports that file into
    /// target according to the entry's scope.
    /// </summary>
    internal void WriteReport(DateTime date, string target, StoredEntry entry)
    {
        string tempPath = Path.GetTempFileName();
        new DesktopAutomation();
        StreamWriter writer = new StreamWriter(tempPath);

        // Returns before any record or import work when there is no entry, no symbol list or an
        // empty one.
        if (entry == null)
        {
            return;
        }

        List<string> symbols = MarketCatalog.LoadSymbolList(entry.GetCategory());

        if (symbols == null)
        {
            return;
        }

        if (symbols.Count == 0)
        {
            return;
        }

        AccountInfo account = null;

        // Polls the bus with no limit or delay until it returns an AccountInfo. The call blocks
        // for as long as registration info is unavailable.
        object obj;
        do
        {
            obj = MessageBus.Dispatch(
                    UiLayer.GetRegistrationInfo,
                    -1,
                    null,
                    null);

            account = obj as AccountInfo;
        } while (account == null);

        foreach (string symbol in symbols)
        {
            List<DataRecord> records = LoadRecords(
                                    account.GetDisplayName(),
                                    symbol,
                                    date,
                                    entry.GetCategory());

            // A symbol without records is logged and skipped; the remaining symbols are still
            // written.
            if (records == null || records.Count == 0)
            {
                controller.Dispatch(
                    UiLayer.ConsoleLog,
                    -1,
                    this,
                    "Histqueue abandoning Spread Strategy Calc for insufficient data in asset class "
                    + symbol);
                Diagnostics.Log(
                    TraceCategory.Medium_Impact,
                    "Histqueue abandoning Spread Strategy Calc for insufficient data in asset class {0}",
                    new object[] { symbol });
                continue;
            }

            controller.Dispatch(
                UiLayer.ProgressLog,
                -1,
                this,
                "Histqueue starting Spread Strategy Calc in " + symbol + " for " + records.Count.ToString());
            Diagnostics.Log(
                TraceCategory.Low_Impact,
                "Histqueue starting Spread Strategy Calc in {0} for {1} spreads",
                new object[] { symbol, records.Count });

            foreach (DataRecord record in records)
            {
                // Month, day and year without zero padding, joined by a resource separator; 5
                // March 2024 yields "3", "5" and "2024" in that order.
                string dateText = record.GetTimestamp().Month.ToString()
                                + StringResources.DecodeString(-1158655281)
                                + record.GetTimestamp().Day.ToString()
                                + StringResources.DecodeString(-1158655281)
                                + record.GetTimestamp().Year.ToString();

                // Format arguments in order: symbol, description, date text, bid, offer, last,
                // settlement, open interest, volume.
                string line = string.Format(
                                StringResources.DecodeString(-1158664552),
                                record.GetSymbol(),
                                record.GetDescription(),
                                dateText,
                                record.GetBid(),
                                record.GetOffer(),
                                record.GetLast(),
                                record.GetSettlement(),
                                record.GetOpenInterest(),
                                record.GetVolume());

                writer.WriteLine(line);
            }
        }

        // The writer must be flushed and closed before the importers below open the temp file.
        writer.Flush();
        writer.Dispose();

        {
            // Scope is compared case-insensitively against three resource strings. The first two
            // branches import through a script run and a dedicated writer. The third goes through
            // DataLoader with the entry value upper-cased. A scope that matches none skips the
            // import and only deletes the file.
            if (String.Compare(entry.GetScope(), StringResources.DecodeString(-1158646321), true) == 0)
            {
                controller.Dispatch(
                    UiLayer.ConsoleLog,
                    -1,
                    this,
                    StringResources.DecodeString(-1158664538));

                DesktopAutomation.ExecuteScriptFile(
                    target,
                    tempPath,
                    ImportMode.Update);
            }
            else if (String.Compare(entry.GetScope(), StringResources.DecodeString(-1158645711), true) == 0)
            {
                controller.Dispatch(
                    UiLayer.ConsoleLog,
                    -1,
                    this,
                    StringResources.DecodeString(-1158664538));

                ZenranixWriter zenranix = new ZenranixWriter(target);
                zenranix.ImportCsvFile(tempPath);
                zenranix.Dispose();
            }
            else if (String.Compare(entry.GetScope(), StringResources.DecodeString(-1158645471), true) == 0)
            {
                DataLoader.ImportStandardCsv(
                    target,
                    entry.GetValue().ToUpper(),
                    tempPath);
            }

            // Runs after whichever import branch was taken, so the temp file is removed once it
            // has been consumed.
            File.Delete(tempPath);
        }
    }

    /// <summary>
    /// Writes records for each (symbol, category) pair to outputPath with no import step. It shares
    /// LoadRecords and the line format with WriteReport.
    /// </summary>
    internal void WriteReportEntries(List<KeyValuePair<string, string>> pairs, DateTime date, string outputPath, StoredEntry entry)
    {
        // Only the first call, or a call made after an empty name was returned, polls the bus;
        // later calls reuse the static name.
        if (String.IsNullOrEmpty(displayName))
        {
            object obj;
            AccountInfo account = null;
            do
            {
                obj = MessageBus.Dispatch(
                        UiLayer.GetRegistrationInfo,
                        -1,
                        null,
                        null);

                account = obj as AccountInfo;
            } while (account == null);

            displayName = account.GetDisplayName();
        }

        StreamWriter writer = new StreamWriter(outputPath);

        foreach (KeyValuePair<string, string> pair in pairs)
        {
            string symbol = pair.Key;

            string category = pair.Value;

            string originalSymbol = symbol;
            // The symbol sent in the request has one resource substring replaced by another. The
            // "abandoning" messages report the rewritten symbol, while the "starting" messages
            // report the original.
            symbol = symbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));
            List<DataRecord> records = LoadRecords(displayName, symbol, date, category);

            if (records == null || records.Count == 0)
            {
                controller.Dispatch(
                    UiLayer.ConsoleLog,
                    -1,
                    this,
                    "Histqueue abandoning Spread Strategy Calc for insufficient data in asset class "
                    + symbol);
                Diagnostics.Log(
                    TraceCategory.Medium_Impact,
                    "Histqueue abandoning Spread Strategy Calc for insufficient data in asset class {0}",
                    new object[] { symbol });
                continue;
            }

            controller.Dispatch(
                UiLayer.ProgressLog,
                -1,
                this,
                "Histqueue starting Spread Strategy Calc in " + originalSymbol + " for " + records.Count.ToString());
            Diagnostics.Log(
                TraceCategory.Low_Impact,
                "Histqueue starting Spread Strategy Calc in {0} for {1} spreads",
                new object[] { originalSymbol, records.Count });

            foreach (DataRecord record in records)
            {
                string dateText = record.GetTimestamp().Month.ToString()
                                + StringResources.DecodeString(-1158655281)
                                + record.GetTimestamp().Day.ToString()
                                + StringResources.DecodeString(-1158655281)
                                + record.GetTimestamp().Year.ToString();

                string line = string.Format(
                                StringResources.DecodeString(-1158664552),
                                record.GetSymbol(),
                                record.GetDescription(),
                                dateText,
                                record.GetBid(),
                                record.GetOffer(),
                                record.GetLast(),
                                record.GetSettlement(),
                                record.GetOpenInterest(),
                                record.GetVolume());

                writer.WriteLine(line);
            }
        }

        // Flushing and closing here is what makes the file complete at outputPath.
        writer.Flush();
        writer.Dispose();
    }

    /// <summary>
    /// Generate an asset class historical price record
    /// </summary>
    private List<DataRecord> LoadRecords(
        string account,
        string symbol,
        DateTime date,
        string category)
    {
        // This default is replaced in every branch that goes on to fetch, so the unmatched case
        // never uses it.
        string url = MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664376);
        string dateText = null;
        List<DataRecord> records = new List<DataRecord>();

        // Category matching is case-insensitive through upper-casing. Five categories each select
        // a URL template, and any other category returns an empty list without a request.
        string kind = category.ToUpper();

        if (kind == StringResources.DecodeString(-1158650173))
        {
            url = MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664445);
        }
        else if (kind == StringResources.DecodeString(-1158663189))
        {
            url = MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664229);
        }
        else if (kind == StringResources.DecodeString(-1158663241))
        {
            url = MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664301);
        }
        else if (kind == StringResources.DecodeString(-1158667332))
        {
            url = MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664376);
        }
        else if (kind == StringResources.DecodeString(-1158667115))
        {
            url = MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664278);
        }
        else
        {
            return records;
        }

        // The date text is built from the year, month and day by a resource format. The URL
        // template's positional placeholders are then filled with the account, symbol and date
        // text in that order.
        dateText = string.Format(StringResources.DecodeString(-1158672288), date.Year, date.Month, date.Day);
        url = string.Format(url, account, symbol, dateText);

        SessionClient client = SessionClient.ForMarket(DataProvider.MCXDirect);

        // The response may be text or a byte array; any other type leaves text null.
        object response = client.Fetch(url, StringResources.DecodeString(-1158672353));
        string text = null;
        byte[] data = null;

        if (response is string)
        {
            text = response as string;
        }
        // Byte responses are LZMA-decompressed and decoded as ASCII, so any non-ASCII bytes do not
        // survive decoding.
        if (response is byte[])
        {
            data = response as byte[];
            data = LzmaCodec.DecompressBytes(data);
            text = System.Text.Encoding.ASCII.GetString(data);
        }

        // No usable response yields an empty list, which callers treat as insufficient data.
        if (text == null)
        {
            return records;
        }

        string[] lines = text.Split(
            new char[2] { '\r', '\n' },
            StringSplitOptions.RemoveEmptyEntries);

        // Any exception while parsing ends the loop. The records parsed before it are still
        // returned after the exception is logged.
        try
        {
            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    string[] fields = line.Split(',');
                    // Lines need at least seven fields: name, seconds, bid, offer, last,
                    // settlement and open interest. An optional eighth field is volume.
                    if (fields.Length < 7)
                    {
                        Diagnostics.Log(
                            TraceCategory.Low_Impact,
                            "Encountered an invalid Intraday Time Series record {0}",
                            new object[] { line });
                        continue;
                    }

                    string name = fields[0];

                    // A line that reaches the record keeps only parsed values; the -1 defaults are
                    // all overwritten by successful parses.
                    long seconds = 0;
                    float bid = -1;
                    float offer = -1;
                    float last = -1;
                    float settlement = -1;
                    float openInterest = -1;
                    float volume = 0;

                    // Failing to parse the seconds or any price field skips the whole line after a
                    // file log entry. Float parsing uses the current culture.
                    if (!long.TryParse(fields[1], out seconds))
                    {
                        FileLogger.WriteFormatted(
                            StringResources.DecodeString(-1158656449),
                            new object[] { line });
                        continue;
                    }

                    // Bid
                    if (!float.TryParse(fields[2], out bid))
                    {
                        FileLogger.WriteFormatted(
                            StringResources.DecodeString(-1158656449),
                            new object[] { line });
                        continue;
                    }

                    // Offer
                    if (!float.TryParse(fields[3], out offer))
                    {
                        FileLogger.WriteFormatted(
                            StringResources.DecodeString(-1158656296),
                            new object[] { line });
                        continue;
                    }

                    // Last
                    if (!float.TryParse(fields[4], out last))
                    {
                        FileLogger.WriteFormatted(
                            StringResources.DecodeString(-1158656263),
                            new object[] { line });
                        continue;
                    }

                    // Settlement
                    if (!float.TryParse(fields[5], out settlement))
                    {
                        FileLogger.WriteFormatted(
                            StringResources.DecodeString(-1158656357),
                            new object[] { line });
                        continue;
                    }

                    // Open Int
                    if (!float.TryParse(fields[6], out openInterest))
                    {
                        FileLogger.WriteFormatted(
                            StringResources.DecodeString(-1158656325),
                            new object[] { line });
                        continue;
                    }

                    // A bad volume is logged but the record is kept. Because float.TryParse sets
                    // the out value to 0 on failure, volume becomes 0.
                    if (fields.Length > 7)
                    {
                        if (!float.TryParse(fields[7], out volume))
                        {
                            FileLogger.WriteFormatted(
                                StringResources.DecodeString(-1158656166),
                                new object[] { line });
                        }
                    }

                    // Timestamps count seconds from 2010-01-01 00:00. For example, 86400 gives
                    // 2010-01-02 00:00.
                    DateTime timestamp = new DateTime(2010, 1, 1, 0, 0, 0);
                    timestamp = timestamp.AddSeconds((double)seconds);

                    DataRecord record = new DataRecord();
                    record.SetSymbol(name);
                    record.SetDescription(name);

                    record.SetSettlement(settlement);
                    record.SetOffer(offer);
                    record.SetLast(last);
                    record.SetBid(bid);

                    // The float-to-int casts truncate toward zero, so an open interest of 12.9 is
                    // stored as 12.
                    record.SetOpenInterest((int)openInterest);
                    record.SetVolume((int)volume);

                    record.SetTimestamp(timestamp);
                    records.Add(record);
                }
            }
        }
        catch (Exception e)
        {
            // Logs the exception; records parsed before the failing line remain in the list.
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158672334), e);
        }

        return records;
    }
}
