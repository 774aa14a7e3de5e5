/*
 * A modal dialog for two install paths. The constructor fills both boxes from AppPaths, and each
 * Change button lets the user pick an .exe to rewrite one box. The single OK button saves both
 * boxes through CredentialStore and closes with OK. Nothing is saved until that button runs.
 */
using System;
using System.Windows.Forms;

internal sealed class DataPathDialog : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button cancel;
    private System.Windows.Forms.Button btnChangeSrcPath;
    private System.Windows.Forms.TextBox txtSourcePath;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox txtDestPath;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button btnChangeDestPath;
    internal DataPathDialog()
    {
        InitializeComponent();
        string src = AppPaths.GetConfigFilePath();
        string dest = AppPaths.BackupConfigFile();
        // The destination box starts with the config file path and the source box with the backup
        // path.
        txtDestPath.Text = src;
        txtSourcePath.Text = dest;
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
        this.label2 = new System.Windows.Forms.Label();
        this.btnChangeSrcPath = new System.Windows.Forms.Button();
        this.btnChangeDestPath = new System.Windows.Forms.Button();
        this.txtSourcePath = new System.Windows.Forms.TextBox();
        this.label3 = new System.Windows.Forms.Label();
        this.txtDestPath = new System.Windows.Forms.TextBox();
        this.label4 = new System.Windows.Forms.Label();
        this.cancel = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.Location = new System.Drawing.Point(109, 4);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(190, 25);
        this.label1.TabIndex = 2;
        this.label1.Text = "MelroRa Configuration";
        // 
        // label2
        // 
        this.label2.ForeColor = System.Drawing.Color.Red;
        this.label2.Location = new System.Drawing.Point(19, 119);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(370, 77);
        this.label2.TabIndex = 4;
        this.label2.Text = "Note: Please make sure the path of the Destination Install Path is right. If the " +
            "path is wrong, then the executable will be incorrectly installed.";
        // 
        // btnChangeSrcPath
        // 
        this.btnChangeSrcPath.Location = new System.Drawing.Point(342, 78);
        this.btnChangeSrcPath.Name = "btnChangeSrcPath";
        this.btnChangeSrcPath.Size = new System.Drawing.Size(60, 23);
        this.btnChangeSrcPath.TabIndex = 9;
        this.btnChangeSrcPath.Text = "Change";
        this.btnChangeSrcPath.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnChangeSrcPath.UseVisualStyleBackColor = true;
        this.btnChangeSrcPath.Click += new System.EventHandler(this.btnChangeSourcePath_Click);
        // 
        // btnChangeDestPath
        // 
        this.btnChangeDestPath.Location = new System.Drawing.Point(342, 56);
        this.btnChangeDestPath.Name = "btnChangeDestPath";
        this.btnChangeDestPath.Size = new System.Drawing.Size(60, 22);
        this.btnChangeDestPath.TabIndex = 10;
        this.btnChangeDestPath.Text = "Change";
        this.btnChangeDestPath.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnChangeDestPath.UseVisualStyleBackColor = true;
        this.btnChangeDestPath.Click += new System.EventHandler(this.btnChangeDestPath_Click);
        // 
        // txtSourcePath
        // 
        this.txtSourcePath.Location = new System.Drawing.Point(110, 79);
        this.txtSourcePath.Name = "txtSourcePath";
        this.txtSourcePath.Size = new System.Drawing.Size(226, 20);
        this.txtSourcePath.TabIndex = 8;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(2, 81);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(82, 13);
        this.label3.TabIndex = 5;
        this.label3.Text = "Source Folder Path";
        // 
        // txtDestPath
        // 
        this.txtDestPath.Location = new System.Drawing.Point(110, 58);
        this.txtDestPath.Name = "txtDestPath";
        this.txtDestPath.Size = new System.Drawing.Size(226, 20);
        this.txtDestPath.TabIndex = 7;
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(2, 60);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(103, 13);
        this.label4.TabIndex = 6;
        this.label4.Text = "Destination Install Path";
        // 
        // cancel
        // 
        this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancel.Location = new System.Drawing.Point(170, 251);
        this.cancel.Name = "cancel";
        this.cancel.Size = new System.Drawing.Size(75, 23);
        this.cancel.TabIndex = 3;
        this.cancel.Text = "OK";
        this.cancel.UseVisualStyleBackColor = true;
        this.cancel.Click += new System.EventHandler(this.button1_Click);
        // 
        // OptionDialog
        // 
        this.AcceptButton = this.cancel;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
        this.CancelButton = this.cancel;
        this.ClientSize = new System.Drawing.Size(412, 275);
        this.Controls.Add(this.btnChangeSrcPath);
        this.Controls.Add(this.btnChangeDestPath);
        this.Controls.Add(this.txtSourcePath);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.txtDestPath);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.cancel);
        this.Controls.Add(this.label1);
        this.Name = "OptionDialog";
        this.Text = "MelroRa Configuration";
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    private void button1_Click(object sender, EventArgs e)
    {
        // This button is both AcceptButton and CancelButton, so Enter and Escape also run this
        // handler and save both boxes exactly as typed.
        CredentialStore.SaveTextSix(txtSourcePath.Text);
        CredentialStore.SaveTextFour(txtDestPath.Text);
        CredentialStore.SaveToggleEleven(true);

        // Button.OnClick has already set the form's result to the button's Cancel before this
        // handler runs; this line replaces it so ShowDialog returns OK.
        this.DialogResult = DialogResult.OK;

    }

    private void btnChangeDestPath_Click(object sender, EventArgs e)
    {
        OpenFileDialog fileDlg = new OpenFileDialog();
        fileDlg.Filter = "EXE File (*.exe)|*.exe";
        fileDlg.InitialDirectory = "c:\\ ";
        fileDlg.Title = "Destination Install Path";
        fileDlg.CheckFileExists = true;
        fileDlg.Multiselect = false;
        if (fileDlg.ShowDialog() == DialogResult.OK)
        {
            string folderPath = fileDlg.FileName;
            // Only the folder of the chosen .exe is kept; a cancelled picker leaves the box
            // unchanged.
            folderPath = System.IO.Path.GetDirectoryName(folderPath);
            txtDestPath.Text = folderPath;
        }
    }
    private void btnChangeSourcePath_Click(object sender, EventArgs e)
    {

        OpenFileDialog fileDlg = new OpenFileDialog();
        fileDlg.Filter = "Setup.exe File (*.exe)|*.exe";
        fileDlg.InitialDirectory = "c:\\ ";
        fileDlg.Title = "Default Source Folder";
        fileDlg.CheckFileExists = true;
        fileDlg.Multiselect = false;

        if (fileDlg.ShowDialog() == DialogResult.OK)
        {
            string folderPath = fileDlg.FileName;
            // Unlike the destination box, this box keeps the full file path, not just its folder.
            txtSourcePath.Text = folderPath;
        }
    }
}
