/*
 * Decides whether a name is a known module. For one format, compared case-insensitively, a fixed
 * set of names matches by exact case. Otherwise the name is compared case-insensitively with each
 * downloaded entry's tag minus its first character. The entry list is downloaded on first need and
 * kept in a static field for later calls, and a null download is tried again on the next call.
 * Empty names and any exception give false.
 */
using System;
using System.Collections.Generic;

internal sealed class ModuleRegistry
{
    public ModuleRegistry()
    {
    }

    static List<LocalizedEntry> entries;
    internal static bool IsKnownModule(string format, string name)
    {
        try
        {
            if (string.IsNullOrEmpty(name) == false)
            {
                if (string.Compare(format, StringResources.DecodeString(-1158654710), true) == 0)
                {
                    if ( name == StringResources.DecodeString(-1158611101) || name == StringResources.DecodeString(-1158617356) || name == StringResources.DecodeString(-1158617391) || name == StringResources.DecodeString(-1158617417) || name == StringResources.DecodeString(-1158617451) || name == StringResources.DecodeString(-1158611185) || name == StringResources.DecodeString(-1158617499))
                        return true;
                }

                if (entries == null)
                {
                    entries = FeedDataLoader.DownloadEntries();
                }
                if (entries != null)
                {
                    string search;
                    foreach (LocalizedEntry r in entries)
                    {
                        // An empty tag makes Substring(1) throw, which ends the whole search with
                        // a logged false.
                        search = r.Tag().Substring(1);
                        if (string.Compare(name, search, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158557186), exc);
        }

        return false;
    }
}
