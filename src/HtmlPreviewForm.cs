/*
 * Fills an HTML template downloaded through FileDownloader with an HTML-encoded number and
 * jurisdiction. The result is loaded from a temporary file into a hidden WebBrowser. Once loading
 * finishes, the form calls the page's CallPartialSave script, deletes the file and closes itself.
 * Meanwhile only a status label is visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;

public sealed class HtmlPreviewForm : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label lblDef;
    private System.Windows.Forms.WebBrowser wb;
    private string sTempFileLocation;
    public HtmlPreviewForm(string paraCnno, string paraJurisdiction)
    {
        InitializeComponent();
        wb.DocumentCompleted+=new WebBrowserDocumentCompletedEventHandler(wb_DocumentCompleted);
        TextPair oModels = ConfigSections.GetSection1();
        String sData = FileDownloader.DownloadText(oModels.Name);
        // A null download result becomes an empty page, which is still written to disk and loaded.
        if (sData == null)
            sData = string.Empty;
        if (!String.IsNullOrEmpty(sData))
        {
            sData = sData.Replace("##criminalnumber##", WebUtility.HtmlEncode(paraCnno));
            sData = sData.Replace("##JURISDICTION##", WebUtility.HtmlEncode(paraJurisdiction));
        }
        // GetTempFileName creates an empty file. It is deleted so that the path can gain an .html
        // extension; if the delete throws, the original name is kept.
        sTempFileLocation = Path.GetTempFileName();
        if (File.Exists(sTempFileLocation))
        {
            try
            {
                File.Delete(sTempFileLocation);
                sTempFileLocation = sTempFileLocation + ".html";
            }catch{}
        }

        File.WriteAllText(sTempFileLocation, sData);
        
        wb.Navigate(sTempFileLocation);
        TopLevel = true;
        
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
        this.lblDef = new System.Windows.Forms.Label();
        this.wb = new System.Windows.Forms.WebBrowser();
        this.SuspendLayout();
        
        this.lblDef.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.lblDef.Location = new System.Drawing.Point(12, 16);
        this.lblDef.Name = "label1";
        this.lblDef.Size = new System.Drawing.Size(208, 23);
        this.lblDef.TabIndex = 0;
        this.lblDef.Text = "Updating server...";

        // 
        // wb
        // 
        this.wb.Location = new System.Drawing.Point(226, 11);
        this.wb.MinimumSize = new System.Drawing.Size(20, 20);
        this.wb.Name = "wb";
        this.wb.Size = new System.Drawing.Size(46, 28);
        this.wb.TabIndex = 1;
        this.wb.Visible = false;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(296, 56);
        this.Controls.Add(this.wb);
        this.Controls.Add(this.lblDef);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = "Feeding To DeCore...";
        this.Text = "Feeding To DeCore...";
        this.ResumeLayout(false);
        
    }

    private void wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        // Runs after navigation completes, so the loaded document is available. The form closes
        // whether or not the delete succeeded.
        wb.Document.InvokeScript("CallPartialSave");
        try
        {
            File.Delete(sTempFileLocation);
        }
        catch{}
        this.Close();

    }
}
