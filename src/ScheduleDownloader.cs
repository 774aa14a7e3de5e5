/*
 * Builds CSV exports of dated schedule records by logging into a website, downloading one zipped
 * data file per trading day and parsing it. ExportSchedule maps the stored entry's category to a
 * ScheduleKind and walks the day range, skipping closed dates from the "NYSE" list. For each day
 * it calls ParseScheduleFile, writes the returned records to a temp CSV, and then hands that file
 * to one of three importers chosen by the entry's scope. ParseScheduleFile downloads through
 * DownloadForDate, unzips into a temp folder and keeps rows matching the kind, tagging each symbol
 * by which of ten upcoming monthly Thursdays its date falls on. All HTTP calls share the
 * instance's cookie collection, so the login in EnsureSession runs before the data request to
 * supply its cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;

/// <summary>
/// Downloader class.
/// </summary>
internal sealed class ScheduleDownloader
{
    /// <summary>
    /// Target of the Dispatch calls that put progress and error text on the console layer.
    /// </summary>
    private AppController controller;
    /// <summary>
    /// True once EnsureSession has started the login; checked so the login requests are sent at
    /// most once per instance.
    /// </summary>
    private bool sessionStarted = false;
    /// <summary>
    /// Cookies gathered from responses and sent with every later request of this instance. A name
    /// already present, compared without case, is never replaced, so the first value seen for a
    /// name is kept.
    /// </summary>
    private CookieCollection cookies=new CookieCollection();

    #region Public methods

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="controller">The controller instance that created this object.</param>
    internal ScheduleDownloader(AppController controller)
    {
        this.controller = controller;
        // Assigns the process-wide protocol setting, so every HttpWebRequest in the process, not
        // just this class's, is limited to TLS 1.2 from here on.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    }

    /// <summary>
    /// Private method that finds the last Thursday of each month in the 11 months
    /// following a specific date and moves it off closed dates. Returns an array of 12 elements.
    /// </summary>
    /// <param name="Date"></param>
    /// <returns></returns>
    private DateTime[] GetMonthlyThursdays(DateTime Date)
    {
        // Indexed by month minus one. Slots for months the walk below never reaches keep
        // default(DateTime), which is DateTime.MinValue; for example, a start on the 30th of a
        // 31-day month with no Thursday on the 30th or 31st leaves that month's slot at MinValue.
        DateTime[] BoolResult = new DateTime[12];
        DateTime Max = Date;
        // Walks day by day from Date up to, but not including, the same day eleven months later.
        // In the first month only Thursdays on or after Date count, and the walk stops early in
        // the final partial month, so that slot may hold a Thursday that is not the month's last.
        while (Max < Date.AddMonths(11))
        {
            if (Max.DayOfWeek == DayOfWeek.Thursday)
            {
                // Default slots compare as earliest, so the first Thursday seen in a month always
                // lands and each later one replaces it, leaving the last Thursday the walk saw.
                if (Max > BoolResult[Max.Month - 1])
                    BoolResult[Max.Month - 1] = Max;
            }
            Max = Max.AddDays(1);
        }

        // Move the dates that fall on non-trading days
        List<DatedLabel> lstClosedDates = FeedDataLoader.LoadDatedEntries("NYSE");
        // Each slot is checked once. PathProvider.IsClosedDate may supply a replacement date
        // directly; otherwise the slot is compared by calendar day with the loaded closed-date
        // list.
        for (int t = 0; t < 12; t++)
        {
            bool bFlag = false;
            Max = BoolResult[t];
            // Is closed date?
            DateTime dt;
            // A true result replaces the slot with dt and skips the list comparison below.
            if (PathProvider.IsClosedDate(Max, out dt))
            {
                //it's a closed date. Use the new dt.
                BoolResult[t] = dt;
            }
            else
            {
                // Compares year, month and day separately, so a time of day on either value does
                // not affect the match.
                foreach (DatedLabel entry in lstClosedDates)
                {
                    if (Max.Year == entry.Stamp().Year)
                    {
                        if (Max.Month == entry.Stamp().Month)
                        {
                            if (Max.Day == entry.Stamp().Day)
                            {
                                bFlag = true;
                                break;
                            }
                        }
                    }
                }

                // A Thursday on a listed closed day moves to the next day, Friday. If that crosses
                // into the next month, it moves back to the day before the original instead. A
                // Thursday on the 31st becomes Wednesday the 30th, while one on the 28th of a
                // 30-day month becomes Friday the 29th. The shifted date is not checked against
                // the list again.
                if (bFlag)
                {
                    int n = Max.Month;
                    Max = Max.AddDays(1);
                    if (Max.Month != n)
                    {
                        Max = Max.AddDays(-1);
                        Max = Max.AddDays(-1);
                    }
                    BoolResult[t] = Max;
                }
            }
        }
        return BoolResult;
    }

    /// <summary>
    /// Internal method that downloads schedule data in a date interval
    /// and sends it to the destination of the stored entry.
    /// </summary>
    /// <param name="sd">The start date.</param>
    /// <param name="ed">The end date.</param>
    /// <param name="targetPath">The destination path.</param>
    /// <param name="dc">The stored entry describing the data connection.</param>
    internal void ExportSchedule(DateTime sd, DateTime ed, string targetPath, StoredEntry dc)
    {
        // GetTempFileName creates this file empty. It collects CSV lines for the whole range
        // before being handed to an importer and deleted at the end.
        string strTempFilePath = Path.GetTempFileName();

        new DesktopAutomation();
        string label;

        // A null entry ends the call before any download or log message.
        if (dc == null) return;
        ScheduleKind qtype;
        List<DatedLabel> lst;

        // Category is compared in upper case, so it can only match resource strings that are upper
        // case. Three categories share the Original kind, and the label chosen here is used only
        // by the MQ importer below.
        string category = dc.GetCategory().ToUpper();
        if (category == StringResources.DecodeString(-1158670443) ||
            category == StringResources.DecodeString(-1158670450) ||
            category == StringResources.DecodeString(-1158665551))
        {
            qtype = ScheduleKind.Original;
            label = StringResources.DecodeString(-1158665234);
        }
        else if (category == StringResources.DecodeString(-1158665568))
        {
            qtype = ScheduleKind.Upload;
            label = StringResources.DecodeString(-1158670425);
        }
        else if (category == StringResources.DecodeString(-1158665392))
        {
            qtype = ScheduleKind.Deleted;
            label = StringResources.DecodeString(-1158670253);
        }
        else
        {
            // An unrecognized category is logged and the method returns without downloading
            // anything.
            this.controller.Dispatch(UiLayer.ConsoleLog, -1, null, "Unknown Data Connection: " + dc.GetCategory().ToUpper());
            return;
        }

        this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Begin capful.Z2Z importing process!");

        // The same "NYSE" closed-date list that GetMonthlyThursdays loads; here it decides which
        // days in the range are skipped without a download.
        lst = FeedDataLoader.LoadDatedEntries("NYSE");
        // The writer stays open across the whole loop, and every record of every day becomes one
        // line.
        StreamWriter stw = new StreamWriter(strTempFilePath);

        // sd advances one day on every path through the body, so the loop ends once it reaches ed;
        // ed itself is never fetched.
        while (sd < ed)
        {
            bool bFlag = false;
            foreach (DatedLabel closedDate in lst)
            {
                if (closedDate.Stamp().Day == sd.Day)
                {
                    if (closedDate.Stamp().Month == sd.Month)
                    {
                        if (closedDate.Stamp().Year == sd.Year)
                        {
                            bFlag = true;
                            break;
                        }
                    }
                }
            }

            // Closed days are skipped with no log line and no request.
            if (bFlag)
            {
                sd = sd.AddDays(1);
                continue;
            }

            this.controller.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158661400) + sd.ToShortDateString());
            //Fetch data and write in the file.
            List<DataRecord> lstbb = ParseScheduleFile(sd, qtype);
            // ParseScheduleFile returns an empty list when the download, unzip or parsing fails.
            // Both failure and a day with no matching rows therefore land in the else branch.
            if (lstbb != null && lstbb.Count > 0)
            {
                this.controller.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158671771) + lstbb.Count.ToString());
                Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158671859), new object[] { lstbb.Count });

                // sd moves forward before the records are written; each record still carries the
                // date it was fetched for.
                sd = sd.AddDays(1);
                foreach (DataRecord td in lstbb)
                {
                    // The date column is month-day-year without zero padding: month 3, day 7 gives
                    // "3-7-" followed by the year.
                    string a = td.GetDate().Month + "-" + td.GetDate().Day + "-" + td.GetDate().Year;
                    // Columns in order are symbol with its tag, name, date, the four percent
                    // changes and the two EPS integers. Fields are not quoted. The name joins
                    // split fields with semicolons, and the split already removed commas and
                    // semicolons from each part, so the name adds no extra columns.
                    string strCsvLine = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                        td.GetSymbol(),
                        td.GetName(),
                        a,
                        td.GetCurrentQuarterChange(),
                        td.GetNextQuarterChange(),
                        td.GetCurrentYearChange(),
                        td.GetNextYearChange(),
                        td.GetCurrentQuarterEps(),
                        td.GetNextYearEps());
                    stw.WriteLine(strCsvLine);
                }
            }
            else
            {
                // The weekend test runs after sd has moved forward, so it looks at the day after
                // the one just fetched when deciding whether to log the no-record warning.
                sd = sd.AddDays(1);
                if (sd.DayOfWeek != DayOfWeek.Saturday && sd.DayOfWeek != DayOfWeek.Sunday)
                {
                    this.controller.Dispatch(UiLayer.ConsoleLog, -1, null, StringResources.DecodeString(-1158671802) + sd.ToShortDateString());
                    Diagnostics.Log(TraceCategory.Warning, "No record on {0}", new object[] { sd.ToString() });
                }
            }
        }
        // Flushing and disposing closes the file before any importer opens it.
        stw.Flush();
        stw.Dispose();

        // Scope, compared without case, picks the importer. A scope matching none of the three
        // leaves the CSV unsent, and the temp file is still deleted below.
        if (string.Compare(dc.GetScope(), "LOCALSERVICE", true) == 0)
        {
            this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Sending data to the desitination...");
            // Static call given the target path, the CSV path and ImportMode.Schedule.
            DesktopAutomation.ExecuteScriptFile(targetPath, strTempFilePath, ImportMode.Schedule);
        }
        else if (string.Compare(dc.GetScope(), "LOCALSERVICE_PP", true) == 0)
        {
            this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661360));
            // Opens a writer on targetPath, imports the CSV into it and disposes it.
            ZenranixWriter obj = new ZenranixWriter(targetPath);
            obj.ImportCsvFile(strTempFilePath);
            obj.Dispose();
        }
        else if (string.Compare(dc.GetScope(), "MQ", true) == 0)
        {
            // Only this branch uses the label chosen from the category.
            DataLoader.ImportStandardCsv(targetPath, label, strTempFilePath);
        }
        // Removes the temp CSV whichever scope was taken.
        if (File.Exists(strTempFilePath))
            File.Delete(strTempFilePath);

    }

    /// <summary>
    /// Downloads and parses the schedule data of a specific date.
    /// </summary>
    /// <param name="dtAdd">The date of the data.</param>
    /// <param name="ot">The kind of schedule data to keep.</param>
    /// <returns>List of records containing the data.</returns>
    internal List<DataRecord> ParseScheduleFile(DateTime dtAdd, ScheduleKind ot)
    {
        // Returned empty rather than null on the failure paths below, which lets ExportSchedule
        // treat errors like a day without rows.
        List<DataRecord> lstBB = new List<DataRecord>();
        // GetTempFileName creates both paths as empty files. The first receives the raw download,
        // and the second is deleted and reused as the name of the extraction folder.
        string tempHtmlFilePath = Path.GetTempFileName();
        string tempExtractedFilesPath = Path.GetTempFileName();

        // Drops the time of day so the Thursday comparisons and SetDate work on the calendar day
        // only.
        dtAdd = new DateTime(dtAdd.Year, dtAdd.Month, dtAdd.Day);
        // Recomputed for every day fetched, with a fresh load of the closed-date list, because the
        // slots depend on the day: the current month's slot is the last Thursday on or after
        // dtAdd.
        DateTime[] dtls_AllThu = GetMonthlyThursdays(dtAdd);

        // The download must succeed before anything else. On failure only a warning is logged, and
        // the empty list is returned after the clean-up below.
        if (DownloadForDate(dtAdd, tempHtmlFilePath) == false)
        {
            Diagnostics.Log(TraceCategory.Warning, "AllThu Data are not available for Date:{0}", new object[] { dtAdd.ToString() });
        }
        else
        {
            #region Extract Zipped File in a temp folder

            bool bExtracted = false;
            try
            {
                // The file GetTempFileName created is removed so the extraction can create the
                // same path as a directory.
                if (File.Exists(tempExtractedFilesPath) == true)
                    File.Delete(tempExtractedFilesPath);

                ZipHelper.ExtractArchive(tempHtmlFilePath, tempExtractedFilesPath, null, false);
                bExtracted = true;
            }
            catch (Exception ex)
            {
                // Any exception from extraction is logged on the console and in the trace, and
                // leaves bExtracted false.
                this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661239) + dtAdd.ToShortDateString());
                Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158661239), new object[] { dtAdd });
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158661026), ex);
            }

            #endregion

            if (bExtracted)
            {
                if (Directory.Exists(tempExtractedFilesPath) == false)
                {
                    this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661008));
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661008), new object[0]);
                }
                else
                {
                    string[] strFilez = Directory.GetFiles(tempExtractedFilesPath);
                    // Exactly one extracted file is required; zero or several are treated as
                    // errors and nothing is parsed.
                    if (strFilez == null || strFilez.Length != 1)
                    {
                        this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661095));
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661095), new object[0]);
                    }
                    else
                    {
                        #region Read,Parse extracted file to create desirable data

                        StreamReader stmReader = new StreamReader(strFilez[0]);
                        string strLine = null;
                        int Counter = 0;
                        while ((strLine = stmReader.ReadLine()) != null)
                        {
                            // Counter is 0 only for the first line, which is skipped as a header;
                            // after that it only grows, so no later line is skipped this way.
                            if (Counter == 0)
                            {
                                Counter++;
                                continue;
                            }
                            strLine = strLine.Trim();
                            // Comma and semicolon both separate fields, so a value containing
                            // either splits into extra columns and shifts every later index.
                            string[] strItems = strLine.Split(",;".ToCharArray());

                            // At least 15 fields are required even though the highest index read
                            // is 12. Shorter rows are logged and skipped.
                            if (strItems == null || strItems.Length < 15)
                            {
                                this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "AllThu data length is not 15!; data = " + strLine);
                                Diagnostics.Log(TraceCategory.Warning, "AllThu data length is not 15!; data = {0}", new object[] { strLine });
                                continue;
                            }

                            //Read the data
                            string strAction = strItems[0].Trim();
                            string strSymbol = strItems[1].Trim();
                            string strExpDate = strItems[2].Trim();
                            string strEuro = strItems[3].Trim();
                            string strEither = strItems[4].Trim();
                            string strPercentChangeNextYearEst = strItems[5].Trim();
                            string strPercentChangeNextQuEst = strItems[6].Trim();
                            string strPercentChangeCurrYearEst = strItems[7].Trim();
                            string strPercentChangeCurrQuEst = strItems[8].Trim();
                            // Indexes 9, 11, 13 and 14 are not read.
                            string strCurrentQuarterEPS = strItems[10].Trim();
                            string strNextYearEPS = strItems[12].Trim();

                            // Filters by the requested kind. Original and Deleted keep rows whose
                            // upper-cased action starts with their resource prefix. Upload ignores
                            // the action and keeps rows whose symbol equals, ignoring case, the
                            // same resource string ExportSchedule uses as the Upload label. Rows
                            // whose deciding field is empty are dropped.
                            if ((ot == ScheduleKind.Original && (string.IsNullOrEmpty(strAction) == true || strAction.ToUpper().StartsWith(StringResources.DecodeString(-1158670325)) == false)) ||
                                (ot == ScheduleKind.Deleted && (string.IsNullOrEmpty(strAction) == true || strAction.ToUpper().StartsWith(StringResources.DecodeString(-1158670287)) == false)) ||
                                (ot == ScheduleKind.Upload && (string.IsNullOrEmpty(strSymbol) == true || string.Compare(strSymbol, StringResources.DecodeString(-1158670425), true) != 0)))
                            {
                                //We don't need to store this data. go on with the next line.
                                continue;
                            }

                            float fltPercentChangeNextYearEst = 0, fltPercentChangeNextQuEst = 0, fltPercentChangeCurrYearEst = 0, fltPercentChangeCurrQuEst = 0;
                            int intCurrentQuarterEPS = 0, intNextYearEPS = 0;
                            #region Parse estimated date - strExpDate

                            int iEstDay = 0, iEstMonth = 0, iEstYear = 0;

                            // The date field is day-monthname-year; anything other than exactly
                            // three dash-separated parts is logged and skipped.
                            string[] strDataArray = strExpDate.Split('-');
                            if (strDataArray.Length != 3)
                            {
                                this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Error Parse EstDate:" + strExpDate);
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse EstDate:{0}", new object[] { strExpDate });
                                continue;
                            }

                            //First try to parse values. if fail, continue to next one.
                            if (int.TryParse(strDataArray[0], out iEstDay) == false) //Day Number
                            {
                                this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Error Parse EstDate:" + strExpDate);
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse EstDate:{0}", new object[] { strExpDate });
                                continue;
                            }
                            if (int.TryParse(strDataArray[2], out iEstYear) == false) //Year
                            {
                                this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Error Parse EstDate:" + strExpDate);
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse EstDate:{0}", new object[] { strExpDate });
                                continue;
                            }

                            // The month comes from its name; a result below 1 means the name was
                            // not recognized.
                            iEstMonth = MarketCatalog.MonthNumber(strDataArray[1]); //Month Name
                            if (iEstMonth < 1)
                            {
                                this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "Error Parse EstDate:" + strExpDate);
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse EstDate:{0}", new object[] { strExpDate });
                                continue;
                            }
                            // new DateTime throws ArgumentOutOfRangeException for an impossible
                            // day such as 31 in a 30-day month, and no handler in this method
                            // catches it.
                            DateTime dtEst = new DateTime(iEstYear, iEstMonth, iEstDay);
                            // The limit is measured from the current clock, not from dtAdd, so the
                            // same file can keep different rows depending on when it is parsed.
                            if (dtEst > DateTime.Now.AddDays(364)) //Not after 12 months
                                continue;
                            #endregion

                            #region Parse all aggregated data

                            // The current-quarter percent is mandatory. The other three fall back
                            // to its value when they do not parse, so a blank next-year field with
                            // a current-quarter value of 4.5 gives next year 4.5. Parsing uses the
                            // current culture.
                            if (float.TryParse(strPercentChangeCurrQuEst, out fltPercentChangeCurrQuEst) == false)
                            {
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse strPercentChangeCurrQu:{0}", new object[] { strPercentChangeCurrQuEst });
                                continue;
                            }
                            if (float.TryParse(strPercentChangeNextYearEst, out fltPercentChangeNextYearEst) == false)
                            {
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse strPercentChangeNextYear:{0}", new object[] { strPercentChangeNextYearEst });
                                fltPercentChangeNextYearEst = fltPercentChangeCurrQuEst;
                            }
                            if (float.TryParse(strPercentChangeNextQuEst, out fltPercentChangeNextQuEst) == false)
                            {
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse strPercentChangeNextQu:{0}", new object[] { strPercentChangeNextQuEst });
                                fltPercentChangeNextQuEst = fltPercentChangeCurrQuEst;
                            }
                            if (float.TryParse(strPercentChangeCurrYearEst, out fltPercentChangeCurrYearEst) == false)
                            {
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse strPercentChangeCurrYear:{0}", new object[] { strPercentChangeCurrYearEst });
                                fltPercentChangeCurrYearEst = fltPercentChangeCurrQuEst;
                            }

                            // EPS values try int first, then float truncated toward zero: "1.75"
                            // gives 1 and "-0.6" gives 0. An unparsable value becomes 0 with a
                            // warning.
                            if (int.TryParse(strCurrentQuarterEPS, out intCurrentQuarterEPS) == false)
                            {
                                float fltCurrentQuarterEPS = 0;
                                if (float.TryParse(strCurrentQuarterEPS, out fltCurrentQuarterEPS))
                                    intCurrentQuarterEPS = (int)fltCurrentQuarterEPS;
                                else
                                {
                                    Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660955), new object[] { strCurrentQuarterEPS });
                                    intCurrentQuarterEPS = 0;
                                }
                            }
                            if (int.TryParse(strNextYearEPS, out intNextYearEPS) == false)
                            {
                                float fltNextYearEPS = 0;
                                if (float.TryParse(strNextYearEPS, out fltNextYearEPS))
                                    intNextYearEPS = (int)fltNextYearEPS;
                                else
                                {
                                    Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158660955), new object[] { strNextYearEPS });
                                    intNextYearEPS = 0;
                                }
                            }
                            #endregion

                            #region Find the reporting Thursdays

                            // Ten consecutive monthly slots from GetMonthlyThursdays, wrapping
                            // from index 11 to 0, decide the tag appended to the symbol.
                            DateTime[] thursday_of_reporting_numbers = new DateTime[10];
                            // The current month's slot is normally the last Thursday on or after
                            // dtAdd, or MinValue if none remained. This branch therefore runs
                            // while that Thursday is today or still ahead, and the sequence starts
                            // with the current month.
                            if (dtAdd <= dtls_AllThu[dtAdd.Month - 1])
                            {
                                int iNext = dtAdd.Month - 1;
                                thursday_of_reporting_numbers[0] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[1] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[2] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[3] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[4] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[5] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[6] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[7] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[8] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[9] = dtls_AllThu[iNext];
                            }
                            else
                            {
                                // Otherwise the sequence starts with next month: dtAdd.Month used
                                // as an index already points to next month, and 12 wraps to 0. For
                                // month 11 this gives indexes 11, 0, 1 and so on up to 8.
                                int iNext = dtAdd.Month;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[0] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[1] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[2] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[3] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[4] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[5] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[6] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[7] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[8] = dtls_AllThu[iNext];

                                iNext++;
                                if (iNext >= 12)
                                    iNext = 0;
                                thursday_of_reporting_numbers[9] = dtls_AllThu[iNext];
                            }

                            DataRecord objBasicReportData = new DataRecord();
                            // The name keeps the raw symbol and date field; the symbol itself is
                            // changed below.
                            objBasicReportData.SetName(strSymbol + ";" + strExpDate);
                            // The first of the ten Thursdays that equals dtEst by calendar day
                            // picks the suffix; position 0 is the nearest Thursday.
                            if (dtEst.Year == thursday_of_reporting_numbers[0].Year && dtEst.Month == thursday_of_reporting_numbers[0].Month && dtEst.Day == thursday_of_reporting_numbers[0].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158671898);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[1].Year && dtEst.Month == thursday_of_reporting_numbers[1].Month && dtEst.Day == thursday_of_reporting_numbers[1].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158671891);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[2].Year && dtEst.Month == thursday_of_reporting_numbers[2].Month && dtEst.Day == thursday_of_reporting_numbers[2].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158671980);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[3].Year && dtEst.Month == thursday_of_reporting_numbers[3].Month && dtEst.Day == thursday_of_reporting_numbers[3].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158671997);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[4].Year && dtEst.Month == thursday_of_reporting_numbers[4].Month && dtEst.Day == thursday_of_reporting_numbers[4].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158670183);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[5].Year && dtEst.Month == thursday_of_reporting_numbers[5].Month && dtEst.Day == thursday_of_reporting_numbers[5].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158670208);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[6].Year && dtEst.Month == thursday_of_reporting_numbers[6].Month && dtEst.Day == thursday_of_reporting_numbers[6].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158670193);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[7].Year && dtEst.Month == thursday_of_reporting_numbers[7].Month && dtEst.Day == thursday_of_reporting_numbers[7].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158670154);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[8].Year && dtEst.Month == thursday_of_reporting_numbers[8].Month && dtEst.Day == thursday_of_reporting_numbers[8].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158670147);
                            }
                            else if (dtEst.Year == thursday_of_reporting_numbers[9].Year && dtEst.Month == thursday_of_reporting_numbers[9].Month && dtEst.Day == thursday_of_reporting_numbers[9].Day)
                            {
                                strSymbol += StringResources.DecodeString(-1158670172);
                            }
                            else
                            {
                                // A date matching none of the ten Thursdays still produces a
                                // record, with the raw date appended after a semicolon instead of
                                // a suffix.
                                Diagnostics.Log(TraceCategory.Warning, "Parse strExpDate Wrong:{0}", new object[] { strExpDate });
                                strSymbol = strSymbol + ";" + strExpDate;
                            }

                            // For NEW or DELETE actions, compared without case, field 3 and the
                            // first character of field 4 are added to both symbol and name. An
                            // empty field 4 adds nothing after the last semicolon.
                            if (string.Compare(strAction, "NEW", true) == 0 || string.Compare(strAction, "DELETE", true) == 0)
                            {
                                strSymbol = strSymbol + ";" + strEuro + ";" + (strEither.Length > 0 ? strEither.Substring(0, 1) : "");
                                objBasicReportData.SetName(objBasicReportData.GetName() + ";" + strEuro + ";" + (strEither.Length > 0 ? strEither.Substring(0, 1) : ""));
                            }

                            // Rows with any percent value zero or negative are dropped here, after
                            // the symbol and name were built. Because of the fallbacks above, this
                            // only rejects a row when the current-quarter value or a parsed
                            // optional value is not positive.
                            if (fltPercentChangeCurrQuEst <= 0 || fltPercentChangeNextYearEst <= 0 || fltPercentChangeNextQuEst <= 0 || fltPercentChangeCurrYearEst <= 0)
                            {
                                Diagnostics.Log(TraceCategory.Warning, "Error Parse dataline", new object[] { strSymbol });
                                continue;
                            }

                            objBasicReportData.SetSymbol(strSymbol);
                            objBasicReportData.SetCurrentQuarterChange(fltPercentChangeCurrQuEst);
                            objBasicReportData.SetNextQuarterChange(fltPercentChangeNextQuEst);
                            objBasicReportData.SetCurrentYearChange(fltPercentChangeCurrYearEst);
                            objBasicReportData.SetNextYearChange(fltPercentChangeNextYearEst);
                            objBasicReportData.SetCurrentQuarterEps(intCurrentQuarterEPS);
                            objBasicReportData.SetNextYearEps(intNextYearEPS);
                            // Every record carries the fetch day, not its own date field;
                            // ExportSchedule writes this as the date column.
                            objBasicReportData.SetDate(dtAdd);
                            lstBB.Add(objBasicReportData);
                            #endregion

                            Counter++;
                        }
                        // The reader is closed before the folder holding its file is deleted
                        // below.
                        stmReader.Dispose();

                        #endregion
                    }
                }
            }
        }

        // Runs after all the branches above. A failed delete is logged and does not change the
        // returned list.
        try
        {
            if (File.Exists(tempHtmlFilePath) == true)
                File.Delete(tempHtmlFilePath);
            if (Directory.Exists(tempExtractedFilesPath) == true)
                Directory.Delete(tempExtractedFilesPath, true);
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158670064), ex);
        }

        return lstBB;
    }

    /// <summary>
    /// Downloads the data file of a specific date.
    /// </summary>
    /// <param name="date">The day whose data is downloaded.</param>
    /// <param name="downloadTo">A file name to store the downloaded data.</param>
    /// <returns>True for success, false for failure.</returns>
    private bool DownloadForDate(DateTime date, string downloadTo)
    {
        // A URL template from the resource table; three tokens in it are replaced with the day,
        // month name and year.
        string Formobiljet = StringResources.DecodeString(-1158670070);

        DateTime thu = date;
        int intDay = thu.Day;
        string strDay = intDay.ToString();

        string strMonth = null;

        int intYear = thu.Year;
        string strYear = intYear.ToString();

        // The day is padded to two digits, so 7 becomes "07"; the year is written as-is and the
        // month as its full English name.
        if (strDay.Length == 1)
            strDay = "0" + strDay;

        switch (thu.Month)
        {
            case 1:
                strMonth = "January";
                break;
            case 2:
                strMonth = "February";
                break;
            case 3:
                strMonth = "March";
                break;
            case 4:
                strMonth = "April";
                break;
            case 5:
                strMonth = "May";
                break;
            case 6:
                strMonth = "June";
                break;
            case 7:
                strMonth = "July";
                break;
            case 8:
                strMonth = "August";
                break;
            case 9:
                strMonth = "September";
                break;
            case 10:
                strMonth = "October";
                break;
            case 11:
                strMonth = "November";
                break;
            case 12:
                strMonth = "December";
                break;
        }

        Formobiljet = Formobiljet.Replace(StringResources.DecodeString(-1158667806), strDay);
        Formobiljet = Formobiljet.Replace(StringResources.DecodeString(-1158668272), strMonth);
        Formobiljet = Formobiljet.Replace(StringResources.DecodeString(-1158669948), strYear);
        // The session must exist before the data request so the stored cookies go with it.
        EnsureSession();
        // Returns FetchToFile's result, where true can also mean an oversized response was
        // discarded.
        var data = DownloadFile(Formobiljet, downloadTo);

        return data;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Private method that logs in once to obtain the session cookies.
    /// </summary>
    private void EnsureSession()
    {
        if (sessionStarted == true) return;

        // Set before the requests, so a failed login is not retried by later calls, and both
        // request results are ignored. The first GET collects cookies that the POST of the login
        // form fields then sends back, and cookies from both stay in the shared collection.
        sessionStarted = true;

        // Request the login page to get a cookie
        FetchToFile("https://users.zacks.com/cgi-bin/users.pl", null, "http://www.zacks.com/research/default.php");

        // Next: get cookie by posting the access data to the member answers action page.
        PostToFile(
            "https://users.zacks.com/cgi-bin/access_member_answers.pl",
            null,
            "https://users.zacks.com/cgi-bin/users.pl",
            "rd.x=24&rd.y=15&unm=<USERNAME>&pwd=<PASSWORD>&rd=Go");
    }

    /// <summary>
    /// Downloads a file with the default referer.
    /// </summary>
    /// <param name="urlToFile">The URL from which to download a file.</param>
    /// <param name="to">A file name to store the data.</param>
    /// <returns>True for success, false for failue.</returns>
    internal bool DownloadFile(string urlToFile, string to)
    {
        // Uses a fixed referer and the shared cookies; FetchToFile decides what true and false
        // mean.
        return FetchToFile(urlToFile, to, "http://users.zacks.com/cgi-bin/users.pl");
    }

    /// <summary>
    /// GET a file or a web page using HttpWebRequest.
    /// </summary>
    /// <param name="URLToFile">The URL to file source.</param>
    /// <param name="DownloadTo">Where to download data.</param>
    /// <param name="strReferer">Referer URL.</param>
    /// <returns>True for success, false for failure.</returns>
    internal bool FetchToFile(string URLToFile, string DownloadTo, string strReferer)
    {
        bool bBlnResult = false;

        #region Create HTTP WebRequest
        HttpWebRequest objHttpWebRequest = WebRequest.Create(URLToFile) as HttpWebRequest;
        objHttpWebRequest.Accept = ("text/html, application/xhtml+xml, */*");

        // This Referer is overwritten by strReferer below, so only the caller's value is sent.
        objHttpWebRequest.Referer = ("http://www.zacks.com/index_zacks.php");
        objHttpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        objHttpWebRequest.UserAgent = ("Mozilla/5.0 (Windows NT 6.2; WOW64; Trident/7.0; rv:11.0) like Gecko");
        objHttpWebRequest.KeepAlive = true;
        // NoCacheNoStore bypasses the local cache, so each call goes to the server.
        objHttpWebRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
        objHttpWebRequest.AllowAutoRedirect = true;
        objHttpWebRequest.Expect = String.Empty;
        objHttpWebRequest.MaximumAutomaticRedirections = 10;
        objHttpWebRequest.Referer = strReferer;
        objHttpWebRequest.Method = "GET";
        objHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
        #endregion

        // A fresh container per request, seeded from the shared collection; cookies set by the
        // response are read back from it afterwards.
        objHttpWebRequest.CookieContainer = new CookieContainer();

        if (this.cookies != null && this.cookies.Count > 0)
        {
            objHttpWebRequest.CookieContainer.Add(this.cookies);
        }
        try
        {

            #region Get Response and Fill Cookie
            // GetResponse throws a WebException for error status codes and network failures, which
            // the catch below turns into false.
            HttpWebResponse objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
            // The response's Cookies are replaced by what the container holds for the request URI.
            // That includes the cookies sent plus any the response set, so the merge below only
            // adds names not stored yet.
            objHttpWebResponse.Cookies = objHttpWebRequest.CookieContainer.GetCookies(objHttpWebRequest.RequestUri);

            if (objHttpWebResponse.Cookies.Count > 0)
            {
                foreach (Cookie HW in objHttpWebResponse.Cookies)
                {
                    bool bFlag = false;
                    foreach (Cookie chw in this.cookies)
                    {
                        if (string.Compare(HW.Name, chw.Name, true) == 0)
                        {
                            bFlag = true;
                            break;
                        }
                    }

                    if (bFlag == false)
                        this.cookies.Add(HW);
                }
            }
            #endregion

            #region Create Response Stream
            // One byte more than 1 MiB: a body of up to 1,048,576 bytes fits with room to spare,
            // while one of 1,048,577 bytes or more fills the buffer exactly.
            int dwBuffSize = 1024 * 1024 + 1; //Create buffer larger than anticipated data size
            byte[] bBuff = new byte[dwBuffSize];
            int dwSize = 0, dwContinue;
            do
            {
                // Each read asks only for the space left. When the buffer is full that count is 0,
                // the read returns 0, and the loop ends with dwSize equal to dwBuffSize.
                dwContinue = objHttpWebResponse.GetResponseStream().Read(bBuff, dwSize, dwBuffSize - dwSize);
                if (dwContinue == 0 || dwSize >= dwBuffSize)
                    break;
                else
                    dwSize += dwContinue;

            } while (true);
            #endregion

            // A full buffer is treated as too large and nothing is written, yet the method still
            // returns true below.
            if (dwSize >= dwBuffSize)//Data Size is larger than buffer size, do not process data
            {

                Diagnostics.Log(TraceCategory.Warning, "File Download Failed! Data Size:{0}. Exceeds buffer size. Will discard data.", new object[] { dwSize });
            }
            else
            {
                // A null target, as in the login GET, means the body is read only to drain it.
                if (DownloadTo != null)
                {
                    // OpenOrCreate writes from the start without truncating. The target passed in
                    // through DownloadForDate comes from GetTempFileName and is empty, so the file
                    // ends up holding exactly the body.
                    FileStream WRS = new FileStream(DownloadTo, FileMode.OpenOrCreate);
                    WRS.Write(bBuff, 0, dwSize);
                    WRS.Flush();
                    WRS.Close();
                }
            }

            objHttpWebResponse.Close();
            bBlnResult = true;
        }
        catch (Exception ex)
        {
            // Any failure, including a status error, is reported on the console and in the log,
            // and the method returns false.
            this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "File Download Failed! Data Size:" + ex.Message);

            Diagnostics.Log(TraceCategory.Error, "Login Failed!,error information:", new object[0]);
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158670340), ex);

            bBlnResult = false;
        }
        return bBlnResult;
    }


    /// <summary>
    /// POST to a file or a web page using HttpWebRequest.
    /// </summary>
    /// <param name="URLToFile">The URL to file source.</param>
    /// <param name="DownloadTo">Where to download data.</param>
    /// <param name="strReferer">Referer URL.</param>
    /// <param name="PostData">The data to post.</param>
    /// <returns>True for success, false for failure.</returns>
    internal bool PostToFile(string URLToFile, string DownloadTo, string strReferer, string PostData)
    {
        bool bBlnResult = false;
        #region Create HTTP WebRequest
        HttpWebRequest objHttpWebRequest = WebRequest.Create(URLToFile) as HttpWebRequest;
        objHttpWebRequest.Accept = ("text/html, application/xhtml+xml, */*");

        // As in FetchToFile, this Referer is replaced by strReferer below.
        objHttpWebRequest.Referer = ("http://www.zacks.com/index_zacks.php");
        objHttpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        objHttpWebRequest.UserAgent = ("Mozilla/5.0 (Windows NT 6.2; WOW64; Trident/7.0; rv:11.0) like Gecko");
        objHttpWebRequest.KeepAlive = true;
        objHttpWebRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
        objHttpWebRequest.AllowAutoRedirect = true;
        objHttpWebRequest.Expect = String.Empty;
        objHttpWebRequest.MaximumAutomaticRedirections = 10;
        objHttpWebRequest.Referer = strReferer;
        objHttpWebRequest.Method = "POST";

        // Same cookie seeding as FetchToFile, so the login form is posted with the cookies from
        // the earlier GET.
        objHttpWebRequest.CookieContainer = new CookieContainer();

        if (this.cookies != null && this.cookies.Count > 0)
        {
            objHttpWebRequest.CookieContainer.Add(this.cookies);
        }

        // ContentLength counts the characters of PostData, which equals the bytes the StreamWriter
        // sends only while the data is ASCII, as URL-encoded form data is. The body is written
        // here, outside the try, so a failure opening or writing the request stream reaches the
        // caller instead of returning false.
        if (string.IsNullOrEmpty(PostData) == false)
        {
            objHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
            objHttpWebRequest.ContentLength = PostData.Length;
            StreamWriter RequestWriter = new StreamWriter(objHttpWebRequest.GetRequestStream());
            RequestWriter.Write(PostData);
            RequestWriter.Close();
        }
        else
        {
            objHttpWebRequest.ContentLength = 0;

        }
        #endregion

        try
        {

            #region Get Response and Fill Cookie
            // From here the handling matches FetchToFile: merge new cookie names, read up to the
            // buffer limit and optionally write the body to DownloadTo.
            HttpWebResponse objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
            objHttpWebResponse.Cookies = objHttpWebRequest.CookieContainer.GetCookies(objHttpWebRequest.RequestUri);
            if (objHttpWebResponse.Cookies.Count > 0)
            {
                foreach (Cookie HW in objHttpWebResponse.Cookies)
                {
                    bool bFlag = false;
                    foreach (Cookie chw in this.cookies)
                    {
                        if (string.Compare(HW.Name, chw.Name, true) == 0)
                        {
                            bFlag = true;
                            break;
                        }
                    }

                    if (bFlag == false)
                        this.cookies.Add(HW);
                }
            }
            #endregion

            #region Create Response Stream
            // Same limit as FetchToFile: a body that fills all 1,048,577 bytes is discarded while
            // the method still returns true.
            int dwBuffSize = 1024 * 1024 + 1; //Create buffer larger than anticipated data size

            byte[] bBuff = new byte[dwBuffSize];
            int dwSize = 0, dwContinue;
            do
            {
                dwContinue = objHttpWebResponse.GetResponseStream().Read(bBuff, dwSize, dwBuffSize - dwSize);
                if (dwContinue == 0 || dwSize >= dwBuffSize)
                    break;
                else
                    dwSize += dwContinue;

            } while (true);
            #endregion

            if (dwSize >= dwBuffSize)//Data Size is larger than buffer size, do not process data
            {

                Diagnostics.Log(TraceCategory.Warning, "File Download Failed! Data Size:{0}. Exceeds buffer size. Will discard data.", new object[] { dwSize });
            }
            else
            {
                if (DownloadTo != null)
                {
                    FileStream WRS = new FileStream(DownloadTo, FileMode.OpenOrCreate);
                    WRS.Write(bBuff, 0, dwSize);
                    WRS.Flush();
                    WRS.Close();
                }
            }

            objHttpWebResponse.Close();
            bBlnResult = true;
        }
        catch (Exception ex)
        {
            // Errors from sending or reading the response are logged as in FetchToFile and give
            // false.
            this.controller.Dispatch(UiLayer.ConsoleLog, -1, this, "File Download Failed! Data Size:" + ex.Message);

            Diagnostics.Log(TraceCategory.Error, "Login Failed!,error information:", new object[0]);
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158670340), ex);

            bBlnResult = false;
        }
        return bBlnResult;
    }

    #endregion
}
