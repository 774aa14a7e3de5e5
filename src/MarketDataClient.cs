/*
 * Downloads daily price data over HTTP and turns it into DataRecord lists or CSV-style text lines
 * for importers. Every download goes through DownloadFileWithReferer or PostFormToFile, which
 * share one cookie collection. r_LoginByWebSite runs once per instance before the history and
 * archive downloads, so later requests carry the cookies it gathered. There are three sources: a
 * per-symbol history file that ReadRecordRange cuts out by marker and splits into rows, a per-day
 * zip archive that LoadDayRecords extracts and parses, and a contract history page that
 * LoadRangeRecords searches for text that it then downloads as a CSV. ExportDailyRecords drives
 * the first two sources for all configured feeds, writes their records to a temporary file and
 * hands it to one of three importers chosen by the exchange scope.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using System.IO;

/// <summary>
/// Holds one session's cookies and the controller used for console messages, so a single instance
/// should serve a whole sequence of downloads. A new instance repeats the r_LoginByWebSite requests
/// on its first history or archive download.
/// </summary>
internal sealed class MarketDataClient
{
    #region Instance Fields...
    /// <summary>
    /// Receives console-log dispatches for progress and errors. It is set once by the constructor
    /// and is not null-checked before any dispatch.
    /// </summary>
    AppController _controller;
    /// <summary>
    /// Cookie jar shared by every request method. Each request gets a fresh CookieContainer seeded
    /// from this collection, and cookies from the response are copied back afterwards. It starts
    /// empty, so the first request carries no cookies.
    /// </summary>
    CookieCollection _cookies = new CookieCollection();
    /// <summary>
    /// Guards r_LoginByWebSite so its two requests run at most once per instance. It is set before
    /// those requests, so a failed attempt is not retried.
    /// </summary>
    bool _sessionStarted;
    #endregion Instance Fields...

    #region Constructors...
    /// <summary>
    /// Keeps the controller and forces TLS 1.2 through ServicePointManager. That is a process-wide
    /// setting: it changes the protocol choice for every later HttpWebRequest in the application,
    /// not only for this client's requests.
    /// </summary>
    internal MarketDataClient(AppController source)
    {
        _controller = source;

        // GET Compatibility with TLS1.2 connections
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    }
    #endregion Constructors...

    #region Static Helper Functions...
    /// <summary>
    /// Posts a decoded form body to a decoded URL with the same header set as the other request
    /// methods, then reads and discards the response body. Unlike DownloadFileWithReferer and
    /// PostFormToFile, it replaces _cookies wholesale with the response's cookies instead of
    /// merging them by name. Any exception is logged and swallowed, so the caller gets no success
    /// signal.
    /// </summary>
    private void BinanceFcmPost(string strSymbol, DateTime dtStartDate, DateTime dtEndDate)
    {
        string strUrl = $"{StringResources.DecodeString(-1158670798)}";
        string strPostData = $"{StringResources.DecodeString(-1158669584)}";

        HttpWebRequest request = WebRequest.Create(strUrl) as HttpWebRequest;
        request.Accept = $"{StringResources.DecodeString(-1158670908)}";
        request.Referer = $"{StringResources.DecodeString(-1158670798)}";
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.UserAgent = $"{StringResources.DecodeString(-1158670644)}";
        request.KeepAlive = true;
        request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        request.AllowAutoRedirect = true;
        request.Expect = string.Empty;
        request.MaximumAutomaticRedirections = 10;
        request.Method = $"{StringResources.DecodeString(-1158669621)}";
        // ContentLength must be set before GetRequestStream is called, because the request stream
        // is opened with that length; here it is the character count of the body.
        request.ContentLength = strPostData.Length;
        request.ContentType = $"{StringResources.DecodeString(-1158670485)}";
        request.CookieContainer = new CookieContainer();

        // Each call builds a new container and copies the shared cookies into it, so cookies
        // persist between requests only through _cookies.
        if ((_cookies != null) && (_cookies.Count > 0))
        {
            request.CookieContainer.Add(_cookies);
            Cookie tmpCookie = _cookies[0];
        }

        try
        {
            StreamWriter writer = new StreamWriter(request.GetRequestStream ());
            writer.Write(strPostData );
            writer.Close();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // Reads back every cookie the container now holds for the request URI. That covers the
            // cookies that were sent plus any the server set, and they are stored on the response
            // so the next step can copy them.
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            if (response.Cookies.Count > 0)
            {
                // Only a non-empty set replaces the shared collection; a response with no cookies
                // leaves the previous ones in place.
                _cookies = new CookieCollection();
                _cookies.Add(response.Cookies);
            }

            int iCookieCnt = _cookies.Count;

            // The body is read to the end and thrown away; only the cookie side effect of the
            // request is kept.
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            readStream.ReadToEnd();
            readStream.Close();
        }
        catch (Exception err)
        {
            Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158669480)}", err);
            string strErr = err.Message;
        }
    }
    /// <summary>
    /// Runs two export passes into the same output. The first pass downloads each configured
    /// symbol's history for the date range through ReadRecordRange. The second walks each calendar
    /// day from dtStartDate to dtEndDate inclusive and fetches the daily archive for days that have
    /// no dated entry yet. Each pass writes its records to a temporary file, hands that file to the
    /// importer picked by sExchange's scope, then deletes it. A null sExchange returns before
    /// anything is downloaded.
    /// </summary>
    internal void ExportDailyRecords(DateTime dtStartDate, DateTime dtEndDate, string strOutput, StoredEntry sExchange)
    {
        // One temp path serves both passes: the first pass deletes the file after its import, and
        // the second pass creates it again through a new StreamWriter.
        string strTempFileName = Path.GetTempFileName();

        DesktopAutomation pStringExtension = new DesktopAutomation();

        if (sExchange == null)
            return;

        _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158669442)}");
        // Monitor Data Download Update
        StreamWriter sw = new StreamWriter (strTempFileName);

        // Feed entries come from a section named by a decoded string, and each entry's RawValue is
        // passed to ReadRecordRange as the symbol.
        List<LocalizedEntry> arrPriceData = FeedDataLoader.LoadFeedsForSection($"{StringResources.DecodeString(-1158654710)}");
        foreach (LocalizedEntry pPriceData in arrPriceData)
        {
            _controller.Dispatch(UiLayer.ConsoleLog, -1, null, $"{StringResources.DecodeString(-1158661400)}{pPriceData.RawValue()}");
            // A null or empty result is logged and that symbol is skipped while the others still
            // run, so the export can be partial instead of failing as a whole.
            List<DataRecord> arrNewData = ReadRecordRange(pPriceData.RawValue(), dtStartDate, dtEndDate);
            if ((arrNewData == null) || (arrNewData.Count == 0))
            {
                _controller.Dispatch(UiLayer.ConsoleLog, -1, null, $"{StringResources.DecodeString(-1158671802)}{pPriceData.RawValue()}");
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158661546)}", pPriceData.RawValue());
                continue;
            }
            else
            {
                _controller.Dispatch(UiLayer.ConsoleLog, -1, null, $"{StringResources.DecodeString(-1158669545)}" + arrNewData.Count.ToString());
                Diagnostics.Log(TraceCategory.Normal, $"{StringResources.DecodeString(-1158661608)}", pPriceData.RawValue(), arrNewData.Count);
            }
            
            foreach (DataRecord pPriceData2 in arrNewData)
            {
                // The date column is month, day and year joined by a decoded separator, without
                // zero padding; for example 7 March yields 3 and 7, not 03 and 07. The format
                // string takes eight arguments in the order symbol, name, date, open, high, low,
                // close, volume, and every writer in this class uses this same line layout.
                string strDate = $"{pPriceData2.GetDate().Month.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Day.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Year.ToString()}";
                string strDataLine = string.Format($"{StringResources.DecodeString(-1158645971)}", pPriceData2.GetSymbol(), pPriceData2.GetName(), strDate, pPriceData2.GetOpen(), pPriceData2.GetHigh(), pPriceData2.GetLow(), pPriceData2.GetClose(), pPriceData2.GetVolume());

                sw.WriteLine(strDataLine);
            }
        }

        // The writer has to be flushed and disposed before the file reaches an importer; otherwise
        // buffered lines would be missing and the file would still be held open.
        sw.Flush();
        sw.Dispose();

        // Scope is compared case-insensitively against three decoded names. A scope that matches
        // none of them skips the import, and the temp file is still deleted below.
        if (String.Compare(sExchange.GetScope(), $"{StringResources.DecodeString(-1158646321)}", true) == 0)
        {
            _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158669555)}");
            DesktopAutomation.ExecuteScriptFile(strOutput, strTempFileName, ImportMode.WriteHQDatas);
        }
        else if (String.Compare(sExchange.GetScope(), $"{StringResources.DecodeString(-1158645711)}", true) == 0)
        {
            _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158669555)}");
            // A new writer is created for each import and disposed right after it; the second pass
            // creates its own instance on the same output.
            ZenranixWriter pDBCache = new ZenranixWriter(strOutput);
            pDBCache.ImportCsvFile(strTempFileName);
            pDBCache.Dispose();
        }
        else if (String.Compare(sExchange.GetScope(), $"{StringResources.DecodeString(-1158645471)}", true) == 0)
        {
            // This importer also receives the same decoded section name that the feeds were loaded
            // from.
            DataLoader.ImportStandardCsv(strOutput, $"{StringResources.DecodeString(-1158654710)}", strTempFileName);
        }

        if (File.Exists(strTempFileName) == true)
        {
            File.Delete(strTempFileName);
        }

        _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158671964)}");
        // Day Data Download Update
        {
            // Dated entries already stored for the same section. A day is downloaded only when no
            // stamp here has the same year, month and day, so the time part of a stamp is ignored.
            List<DatedLabel> symbolCols = FeedDataLoader.LoadDatedEntries($"{StringResources.DecodeString(-1158654710)}");
            
            sw = new StreamWriter(strTempFileName);

            // The condition makes dtEndDate inclusive. With start 1 March and end 3 March, the
            // loop runs for 1, 2 and 3 March, because 3 March is still before 4 March. dtStartDate
            // is the loop cursor, and every branch advances it by one day, which keeps the loop
            // finite.
            while (dtStartDate < dtEndDate.AddDays(1))
            {
                bool bFound = false;
                foreach (DatedLabel pSymbolCol in symbolCols)
                {
                    // Linear scan over all stored stamps for every day, so the cost grows with
                    // days times stored entries.
                    if ((pSymbolCol.Stamp().Day == dtStartDate.Day) &&
                        (pSymbolCol.Stamp().Month == dtStartDate.Month) &&
                        (pSymbolCol.Stamp().Year == dtStartDate.Year))
                    {
                        // 이미 데이터가 있으므로 넘어감.
                        bFound = true;
                        break;
                    }
                }
                if (bFound == false)
                {
                    _controller.Dispatch(UiLayer.ConsoleLog, -1, null, $"{StringResources.DecodeString(-1158661400)}{dtStartDate.ToShortDateString()}");
                    List<DataRecord> arrNewData = LoadDayRecords(dtStartDate);
                    if ((arrNewData == null) || (arrNewData.Count == 0))
                    {
                        // The cursor is advanced before the weekday test, so both the test and the
                        // logged date concern the following day. A failed Friday moves to Saturday
                        // and logs nothing, while a failed Sunday moves to Monday and logs
                        // Monday's date.
                        dtStartDate = dtStartDate.AddDays(1);
                        if ((dtStartDate.DayOfWeek != DayOfWeek.Saturday) && (dtStartDate.DayOfWeek != DayOfWeek.Sunday))
                        {
                            _controller.Dispatch(UiLayer.ConsoleLog, -1, null, $"{StringResources.DecodeString(-1158671802)}{dtStartDate.ToShortDateString()}");
                            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158661546)}", dtStartDate.ToString());
                        }
                    }
                    else
                    {
                        _controller.Dispatch(UiLayer.ConsoleLog, -1, null, $"{StringResources.DecodeString(-1158669529)}" + arrNewData.Count.ToString());
                        Diagnostics.Log(TraceCategory.Normal, $"{StringResources.DecodeString(-1158671859)}", arrNewData.Count );
                        // Advancing here, before the records are written, does not change them,
                        // because each record already carries the date LoadDayRecords gave it.
                        dtStartDate = dtStartDate.AddDays(1);
                        foreach (DataRecord pPriceData2 in arrNewData)
                        {
                            string strDate = $"{pPriceData2.GetDate().Month.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Day.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Year.ToString()}";
                            string strDataLine = string.Format($"{StringResources.DecodeString(-1158645971)}", pPriceData2.GetSymbol(), pPriceData2.GetName(), strDate, pPriceData2.GetOpen(), pPriceData2.GetHigh(), pPriceData2.GetLow(), pPriceData2.GetClose(), pPriceData2.GetVolume());

                            sw.WriteLine(strDataLine);
                        }
                    }
                }
                else
                {
                    dtStartDate = dtStartDate.AddDays(1);
                }
            }

            sw.Flush();
            sw.Dispose();

            // Same three-way importer dispatch as the first pass, now applied to the daily-archive
            // records.
            if (String.Compare(sExchange.GetScope(), $"{StringResources.DecodeString(-1158646321)}", true) == 0)
            {
                _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158671654)}");
                DesktopAutomation.ExecuteScriptFile(strOutput, strTempFileName, ImportMode.WriteHQDatas);
            }
            else if (String.Compare(sExchange.GetScope(), $"{StringResources.DecodeString(-1158645711)}", true) == 0)
            {
                _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158661360)}");
                ZenranixWriter pDBCache = new ZenranixWriter(strOutput);
                pDBCache.ImportCsvFile(strTempFileName);
                pDBCache.Dispose();
            }
            else if (String.Compare(sExchange.GetScope(), $"{StringResources.DecodeString(-1158645471)}", true) == 0)
            {
                DataLoader.ImportStandardCsv(strOutput, $"{StringResources.DecodeString(-1158654710)}", strTempFileName);
            }

            if (File.Exists(strTempFileName) == true)
            {
                File.Delete(strTempFileName);
            }
        }
    }

    /// <summary>
    /// Downloads the zip archive for one day, extracts it and parses its single file into
    /// DataRecords, all stamped with dtDate. It always returns a list, which is empty when the
    /// download, the extraction or the file-count check fails. The archive file and the extraction
    /// directory are removed at the end.
    /// </summary>
    internal List<DataRecord> LoadDayRecords(DateTime dtDate)
    {
        List<DataRecord> arrNewData = new List<DataRecord>();
        // Two temp names: the first receives the downloaded archive, and the second is borrowed
        // only as a unique path for the extraction directory.
        string strCsvTempFileName = Path.GetTempFileName();
        string strTempFileName = Path.GetTempFileName();

        if (DownloadDayArchive(dtDate, strCsvTempFileName) == false)
        {
            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158671626)}", dtDate.ToString());
        }
        else
        {
            bool bExtracted = true;
            try
            {
                // Path.GetTempFileName already created an empty file at this path. It is removed
                // because the code below expects a directory with that name after extraction.
                if (File.Exists(strTempFileName) == true)
                {
                    File.Delete(strTempFileName);
                }

                ZipHelper.ExtractArchive(strCsvTempFileName, strTempFileName, null, false);
            }
            catch (Exception exc)
            {
                _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158661239)}" + dtDate.ToShortDateString());
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158661239)}", dtDate);
                Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158661026)}", exc);

                bExtracted = false;
            }

            if (bExtracted == true)
            {
                // Extraction is expected to leave a directory at strTempFileName; if none exists,
                // the day yields no records.
                if (Directory.Exists(strTempFileName) == false)
                {
                    _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158661008)}");
                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158661008)}");
                }
                else
                {
                    string[] filearray = Directory.GetFiles(strTempFileName);
                    // Exactly one extracted file is accepted. Zero files or several files are
                    // reported, and the day yields an empty list.
                    if ((filearray == null) || (filearray.Length != 1))
                    {
                        _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158661095)}");
                        Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158661095)}");
                    }
                    else
                    {
                        StreamReader srReader = new StreamReader(filearray[0]);
                        string sRead = null;
                        int nCounter = 0;

                        while ((sRead = srReader.ReadLine()) != null)
                        {
                            // The first line is treated as a header and skipped; nCounter only
                            // matters for this test.
                            if (nCounter == 0)
                            {
                                nCounter++;
                                continue;
                            }

                            sRead = sRead.Trim();
                            // Splits on every character of a decoded delimiter string. Rows with
                            // fewer than nine fields are dropped without any log entry.
                            string[] arrTokens = sRead.Split(StringResources.DecodeString(-1158650266).ToCharArray());
                            if ((arrTokens != null) && (arrTokens.Length >= 9))
                            {
                                // Column map: 0 is the symbol; 1 is held in strClose but only
                                // extends the symbol; 2 is high, 3 is low, 4 is the last price
                                // used as close, 5 is open, and 8 is a count used as volume.
                                // Columns 6 and 7 are not read.
                                string strSymbol = arrTokens[0].Trim();
                                string strClose = arrTokens[1];
                                string strHigh = arrTokens[2].Trim();
                                string strLow = arrTokens[3].Trim();
                                string strLast = arrTokens[4].Trim();
                                string strOpen = arrTokens[5].Trim();
                                string strCnt = arrTokens[8].Trim();

                                if (strClose != null)
                                {
                                    strClose = strClose.Trim();
                                }
                                float fHigh = 0.0f, fLow = 0.0f, fClose = 0.0f, fOpen = 0.0f;
                                int iCnt = 0;

                                // Unless column 1 equals one of two decoded values, ignoring case,
                                // the symbol becomes symbol plus a decoded separator plus column
                                // 1. Rows that differ only in that column therefore produce
                                // distinct symbols.
                                if ((String.Compare(strClose, $"{StringResources.DecodeString(-1158650173)}", true) != 0) && (String.Compare(strClose, $"{StringResources.DecodeString(-1158669368)}", true) != 0))
                                {
                                    strSymbol = $"{strSymbol}{StringResources.DecodeString(-1158670191)}{strClose}";
                                }

                                // Open is the only required value: a row whose open does not parse
                                // is skipped. A bad high, low or close falls back to the open, and
                                // a bad count falls back to 0; for example, a row with a blank
                                // high gets high equal to open. float.TryParse uses the current
                                // culture, so the decimal separator follows the machine's
                                // settings.
                                if (float.TryParse(strOpen, out fOpen) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158661071)}", strOpen);
                                    continue;
                                }

                                if (float.TryParse(strHigh, out fHigh) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660901)}", strHigh);
                                    fHigh = fOpen;
                                }
                                if (float.TryParse(strLow, out fLow) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660866)}", strLow);
                                    fLow = fOpen;
                                }

                                if (float.TryParse(strLast, out fClose) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660991)}", strLast);
                                    fClose = fOpen;
                                }

                                if (int.TryParse(strCnt, out iCnt) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660955)}", strCnt);
                                    iCnt = 0;
                                }

                                // Name is set to the same text as Symbol.
                                DataRecord pNewData = new DataRecord();
                                pNewData.SetSymbol(strSymbol);
                                pNewData.SetName(strSymbol);
                                pNewData.SetOpen(fOpen);
                                pNewData.SetHigh(fHigh);
                                pNewData.SetLow(fLow);
                                pNewData.SetClose(fClose);
                                pNewData.SetVolume(iCnt);
                                pNewData.SetDate(dtDate);
                                arrNewData.Add(pNewData);
                                nCounter++;
                            }
                        }
                        // The reader is disposed before the cleanup below deletes the directory
                        // that holds its file.
                        srReader.Dispose();
                    }
                }
            }
        }

        // Cleanup errors are logged and swallowed, so the parsed records are still returned.
        try
        {
            //임시파일 삭제
            if (File.Exists(strCsvTempFileName) == true)
            {
                File.Delete(strCsvTempFileName);
            }
            if (Directory.Exists(strTempFileName) == true)
            {
                Directory.Delete(strTempFileName, true);
            }
        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158661026)}", exc);
        }
        return arrNewData;
    }
    /// <summary>
    /// Builds the archive URL for dtDate by replacing three decoded placeholders with the padded
    /// day, a month token and the year. It then runs the one-time session setup, downloads into
    /// strTempFileName and returns DownloadFile's result.
    /// </summary>
    bool DownloadDayArchive(DateTime dtDate, string strTempFileName)
    {
        string strURLRoot = $"{StringResources.DecodeString(-1158669321)}";
        string strDay, strMonth, strYear;

        System.Int32 iDate = dtDate.Day;
        strDay = iDate.ToString();
        strMonth = null;
        System.Int32 iYear = dtDate.Year;
        strYear = iYear.ToString();

        // Single-digit days get a decoded pad prefix, so day 5 is padded while day 15 is used as
        // is.
        if (strDay.Length == 1)
            strDay = $"{StringResources.DecodeString(-1158661843)}" + strDay;

        // Every month from 1 to 12 has a case, so strMonth is always set for a valid DateTime. The
        // tokens come from decoded strings, not from the month number.
        switch (dtDate.Month)
        {
            case 1:
                strMonth = $"{StringResources.DecodeString(-1158657770)}";
                break;
            case 2:
                strMonth = $"{StringResources.DecodeString(-1158657764)}";
                break;
            case 3:
                strMonth = $"{StringResources.DecodeString(-1158657782)}";
                break;
            case 4:
                strMonth = $"{StringResources.DecodeString(-1158657744)}";
                break;
            case 5:
                strMonth = $"{StringResources.DecodeString(-1158657730)}";
                break;
            case 6:
                strMonth = $"{StringResources.DecodeString(-1158657756)}";
                break;
            case 7:
                strMonth = $"{StringResources.DecodeString(-1158657582)}";
                break;
            case 8:
                strMonth = $"{StringResources.DecodeString(-1158657576)}";
                break;
            case 9:
                strMonth = $"{StringResources.DecodeString(-1158657594)}";
                break;
            case 10:
                strMonth = $"{StringResources.DecodeString(-1158657588)}";
                break;
            case 11:
                strMonth = $"{StringResources.DecodeString(-1158657542)}";
                break;
            case 12:
                strMonth = $"{StringResources.DecodeString(-1158657568)}";
                break;
        }

        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158667806)}", strDay);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158668272)}", strMonth);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158669948)}", strYear);

        // Session setup has to run before the download so that the request carries the cookies it
        // gathered.
        r_LoginByWebSite();

        bool bRet = DownloadFile(strURLRoot, strTempFileName);

        return bRet;
    }
    /// <summary>
    /// On the first call only, sends a request through DownloadFileWithReferer and then a request
    /// with no body through PostFormToFile. Both pass null file names, so both bodies are
    /// discarded; their only lasting effect is the cookies they merge into _cookies. Their results
    /// are ignored, so a failure here shows up only in the log and in later downloads.
    /// </summary>
    private void r_LoginByWebSite()
    {
        if (_sessionStarted == true)
            return;
        _sessionStarted = true;

        // The URL fetched here becomes the referer of the second request, and it is also the fixed
        // referer DownloadFile uses.
        DownloadFileWithReferer($"{StringResources.DecodeString(-1158669236)}", null, $"{StringResources.DecodeString(-1158671008)}");
        PostFormToFile($"{StringResources.DecodeString(-1158669250)}", null, $"{StringResources.DecodeString(-1158669236)}", null);
    }
    /// <summary>
    /// Downloads with the same decoded referer that the session setup's first request targets.
    /// </summary>
    internal bool DownloadFile(string strUrl, string TempFileName)
    {
        return DownloadFileWithReferer(strUrl, TempFileName, $"{StringResources.DecodeString(-1158669236)}");
    }
    /// <summary>
    /// Sends a request with the shared headers and cookies, merges new response cookies into
    /// _cookies, and buffers at most 1 MiB of the body. When TempFileName is not null and the body
    /// fits, the body is written to that file. Returns true once the response has been read,
    /// including when the body was too large and nothing was written. Returns false on any
    /// exception, which GetResponse also raises for error status codes.
    /// </summary>
    internal bool DownloadFileWithReferer(string strUrl, string TempFileName, string strReferer)
    {
        bool bRet = false;
        HttpWebRequest request = WebRequest.Create(strUrl) as HttpWebRequest;
        request.Accept = $"{StringResources.DecodeString(-1158670908)}";
        request.Referer = $"{StringResources.DecodeString(-1158670798)}";
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.UserAgent = $"{StringResources.DecodeString(-1158670644)}";
        request.KeepAlive = true;
        request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        request.AllowAutoRedirect = true;
        request.Expect = string.Empty;
        request.MaximumAutomaticRedirections = 10;
        // This assignment replaces the referer set a few lines above, so the strReferer argument
        // is what gets sent.
        request.Referer = strReferer;
        request.Method = $"{StringResources.DecodeString(-1158670467)}";
        request.CookieContainer = new CookieContainer();

        if ((_cookies != null) && (_cookies.Count > 0))
        {
            request.CookieContainer.Add(_cookies);
            Cookie tmpCookie = _cookies[0];
        }

        try
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            if (response.Cookies.Count > 0)
            {
                // Merge rule: a response cookie is added only when no stored cookie has the same
                // name, ignoring case. A new value for an existing name is therefore not picked
                // up, and the first value seen for each name is kept.
                foreach (Cookie cookie in response.Cookies)
                {
                    // 이미 존재하는 cookie인지 아닌지 체크
                    bool bFind = false;
                    foreach (Cookie cookie2 in _cookies)
                    {
                        if (String.Compare(cookie.Name, cookie2.Name, true) == 0)
                        {
                            bFind = true;
                            break;
                        }
                    }
                    if (bFind == false)
                        _cookies.Add(cookie);
                }
            }
            // Capacity is 1,048,577 bytes, one more than 1 MiB. A body of exactly 1,048,576 bytes
            // fits, and any body that fills the whole buffer is treated as too large.
            int iDownloadAbleSize = 1024 * 1024 + 1;

            byte[] buf = new byte[iDownloadAbleSize];
            int numread = 0, numread2;
            // Each Read appends at offset numread with the remaining capacity. Once the buffer is
            // full, the requested count is 0, Read returns 0 and the loop ends, so numread never
            // exceeds the buffer size.
            while ((numread2 = response.GetResponseStream().Read(buf, numread, iDownloadAbleSize - numread)) != 0)
            {
                if (numread >= iDownloadAbleSize)
                    break;
                numread += numread2;
            }
            // A full buffer means the body may continue past it, so nothing is written, yet the
            // method still reports success.
            if (numread >= iDownloadAbleSize)
            {
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158670541)}", numread);
            }
            else
            {
                byte[] arrData = new byte[numread];
                for (int i = 0; i < numread; ++i)
                {
                    arrData[i] = buf[i];
                }

                if (TempFileName != null)
                {
                    // FileMode.OpenOrCreate does not truncate, so the target should be new or
                    // empty, such as a fresh Path.GetTempFileName file; otherwise, old bytes past
                    // numread would remain in the file.
                    FileStream fileStream = new FileStream(TempFileName, FileMode.OpenOrCreate);
                    fileStream.Write(buf, 0, numread);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }

            response.Close();

            bRet = true;
        }
        catch (Exception error)
        {
            // Any failure, including a WebException for an error status or a timeout, is logged to
            // the console and the trace log and becomes a false result.
            _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158670547)}" + error.Message);
            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158670396)}");
            Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158670340)}", error);
            string strErr = error.Message;
            bRet = false;
        }
        return bRet;
    }
    /// <summary>
    /// Same request and response handling as DownloadFileWithReferer, but it uses the decoded
    /// method name shared with the other form post and can send szGetData as the request body. A
    /// null or empty szGetData sends a Content-Length of 0. Returns false on any exception and true
    /// otherwise, even when an oversized body was not written.
    /// </summary>
    internal bool PostFormToFile(string strUrl, string strTempFileName, string strReferer, string szGetData)
    {
        bool bRet = false;
        HttpWebRequest request = WebRequest.Create(strUrl) as HttpWebRequest;
        request.Accept = $"{StringResources.DecodeString(-1158670908)}";
        request.Referer = $"{StringResources.DecodeString(-1158670798)}";
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.UserAgent = $"{StringResources.DecodeString(-1158670644)}";
        request.KeepAlive = true;
        request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        request.AllowAutoRedirect = true;
        request.Expect = string.Empty;
        request.MaximumAutomaticRedirections = 10;
        request.Referer = strReferer;
        request.Method = $"{StringResources.DecodeString(-1158669621)}";
        
        if (string.IsNullOrEmpty(szGetData) == false)
        {
            // ContentLength has to be set before GetRequestStream, because the request stream is
            // opened with that length.
            request.ContentLength = szGetData.Length;
            StreamWriter writer = new StreamWriter(request.GetRequestStream());
            writer.Write(szGetData);
            writer.Close();
        }
        else
        {
            request.ContentLength = 0;
        }
        
        request.CookieContainer = new CookieContainer();

        if ((_cookies != null) && (_cookies.Count > 0))
        {
            request.CookieContainer.Add(_cookies);
            Cookie tmpCookie = _cookies[0];
        }

        try
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Cookies = request.CookieContainer.GetCookies(request.RequestUri);
            if (response.Cookies.Count > 0)
            {
                // Same name-based, case-insensitive merge as in DownloadFileWithReferer: cookies
                // with a name already stored are not replaced.
                foreach (Cookie cookie in response.Cookies)
                {
                    // 이미 존재하는 cookie인지 아닌지 체크
                    bool bFind = false;
                    foreach (Cookie cookie2 in _cookies)
                    {
                        if (String.Compare(cookie.Name, cookie2.Name, true) == 0)
                        {
                            bFind = true;
                            break;
                        }
                    }
                    if (bFind == false)
                        _cookies.Add(cookie);
                }
            }
            // Same limit of 1 MiB plus one byte and the same read loop as DownloadFileWithReferer.
            int iDownloadAbleSize = 1024 * 1024 + 1;

            byte[] buf = new byte[iDownloadAbleSize];
            int numread = 0, numread2;
            while ((numread2 = response.GetResponseStream().Read(buf, numread, iDownloadAbleSize - numread)) != 0)
            {
                if (numread >= iDownloadAbleSize)
                    break;
                numread += numread2;
            }
            if (numread >= iDownloadAbleSize)
            {
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158670541)}", numread);
            }
            else
            {
                byte[] arrData = new byte[numread];
                for (int i = 0; i < numread; ++i)
                {
                    arrData[i] = buf[i];
                }

                if (strTempFileName != null)
                {
                    FileStream fileStream = new FileStream(strTempFileName, FileMode.OpenOrCreate);
                    fileStream.Write(buf, 0, numread);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }

            response.Close();

            bRet = true;
        }
        catch (Exception error)
        {
            _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158670547)}" + error.Message);
            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158670396)}");
            Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158670340)}", error);
            string strErr = error.Message;
            bRet = false;
        }
        return bRet;
    }
    #endregion Static Helper Functions...
    
    /// <summary>
    /// Writes every record that ReadRecordRange returns for the symbol and range to strOutput, one
    /// line each in the shared layout. The output is created or truncated before the download
    /// starts, so a failed download leaves an empty file.
    /// </summary>
    internal void WriteRecordsToFile(string strSymbol, DateTime dtStartDate, DateTime dtEndDate, string strOutput)
    {
        StreamWriter sw = new StreamWriter(strOutput);
        List<DataRecord> arrNewData = ReadRecordRange(strSymbol, dtStartDate, dtEndDate);
        foreach (DataRecord pPriceData2 in arrNewData)
        {
            string strDate = $"{pPriceData2.GetDate().Month.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Day.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Year.ToString()}";
            string strDataLine = string.Format($"{StringResources.DecodeString(-1158645971)}", pPriceData2.GetSymbol(), pPriceData2.GetName(), strDate, pPriceData2.GetOpen(), pPriceData2.GetHigh(), pPriceData2.GetLow(), pPriceData2.GetClose(), pPriceData2.GetVolume());
            sw.WriteLine(strDataLine);
        }
        sw.Flush();
        sw.Dispose();
    }
    /// <summary>
    /// Downloads the symbol's history into a temp file, reads it whole, deletes it, and keeps the
    /// text between a decoded marker and the position StringTagHelper returns for the same marker.
    /// That span holds rows separated by ':'; each row's comma-separated fields are date, close,
    /// high, low, open and an optional volume. The returned list is empty, not null, on any
    /// failure, and rows parsed before an exception are kept.
    /// </summary>
    internal List<DataRecord> ReadRecordRange(string strSymbol, DateTime dtStartDate, DateTime dtEndDate)
    {
        List<DataRecord> arrNewData = new List<DataRecord>();
        // CSV 파일을 임시 파일에 저장 한뒤 csv파일을 read해서 필요한 거만 parsing한다.
        string strTempFileName = Path.GetTempFileName();

        // A failed download logs the symbol and start date, deletes the temp file and returns the
        // empty list.
        if (DownloadQuoteHistory(strSymbol, dtStartDate, dtEndDate, strTempFileName) == false)
        {
            _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668235)}" + strSymbol + $"{StringResources.DecodeString(-1158660452)}" + dtStartDate);
            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158669158)}", strSymbol, dtStartDate);
            if (File.Exists(strTempFileName) == true)
                File.Delete(strTempFileName);
        }
        else
        {
            // The whole file is read into memory and the temp file is deleted before parsing, so a
            // parse error leaves nothing behind on disk.
            StreamReader sr = new StreamReader(strTempFileName);
            string strFile = sr.ReadToEnd();
            int iIndex = 0;
            sr.Dispose();

            if (File.Exists(strTempFileName) == true)
                File.Delete(strTempFileName);

            // The text is cut to start at the first marker. The second lookup then runs on that
            // shortened text from position 0, and the cut ends at the index it returns. A negative
            // index at either step leaves the list empty.
            iIndex = StringTagHelper.FindTagIndex($"{StringResources.DecodeString(-1158669141)}", strFile);
            if (iIndex >= 0)
            {
                strFile = strFile.Substring(iIndex);
                iIndex = StringTagHelper.FindTagIndexFrom($"{StringResources.DecodeString(-1158669141)}", strFile, 0);
                if (iIndex >= 0)
                {
                    strFile = strFile.Substring(0, iIndex);
                    // Empty entries are removed, so consecutive ':' separators or a trailing ':'
                    // produce no blank rows.
                    string[] rows = strFile.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                    // The try wraps the whole row loop, so one exception stops all remaining rows
                    // but keeps the rows already added.
                    try
                    {
                        foreach (string row in rows)
                        {
                            string[] values = row.Split(',');
                            // Rows with fewer than five fields are logged and skipped. A sixth
                            // field, when present, is the volume; otherwise a decoded default
                            // string is parsed in its place.
                            if (values.Length < 5)
                            {
                                _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668975)}" + row);
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668938)}", row);
                                continue;
                            }

                            // Spaces, tabs and double quotes are stripped from both ends of each
                            // field.
                            string strDate = values[0].Trim(new char[] { ' ', '\t', '"' });
                            string strClose = values[1].Trim(new char[] { ' ', '\t', '"' });
                            string strHigh = values[2].Trim(new char[] { ' ', '\t', '"' });
                            string strLow = values[3].Trim(new char[] { ' ', '\t', '"' });
                            string strOpen = values[4].Trim(new char[] { ' ', '\t', '"' });
                            string strVolume = $"{StringResources.DecodeString(-1158661843)}";
                            if (values.Length >= 6)
                            {
                                strVolume = values[5].Trim(new char[] { ' ', '\t', '"' });
                            }

                            float fOpen, fHigh, fLow, fClose, fVolume;

                            int iYear, iMonth, iDay;
                            // A date that fails TryParseDate skips only that row. A parsed date
                            // with an impossible day, such as 31 in a 30-day month, throws in the
                            // DateTime constructor, and the catch below then ends parsing for all
                            // remaining rows.
                            if (TryParseDate(strDate, out iYear, out iMonth, out iDay) == false)
                            {
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158669029)}", row, strDate);
                                continue;
                            }

                            DateTime dtDate = new DateTime(iYear, iMonth, iDay);

                            // 시가 고가 저가 및 종가 체크
                            if (float.TryParse(strOpen, out fOpen) == false)
                            {
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668994)}", row, strOpen);
                                continue;
                            }

                            // Close, high and low fall back to the open when they do not parse, so
                            // a row with only a valid open still yields a flat bar.
                            if (float.TryParse(strClose, out fClose) == false)
                            {
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668864)}", row, strClose);
                                fClose = fOpen;
                            }
                            if (float.TryParse(strHigh, out fHigh) == false)
                            {
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668821)}", row, strHigh);
                                fHigh = fOpen;
                            }
                            if (float.TryParse(strLow, out fLow) == false)
                            {
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668914)}", row, strLow);
                                fLow = fOpen;
                            }

                            // Volume is parsed as a float and truncated to an int when stored, so
                            // 1234.9 becomes 1234.
                            if (float.TryParse(strVolume, out fVolume) == false)
                            {
                                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668718)}", row, strVolume);
                                fVolume = 0.0f;
                            }

                            DataRecord pNewData = new DataRecord();
                            // Records carry the symbol as it was passed in, not the upper-cased,
                            // normalized form used in the URL.
                            pNewData.SetSymbol(strSymbol);
                            pNewData.SetName(strSymbol);
                            pNewData.SetDate(dtDate);
                            pNewData.SetOpen(fOpen);
                            pNewData.SetHigh(fHigh);
                            pNewData.SetLow(fLow);
                            pNewData.SetClose(fClose);
                            pNewData.SetVolume((int)fVolume);
                            arrNewData.Add(pNewData);
                        }
                    }
                    catch (Exception exc)
                    {
                        _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668677)}" + strSymbol);
                        Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668797)}", strSymbol);
                        Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158668760)}", exc);
                    }
                }
            }
        }
        
        return arrNewData;
    }

    /// <summary>
    /// Same as WriteRecordsToFile but fed by LoadRangeRecords, and it logs the record count first.
    /// The output is truncated before the download, so a failure leaves it empty.
    /// </summary>
    internal void WriteRangeRecords(string strSymbol, DateTime dtStartDate, DateTime dtEndDate, string strOutput)
    {
        StreamWriter sw = new StreamWriter(strOutput);
        List<DataRecord> arrNewData = LoadRangeRecords(strSymbol, dtStartDate, dtEndDate);
        _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668601)}" + arrNewData.Count.ToString() + $"{StringResources.DecodeString(-1158668554)}" + strSymbol);
        foreach (DataRecord pPriceData2 in arrNewData)
        {
            string strDate = $"{pPriceData2.GetDate().Month.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Day.ToString()}{StringResources.DecodeString(-1158655281)}{pPriceData2.GetDate().Year.ToString()}";
            string strDataLine = string.Format($"{StringResources.DecodeString(-1158645971)}", pPriceData2.GetSymbol(), pPriceData2.GetName(), strDate, pPriceData2.GetOpen(), pPriceData2.GetHigh(), pPriceData2.GetLow(), pPriceData2.GetClose(), pPriceData2.GetVolume());
            sw.WriteLine(strDataLine);
        }
        sw.Flush();
        sw.Dispose();
    }
    /// <summary>
    /// Two-step download: the contract history page is fetched first, a piece of text is cut out of
    /// it after the sixth occurrence of a decoded marker, and that text is appended to a decoded
    /// base URL to fetch a CSV. The CSV's rows become records whose symbol may carry a suffix from
    /// column 1. Returns an empty list when either download, the marker search or the prefix check
    /// fails.
    /// </summary>
    internal List<DataRecord> LoadRangeRecords(string strSymbol, DateTime dtStartDate, DateTime dtEndDate)
    {
        List<DataRecord> arrNewData = new List<DataRecord>();
        // CSV 파일을 임시 파일에 저장 한뒤 csv파일을 read해서 필요한 거만 parsing한다.
        string strTempFileName = Path.GetTempFileName();

        // A failed first download logs the symbol and the short start date, deletes the temp file
        // and returns the empty list.
        if (DownloadContractHistory(strSymbol, dtStartDate, dtEndDate, strTempFileName) == false)
        {
            _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668235)}" + strSymbol + $"{StringResources.DecodeString(-1158660452)}" + dtStartDate.ToShortDateString());
            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158669158)}", strSymbol, dtStartDate);
            if (File.Exists(strTempFileName) == true)
                File.Delete(strTempFileName);
        }
        else
        {
            StreamReader sr = new StreamReader(strTempFileName);
            string sRead = null;
            string strFile = sr.ReadToEnd();
            int iIndex = 0;
            sr.Dispose();

            sRead = strFile;

            bool bMarkerFound = true;
            // Each pass searches from index 1, so a marker at the very start of the current text
            // is passed over and the next one is found. After six passes, sRead starts at the
            // sixth match located after position 0 of the page. If fewer matches exist, the page
            // is rejected.
            for (int i = 0; i < 6; ++i)
            {
                iIndex = sRead.IndexOf($"{StringResources.DecodeString(-1158668566)}", 1, StringComparison.CurrentCultureIgnoreCase);
                if (iIndex < 0)
                {
                    bMarkerFound = false;
                    break;
                }
                sRead = sRead.Substring(iIndex, sRead.Length - iIndex);
            }

            if (bMarkerFound == true)
            {
                // The tag value needs at least five characters, since Substring(0, 5) throws
                // otherwise and this method does not catch that exception. Its first five
                // characters must also equal a decoded prefix, ignoring case.
                string strDateTxt = StringTagHelper.ExtractTagValue($"{StringResources.DecodeString(-1158668655)}", sRead);
                strDateTxt = strDateTxt.Trim();
                sRead = strDateTxt.Substring(0, 5);
                if (String.Compare(sRead, $"{StringResources.DecodeString(-1158668647)}", true) != 0)
                {
                    _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668667)}" + strDateTxt);
                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668463)}", strDateTxt);
                }
                else
                {
                    // Drops the first six characters, which are the five-character prefix plus one
                    // more. It then keeps text up to three characters past the start of the next
                    // decoded match: a match at index 10 keeps characters 0 through 13. With no
                    // match, IndexOf gives -1 and only the first three characters are kept.
                    strDateTxt = strDateTxt.Substring(6, strDateTxt.Length - 6);
                    strDateTxt = strDateTxt.Trim();
                    iIndex = strDateTxt.IndexOf($"{StringResources.DecodeString(-1158658919)}");
                    strDateTxt = strDateTxt.Substring(0, iIndex + 4);

                    string strUrl = $"{StringResources.DecodeString(-1158671008)}" + strDateTxt;

                    // A new temp file receives the CSV fetched from the constructed URL.
                    strTempFileName = Path.GetTempFileName();

                    if (DownloadFile(strUrl, strTempFileName) == false)
                    {
                        _controller.Dispatch(UiLayer.ConsoleLog, -1, this, $"{StringResources.DecodeString(-1158668446)}" + strTempFileName);
                        Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668538)}", strTempFileName);
                    }
                    else
                    {
                        sr = new StreamReader(strTempFileName);
                        sRead = null;
                        int iCounter = 0;

                        // As in ReadRecordRange, the try spans the whole loop, so an exception
                        // ends parsing but keeps the rows already collected.
                        try
                        {
                            while ((sRead = sr.ReadLine()) != null)
                            {
                                ++iCounter;

                                // The first CSV line is a header and is skipped.
                                if (iCounter == 1)
                                {
                                    continue;
                                }

                                sRead = sRead.Trim();
                                string[] symbolCols = sRead.Split(',');
                                // Rows need at least 11 columns. A plain Split on ',' is used, so
                                // field values must not contain commas; a comma would shift every
                                // later column.
                                if (symbolCols.Length < 11)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668938)}", sRead);
                                    continue;
                                }

                                // Column map: 1 is a symbol qualifier, 2 is the date in
                                // day-monthname-year form, 4 is close, 5 is high, 6 is low, 8 is
                                // open and 10 is volume. The other columns are ignored.
                                string strTimeStamp = symbolCols[1];
                                string strDate = symbolCols[2];
                                string strClose = symbolCols[4];
                                string strHigh = symbolCols[5];
                                string strLow = symbolCols[6];
                                string strOpen = symbolCols[8];
                                string strVolume = symbolCols[10];

                                // An empty field becomes null through TrimQuotes, and TryParseDate
                                // and float.TryParse both treat null as a parse failure.
                                strTimeStamp = TrimQuotes(strTimeStamp);
                                strDate = TrimQuotes(strDate);
                                strClose = TrimQuotes(strClose);
                                strHigh = TrimQuotes(strHigh);
                                strLow = TrimQuotes(strLow);
                                strOpen = TrimQuotes(strOpen);
                                strVolume = TrimQuotes(strVolume);

                                float fOpen, fHigh, fLow, fClose, fVolume;
                                int iYear, iMonth, iDay;
                                // A date that does not parse skips the row; an impossible day,
                                // such as 30 February, throws in the DateTime constructor and ends
                                // the loop through the catch.
                                if (TryParseDate(strDate, out iYear, out iMonth, out iDay) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158669029)}", sRead, strDate);
                                    continue;
                                }
                                DateTime dtDate = new DateTime(iYear, iMonth, iDay);

                                // 시가 고가 저가 및 종가 체크
                                if (float.TryParse(strOpen, out fOpen) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668994)}", sRead, strOpen);
                                    continue;
                                }

                                // As in the other parsers, close, high and low fall back to the
                                // open, and volume falls back to 0 and is truncated to an int when
                                // stored.
                                if (float.TryParse(strClose, out fClose) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668864)}", sRead, strClose);
                                    fClose = fOpen;
                                }
                                if (float.TryParse(strHigh, out fHigh) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668821)}", sRead, strHigh);
                                    fHigh = fOpen;
                                }

                                if (float.TryParse(strLow, out fLow) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668914)}", sRead, strLow);
                                    fLow = fOpen;
                                }

                                if (float.TryParse(strVolume, out fVolume) == false)
                                {
                                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668718)}", sRead, strVolume);
                                    fVolume = 0.0f;
                                }

                                // strSymbolTmp is rebuilt from strSymbol for each row, so a suffix
                                // from one row never carries into the next. The test against the
                                // two decoded values matches the column 1 rule in LoadDayRecords.
                                string strSymbolTmp = strSymbol;
                                if ((String.Compare(strTimeStamp, $"{StringResources.DecodeString(-1158650173)}", true) != 0) && (String.Compare(strTimeStamp, $"{StringResources.DecodeString(-1158669368)}", true) != 0))
                                {
                                    strSymbolTmp = $"{strSymbolTmp}{StringResources.DecodeString(-1158670191)}{strTimeStamp}";
                                }

                                DataRecord pNewData = new DataRecord();
                                pNewData.SetSymbol(strSymbolTmp);
                                pNewData.SetName(strSymbolTmp);
                                pNewData.SetDate(dtDate);
                                pNewData.SetOpen(fOpen);
                                pNewData.SetHigh(fHigh);
                                pNewData.SetLow(fLow);
                                pNewData.SetClose(fClose);
                                pNewData.SetVolume((int)fVolume);
                                arrNewData.Add(pNewData);
                            }
                            // The reader is disposed before the file is deleted, on both the
                            // normal path and the exception path, because an open reader would
                            // keep the file in use.
                            sr.Dispose();
                            if (File.Exists(strTempFileName) == true)
                                File.Delete(strTempFileName);
                        }
                        catch(Exception exc)
                        {
                            sr.Dispose();
                            if (File.Exists(strTempFileName) == true)
                                File.Delete(strTempFileName);

                            Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158668797)}", strSymbol);
                            Diagnostics.LogMessageException($"{StringResources.DecodeString(-1158668497)}", exc);
                        }
                    }
                }
            }
        }
        return arrNewData;
    }
    /// <summary>
    /// Strips one double quote from each end if present, then trims whitespace, leaving inner
    /// quotes alone; for example, a quoted " 12.5" becomes 12.5. Empty input returns null. Callers
    /// pass only elements of String.Split results, which are never null.
    /// </summary>
    private string TrimQuotes(string value)
    {
        string tmp = value.ToString();
        if (string.IsNullOrEmpty(value))
            return null;

        if (tmp[0] == '"')
        {
            tmp = tmp.Substring(1);
        }

        if (tmp[tmp.Length - 1] == '"')
        {
            tmp = tmp.Substring(0, tmp.Length - 1);
        }

        tmp = tmp.Trim();
        return tmp;
    }
    /// <summary>
    /// Parses day-month-year text split on '-', with a numeric day and year and a month recognized
    /// from the lowercase prefix of the middle part. All three outputs stay 0 unless it returns
    /// true. Only the month prefix is checked beyond integer parsing, so day 31 or year 0 pass here
    /// and are left to the caller's DateTime constructor.
    /// </summary>
    private bool TryParseDate(string strDot, out int iYear, out int iMonth, out int iDate)
    {
        bool bRet = false;
        // 12-Apr-2012
        iYear = iMonth = iDate = 0;

        if (string.IsNullOrEmpty(strDot) == false)
        {
            strDot = strDot.Trim();
            int iMonthTmp = 0, iDateTmp = 0, iYearTmp = 0;

            // Exactly three parts are required, so a value with an extra dash, or with a negative
            // number that adds one, is rejected.
            string[] datePart = strDot.Split(new char[] { '-' });
            if (datePart.Length != 3)
            {
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660429)}", strDot);
            }
            else if (int.TryParse(datePart[0], out iDateTmp) == false)
            {
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660271)}", datePart[0]);
            }
            else if (int.TryParse(datePart[2], out iYearTmp) == false)
            {
                Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660271)}", datePart[2]);
            }
            else
            {
                // The middle part is lowercased and tested against twelve decoded prefixes in
                // order, and the first match gives the month number. If nothing matches, the value
                // is logged and false is returned with all outputs still 0.
                datePart[1] = datePart[1].ToLower();
                if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660237)}")) iMonthTmp = 1;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660231)}")) iMonthTmp = 2;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660249)}")) iMonthTmp = 3;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660243)}")) iMonthTmp = 4;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660325)}")) iMonthTmp = 5;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660351)}")) iMonthTmp = 6;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660337)}")) iMonthTmp = 7;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660299)}")) iMonthTmp = 8;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660317)}")) iMonthTmp = 9;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660311)}")) iMonthTmp = 10;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660137)}")) iMonthTmp = 11;
                else if (datePart[1].StartsWith($"{StringResources.DecodeString(-1158660131)}")) iMonthTmp = 12;
                else
                {
                    Diagnostics.Log(TraceCategory.Error, $"{StringResources.DecodeString(-1158660149)}", datePart[1]);
                    return bRet;
                }

                // return value set
                iDate = iDateTmp;
                iMonth = iMonthTmp;
                iYear = iYearTmp;
                bRet = true;
            }
        }

        return bRet;
    }
    /// <summary>
    /// Builds a history URL from a different decoded template than DownloadQuoteHistory but is
    /// otherwise identical: it uses the upper-cased, normalized symbol and FormatDate for both
    /// dates, runs the one-time session setup, then calls DownloadFile.
    /// </summary>
    private bool DownloadQuoteHistoryAlt(string strSymbol, DateTime dtStartDate, DateTime dtEndDate, string TempFileName)
    {
        string strURLRoot = $"{StringResources.DecodeString(-1158668346)}";
        string strStartDate = FormatDate(dtStartDate);
        string strEndDate = FormatDate(dtEndDate);

        strSymbol = NormalizeSymbol(strSymbol.ToUpper());

        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676368)}", strSymbol);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676377)}", strStartDate);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676454)}", strEndDate);

        r_LoginByWebSite();

        bool bRet = DownloadFile(strURLRoot, TempFileName);

        return bRet;
    }
    /// <summary>
    /// Fills the three decoded placeholders of the history template with the upper-cased,
    /// normalized symbol and the two FormatDate strings. It then runs the one-time session setup
    /// and downloads into TempFileName. Replace substitutes every occurrence of each placeholder,
    /// not just the first.
    /// </summary>
    private bool DownloadQuoteHistory(string strSymbol, DateTime dtStartDate, DateTime dtEndDate, string TempFileName)
    {
        string strURLRoot = $"{StringResources.DecodeString(-1158676465)}";
        string strStartDate = FormatDate(dtStartDate);
        string strEndDate = FormatDate(dtEndDate);

        strSymbol = NormalizeSymbol(strSymbol.ToUpper());

        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676368)}", strSymbol);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676377)}", strStartDate);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676454)}", strEndDate);

        r_LoginByWebSite();

        bool bRet = DownloadFile(strURLRoot, TempFileName);

        return bRet;
    }
    /// <summary>
    /// Same as DownloadQuoteHistory but with a contract template, and the symbol is normalized
    /// without upper-casing, so its case reaches the URL unchanged.
    /// </summary>
    private bool DownloadContractHistory(string strSymbol, DateTime dtStartDate, DateTime dtEndDate, string TempFileName)
    {
        string strURLRoot = $"{StringResources.DecodeString(-1158676313)}";
        string strStartDate = FormatDate(dtStartDate);
        string strEndDate = FormatDate(dtEndDate);

        strSymbol = NormalizeSymbol(strSymbol);

        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676368)}", strSymbol);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676377)}", strStartDate);
        strURLRoot = strURLRoot.Replace($"{StringResources.DecodeString(-1158676454)}", strEndDate);

        r_LoginByWebSite();

        bool bRet = DownloadFile(strURLRoot, TempFileName);

        return bRet;
    }
    /// <summary>
    /// Applies two decoded substring replacements in order, with the second acting on the output of
    /// the first. Null or empty input is returned unchanged.
    /// </summary>
    private string NormalizeSymbol(string strSymbol)
    {
        if (string.IsNullOrEmpty(strSymbol))
            return strSymbol;

        string strRetSymbol = null;
        strRetSymbol = strSymbol.Replace($"{StringResources.DecodeString(-1158664358)}", $"{StringResources.DecodeString(-1158664382)}");
        strRetSymbol = strRetSymbol.Replace($"{StringResources.DecodeString(-1158660452)}", $"{StringResources.DecodeString(-1158667774)}");
        return strRetSymbol;
    }
    /// <summary>
    /// Formats a date as day, decoded separator, month, decoded separator, year, padding day and
    /// month with the same decoded prefix when they have one digit. For example, 5 March gives
    /// padded 5, padded 3 and the year, while 15 November uses 15 and 11 as they are.
    /// </summary>
    private string FormatDate(DateTime dtDate)
    {
        string strDay, strMonth, strYear;
        strDay = strMonth = strYear = string.Empty;

        int iDay = dtDate.Day;
        strDay = iDay.ToString();
        int iMonth = dtDate.Month;
        strMonth = iMonth.ToString();
        int iYear = dtDate.Year;
        strYear = iYear.ToString();

        if (strDay.Length == 1)
            strDay = $"{StringResources.DecodeString(-1158661843)}" + strDay;
        if (strMonth.Length == 1)
            strMonth = $"{StringResources.DecodeString(-1158661843)}" + strMonth;

        string strRet = strDay + $"{StringResources.DecodeString(-1158663346)}" + strMonth + $"{StringResources.DecodeString(-1158663346)}" + strYear;
        return strRet;
    }
}
