// Stand-in for FarsiLibrary.Win.FATabStripItem, one tab of the FarsiLibrary.Win tab strip, which
// can't be had here. Only the members the program calls. A tab is a panel that its strip shows
// while it is selected; Title (also Text) is the caption in the strip's title row.
using System.Windows.Forms;

namespace FarsiLibrary.Win
{
    public class FATabStripItem : Panel
    {
        private string title = string.Empty;

        public string Title
        {
            get { return title; }
            set
            {
                title = value ?? string.Empty;
                Parent?.Invalidate();
            }
        }

        public override string Text
        {
            get { return Title; }
            set { Title = value; }
        }

        /// <summary>
        /// True while this tab is its strip's selected tab. Setting it selects or unselects it.
        /// </summary>
        public bool Selected
        {
            get
            {
                FATabStrip strip = Parent as FATabStrip;
                return strip != null && strip.SelectedItem == this;
            }
            set
            {
                FATabStrip strip = Parent as FATabStrip;
                if (strip == null || value == Selected)
                {
                    return;
                }
                strip.SelectedItem = value ? this : null;
            }
        }
    }
}
