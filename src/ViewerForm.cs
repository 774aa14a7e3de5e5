using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The window that MainForm's viewer button opens for the account it was given: its address, its
/// token and its provider, one a line, read-only. Product 83 opens it as it is; products 6, 52, 66
/// and the others open it under their own names.
/// </summary>
internal class ViewerForm : Form
{
    private IContainer components;
    private TextBox textBox;

    public ViewerForm(string email, string token, DataProvider provider)
    {
        InitializeComponent();
        textBox.Lines = new string[] { email, token, provider.ToString() };
        textBox.Select(0, 0);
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
        this.textBox = new TextBox();
        this.SuspendLayout();
        this.textBox.BackColor = SystemColors.Control;
        this.textBox.Dock = DockStyle.Fill;
        this.textBox.Location = new Point(0, 0);
        this.textBox.Multiline = true;
        this.textBox.ReadOnly = true;
        this.textBox.ScrollBars = ScrollBars.Both;
        this.textBox.Size = new Size(361, 60);
        this.textBox.TabIndex = 0;
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(361, 60);
        this.Controls.Add(this.textBox);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
