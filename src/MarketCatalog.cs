/*
 * Static helpers for quoted text, dates and month names, plus a lazily filled cache of symbol
 * lists for five markets. LoadSymbolList downloads a comma-separated list for a market key the
 * first time that key is asked for and keeps it in a static field. FindExchangeNames loads all
 * five lists and returns the key of each market whose list contains the symbol, compared
 * case-insensitively. Nothing in this class clears the cache, so a downloaded list lasts for the
 * whole process. A failed or empty download leaves its field null and is tried again on the next
 * call.
 */
using System.Linq;

internal sealed class MarketCatalog
{
    /// <summary>
    /// Each list stays null until a download for its market returns non-empty text. After that it
    /// is reused as is.
    /// </summary>
    private static System.Collections.Generic.List<string> fourthMarketSymbols;
    private static System.Collections.Generic.List<string> fifthMarketSymbols;
    private static System.Collections.Generic.List<string> firstMarketSymbols;
    private static System.Collections.Generic.List<string> secondMarketSymbols;
    private static System.Collections.Generic.List<string> thirdMarketSymbols;

    /// <summary>
    /// Removes at most one leading and one trailing double quote, so a quoted ABC becomes ABC.
    /// Empty input makes text[0] throw. A lone quote character also throws, because after the first
    /// cut the string is empty and the index becomes -1.
    /// </summary>
    internal static string StripQuotes(string text)
    {
        if (text[0] == '"')
        {
            text = text.Substring(1);
        }

        if (text[text.Length - 1] == '"')
        {
            text = text.Substring(0, text.Length - 1);
        }

        return text;
    }

    /// <summary>
    /// Pads a one-digit month or day with a decoded prefix, then joins month, separator, day,
    /// separator and year. The year is never padded. For example, month 3 with day 15 pads only the
    /// month.
    /// </summary>
    internal static string FormatDate(System.DateTime date)
    {
        var month = date.Month.ToString();
        var day = date.Day.ToString();
        var year = date.Year.ToString();
        if (month.Length < 2)
        {
            month = StringResources.DecodeString(-1158661843) + month;
        }

        if (day.Length < 2)
        {
            day = StringResources.DecodeString(-1158661843) + day;
        }

        // The day variable is reused to hold the joined result.
        day = month + StringResources.DecodeString(-1158655281) + day + StringResources.DecodeString(-1158655281) + year;

        return day;
    }

    /// <summary>
    /// Returns -1 for null, empty, fewer than three characters after trimming, or no match.
    /// Otherwise the trimmed, uppercased first three characters are compared with twelve decoded
    /// strings in order, giving 1 to 12. For example, an input of "  abcdef " is reduced to ABC
    /// before the comparisons.
    /// </summary>
    internal static int MonthNumber(string text)
    {
        var month = -1;
        if (!string.IsNullOrEmpty(text))
        {
            text = text.Trim().ToUpper();
            if (text.Length >= 3)
            {
                if (text.Length > 3)
                {
                    text = text.Substring(0, 3);
                }

                if (text == StringResources.DecodeString(-1158657770))
                {
                    month = 1;
                }
                else if (text == StringResources.DecodeString(-1158657764))
                {
                    month = 2;
                }
                else if (text == StringResources.DecodeString(-1158657782))
                {
                    month = 3;
                }
                else if (text == StringResources.DecodeString(-1158657744))
                {
                    month = 4;
                }
                else if (text == StringResources.DecodeString(-1158657730))
                {
                    month = 5;
                }
                else if (text == StringResources.DecodeString(-1158657756))
                {
                    month = 6;
                }
                else if (text == StringResources.DecodeString(-1158657582))
                {
                    month = 7;
                }
                else if (text == StringResources.DecodeString(-1158657576))
                {
                    month = 8;
                }
                else if (text == StringResources.DecodeString(-1158657594))
                {
                    month = 9;
                }
                else if (text == StringResources.DecodeString(-1158657588))
                {
                    month = 10;
                }
                else if (text == StringResources.DecodeString(-1158657542))
                {
                    month = 11;
                }
                else if (text == StringResources.DecodeString(-1158657568))
                {
                    month = 12;
                }
                else
                {
                    month = -1;
                }
            }
        }

        return month;
    }

    /// <summary>
    /// The market name is uppercased and matched against five decoded keys, and an unknown key
    /// returns null. The downloaded text is split on commas with no trimming, so entries keep any
    /// surrounding spaces. The returned list is the cached instance itself, not a copy.
    /// </summary>
    internal static System.Collections.Generic.List<string> LoadSymbolList(string market)
    {
        string text = null;
        System.Collections.Generic.List<string> symbols = null;
        string[] parts = null;
        var key = market.ToUpper();
        if (key == StringResources.DecodeString(-1158650173))
        {
            if (firstMarketSymbols == null)
            {
                // The text comes from FileDownloader.DownloadText for the footer tag from
                // MessageBuilder followed by a per-market decoded suffix.
                text = FileDownloader.DownloadText(MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664782));
                if (!string.IsNullOrEmpty(text))
                {
                    parts = text.Split(',');
                    firstMarketSymbols = parts.ToList();
                }
            }

            symbols = firstMarketSymbols;
        }
        else if (key == StringResources.DecodeString(-1158663189))
        {
            if (secondMarketSymbols == null)
            {
                text = FileDownloader.DownloadText(MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664787));
                if (!string.IsNullOrEmpty(text))
                {
                    parts = text.Split(',');
                    secondMarketSymbols = parts.ToList();
                }
            }

            symbols = secondMarketSymbols;
        }
        else if (key == StringResources.DecodeString(-1158663241))
        {
            if (thirdMarketSymbols == null)
            {
                text = FileDownloader.DownloadText(MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664632));
                if (!string.IsNullOrEmpty(text))
                {
                    parts = text.Split(',');
                    thirdMarketSymbols = parts.ToList();
                }
            }

            symbols = thirdMarketSymbols;
        }
        else if (key == StringResources.DecodeString(-1158667332))
        {
            if (fourthMarketSymbols == null)
            {
                text = FileDownloader.DownloadText(MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664598));
                if (!string.IsNullOrEmpty(text))
                {
                    parts = text.Split(',');
                    fourthMarketSymbols = parts.ToList();
                }
            }

            symbols = fourthMarketSymbols;
        }
        else if (key == StringResources.DecodeString(-1158667115))
        {
            if (fifthMarketSymbols == null)
            {
                text = FileDownloader.DownloadText(MessageBuilder.BuildFooterTag() + StringResources.DecodeString(-1158664704));
                if (!string.IsNullOrEmpty(text))
                {
                    parts = text.Split(',');
                    fifthMarketSymbols = parts.ToList();
                }
            }

            symbols = fifthMarketSymbols;
        }

        return symbols;
    }

    /// <summary>
    /// Requests all five lists in a fixed order, so the first call can trigger up to five
    /// downloads. Markets whose list is null are skipped, and the inner break adds each market at
    /// most once. A symbol found in the second and fourth lists yields those two keys in that
    /// order. A symbol found nowhere yields an empty list, which the panel logs and drops.
    /// </summary>
    internal static System.Collections.Generic.List<string> FindExchangeNames(string symbol)
    {
        var exchanges = new System.Collections.Generic.List<string>();
        var catalogs = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>>();
        catalogs.Add(new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>(StringResources.DecodeString(-1158650173), LoadSymbolList(StringResources.DecodeString(-1158650173))));
        catalogs.Add(new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>(StringResources.DecodeString(-1158663189), LoadSymbolList(StringResources.DecodeString(-1158663189))));
        catalogs.Add(new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>(StringResources.DecodeString(-1158663241), LoadSymbolList(StringResources.DecodeString(-1158663241))));
        catalogs.Add(new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>(StringResources.DecodeString(-1158667332), LoadSymbolList(StringResources.DecodeString(-1158667332))));
        catalogs.Add(new System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>(StringResources.DecodeString(-1158667115), LoadSymbolList(StringResources.DecodeString(-1158667115))));
        foreach (var catalog in catalogs)
        {
            if (catalog.Value == null)
            {
                continue;
            }

            foreach (var entry in catalog.Value)
            {
                if (string.Compare(symbol, entry, true) == 0)
                {
                    exchanges.Add(catalog.Key);
                    break;
                }
            }
        }

        return exchanges;
    }
}
