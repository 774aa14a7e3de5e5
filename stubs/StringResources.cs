// Stand-in for the program's hidden-string table, whose data is not part of this source. Every id
// gives an opaque token, "_" followed by the id read as an unsigned number, so the same id always
// gives the same token and a value stored under a hidden name reads back under it.
using System.Globalization;

internal static class StringResources
{
    public static string DecodeString(int id)
    {
        return "_" + unchecked((uint)id).ToString(CultureInfo.InvariantCulture);
    }

    public static string bax(int id)
    {
        return DecodeString(id);
    }
}
