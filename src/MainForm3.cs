/*
 * Form that hosts one WorkspaceView filling its client area, titled Browse Symbols; disposing it
 * also disposes the designer components container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class MainForm3 : Form
{
	public MainForm3()
	{
		this.InitializeComponent();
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
		this.tabSymbols = new WorkspaceView();
		base.SuspendLayout();
		this.tabSymbols.Dock = DockStyle.Fill;
		this.tabSymbols.Location = new Point(0, 0);
		this.tabSymbols.MinimumSize = new Size(630, 450);
		this.tabSymbols.Name = "tabSymbols";
		this.tabSymbols.Size = new Size(630, 450);
		this.tabSymbols.TabIndex = 0;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		this.ClientSize = new Size(629, 436);
		base.Controls.Add(this.tabSymbols);
		this.MinimumSize = new Size(645, 38);
		base.Name = "FormSymbols";
		this.Text = "Browse Symbols";
		base.ResumeLayout(false);
	}

	private IContainer components;

	private WorkspaceView tabSymbols;
}
