using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Symbol to exchange choices saved per workspace key (a HistoryDownloadPanel's key), kept by
/// XmlConfigStore in the settings file under the "Mappings" section. A key need not be an XML name
/// (driver numbers start with a digit), so it is stored encoded.
/// </summary>
internal static class KeyValueSettings
{
    private const string Section = "Mappings";

    /// <summary>
    /// The key's pairs in stored order, keys and values upper-cased; empty when there are none.
    /// </summary>
    internal static List<KeyValuePair<string, string>> GetPairs(string key)
    {
        return XmlConfigStore.ReadAttributePairs(Section, XmlConvert.EncodeName(key));
    }

    /// <summary>
    /// Adds the pair, or replaces the value of a pair whose key matches ignoring case.
    /// </summary>
    internal static bool AddPair(string key, KeyValuePair<string, string> pair)
    {
        return XmlConfigStore.WriteAttributePair(Section, XmlConvert.EncodeName(key), pair);
    }

    /// <summary>
    /// Every workspace key that has pairs.
    /// </summary>
    internal static List<string> GetValues()
    {
        List<string> keys = new List<string>();
        foreach (string name in XmlConfigStore.ListChildNames(Section))
        {
            keys.Add(XmlConvert.DecodeName(name));
        }
        return keys;
    }

    /// <summary>
    /// Drops the key and all its pairs.
    /// </summary>
    internal static void RemoveValue(string key)
    {
        XmlConfigStore.RemoveChildElement(Section, XmlConvert.EncodeName(key));
    }
}
