/*
 * A window that shows a web page below a top strip holding a text box and a copy button.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public sealed class WebPageForm : Form
{
	public new int Tag;
	private IContainer components;
	private WebBrowser browser;
	private Panel topPanel;
	private Label codeLabel;
	private TextBox codeTextBox;
	private Button copyButton;

	/// <summary>
	/// Puts displayText in the text box, turns off the browser's context menu, and starts
	/// navigating to url.
	/// </summary>
	internal WebPageForm(string displayText, string caption, DataProvider provider, string url)
	{
		this.InitializeComponent();
		this.InitializeExtras();
		this.codeTextBox.Text = displayText;
		this.browser.IsWebBrowserContextMenuEnabled = false;
		this.browser.Navigate(url);
	}

	private void InitializeExtras()
	{
	}

	private void CopyButton_Click(object sender, EventArgs e)
	{
		// Copies the box text to the clipboard, then shows a fixed message. Clipboard.SetText
		// throws on an empty string.
		Clipboard.SetText(this.codeTextBox.Text);
		MessageBox.Show(StringResources.DecodeString(-1158628119));
	}

	[DebuggerNonUserCode]
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.browser = new WebBrowser();
		this.topPanel = new Panel();
		this.copyButton = new Button();
		this.codeLabel = new Label();
		this.codeTextBox = new TextBox();
		this.topPanel.SuspendLayout();
		base.SuspendLayout();
		this.browser.Dock = DockStyle.Fill;
		this.browser.Location = new Point(0, 0);
		this.browser.MinimumSize = new Size(20, 20);
		this.browser.Name = StringResources.DecodeString(-1158628209);
		this.browser.Size = new Size(0x283, 0x152);
		this.browser.TabIndex = 0;
		this.topPanel.Controls.Add(this.copyButton);
		this.topPanel.Controls.Add(this.codeLabel);
		this.topPanel.Controls.Add(this.codeTextBox);
		this.topPanel.Dock = DockStyle.Top;
		this.topPanel.Location = new Point(0, 0);
		this.topPanel.Name = StringResources.DecodeString(-1158645779);
		this.topPanel.Size = new Size(0x283, 0x19);
		this.topPanel.TabIndex = 1;
		this.copyButton.Location = new Point(0xdb, 1);
		this.copyButton.Name = StringResources.DecodeString(-1158628163);
		this.copyButton.Size = new Size(0x8e, 0x17);
		this.copyButton.TabIndex = 5;
		this.copyButton.Text = StringResources.DecodeString(-1158623907);
		this.copyButton.UseVisualStyleBackColor = true;
		this.copyButton.Click += new EventHandler(this.CopyButton_Click);
		this.codeLabel.AutoSize = true;
		this.codeLabel.Location = new Point(10, 6);
		this.codeLabel.Name = StringResources.DecodeString(-1158651922);
		this.codeLabel.Size = new Size(0x20, 13);
		this.codeLabel.TabIndex = 4;
		this.codeLabel.Text = StringResources.DecodeString(-1158623945);
		this.codeTextBox.AcceptsReturn = true;
		this.codeTextBox.BackColor = SystemColors.Control;
		this.codeTextBox.Font = new Font(StringResources.DecodeString(-1158645874), 7.5f, FontStyle.Regular, GraphicsUnit.Point, 0);
		this.codeTextBox.ForeColor = Color.Green;
		this.codeTextBox.Location = new Point(0x35, 3);
		this.codeTextBox.Name = StringResources.DecodeString(-1158623681);
		this.codeTextBox.Size = new Size(0x8e, 0x13);
		this.codeTextBox.TabIndex = 3;
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(0x283, 0x152);
		this.Controls.Add(this.topPanel);
		this.Controls.Add(this.browser);
		this.Name = StringResources.DecodeString(-1158628016);
		this.Text = StringResources.DecodeString(-1158628026);
		this.topPanel.ResumeLayout(false);
		this.topPanel.PerformLayout();
		base.ResumeLayout(false);
	}
}
