/*
 * Shows a fixed tool window filled by a multi-line scrolling text box with built-in text.
 * Select(0, 0) in the constructor puts the caret at the start so that no text is highlighted.
 */
using System.Windows.Forms;

public sealed class TextViewerForm : Form
{
    private System.ComponentModel.IContainer components;
    private TextBox textBox;
    public TextViewerForm()
    {

        InitializeComponent();
        textBox.Select(0, 0);
    }

    /// Clean up any resources being used.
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
        this.textBox = new System.Windows.Forms.TextBox();
        this.SuspendLayout();
        // 
        // txtAbout
        // 
        this.textBox.BackColor = global::System.Drawing.SystemColors.Control;
        this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBox.Location = new System.Drawing.Point(0, 0);
        this.textBox.Multiline = true;
        this.textBox.Name = "txtAbout";
        this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.textBox.Size = new System.Drawing.Size(361, 60);
        this.textBox.TabIndex = 0;
        this.textBox.Text = "LordaRel QuoteDistributor For {MF}\r\nVersion: 6.4.8.9\r\n\r\nSupport support@vendor.example";
        // 
        // AboutDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(361, 60);
        this.Controls.Add(this.textBox);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "AboutDialog";
        this.Text = "About";
        this.ResumeLayout(false);
        this.PerformLayout();

    }
}
