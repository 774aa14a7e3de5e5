/*
 * Collects a data location and a driver number, then closes with OK, and the caller reads both
 * back through the internal getters. The location must be an existing folder. The driver number
 * must be non-empty and must not already be known to EntryStore. Either the "..." button (through
 * AppPaths.ShowPathDialog) or the Open Drive Files button (through a folder browser rooted at the
 * desktop) fills the location box. Both buttons refuse folders that do not exist. The drive number
 * combo box holds only "ALL".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;


public sealed class ExportSettingsForm : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnBrowse;
    private System.Windows.Forms.TextBox txtTarget;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button btnOpenData;
    private System.Windows.Forms.ComboBox cbDrivenumber;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label lb6;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.TextBox txtDriverNo;

    public ExportSettingsForm()
    {
        InitializeComponent();
        // Selects "ALL", the only item the designer adds, so the box never starts blank.
        this.cbDrivenumber.SelectedIndex = 0;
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

        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportSettingsForm));
        this.btnBrowse = new System.Windows.Forms.Button();
        this.txtTarget = new System.Windows.Forms.TextBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.btnOpenData = new System.Windows.Forms.Button();
        this.cbDrivenumber = new System.Windows.Forms.ComboBox();
        this.label5 = new System.Windows.Forms.Label();
        this.lb6 = new System.Windows.Forms.Label();
        this.label9 = new System.Windows.Forms.Label();
        this.btnOK = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.txtDriverNo = new System.Windows.Forms.TextBox();
        this.SuspendLayout();
        // 
        // btnBrowse
        // 
        this.btnBrowse.Location = new System.Drawing.Point(366, 1);
        this.btnBrowse.Name = "btnBrowse";
        this.btnBrowse.Size = new System.Drawing.Size(108, 23);
        this.btnBrowse.TabIndex = 37;
        this.btnBrowse.Text = "...";
        this.btnBrowse.UseVisualStyleBackColor = true;
        this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
        // 
        // txtTarget
        // 
        this.txtTarget.Location = new System.Drawing.Point(107, 3);
        this.txtTarget.Name = "txtTarget";
        this.txtTarget.Size = new System.Drawing.Size(253, 20);
        this.txtTarget.TabIndex = 34;
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 29);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(72, 13);
        this.label2.TabIndex = 32;
        this.label2.Text = "Drive Number";
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(11, 8);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(47, 13);
        this.label3.TabIndex = 33;
        this.label3.Text = "Location";            
        // 
        // btnOpenData
        // 
        this.btnOpenData.Location = new System.Drawing.Point(366, 27);
        this.btnOpenData.Name = "btnOpenData";
        this.btnOpenData.Size = new System.Drawing.Size(108, 23);
        this.btnOpenData.TabIndex = 38;
        this.btnOpenData.Text = "Open Drive Files";
        this.btnOpenData.UseVisualStyleBackColor = true;
        this.btnOpenData.Click += new System.EventHandler(this.btnOpenData_Click);
        // 
        // cbDrivenumber
        // 
        this.cbDrivenumber.FormattingEnabled = true;
        this.cbDrivenumber.Items.AddRange(new object[] {
        "ALL"});
        this.cbDrivenumber.Location = new System.Drawing.Point(107, 25);
        this.cbDrivenumber.Name = "cbDrivenumber";
        this.cbDrivenumber.Size = new System.Drawing.Size(89, 21);
        this.cbDrivenumber.TabIndex = 35;
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(11, 54);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(35, 13);
        this.label5.TabIndex = 32;
        this.label5.Text = "Driver";
        // 
        // lb6
        // 
        this.lb6.AutoSize = true;
        this.lb6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lb6.ForeColor = System.Drawing.Color.Blue;
        this.lb6.Location = new System.Drawing.Point(11, 83);
        this.lb6.Name = "lb6";
        this.lb6.Size = new System.Drawing.Size(117, 16);
        this.lb6.TabIndex = 32;
        this.lb6.Text = "Driver license links";
        // 
        // label9
        // 
        this.label9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label9.ForeColor = System.Drawing.Color.Red;
        this.label9.Location = new System.Drawing.Point(11, 109);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(608, 227);
        this.label9.TabIndex = 32;
        this.label9.Text = resources.GetString("label9.Text");
        // 
        // btnOK
        // 
        this.btnOK.Location = new System.Drawing.Point(511, 1);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(108, 23);
        this.btnOK.TabIndex = 37;
        this.btnOK.Text = "OK";
        this.btnOK.UseVisualStyleBackColor = true;
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(511, 27);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(108, 23);
        this.btnCancel.TabIndex = 38;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // txtDriverNo
        // 
        this.txtDriverNo.Location = new System.Drawing.Point(107, 48);
        this.txtDriverNo.Name = "txtDriverNo";
        this.txtDriverNo.Size = new System.Drawing.Size(253, 20);
        this.txtDriverNo.TabIndex = 34;
        // 
        // DialogFactFinderOptions
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(631, 345);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.btnOpenData);
        this.Controls.Add(this.btnBrowse);
        this.Controls.Add(this.cbDrivenumber);
        this.Controls.Add(this.txtDriverNo);
        this.Controls.Add(this.txtTarget);
        this.Controls.Add(this.lb6);
        this.Controls.Add(this.label9);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label3);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "DialogFactFinderOptions";
        this.Text = "Data Path";
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    /// <summary>
    /// Returns the location text as typed or picked; it is checked as an existing folder only when
    /// OK is pressed.
    /// </summary>
    internal string GetSourcePath()
    {
        return txtTarget.Text;
    }

    /// <summary>
    /// A constant that matches the combo box's single item.
    /// </summary>
    internal string GetDefaultFormat()
    {
        return "ALL";
    }
    internal string GetDefaultName()
    {
        return StringResources.DecodeString(-1158662360);

    }

    /// <summary>
    /// Returns the driver number box, not the location box.
    /// </summary>
    internal string GetTargetPath()
    {
        return txtDriverNo.Text;
    }

    #region UI Events
    private void btnBrowse_Click(object sender, EventArgs e)
    {
        string sPath = AppPaths.ShowPathDialog();
        // A null or empty result also reaches the message branch, and the current location stays
        // unchanged.
        if (!string.IsNullOrEmpty(sPath) && Directory.Exists(sPath))
        {
            txtTarget.Text = sPath;
        }
        else
        {

            MessageBox.Show(sPath + " doesnot exists", "Selected Location");
        }
    }


    private void btnOpenData_Click(object sender, EventArgs e)
    {
        
        FolderBrowserDialog folderDlg = new FolderBrowserDialog();
        folderDlg.RootFolder = Environment.SpecialFolder.Desktop;
        folderDlg.Description = "Select Mvrcorder Root Folder";
        if (folderDlg.ShowDialog() == DialogResult.OK)
        {
            string sPath = folderDlg.SelectedPath;
            if (Directory.Exists(sPath))
            {
                txtTarget.Text = sPath;
            }
            else
                MessageBox.Show(sPath + " doesnot exists");
        }

       
    }
    /// <summary>
    /// The checks run in order and stop at the first failure, which leaves the dialog open. The
    /// dialog closes with OK only when the folder exists, the driver number is non-empty and
    /// EntryStore has no entry for it.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
        if (!Directory.Exists(txtTarget.Text))
        {
            MessageBox.Show("Location doesnot exist");
            return;
        }
        if (string.IsNullOrEmpty(txtDriverNo.Text))
        {
            MessageBox.Show("Please select Driver Number");
            return;
        }

        if (EntryStore.HasEntryOfKind(txtDriverNo.Text))
        {
            MessageBox.Show("Driver Already Exists, please choose a different Driver number");
            return;
        }
        this.DialogResult = DialogResult.OK;

    }

    private void btnCancel_Click(object sender, EventArgs e)
    {

        this.DialogResult = DialogResult.Cancel;

    }
    #endregion

}
