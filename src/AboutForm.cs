/*
 * Shows a dialog of account and configuration details and writes a few settings back. The
 * constructor fills the controls from the AccountInfo passed in, ConfigStore, CredentialStore and
 * the assembly version, after InitializeComponent has created them. The enabled check box writes
 * to CredentialStore as soon as it changes. The user id and the toggle are written only when OK is
 * clicked, which also dispatches a ConfigChange message before closing with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// AboutForm
/// </summary>
internal sealed class AboutForm : Form
{
    /// <summary>
    /// Set by the TextChanged handler of both text boxes; OK saves the user id only when it is
    /// true.
    /// </summary>
    private bool changed;
    private System.ComponentModel.IContainer components;
    private Button okButton;
    private Button cancelButton;
    private TextBox userIdTextBox;
    private Label userIdLabel;
    private Label lastCheckedCaptionLabel;
    private Label lastCheckedLabel;
    private Label emailCaptionLabel;
    private Label tokenCaptionLabel;
    private Label tokenLabel;
    private Label separatorLabel;
    private TextBox emailTextBox;
    private Label versionLabel;
    private Label versionCaptionLabel;
    private Button checkButton;
    private CheckBox enabledCheckBox;
    private CheckBox toggleCheckBox;

    internal AboutForm(AccountInfo account)
    {
        InitializeComponent();
        CredentialStore.LoadTextOne();
        userIdTextBox.Text = ConfigStore.GetUserId();
        // Passes the day, month and year of the account's last-checked time as three arguments
        // into a decoded format string, calling the getter once per part.
        string lastChecked = string.Format(StringResources.DecodeString(-1158667675), account.GetLastChecked().Day, account.GetLastChecked().Month, account.GetLastChecked().Year);
        lastCheckedLabel.Text = lastChecked;
        emailTextBox.Text = account.GetEmailAddress();
        tokenLabel.Text = account.GetAuthToken();
        versionLabel.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        // For product codes 65 and 66 the user id read above is replaced by a fixed decoded text.
        if (LicenseManager.ProductCode == 65 || LicenseManager.ProductCode == 66)
        {
            userIdTextBox.Text = StringResources.DecodeString(-1158642153);
        }
        enabledCheckBox.Checked = CredentialStore.GetEnabled();
        toggleCheckBox.Checked = CredentialStore.LoadToggleSixteen();
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        // An empty user id is never saved, even after edits.
        if (changed && !string.IsNullOrEmpty(userIdTextBox.Text))
        {
            ConfigStore.SaveSelectedValue(userIdTextBox.Text);
        }
        CredentialStore.SaveToggleSixteen(toggleCheckBox.Checked);
        MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
        DialogResult = DialogResult.OK;
    }

    private void cancelButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

    private void textBox_TextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    private void checkButton_Click(object sender, EventArgs e)
    {
        try
        {
            // The slice taken from the trailer tag counts as valid only when it is non-empty and
            // parses as a 64-bit integer; otherwise the full tag is shown with a decoded suffix.
            // Any exception is swallowed, so nothing is shown in that case.
            long value = 0L;
            bool parsed = false;
            string trailer = MessageBuilder.BuildTrailerTag();
            string digits = TextUtil.SafeSubstring(trailer, 1, 15);
            if (!string.IsNullOrEmpty(digits))
            {
                parsed = long.TryParse(digits, out value);
            }
            if (parsed)
            {
                MessageBox.Show(StringResources.DecodeString(-1158642176), StringResources.DecodeString(-1158642114));
            }
            else
            {
                MessageBox.Show(trailer + StringResources.DecodeString(-1158642132), StringResources.DecodeString(-1158641832));
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Takes effect at once, so Cancel does not undo it.
    /// </summary>
    private void enabledCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        CredentialStore.SetEnabled(enabledCheckBox.Checked);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.userIdTextBox = new TextBox();
        this.userIdLabel = new Label();
        this.lastCheckedCaptionLabel = new Label();
        this.lastCheckedLabel = new Label();
        this.emailCaptionLabel = new Label();
        this.tokenCaptionLabel = new Label();
        this.tokenLabel = new Label();
        this.separatorLabel = new Label();
        this.emailTextBox = new TextBox();
        this.versionLabel = new Label();
        this.versionCaptionLabel = new Label();
        this.checkButton = new Button();
        this.enabledCheckBox = new CheckBox();
        this.toggleCheckBox = new CheckBox();
        this.SuspendLayout();
        // 
        // okButton
        // 
        this.okButton.Location = new Point(63, 174);
        this.okButton.Name = StringResources.DecodeString(-1158651947);
        this.okButton.Size = new Size(75, 23);
        this.okButton.TabIndex = 2;
        this.okButton.Text = StringResources.DecodeString(-1158651967);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.okButton_Click);
        // 
        // cancelButton
        // 
        this.cancelButton.Location = new Point(148, 174);
        this.cancelButton.Name = StringResources.DecodeString(-1158659822);
        this.cancelButton.Size = new Size(75, 23);
        this.cancelButton.TabIndex = 2;
        this.cancelButton.Text = StringResources.DecodeString(-1158659838);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
        // 
        // userIdTextBox
        // 
        this.userIdTextBox.Location = new Point(128, 6);
        this.userIdTextBox.Name = StringResources.DecodeString(-1158641842);
        this.userIdTextBox.Size = new Size(95, 20);
        this.userIdTextBox.TabIndex = 6;
        this.userIdTextBox.TextChanged += new EventHandler(this.textBox_TextChanged);
        // 
        // userIdLabel
        // 
        this.userIdLabel.AutoSize = true;
        this.userIdLabel.Location = new Point(12, 9);
        this.userIdLabel.Name = StringResources.DecodeString(-1158641794);
        this.userIdLabel.Size = new Size(38, 13);
        this.userIdLabel.TabIndex = 5;
        this.userIdLabel.Text = StringResources.DecodeString(-1158648747);
        // 
        // lastCheckedCaptionLabel
        // 
        this.lastCheckedCaptionLabel.AutoSize = true;
        this.lastCheckedCaptionLabel.Location = new Point(12, 128);
        this.lastCheckedCaptionLabel.Name = StringResources.DecodeString(-1158662835);
        this.lastCheckedCaptionLabel.Size = new Size(102, 13);
        this.lastCheckedCaptionLabel.TabIndex = 7;
        this.lastCheckedCaptionLabel.Text = StringResources.DecodeString(-1158641812);
        // 
        // lastCheckedLabel
        // 
        this.lastCheckedLabel.AutoSize = true;
        this.lastCheckedLabel.Location = new Point(125, 128);
        this.lastCheckedLabel.Name = StringResources.DecodeString(-1158641910);
        this.lastCheckedLabel.Size = new Size(61, 13);
        this.lastCheckedLabel.TabIndex = 7;
        this.lastCheckedLabel.Text = StringResources.DecodeString(-1158641858);
        // 
        // emailCaptionLabel
        // 
        this.emailCaptionLabel.AutoSize = true;
        this.emailCaptionLabel.Location = new Point(12, 87);
        this.emailCaptionLabel.Name = StringResources.DecodeString(-1158662315);
        this.emailCaptionLabel.Size = new Size(32, 13);
        this.emailCaptionLabel.TabIndex = 7;
        this.emailCaptionLabel.Text = StringResources.DecodeString(-1158623945);
        // 
        // tokenCaptionLabel
        // 
        this.tokenCaptionLabel.AutoSize = true;
        this.tokenCaptionLabel.Location = new Point(12, 146);
        this.tokenCaptionLabel.Name = StringResources.DecodeString(-1158674161);
        this.tokenCaptionLabel.Size = new Size(32, 13);
        this.tokenCaptionLabel.TabIndex = 7;
        this.tokenCaptionLabel.Text = StringResources.DecodeString(-1158623693);
        // 
        // tokenLabel
        // 
        this.tokenLabel.AutoSize = true;
        this.tokenLabel.Location = new Point(125, 146);
        this.tokenLabel.Name = StringResources.DecodeString(-1158641876);
        this.tokenLabel.Size = new Size(61, 13);
        this.tokenLabel.TabIndex = 7;
        this.tokenLabel.Text = StringResources.DecodeString(-1158641858);
        // 
        // separatorLabel
        // 
        this.separatorLabel.BackColor = SystemColors.ControlDark;
        this.separatorLabel.Location = new Point(16, 80);
        this.separatorLabel.Margin = new Padding(0);
        this.separatorLabel.Name = StringResources.DecodeString(-1158641699);
        this.separatorLabel.Size = new Size(260, 1);
        this.separatorLabel.TabIndex = 5;
        // 
        // emailTextBox
        // 
        this.emailTextBox.BackColor = Color.FromArgb(255, 224, 192);
        this.emailTextBox.Location = new Point(128, 84);
        this.emailTextBox.Name = StringResources.DecodeString(-1158623940);
        this.emailTextBox.Size = new Size(143, 20);
        this.emailTextBox.TabIndex = 6;
        this.emailTextBox.TextChanged += new EventHandler(this.textBox_TextChanged);
        // 
        // versionLabel
        // 
        this.versionLabel.AutoSize = true;
        this.versionLabel.Location = new Point(125, 110);
        this.versionLabel.Name = StringResources.DecodeString(-1158641716);
        this.versionLabel.Size = new Size(42, 13);
        this.versionLabel.TabIndex = 10;
        this.versionLabel.Text = StringResources.DecodeString(-1158646641);
        // 
        // versionCaptionLabel
        // 
        this.versionCaptionLabel.AutoSize = true;
        this.versionCaptionLabel.Location = new Point(12, 110);
        this.versionCaptionLabel.Name = StringResources.DecodeString(-1158611473);
        this.versionCaptionLabel.Size = new Size(42, 13);
        this.versionCaptionLabel.TabIndex = 9;
        this.versionCaptionLabel.Text = StringResources.DecodeString(-1158646641);
        // 
        // checkButton
        // 
        this.checkButton.Location = new Point(225, 3);
        this.checkButton.Name = StringResources.DecodeString(-1158641693);
        this.checkButton.Size = new Size(61, 23);
        this.checkButton.TabIndex = 11;
        this.checkButton.Text = StringResources.DecodeString(-1158641769);
        this.checkButton.UseVisualStyleBackColor = true;
        this.checkButton.Click += new EventHandler(this.checkButton_Click);
        // 
        // enabledCheckBox
        // 
        this.enabledCheckBox.AutoSize = true;
        this.enabledCheckBox.Location = new Point(11, 58);
        this.enabledCheckBox.Name = StringResources.DecodeString(-1158641764);
        this.enabledCheckBox.RightToLeft = RightToLeft.Yes;
        this.enabledCheckBox.Size = new Size(131, 17);
        this.enabledCheckBox.TabIndex = 12;
        this.enabledCheckBox.Text = StringResources.DecodeString(-1158641733);
        this.enabledCheckBox.UseVisualStyleBackColor = true;
        this.enabledCheckBox.CheckedChanged += new EventHandler(this.enabledCheckBox_CheckedChanged);
        // 
        // toggleCheckBox
        // 
        this.toggleCheckBox.AutoSize = true;
        this.toggleCheckBox.Location = new Point(11, 35);
        this.toggleCheckBox.Name = StringResources.DecodeString(-1158641576);
        this.toggleCheckBox.RightToLeft = RightToLeft.Yes;
        this.toggleCheckBox.Size = new Size(130, 17);
        this.toggleCheckBox.TabIndex = 12;
        this.toggleCheckBox.Text = StringResources.DecodeString(-1158641550);
        this.toggleCheckBox.UseVisualStyleBackColor = true;
        this.toggleCheckBox.CheckedChanged += new EventHandler(this.enabledCheckBox_CheckedChanged);
        // 
        // AboutForm
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(289, 200);
        this.Controls.Add(this.toggleCheckBox);
        this.Controls.Add(this.enabledCheckBox);
        this.Controls.Add(this.checkButton);
        this.Controls.Add(this.versionLabel);
        this.Controls.Add(this.versionCaptionLabel);
        this.Controls.Add(this.emailCaptionLabel);
        this.Controls.Add(this.tokenLabel);
        this.Controls.Add(this.tokenCaptionLabel);
        this.Controls.Add(this.lastCheckedLabel);
        this.Controls.Add(this.lastCheckedCaptionLabel);
        this.Controls.Add(this.emailTextBox);
        this.Controls.Add(this.userIdTextBox);
        this.Controls.Add(this.separatorLabel);
        this.Controls.Add(this.userIdLabel);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Name = StringResources.DecodeString(-1158645190);
        this.Text = StringResources.DecodeString(-1158645190);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
