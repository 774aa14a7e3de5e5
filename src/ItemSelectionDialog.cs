/*
 * Shows a dialog that lists the entries MarketCatalog.LoadSymbolList returns for one group, lets
 * the user tick them, and copies every ticked entry into a second list on the right. The
 * constructor fills the checkbox list and sets the default date range. The ItemChecked handler
 * keeps the right-hand list in step with the ticks, and the buttons set DialogResult. After the
 * dialog closes, the caller reads GetCheckedItems, GetStartDate and GetEndDate, which read the
 * controls directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public sealed class ItemSelectionDialog : Form
{
    private IContainer components;
    private Panel panel1;
    private Button btnCancel;
    private Button btnSave;
    private Panel panel2;
    private Button btnCheckAll;
    private Button btnRemove;
    private DateTimePicker dtpStartDate;
    private Label lblStartDate;
    private DateTimePicker dtpEndDate;
    private Label lblEndDAte;
    private Panel panel3;
    private ListView lvConfigurations;
    private ColumnHeader colProjectName;
    private ListView lvCopySelection;
    private ColumnHeader colGroup;
    /// <summary>
    /// Group passed to the constructor; it becomes the value half of every pair GetCheckedItems
    /// returns.
    /// </summary>
    private string scenario;

    public ItemSelectionDialog(string projectGroup)
    {
        this.scenario = projectGroup;

        InitializeComponent();
        List<string> groups = MarketCatalog.LoadSymbolList(projectGroup);

        List<ListViewItem> projects = new List<ListViewItem>();

        ListViewItem p;
        foreach (string group in groups)
        {
            // Null or empty entries from the loaded list are skipped, so they never get a row.
            if (!string.IsNullOrEmpty(group))
            {
                p = new ListViewItem(group);
                projects.Add(p);
            }
        }

        this.lvCopySelection.Items.AddRange(projects.ToArray());

        // Defaults to the range from yesterday to today, both at midnight; at 14:30 on some day,
        // start becomes the previous day at 00:00 and end that same day at 00:00.
        this.dtpStartDate.Value = DateTime.Now.AddDays(-1).Date;
        this.dtpEndDate.Value = DateTime.Now.Date;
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
        this.panel1 = new System.Windows.Forms.Panel();
        this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
        this.lblEndDAte = new System.Windows.Forms.Label();
        this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
        this.lblStartDate = new System.Windows.Forms.Label();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnSave = new System.Windows.Forms.Button();
        this.panel2 = new System.Windows.Forms.Panel();
        this.btnCheckAll = new System.Windows.Forms.Button();
        this.btnRemove = new System.Windows.Forms.Button();
        this.panel3 = new System.Windows.Forms.Panel();
        this.lvCopySelection = new System.Windows.Forms.ListView();
        this.colGroup = new System.Windows.Forms.ColumnHeader();
        this.lvConfigurations = new System.Windows.Forms.ListView();
        this.colProjectName = new System.Windows.Forms.ColumnHeader();
        this.panel1.SuspendLayout();
        this.panel2.SuspendLayout();
        this.panel3.SuspendLayout();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.dtpEndDate);
        this.panel1.Controls.Add(this.lblEndDAte);
        this.panel1.Controls.Add(this.dtpStartDate);
        this.panel1.Controls.Add(this.lblStartDate);
        this.panel1.Controls.Add(this.btnCancel);
        this.panel1.Controls.Add(this.btnSave);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel1.Location = new System.Drawing.Point(0, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(394, 53);
        this.panel1.TabIndex = 0;
        // 
        // dtpEndDate
        // 
        this.dtpEndDate.CustomFormat = "dd/MM/yyyy";
        this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpEndDate.Location = new System.Drawing.Point(74, 28);
        this.dtpEndDate.Name = "dtpEndDate";
        this.dtpEndDate.Size = new System.Drawing.Size(120, 20);
        this.dtpEndDate.TabIndex = 8;
        // 
        // lblEndDAte
        // 
        this.lblEndDAte.AutoSize = true;
        this.lblEndDAte.Location = new System.Drawing.Point(5, 31);
        this.lblEndDAte.Name = "lblEndDAte";
        this.lblEndDAte.Size = new System.Drawing.Size(52, 13);
        this.lblEndDAte.TabIndex = 7;
        this.lblEndDAte.Text = "End Date";
        // 
        // dtpStartDate
        // 
        this.dtpStartDate.CustomFormat = "dd/MM/yyyy";
        this.dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpStartDate.Location = new System.Drawing.Point(74, 5);
        this.dtpStartDate.Name = "dtpStartDate";
        this.dtpStartDate.Size = new System.Drawing.Size(120, 20);
        this.dtpStartDate.TabIndex = 6;
        // 
        // lblStartDate
        // 
        this.lblStartDate.AutoSize = true;
        this.lblStartDate.Location = new System.Drawing.Point(5, 8);
        this.lblStartDate.Name = "lblStartDate";
        this.lblStartDate.Size = new System.Drawing.Size(55, 13);
        this.lblStartDate.TabIndex = 5;
        this.lblStartDate.Text = "Start Date";
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(277, 26);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(112, 23);
        this.btnCancel.TabIndex = 0;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnSave
        // 
        this.btnSave.Location = new System.Drawing.Point(277, 2);
        this.btnSave.Name = "btnSave";
        this.btnSave.Size = new System.Drawing.Size(112, 23);
        this.btnSave.TabIndex = 0;
        this.btnSave.Text = "Download";
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.btnCheckAll);
        this.panel2.Controls.Add(this.btnRemove);
        this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel2.Location = new System.Drawing.Point(0, 330);
        this.panel2.Name = "panel2";
        this.panel2.Size = new System.Drawing.Size(394, 26);
        this.panel2.TabIndex = 1;
        // 
        // btnCheckAll
        // 
        this.btnCheckAll.Location = new System.Drawing.Point(163, 2);
        this.btnCheckAll.Name = "btnCheckAll";
        this.btnCheckAll.Size = new System.Drawing.Size(118, 23);
        this.btnCheckAll.TabIndex = 2;
        this.btnCheckAll.Text = "Check all";
        this.btnCheckAll.UseVisualStyleBackColor = true;
        this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
        // 
        // btnRemove
        // 
        this.btnRemove.Location = new System.Drawing.Point(27, 2);
        this.btnRemove.Name = "btnRemove";
        this.btnRemove.Size = new System.Drawing.Size(118, 23);
        this.btnRemove.TabIndex = 1;
        this.btnRemove.Text = "Remove all";
        this.btnRemove.UseVisualStyleBackColor = true;
        this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
        // 
        // panel3
        // 
        this.panel3.Controls.Add(this.lvConfigurations);
        this.panel3.Controls.Add(this.lvCopySelection);
        this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel3.Location = new System.Drawing.Point(0, 53);
        this.panel3.Name = "panel3";
        this.panel3.Size = new System.Drawing.Size(394, 277);
        this.panel3.TabIndex = 3;
        // 
        // lvCopySelection
        // 
        this.lvCopySelection.CheckBoxes = true;
        this.lvCopySelection.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colGroup});
        this.lvCopySelection.Dock = System.Windows.Forms.DockStyle.Left;
        this.lvCopySelection.Location = new System.Drawing.Point(0, 0);
        this.lvCopySelection.Name = "lvCopySelection";
        this.lvCopySelection.Size = new System.Drawing.Size(200, 277);
        this.lvCopySelection.TabIndex = 2;
        this.lvCopySelection.UseCompatibleStateImageBehavior = false;
        this.lvCopySelection.View = System.Windows.Forms.View.Details;
        this.lvCopySelection.ItemChecked += new ItemCheckedEventHandler(this.lvConfigurations_ItemChecked);
        // 
        // colGroup
        // 
        this.colGroup.Text = "Project name";
        this.colGroup.Width = 260;
        // 
        // lvConfigurations
        // 
        this.lvConfigurations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colProjectName});
        this.lvConfigurations.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lvConfigurations.Location = new System.Drawing.Point(200, 0);
        this.lvConfigurations.Name = "lvConfigurations";
        this.lvConfigurations.Size = new System.Drawing.Size(194, 277);
        this.lvConfigurations.TabIndex = 3;
        this.lvConfigurations.UseCompatibleStateImageBehavior = false;
        this.lvConfigurations.View = System.Windows.Forms.View.Details;
        // 
        // colProjectName
        // 
        this.colProjectName.Text = "Project name";
        this.colProjectName.Width = 260;
        // 
        // ItemSelectionDialog
        // 
        this.AcceptButton = this.btnSave;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(394, 356);
        this.Controls.Add(this.panel3);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "DownloadConfig";
        this.Text = "Select Project configurations";
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.panel2.ResumeLayout(false);
        this.panel3.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code

    #region Business Logic

    /// <summary>
    /// Builds one pair per ticked row in lvCopySelection, with the row text as key and the
    /// constructor's group as value; returns an empty list when nothing is ticked.
    /// </summary>
    internal List<KeyValuePair<string, string>> GetCheckedItems()
    {
        List<KeyValuePair<string, string>> selection = new List<KeyValuePair<string, string>>();
        KeyValuePair<string, string> tuple;
        foreach (ListViewItem item in lvCopySelection.CheckedItems)
        {
            tuple = new KeyValuePair<string, string>(item.Text, this.scenario);
            selection.Add(tuple);
        }

        return selection;
    }

    internal DateTime GetStartDate()
    {
        // Date drops the time of day, so callers always get a midnight value.
        return dtpStartDate.Value.Date;
    }

    internal DateTime GetEndDate()
    {
        return dtpEndDate.Value.Date;
    }

    /// <summary>
    /// Compares case-insensitively under the current culture and returns the first matching row in
    /// lvConfigurations, or null.
    /// </summary>
    private ListViewItem FindSelectedItem(string text)
    {
        foreach (ListViewItem item in lvConfigurations.Items)
        {
            if (string.Equals(item.Text, text, StringComparison.CurrentCultureIgnoreCase))
            {
                return item;
            }
        }

        return null;
    }

    #endregion Business Logic

    private void btnCheckAll_Click(object sender, EventArgs e)
    {
        foreach (ListViewItem item in lvCopySelection.Items)
        {
            item.Checked = true;
        }
    }

    private void btnRemove_Click(object sender, EventArgs e)
    {
        // Clearing the right-hand list first means the ItemChecked events raised by the unticking
        // below find no match and remove nothing.
        lvConfigurations.Items.Clear();

        foreach (ListViewItem item in lvCopySelection.CheckedItems)
        {
            item.Checked = false;
        }
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Ticking adds a new row with the same text; unticking removes the first row whose text
    /// matches, ignoring case, if one exists.
    /// </summary>
    private void lvConfigurations_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        ListViewItem toAdd = null;
        if (e.Item.Checked)
        {
            toAdd = new ListViewItem(e.Item.Text);
            lvConfigurations.Items.Add(toAdd);
        }
        else
        {
            toAdd = FindSelectedItem(e.Item.Text);
            if (toAdd != null)
            {
                lvConfigurations.Items.Remove(toAdd);
            }
        }
    }
}
