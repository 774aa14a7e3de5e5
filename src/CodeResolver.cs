using System.Collections.Generic;

/// <summary>
/// The exchange time of a quote symbol in the web quote feed's form ("RELIANCE.NS", "^N225",
/// "AAPL"): its offset from UTC in seconds, without daylight saving.
/// </summary>
internal static class CodeResolver
{
    /// <summary>US exchanges: symbols with no exchange suffix.</summary>
    private const int DefaultOffset = -5 * 3600;

    /// <summary>Exchange suffix (after the last '.') to offset.</summary>
    private static readonly Dictionary<string, int> SuffixOffsets = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase)
    {
        { "NS", 19800 }, { "BO", 19800 },
        { "L", 0 }, { "IR", 0 }, { "LS", 0 },
        { "DE", 3600 }, { "F", 3600 }, { "PA", 3600 }, { "AS", 3600 }, { "BR", 3600 }, { "MI", 3600 },
        { "MC", 3600 }, { "SW", 3600 }, { "VI", 3600 }, { "ST", 3600 }, { "CO", 3600 }, { "OL", 3600 },
        { "HE", 7200 }, { "JO", 7200 }, { "ME", 10800 },
        { "SI", 28800 }, { "HK", 28800 }, { "SS", 28800 }, { "SZ", 28800 }, { "TW", 28800 }, { "KL", 28800 },
        { "T", 32400 }, { "KS", 32400 }, { "KQ", 32400 },
        { "AX", 36000 }, { "NZ", 43200 },
        { "TO", -18000 }, { "V", -18000 }, { "SA", -10800 }, { "MX", -21600 },
    };

    /// <summary>Indices ('^' names) that do not trade in the US.</summary>
    private static readonly Dictionary<string, int> IndexOffsets = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase)
    {
        { "^BSESN", 19800 }, { "^NSEI", 19800 }, { "^FTSE", 0 }, { "^GDAXI", 3600 }, { "^FCHI", 3600 },
        { "^AEX", 3600 }, { "^SSMI", 3600 }, { "^STOXX50E", 3600 }, { "^HSI", 28800 }, { "^STI", 28800 },
        { "^TWII", 28800 }, { "000001.SS", 28800 }, { "^N225", 32400 }, { "^KS11", 32400 },
        { "^AXJO", 36000 }, { "^AORD", 36000 }, { "^NZ50", 43200 }, { "^GSPTSE", -18000 }, { "^BVSP", -10800 },
        { "^MXX", -21600 },
    };

    /// <summary>
    /// Known indices by name, other symbols by their exchange suffix; a symbol without a known
    /// suffix is taken as a US one.
    /// </summary>
    public static int ResolveCode(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return DefaultOffset;
        }
        name = name.Trim();
        int offset;
        if (IndexOffsets.TryGetValue(name, out offset))
        {
            return offset;
        }
        int dot = name.LastIndexOf('.');
        if (dot >= 0 && SuffixOffsets.TryGetValue(name.Substring(dot + 1), out offset))
        {
            return offset;
        }
        return DefaultOffset;
    }
}
