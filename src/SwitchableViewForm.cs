/*
 * Shows two views in one fixed-size form: a web browser with a help page and the enquiry
 * submission control, both filling the same panel. The constructor reads the help page, submit URL
 * and logo source from ConfigSections, builds the submission control from them, and opens on the
 * help view. Clicking either tab label shows its view, hides the other and swaps the two labels'
 * highlighting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

// whereis form with a help screen and an enquiry screen.
sealed class SwitchableViewForm : Form
{
    private TextPair helpPage;
    private TextPair submitUrl;
    private TextPair logoSource;
    private SubmissionFormControl submissionControl;
    private IContainer components = null;
    private Panel itemPanel;
    private Panel mainPanel;
    private WebBrowser browser;
    private TextBox businessNameTb;
    private Label nameLb;
    private Label helpDisclosureLb;
    private Label whereisLb;
    private Button copyBtn;

    private string businessName = string.Empty;
    private string userEmail = string.Empty;

    public SwitchableViewForm(string name, string email, DataProvider region)
    {
        businessName = name;
        userEmail = email;

        // Creates the panels, labels and browser that the lines below configure.
        InitializeComponent();

        businessNameTb.Text = name;

        submitUrl = ConfigSections.GetSection7();
        helpPage = ConfigSections.GetSection5();
        logoSource = ConfigSections.GetSection12();

        // The control goes into mainPanel beside the browser; both fill the panel, and the click
        // handlers keep only one of them visible.
        submissionControl = new SubmissionFormControl(name, email, region, submitUrl.Name, logoSource.Name);
        submissionControl.Dock = DockStyle.Fill;
        mainPanel.Controls.Add(submissionControl);

        browser.Dock = DockStyle.Fill;
        browser.IsWebBrowserContextMenuEnabled = false;
        // Navigation starts here, before the help view is selected below.
        browser.Navigate(helpPage.Name);

        // Calling the handler directly makes help the starting view and hides the submission
        // control.
        helpDisclosureLb_Click(helpDisclosureLb, new EventArgs());
    }

    private void helpDisclosureLb_Click(object o, EventArgs e)
    {
        // Display the help (and approval) screen.
        browser.Visible = true;
        submissionControl.Visible = false;

        helpDisclosureLb.BorderStyle = BorderStyle.FixedSingle;
        helpDisclosureLb.BackColor = Color.LightCyan;
        whereisLb.BorderStyle = BorderStyle.None;
        whereisLb.BackColor = Color.Turquoise;
    }

    private void whereisLb_Click(object o, EventArgs e)
    {
        // Display the whereis enquiry screen.
        submissionControl.Visible = true;
        browser.Visible = false;
        whereisLb.BorderStyle = BorderStyle.FixedSingle;
        whereisLb.BackColor = Color.LightCyan;
        helpDisclosureLb.BorderStyle = BorderStyle.None;
        helpDisclosureLb.BackColor = Color.Turquoise;
    }

    private void copyBtn_Click(object o, EventArgs e)
    {
        // Copies the name passed to the constructor, not any edits made in the text box.
        Clipboard.SetText(businessName);
        MessageBox.Show("Clipboard ready for pasting", caption: "Copy Business name");
    }

    protected override void Dispose ( bool disposing ) {
        if ( disposing && ( components != null ) ) {
            components.Dispose ();
        }
        base.Dispose ( disposing );
    }

    private void InitializeComponent() {
        itemPanel = new Panel();
        copyBtn = new Button();
        whereisLb = new Label();
        helpDisclosureLb = new Label();
        nameLb = new Label();
        businessNameTb = new TextBox();
        mainPanel = new Panel();
        browser = new WebBrowser();
        itemPanel.SuspendLayout();
        mainPanel.SuspendLayout();
        SuspendLayout();
        // 
        // itemPanel
        // 
        itemPanel.BackColor = SystemColors.Control;
        itemPanel.BorderStyle = BorderStyle.FixedSingle;
        itemPanel.Controls.Add(copyBtn);
        itemPanel.Controls.Add(whereisLb);
        itemPanel.Controls.Add(helpDisclosureLb);
        itemPanel.Controls.Add(nameLb);
        itemPanel.Controls.Add(businessNameTb);
        itemPanel.Dock = DockStyle.Top;
        itemPanel.Location = new Point(0, 0);
        itemPanel.Name = "itemPanel";
        itemPanel.Size = new Size(591, 48);
        itemPanel.TabIndex = 0;
        // 
        // copyBtn
        // 
        copyBtn.Location = new Point(445, 22);
        copyBtn.Name = "copyBtn";
        copyBtn.Size = new Size(142, 23);
        copyBtn.TabIndex = 3;
        copyBtn.Text = "Copy Business Name";
        copyBtn.UseVisualStyleBackColor = true;
        copyBtn.Click += copyBtn_Click;
        // 
        // whereisLb
        // 
        whereisLb.BackColor = Color.Turquoise;
        whereisLb.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
        whereisLb.Location = new Point(157, 7);
        whereisLb.Name = "whereisLb";
        whereisLb.Size = new Size(150, 30);
        whereisLb.TabIndex = 2;
        whereisLb.Text = "whereis";
        whereisLb.TextAlign = ContentAlignment.MiddleCenter;
        whereisLb.Click += whereisLb_Click;
        // 
        // helpDisclosureLb
        // 
        helpDisclosureLb.BackColor = Color.Turquoise;
        helpDisclosureLb.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
        helpDisclosureLb.Location = new Point(3, 7);
        helpDisclosureLb.Name = "helpDisclosureLb";
        helpDisclosureLb.Size = new Size(150, 30);
        helpDisclosureLb.TabIndex = 2;
        helpDisclosureLb.Text = "Approval and Help";
        helpDisclosureLb.TextAlign = ContentAlignment.MiddleCenter;
        helpDisclosureLb.Click += helpDisclosureLb_Click;
        // 
        // nameLb
        // 
        nameLb.AutoSize = true;
        nameLb.Location = new Point(402, 7);
        nameLb.Name = "nameLb";
        nameLb.Size = new Size(32, 13);
        nameLb.TabIndex = 2;
        nameLb.Text = "Name";
        // 
        // businessNameTb
        // 
        businessNameTb.AcceptsReturn = true;
        businessNameTb.BackColor = SystemColors.Control;
        businessNameTb.Font = new Font("Courier New", 7.5F, FontStyle.Regular, GraphicsUnit.Point, 0);
        businessNameTb.ForeColor = Color.Green;
        businessNameTb.Location = new Point(445, 2);
        businessNameTb.Name = "businessNameTb";
        businessNameTb.Size = new Size(142, 19);
        businessNameTb.TabIndex = 1;
        // 
        // mainPanel
        // 
        mainPanel.Controls.Add(browser);
        mainPanel.Dock = DockStyle.Fill;
        mainPanel.Location = new Point(0, 48);
        mainPanel.Name = "mainPanel";
        mainPanel.Size = new Size(591, 481);
        mainPanel.TabIndex = 1;
        // 
        // browser
        // 
        browser.Location = new Point(222, 145);
        browser.MinimumSize = new Size(20, 20);
        browser.Name = "browser";
        browser.Size = new Size(366, 296);
        browser.TabIndex = 0;
        // 
        // SwitchableViewForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(591, 529);
        Controls.Add(mainPanel);
        Controls.Add(itemPanel);
        Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Name = "whereisMainForm";
        Text = "whereis©";
        itemPanel.ResumeLayout(false);
        itemPanel.PerformLayout();
        mainPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
}
