/*
 * Drives two windows through their own controls and checks what they show and store, reaching
 * private fields through TestFields.Field. The EOD test builds a temporary Zenranix folder from a
 * one-line CSV, replaces the stored entries with three of its own, opens MainForm3 and then
 * restores the user's entries. The date-range test registers a stub controller on MessageBus, and
 * a timer closes each other window that opens while recording its caption.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FarsiLibrary.Win;
using Xunit;
using static TestFields;

public class WorkspaceTests
{
    private sealed class AccountController : ClientFormBase
    {
        /// <summary>
        /// Answers only UiLayer.GetRegistrationInfo, with a new AccountInfo; every other request
        /// gets null.
        /// </summary>
        public override object Dispatch(UiLayer layer, int code, object sender, object data)
        {
            return (layer == UiLayer.GetRegistrationInfo) ? new AccountInfo() : null;
        }
    }

    /// <summary>
    /// Walks the control tree depth first, yielding each child before its descendants, so a control
    /// at any depth is found.
    /// </summary>
    private static IEnumerable<Control> AllControls(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (Control grandChild in AllControls(child))
            {
                yield return grandChild;
            }
        }
    }

    /// <summary>
    /// MainForm's EOD button opens MainForm3: one tab per stored entry whose folder exists (the
    /// others are dropped from the store), and the first tab lists the symbols of its Zenranix
    /// folder, the kind named by the Zenranix button's text.
    /// </summary>
    [Fact]
    public void EodWindowOpensWithATabPerStoredEntryAndTheFirstListsItsSymbols()
    {
        // The user's stored entries are kept here and written back in the finally block, because
        // the test overwrites the store.
        List<StoredEntry> saved = EntryStore.LoadEntries();
        string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string zenranix = Path.Combine(root, "zenranix");
        string csvFolder = Path.Combine(root, "csv");
        Directory.CreateDirectory(csvFolder);
        string csv = Path.Combine(root, "eod.csv");
        string separator = StringResources.DecodeString(-1158655281);
        // One CSV line: symbol XYZ, name Xylo, the parts 3, 7 and 2024 joined by that separator,
        // then five numbers.
        File.WriteAllLines(csv, new[] { "XYZ,Xylo,3" + separator + "7" + separator + "2024,20,22,19,21,2500" });
        // The writer's using block ends before the form opens and reads the folder.
        using (ZenranixWriter writer = new ZenranixWriter(zenranix))
        {
            writer.ImportCsvFile(csv);
        }
        try
        {
            // The store is emptied first so only the three entries below exist; the third names a
            // folder that is never created.
            EntryStore.SaveEntries(new List<StoredEntry>());
            EntryStore.SaveEntryExtended(zenranix, string.Empty, "UST_1", StringResources.DecodeString(-1158645711), string.Empty);
            EntryStore.SaveEntryExtended(csvFolder, string.Empty, "DJMC.DJSH", "StandardCSV", "Mine");
            EntryStore.SaveEntryExtended(Path.Combine(root, "gone"), string.Empty, "UST_1", "Script", string.Empty);

            using (MainForm3 form = new MainForm3())
            {
                form.Show();
                // Lets queued window messages run before the tab strip is looked up.
                Application.DoEvents();
                FATabStrip strip = AllControls(form).OfType<FATabStrip>().Single();

                // The CSV entry's title joins its last saved field and its list name with a colon;
                // the Zenranix entry, whose last field is empty, shows the list name only.
                Assert.Equal(new[] { "UST_1", "Mine : DJMC.DJSH" }, Enumerable.Range(0, strip.Items.Count).Select(i => strip.Items[i].Title));
                Assert.Same(strip.Items[0], strip.SelectedItem);
                HistoryDownloadPanel panel = (HistoryDownloadPanel)((ContentTab)strip.Items[0]).GetContent();
                Assert.Equal(new[] { "XYZ" }, Field<ListView>(panel, "itemsListView").Items.Cast<ListViewItem>().Select(i => i.Text));
                // Afterwards the store keeps only the two entries whose folders exist, in the
                // order they were saved.
                Assert.Equal(new[] { zenranix, csvFolder }, EntryStore.LoadEntries().Select(e => e.GetName()));
            }
        }
        finally
        {
            EntryStore.SaveEntries(saved);
        }
    }

    /// <summary>
    /// The Update dialog's OK refuses a range that ends before it starts, with a message and
    /// without closing; the same dialog with the dates the right way round closes with OK.
    /// </summary>
    [Fact]
    public void DateRangeWhoseEndIsBeforeItsStartIsRefused()
    {
        // The bus holds one static target; it is reset to null in the finally block so later tests
        // start without this stub.
        MessageBus.Register(new AccountController());
        List<string> messages = new List<string>();
        // Every 50 ms the timer closes any open form other than the dialog and records its
        // caption, so a message box shown by OK is dismissed and counted instead of blocking.
        Timer closer = new Timer { Interval = 50 };
        try
        {
            using (DateRangeDialog dialog = new DateRangeDialog(new List<string> { "ABC" }))
            {
                closer.Tick += (sender, e) =>
                {
                    // ToList copies the open forms first, since closing one changes
                    // Application.OpenForms while it is being read.
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                    {
                        messages.Add(open.Text);
                        open.Close();
                    }
                };
                closer.Start();
                dialog.Show();
                DateTimePicker from = Field<DateTimePicker>(dialog, "dtpFrom");
                DateTimePicker to = Field<DateTimePicker>(dialog, "dtpTo");
                Button ok = Field<Button>(dialog, "btnOk");

                // From two days ago to three days ago: the end precedes the start, so OK leaves
                // DialogResult at None and one message is recorded.
                from.Value = DateTime.Now.AddDays(-2);
                to.Value = DateTime.Now.AddDays(-3);
                ok.PerformClick();
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Single(messages);

                // Moving the end to one day ago puts it after the start; OK now sets
                // DialogResult.OK and no further message appears.
                to.Value = DateTime.Now.AddDays(-1);
                ok.PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Single(messages);
            }
        }
        finally
        {
            closer.Dispose();
            MessageBus.Register(null);
        }
    }
}
