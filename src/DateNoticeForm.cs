/*
 * Shows a small fixed, always-on-top notice with the given date written into its red title line,
 * and the caller reads the outcome from DialogResult. The constructor builds the controls before
 * it sets window behaviour, so the title text already exists when its placeholder is replaced.
 * Only the Continue button is visible, and it sets DialogResult to OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class DateNoticeForm : Form
{
    private string gsDriverNo;
    private string gsDriveNumber;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label lblTitle;
    public DateNoticeForm(DateTime paraDate, string paraDriverNo ,string paraDriveNumber)
    {
        gsDriverNo = paraDriverNo;
        gsDriveNumber = paraDriveNumber;
        InitializeComponent();
        // When the license check flag is set, the form shows no icon.
        if (LicenseManager.CheckOnStart)
        {
            this.Icon = null;
            this.ShowIcon = false;
        }
        this.ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        MinimizeBox = false; // Minimize Button Disable
        MaximizeBox = false; // Maximum Button Disable
        TopLevel = true;
        TopMost = true;
        AcceptButton = btnOK;
        // Day and month are not zero-padded: day 5 of month 3 gives "Dated : 5-3-" followed by the
        // full year. The result replaces the "00-00-00" placeholder set in InitializeComponent.
        String str2 = String.Format("Dated : {0}-{1}-{2}", paraDate.Day, paraDate.Month, paraDate.Year);
        lblTitle.Text = lblTitle.Text.Replace("00-00-00", str2);
    }
    private void btnOK_Click(object sender, System.EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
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
        this.label1 = new System.Windows.Forms.Label();
        this.btnOK = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.lblTitle = new System.Windows.Forms.Label();
        this.SuspendLayout();
        
        this.label1.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.Location = new System.Drawing.Point(12, 39);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(362, 57);
        this.label1.TabIndex = 0;
        this.label1.Text = "The work flow required 3 - 5 minutes(dependeany upon connectivity).please be patient.During this window will be of no use to you.";
    
        this.btnOK.BackColor = System.Drawing.Color.White;
        this.btnOK.Location = new System.Drawing.Point(106, 106);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(115, 23);
        this.btnOK.TabIndex = 1;
        this.btnOK.Text = "Continue";
        this.btnOK.UseVisualStyleBackColor = false;
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
    
        this.btnCancel.BackColor = System.Drawing.Color.White;
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(255, 106);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(104, 23);
        this.btnCancel.TabIndex = 1;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = false;
        this.btnCancel.Visible = false;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
    
        this.lblTitle.Font = new System.Drawing.Font("Calibri", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblTitle.ForeColor = System.Drawing.Color.Red;
        this.lblTitle.Location = new System.Drawing.Point(12, 11);
        this.lblTitle.Name = "lblMessage";
        this.lblTitle.Size = new System.Drawing.Size(362, 21);
        this.lblTitle.TabIndex = 2;
        this.lblTitle.Text = "Note -Searching Challan for Driver Number 00-00-00"; 
        
        this.AcceptButton = this.btnOK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(386, 138);
        this.Controls.Add(this.lblTitle);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "DialogDateStamp";
        this.Text = "Profile";
        this.TopMost = true;
        this.ResumeLayout(false);
    }
}
