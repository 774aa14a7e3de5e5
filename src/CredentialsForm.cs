/*
 * A settings page where the user enters a primary and a secondary user name and password and saves
 * them. When its owner dispatches action 5 on the internal layer, LoadCredentials asks the
 * controller for a list of AccountState values. If that list is non-empty, it fills all four text
 * boxes from CredentialStore. Every text change reruns ValidateInput, and the save button is shown
 * only while all four boxes are non-empty. A click validates again, writes both pairs to the store
 * and dispatches action 0 back to the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class CredentialsForm : ClientFormBase
{
    private IContainer components;
    private System.Windows.Forms.Button saveButton;
    private System.Windows.Forms.Label titleLabel;
    private System.Windows.Forms.GroupBox primaryGroup;
    private System.Windows.Forms.Label primaryUserLabel;
    private System.Windows.Forms.TextBox primaryPasswordTextBox;
    private System.Windows.Forms.Label primaryPasswordLabel;
    private System.Windows.Forms.TextBox primaryUserTextBox;
    private System.Windows.Forms.Label primaryHintLabel;
    private System.Windows.Forms.GroupBox secondaryGroup;
    private System.Windows.Forms.TextBox secondaryPasswordTextBox;
    private System.Windows.Forms.Label secondaryPasswordLabel;
    private System.Windows.Forms.TextBox secondaryUserTextBox;
    private System.Windows.Forms.Label secondaryHintLabel;
    private System.Windows.Forms.Label secondaryUserLabel;
    private System.Windows.Forms.Label noteLabel;
    /// <summary>
    /// Asked for the account state list with action 4 and told about a finished save with action 0.
    /// </summary>
    private AppController controller;

    internal CredentialsForm(AppController controller)
        : base()
    {
        // The controls must exist before the controller is stored, and InitializeComponent never
        // uses the controller.
        this.InitializeComponent();
        this.controller = controller;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The save button starts hidden; only LoadCredentials and the TextChanged handlers make it
    /// visible. Both groups use the same inner layout (text boxes at x 94, rows at y 0x12 and
    /// 0x29). The secondary group sits 0x77 - 0x2b = 76 pixels below the primary group.
    /// </summary>
    private void InitializeComponent()
    {
        this.saveButton = new System.Windows.Forms.Button();
        this.titleLabel = new System.Windows.Forms.Label();
        this.primaryGroup = new System.Windows.Forms.GroupBox();
        this.primaryPasswordTextBox = new System.Windows.Forms.TextBox();
        this.primaryPasswordLabel = new System.Windows.Forms.Label();
        this.primaryUserTextBox = new System.Windows.Forms.TextBox();
        this.primaryHintLabel = new System.Windows.Forms.Label();
        this.primaryUserLabel = new System.Windows.Forms.Label();
        this.secondaryGroup = new System.Windows.Forms.GroupBox();
        this.secondaryPasswordTextBox = new System.Windows.Forms.TextBox();
        this.secondaryPasswordLabel = new System.Windows.Forms.Label();
        this.secondaryUserTextBox = new System.Windows.Forms.TextBox();
        this.secondaryHintLabel = new System.Windows.Forms.Label();
        this.secondaryUserLabel = new System.Windows.Forms.Label();
        this.noteLabel = new System.Windows.Forms.Label();
        this.primaryGroup.SuspendLayout();
        this.secondaryGroup.SuspendLayout();
        base.SuspendLayout();
        this.saveButton.Location = new System.Drawing.Point(0x14b, 5);
        this.saveButton.Name = StringResources.bax(-1158674391);
        this.saveButton.Size = new System.Drawing.Size(0x4b, 0x17);
        this.saveButton.TabIndex = 1;
        this.saveButton.Text = StringResources.bax(-1158674213);
        this.saveButton.UseVisualStyleBackColor = true;
        this.saveButton.Visible = false;
        this.saveButton.Click += new EventHandler(this.saveButton_Click);
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new Font(StringResources.bax(-1158645874), 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.titleLabel.Location = new System.Drawing.Point(0x65, 3);
        this.titleLabel.Name = StringResources.bax(-1158644897);
        this.titleLabel.Size = new System.Drawing.Size(0x8d, 0x19);
        this.titleLabel.TabIndex = 0;
        this.titleLabel.Text = StringResources.bax(-1158674236);
        this.primaryGroup.Controls.Add(this.primaryPasswordTextBox);
        this.primaryGroup.Controls.Add(this.primaryPasswordLabel);
        this.primaryGroup.Controls.Add(this.primaryUserTextBox);
        this.primaryGroup.Controls.Add(this.primaryHintLabel);
        this.primaryGroup.Controls.Add(this.primaryUserLabel);
        this.primaryGroup.Location = new System.Drawing.Point(12, 0x2b);
        this.primaryGroup.Name = StringResources.bax(-1158652022);
        this.primaryGroup.Size = new System.Drawing.Size(0x180, 0x4b);
        this.primaryGroup.TabIndex = 0;
        this.primaryGroup.TabStop = false;
        this.primaryGroup.Text = StringResources.bax(-1158674184);
        this.primaryPasswordTextBox.Location = new System.Drawing.Point(94, 0x29);
        this.primaryPasswordTextBox.Name = StringResources.bax(-1158674196);
        this.primaryPasswordTextBox.PasswordChar = '*';
        this.primaryPasswordTextBox.Size = new System.Drawing.Size(0xac, 20);
        this.primaryPasswordTextBox.TabIndex = 1;
        this.primaryPasswordTextBox.TextChanged += new EventHandler(this.primaryPasswordTextBox_TextChanged);
        this.primaryPasswordLabel.AutoSize = true;
        this.primaryPasswordLabel.Location = new System.Drawing.Point(20, 0x2a);
        this.primaryPasswordLabel.Name = StringResources.bax(-1158651990);
        this.primaryPasswordLabel.Size = new System.Drawing.Size(0x35, 13);
        this.primaryPasswordLabel.TabIndex = 0;
        this.primaryPasswordLabel.Text = StringResources.bax(-1158674297);
        this.primaryUserTextBox.Location = new System.Drawing.Point(94, 0x12);
        this.primaryUserTextBox.Name = StringResources.bax(-1158674256);
        this.primaryUserTextBox.Size = new System.Drawing.Size(0xac, 20);
        this.primaryUserTextBox.TabIndex = 0;
        this.primaryUserTextBox.TextChanged += new EventHandler(this.primaryUserTextBox_TextChanged);
        this.primaryHintLabel.AutoSize = true;
        this.primaryHintLabel.Location = new System.Drawing.Point(0x110, 0x15);
        this.primaryHintLabel.Name = StringResources.bax(-1158674268);
        this.primaryHintLabel.Size = new System.Drawing.Size(0x5e, 13);
        this.primaryHintLabel.TabIndex = 0;
        this.primaryHintLabel.Text = StringResources.bax(-1158674089);
        this.primaryUserLabel.AutoSize = true;
        this.primaryUserLabel.Location = new System.Drawing.Point(20, 0x13);
        this.primaryUserLabel.Name = StringResources.bax(-1158651922);
        this.primaryUserLabel.Size = new System.Drawing.Size(0x21, 13);
        this.primaryUserLabel.TabIndex = 0;
        this.primaryUserLabel.Text = StringResources.bax(-1158649634);
        this.secondaryGroup.Controls.Add(this.secondaryPasswordTextBox);
        this.secondaryGroup.Controls.Add(this.secondaryPasswordLabel);
        this.secondaryGroup.Controls.Add(this.secondaryUserTextBox);
        this.secondaryGroup.Controls.Add(this.secondaryHintLabel);
        this.secondaryGroup.Controls.Add(this.secondaryUserLabel);
        this.secondaryGroup.Location = new System.Drawing.Point(12, 0x77);
        this.secondaryGroup.Name = StringResources.bax(-1158659901);
        this.secondaryGroup.Size = new System.Drawing.Size(0x180, 0x4b);
        this.secondaryGroup.TabIndex = 1;
        this.secondaryGroup.TabStop = false;
        this.secondaryGroup.Text = StringResources.bax(-1158674097);
        this.secondaryPasswordTextBox.Location = new System.Drawing.Point(94, 0x29);
        this.secondaryPasswordTextBox.Name = StringResources.bax(-1158674078);
        this.secondaryPasswordTextBox.PasswordChar = '*';
        this.secondaryPasswordTextBox.Size = new System.Drawing.Size(0xac, 20);
        this.secondaryPasswordTextBox.TabIndex = 1;
        this.secondaryPasswordTextBox.TextChanged += new EventHandler(this.secondaryPasswordTextBox_TextChanged);
        this.secondaryPasswordLabel.AutoSize = true;
        this.secondaryPasswordLabel.Location = new System.Drawing.Point(20, 0x2a);
        this.secondaryPasswordLabel.Name = StringResources.bax(-1158662835);
        this.secondaryPasswordLabel.Size = new System.Drawing.Size(0x35, 13);
        this.secondaryPasswordLabel.TabIndex = 0;
        this.secondaryPasswordLabel.Text = StringResources.bax(-1158674297);
        this.secondaryUserTextBox.Location = new System.Drawing.Point(94, 0x12);
        this.secondaryUserTextBox.Name = StringResources.bax(-1158674156);
        this.secondaryUserTextBox.Size = new System.Drawing.Size(0xac, 20);
        this.secondaryUserTextBox.TabIndex = 0;
        this.secondaryUserTextBox.TextChanged += new EventHandler(this.secondaryUserTextBox_TextChanged);
        this.secondaryHintLabel.AutoSize = true;
        this.secondaryHintLabel.Location = new System.Drawing.Point(0x110, 0x15);
        this.secondaryHintLabel.Name = StringResources.bax(-1158674161);
        this.secondaryHintLabel.Size = new System.Drawing.Size(0x65, 13);
        this.secondaryHintLabel.TabIndex = 0;
        this.secondaryHintLabel.Text = StringResources.bax(-1158674118);
        this.secondaryUserLabel.AutoSize = true;
        this.secondaryUserLabel.Location = new System.Drawing.Point(20, 0x13);
        this.secondaryUserLabel.Name = StringResources.bax(-1158662315);
        this.secondaryUserLabel.Size = new System.Drawing.Size(0x21, 13);
        this.secondaryUserLabel.TabIndex = 0;
        this.secondaryUserLabel.Text = StringResources.bax(-1158649634);
        this.noteLabel.Location = new System.Drawing.Point(12, 0xca);
        this.noteLabel.Name = StringResources.bax(-1158673967);
        this.noteLabel.Size = new System.Drawing.Size(0x180, 0x39);
        this.noteLabel.TabIndex = 0;
        this.noteLabel.Text = StringResources.bax(-1158673956);
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = Color.FromArgb(0xff, 0xc0, 0xff);
        base.Controls.Add(this.secondaryGroup);
        base.Controls.Add(this.primaryGroup);
        base.Controls.Add(this.saveButton);
        base.Controls.Add(this.titleLabel);
        base.Controls.Add(this.noteLabel);
        base.Name = StringResources.bax(-1158673996);
        base.Size = new System.Drawing.Size(410, 0x114);
        this.primaryGroup.ResumeLayout(false);
        this.primaryGroup.PerformLayout();
        this.secondaryGroup.ResumeLayout(false);
        this.secondaryGroup.PerformLayout();
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    public override object Dispatch(UiLayer layer, int action, object sender, object data)
    {
        object result = null;
        Diagnostics.Log(TraceCategory.Info, StringResources.bax(-1158674007), new object[] { layer });
        // Only UIInternal requests are handled; any other layer is logged on entry and exit and
        // gets null.
        if (layer == UiLayer.UIInternal)
        {
            result = this.HandleInternalRequest(action, data);
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.bax(-1158673844), new object[] { layer });
        return result;
    }

    private object HandleInternalRequest(int action, object data)
    {
        object result = null;
        switch (action)
        {
            // Action 5 refills the fields from the store. Action 4 is the settings dialog's
            // validate, whose answer it casts to bool: this page saves through its own button, so
            // it never holds the dialog back. Every other action does nothing and returns null.
            case 5:
                this.LoadCredentials();
                break;
            case 4:
                result = true;
                break;
        }
        return result;
    }

    private void LoadCredentials()
    {
        List<AccountState> list = null;
        // The reply is cast with as, so a reply of another type becomes null. A null or empty list
        // leaves both the fields and the button as they are.
        list = this.controller.Dispatch(UiLayer.UIInternal, 4, this, null) as List<AccountState>;
        if ((list != null) && (list.Count != 0))
        {
            foreach (AccountState state in list)
            {
                // Any NEXT entry shows the save button before the fields are filled in.
                if (state == AccountState.NEXT)
                {
                    this.saveButton.Visible = true;
                }
            }
            // The two accounts come from separate store calls; Key fills the user box and Value
            // fills the password box.
            Credentials secondary = CredentialStore.LoadBackupAccount();
            Credentials primary = CredentialStore.LoadAccount();
            this.primaryUserTextBox.Text = primary.Key();
            this.primaryPasswordTextBox.Text = primary.Value();
            this.secondaryUserTextBox.Text = secondary.Key();
            this.secondaryPasswordTextBox.Text = secondary.Value();
        }
    }

    private string ValidateInput()
    {
        string str = string.Empty;
        // The primary pair is checked first and the secondary pair second. If both pairs have a
        // blank, the secondary message overwrites the primary one. An empty return means every
        // field is filled.
        if (string.IsNullOrEmpty(this.primaryUserTextBox.Text) || string.IsNullOrEmpty(this.primaryPasswordTextBox.Text))
        {
            str = StringResources.bax(-1158673898);
        }
        if (string.IsNullOrEmpty(this.secondaryUserTextBox.Text) || string.IsNullOrEmpty(this.secondaryPasswordTextBox.Text))
        {
            str = StringResources.bax(-1158673868);
        }
        return str;
    }

    private void saveButton_Click(object sender, EventArgs e)
    {
        string str = this.ValidateInput();
        if (!string.IsNullOrEmpty(str))
        {
            // Shows the single message from ValidateInput and saves nothing.
            MessageBox.Show(str);
        }
        else
        {
            Credentials accountInfo = new Credentials(this.secondaryUserTextBox.Text, this.secondaryPasswordTextBox.Text);
            Credentials primaryInfo = new Credentials(this.primaryUserTextBox.Text, this.primaryPasswordTextBox.Text);
            // The primary account is saved first, then the backup. Only after both are written is
            // action 0 dispatched. The button stays visible afterward.
            CredentialStore.SaveAccount(primaryInfo);
            CredentialStore.SaveBackupAccount(accountInfo);
            this.controller.Dispatch(UiLayer.UIInternal, 0, this, null);
        }
    }

    private void primaryUserTextBox_TextChanged(object sender, EventArgs e)
    {
        // The button's visibility follows ValidateInput, so clearing any one field hides it, even
        // if a NEXT state showed it.
        string str = this.ValidateInput();
        if (string.IsNullOrEmpty(str))
        {
            this.saveButton.Visible = true;
        }
        else
        {
            this.saveButton.Visible = false;
        }
    }

    private void primaryPasswordTextBox_TextChanged(object sender, EventArgs e)
    {
        string str = this.ValidateInput();
        if (string.IsNullOrEmpty(str))
        {
            this.saveButton.Visible = true;
        }
        else
        {
            this.saveButton.Visible = false;
        }
    }

    private void secondaryUserTextBox_TextChanged(object sender, EventArgs e)
    {
        // Same rule as the other three handlers: the button shows only while all four boxes are
        // filled.
        string str = this.ValidateInput();
        if (string.IsNullOrEmpty(str))
        {
            this.saveButton.Visible = true;
        }
        else
        {
            this.saveButton.Visible = false;
        }
    }

    private void secondaryPasswordTextBox_TextChanged(object sender, EventArgs e)
    {
        // Editing the last box can be what makes the form complete and reveals the button.
        string str = this.ValidateInput();
        if (string.IsNullOrEmpty(str))
        {
            this.saveButton.Visible = true;
        }
        else
        {
            this.saveButton.Visible = false;
        }
    }
}
