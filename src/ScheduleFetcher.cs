/*
 * Requests a bar file for a symbol through WebSession2 into a temporary file, parses it and
 * returns the bars as SecurityRecord items. Parsing is driven by a counter of non-empty lines: the
 * first ones are header fields (version, start and stop minute, a delay, column names, an offset
 * in minutes), and all later ones are six-field data rows. Each bar's time is built from a base
 * day, the header start minute and a bar counter multiplied by the period. Bars beyond the stop
 * minute are clamped to the last bar and merged into it. Bad arguments throw; download and parse
 * errors are logged, and the bars gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ServiceModel;
using System.IO;
using System.Globalization;



/// <summary>
/// Загрузка файла баров и накопление данных в список
/// </summary>
internal sealed class ScheduleFetcher
{
    /// <summary>
    /// Загрузка файла баров и накопление данных в список
    /// </summary>
    /// <param name="file"></param>
    /// <param name="symbol"></param>
    /// <param name="periodSec"></param>
    /// <param name="barCount"></param>
    /// <returns></returns>
    public static List<SecurityRecord> FetchSchedule(
        string file,
        string symbol,
        uint periodSec,
        int barCount
    )
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158610970), new object[0]);


        // symbol2 is the file value placed into the request, unless the upper-cased file matches
        // one decoded string, in which case a fixed replacement is used.
        string symbol2 = file;


        // Base date for rows seen before any marker row; a marker row replaces it.
        DateTime lastDateTimeLine = new DateTime(2000, 1, 1);


        // The calendar's trading session later decides which bars are kept.
        Calendar calendar = CalendarFactory.GetCalendar(file);
        // Unix milliseconds; used only as one of the values placed into the request line.
        long perfLongStart = Clock.UnixMilliseconds();

        // Argument checks throw to the caller. Failures after the download starts are logged
        // instead.
        if (string.IsNullOrEmpty(symbol) || string.IsNullOrEmpty(file))
        {
            throw new System.Exception("Значения параметров не могут быть пустыми");
        }

        // The period must be a whole number of minutes, at least one: 60, 120 and 300 pass, while
        // 30 and 90 throw.
        if (periodSec < 60 || periodSec % 60 != 0)
        {
            throw new System.Exception("Длительность бара в секундах не может быть " + periodSec);
        }

        // 1..15 is kept; 0, negative numbers and anything above 15 become 15.
        if (barCount <= 0 || barCount > 15)
        {
            barCount = 15;
        }

        // Case-insensitive matches of certain decoded strings are swapped for fixed ones, then a
        // substring replacement is applied. Only this modified value is sent as the symbol in the
        // request.
        string symbolModified = symbol;
        if (string.Compare(symbolModified, StringResources.DecodeString(-1158670425), true) == 0)
        {
            symbolModified = StringResources.DecodeString(-1158611101);
        }
        if (
                string.Compare(symbolModified, StringResources.DecodeString(-1158611096), true) == 0
                || string.Compare(symbolModified, StringResources.DecodeString(-1158611176), true) == 0
            )
        {
            symbolModified = StringResources.DecodeString(-1158611185);
        }

        symbolModified = symbolModified.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));
        // The prefix is added when ModuleRegistry knows either the original or the modified symbol
        // for this file.
        if (ModuleRegistry.IsKnownModule(file, symbol) || ModuleRegistry.IsKnownModule(file, symbolModified))
        {
            symbolModified = StringResources.DecodeString(-1158672063) + symbolModified;
        }


        string symbolLargeLetters = file.ToUpper();
        if (symbolLargeLetters == StringResources.DecodeString(-1158658742))
        {
            symbol2 = StringResources.DecodeString(-1158619064);
        }


        // Each Replace swaps a token in the template for one value: modified symbol, symbol2,
        // period, bar count, then the timestamp.
        string fetchCommandLine = StringResources.DecodeString(-1158619018).Replace(StringResources.DecodeString(-1158674845), symbolModified);
        fetchCommandLine = fetchCommandLine.Replace(StringResources.DecodeString(-1158618984), symbol2);
        fetchCommandLine = fetchCommandLine.Replace(StringResources.DecodeString(-1158618957), periodSec.ToString());
        fetchCommandLine = fetchCommandLine.Replace(StringResources.DecodeString(-1158618970), barCount.ToString());
        fetchCommandLine = fetchCommandLine.Replace(StringResources.DecodeString(-1158618789), perfLongStart.ToString());


        // читаем файл и пишем его во временный файл
        WebSession2 GoHTTP = WebSession2.GetInstance();


        // GetTempFileName creates an empty file on disk. Its path is handed to SendMessage, and
        // the response is read back from it.
        string fetchFileNameINI = Path.GetTempFileName();


        List<SecurityRecord> result = new List<SecurityRecord>();
        try
        {
            GoHTTP.SendMessage(fetchCommandLine, StringResources.DecodeString(-1158618765), fetchFileNameINI);

            FileStream fs = null;
            StreamReader sr = null;

            fs = new System.IO.FileStream(fetchFileNameINI, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            sr = new System.IO.StreamReader(fs);

            string currentLine = null;
            string[] spl0 = null;

            int fileStartSecondsInGMT0 = 0;
            int fileStopSeconds = 0;
            int utcNotUsedTimeDelay = 0;
            string[] columnNames = null;

            // Minutes added to each marker time. The header at state 6 overrides it, and a failed
            // parse there sets it to 0, not 330.
            int utcTimeZoneMapped = 330;
            // Counts non-empty lines. 0 is the version line; 1–4 and 6 are key=value headers; 5 is
            // ignored; every line from 7 on is a data row.
            int state = 0;
            // Once set, later rows can merge into the last stored bar instead of adding new ones.
            bool barCountReachedByFile = false;
            int serialNumberOfBar = 0;

            while ((currentLine = sr.ReadLine()) != null)
            {
                currentLine = currentLine.Trim();
                currentLine = currentLine.ToUpper();

                if (currentLine.Length == 0)
                {
                    // continue skips state++, so blank lines do not shift the header positions.
                    continue;
                }

                switch (state)
                {
                    // Версия файла
                    case 0:
                        {
                            currentLine.Substring(11);
                            break;
                        }
                    case 1:
                        {
                            // The value is the text after the first '='. A header without '='
                            // throws, which ends parsing through the outer catch. A non-numeric
                            // value leaves 0, because TryParse writes 0 on failure.
                            spl0 = currentLine.Split('=');
                            if (int.TryParse(spl0[1], out fileStartSecondsInGMT0))
                            {
                                ;
                            }
                            break;
                        }
                    case 2:
                        {
                            spl0 = currentLine.Split('=');
                            if (int.TryParse(spl0[1], out fileStopSeconds))
                            {
                                ;
                            }
                            break;
                        }
                    case 3:
                        {
                            spl0 = currentLine.Split('=');
                            if (int.TryParse(spl0[1], out utcNotUsedTimeDelay))
                            {
                                ;
                            }
                            break;
                        }
                    // Названия столбцов
                    case 4:
                        {
                            spl0 = currentLine.Split('=');
                            // Names are matched to the data row's fields by position; upper-casing
                            // applies to them too.
                            columnNames = spl0[1].Split(',');
                            break;
                        }
                    case 6:
                        {
                            spl0 = currentLine.Split('=');
                            if (int.TryParse(spl0[1], out utcTimeZoneMapped))
                            {
                                ;
                            }
                            break;
                        }
                    case 5:
                        {
                            break;
                        }

                    default:
                        {
                            // Rows without exactly six comma-separated fields are logged and
                            // skipped, but still advance state.
                            spl0 = currentLine.Split(',');

                            if (spl0.Length != 6)
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618857), new object[] { currentLine });
                                break;
                            }

                            // A first field starting with the marker string carries Unix seconds
                            // after its first character. For example, 86400 with offset 330 gives
                            // 1970-01-02 05:30.
                            if (spl0[0].StartsWith(StringResources.DecodeString(-1158618818)))
                            {
                                string spl0_resultOfsubstring = spl0[0].Substring(1);


                                spl0_resultOfsubstring = spl0_resultOfsubstring.Trim();
                                long startSeconds = 0;


                                if (!long.TryParse(spl0_resultOfsubstring, out startSeconds))
                                {
                                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618842), new object[] { spl0_resultOfsubstring });
                                    break;
                                }


                                // UTC own time, отсчёт - 1 января 1970
                                lastDateTimeLine = new DateTime(1970, 1, 1);
                                lastDateTimeLine = lastDateTimeLine.AddSeconds(startSeconds);
                                // The offset can move the date: 1000 seconds before midnight plus
                                // 330 minutes lands on the next day, and only the date is used for
                                // the bars below.
                                lastDateTimeLine = lastDateTimeLine.AddMinutes(utcTimeZoneMapped);

                                // The marker row is also parsed as a bar further down, so with a
                                // bar column it becomes bar 0.
                                serialNumberOfBar = -1;
                            }


                            // Values whose column is absent stay 0. A failed float parse also
                            // leaves 0 and is only logged.
                            int utcStartsInSeconds = 0;
                            float symbolAsk = 0;
                            float symbolAskClose = 0;
                            float symbolAskMin = 0;
                            float symbolAskMax = 0;
                            float spreadPointsVariance = 0;

                            // Field i of the row is read for column name i. Names matching none of
                            // the decoded keys are ignored.
                            for (int i = 0; i < columnNames.Length; i++)
                            {
                                string columnName = columnNames[i];
                                if (columnName == null)
                                {
                                    continue;
                                }

                                // номер бара
                                if (columnName == StringResources.DecodeString(-1158618687))
                                {
                                    // Whatever is parsed here, the stored index becomes the
                                    // running counter, so rows after a marker are numbered 0, 1, 2
                                    // in file order. A failed parse is logged but still counts a
                                    // bar.
                                    if (!int.TryParse(spl0[i], out utcStartsInSeconds))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618747), new object[0]);
                                    }
                                    serialNumberOfBar++;
                                    utcStartsInSeconds = serialNumberOfBar;
                                }
                                else if (columnName == StringResources.DecodeString(-1158618674))
                                {
                                    if (!float.TryParse(spl0[i], NumberStyles.Float, CultureInfo.InvariantCulture, out symbolAsk))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618747), new object[0]);
                                    }
                                }
                                else if (columnName == StringResources.DecodeString(-1158618630))
                                {
                                    if (!float.TryParse(spl0[i], NumberStyles.Float, CultureInfo.InvariantCulture, out symbolAskMax))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618747), new object[0]);
                                    }
                                }
                                else if (columnName == StringResources.DecodeString(-1158618649))
                                {
                                    if (!float.TryParse(spl0[i], NumberStyles.Float, CultureInfo.InvariantCulture, out symbolAskMin))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618747), new object[0]);
                                    }
                                }
                                else if (columnName == StringResources.DecodeString(-1158618643))
                                {
                                    if (!float.TryParse(spl0[i], NumberStyles.Float, CultureInfo.InvariantCulture, out symbolAskClose))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618747), new object[0]);
                                    }
                                }
                                else if (columnName == StringResources.DecodeString(-1158618726))
                                {
                                    if (!float.TryParse(spl0[i], NumberStyles.Float, CultureInfo.InvariantCulture, out spreadPointsVariance))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618747), new object[0]);
                                    }
                                }
                            }


                            // The cast to long keeps the product from overflowing int. For
                            // example, periodSec 300 and bar 10 give 50 minutes. If stop minus
                            // start is 40, the bar becomes 8, the last one in those 40 minutes,
                            // and the flag stays set for the rest of the file.
                            if ((long)utcStartsInSeconds * periodSec / 60 > fileStopSeconds - fileStartSecondsInGMT0)
                            {
                                Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158618715), new object[0]);
                                utcStartsInSeconds = (int)((fileStopSeconds - fileStartSecondsInGMT0) * 60 / periodSec);
                                barCountReachedByFile = true;
                            }


                            // Only the date of lastDateTimeLine is kept; its time of day,
                            // including the offset's hours, is dropped.
                            DateTime dtBarStarts = new DateTime(lastDateTimeLine.Year, lastDateTimeLine.Month, lastDateTimeLine.Day, 0, 0, 0);

                            // The time is midnight of the base day plus start minutes plus bar
                            // times periodSec seconds. Start 540, bar 3 and periodSec 60 give
                            // 09:03; with periodSec 300 they give 09:15.
                            dtBarStarts = dtBarStarts.AddSeconds(fileStartSecondsInGMT0 * 60 + (long)utcStartsInSeconds * periodSec);


                            SecurityRecord dBriefBarSec = new SecurityRecord();
                            bool fAppendNewLine = true;
                            // Merging happens only once the clamp flag is set and the last stored
                            // bar has exactly this timestamp, compared part by part through the
                            // same fields the setters below fill.
                            if (
                                (
                                        barCountReachedByFile
                                        && result[result.Count - 1].Volume()
                                                == (ushort)dtBarStarts.Year
                                        && result[result.Count - 1].Decimals()
                                                == (byte)dtBarStarts.Month
                                        && result[result.Count - 1].Session()
                                                == (byte)dtBarStarts.Day
                                        && result[result.Count - 1].Flags()
                                                == (byte)dtBarStarts.Hour
                                        && result[result.Count - 1].Category()
                                                == (byte)dtBarStarts.Minute
                                        && result[result.Count - 1].Exchange()
                                                == (byte)dtBarStarts.Second
                                    )
                                )
                            {
                                dBriefBarSec = result[result.Count - 1];
                                // When merging, the new row's value is added to the stored Open,
                                // so clamped rows accumulate: a stored 2 plus a new 3 gives 5. The
                                // other setters overwrite the stored bar in place.
                                spreadPointsVariance += dBriefBarSec.Open();
                                // The merged bar is already in result, so it is not added again.
                                fAppendNewLine = false;
                            } else
                            {

                                dBriefBarSec = new SecurityRecord();

                                fAppendNewLine = true;

                            }

                            dBriefBarSec.Name(symbol);
                            dBriefBarSec.Symbol(file);

                            // The date parts are stored as Volume (year), Decimals (month),
                            // Session (day), Flags (hour), Category (minute) and Exchange
                            // (second); Name receives symbol and Symbol receives file, both
                            // unmodified.
                            dBriefBarSec.Low((float)symbolAsk);
                            dBriefBarSec.Session((byte)dtBarStarts.Day);
                            dBriefBarSec.Ask((float)symbolAskMax);
                            dBriefBarSec.Flags((byte)dtBarStarts.Hour);
                            dBriefBarSec.High((float)symbolAskMin);
                            dBriefBarSec.Lot((ushort)0);
                            dBriefBarSec.Sector((ushort)0);
                            dBriefBarSec.Category((byte)dtBarStarts.Minute);
                            dBriefBarSec.Decimals((byte)dtBarStarts.Month);
                            dBriefBarSec.Close(0f);
                            dBriefBarSec.Bid((float)symbolAskClose);
                            dBriefBarSec.Exchange((byte)dtBarStarts.Second);
                            dBriefBarSec.Open(spreadPointsVariance);
                            dBriefBarSec.Volume((ushort)dtBarStarts.Year);
                            // Each bar records the period in seconds as its Id.
                            dBriefBarSec.Id(periodSec);

                            // Minutes since midnight of the bar time; 09:15 gives 555.
                            int tmlUTC = (dtBarStarts.Minute + dtBarStarts.Hour * 60);

                            // New bars are kept only when that minute lies inside the trading
                            // session, inclusive at both ends. For a session from 540 to 1050,
                            // 09:00 and 17:30 are kept and 17:31 is not.
                            if (fAppendNewLine && tmlUTC >= calendar.GetTradingSession().GetUTCstart()
                                && tmlUTC <= calendar.GetTradingSession().GetUTCend())
                            {
                                result.Add(dBriefBarSec);
                            } else
                            {
                                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618512), new object[0]);
                            }
                            break;
                        }
                }

                // Advances on every non-empty line, data rows included; all values above 6 go to
                // the default case.
                state++;
            }
            sr.Close();
            fs.Dispose();
            sr = null;
            fs = null;
        } catch (Exception searchEx1)
        {
            // Logs the message and stack trace; result still holds the bars added before the
            // failure.
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158618599), new object[] { searchEx1.Message, searchEx1.StackTrace });
        } finally
        {
            try
            {
                // Runs after success or failure. A failed delete is only logged, so it never
                // replaces the result.
                System.IO.File.Delete(fetchFileNameINI);
            } catch (Exception uiEx1)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158618409), uiEx1);
            }
        }

        return result;
    }
}
