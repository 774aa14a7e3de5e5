/*
 * An empty panel built on ClientFormBase: the constructor runs only the layout code, which sets
 * size and font scaling, and Dispose releases the components container.
 */
using System.Windows.Forms;

internal sealed class BlankPanel : ClientFormBase
{
    private System.ComponentModel.IContainer components;
    public BlankPanel()
    {
        InitializeComponent();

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
        this.SuspendLayout();
        // 
        // chgPassword
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "chgPassword";
        this.Size = new System.Drawing.Size(484, 299);
        this.ResumeLayout(false);

    }
}
