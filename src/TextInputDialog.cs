using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Asks for one line of text, such as the name of a new list.
/// </summary>
internal sealed class TextInputDialog : Form
{
    private readonly bool allowEmpty;
    private Label promptLabel;
    private TextBox inputTextBox;
    private Button okButton;
    private Button cancelButton;

    /// <summary>
    /// caption is the window title, prompt the text above the box. Unless allowEmpty, an empty
    /// answer counts as no answer.
    /// </summary>
    public TextInputDialog(string caption, string prompt, bool allowEmpty)
    {
        this.allowEmpty = allowEmpty;
        InitializeComponent();
        Text = caption;
        promptLabel.Text = prompt;
    }

    /// <summary>
    /// True when the dialog gave no text to use: it was cancelled or, unless empty text is
    /// allowed, left empty.
    /// </summary>
    public bool IsCancelled()
    {
        return DialogResult != DialogResult.OK || (!allowEmpty && GetInputText().Length == 0);
    }

    /// <summary>
    /// The text typed, trimmed.
    /// </summary>
    public string GetInputText()
    {
        return inputTextBox.Text.Trim();
    }

    private void InitializeComponent()
    {
        promptLabel = new Label();
        inputTextBox = new TextBox();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        promptLabel.Location = new Point(12, 9);
        promptLabel.Size = new Size(290, 20);
        inputTextBox.Location = new Point(12, 32);
        inputTextBox.Size = new Size(290, 20);
        inputTextBox.TabIndex = 0;
        okButton.Location = new Point(146, 64);
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 1;
        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        cancelButton.Location = new Point(227, 64);
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 2;
        cancelButton.Text = "Cancel";
        cancelButton.DialogResult = DialogResult.Cancel;
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(314, 99);
        Controls.Add(promptLabel);
        Controls.Add(inputTextBox);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ResumeLayout(false);
        PerformLayout();
    }
}
