using System.Collections.Generic;
using System.Threading;

/// <summary>
/// The keys the live feed works with: the symbols it offers, each under its market (the key the
/// symbol pickers group by and the Combo lists store before each symbol), the feed code of a
/// market, the stored-list segment of a provider, and which symbols have a Sunday session. The
/// symbols are the markets' lists that MarketCatalog downloads; every provider's feed offers them
/// all, and each provider keeps its own copy of the map.
/// </summary>
internal static class KeyFactory
{
    /// <summary>The markets MarketCatalog serves, in its order.</summary>
    private static readonly string[] Markets =
    {
        StringResources.DecodeString(-1158650173),
        StringResources.DecodeString(-1158663189),
        StringResources.DecodeString(-1158663241),
        StringResources.DecodeString(-1158667332),
        StringResources.DecodeString(-1158667115)
    };

    private static readonly Dictionary<DataProvider, Dictionary<string, string>> symbolsByProvider = new Dictionary<DataProvider, Dictionary<string, string>>();

    /// <summary>
    /// Builds the provider's symbol map in the background, so the feed's first request for its
    /// symbols does not wait for the downloads.
    /// </summary>
    public static void LoadSymbolsInBackground(DataProvider provider)
    {
        ThreadPool.QueueUserWorkItem(state => GetSymbolMarkets(provider, true));
    }

    /// <summary>
    /// Symbol to market for every symbol the provider's feed offers; a symbol that two markets list
    /// keeps the first. The map is built again when reload is set or none was built yet; a market
    /// whose list could not be downloaded adds nothing.
    /// </summary>
    public static Dictionary<string, string> GetSymbolMarkets(DataProvider provider, bool reload)
    {
        lock (symbolsByProvider)
        {
            Dictionary<string, string> symbols;
            if (!reload && symbolsByProvider.TryGetValue(provider, out symbols))
            {
                return symbols;
            }
            symbols = new Dictionary<string, string>();
            foreach (string market in Markets)
            {
                List<string> list = MarketCatalog.LoadSymbolList(market);
                if (list == null)
                {
                    continue;
                }
                foreach (string symbol in list)
                {
                    if (!string.IsNullOrEmpty(symbol) && !symbols.ContainsKey(symbol))
                    {
                        symbols.Add(symbol, market);
                    }
                }
            }
            symbolsByProvider[provider] = symbols;
            return symbols;
        }
    }

    /// <summary>
    /// The feed code of a stored list's market key: the market itself, as the feed and the quote
    /// views name it, matched ignoring case; null for a key that names no market, so that entry
    /// is skipped.
    /// </summary>
    public static string GetFeedCode(string market)
    {
        foreach (string known in Markets)
        {
            if (string.Compare(known, market, true) == 0)
            {
                return known;
            }
        }
        return null;
    }

    /// <summary>
    /// Whether the symbol also trades on Sunday. The markets' lists carry no trading days, so no
    /// symbol is known to: false.
    /// </summary>
    public static bool TradesOnSunday(string symbol)
    {
        return false;
    }

    /// <summary>
    /// The segment under which a provider's watch lists are stored.
    /// </summary>
    public static ExchangeSegment GetSegment(DataProvider provider)
    {
        switch (provider)
        {
            case DataProvider.MCXDirect:
                return ExchangeSegment.COMMODITY;
            case DataProvider.FnODirect:
                return ExchangeSegment.FNO;
            case DataProvider.NCDEXDirect:
                return ExchangeSegment.NCDEX;
            case DataProvider.CurrencyDer:
                return ExchangeSegment.CD;
            case DataProvider.Equity:
                return ExchangeSegment.EQUITY;
            case DataProvider.Forex:
                return ExchangeSegment.FX;
            case DataProvider.Yahoo:
                return ExchangeSegment.WO;
            case DataProvider.Combo:
                return ExchangeSegment.Combo;
            case DataProvider.ComboType2:
                return ExchangeSegment.ComboType2;
            default:
                return ExchangeSegment.INVALID;
        }
    }
}
