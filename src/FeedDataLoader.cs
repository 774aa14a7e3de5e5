/*
 * Reads market feed data from XML. DownloadEntries fetches a per-user entry list over HTTP,
 * falling back to a local cached copy. LoadFeedsForSection and LoadDatedEntries read the shared
 * config document while holding a lock on the XmlConfigStore2 type. Every reader starts at the
 * first WorldChannel element and matches attribute names case-insensitively. Exchange lookups
 * normalize the code and delegate to ExchangeConfig, while FindValues and CheckValues pass
 * "WorldChannel" as the fixed first argument for attribute reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.IO;
using MelroRa.Utils;

internal sealed class FeedDataLoader : XmlConfigStore2
{
    internal static List<string> GetExchangeList()
    {
        return ExchangeConfig.GetSymbolNames();
    }

    internal static ExchangeType GetExchangeType(string code)
    {
        ExchangeType et = ExchangeType.Stock;
        // The code is trimmed and upper-cased, so " ab " and "AB" resolve alike, and a null code
        // throws here. The Stock default is always replaced by ExchangeConfig's result.
        string s = code.Trim().ToUpper();
        et = ExchangeConfig.GetExchangeType(s);
        return et;
    }
    internal static IndexSet GetExchange(string code)
    {
        IndexSet sec = null;
        string s = code.Trim().ToUpper();
        sec = ExchangeConfig.GetFeed(s);
        return sec;
    }

    // get securty list
    internal static List<LocalizedEntry> DownloadEntries()
    {
        List<LocalizedEntry> secList = new List<LocalizedEntry>();
        string fileName = "SecID.ini";
        string url = "http://www.feedserver.example/noverwrite/client/";
        // The address ends with the user id and then the file name, so each user fetches a
        // separate list.
        url = url + SessionInfo.GetUserId() + "/" + fileName;

        string content = FileDownloader.DownloadText(url);
        try
        {
            // When the download yields nothing, the cached SecID.ini in the working directory is
            // used. If that file is missing too, content stays empty and LoadXml throws; the catch
            // below then returns an empty list.
            if (string.IsNullOrEmpty(content))
            {

                // nothing downloaded, then read from local file
                if (File.Exists(fileName))
                {
                    content = File.ReadAllText(fileName);
                }
            }
            else
            {
                try
                {
                    // A fresh download overwrites the local cache, and a failed write is ignored
                    // so that parsing still goes ahead.
                    File.WriteAllText(fileName, content);
                }
                catch
                {
                }
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(content);
            XmlNodeList groupList = doc.GetElementsByTagName("WorldChannel");
            if (groupList == null || groupList.Count == 0)
            {
                return secList;
            }
            // Only the first WorldChannel is read, and each of its child nodes becomes one entry.
            XmlNode node = groupList[0];
            if (node != null)
            {
                foreach (XmlNode exchangeNode in node.ChildNodes)
                {
                    LocalizedEntry sec = new LocalizedEntry();

                    // The entry is added before its attributes are read, so a node with no
                    // matching attributes still yields a blank entry.
                    secList.Add(sec);

                    foreach (XmlAttribute attr in exchangeNode.Attributes)
                    {
                        if (string.Compare(attr.Name, "Code", true) == 0)
                        {
                            sec.SetDisplayValue(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "Exchange", true) == 0)
                        {
                            sec.SetRawValue(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "Name", true) == 0)
                        {
                            sec.SetTag(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "SecType", true) == 0)
                        {
                            sec.SetComment(attr.Value.ToString());
                        }
                    }
                }
            }
        }
        catch
        {
        }
        // Any exception while parsing ends the walk early; the entries gathered up to that point
        // are still returned.
        return secList;
    }
    internal static List<LocalizedEntry> LoadFeedsForSection(string exchShortname)
    {
        List<LocalizedEntry> secList = new List<LocalizedEntry>();

        // Runs before the lock is taken. The document is then loaded and walked while holding the
        // lock on the XmlConfigStore2 type, the same lock LoadDatedEntries takes.
        XmlConfigStore2.EnsureConfigFile();

        XmlDocument doc;
        Monitor.Enter(typeof(XmlConfigStore2));
        try
        {
            doc = XmlConfigStore2.LoadDocument();
            XmlNodeList groupList = doc.GetElementsByTagName("WorldChannel");
            if (groupList == null || groupList.Count == 0)
            {
                return secList;
            }
            XmlNode node = null; ;

            // The section name is matched case-insensitively against child element names, and the
            // first match wins.
            foreach (XmlNode exchangeNode in groupList[0].ChildNodes)
            {
                if (string.Compare(exchangeNode.Name, exchShortname, true) == 0)
                {
                    node = exchangeNode;
                    break;
                }
            }
            if (node == null)
            {
                return secList;
            }
            if (node.ChildNodes.Count == 0)
            {
                return secList;
            }
            XmlNode secNode = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (string.Compare("Securities", child.Name, true) == 0)
                {
                    secNode = child;
                    break;
                }
            }
            if (secNode == null)
            {
                return secList;
            }

            {
                foreach (XmlNode securityNode in secNode.ChildNodes)
                {
                    // Whitespace, comments and other non-element children are skipped, so only
                    // elements become entries.
                    if (securityNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    LocalizedEntry sec = new LocalizedEntry();
                    secList.Add(sec);

                    foreach (XmlAttribute attr in securityNode.Attributes)
                    {
                        if (string.Compare(attr.Name, "Code", true) == 0)
                        {
                            sec.SetDisplayValue(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "Exchange", true) == 0)
                        {
                            sec.SetRawValue(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "Name", true) == 0)
                        {
                            sec.SetTag(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "SecType", true) == 0)
                        {
                            sec.SetComment(attr.Value.ToString());
                        }
                    }
                }
            }
        }
        finally
        {
            // Also runs on each early return above, so the lock is released on every path out of
            // the try.
            Monitor.Exit(typeof(XmlConfigStore2));
        }
        return secList;
    }
    internal static List<DatedLabel> LoadDatedEntries(string exchName)
    {
        List<DatedLabel> holidayList = new List<DatedLabel>();

        XmlConfigStore2.EnsureConfigFile();

        XmlDocument doc;
        Monitor.Enter(typeof(XmlConfigStore2));
        try
        {
            doc = XmlConfigStore2.LoadDocument();
            XmlNodeList groupList = doc.GetElementsByTagName("WorldChannel");
            if (groupList == null || groupList.Count == 0)
            {
                return holidayList;
            }
            XmlNode node = null; ;

            foreach (XmlNode exchangeNode in groupList[0].ChildNodes)
            {
                if (string.Compare(exchangeNode.Name, exchName, true) == 0)
                {
                    node = exchangeNode;
                    break;
                }
            }
            if (node == null)
            {
                return holidayList;
            }
            if (node.ChildNodes.Count == 0)
            {
                return holidayList;
            }
            // Same walk as LoadFeedsForSection, but it looks for the "Holidays" child, and each
            // entry carries a Name label and a parsed date.
            XmlNode hdNode = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (string.Compare("Holidays", child.Name, true) == 0)
                {
                    hdNode = child;
                    break;
                }
            }
            if (hdNode == null)
            {
                return holidayList;
            }
            {
                foreach (XmlNode holiday in hdNode.ChildNodes)
                {
                    if (holiday.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    DatedLabel hi = new DatedLabel();


                    foreach (XmlAttribute attr in holiday.Attributes)
                    {
                        if (string.Compare(attr.Name, "Name", true) == 0)
                        {
                            hi.Label(attr.Value.ToString());
                        }
                        else if (string.Compare(attr.Name, "Date", true) == 0)
                        {
                            string s = attr.Value.ToString();
                            if (s != null && s.Length > 0)
                            {
                                // The date is read as month/day/year; any split that does not give
                                // exactly three parts leaves the holiday out silently.
                                string[] arr = s.Split(new char[] { '/' });
                                if (arr != null && arr.Length == 3)
                                {
                                    int day = 0, month = 0, year = 0;
                                    // Each continue moves to the holiday's next attribute, not the
                                    // next holiday, so a bad Date only keeps this entry out of the
                                    // list.
                                    if (!int.TryParse(arr[0], out month))
                                    {
                                        Diagnostics.Log(TraceCategory.Warning, "invalid month {0}", new object[] { s });
                                        continue;
                                    }
                                    if (!int.TryParse(arr[1], out day))
                                    {
                                        Diagnostics.Log(TraceCategory.Warning, "invalid day {0}", new object[] { s });
                                        continue;
                                    }
                                    if (!int.TryParse(arr[2], out year))
                                    {
                                        Diagnostics.Log(TraceCategory.Warning, "invalid year {0}", new object[] { s });
                                        continue;
                                    }
                                    try
                                    {
                                        // Parts that parse but form no real date, such as month 13
                                        // or day 31 in a 30-day month, throw here and are logged
                                        // as an invalid date.
                                        DateTime dt = new DateTime(year, month, day);
                                        hi.Stamp(dt);
                                        // Only a valid Date adds the entry. A Name attribute read
                                        // after the Date still labels it, because the list holds
                                        // this same object.
                                        holidayList.Add(hi);
                                    }
                                    catch
                                    {
                                        Diagnostics.Log(TraceCategory.Warning, "invalid date {0}", new object[] { s });
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            Monitor.Exit(typeof(XmlConfigStore2));
        }
        return holidayList;
    }
    protected static string[] FindValues(string p, string[] paramList)
    {
        // Same pattern as the ConfigStore wrappers, with "WorldChannel" passed as the fixed first
        // argument.
        return XmlConfigStore2.ReadAttributeValues("WorldChannel", p, paramList);

    }
    protected static bool CheckValues(string p, string[] paramList, string[] valueList)
    {
        return XmlConfigStore2.WriteAttributeValues("WorldChannel", p, paramList, valueList);
    }

}
