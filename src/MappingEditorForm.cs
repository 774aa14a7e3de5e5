/*
 * A form for editing a two-column grid that maps station keys to values picked from a fixed
 * drop-down list. One constructor gives each key the same default value, and the other loads
 * existing key/value pairs. The OK handler checks the rows before closing the form, and
 * GetMappings reads back every row whose two cells are both filled.
 */
using System;
using System.Collections.Generic;

public sealed class MappingEditorForm : System.Windows.Forms.Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.DataGridView dgvStationList;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.DataGridViewTextBoxColumn BankStation;
    private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
    private System.Windows.Forms.Button btnCancel;

    public MappingEditorForm(List<string> stationList)
    {
        InitializeComponent();
        foreach (String station in stationList)
        {
            // The default value is one of the combo column's items, so the new cell holds a value
            // the drop-down offers.
            String[] LogShippingStationRow = { station, StringResources.DecodeString(-1158667332) };
            this.dgvStationList.Rows.Add(LogShippingStationRow);
        }
    }

    public MappingEditorForm(List<KeyValuePair<string, String>> stationList)
    {
        InitializeComponent();
        foreach (KeyValuePair<string, String> kp in stationList)
        {
            String[] LogShippingStationRow = { kp.Key, kp.Value };
            // A pair whose row cannot be added is left out, and the remaining pairs still load.
            try
            {
                this.dgvStationList.Rows.Add(LogShippingStationRow);
            }
            catch
            {
                //skip this
            }
        }

    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.panel1 = new System.Windows.Forms.Panel();
        this.panel2 = new System.Windows.Forms.Panel();
        this.dgvStationList = new System.Windows.Forms.DataGridView();
        this.BankStation = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnOk = new System.Windows.Forms.Button();
        this.panel1.SuspendLayout();
        this.panel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dgvStationList)).BeginInit();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.btnCancel);
        this.panel1.Controls.Add(this.btnOk);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel1.Location = new System.Drawing.Point(0, 255);
        this.panel1.Name = StringResources.DecodeString(-1158645779);
        this.panel1.Size = new System.Drawing.Size(309, 29);
        this.panel1.TabIndex = 0;
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.dgvStationList);
        this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel2.Location = new System.Drawing.Point(0, 0);
        this.panel2.Name = StringResources.DecodeString(-1158645270);
        this.panel2.Size = new System.Drawing.Size(309, 255);
        this.panel2.TabIndex = 1;
        // 
        // dgvStationList
        // 
        this.dgvStationList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dgvStationList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.BankStation,
        this.dataGridViewComboBoxColumn1});
        this.dgvStationList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dgvStationList.Location = new System.Drawing.Point(0, 0);
        this.dgvStationList.Name = StringResources.DecodeString(-1158675393);
        this.dgvStationList.Size = new System.Drawing.Size(309, 255);
        this.dgvStationList.TabIndex = 0;
        // 
        // BankStation
        // 
        this.BankStation.HeaderText = StringResources.DecodeString(-1158650160);
        this.BankStation.Name = StringResources.DecodeString(-1158675245);
        this.BankStation.Width = 120;
        // 
        // dataGridViewComboBoxColumn1
        // 
        this.dataGridViewComboBoxColumn1.HeaderText = StringResources.DecodeString(-1158655713);
        this.dataGridViewComboBoxColumn1.Items.AddRange(new object[] {
        StringResources.DecodeString(-1158650173),
        StringResources.DecodeString(-1158663189),
        StringResources.DecodeString(-1158663241),
        StringResources.DecodeString(-1158667332),
        StringResources.DecodeString(-1158667115)});
        this.dataGridViewComboBoxColumn1.Name = StringResources.DecodeString(-1158675262);
        this.dataGridViewComboBoxColumn1.Width = 120;
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(160, 3);
        this.btnCancel.Name = StringResources.DecodeString(-1158667586);
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 0;
        this.btnCancel.Text = StringResources.DecodeString(-1158659838);
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnOk
        // 
        this.btnOk.Location = new System.Drawing.Point(58, 3);
        this.btnOk.Name = StringResources.DecodeString(-1158667603);
        this.btnOk.Size = new System.Drawing.Size(75, 23);
        this.btnOk.TabIndex = 0;
        this.btnOk.Text = StringResources.DecodeString(-1158651967);
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // MappingEditorForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(309, 284);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = StringResources.DecodeString(-1158675209);
        this.Text = StringResources.DecodeString(-1158675217);
        this.panel1.ResumeLayout(false);
        this.panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dgvStationList)).EndInit();
        this.ResumeLayout(false);

    }

    internal List<KeyValuePair<string, String>> GetMappings()
    {
        List<KeyValuePair<string, String>> tempDataList = new List<KeyValuePair<string, String>>();

        for (int rowIndex = 0; rowIndex < dgvStationList.Rows.Count; rowIndex++)
        {
            System.Windows.Forms.DataGridViewRow dataGridviewRow = dgvStationList.Rows[rowIndex];
            // The placeholder new row and rows with a missing or empty cell are left out, so a row
            // with a key but no chosen value is not returned.
            if (!dataGridviewRow.IsNewRow && dataGridviewRow.Cells[0].Value != null && dataGridviewRow.Cells[1].Value != null)
            {
                String key = dataGridviewRow.Cells[0].Value.ToString();
                String value = dataGridviewRow.Cells[1].Value.ToString();
                if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
                {
                    KeyValuePair<string, String> pair = new KeyValuePair<string, String>(key, value);
                    tempDataList.Add(pair);
                }
            }
        }
        return tempDataList;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        for (int rowIndex = 0; rowIndex < dgvStationList.Rows.Count; rowIndex++)
        {
            System.Windows.Forms.DataGridViewRow dataGridviewRow = dgvStationList.Rows[rowIndex];
            // Every real row's first two cells are checked before the form is accepted; on a
            // failure a message is shown and the form stays open.
            if (!dataGridviewRow.IsNewRow)
            {
                if (dataGridviewRow.Cells[0] == null || dataGridviewRow.Cells[1] == null)
                {
                    System.Windows.Forms.MessageBox.Show(StringResources.DecodeString(-1158675315));
                    return;
                }
            }
        }
        // Setting DialogResult closes a modally shown form and reports acceptance to the caller.
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }

}
