using System;
using System.Collections;

/// <summary>
/// Orders registry entries by use, the most used first; equal counts by address, ignoring case.
/// </summary>
internal sealed class EntryComparer : IComparer
{
    public int Compare(object x, object y)
    {
        RegistryEntry a = (RegistryEntry)x;
        RegistryEntry b = (RegistryEntry)y;
        int byCount = b.GetOpenIssueCount().CompareTo(a.GetOpenIssueCount());
        if (byCount != 0)
        {
            return byCount;
        }
        return string.Compare(a.ExchangePath(), b.ExchangePath(), StringComparison.OrdinalIgnoreCase);
    }
}
