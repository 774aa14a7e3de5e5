// Stand-in for the event types of the FarsiLibrary.Win tab strip (FATabStrip), which can't be had
// here. Only the members the program calls.
using System;

namespace FarsiLibrary.Win
{
    public delegate void TabStripItemChangedHandler(TabStripItemChangedEventArgs e);

    public delegate void TabStripItemClosingHandler(TabStripItemClosingEventArgs e);

    /// <summary>
    /// Raised when the strip's selected tab changes; handlers read FATabStrip.SelectedItem.
    /// </summary>
    public class TabStripItemChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised before the close glyph removes Item; setting Cancel keeps the tab.
    /// </summary>
    public class TabStripItemClosingEventArgs : EventArgs
    {
        public TabStripItemClosingEventArgs(FATabStripItem item)
        {
            Item = item;
        }

        public FATabStripItem Item { get; }

        public bool Cancel { get; set; }
    }
}
