/*
 * A Windows Forms dialog that collects a server watch folder, a segment, a file type and a short
 * text entry, and checks them before closing with OK. The constructor narrows the segment list to
 * a single entry for product codes 83 and 84, then preselects the first item in each combo box.
 * Callers read the choices through the getter methods once the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LordaTia
{
    internal sealed class SymbolEntryForm : Form
    {
        IContainer components = null;
        Button browseButton;
        ComboBox segmentComboBox;
        ComboBox fileTypeComboBox;
        TextBox watchDirTextBox;
        Label segmentLabel;
        Label fileTypeLabel;
        Label watchDirLabel;
        Button okButton;
        Button cancelButton;
        Label errorLabel;
        Label modeLabel;
        TextBox modeTextBox;

        internal SymbolEntryForm()
        {
            InitializeComponent();
            if (LicenseManager.ProductCode == 83)
            {
                segmentComboBox.Items.Clear();
                segmentComboBox.Items.Add("Forex");
            }
            if (LicenseManager.ProductCode == 84)
            {
                segmentComboBox.Items.Clear();
                segmentComboBox.Items.Add("Yahoo");
            }            
            segmentComboBox.SelectedIndex = 0;
            fileTypeComboBox.SelectedIndex = 0;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        void InitializeComponent()
        {
            browseButton = new System.Windows.Forms.Button();
            segmentComboBox = new System.Windows.Forms.ComboBox();
            fileTypeComboBox = new System.Windows.Forms.ComboBox();
            watchDirTextBox = new System.Windows.Forms.TextBox();
            segmentLabel = new System.Windows.Forms.Label();
            fileTypeLabel = new System.Windows.Forms.Label();
            watchDirLabel = new System.Windows.Forms.Label();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            errorLabel = new System.Windows.Forms.Label();
            modeLabel = new System.Windows.Forms.Label();
            modeTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.browseButton.Location = new System.Drawing.Point(355, 25);
            this.browseButton.Name = "button1";
            this.browseButton.Size = new System.Drawing.Size(108, 23);
            this.browseButton.TabIndex = 30;
            this.browseButton.Text = "Browse";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.BrowseButtonClick);
            // 
            // comboBox1
            // 
            this.segmentComboBox.FormattingEnabled = true;
            this.segmentComboBox.Items.AddRange(new object[] {
            "Forex",
            "Yahoo"});
            this.segmentComboBox.Location = new System.Drawing.Point(99, 72);
            this.segmentComboBox.Name = "comboBox1";
            this.segmentComboBox.Size = new System.Drawing.Size(78, 21);
            this.segmentComboBox.TabIndex = 24;
            this.segmentComboBox.SelectedIndexChanged += new System.EventHandler(this.SegmentComboSelectedIndexChanged);
            // 
            // comboBox2
            // 
            this.fileTypeComboBox.FormattingEnabled = true;
            this.fileTypeComboBox.Items.AddRange(new object[] {
            "Eq_TM",
            "Derivatives",
            "CDS",
            "CSV",
            "TXT"});
            this.fileTypeComboBox.Location = new System.Drawing.Point(99, 48);
            this.fileTypeComboBox.Name = "comboBox2";
            this.fileTypeComboBox.Size = new System.Drawing.Size(78, 21);
            this.fileTypeComboBox.TabIndex = 25;
            // 
            // textBox1
            // 
            this.watchDirTextBox.Location = new System.Drawing.Point(99, 25);
            this.watchDirTextBox.Name = "textBox1";
            this.watchDirTextBox.Size = new System.Drawing.Size(253, 20);
            this.watchDirTextBox.TabIndex = 22;
            // 
            // label4
            // 
            this.segmentLabel.AutoSize = true;
            this.segmentLabel.Location = new System.Drawing.Point(4, 73);
            this.segmentLabel.Name = "label4";
            this.segmentLabel.Size = new System.Drawing.Size(72, 13);
            this.segmentLabel.TabIndex = 19;
            this.segmentLabel.Text = "Segment Type";
            // 
            // label3
            // 
            this.fileTypeLabel.AutoSize = true;
            this.fileTypeLabel.Location = new System.Drawing.Point(3, 51);
            this.fileTypeLabel.Name = "label3";
            this.fileTypeLabel.Size = new System.Drawing.Size(31, 13);
            this.fileTypeLabel.TabIndex = 18;
            this.fileTypeLabel.Text = "File Type";
            // 
            // label2
            // 
            this.watchDirLabel.AutoSize = true;
            this.watchDirLabel.Location = new System.Drawing.Point(3, 28);
            this.watchDirLabel.Name = "label2";
            this.watchDirLabel.Size = new System.Drawing.Size(47, 13);
            this.watchDirLabel.TabIndex = 20;
            this.watchDirLabel.Text = "Server Watch Dir";
            // 
            // button2
            // 
            this.okButton.Location = new System.Drawing.Point(99, 101);
            this.okButton.Name = "button2";
            this.okButton.Size = new System.Drawing.Size(108, 23);
            this.okButton.TabIndex = 32;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // button3
            // 
            this.cancelButton.Location = new System.Drawing.Point(243, 101);
            this.cancelButton.Name = "button3";
            this.cancelButton.Size = new System.Drawing.Size(108, 23);
            this.cancelButton.TabIndex = 32;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // label1
            // 
            this.errorLabel.ForeColor = System.Drawing.Color.Red;
            this.errorLabel.Location = new System.Drawing.Point(184, 49);
            this.errorLabel.Name = "label1";
            this.errorLabel.Size = new System.Drawing.Size(168, 44);
            this.errorLabel.TabIndex = 33;
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.modeLabel.AutoSize = true;
            this.modeLabel.Location = new System.Drawing.Point(3, 5);
            this.modeLabel.Name = "label5";
            this.modeLabel.Size = new System.Drawing.Size(35, 13);
            this.modeLabel.TabIndex = 20;
            this.modeLabel.Text = "Mode";
            // 
            // textBox2
            // 
            this.modeTextBox.Location = new System.Drawing.Point(99, 2);
            this.modeTextBox.Name = "textBox2";
            this.modeTextBox.Size = new System.Drawing.Size(253, 20);
            this.modeTextBox.TabIndex = 22;
            this.modeTextBox.TextChanged += new System.EventHandler(this.ModeTextChanged);
            // 
            // FeedSelectFormStandAlone
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(470, 127);
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.segmentComboBox);
            this.Controls.Add(this.fileTypeComboBox);
            this.Controls.Add(this.modeTextBox);
            this.Controls.Add(this.watchDirTextBox);
            this.Controls.Add(this.segmentLabel);
            this.Controls.Add(this.modeLabel);
            this.Controls.Add(this.fileTypeLabel);
            this.Controls.Add(this.watchDirLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FeedSelectFormStandAlone";
            this.Text = "FeedSelectFormStandAlone";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        internal string GetFolderPath()
        {
            return watchDirTextBox.Text;
        }
        internal string GetSelectedExchange()
        {
            return segmentComboBox.SelectedItem.ToString();
        }
        /// <summary>
        /// Returns the file type choice in uppercase; for example, "Eq_TM" gives "EQ_TM".
        /// </summary>
        internal string GetSelectedMode()
        {
            return fileTypeComboBox.SelectedItem.ToString().ToUpper();
        }
        /// <summary>
        /// Returns the text of the box labelled Mode.
        /// </summary>
        internal string GetSymbolText()
        {
            return modeTextBox.Text;
        }
        /// <summary>
        /// The checks run in order, and the first one that fails writes its message to errorLabel
        /// and leaves the dialog open. In turn they need a folder and both selections, an
        /// uppercased segment that is one of the accepted names, a non-empty text box, and
        /// EntryStore.HasEntryOfKind to return false for that text. Only when every check passes is
        /// DialogResult set to OK.
        /// </summary>
        void OkButtonClick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(GetFolderPath()) || segmentComboBox.SelectedItem == null || fileTypeComboBox.SelectedItem == null)
            {
                errorLabel.Text = "Please select file type and fill server watch dir";
                return;
            }
            bool success = true;
            string text = segmentComboBox.SelectedItem.ToString().ToUpper();
            string text2 = text;
            if (text2 == null || (text2 != "FOREX" && text2 != "YAHOO" && text2 != "<SEGMENT>"))
            {
                success = false;
                errorLabel.Text = segmentComboBox.ToString() + " is not Supported";                
            }
            if (!success)
            {
                return;
            }
            if (string.IsNullOrEmpty(modeTextBox.Text))
            {
                errorLabel.Text = "Please add Password and then click ok..";
                return;
            }
            if (EntryStore.HasEntryOfKind(modeTextBox.Text))
            {
                errorLabel.Text = "Please add Password of 1 digit length and then click ok..";
                return;
            }
            base.DialogResult = DialogResult.OK;
        }
        void CancelButtonClick(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// The chosen folder is copied into the text box only if it exists. Otherwise a message box
        /// names the folder and the text stays unchanged.
        /// </summary>
        void BrowseButtonClick(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
            folderBrowserDialog.Description = "Please select the Server Watch Location in this system";
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                string selectedPath = folderBrowserDialog.SelectedPath;
                if (System.IO.Directory.Exists(selectedPath))
                {
                    watchDirTextBox.Text = selectedPath;
                    return;
                }
                MessageBox.Show(selectedPath + " directory does not exist");
            }
        }
        void SegmentComboSelectedIndexChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Cuts the text to 15 characters on each change, so pasting 20 characters keeps the first
        /// 15. Setting Text raises TextChanged once more, and that call finds the length within the
        /// limit.
        /// </summary>
        void ModeTextChanged(object sender, EventArgs e)
        {
            if (modeTextBox.Text.Length > 15)
            {
                modeTextBox.Text = modeTextBox.Text.Substring(0, 15);
            }
        }
    }
}
