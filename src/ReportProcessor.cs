/*
 * Builds an import file of records and hands it to DesktopAutomation. ProcessReportFile reads item
 * names from the given file and sends the integer ones in batches of up to 50 through a
 * WebSession2 request. It parses each response line into a formatted record, keeping those dated
 * on or after the given day. It then appends rows from ScrapeUnknownMOT and passes the file to
 * DesktopAutomation.ExecuteScriptFile with ImportMode.LastThreeRows. ScrapeUnknownMOT downloads
 * one page and cuts it at tags into blocks and cells. Each block whose first cell matches a feed
 * entry becomes a row with the same format string.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class ReportProcessor
{
    /// <summary>
    /// Receives console-log messages through Dispatch.
    /// </summary>
    private AppController IPC_Client;

    internal ReportProcessor(AppController IPC_Client)
    {
        this.IPC_Client = IPC_Client;
    }

    /// <summary>
    /// The writer is opened before the empty check. This creates the temporary output file even
    /// when there is nothing to process, and the file is deleted at the end.
    /// </summary>
    internal void ProcessReportFile(string output_file, DateTime date_from_file)
    {
        List<string> numbers = DesktopAutomation.GetItemNames(output_file);
        string tempFileName = Path.GetTempFileName();
        StreamWriter writer = new StreamWriter(tempFileName);
        // Drops the time of day, so a record dated on the same day as date_from_file passes the >=
        // test below.
        date_from_file = new DateTime(date_from_file.Year, date_from_file.Month, date_from_file.Day);
        if ((numbers == null) || (numbers.Count == 0))
        {
            this.IPC_Client.Dispatch(UiLayer.ConsoleLog, -1, this, "NO Criminal Number Avalaible in feed csv");
            Diagnostics.Log(TraceCategory.Error, "NO Criminal Number Avalaible in feed csv", new object[0]);
        }
        else
        {
            // Holds the current batch in request order. Response lines are matched back to it by
            // position.
            List<string> temp_criminallist = new List<string>();
            int j = 0;
            // Builds the request value. Each number is followed by a comma, and numbers after the
            // first are preceded by a separator from StringResources.
            string warids = null;
            // Trailing non-integer entries are dropped so the last number still closes its batch.
            int trailing;
            while ((numbers.Count > 0) && !int.TryParse(numbers[numbers.Count - 1], out trailing))
            {
                numbers.RemoveAt(numbers.Count - 1);
            }
            while (numbers.Count > 0)
            {
                string cnno = numbers[0];
                int result = 0;
                numbers.RemoveAt(0);

                // Non-integer entries are skipped and do not count toward the batch.
                if (int.TryParse(cnno, out result))
                {
                    if (warids == null)
                    {
                        warids = cnno + ",";
                    }
                    else
                    {
                        warids =   warids + StringResources.DecodeString(-1158663210) + cnno + ",";
                    }
                    temp_criminallist.Add(cnno);
                    j++;
                    // A batch goes out at 50 numbers or at the last remaining entry. For example,
                    // 120 integer entries are sent as batches of 50, 50 and 20.
                    if(j >= 50 || numbers.Count == 0) 
                    {
                        j = 0;
                        string link = StringResources.DecodeString(-1158662071);
                        string temp = Path.GetTempFileName();
                        WebSession2 web_requester = WebSession2.AcquireSession(false);
                        link = link.Replace("##criminalnumber##", warids);
                        warids = null;

                        // The response is expected in the temp path passed as the third argument,
                        // which is read back line by line below.
                        web_requester.SendMessage(link, StringResources.DecodeString(-1158662100), temp);
                        
                        StreamReader stream_reader = null;
                        try
                        {
                                stream_reader = new StreamReader(temp);
                                string sLine = null;
                                int count = 0;
                                while ((sLine = stream_reader.ReadLine()) != null)
                                {
                                    sLine = sLine.Trim();

                                    count++;

                                    Diagnostics.Log(TraceCategory.Info, sLine, new object[0]);
                                    string[] sLineArray = sLine.Split(StringResources.DecodeString(-1158650266).ToCharArray());
                                    // Lines with fewer than six fields are logged and skipped.
                                    // They still advance count, which keeps the positions aligned
                                    // with the batch.
                                    if ((sLineArray == null) || (sLineArray.Length < 6))
                                    {
                                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661939), new object[0]);
                                    }
                                    else 
                                    {
                                        string challan_no = sLineArray[0].Trim();
                                        string court = sLineArray[1].Trim();
                                        string challan_date = sLineArray[2].Trim();
                                        string actname = sLineArray[3].Trim();
                                        string contravention_date = sLineArray[4].Trim();
                                        string contravention_location = sLineArray[5].Trim(); 

                                        challan_date = MarketCatalog.StripQuotes(challan_date);
                                        contravention_date = MarketCatalog.StripQuotes(contravention_date);
                                        // The part before the first '-' is used as the time, and
                                        // the part after it as the date.
                                        string[] sDateTimes = contravention_date.Split('-');
                                        string sTime = sDateTimes[0].Trim(); 
                                        string sDate = sDateTimes[1].Trim(); 

                                        // The line's first field is replaced by the batch number
                                        // at the same position, so the third response line belongs
                                        // to the third number sent.
                                        challan_no = temp_criminallist[count - 1]; 

                                        if (challan_no != null)
                                        {
                                            DateTime dt;
                                            // Rows are left out when the challan date fails to
                                            // parse or falls before date_from_file.
                                            if (DateTime.TryParse(challan_date, out dt) == true)
                                            {
                                                if (dt >= date_from_file) 
                                                {
                                                    // The format takes, in order: number, challan date,
                                                    // act, contravention date, time, location and court.
                                                    string s = StringResources.DecodeString(-1158661907);
                                                    string ipo9n = string.Format(s,
                                                                                challan_no,
                                                                                challan_date,
                                                                                actname,
                                                                                sDate,
                                                                                sTime,
                                                                                contravention_location,
                                                                                court
                                                                                );
                                                    writer.WriteLine(ipo9n);
                                                }
                                            }
                                        }
                                    }
                                }
                        }
                        catch (Exception ex)
                        {
                            // An error ends only this batch's parsing. Rows already written stay
                            // in the file, and the outer loop moves on to the next batch.
                            this.IPC_Client.Dispatch(UiLayer.ConsoleLog, -1, this, StringResources.DecodeString(-1158661965));
                            this.IPC_Client.Dispatch(UiLayer.ConsoleLog, -1, this, ex.Message);

                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661965), new object[0]);
                            Diagnostics.LogMessageException(StringResources.DecodeString(-1158661970), ex);
                        }
                        finally
                        {
                            if (stream_reader != null)
                            {
                                stream_reader.Dispose();
                                stream_reader = null;
                            }
                        }

                        // Runs after the reader is released, so the response file can be deleted.
                        if (File.Exists(temp))
                        {
                            File.Delete(temp);
                        }
                        // Empties the batch, so the next batch's first response line again maps to
                        // position 0.
                        temp_criminallist.Clear();
                    }
                }
            }

            // These rows are appended after all batches, in the same output file.
            List<string> list2 = ScrapeUnknownMOT(date_from_file);
            foreach (string str4 in list2)
            {
                writer.WriteLine(str4);
            }
            // The writer is closed before the import so the file is complete on disk. Setting it
            // to null also skips the second Dispose below.
            writer.Flush();
            writer.Dispose();
            writer = null;
            DesktopAutomation.ExecuteScriptFile(output_file, tempFileName, ImportMode.LastThreeRows);
        }
        if (writer != null)
        {
            writer.Dispose();
        }
        // Reached on both the empty path and the processed path.
        if (File.Exists(tempFileName))
        {
            File.Delete(tempFileName);
        }
    }

    /// <summary>
    /// Returns an empty list when the download fails. Otherwise it returns one formatted row per
    /// block whose first cell matches a feed entry.
    /// </summary>
    private List<string> ScrapeUnknownMOT(DateTime paraDate)
    {
        string url = StringResources.DecodeString(-1158661814);
        // Every returned row carries this formatted date rather than a date read from the page.
        string str2 = MarketCatalog.FormatDate(paraDate);
        List<string> list = new List<string>();
        List<LocalizedEntry> tags = FeedDataLoader.LoadFeedsForSection(StringResources.DecodeString(-1158658742));
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158661857), new object[0]);
        string input = Path.GetTempFileName();
        if (FileDownloader.DownloadFile(url, input, 3))
        {
            StreamReader input1 = File.OpenText(input);
            try
            {
                string str4 = null;
                string s = input1.ReadToEnd();
                int index = 0;
                str4 = s;
                // Six times, moves the start of the text to the index FindTagIndex returns.
                // FindTagIndexFrom then gives the point where the section is cut off.
                for (int i = 0; i < 6; i++)
                {
                    index = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661830), str4);
                    str4 = str4.Substring(index, str4.Length - index);
                }
                index = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661830), str4, 0);
                str4 = str4.Substring(0, index);
                string str7 = str4;
                int num4 = 0;
                while (true)
                {
                    string str12;
                    // Each pass cuts the next block into str12 and keeps the rest in str7. The
                    // loop ends when no further block tag is found.
                    if ((index = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661850), str7)) != -1)
                    {
                         str4 = str7;
                         str4 = str4.Substring(index, str4.Length - index);
                         str7 = str4;
                         index = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661850), str7, 0);
                        str12 = str7.Substring(0, index);
                        str7 = str7.Substring(index, str7.Length - index);
                        num4++;
                    }
                    else
                    {
                        break;
                    }

                    // num4 counts blocks found, and the first block is skipped.
                    if (num4 != 1)
                    {
                        try
                        {
                            int num5 = 0;
                            string str13 = null;
                            string str14 = null;
                            string str15 = null;
                            string str16 = null;
                            string str17 = null;
                            // A fixed value placed last in every row's format arguments.
                            string str18 = StringResources.DecodeString(-1158661843);
                            string str20;
                            int num2;
                            int num3;
                            while (true)
                            {
                                str20 = null;
                                string str19;
                                // Cells are cut from the block in the same way. Cells 1 to 5 are
                                // kept in str13 to str17 after tag stripping and trimming; cells
                                // beyond the fifth are read and ignored.
                                num2 = StringTagHelper.FindTagIndex(StringResources.DecodeString(-1158661675), str12);
                                    if (num2 != -1)
                                    {
                                        str19 = str12;
                                        str19 = str19.Substring(num2, str19.Length - num2);  
                                        str12 = str19;
                                        num2 = StringTagHelper.FindTagIndexFrom(StringResources.DecodeString(-1158661675), str12, 0);
                                        str20 = str12.Substring(0, num2);
                                        str20 = StringTagHelper.StripTags(str20);
                                        str12 = str12.Substring(num2, str12.Length - num2);
                                        num5++;
                                        num3 = num5;
                                        switch (num3)
                                        {
                                            case 1:
                                                str13 = str20.Trim();
                                                continue;

                                            case 2:
                                                str14 = str20.Trim();
                                                continue;

                                            case 3:
                                                str15 = str20.Trim();
                                                continue;

                                            case 4:
                                                str16 = str20.Trim();
                                                continue;

                                            case 5:
                                                // Case 5 leaves the switch to set str17 below. Every
                                                // other case goes straight on to the next cell.
                                                break;

                                            default:
                                                continue;
                                        }
                                        str17 = str20.Trim();
                                        continue;
                                    }
                                    break;
                                }
                                // A row needs cells 2 to 5 present, and cell 1 is then looked up
                                // among the feed entries.
                                if (((str14 != null) && (str15 != null)) && ((str16 != null) && (str17 != null)))
                                {
                                    foreach (LocalizedEntry tag in tags)
                                    {
                                        // Compares cell 1 to the display value, ignoring case. The
                                        // first matching entry's raw value replaces the cell, and
                                        // blocks with no matching entry give no row.
                                        if (string.Compare(tag.DisplayValue(), str13, true) == 0)
                                        {
                                            str13 = tag.RawValue();
                                            string format = StringResources.DecodeString(-1158661907);
                                            // The arguments are: raw name, page date, cells 2 to
                                            // 5, then the fixed value. The format string is the
                                            // same one ProcessReportFile uses.
                                            object[] args = new object[] { str13, str2, str14, str15, str16, str17, str18 };
                                            string str21 = string.Format(format, args);
                                            list.Add(str21);
                                            break;
                                        }
                                    }
                                }
                            
                        }
                        catch (Exception exception)
                        {
                            // A failure in one block is logged, and scanning continues with the
                            // next block.
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661668), new object[] { exception.Message, exception.StackTrace });
                        }
                    }
                }
            }
            catch (Exception exception2)
            {
                // An error outside a block stops the scan, but rows gathered so far are still
                // returned.
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158661668), new object[] { exception2.Message, exception2.StackTrace });
            }
            finally
            {
                // The downloaded file is closed before it is deleted.
                input1.Close();
                input1.Dispose();
                File.Delete(input);
            }
        }
        return list;
    }
}
