/*
 * Modal form that asks for a symbol, with a text box that upper-cases typed input. The OK button,
 * also bound to Enter, rejects empty input with an error box and returns focus to the box.
 * Otherwise it closes the form with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

public sealed class SymbolInputDialog : Form
{
    private Button okButton;
    private System.ComponentModel.Container components = null;
    private Label promptLabel;
    private Label symbolLabel;
    /// <summary>
    /// Internal so QuoteClient.GetLastError can read the text after ShowDialog returns.
    /// </summary>
    internal TextBox symbolTextBox;

    public SymbolInputDialog()
    {
        InitializeComponent();
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        if (symbolTextBox.Text.Length == 0)
        {
            MessageBox.Show(StringResources.DecodeString(-1158583331), StringResources.DecodeString(-1158658861), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            symbolTextBox.Focus();
        }
        else
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        promptLabel = new Label();
        symbolTextBox = new TextBox();
        symbolLabel = new Label();
        okButton = new Button();
        this.SuspendLayout();
        promptLabel.Dock = DockStyle.Top;
        promptLabel.Location = new System.Drawing.Point(0, 0);
        promptLabel.Name = StringResources.DecodeString(-1158644897);
        promptLabel.Size = new System.Drawing.Size(314, 62);
        promptLabel.TabIndex = 0;
        promptLabel.Text = StringResources.DecodeString(-1158583318);
        promptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        symbolTextBox.CharacterCasing = CharacterCasing.Upper;
        symbolTextBox.Location = new System.Drawing.Point(126, 69);
        symbolTextBox.Name = StringResources.DecodeString(-1158583195);
        symbolTextBox.Size = new System.Drawing.Size(83, 20);
        symbolTextBox.TabIndex = 1;
        symbolLabel.Location = new System.Drawing.Point(52, 69);
        symbolLabel.Name = StringResources.DecodeString(-1158651922);
        symbolLabel.Size = new System.Drawing.Size(68, 20);
        symbolLabel.TabIndex = 2;
        symbolLabel.Text = StringResources.DecodeString(-1158583271);
        symbolLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        okButton.Location = new System.Drawing.Point(94, 104);
        okButton.Name = StringResources.DecodeString(-1158583281);
        okButton.Size = new System.Drawing.Size(73, 21);
        okButton.TabIndex = 3;
        okButton.Text = StringResources.DecodeString(-1158611391);
        okButton.Click += new EventHandler(OkButton_Click);
        AcceptButton = okButton;
        AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        ClientSize = new System.Drawing.Size(314, 161);
        this.Controls.Add(okButton);
        this.Controls.Add(symbolLabel);
        this.Controls.Add(symbolTextBox);
        this.Controls.Add(promptLabel);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = StringResources.DecodeString(-1158583237);
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringResources.DecodeString(-1158583251);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
