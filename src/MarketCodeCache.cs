/*
 * Builds two static lookup tables from a downloaded list of exchange contract codes, then uses
 * them to fetch and parse per-minute price rows for one contract. LoadCodes fills scheme_codes
 * (scheme name to code) and scheme_labels (scheme name to an expiry rank within its commodity)
 * once, on the first call to GetLabels or GetQuotes. GetQuotes resolves a scheme name to its code
 * through a loose match and downloads the contract's rows from one of two hosts with a shared
 * PageFetcher that is renewed periodically. It packs each row into a SecurityRecord, passes the
 * list to BarAggregator.AggregateBars, and turns the aggregated quantity totals into per-bar
 * amounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

internal sealed class MarketCodeCache {
        internal MarketCodeCache() { }



        /// <summary>
        /// Resolved from MessageBuilder on the first load and then kept; the catch in LoadCodes
        /// does not clear it.
        /// </summary>
        private static string codes_url = null;

        /// <summary>
        /// Null means not loaded yet or the last load threw; an empty table means the download
        /// returned nothing.
        /// </summary>
        private static System.Collections.Hashtable scheme_codes = null; // Contains scheme name : code.

        private static System.Collections.Hashtable scheme_labels = null; // Contains scheme name : expiry-ranked label.







        /// <summary>
        /// Shared by every GetQuotes call and replaced once it is more than 30 minutes old.
        /// </summary>
        private static PageFetcher page_fetcher = null;

        /// <summary>
        /// Local creation time of page_fetcher, compared with DateTime.Now in GetQuotes.
        /// </summary>
        private static System.DateTime fetcher_created = System.DateTime.Now.AddDays(-1);







        /// <summary>
        /// Returns what LoadCodes left: null if the last load threw, an empty table if the download
        /// failed, otherwise scheme name to a label such as "MCX-CO GOLD#2".
        /// </summary>
        internal static System.Collections.Hashtable GetLabels() {

            LoadCodes();

            return scheme_labels;

        }



        private static void LoadCodes() {

            // Once scheme_codes is non-null nothing reloads, so the tables stay fixed for the
            // process unless a load threw and reset them to null.
            if(scheme_codes != null) {

                return;

            }



            try {

                if(string.IsNullOrEmpty(codes_url)) {

                    codes_url = MessageBuilder.GetValueTag(CalendarDataKind.MCXCodes);

                }



                string code_list = FileDownloader.DownloadTextWithRetry(codes_url, 2);

                // Both tables are created before the null check, so a failed download leaves them
                // empty but non-null, and later calls return at the guard without downloading
                // again.
                scheme_codes = new Hashtable();
                scheme_labels = new Hashtable();

                if(code_list == null) {

                    Diagnostics.Log(TraceCategory.Error, "Failed reading MCX codes file.");



                    return;

                }



                // Groups unexpired contracts by their commodity word so each group can be ranked
                // by expiry on its own.
                Hashtable commodity_expiry_dict = new Hashtable();

                // Splitting on both CR and LF with empty entries removed handles CRLF and LF text
                // alike and skips blank lines.
                string[] lines = code_list.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);

                foreach(string line in lines) {

                    string[] subparts = line.Split(new char[] { ',' });



                    if(subparts.Length >= 2) {

                        string code = subparts[0];

                        // Keys are stored upper-cased; GetQuotes compares them without regard to
                        // case anyway.
                        string scheme = subparts[1].ToUpper();



                        // Every record with at least two fields gets a code here, even if its date
                        // is later rejected or already expired. Hashtable.Add throws on a repeated
                        // scheme; that lands in the catch and nulls both tables, so the next call
                        // downloads again.
                        scheme_codes.Add(scheme, code);



                        // Only names of exactly two space-separated words, a commodity and a date,
                        // take part in labelling; the date word is read as day, month and year
                        // separated by '/' or '-'.
                        subparts = scheme.Split(new char[] { ' ' });   



                        if(subparts.Length == 2) { // For expiration sorting.

                            string commodity = subparts[0].ToUpper();

                            string date = subparts[1];

                            subparts = date.Split(new char[] { '/', '-' });



                            if(subparts.Length != 3) {

                                Diagnostics.Log(TraceCategory.Error, "Invalid scheme name subrecord: " + date);



                                continue; // To the next record.

                            }



                            string year = subparts[2];

                            string month = subparts[1];

                            string day = subparts[0];



                            int d = 0;

                            int m = 0;

                            int y = 0;



                            // The month may be a number or a name. A name is accepted only if
                            // MarketCatalog.MonthNumber returns a positive value.
                            if(!int.TryParse(month, out m)) {

                                m = MarketCatalog.MonthNumber(month);



                                if(m <= 0) {

                                    Diagnostics.Log(TraceCategory.Error, "Invalid month subrecord: " + date);



                                    continue;

                                }

                            }



                            if(!int.TryParse(day, out d)) {

                                Diagnostics.Log(TraceCategory.Error, "Invalid day subrecord: " + date);



                                continue;

                            }



                            if(!int.TryParse(year, out y)) {

                                Diagnostics.Log(TraceCategory.Error, "Invalid year subrecord: " + date);



                                continue;

                            }



                            // The constructor throws for an impossible combination such as day 31
                            // with month 2; the catch then clears both tables, not just this
                            // record.
                            DateTime dt = new DateTime(y, m, d);
                            List<TimedSymbol> expiry_list = null;
                            TimedSymbol sec = new TimedSymbol(code, scheme, dt);
                            DateTime threshold_date = DateTime.UtcNow.AddMinutes(330); // Convert to IST.

                            // Truncating to midnight makes the threshold the start of the current
                            // day at UTC plus 330 minutes.
                            threshold_date = new DateTime(threshold_date.Year, threshold_date.Month, threshold_date.Day);



                            // A contract expiring on the threshold day equals the threshold rather
                            // than preceding it, so it is kept. Skipped contracts keep their code
                            // entry but get no label.
                            if(dt < threshold_date) { // Discard already-expired contracts from consideration at the start.

                                continue;

                            }



                            if(!commodity_expiry_dict.ContainsKey(commodity)) {

                                expiry_list = new List<TimedSymbol>();



                                commodity_expiry_dict.Add(commodity, expiry_list);

                            } else {

                                expiry_list = commodity_expiry_dict[commodity] as List<TimedSymbol>;

                            }



                            expiry_list.Add(sec);

                        }

                    }

                }



                // Ranks each commodity's contracts independently once all lines are read.
                foreach(string commodity in commodity_expiry_dict.Keys) {

                    List<TimedSymbol> expiry_list = commodity_expiry_dict[commodity] as List<TimedSymbol>;



                    // Sorts ascending by expiry; List.Sort is unstable, so contracts with the same
                    // expiry have no fixed order.
                    expiry_list.Sort(CompareExpiry);



                    for(int j = 1; j <= expiry_list.Count; ++ j) {

                        TimedSymbol item = expiry_list[j - 1];

                        string[] subparts = item.Alias.Split(new char[] { ' ' });



                        // Rank j starts at 1, so for three live contracts of one commodity the
                        // nearest gets "#1" and the farthest "#3". A repeated Alias makes Add
                        // throw, which resets both tables through the catch.
                        scheme_labels.Add(item.Alias, "MCX-CO " + subparts[0] + "#" + j.ToString());

                    }

                }

            } catch {

                // Any exception during parsing leaves both tables null, so GetLabels returns null
                // and the next call retries the whole load.
                scheme_codes = null;
                scheme_labels = null;

            }
        }




        /// <summary>
        /// Comparison for List.Sort: orders by Timestamp ascending and returns -1, 0 or 1.
        /// </summary>
        private static int CompareExpiry(TimedSymbol item1, TimedSymbol item2) {

            // Sort all the expiry dates.



            if(item1.Timestamp > item2.Timestamp) {

                return 1;

            }



            if(item1.Timestamp < item2.Timestamp) {

                return -1;

            }



            return 0;

        }
















        /// <summary>
        /// Returns null when the name has no code or neither host answers; otherwise returns the
        /// aggregated bars with quantities turned into per-bar amounts.
        /// </summary>
        internal static List<SecurityRecord> GetQuotes(string scheme_name) {

            // See if the scheme name is in our records.



            List<SecurityRecord> stdcandles_mcx = null;

            string mcx_code = null;



            Diagnostics.Log(TraceCategory.Info, "sncc:[" + scheme_name + "].");



            LoadCodes();



            if(scheme_codes != null) {

                foreach(string key in scheme_codes.Keys) {

                    // Spaces and slashes are removed from both sides and case is ignored, so a key
                    // "ABC X/Y" matches the request "abcxy".
                    string scheme1 = key.Replace(" ", string.Empty);

                    scheme1 = scheme1.Replace("/", string.Empty);

                    string scheme2 = scheme_name.Replace(" ", string.Empty);

                    scheme2 = scheme2.Replace("/", string.Empty);



                    // The first match wins; Hashtable order is unspecified, so if two keys
                    // normalize to the same text, which one is chosen is not fixed.
                    if(string.Compare(scheme1, scheme2, true) == 0) {

                        mcx_code = scheme_codes[key].ToString();



                        break;

                    }

                }

            }



            // The warning is logged only when the table exists; if the load threw, the method
            // returns null without it.
            if(string.IsNullOrEmpty(mcx_code)) {

                if(scheme_codes != null) {

                    Diagnostics.Log(TraceCategory.Warn, "Can't find MCX scheme in list: " + scheme_name);

                }



                return null;

            }



            // Reuses the fetcher for 30 minutes of local time, then builds a new one.
            if(page_fetcher == null || fetcher_created.AddMinutes(30) < DateTime.Now) {

                page_fetcher = new PageFetcher("Agent007");



                fetcher_created = DateTime.Now;

            }



            string url_string = "http://www.mcxindia.com/DataFeed/htmfiles/Scheme.asp?ID=" + mcx_code + "&Check=0";

            CookieCollection cc = new CookieCollection();



            string web_resp = page_fetcher.FetchPage(url_string, "SITE#SELECTED=UK%20Value%20MF", out cc, 3); // Retries for safety.



            if(string.IsNullOrEmpty(web_resp)

              || web_resp.Length == 0) {



                // The second host is tried only when the first returns null or an empty string.
                url_string = "http://vtn.vayda-mcx.com/agriworld/htmfiles/Scheme.asp?ID=" + mcx_code + "&Check=0";



                web_resp = page_fetcher.FetchPage(url_string, "SITE#SELECTED=UK%20Value%20MF", out cc, 3);

            }



            if(string.IsNullOrEmpty(web_resp)

              || web_resp.Length == 0) {



                Diagnostics.Log(TraceCategory.Error, "No contract info retrieved from MCX.");



                return null;

            }



            // CR and LF are both separators and empty entries are dropped, so blank lines never
            // reach the field checks.
            string[] lines = web_resp.Split(new string[2] {"\r", "\n"}, StringSplitOptions.RemoveEmptyEntries);



            for(int i = 0; i < lines.Length; ++ i) {

                string line = lines[i];

                string[] subparts = null;



                // The first non-empty line is treated as a header whatever it contains.
                if(i == 0) { // Skip header row.

                    continue;

                }



                subparts = line.Split(new char[] { ',' });



                // A row must be "date time AM/PM,open,high,low,close,qty"; anything else is logged
                // and skipped.
                if(subparts.Length != 6) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid scheme complete date/time subpart: " + line);



                    continue;

                }



                string date_time_string = subparts[0];

                string open = subparts[1];

                string high = subparts[2];

                string low = subparts[3];

                string close = subparts[4];

                string qty = subparts[5];



                subparts = date_time_string.Split(new char[] { ' ' });



                if(subparts.Length != 3) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid scheme date/time subpart: " + date_time_string);



                    continue;

                }



                string date_string = subparts[0];

                string time_string = subparts[1];

                string am_pm = subparts[2];



                // Only a numeric month is accepted here, unlike LoadCodes, which also accepts
                // month names.
                subparts = date_string.Split(new char[] { '/', '-' });



                if(subparts.Length != 3) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid scheme date subpart: " + date_string);



                    continue;

                }



                string day = subparts[0];

                string month = subparts[1];

                string year = subparts[2];

                int d = 0;

                int m = 0;

                int y = 0;



                if(!int.TryParse(month, out m)) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid month subpart: " + month);

                    continue;

                }



                if(!int.TryParse(day, out d)) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid day subpart: " + day);

                    continue;

                }



                if(!int.TryParse(year, out y)) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid year subpart: " + year);

                    continue;

                }



                // The time must have hours, minutes and seconds, e.g. "03:15:00".
                subparts = time_string.Split(new char[] { ':' });



                if(subparts.Length != 3) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid scheme time subpart: " + time_string);



                    continue;

                }



                string hh = subparts[0];

                string mm = subparts[1];

                string ss = subparts[2];

                int hrs = 0;

                int min = 0;

                int sec = 0;



                if(!int.TryParse(hh, out hrs)) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid hour subpart: " + hh);

                    continue;

                }



                if(!int.TryParse(mm, out min)) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid min subpart: " + mm);

                    continue;

                }



                if(!int.TryParse(ss, out sec)) {

                    Diagnostics.Log(TraceCategory.Info, "Invalid second subpart: " + ss);

                    continue;

                }



                float fo = 0;
                float fh = 0;
                float fl = 0;
                float fc = 0;
                float qtty = 0;

                if(!float.TryParse(open, out fo)) {
                    Diagnostics.Log(TraceCategory.Info, "Invalid open subpart: " + open);
                    continue;
                }

                if(!float.TryParse(high, out fh)) {
                    Diagnostics.Log(TraceCategory.Info, "Invalid high subpart: " + high);
                    continue;
                }

                if(!float.TryParse(low, out fl)) {
                    Diagnostics.Log(TraceCategory.Info, "Invalid low subpart: " + low);
                    continue;
                }


                if(!float.TryParse(close, out fc)) {
                    Diagnostics.Log(TraceCategory.Info, "Invalid close subpart: " + close);
                    continue;
                }

                if(!float.TryParse(qty, out qtty)) {
                    Diagnostics.Log(TraceCategory.Info, "Invalid qty subpart: " + qty);
                    continue;
                }

                // Converts from 12-hour time: "03" with PM becomes 15 and "12" with PM stays 12;
                // AM hours are used as given.
                if(string.Compare(am_pm, "PM", true) == 0 && hrs < 12) {
                    hrs += 12;
                }

                // The record's setters are used as slots. Bid holds open, Ask holds high, High
                // holds low, Low holds close, and Open holds quantity. Volume holds the year,
                // Decimals the month and Session the day. Flags, Category and Exchange hold the
                // hour, minute and second.
                SecurityRecord candle = new SecurityRecord();
                candle.Name(scheme_name);
                candle.Symbol("1 Min");
                candle.Bid(fo);
                candle.Ask(fh);
                candle.High(fl);
                candle.Low(fc);
                candle.Open(qtty);
                candle.Volume((ushort)y);
                candle.Decimals((byte)m);
                candle.Session((byte)d);
                candle.Flags((byte)hrs);
                candle.Category((byte)min);
                candle.Exchange((byte)sec);
                candle.Sector((ushort)0);

                // The list is created on the first good row, so it is still null when it reaches
                // AggregateBars if no row parses.
                if(stdcandles_mcx == null) {
                    stdcandles_mcx = new List<SecurityRecord>();
                }

                stdcandles_mcx.Add(candle);
            }



            // After aggregation the code treats each bar's Open slot, which holds quantity, as a
            // running total.
            stdcandles_mcx = BarAggregator.AggregateBars(stdcandles_mcx);



            // Turns running totals into per-bar amounts, leaving the first bar as it is: totals
            // 100, 150, 170 become 100, 50, 20.
            if(stdcandles_mcx != null && stdcandles_mcx.Count >= 2) {
                float prev_candle_close = stdcandles_mcx[0].Open();

                for(int j = 1; j < stdcandles_mcx.Count; ++ j) {
                    SecurityRecord candle = stdcandles_mcx[j];
                    float this_close = candle.Open();

                    if(candle.Open() >= prev_candle_close) {
                        candle.Open(candle.Open() - prev_candle_close);
                    } else {
                        // A total that falls is left as the raw running total for that
                        // bar.
                        Diagnostics.Log(TraceCategory.Warn, "Candle sequence wrong: prev: " + prev_candle_close + ", current: " + candle.Open() + ".");
                    }

                    // The raw total is kept before the subtraction, so after a drop the next bar
                    // is measured from the lower value: 100, 90, 120 becomes 100, 90, 30.
                    prev_candle_close = this_close;
                }
            }

            // May be null if no row parsed, depending on what AggregateBars returns for a null
            // list.
            return stdcandles_mcx;
        }
}
