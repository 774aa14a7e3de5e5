/*
 * Builds a checked list from the watch list the message bus returns, and on OK sends one backfill
 * request per ticked row. Row indexes match the tickers list, so ticked indexes map straight back
 * to tickers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Modal backfill dialog. It lists the watch list's symbols, all ticked, and on OK asks for a
/// backfill of each ticked one with the record count it was opened with (0 means no limit).
/// </summary>
internal sealed class TickerListForm : Form
{
    private int maxRecords;
    private List<TickerInfo> tickers;
    private CheckedListBox symbolList;
    private Button okButton;
    private Button cancelButton;

    internal TickerListForm() : this(0)
    {
    }

    internal TickerListForm(int maxRecords)
    {
        this.maxRecords = maxRecords;
        InitializeComponent();
        // Any answer that is not a List<TickerInfo>, null included, leaves an empty list and an
        // empty dialog.
        tickers = MessageBus.Dispatch(UiLayer.GetWatchlist, -1, this, null) as List<TickerInfo>;
        if (tickers == null)
        {
            tickers = new List<TickerInfo>();
        }
        foreach (TickerInfo ticker in tickers)
        {
            // Rows are added in list order and show GetExchange.
            symbolList.Items.Add(ticker.GetExchange(), true);
        }
    }

    /// <summary>
    /// One Backfill_Int per ticked symbol, as the main window sends them.
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        foreach (int index in symbolList.CheckedIndices)
        {
            MessageBus.BeginDispatch(null, null, UiLayer.Backfill_Int, maxRecords, this, new object[] { tickers[index], 60u, null });
        }
        // Setting DialogResult closes the modal dialog once every request is sent.
        DialogResult = DialogResult.OK;
    }

    private void InitializeComponent()
    {
        this.symbolList = new CheckedListBox();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.SuspendLayout();
        this.symbolList.CheckOnClick = true;
        this.symbolList.Location = new System.Drawing.Point(8, 8);
        this.symbolList.Size = new System.Drawing.Size(260, 220);
        this.okButton.Location = new System.Drawing.Point(112, 236);
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.Text = "OK";
        this.okButton.Click += new EventHandler(this.okButton_Click);
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(193, 236);
        this.cancelButton.Size = new System.Drawing.Size(75, 23);
        this.cancelButton.Text = "Cancel";
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(276, 267);
        this.Controls.Add(this.symbolList);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Backfill";
        this.ResumeLayout(false);
    }
}
