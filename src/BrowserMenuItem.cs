using System.Windows.Forms;

/// <summary>
/// A menu item carrying a number of seconds, read back through Value().
/// </summary>
internal sealed class BrowserMenuItem : MenuItem
{
    private readonly int seconds;

    public BrowserMenuItem(int seconds)
    {
        this.seconds = seconds;
    }

    public int Value()
    {
        return this.seconds;
    }
}
