/*
 * Hosts a QuoteListForm in a shown window, feeds it one quote through TickData, selects the row
 * and clicks the alerts menu item. A timer finds the PriceRangeDialog that opens, records its
 * title and starting low value, sets a range and accepts it. The test then checks that the
 * accepted range appears in the row's cells.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static TestFields;

public class QuoteListFormTests
{
    /// <summary>
    /// Answers only GetRegistrationInfo, with an equity account; every other layer gets null.
    /// </summary>
    private sealed class Host : ClientFormBase
    {
        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            if (layer != UiLayer.GetRegistrationInfo)
            {
                return null;
            }
            // The test's own registration; nothing in the program can make one.
            AccountInfo account = new AccountInfo();
            account.SetProvider(DataProvider.Equity);
            return account;
        }
    }

    [Fact]
    public void TheAlertsMenuOpensTheSelectedRowsAlertDialogAndItsRangeShowsInTheRow()
    {
        MessageBus.Register(new Host());
        try
        {
            using (Form window = new Form())
            {
                QuoteListForm view = new QuoteListForm();
                window.Controls.Add(view);
                window.Show();
                QuoteRecord quote = new QuoteRecord("NSE", "ABC", 101f, 102f, 100f, 101.25f, 10f, 0f);
                quote.UpdateCurrentPrice(101.25f);
                ScanResult tick = new ScanResult();
                tick.SetResults(new List<QuoteRecord> { quote });
                view.Dispatch(UiLayer.TickData, 0, null, tick);

                ListViewItem row = Field<ListView>(view, "_lv").Items[0];
                // The price cell's format is a hidden string, so with the stand-in the cell holds
                // a token; it is given the text that a real format gives.
                row.SubItems[1].Text = 101.25m.ToString(CultureInfo.CurrentCulture);
                row.Selected = true;

                string opened = null;
                decimal seed = 0;
                // PerformClick does not return while the dialog is open, so the answer must come
                // from a Windows Forms timer whose ticks run inside the dialog's message loop.
                Timer answer = new Timer();
                answer.Interval = 50;
                answer.Tick += delegate
                {
                    PriceRangeDialog dialog = Application.OpenForms.OfType<PriceRangeDialog>().FirstOrDefault();
                    // The opened == null check makes the handler act only once, even if more ticks
                    // arrive before the dialog closes.
                    if (dialog != null && opened == null)
                    {
                        opened = dialog.Text;
                        seed = (decimal)dialog.LowValue();
                        dialog.LowValue(100f);
                        dialog.HighValue(103f);
                        // Setting DialogResult closes the dialog and lets PerformClick return.
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                answer.Start();
                Field<ToolStripMenuItem>(view, "alertsToolStripMenuItem").PerformClick();
                answer.Dispose();

                Assert.Equal("ABC", opened);
                Assert.Equal(101.25m, seed);
                // Columns 3 and 4 hold the accepted low and high, shown as 100 and 103 with no
                // decimals.
                Assert.Equal("100", row.SubItems[3].Text);
                Assert.Equal("103", row.SubItems[4].Text);
            }
        }
        finally
        {
            MessageBus.Register(null);
        }
    }
}
