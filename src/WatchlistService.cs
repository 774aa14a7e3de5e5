/*
 * Keeps a process-wide list of watch slots, each pairing a ScanResult module with its host
 * controller, fetch mode and refresh interval, and refreshes them from text files. Callers get the
 * single instance through GetInstance, add or remove slots, and call Tick periodically. Tick
 * counts each slot up to its interval and then calls RefreshSlot, which requests a temp file
 * through a WebSession2 and hands it to ImportFile. ImportFile reads comma-separated lines,
 * matching line N to the module's Nth QuoteRecord, checks the price and the US-style date and
 * time, and folds the price into that quote's open, high, low, close and volume. The slot list is
 * guarded by locking the instance, and change and refresh events go out through MessageBus and the
 * host.
 */
using System.Collections.Generic;

using System.IO;
using System;

using System.Globalization;

internal sealed class WatchlistService
{
    /// <summary>
    /// Every method that reads or changes this list locks the instance first; Tick holds that lock
    /// only while fetching one slot at a time.
    /// </summary>
    private List<ModuleSlot> slots = new List<ModuleSlot>();

    /// <summary>
    /// Created lazily by GetInstance, under a lock on the type.
    /// </summary>
    private static WatchlistService instance = null;

    /// <summary>
    /// Local clock's offset from UTC in whole seconds, set by the constructor. ImportFile uses it
    /// as the Time-mode zone offset and to shift the Price-mode clock.
    /// </summary>
    static int localOffset;

    private WatchlistService()
    {
        // Two instants one second apart give the tick count per second (10,000,000), used below to
        // turn a tick difference into seconds.
        DateTime first = new DateTime(2010, 01, 01, 01, 01, 01);
        DateTime second = new DateTime(2010, 01, 01, 01, 01, 02);
        long ticksPerSecond = second.Ticks - first.Ticks;

        DateTime localNow = DateTime.Now;
        DateTime utcNow = localNow.ToUniversalTime();
        // Example: at UTC+8 the tick difference is 8 hours, so localOffset becomes 28800. It is
        // captured once, when the instance is built.
        localOffset = (int)((localNow.Ticks - utcNow.Ticks) / ticksPerSecond);
    }
    internal static WatchlistService GetInstance()
    {
        // Locking makes concurrent first callers share one instance; the null check inside the
        // lock keeps a second construction from replacing it.
        lock (typeof(WatchlistService))
        {
            if (instance == null)
                instance = new WatchlistService();
        }

        return instance;
    }
    internal void AddEntry(ScanResult module, string name, AppController host, int index, FetchMode state)
    {
        // The slot is built outside the lock, because only the list append needs it.
        ModuleSlot slot = new ModuleSlot(module, name, host, index, state);
        lock (this)
        {
            slots.Add(slot);
        }

        // Listeners are notified after the lock is released, so they can call back into this
        // service without blocking on it.
        MessageBus.Dispatch(UiLayer.WatchlistChanged, -1, this, null);
    }

    internal void RemoveBySymbol(AppController host)
    {
        lock (this)
        {
            // Walking backward lets RemoveAt drop items without shifting the indices still to be
            // visited. Every slot whose host equals the argument is removed, not just the first.
            for (int position = slots.Count - 1; position >= 0; position--)
            {
                ModuleSlot slot = slots[position];
                AppController slotHost = slot.GetHost();
                if (slotHost.Equals(host))
                {
                    slots.RemoveAt(position);
                }
            }
        }
        // The change event is sent even when no slot matched.
        MessageBus.Dispatch(UiLayer.WatchlistChanged, -1, this, null);
    }

    internal List<TickerInfo> BuildSnapshot()
    {
        List<TickerInfo> result = new List<TickerInfo>();

        TickerInfo info;
        lock (this)
        {
            // Flattens every slot's module results into one list, in slot order and then result
            // order, while the lock is held.
            foreach (ModuleSlot x in slots)
            {
                foreach (QuoteRecord z in x.GetModule().GetResults())
                {
                    // The quote name fills both of the first two TickerInfo arguments.
                    info = new TickerInfo(z.GetName(), z.GetName(), z.GetCode());
                    result.Add(info);
                }
            }
        }
        return result;
    }

    internal void Tick()
    {
        // Index into slots, re-checked under the lock on each pass. Slots added during ticking are
        // therefore visited, and the loop ends at the first position past the current count.
        int position = 0;
        while (true)
        {
            ModuleSlot slot = null;
            lock (this)
            {
                if (position > slots.Count - 1)
                    break;

                // Only the fetch happens under the lock; the refresh below does network and file
                // work without holding it.
                slot = slots[position];

                position = position + 1;
            }

            // Each slot counts ticks up to its index and refreshes when it reaches it. An index of
            // 2 refreshes on every third Tick; an index of 0 refreshes on every Tick.
            if (slot.GetPosition() >= slot.GetIndex())
            {
                slot.SetPosition(0);

                RefreshSlot(slot);
            }
            else
            {
                slot.SetPosition(slot.GetPosition() + 1);
            }
        }
    }

    private void RefreshSlot(ModuleSlot slot)
    {
        try
        {
            WebSession2 session = WebSession2.AcquireSession(false);

            slot.GetModule().GetStartTicks();

            // A fresh temporary path is passed with the request. ImportFile then reads that same
            // path, and the file is deleted afterwards.
            string tempFile = Path.GetTempFileName();

            session.SendMessageWithFlag(slot.GetDisplayName(), "GetWatchList", tempFile, true);

            ImportFile(slot, tempFile);
            File.Delete(tempFile);

            ScanResult module = slot.GetModule();
            // Counts completed refreshes on the module. It is only reached when the import and the
            // delete did not throw.
            module.SetEndTicks(module.GetEndTicks() + 1);
            // The host receives the slot itself, while the bus broadcast below carries the module.
            slot.GetHost().Dispatch(UiLayer.TickData, -1, this, slot);

            MessageBus.Dispatch(UiLayer.WatchlistRefresh, -1, this, slot.GetModule());
        }
        catch
        {
            // Any failure in the steps above skips the ones after it, including the temp file
            // deletion and the notifications, and is only logged.
            string message = "刷新出错";
            Diagnostics.LogInfo(message, TraceCategory.Error);
        }
    }


    private void ImportFile(ModuleSlot slot, string path)
    {
        // Both are declared outside the try so that finally can close whatever was opened.
        FileStream stream = null;
        StreamReader reader = null;
        try
        {
            stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            reader = new StreamReader(stream);

            string line = null;
            // Line number within the file, and also the index of the QuoteRecord in the module's
            // results that this line updates. Every path through the loop, rejections included,
            // advances it so lines and quotes stay aligned.
            int row = 0;
            while ((line = reader.ReadLine()) != null) 
            {
                line = line.Trim();
                // debug data import
                Diagnostics.Log(TraceCategory.Info, line);
                // Expected layout is price, date and time, plus a fourth last-price field in Price
                // mode.
                string[] fields = line.Split(',');

                if (fields == null)
                {
                    Diagnostics.Log(TraceCategory.Error, "1.1	导入数据格式错误");
                    row = row + 1;
                }
                else
                {
                    string dateText = null;
                    string timeText = null;
                    string priceText = null;
                    string lastText = null;
                    float price = 0;
                    float lastPrice = 0;

                    // The mode decides the field count: Price needs four fields and Time needs
                    // three. Any other mode rejects every line.
                    switch (slot.GetState())
                    {
                        case FetchMode.Price:

                            if (fields.Length != 4)
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.1	导入数据格式错误");
                                row = row + 1;
                                continue;
                            }
                            else
                            {
                                lastText = fields[3];
                                // Without AllowLeadingSign a value such as -1.5 fails to parse and
                                // is rejected, as is a value with a thousands separator. The fixed
                                // en-US format makes '.' the decimal point whatever the local
                                // culture.
                                if (!float.TryParse(lastText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo("en-US").NumberFormat, out lastPrice))
                                {
                                    Diagnostics.Log(TraceCategory.Error, "1.2	成交量格式错误[null]");
                                    row = row + 1;
                                    continue;
                                }
                            }
                            break;

                        case FetchMode.Time:

                            if (fields.Length != 3)
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.1	导入数据格式错误");
                                row = row + 1;
                                continue;
                            }
                            break;
                        default:
                            Diagnostics.Log(TraceCategory.Error, "1.4	该模块数据不予处理");
                            row = row + 1;
                            continue;
                    }

                    priceText = fields[0];
                    dateText = fields[1];
                    timeText = fields[2];

                    // A line such as ",1/2/2020,9:30AM" has the right field count but an empty
                    // price, and is rejected here.
                    if (string.IsNullOrEmpty(priceText) || string.IsNullOrEmpty(dateText) || string.IsNullOrEmpty(timeText))
                    {
                        Diagnostics.Log(TraceCategory.Error, "1.1	导入数据格式错误");
                        row = row + 1;
                        continue;
                    }
                    else
                    {
                        //2.6.2	格式，如果是带双引号（””）的需去除
                        dateText = dateText.Trim(new char[] { ' ', '\t', '"' });
                        timeText = timeText.Trim(new char[] { ' ', '\t', '"' });
                        string stamp = dateText + " " + timeText;

                        // Indexing by row assumes the file's lines follow the order of the
                        // module's results. A file with more lines than results throws here, which
                        // the outer catch logs, ending the import.
                        QuoteRecord quote = slot.GetModule().GetResults()[row];
                        //2.3	数据格式正确，但与服务器所存储的该只股票数据不符。（该数据中的最低价大于服务器中成交量的最高价。）
                        if (slot.GetState() == FetchMode.Price)
                        {
                            // A last price lower than the stored one replaces it. The line then
                            // stops without touching the current price or the bar.
                            if (quote.GetLastPrice() > lastPrice)
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.1.3.7	最低价大于最高价");
                                quote.SetLastPrice(lastPrice);
                                row = row + 1;
                                continue;
                            }
                        }

                        //2.3	数据格式正确，但与服务器所存储的该只股票数据不符。（其中最新价为负数）
                        if (!float.TryParse(priceText, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo("en-US").NumberFormat, out price))
                        {
                            Diagnostics.Log(TraceCategory.Error, "1.3	价格格式错误");
                            row = row + 1;
                            continue;
                        }

                        //2.3	数据格式正确，但与服务器所存储的该只股票数据不符。（需检测，若该时点数据小于此股票（分时）已导入的最大时点数据）
                        DateTime time;

                        // When the quote already holds the same date and time text from this year,
                        // its stored timestamp is reused and the parsing below is skipped.
                        // Otherwise the stamp is parsed and saved as the new tag.
                        if (quote.GetTag() != null && quote.GetTag().ToString().Equals(stamp)
                            && quote.GetTimestamp().Year == DateTime.Now.Year)
                        {
                            time = quote.GetTimestamp();
                        }
                        else
                        {
                            //2.1	当日第一笔导入数据，从文本中读到的时间要比当前时间大一分钟时候，此时为非法数据，应当减去一天作为当日的时间存下。
                            string[] dateParts = dateText.Split('/');

                            // Dates are read as month/day/year; for example, 3/15/2024 gives month
                            // 3, day 15 and year 2024.
                            if (dateParts.Length != 3)
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.5	非法日期格式[{0}]", dateText);
                                row = row + 1;
                                continue;
                            }

                            int month = 0;
                            int day = 0;
                            int year = 0;

                            if (!int.TryParse(dateParts[0], out month))
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.6	非法年格式[{0}]", dateText);
                                row = row + 1;
                                continue;
                            }

                            if (!int.TryParse(dateParts[1], out day))
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.7	非法月格式[{0}]", dateText);
                                row = row + 1;
                                continue;
                            }

                            if (!int.TryParse(dateParts[2], out year))
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.8	非法日格式[{0}]", dateText);
                                row = row + 1;
                                continue;
                            }

                            string[] timeParts = timeText.Split(':');

                            if (timeParts.Length != 2)
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.9	非法时间格式[{0}]", timeText);
                                row = row + 1;
                                continue;
                            }

                            int hour = 0;
                            int minute = 0;


                            int minuteLength = timeParts[1].Length;
                            // The last two characters of the minute part are the AM/PM marker, so
                            // "05PM" gives minute text "05" and marker "PM". A minute part shorter
                            // than two characters makes Substring throw, which the outer catch
                            // handles by ending the import.
                            string minuteText = timeParts[1].Substring(0, minuteLength - 2);
                            string meridiem = timeParts[1].Substring(minuteLength - 2, 2);


                            if (!int.TryParse(timeParts[0], out hour))
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.10	{非法时格式[0}]", timeText);
                                row = row + 1;
                                continue;
                            }
                            if (!int.TryParse(minuteText, out minute))
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.11	{非法分格式[0}]", timeText);
                                row = row + 1;
                                continue;
                            }
                            // Converts 12-hour time to 24-hour time: 12:05AM becomes 0:05, 1:30PM
                            // becomes 13:30, and 12:10PM stays 12:10. Any other marker rejects the
                            // line.
                            if (string.Compare(meridiem, "AM", true) == 0)
                            {
                                if (hour >= 12)
                                {
                                    hour -= 12;
                                }
                            }
                            else if (string.Compare(meridiem, "PM", true) == 0)
                            {
                                if (hour < 12)
                                {
                                    hour += 12;
                                }
                            }
                            else
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.11	{非法分格式[0}]", timeText);
                                row = row + 1;
                                continue;
                            }

                            // Both offsets are used as seconds, the same unit as localOffset.
                            int serverOffset = WebSession2.GetTimezoneOffset();


                            int quoteOffset = 0;
                            if (slot.GetState() == FetchMode.Price)
                            {
                                // In Price mode the quote's own offset comes from CodeResolver by
                                // name; in Time mode the local offset is used instead.
                                quoteOffset = CodeResolver.ResolveCode(quote.GetName());
                            }
                            else
                            {
                                quoteOffset = localOffset;
                            }

                            // Offsets of -36000 seconds (ten hours behind) or less are rejected.
                            if (quoteOffset <= -36000)
                            {
                                row++;
                                Diagnostics.Log(TraceCategory.Error, "1.13	非法时差[{0} +{1}]", quote.GetCurrentPrice(), price);
                                continue;
                            }
                            time = new DateTime(year, month, day, hour, minute, 0);
                            // Shifts by the quote offset minus the server offset. With 28800 and
                            // 0, the parsed time moves 8 hours later.
                            time = time.AddSeconds(quoteOffset - serverOffset);

                            if (slot.GetState() == FetchMode.Time)
                            {
                                // A Time-mode stamp more than a minute ahead of the local clock is
                                // taken to belong to the previous day. If it is still ahead after
                                // subtracting a day, the line is rejected.
                                if (time > DateTime.Now.AddMinutes(1.0d))
                                {
                                    time = time.AddDays(-1.0d);
                                    if (time > DateTime.Now.AddMinutes(1.0d))
                                    {
                                        row = row + 1;
                                        Diagnostics.Log(TraceCategory.Error, "时间错误[{0}]", time.ToString());
                                        continue;
                                    }
                                }
                            }
                            else if (slot.GetState() == FetchMode.Price)
                            {
                                // Price mode applies the same one-minute rule, but against the
                                // local clock shifted by localOffset minus the quote's offset.
                                DateTime quoteNow = DateTime.Now.AddSeconds(localOffset - quoteOffset);
                                if (time > quoteNow.AddMinutes(1.0d))
                                {
                                    time = time.AddDays(-1.0d);
                                    if (time > quoteNow.AddMinutes(1.0d))
                                    {
                                        row = row + 1;
                                        Diagnostics.Log(TraceCategory.Error, "时间错误[{0}]", time.ToString());
                                        continue;
                                    }
                                }
                            }

                            // The tag is set only after the time has passed every check, so a
                            // rejected line leaves the previous tag in place.
                            quote.SetTag(stamp);
                        }

                        // Returning here ends the whole import, so the lines after this one are
                        // not read.
                        if (price > 100000)
                        {
                            Diagnostics.Log(TraceCategory.Error, "1.14	最新价最大100000");
                            row = row + 1;
                            return;
                        }

                        if (quote.GetCurrentPrice() > 0)
                        {
                            // Percent change from the stored current price: 10 to 10.5 is 5 and is
                            // accepted, while 10 to 12 is 20 and is only logged. Any drop gives a
                            // negative change and is always accepted.
                            float change = ((price - quote.GetCurrentPrice()) * 100) / quote.GetCurrentPrice();

                            if (change <= 10)
                            {
                                quote.UpdateCurrentPrice(price);
                                quote.SetLastPrice(lastPrice);
                            }
                            else
                            {
                                Diagnostics.Log(TraceCategory.Error, "1.3.1	最新价格与今日开盘价相差十倍[{0},{1}]", quote.GetCurrentPrice(), price);
                            }
                        }
                        else
                        {
                            // With no positive stored price there is nothing to compare against,
                            // so the new price is taken as it is.
                            quote.UpdateCurrentPrice(price);
                            quote.SetLastPrice(lastPrice);
                        }

                        // A new timestamp starts a new bar: open, high, low and close all become
                        // the price, and volume restarts at the quote's delta. In Time mode the
                        // quote is flagged for the new bar.
                        if (quote.GetTimestamp() != time)
                        {
                            quote.SetClosePrice(price);
                            quote.SetHighPrice(price);
                            quote.SetLowPrice(price);
                            quote.SetOpenPrice(price);
                            quote.SetVolume(quote.GetDelta());
                            quote.SetTimestamp(time);
                            if (slot.GetState() == FetchMode.Time)
                            {
                                quote.SetFlagged(true);
                            }
                        }
                        else
                        {
                            quote.SetClosePrice(price);
                            // The same timestamp extends the current bar: close always moves, high
                            // or low changes only when exceeded, and the delta is added to the
                            // volume.
                            if (price > quote.GetHighPrice())
                            {
                                quote.SetHighPrice(price);
                            }
                            else if (price < quote.GetLowPrice())
                            {
                                quote.SetLowPrice(price);
                            }
                            quote.SetVolume(quote.GetVolume() + quote.GetDelta());
                            quote.SetTimestamp(time);
                            if (slot.GetState() == FetchMode.Time)
                            {
                                quote.SetFlagged(false);
                            }
                        }
                        // Only lines that get through every check are marked.
                        quote.SetSelected(true);
                        row = row + 1;
                        continue;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics.Log(TraceCategory.Error, "引擎守护进程出错", ex.Message, ex.StackTrace);
        }
        finally
        {
            // The stream is closed before the reader is disposed. Both are null-checked because an
            // exception may come before either was created.
            if (stream != null)
            {
                stream.Close();
                stream.Dispose();
            }
            if (reader != null)
            {
                reader.Dispose();
            }
        }
    }
}
