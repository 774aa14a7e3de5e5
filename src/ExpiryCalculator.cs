/*
 * Turns an upper-cased instrument string of the form contract+day, month code, year plus an
 * optional weekly option suffix into a short code: the contract, an optional strike and option
 * type, and a suffix "_1" to "_4". That suffix says how many expiry cycles ahead the date lies.
 * BuildExpiryCode does the parsing and calls LoadExpiryDates to fill the static expiryDates list.
 * It then finds this month's expiry in that list, which decides whether today is already past the
 * current cycle. The list and its downloaded text are static and shared by every call, so they are
 * loaded at most once per process once a load succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ExpiryCalculator
{
    static Hashtable contractExpiries = new Hashtable();
    static List<DateTime> expiryDates = null;
    static string expiryDatesText = null;

    public ExpiryCalculator()
    {
    }

    /// <summary>
    /// Returns null after logging for any input it rejects, but some malformed input throws instead
    /// of returning null. Short groups make Substring throw, and an impossible calendar date makes
    /// the DateTime constructor throw. A valid result needs an expiry no earlier than today and
    /// zero to three cycles after the current one.
    /// </summary>
    static internal string BuildExpiryCode(string str, DateTime tod)
    {
        string expiryCode = null;
        string contract = null;

        string optionType = string.Empty;
        string strikeText = string.Empty;

        // With the time stripped, an expiry that falls on today compares equal to tod and passes
        // the expiry < tod check further down.
        tod = tod.Date; // Removes time

        str = str.ToUpper();

        // Expected shape is three dash-separated groups, for example "XXXXXX26-MAR-2025": the
        // first six characters are the contract, the remaining characters of group 0 are the day,
        // group 1 is a month code and group 2 starts with a four-digit year.
        string[] groups = str.Split('-');

        // Past this check, groups[0] must have at least six characters and groups[2] at least
        // four, or the Substring calls below throw ArgumentOutOfRangeException rather than
        // returning null.
        if (groups.Length != 3)
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates \"{0}\". MC was expecting three groups separated by dashes.",
                new object[] { str });
            return null;
        }

        // Contract
        contract = groups[0].Substring(0, 6);

        // Expiry day
        string dayText = groups[0].Substring(6, groups[0].Length - 6);

        // Expiry month
        string monthText = groups[1];

        // Expiry year
        string yearText = groups[2].Substring(0, 4);

        int day = 0;
        int month = 0;
        int year = 0;

        // Date
        if (!int.TryParse(dayText, out day))
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates. \"{0}\" in expiry date field does not convert to a valid day number (example of a valid day number: 26, 07)",
                new object[] { dayText });
            return null;
        }

        // Month
        month = MarketCatalog.MonthNumber(monthText);

        // MonthNumber results of zero or below are treated as an unrecognised month code.
        if (month <= 0)
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates. \"{0}\" in expiry date field does not convert to a valid month code (example of valid month codes: JAN, FEB, MAR, APR, MAY, JUN, JUL, AUG, SEP, OCT, NOV, DEC)",
                new object[] { monthText });
            return null;
        }

        // Year
        if (!int.TryParse(yearText, out year))
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates. \"{0}\" in expiry date field does not convert to a valid year",
                new object[] { yearText });
            return null;
        }

        // Only weekly put or call suffixes yield an option type and strike. For other inputs both
        // stay empty, so the code becomes contract plus the cycle suffix. The type is the single
        // character at index 4 of group 2, and the strike is everything from index 6 on.
        if (groups[2].IndexOf("PUTSWEEKLY") >= 0
            || groups[2].IndexOf("CALLSWEEKLY") >= 0)
        {
            optionType = groups[2].Substring(4, 1);
            strikeText = groups[2].Substring(6, groups[2].Length - 6);
            int dotIndex = strikeText.IndexOf('.');
            // The strike is normalised to a double dot and exactly four fraction digits: "12.5"
            // becomes "12..5000", "12.345678" becomes "12..3456" (truncated, not rounded), and
            // "12" becomes "12..". A dot at index 0 is not > 0, so ".5" takes the else branch and
            // becomes ".5..".
            if (dotIndex > 0)
            {
                string wholePart = strikeText.Substring(0, dotIndex);
                string fractionPart = strikeText.Substring(dotIndex + 1);

                if (fractionPart.Length > 4)
                {
                    fractionPart = fractionPart.Substring(0, 4);
                }
                else
                {
                    string padding = new string('0', 4 - fractionPart.Length);
                    fractionPart += padding;
                }

                strikeText = wholePart + ".." + fractionPart;
            }
            else
            {
                strikeText = strikeText + "..";
            }
        }

        // An impossible date such as day 31 in a 30-day month throws here instead of being logged.
        DateTime expiry = new DateTime(year, month, day);

        // Must run before expiryDates is read; it stays null when the download or a previous load
        // failed.
        LoadExpiryDates();

        if (expiryDates == null)
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates. CD Expiry dates could not be loaded, {0}",
                new object[] { str });
            return null;
        }

        DateCodeKind kind = DateCodeKind.Undefined;

        if (expiry < tod)
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates. \"{0}\" in expiry date field has occured on or before today {1}",
                new object[] { expiry, tod });
            return null;
        }

        // Sentinel date; if no list entry falls in today's month it stays in 1900 and fails the
        // year check below.
        DateTime currentExpiry = new DateTime(1900, 1, 1);

        for (int index = 0; index < expiryDates.Count; index++)
        {
            DateTime candidate = expiryDates[index];

            // Takes the first list entry in today's calendar month. LoadExpiryDates allows only
            // one entry per month, so this is that month's expiry.
            if (candidate.Month == tod.Month && expiryDates[index].Year == tod.Year)
            {
                currentExpiry = expiryDates[index];
                break;
            }
        }

        // Rejects the 1900 sentinel and also any genuine entry dated 2010 or earlier.
        if (currentExpiry.Year <= 2010)
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expiry dates. CD Expiry date not found for current month, {0}",
                new object[] { tod });
            return null;
        }

        // Whole months between today and the expiry. For example, with today 2024-03-20 and expiry
        // 2024-05-15 this gives 2.
        month = (expiry.Month - tod.Month)
            + ((expiry.Year - tod.Year) * 12);

        // If today is already past this month's expiry, the front cycle has rolled, so the count
        // drops by one. In the example, 20 > 15 gives 1, which becomes SecondMonth and "_2".
        if (tod.Day > currentExpiry.Day)
        {
            month--;
        }

        switch (month)
        {
            case 0:
                kind = DateCodeKind.FirstMonth;
                break;
            case 1:
                kind = DateCodeKind.SecondMonth;
                break;
            case 2:
                kind = DateCodeKind.ThirdMonth;
                break;
            case 3:
                kind = DateCodeKind.FourthMonth;
                break;
        }

        // Offsets below 0 or above 3 leave kind Undefined. This includes an expiry earlier this
        // month when today has already rolled past the current expiry.
        if (kind == DateCodeKind.Undefined)
        {
            Diagnostics.Log(
                TraceCategory.Medium_Impact,
                "Invalid expriy dates. {0} is currently not supported",
                new object[] { str });
            return null;
        }

        // The strike comes before the option type, for example contract + "12..5000" + "P" + "_2".
        expiryCode = contract + strikeText + optionType;

        switch (kind)
        {
            case DateCodeKind.FirstMonth:
                expiryCode += "_1";
                break;

            case DateCodeKind.SecondMonth:
                expiryCode += "_2";
                break;

            case DateCodeKind.ThirdMonth:
                expiryCode += "_3";
                break;

            case DateCodeKind.FourthMonth:
                expiryCode += "_4";
                break;

            default:
                expiryCode = null;
                break;
        }

        return expiryCode;
    }

    /// <summary>
    /// Fills the shared expiryDates list from downloaded text. It returns early when the list
    /// already exists, and leaves it null when nothing could be downloaded.
    /// </summary>
    static internal void LoadExpiryDates()
    {
        if (expiryDates != null)
        {
            // Already initialized
            return;
        }

        // The raw text is cached separately from the parsed list. After a parse that throws, the
        // next call reparses the same text without downloading again.
        if (expiryDatesText == null)
        {
            expiryDatesText = FileDownloader.DownloadText(MessageBuilder.GetValueTag(CalendarDataKind.CDExpiryDates));
        }

        // A failed download leaves both fields null, so the next call tries the download again.
        if (expiryDatesText == null)
        {
            return;
        }

        List<DateTime> dates = new List<DateTime>();
        foreach (string line in expiryDatesText.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (!string.IsNullOrEmpty(line))
            {
                // Each line is read as day-month-year numbers, for example "15-3-2024". Lines
                // without exactly two dashes or with non-numeric parts are skipped silently.
                string[] parts = line.Split('-');

                if (parts != null && parts.Length == 3)
                {
                    int day = 0;
                    int month = 0;
                    int year = 0;

                    if (int.TryParse(parts[0], out day)
                        && int.TryParse(parts[1], out month)
                        && int.TryParse(parts[2], out year))
                    {
                        DateTime current = new DateTime(year, month, day);
                        dates.Add(current);

                        // Each parsed date must fall in the calendar month right after the
                        // previous one: March after February, or January after December of the
                        // prior year. A gap, a repeated month or a backwards step throws, and
                        // expiryDates stays null.
                        if (dates.Count > 1)
                        {
                            DateTime previous = dates[dates.Count - 2];
                            if (previous.Year == current.Year)
                            {
                                if (previous.Month != (current.Month - 1))
                                {
                                    throw new Exception(
                                        "Unexpected month ordering in CD_EXPIRY_DATES resource (CDExpiryDates.txt)");
                                }
                            }
                            else if (previous.Year == (current.Year - 1))
                            {
                                if (previous.Month != 12 || current.Month != 1)
                                {
                                    throw new Exception(
                                        "Unexpected month ordering in CD_EXPIRY_DATES resource (CDExpiryDates.txt)");
                                }
                            }
                            else
                            {
                                throw new Exception(
                                    "Unexpected month ordering in CD_EXPIRY_DATES resource (CDExpiryDates.txt)");
                            }
                        }
                    }
                }
            }
        }

        // The list is published only after every line has passed the ordering check, so callers
        // never see a partial list.
        expiryDates = dates;
    }
}
