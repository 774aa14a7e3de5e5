// Stand-in: the update check asks the vendor's update service, whose address is not part of this
// source. With nothing to ask, no update is found and the program goes on.
using System.Windows.Forms;

internal static class UpdateChecker
{
    /// <summary>
    /// True when an update was found and the program should close for it.
    /// </summary>
    public static bool CheckForUpdate(Form owner)
    {
        return false;
    }
}
