/*
 * Keeps a static table of ServerEndpoint items from XmlSettingsStore, keyed by GetHost() and
 * loaded on first use. It maps values both ways between GetHost() and GetPort(), and unmatched
 * input is returned unchanged.
 */
using System.Collections;

internal sealed class SymbolLookup
{
    private static Hashtable symbolMap = null;

    public SymbolLookup()
    {
    }

    static SymbolLookup()
    {
    }

    internal static void LoadSymbolMap()
    {
        symbolMap = new Hashtable();
        foreach (ServerEndpoint endpoint in XmlSettingsStore.ReadConfigItems())
        {
            // A later item with the same host replaces the earlier one, so the last one read wins.
            if (symbolMap.ContainsKey(endpoint.GetHost()))
                symbolMap.Remove(endpoint.GetHost());
            symbolMap.Add(endpoint.GetHost(), endpoint);
        }
    }

    internal static string MapToDisplay(string symbol)
    {
        if (symbolMap == null)
            LoadSymbolMap();
        string str = symbol;
        if (symbolMap[symbol] is ServerEndpoint endpoint)
            str = endpoint.GetPort();
        return str;
    }

    internal static string MapFromDisplay(string displaySymbol)
    {
        if (symbolMap == null)
            LoadSymbolMap();
        string str = displaySymbol;
        // Runs a linear, case-insensitive scan on GetPort(). If several items match, Hashtable
        // order decides which host is returned.
        IDictionaryEnumerator enumerator = symbolMap.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Value is ServerEndpoint endpoint && string.Compare(endpoint.GetPort(), displaySymbol, true) == 0)
            {
                str = endpoint.GetHost();
                break;
            }
        }
        return str;
    }
}
