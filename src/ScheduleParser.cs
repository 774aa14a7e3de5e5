/*
 * Turns instrument names that carry an expiry into a symbol plus a formatted expiry string,
 * fetches and parses price rows for a name, and picks one expiry day per calendar month.
 * ParseShortDate and ParseLongDate work only on strings: each returns null when no layout fits and
 * hands the symbol back through its out parameter. ParseEntries chooses a request template from
 * the shared alias table, which InitializeAliases builds on first use, and from altNames, then
 * posts it. FindThursdays combines a calendar walk with dated entries loaded from FeedDataLoader
 * and with PathProvider's closed-date check.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ScheduleParser
{
  /// <summary>
  /// When a query is given, ParseEntries compares its name argument case-insensitively against
  /// these to choose between its two request templates.
  /// </summary>
  private static string[] altNames = new string[5]
  {
    ";lj",
    "gM",
    "wS",
    "{Q",
    "`r"
  };
  /// <summary>
  /// Null until InitializeAliases first runs; after that it maps upper-cased, trimmed names to the
  /// alias strings that ParseEntries uses when no query is given.
  /// </summary>
  private static Hashtable aliases;

  /// <summary>
  /// Builds the table once, and later calls return at once. Hashtable.Add throws on a duplicate
  /// key, so each key added here must stay distinct.
  /// </summary>
  internal static void InitializeAliases()
  {
    if (ScheduleParser.aliases != null)
      return;
    ScheduleParser.aliases = new Hashtable();
    ScheduleParser.aliases.Add(";li", "SG");
    ScheduleParser.aliases.Add("gM", "EG");
    ScheduleParser.aliases.Add("uI", "DH");
    ScheduleParser.aliases.Add("uS", "AH");
    ScheduleParser.aliases.Add(";lu", ";lg");
    ScheduleParser.aliases.Add("Sm", "Mm");
    ScheduleParser.aliases.Add("wI", "Yl");
  }

  /// <summary>
  /// Tries layouts in order and stops at the first that yields a result: space-separated symbol,
  /// day, month and year; symbol plus a dashed date; dash-separated forms; and a trailing ddMMMyyyy
  /// block. Returns null, with symbol null, when nothing fits.
  /// </summary>
  internal static string ParseShortDate(string text, out string symbol)
  {
    symbol = null;
    string[] parts = text.Split(' ');
    string result = null;
    // Only this layout checks the month number against 1 to 12. On failure, text has already been
    // cut to its first word, so the dash-based fallbacks below work on that word alone.
    if (parts.Length == 4)
    {
      text = parts[0];
      string day = parts[1];
      string monthName = parts[2];
      string year = parts[3];
      int month = MarketCatalog.MonthNumber(monthName);
      if (month >= 1 && month <= 12)
      {
        result = string.Format(";ll", day, month, year);
        symbol = text;
      }
    }
    else if (parts.Length == 2)
    {
      // The second word is read as day-month-year, and a month name that MonthNumber rejects still
      // produces a result here.
      string[] dateParts = parts[1].Split('-');
      if (dateParts.Length == 3)
      {
        text = parts[0];
        string day = dateParts[0];
        string monthName = dateParts[1];
        string year = dateParts[2];
        int month = MarketCatalog.MonthNumber(monthName);
        result = string.Format(";ll", day, month, year);
        symbol = text;
      }
    }
    if (string.IsNullOrEmpty(result))
    {
      // Text reaches this point either whole or cut to its first word; four dash parts are read as
      // symbol-day-month-year.
      parts = text.Split('-');
      if (parts.Length == 4)
      {
        text = parts[0];
        string day = parts[1];
        string monthName = parts[2];
        string year = parts[3];
        int month = MarketCatalog.MonthNumber(monthName);
        result = string.Format(";ll", day, month, year);
        symbol = text;
      }
      else if (parts.Length == 2)
      {
        // The second part packs day, three-letter month and four-digit year with no separators.
        // For a part of 9 characters, the day is characters 0–1, the month 2–4 and the year 5–8. A
        // part too short for these cuts makes Substring throw, and the empty catch turns that into
        // no result.
        try
        {
          string datePart = parts[1];
          string yearText = datePart.Substring(datePart.Length - 4);
          int year = 0;
          int.TryParse(yearText, out year);
          // Only the current or next calendar year passes; non-digit endings parse to 0 and skip
          // this layout.
          if (year == DateTime.Now.Year || year == DateTime.Now.Year + 1)
          {
            string monthName = datePart.Substring(datePart.Length - 7, 3);
            int month = MarketCatalog.MonthNumber(monthName);
            string day = datePart.Substring(0, datePart.Length - 7);
            text = parts[0];
            result = string.Format(";ll", day, month, yearText);
            symbol = text;
          }
        }
        catch
        {
        }
      }
      // As a last resort, the final 9 characters of the remaining text must be a 2-digit day, a
      // 3-letter month and a year, and everything before them is the symbol. For a 14-character
      // text, the symbol is characters 0–4. Text under 9 characters throws inside the try and
      // leaves the result null.
      if (string.IsNullOrEmpty(result))
      {
        int currentYear = DateTime.Now.Year;
        string thisYear = currentYear.ToString();
        currentYear = DateTime.Now.AddYears(1).Year;
        string nextYear = currentYear.ToString();
        if (text.EndsWith(thisYear) || text.EndsWith(nextYear))
        {
          try
          {
            string yearText = text.Substring(text.Length - 4, 4);
            string dayText = text.Substring(text.Length - 9, 2);
            string monthName = text.Substring(text.Length - 7, 3);
            int day = 0;
            int.TryParse(dayText, out day);
            int month = MarketCatalog.MonthNumber(monthName);
            // Both values must be positive, so an unparsed day (TryParse leaves 0) or a month that
            // MonthNumber does not map to a positive value rejects the match.
            if (day > 0 && month > 0)
            {
              symbol = text.Substring(0, text.Length - 9);
              result = string.Format(";ll", day, month, yearText);
            }
          }
          catch
          {
          }
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Returns the formatted expiry and a symbol built from the base symbol, the whole-number strike
  /// and a code for the option type. Two layouts are read: six space- or dash-separated parts, or a
  /// dash-separated triple whose first part ends in ddMMMyyyy.
  /// </summary>
  internal static string ParseLongDate(string text, out string symbol)
  {
    symbol = null;
    string optionType = null;
    string strike = null;
    string[] parts = text.Split(' ', '-');
    string result = null;
    // The six parts are symbol, day, month name, year, option type and strike; the month is not
    // range-checked.
    if (parts.Length == 6)
    {
      text = parts[0];
      string day = parts[1];
      string monthName = parts[2];
      string year = parts[3];
      optionType = parts[4];
      strike = parts[5];
      int month = MarketCatalog.MonthNumber(monthName);
      result = string.Format(";ll", day, month, year);
      symbol = text;
      int dot = strike.IndexOf('.');
      // A dot truncates the strike only when it comes after the first character, so 1250.5 becomes
      // 1250, while a strike that starts with a dot is kept whole.
      if (dot > 0)
        strike = strike.Substring(0, dot);
      // The type is matched case-insensitively against two codes. Any other type nulls the result,
      // but the symbol still gets the strike and the raw type appended.
      if (string.Compare(optionType, "gK", true) == 0)
        optionType = "`rs";
      else if (string.Compare(optionType, "gD", true) == 0)
        optionType = "Msc";
      else
        result = null;
      symbol += strike;
      symbol += optionType;
    }
    else
    {
      // Upper-casing makes the exact comparisons below case-insensitive in effect. An unknown type
      // code returns null with the symbol still null.
      text = text.ToUpper();
      text = text.Trim();
      parts = text.Split('-');
      if (parts != null && parts.Length == 3)
      {
        if (parts[2] == "gD")
          optionType = "Msc";
        else if (parts[2] == "gK")
          optionType = "`rs";
        else
          return result;
        strike = parts[1];
        int dot = strike.IndexOf('.');
        if (dot > 0)
          strike = strike.Substring(0, dot);
        // The first part needs at least 12 characters: 9 for the ddMMMyyyy tail and at least 3 for
        // the symbol, so a 14-character first part yields a 5-character symbol. Anything shorter
        // gives a null result and a null symbol.
        if (!string.IsNullOrEmpty(parts[0]) && parts[0].Length >= 12)
        {
          symbol = parts[0].Substring(0, parts[0].Length - 9);
          string day = parts[0].Substring(parts[0].Length - 9, 2);
          string monthName = parts[0].Substring(parts[0].Length - 7, 3);
          string year = parts[0].Substring(parts[0].Length - 4, 4);
          int month = MarketCatalog.MonthNumber(monthName);
          result = string.Format(";ll", day, month, year);
          symbol = symbol + strike + optionType;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Returns the parsed rows as SecurityRecords, or null when the response is empty or no row
  /// parses; it never returns an empty list. When query is empty, a null name throws because name
  /// is upper-cased first.
  /// </summary>
  internal static List<SecurityRecord> ParseEntries(string query, string name)
  {
    string request = ";n4";
    List<SecurityRecord> records = null;
    // Without a query, the template depends on whether the upper-cased, trimmed name has an alias,
    // and when it does, the alias rather than the name fills the template.
    if (string.IsNullOrEmpty(query))
    {
      string key = name.ToUpper().Trim();
      ScheduleParser.InitializeAliases();
      if (ScheduleParser.aliases[key] != null)
      {
        string alias = ScheduleParser.aliases[key] as string;
        if (!string.IsNullOrEmpty(alias))
        {
          key = alias.Replace("`r", "DH");
          request = ";nk";
        }
      }
      if (request == null)
        request = ";n4";
      // Both branches map these two substrings the same way before the key replaces the template's
      // placeholder.
      key = key.Replace("DH", "-");
      key = key.Replace("Msc", "Mm");
      request = request.Replace(";nu", key);
    }
    else
    {
      bool isAltName = false;
      foreach (string altName in ScheduleParser.altNames)
      {
        if (string.Compare(name, altName, true) == 0)
        {
          isAltName = true;
          break;
        }
      }
      request = !isAltName ? ";nm" : ";nl";
      request = request.Replace(";nj", query);
      name = name.Replace("DH", "-");
      name = name.Replace("Msc", "Mm");
      request = request.Replace(";nu", name);
    }
    // If the first endpoint returns null or empty, the same request is posted once to a second
    // endpoint; if that answer is also empty, the method returns null.
    string response = WebSessionManager.PostForm(";no", request, ";nn");
    if (string.IsNullOrEmpty(response))
      response = WebSessionManager.PostForm(";np", request, ";n{");
    if (!string.IsNullOrEmpty(response))
    {
      // Rows are separated by '~' and empty rows are dropped. Row 0 is always skipped, so a
      // response with a single row yields no records.
      string[] lines = response.Split(new char[1]{ '~' }, StringSplitOptions.RemoveEmptyEntries);
      for (int index = 0; index < lines.Length; ++index)
      {
        string line = lines[index];
        if (index != 0 && !string.IsNullOrEmpty(line))
        {
          string[] fields = line.Split('|');
          // A row needs exactly seven '|' fields: timestamp, bid, ask, high, low, open and a
          // seventh that is not read. A failed check logs the offending text and drops only that
          // row.
          if (fields.Length != 7)
          {
            Diagnostics.Log(TraceCategory.Error, ";ne", line);
          }
          else
          {
            string stamp = fields[0];
            string bidText = fields[1];
            string askText = fields[2];
            string highText = fields[3];
            string lowText = fields[4];
            string openText = fields[5];
            // The timestamp must be two space-separated pieces, a three-piece dashed numeric date
            // and a two-piece colon-separated numeric time.
            string[] stampParts = stamp.Split(' ');
            if (stampParts.Length != 2)
            {
              Diagnostics.Log(TraceCategory.Error, ";nj", stamp);
            }
            else
            {
              string datePart = stampParts[0];
              string timePart = stampParts[1];
              string[] dateParts = datePart.Split('-');
              if (dateParts.Length != 3)
              {
                Diagnostics.Log(TraceCategory.Error, ";nk", datePart);
              }
              else
              {
                string dayText = dateParts[0];
                string monthText = dateParts[1];
                string yearText = dateParts[2];
                int day = 0;
                int month = 0;
                int year = 0;
                if (!int.TryParse(dayText, out day))
                {
                  Diagnostics.Log(TraceCategory.Error, ";nm", dayText);
                }
                else if (!int.TryParse(monthText, out month))
                {
                  Diagnostics.Log(TraceCategory.Error, ";nl", monthText);
                }
                else if (!int.TryParse(yearText, out year))
                {
                  Diagnostics.Log(TraceCategory.Error, ";nl", yearText);
                }
                else
                {
                  string[] timeParts = timePart.Split(':');
                  if (timeParts.Length != 2)
                  {
                    Diagnostics.Log(TraceCategory.Error, ";nn", timePart);
                  }
                  else
                  {
                    string hourText = timeParts[0];
                    string minuteText = timeParts[1];
                    int hour = 0;
                    int minute = 0;
                    if (!int.TryParse(hourText, out hour))
                    {
                      Diagnostics.Log(TraceCategory.Error, ";nm", hourText);
                    }
                    else if (!int.TryParse(minuteText, out minute))
                    {
                      Diagnostics.Log(TraceCategory.Error, ";nl", minuteText);
                    }
                    else
                    {
                      float bid = 0.0f;
                      float ask = 0.0f;
                      float high = 0.0f;
                      float low = 0.0f;
                      float open = 0.0f;
                      // float.TryParse without a format provider uses the current culture, so the
                      // decimal separator follows the machine's settings.
                      if (!float.TryParse(bidText, out bid))
                      {
                        Diagnostics.Log(TraceCategory.Error, ";no", bidText);
                      }
                      else if (!float.TryParse(askText, out ask))
                      {
                        Diagnostics.Log(TraceCategory.Error, ";no", askText);
                      }
                      else if (!float.TryParse(highText, out high))
                      {
                        Diagnostics.Log(TraceCategory.Error, ";no", highText);
                      }
                      else if (!float.TryParse(lowText, out low))
                      {
                        Diagnostics.Log(TraceCategory.Error, ";no", lowText);
                      }
                      else if (!float.TryParse(openText, out open))
                      {
                        Diagnostics.Log(TraceCategory.Error, ";no", openText);
                      }
                      else
                      {
                        // The date and time are stored through narrowing casts: year into Volume
                        // as a ushort, and month, day, hour and minute into Decimals, Session,
                        // Flags and Category as bytes.
                        SecurityRecord record = new SecurityRecord();
                        record.Name(name);
                        record.Symbol(";n?");
                        record.Bid(bid);
                        record.Ask(ask);
                        record.High(high);
                        record.Low(low);
                        record.Open(open);
                        record.Volume((ushort) year);
                        record.Decimals((byte) month);
                        record.Session((byte) day);
                        record.Flags((byte) hour);
                        record.Category((byte) minute);
                        record.Exchange((byte) 0);
                        record.Sector((ushort) 0);
                        if (records == null)
                          records = new List<SecurityRecord>();
                        records.Add(record);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    return records;
  }

  /// <summary>
  /// Returns twelve dates indexed by month minus one. Each slot holds the last Thursday found in
  /// the window of eleven months after start, then shifted by the closed-date check or by the
  /// loaded entries.
  /// </summary>
  internal static DateTime[] FindThursdays(DateTime start)
  {
    DateTime[] thursdays = new DateTime[12];
    // Later Thursdays overwrite earlier ones, so each slot ends at the month's last Thursday
    // inside the window. Start's month and the month in which the window ends are only partly
    // covered, so they may hold an earlier Thursday, or stay DateTime.MinValue when none falls
    // inside.
    for (DateTime dateTime = start; dateTime < start.AddMonths(11); dateTime = dateTime.AddDays(1.0))
    {
      if (dateTime.DayOfWeek == DayOfWeek.Thursday && dateTime > thursdays[dateTime.Month - 1])
        thursdays[dateTime.Month - 1] = dateTime;
    }
    // The entries are loaded once and compared with each slot by calendar date only, ignoring time
    // of day.
    List<DatedLabel> entries = FeedDataLoader.LoadDatedEntries(";n?");
    for (int index = 0; index < 12; ++index)
    {
      bool listed = false;
      DateTime dateTime = thursdays[index];
      DateTime monday;
      // When IsClosedDate yields a date, it replaces the Thursday outright and the loaded list is not
      // consulted.
      if (PathProvider.IsClosedDate(dateTime, out monday))
      {
        thursdays[index] = monday;
      }
      else
      {
        foreach (DatedLabel entry in entries)
        {
          if (dateTime.Year == entry.Stamp().Year && dateTime.Month == entry.Stamp().Month && dateTime.Day == entry.Stamp().Day)
          {
            listed = true;
            break;
          }
        }
        // A Thursday found among the entries moves to the next day; if that day falls in the next
        // month, it moves to the day before the Thursday instead. For example, a Thursday on the
        // 30th of a 30-day month becomes the 29th.
        if (listed)
        {
          int month = dateTime.Month;
          dateTime = dateTime.AddDays(1.0);
          if (dateTime.Month != month)
          {
            dateTime = dateTime.AddDays(-1.0);
            dateTime = dateTime.AddDays(-1.0);
          }
          thursdays[index] = dateTime;
        }
      }
    }
    return thursdays;
  }
}
