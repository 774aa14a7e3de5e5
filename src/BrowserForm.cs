/*
 * Opens a window titled with the given address, whose browser fills the 800 by 600 client area and
 * loads that address.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows the web page at the address it is given in a browser filling the form.
/// </summary>
internal class BrowserForm : Form
{
	public BrowserForm(string url)
	{
		this.InitializeComponent();
		this.Text = url;
		// InitializeComponent must run first, since it creates the browser used here.
		this.browser.Navigate(url);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.browser = new WebBrowser();
		base.SuspendLayout();
		this.browser.Dock = DockStyle.Fill;
		this.browser.Location = new Point(0, 0);
		this.browser.MinimumSize = new Size(20, 20);
		this.browser.Size = new Size(800, 600);
		this.browser.TabIndex = 0;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(800, 600);
		base.Controls.Add(this.browser);
		base.ResumeLayout(false);
	}

	private IContainer components;

	private WebBrowser browser;
}
