using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Named symbol lists kept per exchange segment in the settings document, each segment with its
/// own default list. A segment is an element named after the ExchangeSegment member under the
/// root; its lists and its default use the same element and attribute names as the named lists of
/// XmlSettingsStore, so ListRegisteredNames and ReadNamedList see them too. List names match
/// ignoring case; symbols are kept as given.
/// </summary>
internal sealed class ConfigXml : XmlSettingsStore
{
    public ConfigXml()
    {
    }

    /// <summary>
    /// The names of the segment's lists in stored order; empty when it has none.
    /// </summary>
    internal static List<string> LoadEntries(ExchangeSegment segment)
    {
        lock (typeof(XmlSettingsStore))
        {
            List<string> names = new List<string>();
            XmlNode segmentNode = FindSegment(LoadDocument(), segment, false);
            if (segmentNode != null)
            {
                foreach (XmlNode list in segmentNode.ChildNodes)
                {
                    if (list.Name == StringResources.DecodeString(-1158652300) && list.Attributes[StringResources.DecodeString(-1158650325)] != null)
                    {
                        names.Add(list.Attributes[StringResources.DecodeString(-1158650325)].Value);
                    }
                }
            }
            return names;
        }
    }

    /// <summary>
    /// Makes the named list empty, creating it when missing.
    /// </summary>
    internal static void ClearEntries(ExchangeSegment segment, string name)
    {
        SaveListAs(segment, name, new List<string>());
    }

    /// <summary>
    /// Replaces the symbols of the named list, creating the list when missing. The list keeps the
    /// name as given here.
    /// </summary>
    internal static void SaveListAs(ExchangeSegment segment, string name, List<string> symbols)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode segmentNode = FindSegment(document, segment, true);
            XmlNode list = FindList(segmentNode, name);
            if (list == null)
            {
                list = segmentNode.AppendChild(document.CreateElement(StringResources.DecodeString(-1158652300)));
            }
            list.RemoveAll();
            ((XmlElement)list).SetAttribute(StringResources.DecodeString(-1158650325), name);
            foreach (string symbol in symbols)
            {
                XmlElement item = document.CreateElement(StringResources.DecodeString(-1158652197));
                item.SetAttribute(StringResources.DecodeString(-1158650094), symbol);
                list.AppendChild(item);
            }
            SaveDocument(document);
        }
    }

    /// <summary>
    /// Replaces the symbols of the segment's default list. Nothing is saved while the segment has
    /// no default.
    /// </summary>
    internal static void SaveList(ExchangeSegment segment, List<string> symbols)
    {
        string name = GetDefaultEntry(segment);
        if (!string.IsNullOrEmpty(name))
        {
            SaveListAs(segment, name, symbols);
        }
    }

    internal static void SetDefaultEntry(ExchangeSegment segment, string name)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode segmentNode = FindSegment(document, segment, true);
            XmlNode active = FindChild(segmentNode, StringResources.DecodeString(-1158652327));
            if (active == null)
            {
                active = segmentNode.AppendChild(document.CreateElement(StringResources.DecodeString(-1158652327)));
            }
            ((XmlElement)active).SetAttribute(StringResources.DecodeString(-1158650325), name);
            SaveDocument(document);
        }
    }

    /// <summary>
    /// The name of the segment's default list, or null when none was set.
    /// </summary>
    internal static string GetDefaultEntry(ExchangeSegment segment)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlNode active = FindChild(FindSegment(LoadDocument(), segment, false), StringResources.DecodeString(-1158652327));
            if (active == null || active.Attributes[StringResources.DecodeString(-1158650325)] == null)
            {
                return null;
            }
            return active.Attributes[StringResources.DecodeString(-1158650325)].Value;
        }
    }

    /// <summary>
    /// The symbols of the named list; empty when the list is missing.
    /// </summary>
    internal static List<string> LoadList(ExchangeSegment segment, string name)
    {
        lock (typeof(XmlSettingsStore))
        {
            List<string> symbols = new List<string>();
            XmlNode list = FindList(FindSegment(LoadDocument(), segment, false), name);
            if (list != null)
            {
                foreach (XmlNode item in list.ChildNodes)
                {
                    XmlAttribute code = (item.Attributes == null) ? null : item.Attributes[StringResources.DecodeString(-1158650094)];
                    if (code != null)
                    {
                        symbols.Add(code.Value);
                    }
                }
            }
            return symbols;
        }
    }

    /// <summary>
    /// The symbols of the segment's default list; empty when there is no default.
    /// </summary>
    internal static List<string> GetList(ExchangeSegment segment)
    {
        string name = GetDefaultEntry(segment);
        if (string.IsNullOrEmpty(name))
        {
            return new List<string>();
        }
        return LoadList(segment, name);
    }

    /// <summary>
    /// The default list of the segment that serves the provider.
    /// </summary>
    internal static List<string> GetListByKind(DataProvider provider)
    {
        return GetList(KeyFactory.GetSegment(provider));
    }

    /// <summary>
    /// Removes the named list. False when the segment has no such list.
    /// </summary>
    internal static bool RemoveEntry(ExchangeSegment segment, string name)
    {
        lock (typeof(XmlSettingsStore))
        {
            XmlDocument document = LoadDocument();
            XmlNode segmentNode = FindSegment(document, segment, false);
            XmlNode list = FindList(segmentNode, name);
            if (list == null)
            {
                return false;
            }
            segmentNode.RemoveChild(list);
            SaveDocument(document);
            return true;
        }
    }

    /// <summary>
    /// The named Combo list as symbol to group. Each line is group, separator, symbol; a line
    /// without the separator is skipped and a later line for the same symbol wins.
    /// </summary>
    internal static Dictionary<string, string> BuildComboMap(string name)
    {
        return BuildMap(ExchangeSegment.Combo, name);
    }

    /// <summary>
    /// As BuildComboMap, for the named ComboType2 list.
    /// </summary>
    internal static Dictionary<string, string> BuildComboType2Map(string name)
    {
        return BuildMap(ExchangeSegment.ComboType2, name);
    }

    private static Dictionary<string, string> BuildMap(ExchangeSegment segment, string name)
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        string separator = StringResources.DecodeString(-1158650266);
        foreach (string line in LoadList(segment, name))
        {
            int at = line.IndexOf(separator);
            if (at >= 0)
            {
                map[line.Substring(at + separator.Length)] = line.Substring(0, at);
            }
        }
        return map;
    }

    /// <summary>
    /// The segment's element under the root, made (unsaved) when create is set; else null.
    /// </summary>
    private static XmlNode FindSegment(XmlDocument document, ExchangeSegment segment, bool create)
    {
        XmlNode node = FindChild(document.DocumentElement, segment.ToString());
        if (node == null && create)
        {
            node = document.DocumentElement.AppendChild(document.CreateElement(segment.ToString()));
        }
        return node;
    }

    private static XmlNode FindList(XmlNode segmentNode, string name)
    {
        if (segmentNode != null)
        {
            foreach (XmlNode list in segmentNode.ChildNodes)
            {
                XmlAttribute listName = (list.Attributes == null) ? null : list.Attributes[StringResources.DecodeString(-1158650325)];
                if (list.Name == StringResources.DecodeString(-1158652300) && listName != null && string.Compare(listName.Value, name, true) == 0)
                {
                    return list;
                }
            }
        }
        return null;
    }

    private static XmlNode FindChild(XmlNode parent, string name)
    {
        if (parent != null)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.Name == name)
                {
                    return child;
                }
            }
        }
        return null;
    }
}
