/*
 * Builds one CSV of daily quotes for every item name read from a database and hands it to
 * DesktopAutomation for import with REPLACE_EXISTING. ImportFile sends the names in batches of up
 * to 50 through a WebSession2, parses each response line into a CSV row and uses FindSymbol to map
 * the returned symbol back to a database name. It then appends the rows that FetchIndexRows
 * scrapes from an HTML page. Per-line and per-row errors are logged and skipped, so one bad record
 * does not end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;


sealed class FeedImporter
{
    AppController controller;
    internal FeedImporter(AppController appController)
    {
        controller = appController;
        // ServicePointManager.SecurityProtocol is a process-wide setting, so constructing this
        // class sets TLS 1.2 for every later request in the process.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    }

    internal void ImportFile(string databasePath, DateTime importDate)
    {
        // The order of these names matters, because FindSymbol searches from a position worked out
        // from the current batch.
        List<string> symbols = DesktopAutomation.GetItemNames(databasePath);
        string csvTempFile = Path.GetTempFileName();
        // The CSV writer is opened before the empty check, so the temp file exists in every case
        // and is removed at the end.
        StreamWriter csvWriter = new StreamWriter(csvTempFile);
        int importedCount = 0;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158661970));
        // The time of day is dropped; importDate is only passed on to FetchIndexRows to date the
        // extra rows.
        importDate = new DateTime(importDate.Year, importDate.Month, importDate.Day);
        if (symbols == null || symbols.Count == 0)
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158662237));
        }
        else
        {
            int batchCount = 0;
            int symbolIndex = 0;
            string symbolQuery = null;
            while (symbolIndex < symbols.Count)
            {
                string symbol = symbols[symbolIndex];
                // Names longer than nine characters are sent as their first nine; because
                // FindSymbol matches by prefix, the full database name can still be found later.
                if (symbol.Length > 9)
                {
                    symbol = symbol.Substring(0, 9);
                }
                symbol = symbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));
                // The first symbol of a batch starts the query with a suffix appended; each later
                // one is added after a separator with the same suffix, so the query grows into one
                // list for the whole batch.
                if (symbolQuery == null)
                {
                    symbolQuery = symbol + StringResources.DecodeString(-1158675985);
                }
                else
                {
                    symbolQuery += StringResources.DecodeString(-1158663210) + symbol + StringResources.DecodeString(-1158675985);
                }
                batchCount++;
                symbolIndex++;
                // A request goes out when 50 symbols have been collected or the last name is
                // reached; for example, 120 names give batches of 50, 50 and 20.
                if (batchCount >= 50 || symbolIndex >= symbols.Count)
                {
                    batchCount = 0;
                    string requestUrl = StringResources.DecodeString(-1158662071);
                    string responseFile = Path.GetTempFileName();
                    WebSession2 session = WebSession2.AcquireSession(false);
                    // The batch list replaces the placeholder in the URL template, and symbolQuery
                    // is reset so the next batch starts empty.
                    requestUrl = requestUrl.Replace(StringResources.DecodeString(-1158662083), symbolQuery);
                    symbolQuery = null;
                    // The reply is written to responseFile and then read back line by line.
                    session.SendMessage(requestUrl, StringResources.DecodeString(-1158662100), responseFile);
                    StreamReader reader = null;
                    try
                    {
                        reader = new StreamReader(responseFile);
                        string line = null;
                        while ((line = reader.ReadLine()) != null)
                        {
                            try
                            {
                                line = line.Trim();
                                Diagnostics.Log(TraceCategory.Info, line);
                                string[] fields = line.Split(StringResources.DecodeString(-1158650266).ToCharArray());
                                // A line that splits into fewer than six fields is reported to the
                                // console and skipped.
                                if (fields == null || fields.Length < 6)
                                {
                                    controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158676075) + line);
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661939));
                                    continue;
                                }
                                string quoteSymbol = fields[0].Trim();
                                string field1 = fields[1].Trim();
                                string quoteDate = fields[2].Trim();
                                string field3 = fields[3].Trim();
                                string range = fields[4].Trim();
                                string field5 = fields[5].Trim();
                                quoteSymbol = MarketCatalog.StripQuotes(quoteSymbol);
                                quoteDate = MarketCatalog.StripQuotes(quoteDate);
                                range = MarketCatalog.StripQuotes(range);
                                // The range field is split on '-', with part 0 used as the low and
                                // part 1 as the high; a range without '-' throws on part 1 and
                                // ends in the per-line catch.
                                string[] rangeParts = range.Split('-');
                                string rangeLow = rangeParts[0].Trim();
                                string rangeHigh = rangeParts[1].Trim();
                                // The last three characters of the returned symbol are dropped
                                // before matching; a symbol shorter than three characters throws
                                // into the per-line catch.
                                quoteSymbol = quoteSymbol.Substring(0, quoteSymbol.Length - 3);
                                // The search starts 50 places before the number of names consumed
                                // so far, but not below 0. For full batches this is the batch's
                                // first name (after 50 names it starts at 0). After a final short
                                // batch it reaches back into the previous batch: with 120 names
                                // the last batch starts at 100, but the search starts at 70.
                                quoteSymbol = FindSymbol(symbols, quoteSymbol, Math.Max(0, symbolIndex - 50));
                                if (quoteSymbol == null)
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158676044));
                                    continue;
                                }
                                // The date is read as month/day/year; a part that does not parse
                                // as an integer gets the line logged and skipped.
                                string[] dateParts = quoteDate.Split('/');
                                string monthText = dateParts[0];
                                string dayText = dateParts[1];
                                string yearText = dateParts[2];
                                int month = 0;
                                int day = 0;
                                int year = 0;
                                if (!Int32.TryParse(monthText, out month))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158676049));
                                    continue;
                                }
                                if (!Int32.TryParse(dayText, out day))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158675899));
                                    continue;
                                }
                                if (!Int32.TryParse(yearText, out year))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158675843));
                                    continue;
                                }
                                // An impossible date, such as month 13, throws here and sends the
                                // line to the per-line catch instead of the CSV.
                                DateTime tradeDate = new DateTime(year, month, day);
                                // The output columns are symbol, the original date text, field 3,
                                // high, low, field 1 and field 5.
                                string outputLine = String.Format(StringResources.DecodeString(-1158661907), quoteSymbol, quoteDate, field3, rangeHigh, rangeLow, field1, field5);
                                csvWriter.WriteLine(outputLine);
                                importedCount++;
                                Diagnostics.Log(TraceCategory.Info, outputLine);
                            }
                            catch (Exception lineException)
                            {
                                // A failure on one line is logged together with the line text, and
                                // reading continues with the next line.
                                controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158675948) + line);
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661965));
                                Diagnostics.LogMessageException(StringResources.DecodeString(-1158661970), lineException);
                            }
                        }
                    }
                    catch (Exception readException)
                    {
                        // A failure while opening or reading the reply abandons the rest of that
                        // reply but not the later batches.
                        controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158675948));
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661965));
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158661970), readException);
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Dispose();
                            reader = null;
                        }
                    }
                    // The reply file is deleted after each batch, whether parsing succeeded or
                    // not.
                    if (File.Exists(responseFile))
                    {
                        File.Delete(responseFile);
                    }
                }
            }
            // The extra rows go after all quote rows, and the console message reports the two
            // counts separately.
            List<string> indexRows = FetchIndexRows(importDate);
            foreach (string indexRow in indexRows)
            {
                csvWriter.WriteLine(indexRow);
            }
            controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158675914) + importedCount.ToString() + StringResources.DecodeString(-1158675745) + indexRows.Count.ToString());
            csvWriter.Flush();
            csvWriter.Dispose();
            // The writer is flushed, closed and set to null before the import, so the importer
            // reads a finished file and the Dispose below is skipped.
            csvWriter = null;
            DesktopAutomation.ExecuteScriptFile(databasePath, csvTempFile, ImportMode.REPLACE_EXISTING);
        }
        // A writer is only still open here when no names were found.
        if (csvWriter != null)
        {
            csvWriter.Dispose();
        }
        // The CSV temp file is deleted both when no names were found and after ExecuteScriptFile
        // returns.
        if (File.Exists(csvTempFile))
        {
            File.Delete(csvTempFile);
        }
    }

    /// <summary>
    /// Returns CSV rows scraped from a downloaded HTML page, keeping only rows whose first cell
    /// names an entry loaded for one feed section. The date is formatted by MarketCatalog and
    /// written into every row. An empty list results when the download fails or nothing matches.
    /// </summary>
    List<string> FetchIndexRows(DateTime quoteDate)
    {
        string dateText = MarketCatalog.FormatDate(quoteDate);
        string pageUrl = StringResources.DecodeString(-1158675718);
        List<string> rows = new List<string>();
        List<LocalizedEntry> entries = FeedDataLoader.LoadFeedsForSection(StringResources.DecodeString(-1158654710));
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158675787));
        string pageFile = Path.GetTempFileName();
        // The downloader is given 3 attempts; if it fails, the empty list is returned.
        if (FileDownloader.DownloadFile(pageUrl, pageFile, 3))
        {
            StreamReader reader = File.OpenText(pageFile);
            try
            {
                string remaining = null;
                string content = reader.ReadToEnd();
                int index = 0;
                remaining = content;
                // The same tag is searched four times, each time cutting remaining to start at the
                // found index; the text is then cut off at the next match from position 0, so only
                // that stretch is scanned for rows.
                for (int tableIndex = 0; tableIndex < 4; tableIndex++)
                {
                    index = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661830), remaining);
                    remaining = remaining.Substring(index, remaining.Length - index);
                }
                index = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661830), remaining, 0);
                remaining = remaining.Substring(0, index);
                content = remaining;
                int rowCount = 0;
                while (true)
                {
                    string rowText = null;
                    index = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661850), content);
                    // The row loop ends when no further row tag is found (-1).
                    if (index == -1)
                    {
                        break;
                    }
                    remaining = content;
                    remaining = remaining.Substring(index, remaining.Length - index);
                    content = remaining;
                    index = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661850), content, 0);
                    rowText = content.Substring(0, index);
                    content = content.Substring(index, content.Length - index);
                    rowCount++;
                    // The first row found is never parsed, so only the second and later rows can
                    // produce output.
                    if (rowCount == 1)
                    {
                        continue;
                    }
                    try
                    {
                        int cellCount = 0;
                        string name = null;
                        string value4 = null;
                        string value5 = null;
                        string value6 = null;
                        string value7 = null;
                        string fixedValue = StringResources.DecodeString(-1158661843);
                        while (true)
                        {
                            string cellText = null;
                            string cellRest = null;
                            index = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661675), rowText);
                            if (index == -1)
                            {
                                break;
                            }
                            cellRest = rowText;
                            cellRest = cellRest.Substring(index, cellRest.Length - index);
                            rowText = cellRest;
                            index = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661675), rowText, 0);
                            cellText = rowText.Substring(0, index);
                            cellText = StringTagHelper.StripTags(cellText);
                            rowText = rowText.Substring(index, rowText.Length - index);
                            cellCount++;
                            // Cells are numbered from 1 in row order; only cells 1 and 4 to 7 are
                            // kept, and cells 2, 3 and any beyond 7 are read but not stored.
                            switch (cellCount)
                            {
                                case 1:
                                    name = cellText.Trim();
                                    break;
                                case 4:
                                    value4 = cellText.Trim();
                                    break;
                                case 5:
                                    value5 = cellText.Trim();
                                    break;
                                case 6:
                                    value6 = cellText.Trim();
                                    break;
                                case 7:
                                    value7 = cellText.Trim();
                                    break;
                            }
                        }
                        // A row with fewer than seven cells leaves at least one value null and is
                        // skipped.
                        if (value4 == null || value5 == null || value6 == null || value7 == null)
                        {
                            continue;
                        }
                        foreach (LocalizedEntry entry in entries)
                        {
                            // Names are compared case-insensitively and the entry's own spelling
                            // replaces the page text; the loop stops at the first match, so a name
                            // adds at most one row.
                            if (String.Compare(entry.RawValue(), name, true) == 0)
                            {
                                name = entry.RawValue();
                                // The same format string as the quote rows is used, with the
                                // columns name, date, cells 4 to 7 and then the fixed value.
                                string row = String.Format(StringResources.DecodeString(-1158661907), name, dateText, value4, value5, value6, value7, fixedValue);
                                rows.Add(row);
                                break;
                            }
                        }
                    }
                    catch (Exception rowException)
                    {
                        // A failure in one row is logged with its message and stack trace, and the
                        // loop moves on to the next row.
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158675632), rowException.Message, rowException.StackTrace);
                    }
                }
            }
            catch (Exception pageException)
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158675632), pageException.Message, pageException.StackTrace);
            }
            finally
            {
                // The reader is closed and the page file deleted here, so both happen even when
                // parsing throws.
                reader.Close();
                reader.Dispose();
                File.Delete(pageFile);
            }
        }
        return rows;
    }

    /// <summary>
    /// Returns the first name at or after startIndex whose upper-cased text starts with the
    /// upper-cased prefix, or null; "abc" matches "ABCD" but not "XABC", and a startIndex at or
    /// beyond Count returns null.
    /// </summary>
    string FindSymbol(List<string> symbols, string prefix, int startIndex)
    {
        string match = null;
        prefix = prefix.ToUpper();
        for (int i = startIndex; i < symbols.Count; i++)
        {
            string candidate = symbols[i];
            string upperCandidate = candidate.ToUpper();
            if (upperCandidate.StartsWith(prefix))
            {
                match = candidate;
                break;
            }
        }
        return match;
    }
}
