/*
 * A form that collects a from/to date pair and a free-text list of lines, and can be shown as a
 * dialog or placed inside a host panel. The list constructor builds the controls, defaults the
 * pickers to yesterday through now and fills the text box; the panel constructor chains to it with
 * no lines and then moves the form into the panel. The OK handler checks the dates and a
 * trial-account limit before setting DialogResult, and callers then read the values through
 * GetFromDate, GetToDate and GetLines.
 */
using System;
using System.Collections.Generic;
using System.Text;

sealed class DateRangeDialog : System.Windows.Forms.Form
{
    WorkspaceView.TabSelectionHandler selectionHandler;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DateTimePicker dtpFrom;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.DateTimePicker dtpTo;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox tbLogShippingList;
    private System.Windows.Forms.Label label3;

    internal DateRangeDialog(List<string> lines)
    {
        InitializeComponent();

        // Configure the Date Pickers //
        dtpFrom.MaxDate = DateTime.Now.AddMinutes(2);
        // The default range covers the last 24 hours: from is one day back and to is the current
        // moment.
        dtpFrom.Value = DateTime.Now.AddDays(-1);
        // MaxDate sits two minutes ahead of now, so the DateTime.Now assigned to Value on the next
        // line, taken a moment later, stays within range; a Value past MaxDate makes the picker
        // throw.
        dtpTo.MaxDate = DateTime.Now.AddMinutes(2);
        dtpTo.Value = DateTime.Now;

        StringBuilder sb = new StringBuilder();
        // A null list leaves the text box empty; otherwise each entry becomes one line of it.
        if (lines != null)
        {
            foreach (String dataString in lines)
                sb.AppendLine(dataString);
        }

        this.tbLogShippingList.Text = sb.ToString();
    }

    //Constructor
    internal DateRangeDialog(System.Windows.Forms.Panel hostPanel, WorkspaceView.TabSelectionHandler handler) : this((List<string>)null)
    {
        // The chained constructor has already built and defaulted the controls with an empty list
        // before the form is moved into the panel; the handler is only stored here.
        selectionHandler = handler;

        // Remove any other controls already embedded in the host panel.
        while (hostPanel.Controls.Count > 0)
        {
            // Child controls are removed from index 0 until none remain, so this form ends up as
            // the panel's only child.
            hostPanel.Controls.RemoveAt(0);
        }

        // Show the host panel and then add this control to it.
        hostPanel.Visible = true;
        hostPanel.Size = this.Size;
        // A form must have TopLevel set to false before it can be added to another control's
        // Controls collection.
        this.TopLevel = false;
        hostPanel.Controls.Add(this);
        this.Dock = System.Windows.Forms.DockStyle.Fill;
        this.Visible = true;
    }

    internal DateTime GetFromDate()
    {
        return this.dtpFrom.Value;
    }

    internal DateTime GetToDate()
    {
        return this.dtpTo.Value;
    }

    internal List<string> GetLines()
    {
        List<string> dataList = new List<string>();
        String[] lines = this.tbLogShippingList.Lines;

        String trimmedString;
        // Each text-box line is trimmed and blank lines are dropped, so the lines "  A ", "" and "
        // B" return ["A", "B"].
        foreach (String item in lines)
        {
            trimmedString = item.Trim();
            if (!String.IsNullOrEmpty(trimmedString))
                dataList.Add(trimmedString);
        }

        return dataList;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        // Check to see that we have valid Dates //
        DateTime fromDate = new DateTime(dtpFrom.Value.Year, dtpFrom.Value.Month, dtpFrom.Value.Day);
        // Only the calendar dates are compared, so a from value of 23:00 and a to value of 08:00
        // on the same day pass this check.
        DateTime toDate = new DateTime(dtpTo.Value.Year, dtpTo.Value.Month, dtpTo.Value.Day);

        if (fromDate > toDate)
        {
            System.Windows.Forms.MessageBox.Show(StringResources.DecodeString(-1158675589), StringResources.DecodeString(-1158675703), System.Windows.Forms.MessageBoxButtons.OK);
            return;
        }

        object _result = null;
        AccountInfo _account = null;
        do
        {
            // Dispatch is called again until it returns an AccountInfo; a null or any other result
            // repeats the call.
            _result = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, (Object)null, (Object)null);
            _account = _result as AccountInfo;
        } while (_account == null);

        // Trial accounts accept a span of at most 30 days, and the from date, taken at midnight,
        // must not be earlier than DateTime.Now minus 45 days, time included; a range from 40 days
        // back to 5 days back (35 days) is rejected.
        if ((_account.GetProvider() & DataProvider.Trial) == DataProvider.Trial)
        {
            TimeSpan _tsDif = toDate - fromDate;
            if (_tsDif.TotalDays > 30 || fromDate < DateTime.Now.AddDays(-45))
            {
                System.Windows.Forms.MessageBox.Show(StringResources.DecodeString(-1158675680), StringResources.DecodeString(-1158675525));
                return;
            }
        }

        // Setting DialogResult closes a modally shown form; the early returns above leave it open
        // so the user can correct the input.
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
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
        this.label1 = new System.Windows.Forms.Label();
        this.dtpFrom = new System.Windows.Forms.DateTimePicker();
        this.btnOk = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.dtpTo = new System.Windows.Forms.DateTimePicker();
        this.label2 = new System.Windows.Forms.Label();
        this.tbLogShippingList = new System.Windows.Forms.TextBox();
        this.label3 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(8, 7);
        this.label1.Name = StringResources.DecodeString(-1158644897);
        this.label1.Size = new System.Drawing.Size(55, 13);
        this.label1.TabIndex = 0;
        this.label1.Text = StringResources.DecodeString(-1158667633);
        // 
        // dtpFrom
        // 
        this.dtpFrom.CustomFormat = StringResources.DecodeString(-1158667553);
        this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpFrom.Location = new System.Drawing.Point(77, 4);
        this.dtpFrom.Name = StringResources.DecodeString(-1158667632);
        this.dtpFrom.Size = new System.Drawing.Size(120, 20);
        this.dtpFrom.TabIndex = 1;
        // 
        // btnOk
        // 
        this.btnOk.Location = new System.Drawing.Point(218, 5);
        this.btnOk.Name = StringResources.DecodeString(-1158675537);
        this.btnOk.Size = new System.Drawing.Size(75, 23);
        this.btnOk.TabIndex = 2;
        this.btnOk.Text = StringResources.DecodeString(-1158675361);
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(218, 28);
        this.btnCancel.Name = StringResources.DecodeString(-1158659822);
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 2;
        this.btnCancel.Text = StringResources.DecodeString(-1158659838);
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // dtpTo
        // 
        this.dtpTo.CustomFormat = StringResources.DecodeString(-1158667553);
        this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
        this.dtpTo.Location = new System.Drawing.Point(77, 27);
        this.dtpTo.Name = StringResources.DecodeString(-1158667570);
        this.dtpTo.Size = new System.Drawing.Size(120, 20);
        this.dtpTo.TabIndex = 4;
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(8, 30);
        this.label2.Name = StringResources.DecodeString(-1158651922);
        this.label2.Size = new System.Drawing.Size(52, 13);
        this.label2.TabIndex = 3;
        this.label2.Text = StringResources.DecodeString(-1158667545);
        // 
        // tbLogShippingList
        // 
        this.tbLogShippingList.Location = new System.Drawing.Point(11, 77);
        this.tbLogShippingList.Multiline = true;
        this.tbLogShippingList.Name = StringResources.DecodeString(-1158675384);
        this.tbLogShippingList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.tbLogShippingList.Size = new System.Drawing.Size(283, 259);
        this.tbLogShippingList.TabIndex = 5;
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(8, 57);
        this.label3.Name = StringResources.DecodeString(-1158651990);
        this.label3.Size = new System.Drawing.Size(46, 13);
        this.label3.TabIndex = 3;
        this.label3.Text = StringResources.DecodeString(-1158675330);
        // 
        // DateRangeDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(305, 340);
        this.Controls.Add(this.tbLogShippingList);
        this.Controls.Add(this.dtpTo);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.dtpFrom);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Name = StringResources.DecodeString(-1158675352);
        this.Text = StringResources.DecodeString(-1158675445);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
