/*
 * Presents five tabs, each a checkbox list filled from MarketCatalog.LoadSymbolList, and gathers
 * every ticked entry into the shared lvSelection list below, tagged with the Tag of the list it
 * came from. The loaded flag stays false until the constructor has filled the lists and dates, and
 * it is cleared again briefly while the handler reverts a rejected tick. A tick whose text already
 * appears in lvSelection, ignoring case, is refused with a message. After the form closes, callers
 * read GetSelectedPairs and the two dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public sealed class TabbedSelectionForm : Form
{
    private IContainer components;
    private Panel pTabs;
    private Panel pSelection;
    private Panel pFooter;
    private TabControl tcCategories;
    private TabPage tpCategory1;
    private TabPage tpCategory2;
    private TabPage tpCategory3;
    private TabPage tpCategory4;
    private TabPage tpCategory5;
    private ListView lvCategory1;
    private ColumnHeader chCategory1;
    private ListView lvCategory2;
    private ColumnHeader chCategory2;
    private ListView lvCategory3;
    private ColumnHeader chCategory3;
    private ListView lvCategory4;
    private ColumnHeader chCategory4;
    private ListView lvCategory5;
    private ColumnHeader chCategory5;
    private ListView lvSelection;
    private ColumnHeader chSelection;
    private Button btnSave;
    private Button btnCancel;
    private DateTimePicker dtpEndDate;
    private Label lblEndDate;
    private DateTimePicker dtpStartDate;
    private Label lblStartDate;
    /// <summary>
    /// False while the constructor runs and while lvCategory_ItemChecked unticks a duplicate; the
    /// handler ignores every event while it is false.
    /// </summary>
    private bool loaded;

    public TabbedSelectionForm()
    {
        InitializeComponent();
        this.AddCollectionToListView(lvCategory1, MarketCatalog.LoadSymbolList(StringResources.DecodeString(-1158650173)));
        this.AddCollectionToListView(lvCategory2, MarketCatalog.LoadSymbolList(StringResources.DecodeString(-1158663189)));
        this.AddCollectionToListView(lvCategory3, MarketCatalog.LoadSymbolList(StringResources.DecodeString(-1158663241)));
        this.AddCollectionToListView(lvCategory4, MarketCatalog.LoadSymbolList(StringResources.DecodeString(-1158667332)));
        this.AddCollectionToListView(lvCategory5, MarketCatalog.LoadSymbolList(StringResources.DecodeString(-1158663006)));

        // Same default range as the single-group dialog: yesterday at midnight to today at
        // midnight.
        this.dtpStartDate.Value = DateTime.Now.AddDays(-1).Date;
        this.dtpEndDate.Value = DateTime.Now.Date;
        loaded = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        this.pTabs = new System.Windows.Forms.Panel();
        this.pSelection = new System.Windows.Forms.Panel();
        this.pFooter = new System.Windows.Forms.Panel();
        this.tcCategories = new System.Windows.Forms.TabControl();
        this.tpCategory1 = new System.Windows.Forms.TabPage();
        this.tpCategory2 = new System.Windows.Forms.TabPage();
        this.tpCategory4 = new System.Windows.Forms.TabPage();
        this.tpCategory5 = new System.Windows.Forms.TabPage();
        this.tpCategory3 = new System.Windows.Forms.TabPage();
        this.lvCategory1 = new System.Windows.Forms.ListView();
        this.chCategory1 = new System.Windows.Forms.ColumnHeader();
        this.lvCategory2 = new System.Windows.Forms.ListView();
        this.chCategory2 = new System.Windows.Forms.ColumnHeader();
        this.lvCategory3 = new System.Windows.Forms.ListView();
        this.chCategory3 = new System.Windows.Forms.ColumnHeader();
        this.lvCategory4 = new System.Windows.Forms.ListView();
        this.chCategory4 = new System.Windows.Forms.ColumnHeader();
        this.lvCategory5 = new System.Windows.Forms.ListView();
        this.chCategory5 = new System.Windows.Forms.ColumnHeader();
        this.lvSelection = new System.Windows.Forms.ListView();
        this.chSelection = new System.Windows.Forms.ColumnHeader();
        this.btnSave = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
        this.lblEndDate = new System.Windows.Forms.Label();
        this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
        this.lblStartDate = new System.Windows.Forms.Label();
        this.pTabs.SuspendLayout();
        this.pSelection.SuspendLayout();
        this.pFooter.SuspendLayout();
        this.tcCategories.SuspendLayout();
        this.tpCategory1.SuspendLayout();
        this.tpCategory2.SuspendLayout();
        this.tpCategory4.SuspendLayout();
        this.tpCategory5.SuspendLayout();
        this.tpCategory3.SuspendLayout();
        this.SuspendLayout();
        // 
        // pTabs
        // 
        this.pTabs.Controls.Add(this.tcCategories);
        this.pTabs.Dock = System.Windows.Forms.DockStyle.Top;
        this.pTabs.Location = new System.Drawing.Point(0, 0);
        this.pTabs.Name = StringResources.DecodeString(-1158667350);
        this.pTabs.Size = new System.Drawing.Size(305, 239);
        this.pTabs.TabIndex = 0;
        // 
        // pSelection
        // 
        this.pSelection.Controls.Add(this.lvSelection);
        this.pSelection.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pSelection.Location = new System.Drawing.Point(0, 239);
        this.pSelection.Name = StringResources.DecodeString(-1158667173);
        this.pSelection.Size = new System.Drawing.Size(305, 135);
        this.pSelection.TabIndex = 1;
        // 
        // pFooter
        // 
        this.pFooter.Controls.Add(this.dtpEndDate);
        this.pFooter.Controls.Add(this.lblEndDate);
        this.pFooter.Controls.Add(this.dtpStartDate);
        this.pFooter.Controls.Add(this.lblStartDate);
        this.pFooter.Controls.Add(this.btnCancel);
        this.pFooter.Controls.Add(this.btnSave);
        this.pFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.pFooter.Location = new System.Drawing.Point(0, 374);
        this.pFooter.Name = StringResources.DecodeString(-1158667191);
        this.pFooter.Size = new System.Drawing.Size(305, 47);
        this.pFooter.TabIndex = 0;
        // 
        // tcCategories
        // 
        this.tcCategories.Controls.Add(this.tpCategory1);
        this.tcCategories.Controls.Add(this.tpCategory2);
        this.tcCategories.Controls.Add(this.tpCategory3);
        this.tcCategories.Controls.Add(this.tpCategory4);
        this.tcCategories.Controls.Add(this.tpCategory5);
        this.tcCategories.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tcCategories.Location = new System.Drawing.Point(0, 0);
        this.tcCategories.Name = StringResources.DecodeString(-1158667137);
        this.tcCategories.SelectedIndex = 0;
        this.tcCategories.Size = new System.Drawing.Size(305, 239);
        this.tcCategories.TabIndex = 0;
        this.tcCategories.Tag = StringResources.DecodeString(-1158650173);
        // 
        // tpCategory1
        // 
        this.tpCategory1.Controls.Add(this.lvCategory1);
        this.tpCategory1.Location = new System.Drawing.Point(4, 22);
        this.tpCategory1.Name = StringResources.DecodeString(-1158667242);
        this.tpCategory1.Padding = new System.Windows.Forms.Padding(3);
        this.tpCategory1.Size = new System.Drawing.Size(297, 213);
        this.tpCategory1.TabIndex = 0;
        this.tpCategory1.Text = StringResources.DecodeString(-1158650173);
        this.tpCategory1.UseVisualStyleBackColor = true;
        // 
        // tpCategory2
        // 
        this.tpCategory2.Controls.Add(this.lvCategory2);
        this.tpCategory2.Location = new System.Drawing.Point(4, 22);
        this.tpCategory2.Name = StringResources.DecodeString(-1158667263);
        this.tpCategory2.Padding = new System.Windows.Forms.Padding(3);
        this.tpCategory2.Size = new System.Drawing.Size(297, 213);
        this.tpCategory2.TabIndex = 1;
        this.tpCategory2.Text = StringResources.DecodeString(-1158663189);
        this.tpCategory2.UseVisualStyleBackColor = true;
        // 
        // tpCategory4
        // 
        this.tpCategory4.Controls.Add(this.lvCategory4);
        this.tpCategory4.Location = new System.Drawing.Point(4, 22);
        this.tpCategory4.Name = StringResources.DecodeString(-1158667252);
        this.tpCategory4.Size = new System.Drawing.Size(297, 213);
        this.tpCategory4.TabIndex = 2;
        this.tpCategory4.Text = StringResources.DecodeString(-1158662988);
        this.tpCategory4.UseVisualStyleBackColor = true;
        // 
        // tpCategory5
        // 
        this.tpCategory5.Controls.Add(this.lvCategory5);
        this.tpCategory5.Location = new System.Drawing.Point(4, 22);
        this.tpCategory5.Name = StringResources.DecodeString(-1158667201);
        this.tpCategory5.Size = new System.Drawing.Size(297, 213);
        this.tpCategory5.TabIndex = 3;
        this.tpCategory5.Text = StringResources.DecodeString(-1158663006);
        this.tpCategory5.UseVisualStyleBackColor = true;
        // 
        // tpCategory3
        // 
        this.tpCategory3.Controls.Add(this.lvCategory3);
        this.tpCategory3.Location = new System.Drawing.Point(4, 22);
        this.tpCategory3.Name = StringResources.DecodeString(-1158667223);
        this.tpCategory3.Size = new System.Drawing.Size(297, 213);
        this.tpCategory3.TabIndex = 4;
        this.tpCategory3.Text = StringResources.DecodeString(-1158663241);
        this.tpCategory3.UseVisualStyleBackColor = true;
        // 
        // lvCategory1
        // 
        this.lvCategory1.CheckBoxes = true;
        this.lvCategory1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chCategory1});
        this.lvCategory1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvCategory1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lvCategory1.Location = new System.Drawing.Point(3, 3);
        this.lvCategory1.Name = StringResources.DecodeString(-1158667051);
        this.lvCategory1.Size = new System.Drawing.Size(291, 207);
        this.lvCategory1.TabIndex = 0;
        this.lvCategory1.Tag = StringResources.DecodeString(-1158650173);
        this.lvCategory1.UseCompatibleStateImageBehavior = false;
        this.lvCategory1.View = System.Windows.Forms.View.Details;
        this.lvCategory1.ItemChecked += new ItemCheckedEventHandler(this.lvCategory_ItemChecked);
        // 
        // chCategory1
        // 
        this.chCategory1.Text = StringResources.DecodeString(-1158650160);
        this.chCategory1.Width = 280;
        // 
        // lvCategory2
        // 
        this.lvCategory2.CheckBoxes = true;
        this.lvCategory2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chCategory2});
        this.lvCategory2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvCategory2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lvCategory2.Location = new System.Drawing.Point(3, 3);
        this.lvCategory2.Name = StringResources.DecodeString(-1158667071);
        this.lvCategory2.Size = new System.Drawing.Size(291, 207);
        this.lvCategory2.TabIndex = 1;
        this.lvCategory2.Tag = StringResources.DecodeString(-1158663189);
        this.lvCategory2.UseCompatibleStateImageBehavior = false;
        this.lvCategory2.View = System.Windows.Forms.View.Details;
        this.lvCategory2.ItemChecked += new ItemCheckedEventHandler(this.lvCategory_ItemChecked);
        // 
        // chCategory2
        // 
        this.chCategory2.Text = StringResources.DecodeString(-1158650160);
        this.chCategory2.Width = 280;
        // 
        // lvCategory3
        // 
        this.lvCategory3.CheckBoxes = true;
        this.lvCategory3.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chCategory3});
        this.lvCategory3.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvCategory3.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lvCategory3.Location = new System.Drawing.Point(0, 0);
        this.lvCategory3.Name = StringResources.DecodeString(-1158667060);
        this.lvCategory3.Size = new System.Drawing.Size(297, 213);
        this.lvCategory3.TabIndex = 1;
        this.lvCategory3.Tag = StringResources.DecodeString(-1158663241);
        this.lvCategory3.UseCompatibleStateImageBehavior = false;
        this.lvCategory3.View = System.Windows.Forms.View.Details;
        this.lvCategory3.ItemChecked += new ItemCheckedEventHandler(this.lvCategory_ItemChecked);
        // 
        // chCategory3
        // 
        this.chCategory3.Text = StringResources.DecodeString(-1158650160);
        this.chCategory3.Width = 280;
        // 
        // lvCategory4
        // 
        this.lvCategory4.CheckBoxes = true;
        this.lvCategory4.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chCategory4});
        this.lvCategory4.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvCategory4.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lvCategory4.Location = new System.Drawing.Point(0, 0);
        this.lvCategory4.Name = StringResources.DecodeString(-1158667016);
        this.lvCategory4.Size = new System.Drawing.Size(297, 213);
        this.lvCategory4.TabIndex = 1;
        this.lvCategory4.Tag = StringResources.DecodeString(-1158667332);
        this.lvCategory4.UseCompatibleStateImageBehavior = false;
        this.lvCategory4.View = System.Windows.Forms.View.Details;
        this.lvCategory4.ItemChecked += new ItemCheckedEventHandler(this.lvCategory_ItemChecked);
        // 
        // chCategory4
        // 
        this.chCategory4.Text = StringResources.DecodeString(-1158650160);
        this.chCategory4.Width = 280;
        // 
        // lvCategory5
        // 
        this.lvCategory5.CheckBoxes = true;
        this.lvCategory5.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chCategory5});
        this.lvCategory5.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvCategory5.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lvCategory5.Location = new System.Drawing.Point(0, 0);
        this.lvCategory5.Name = StringResources.DecodeString(-1158667029);
        this.lvCategory5.Size = new System.Drawing.Size(297, 213);
        this.lvCategory5.TabIndex = 1;
        this.lvCategory5.Tag = StringResources.DecodeString(-1158667115);
        this.lvCategory5.UseCompatibleStateImageBehavior = false;
        this.lvCategory5.View = System.Windows.Forms.View.Details;
        this.lvCategory5.ItemChecked += new ItemCheckedEventHandler(this.lvCategory_ItemChecked);
        // 
        // chCategory5
        // 
        this.chCategory5.Text = StringResources.DecodeString(-1158650160);
        this.chCategory5.Width = 280;
        // 
        // lvSelection
        // 
        this.lvSelection.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.chSelection});
        this.lvSelection.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvSelection.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lvSelection.Location = new System.Drawing.Point(0, 0);
        this.lvSelection.Name = StringResources.DecodeString(-1158667134);
        this.lvSelection.Size = new System.Drawing.Size(305, 135);
        this.lvSelection.TabIndex = 0;
        this.lvSelection.UseCompatibleStateImageBehavior = false;
        this.lvSelection.View = System.Windows.Forms.View.Details;
        // 
        // chSelection
        // 
        this.chSelection.Text = "Project name";
        this.chSelection.Width = 280;
        // 
        // btnSave
        // 
        this.btnSave.Location = new System.Drawing.Point(227, 1);
        this.btnSave.Name = "btnSave";
        this.btnSave.Size = new System.Drawing.Size(75, 23);
        this.btnSave.TabIndex = 0;
        this.btnSave.Text = "Download";
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(227, 24);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 0;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // dtpEndDate
        // 
        this.dtpEndDate.CustomFormat = "dd/MM/yyyy";
        this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpEndDate.Location = new System.Drawing.Point(83, 26);
        this.dtpEndDate.Name = "dtpEndDate";
        this.dtpEndDate.Size = new System.Drawing.Size(120, 20);
        this.dtpEndDate.TabIndex = 12;
        // 
        // lblEndDate
        // 
        this.lblEndDate.AutoSize = true;
        this.lblEndDate.Location = new System.Drawing.Point(14, 29);
        this.lblEndDate.Name = "lblEndDAte";
        this.lblEndDate.Size = new System.Drawing.Size(52, 13);
        this.lblEndDate.TabIndex = 11;
        this.lblEndDate.Text = "End Date";
        // 
        // dtpStartDate
        // 
        this.dtpStartDate.CustomFormat = "dd/MM/yyyy";
        this.dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpStartDate.Location = new System.Drawing.Point(83, 3);
        this.dtpStartDate.Name = "dtpStartDate";
        this.dtpStartDate.Size = new System.Drawing.Size(120, 20);
        this.dtpStartDate.TabIndex = 10;
        // 
        // lblStartDate
        // 
        this.lblStartDate.AutoSize = true;
        this.lblStartDate.Location = new System.Drawing.Point(14, 6);
        this.lblStartDate.Name = "lblStartDate";
        this.lblStartDate.Size = new System.Drawing.Size(55, 13);
        this.lblStartDate.TabIndex = 9;
        this.lblStartDate.Text = "Start Date";
        // 
        // TabbedSelectionForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(305, 421);
        this.Controls.Add(this.pSelection);
        this.Controls.Add(this.pFooter);
        this.Controls.Add(this.pTabs);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = StringResources.DecodeString(-1158667079);
        this.Text = StringResources.DecodeString(-1158666924);
        this.pTabs.ResumeLayout(false);
        this.pSelection.ResumeLayout(false);
        this.pFooter.ResumeLayout(false);
        this.pFooter.PerformLayout();
        this.tcCategories.ResumeLayout(false);
        this.tpCategory1.ResumeLayout(false);
        this.tpCategory2.ResumeLayout(false);
        this.tpCategory4.ResumeLayout(false);
        this.tpCategory5.ResumeLayout(false);
        this.tpCategory3.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code

    #region Business Logic

    /// <summary>
    /// Adds one row per non-empty string, in list order, through a single AddRange call.
    /// </summary>
    private void AddCollectionToListView(ListView parent, List<string> items)
    {
        List<ListViewItem> control_Items = new List<ListViewItem>();

        ListViewItem p;
        foreach (string att in items)
        {
            if (!string.IsNullOrEmpty(att))
            {
                p = new ListViewItem(att);
                control_Items.Add(p);
            }
        }

        parent.Items.AddRange(control_Items.ToArray());
    }

    /// <summary>
    /// Returns one pair per row of lvSelection, with the text as key and the row's Tag as value;
    /// lvCategory_ItemChecked sets that Tag when it adds the row.
    /// </summary>
    internal List<KeyValuePair<string, string>> GetSelectedPairs()
    {
        List<KeyValuePair<string, string>> selection = new List<KeyValuePair<string, string>>();
        KeyValuePair<string, string> pair;
        foreach (ListViewItem item in lvSelection.Items)
        {
            pair = new KeyValuePair<string, string>(item.Text, item.Tag.ToString());
            selection.Add(pair);
        }

        return selection;
    }

    internal DateTime GetStartDate()
    {
        return dtpStartDate.Value.Date;
    }

    internal DateTime GetEndDate()
    {
        return dtpEndDate.Value.Date;
    }

    /// <summary>
    /// Returns the first row in lvSelection whose text matches, ignoring case under the current
    /// culture, or null.
    /// </summary>
    private ListViewItem FindSelectedItem(string text)
    {
        foreach (ListViewItem item in lvSelection.Items)
        {
            if (string.Equals(item.Text, text, StringComparison.CurrentCultureIgnoreCase))
            {
                return item;
            }
        }

        return null;
    }

    #endregion Business Logic

    private void lvCategory_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        // Returning while loaded is false keeps the programmatic untick below from reaching the
        // removal branch, which would otherwise delete the existing row that another list added.
        if (!loaded) return;

        ListView source = sender as ListView;
        string category = null;
        if (source == null) return;

        ListViewItem selected;
        if (e.Item.Checked)
        {
            // The category is the Tag of the list that raised the event, as set in
            // InitializeComponent.
            category = source.Tag.ToString();
            selected = FindSelectedItem(e.Item.Text);
            if (selected != null)
            {
                // The message ends with the Tag of the row that already holds this text.
                MessageBox.Show(StringResources.DecodeString(-1158666890) + selected.Tag.ToString());
                loaded = false;
                e.Item.Checked = false;
                loaded = true;
                return;
            }

            selected = new ListViewItem(e.Item.Text);
            selected.Tag = category;
            lvSelection.Items.Add(selected);
            return;
        }

        // Removal matches by text only, ignoring case, so the row removed is the first one with
        // that text, whichever list added it.
        ListViewItem toRemove = FindSelectedItem(e.Item.Text);
        if (toRemove != null)
        {
            lvSelection.Items.Remove(toRemove);
        }
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }
}
