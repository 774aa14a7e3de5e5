/*
 * Reads one string value from a nested key under HKEY_LOCAL_MACHINE and caches it in a static
 * field for later calls. Each step down the key path is checked with Trace.Assert, whose message
 * is prefixed by the settings file name.
 */
using System.Diagnostics;
using Microsoft.Win32;

internal sealed partial class XmlSettingsCache
{
    /// <summary>
    /// The cached registry value; null or empty until it has been read.
    /// </summary>
    private static string emptyText;

    /// <summary>
    /// Name of the settings file, which prefixes the failure messages.
    /// </summary>
    private static string GetCacheFileName()
    {
        return System.IO.Path.GetFileName(XmlSettingsStore.GetSettingsPath());
    }

    public static string GetCachedRegistryValue()
    {
        // Locking on the type object serializes the first read, so only one thread walks the
        // registry at a time.
        lock (typeof(XmlSettingsCache))
        {
            // A null or empty cached value triggers a new read, so an empty registry value is read
            // again on every call.
            if ((emptyText == null) || (emptyText.Length == 0))
            {
                RegistryKey key;
                key = Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158584873));
                // Trace.Assert only reports; if execution continues, a null key makes the next
                // OpenSubKey throw NullReferenceException.
                Trace.Assert(key != null, GetCacheFileName() + StringResources.DecodeString(-1158584896));
                key = key.OpenSubKey(StringResources.DecodeString(-1158645737));
                Trace.Assert(key != null, GetCacheFileName() + StringResources.DecodeString(-1158584950));
                key = key.OpenSubKey(StringResources.DecodeString(-1158584719));
                Trace.Assert(key != null, GetCacheFileName() + StringResources.DecodeString(-1158584725));
                // The cast throws InvalidCastException when the stored value is not a string.
                emptyText = (string)key.GetValue(StringResources.DecodeString(-1158584618));
                Trace.Assert(emptyText != null, GetCacheFileName() + StringResources.DecodeString(-1158584635));
            }
        }
        // Read outside the lock; returns the cached or freshly read value.
        return emptyText;
    }
}
