/*
 * Downloads one CSV per symbol for a date range ending today, reshapes its data lines into one
 * combined CSV and imports that file into a database, choosing the import method from the target's
 * scope. The month, day and year of both dates are placed into the URL template once, and then
 * each symbol is placed into a copy of it. A failed download or parse for one symbol is reported
 * or swallowed and the loop goes on, and a console line reports a count for each symbol.
 */
using System;
using System.Collections.Generic;
using System.IO;

sealed class ReportExporter2
{
    AppController controller;

    internal ReportExporter2(AppController appController)
    {
        controller = appController;
    }

    internal void ExportReports(string databasePath, DateTime fromDate, List<string> symbols, StoredEntry target)
    {
        string urlTemplate = StringResources.DecodeString(-1158675114);
        DateTime now = DateTime.Now;
        // The end of the range is always today at midnight, whatever fromDate holds.
        DateTime toDate = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day);
        string csvTempFile = Path.GetTempFileName();
        StreamWriter csvWriter = new StreamWriter(csvTempFile);
        fromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day);
        // Months are written zero-based while days and years are written as they are, so 15 March
        // gives month 2 and day 15.
        urlTemplate = urlTemplate.Replace(StringResources.DecodeString(-1158674971), (fromDate.Month - 1).ToString());
        urlTemplate = urlTemplate.Replace(StringResources.DecodeString(-1158675043), (toDate.Month - 1).ToString());
        urlTemplate = urlTemplate.Replace(StringResources.DecodeString(-1158675019), fromDate.Day.ToString());
        urlTemplate = urlTemplate.Replace(StringResources.DecodeString(-1158675029), toDate.Day.ToString());
        urlTemplate = urlTemplate.Replace(StringResources.DecodeString(-1158674855), fromDate.Year.ToString());
        urlTemplate = urlTemplate.Replace(StringResources.DecodeString(-1158674866), toDate.Year.ToString());
        if (symbols == null || symbols.Count == 0)
        {
            controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158662237));
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158662237));
        }
        else
        {

            foreach (string symbol in symbols)
            {
                // Each symbol is upper-cased both in the URL and in the output rows, so "abc" is
                // requested and written as "ABC".
                string symbolUrl = urlTemplate.Replace(StringResources.DecodeString(-1158674845), symbol.ToUpper());
                string downloadFile = Path.GetTempFileName();
                int lineCount = 0;
                StreamReader reader = null;
                try
                {
                    // The downloader is given 3 attempts; on failure the symbol is reported and
                    // skipped, the finally block still releases its temp file, and that symbol
                    // gets no count line at the end of the loop.
                    if (!FileDownloader.DownloadFile(symbolUrl, downloadFile, 3))
                    {
                        controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158674928) + symbol);
                        continue;
                    }
                    reader = new StreamReader(downloadFile);
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] fileRowCells = line.Split(',');
                        // The first line is never written out; it only raises lineCount to 1, so
                        // for a non-empty file the reported count is the rows written plus one.
                        if (lineCount == 0)
                        {
                            lineCount++;
                        }
                        else if (fileRowCells == null || fileRowCells.Length != 7)
                        {
                            // Lines that do not split into exactly seven comma-separated cells are
                            // logged and skipped.
                            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158674885), line);
                        }
                        else
                        {
                            string dateCell = fileRowCells[0].Trim();
                            string cell1 = fileRowCells[1].Trim();
                            string cell2 = fileRowCells[2].Trim();
                            string cell3 = fileRowCells[3].Trim();
                            string cell5 = fileRowCells[5].Trim();
                            string cell6 = fileRowCells[6].Trim();
                            string[] dateCells = dateCell.Split('/');
                            if (dateCells.Length == 3)
                            {
                                // Cell 4 is never read; each row holds the upper-cased symbol
                                // twice, the date, cells 1 to 3, then cell 6 before cell 5.
                                string outputLine = String.Format(StringResources.DecodeString(-1158645971), symbol.ToUpper(), symbol.ToUpper(), dateCell, cell1, cell2, cell3, cell6, cell5);
                                csvWriter.WriteLine(outputLine);
                                lineCount++;
                            }
                            else
                            {
                                // A date written with '-' is reordered from parts 0, 1 and 2 into
                                // part 1/part 2/part 0, so Y-M-D becomes M/D/Y; a date in neither
                                // form is dropped without logging.
                                dateCells = dateCell.Split('-');
                                if (dateCells.Length == 3)
                                {
                                    dateCell = dateCells[1] + '/' + dateCells[2] + '/' + dateCells[0];
                                    string outputLine = String.Format(StringResources.DecodeString(-1158645971), symbol.ToUpper(), symbol.ToUpper(), dateCell, cell1, cell2, cell3, cell6, cell5);
                                    csvWriter.WriteLine(outputLine);
                                    lineCount++;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Any exception while reading one file is swallowed without logging; the
                    // reader and the temp file are still released here.
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                    if (File.Exists(downloadFile))
                    {
                        try
                        {
                            // A failure to delete the download is only logged, so it does not stop
                            // the remaining symbols.
                            File.Delete(downloadFile);
                        }
                        catch (Exception deleteException)
                        {
                            Diagnostics.LogException(deleteException);
                        }
                    }
                }
                controller.Dispatch(UiLayer.ConsoleLog, -1, this, symbol + StringResources.DecodeString(-1158674722) + lineCount.ToString());
            }

            csvWriter.Flush();
            csvWriter.Dispose();
            // The writer is flushed, closed and set to null before the import, so the importer
            // reads a finished file and the Dispose below is skipped.
            csvWriter = null;

            // With no target, nothing is imported and the method returns here.
            if (target == null)
                return;

            // The scope is compared case-insensitively with two names: one appends the file
            // through DesktopAutomation, the other imports it with a ZenranixWriter that is
            // disposed afterwards; any other scope imports nothing.
            if (String.Compare(target.GetScope(), StringResources.DecodeString(-1158646321), true) == 0)
                DesktopAutomation.ExecuteScriptFile(databasePath, csvTempFile, ImportMode.APPEND);
            else if (String.Compare(target.GetScope(), StringResources.DecodeString(-1158645711), true) == 0)
            {
                ZenranixWriter writer = new ZenranixWriter(databasePath);
                writer.ImportCsvFile(csvTempFile);
                writer.Dispose();
            }
        }
        // A writer is only still open here when no symbols were given.
        if (csvWriter != null)
        {
            csvWriter.Dispose();
        }
        try
        {
            // Errors while deleting the temp file are ignored, so cleanup cannot fail the export.
            if (File.Exists(csvTempFile))
                File.Delete(csvTempFile);
        }
        catch
        {
            //Do nothing
        }
    }
}
