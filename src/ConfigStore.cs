/*
 * Static accessors for application settings. Two protected wrappers pass "Config" as the fixed
 * first argument to XmlConfigStore2, and the interval, list and version members all go through
 * them or through GetList. Interval getters read a unit word and a number and multiply by 60 for
 * minutes. List getters split one '|'-joined value into entries. The default column and header
 * lists are fixed in code, and GetUserId passes straight through to SessionInfo.
 */
using System;
using System.Collections.Generic;

internal sealed class ConfigStore : XmlConfigStore2
{
    /// <summary>
    /// Callers name only the setting p and the attributes in paramList; the "Config" argument is
    /// supplied here for every read in this class.
    /// </summary>
    protected static string[] ReadSettingValues(string p, string[] paramList)
    {
        return XmlConfigStore2.ReadAttributeValues("Config", p, paramList);
    }

    protected static bool WriteSettingValues(string p, string[] paramList, string[] valueList)
    {
        return XmlConfigStore2.WriteAttributeValues("Config", p, paramList, valueList);
    }
    internal static int GetTimeoutMinutes()
    {
        string valName = "GetMarketDataTypeIntervalList";
        string[] paramList = new string[2] { "Mins", "Millisec" };

        string[] result = ReadSettingValues(valName, paramList);
        int interval = 0;
        try
        {
            // A non-numeric count is logged and leaves interval at 0, so the method then returns
            // 0.
            interval = int.Parse(result[1]);
        }
        catch (Exception err)
        {
            Diagnostics.LogMessageException("Utils.RefreshMarketDataInterval:", err);
        }

        // The unit match ignores case. For example, Mins with 5 gives 300, while "millisec" or any
        // other word returns the number unchanged.
        switch (result[0].ToLower())
        {
            case "mins":
                interval = interval * 60;
                break;
            case "millisec":
            default:
                break;
        }

        return interval;

    }
    /// <summary>
    /// Same steps as GetTimeoutMinutes, but for the list-page setting that SetIntervalMinutes
    /// writes.
    /// </summary>
    internal static int GetIntervalMinutes()
    {
        string valName = "GetMarketDataListPageIntervalList";
        string[] paramList = new string[2] { "Mins", "Millisec" };

        string[] result = ReadSettingValues(valName, paramList);
        int interval = 0;
        try
        {
            interval = int.Parse(result[1]);
        }
        catch (Exception err)
        {
            Diagnostics.LogMessageException("Utils.RefreshListPageInterval:", err);
        }

        switch (result[0].ToLower())
        {
            case "mins":
                interval = interval * 60;
                break;
            case "millisec":
            default:
                break;
        }

        return interval;

    }


    /// <summary>
    /// Writes the unit and the number that GetIntervalMinutes reads, so it reads back as passed.
    /// </summary>
    internal static void SetIntervalMinutes(int interval)
    {
        string valName = "GetMarketDataListPageIntervalList";
        string[] paramList = new string[2] { "Mins", "Millisec" };
        // The unit goes first and the number second, the same positions the getter reads as
        // result[0] and result[1].
        string[] valueList = new string[2] { "Millisec", interval.ToString() };
        WriteSettingValues(valName, paramList, valueList);


    }
    internal static List<string> GetWatchedSymbols()
    {
        return GetList("GetCurrencyCodeList");
    }
    /// <summary>
    /// USD and then GBP are appended only when absent. Matching ignores case, so a stored "gbp"
    /// counts and keeps its spelling: [gbp, EUR] becomes [gbp, EUR, USD].
    /// </summary>
    internal static List<string> GetSymbolsWithDefaults()
    {
        List<string> currList = GetList("GetCurrencyCodeList");

        bool bHasUSD = false;
        bool bHasGBP = false;

        string usd = "USD";
        string gbp = "GBP";

        foreach (string s in currList)
        {
            if (string.Compare(usd, s, true) == 0)
            {
                bHasUSD = true;
            }
            if (string.Compare(gbp, s, true) == 0)
            {
                bHasGBP = true;
            }
        }
        if (!bHasUSD)
        {
            currList.Add(usd);
        }
        if (!bHasGBP)
        {
            currList.Add(gbp);
        }
        return currList;

    }

    internal static List<string> GetFilterList()
    {
        return GetList("GetFieldGroupList");
    }

    internal static List<string> GetExcludeList()
    {
        return GetList("GetFieldNameList");

    }
    /// <summary>
    /// This list ignores settings and is not index-aligned with GetDefaultHeaders, which omits
    /// Field1 and has Field6 where this has Field4.
    /// </summary>
    internal static List<string> GetDefaultColumns()
    {
        List<string> retList = new List<string>();
        retList.Add("Field1");
        retList.Add("Field2");
        retList.Add("Field3");
        retList.Add("GBP");
        retList.Add("USD");
        retList.Add("Field4");
        retList.Add("Field5");
        return retList;
    }

    internal static List<string> GetDefaultHeaders()
    {
        List<string> retList = new List<string>();
        retList.Add("Field2");
        retList.Add("Field3");
        retList.Add("GBP");
        retList.Add("USD");
        retList.Add("Field6");
        retList.Add("Field5");
        return retList;
    }

    public static string GetUserId()
    {
        string s = SessionInfo.GetUserId();
        return s;

    }

    /// <summary>
    /// Stores the value as the Version attribute of "SetLatestVersion"; the write result is
    /// discarded.
    /// </summary>
    public static void SaveSelectedValue(string version)
    {
        string p = "SetLatestVersion";
        string[] paramList = new string[1] { "Version" };
        string[] valueList = new string[1] { version };
        WriteSettingValues(p, paramList, valueList);
    }
    /// <summary>
    /// Requests one attribute named by the pattern "^(.*)$" and accepts only a single returned
    /// value. That value is split on '|' with empty pieces dropped, so "EUR||JPY|" gives [EUR,
    /// JPY]. A null or differently sized result gives an empty list.
    /// </summary>
    private static List<string> GetList(string p)
    {
        List<string> retList = new List<string>();
        string pattern = "^(.*)$";
        string[] result, paramList = new string[1] { pattern };
        result = ReadSettingValues(p, paramList);
        if (result != null && result.Length == 1)
        {
            string[] arr = result[0].Split(new char[] { '|' });
            if (arr != null && arr.Length > 0)
            {
                foreach (string s in arr)
                {
                    if (s != null && s.Length > 0)
                    {
                        retList.Add(s);
                    }
                }
            }
        }
        return retList;
    }
}
