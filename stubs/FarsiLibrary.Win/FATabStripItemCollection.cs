// Stand-in for FarsiLibrary.Win.FATabStripItemCollection, the tab list of the FarsiLibrary.Win
// tab strip, which can't be had here. Only the members the program calls. Adding a tab makes it a
// child control of the strip (hidden until selected); removing the selected tab leaves none
// selected. The indexer gives null for an index out of range.
using System.Collections.Generic;
using System.Windows.Forms;

namespace FarsiLibrary.Win
{
    public class FATabStripItemCollection
    {
        private readonly FATabStrip owner;
        private readonly List<FATabStripItem> items = new List<FATabStripItem>();

        internal FATabStripItemCollection(FATabStrip owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public FATabStripItem this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        public int Add(FATabStripItem item)
        {
            Insert(items.Count, item);
            return items.Count - 1;
        }

        public void Insert(int index, FATabStripItem item)
        {
            items.Insert(index, item);
            item.Dock = DockStyle.Fill;
            item.Visible = false;
            owner.Controls.Add(item);
            owner.Invalidate();
        }

        public void Remove(FATabStripItem item)
        {
            int index = items.IndexOf(item);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            FATabStripItem item = items[index];
            items.RemoveAt(index);
            owner.Controls.Remove(item);
            if (owner.SelectedItem == item)
            {
                owner.SelectedItem = null;
            }
            owner.Invalidate();
        }

        public void Clear()
        {
            while (items.Count > 0)
            {
                RemoveAt(items.Count - 1);
            }
        }

        /// <summary>
        /// Moves a tab of this strip to the given position.
        /// </summary>
        public void MoveTo(int newIndex, FATabStripItem item)
        {
            if (items.Remove(item))
            {
                items.Insert(newIndex, item);
                owner.Invalidate();
            }
        }

        internal int IndexOf(FATabStripItem item)
        {
            return items.IndexOf(item);
        }
    }
}
