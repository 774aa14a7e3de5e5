// Stand-in for FarsiLibrary.Win.FATabStrip, the tab strip control of the FarsiLibrary.Win
// library, which can't be had here. Only the members the program calls. Its tabs are child
// controls of the strip, docked below a row of titles; the selected tab is the one shown.
// Clicking a title selects that tab; clicking the close glyph on the selected tab's title raises
// TabStripItemClosing and, unless the handler sets Cancel, removes the tab.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FarsiLibrary.Win
{
    public class FATabStrip : Control, ISupportInitialize
    {
        private const int GlyphSize = 9;
        private FATabStripItem selectedItem;

        public FATabStrip()
        {
            Items = new FATabStripItemCollection(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public event TabStripItemChangedHandler TabStripItemSelectionChanged;

        public event TabStripItemClosingHandler TabStripItemClosing;

        public FATabStripItemCollection Items { get; }

        /// <summary>
        /// Shows the given tab and hides the others; raises TabStripItemSelectionChanged when the
        /// selection changes. Null shows none.
        /// </summary>
        public FATabStripItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value)
                {
                    return;
                }
                selectedItem = value;
                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].Visible = Items[i] == value;
                }
                Invalidate();
                TabStripItemSelectionChanged?.Invoke(new TabStripItemChangedEventArgs());
            }
        }

        /// <summary>
        /// The area below the title row, which the docked tabs fill.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle client = ClientRectangle;
                int header = Math.Min(HeaderHeight, client.Height);
                return new Rectangle(client.X, client.Y + header, client.Width, client.Height - header);
            }
        }

        private int HeaderHeight
        {
            get { return Font.Height + 8; }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(true);
        }

        /// <summary>
        /// The title boxes of the tabs from left to right; the selected one has room for the close
        /// glyph.
        /// </summary>
        private Rectangle[] GetTitleBounds()
        {
            Rectangle[] bounds = new Rectangle[Items.Count];
            int x = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                int width = TextRenderer.MeasureText(Items[i].Title, Font).Width + 12;
                if (Items[i] == selectedItem)
                {
                    width += GlyphSize + 6;
                }
                bounds[i] = new Rectangle(x, 2, width, HeaderHeight - 2);
                x += width;
            }
            return bounds;
        }

        private static Rectangle GetGlyphBounds(Rectangle title)
        {
            return new Rectangle(title.Right - GlyphSize - 6, title.Y + (title.Height - GlyphSize) / 2, GlyphSize, GlyphSize);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            Rectangle[] bounds = GetTitleBounds();
            for (int i = 0; i < bounds.Length; i++)
            {
                Rectangle title = bounds[i];
                bool selected = Items[i] == selectedItem;
                if (selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, title);
                    Rectangle glyph = GetGlyphBounds(title);
                    e.Graphics.DrawLine(SystemPens.ControlText, glyph.Left, glyph.Top, glyph.Right, glyph.Bottom);
                    e.Graphics.DrawLine(SystemPens.ControlText, glyph.Left, glyph.Bottom, glyph.Right, glyph.Top);
                }
                e.Graphics.DrawRectangle(SystemPens.ControlDark, title.X, title.Y, title.Width - 1, title.Height - 1);
                TextRenderer.DrawText(e.Graphics, Items[i].Title, Font, new Point(title.X + 6, title.Y + 3), ForeColor);
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Rectangle[] bounds = GetTitleBounds();
                for (int i = 0; i < bounds.Length; i++)
                {
                    if (!bounds[i].Contains(e.Location))
                    {
                        continue;
                    }
                    if (Items[i] == selectedItem && GetGlyphBounds(bounds[i]).Contains(e.Location))
                    {
                        CloseSelectedItem();
                    }
                    else
                    {
                        SelectedItem = Items[i];
                    }
                    break;
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The close glyph's action: asks the TabStripItemClosing handlers, then removes the tab
        /// unless one of them cancelled, and selects the tab before it (or the first).
        /// </summary>
        private void CloseSelectedItem()
        {
            FATabStripItem item = selectedItem;
            TabStripItemClosingEventArgs args = new TabStripItemClosingEventArgs(item);
            TabStripItemClosing?.Invoke(args);
            if (args.Cancel)
            {
                return;
            }
            int index = Items.IndexOf(item);
            Items.Remove(item);
            SelectedItem = Items[Math.Max(0, index - 1)];
        }
    }
}
