using System.Collections.Generic;

/// <summary>
/// Lookups from menu and group texts to switch cases, built by their users on first use and kept
/// for the process.
/// </summary>
internal static class CodeLookups
{
    /// <summary>QuoteListForm's interval menu texts.</summary>
    internal static Dictionary<string, int> TenthLookup;

    /// <summary>SymbolSelectionForm's category group names.</summary>
    internal static Dictionary<string, int> EighthLookup;
}
