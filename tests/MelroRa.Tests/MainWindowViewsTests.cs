using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FarsiLibrary.Win;
using Xunit;
using static TestFields;

/// <summary>
/// The main window's views as LaunchComponents builds them: MainPanel in the window, with a
/// controller on the bus that answers as MainForm does behind the licence check.
/// </summary>
public class MainWindowViewsTests
{
    private sealed class MainWindow : ClientFormBase
    {
        public object BackfillSender;
        public object[] BackfillArgs;
        public readonly ManualResetEvent Backfilled = new ManualResetEvent(false);

        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            switch (layer)
            {
                case UiLayer.GetRegistrationInfo:
                    // The test's own registration; nothing in the program can make one.
                    AccountInfo account = new AccountInfo();
                    account.SetProvider(DataProvider.Equity);
                    return account;
                case UiLayer.GetMainWindow:
                    return this;
                case UiLayer.AutoImport:
                    // As MainForm answers it.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DirectoryScanner.ScanAndQueueFiles), new FolderWatcher());
                    break;
                case UiLayer.Backfill_Int:
                    BackfillSender = sender;
                    BackfillArgs = (object[])data;
                    Backfilled.Set();
                    break;
            }
            return null;
        }
    }

    private readonly MainWindow mainWindow = new MainWindow();

    private static List<ContentTab> Tabs(Control host)
    {
        return host.Controls.OfType<FATabStrip>().Single().Controls.OfType<ContentTab>().ToList();
    }

    private Form OpenMainWindow(out MainPanel panel)
    {
        MessageBus.Register(mainWindow);
        panel = new MainPanel();
        panel.Dock = DockStyle.Fill;
        Form window = new Form();
        window.Controls.Add(panel);
        window.Show();
        return window;
    }

    [Fact]
    public void TheMainPanelHoldsTheViewsAndTicksReachTheFeedListAndTheQuoteList()
    {
        MainPanel panel;
        using (OpenMainWindow(out panel))
        {
            try
            {
                List<ContentTab> tabs = Tabs(panel);
                Assert.Equal(new[] { typeof(QuoteListForm), typeof(WatchListForm), typeof(QuoteWatchForm), typeof(ImportPanel), typeof(BrowserTabHost) }, tabs.Select(t => t.GetContent().GetType()));
                Assert.Contains(Tabs(tabs[4].GetContent()), t => t.GetContent() is LoginPage);

                // A tick as QuoteCache hands it to the panel it subscribed.
                QuoteRecord quote = new QuoteRecord("NSE", "ABC", 101f, 102f, 100f, 101.5f, 10f, 0f);
                quote.SetNotes("ABC");
                quote.UpdateCurrentPrice(101.5f);
                ScanResult tick = new ScanResult();
                tick.SetResults(new List<QuoteRecord> { quote });
                panel.Dispatch(UiLayer.TickData, 0, null, tick);

                Assert.Equal("ABC", Field<ListView>(tabs[1].GetContent(), "feedListView").Items[0].Text);
                Assert.Equal("ABC", Field<ListView>(tabs[0].GetContent(), "_lv").Items[0].Text);
            }
            finally
            {
                MessageBus.Register(null);
            }
        }
    }

    [Fact]
    public void TheImportButtonSendsAutoImportAndTheTickerFilesAreBackfilled()
    {
        // The ticker-files root is two levels below the folder of the symbol tables.
        string infoDir = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
        string root = Path.Combine(infoDir, "a", "b");
        Directory.CreateDirectory(Path.Combine(root, "sub"));
        CredentialStore.SaveTextEleven(root);
        string prefix = StringResources.DecodeString(-1158658906);
        // The file's key is its name less the first two characters and the extension; its table
        // maps the key to the symbol.
        string key = prefix.Substring(2) + "X1";
        File.WriteAllBytes(Path.Combine(infoDir, StringResources.DecodeString(-1158657112)), Table(key, "ACME"));
        string row = StringResources.DecodeString(-1158656714);
        File.WriteAllText(Path.Combine(root, "sub", prefix + "X1.xml"),
            "header<diffgr:diffgram xmlns:diffgr=\"urn:d\"><" + row + ">"
            + Element(-1158656563, "20240102") + Element(-1158656514, "10:31:00") + Element(-1158656533, "7")
            + Element(-1158656623, "100") + Element(-1158656610, "104") + Element(-1158656629, "99") + Element(-1158656591, "103")
            + "</" + row + "></diffgr:diffgram>");

        MainPanel panel;
        try
        {
            using (OpenMainWindow(out panel))
            {
                ContentTab importTab = Tabs(panel)[3];
                panel.Controls.OfType<FATabStrip>().Single().SelectedItem = importTab;
                ImportPanel import = (ImportPanel)importTab.GetContent();
                Field<TabControl>(import, "tabCntrlBackfill").SelectedTab = Field<TabPage>(import, "tabPage8");
                Field<Button>(import, "FtpReadButton").PerformClick();

                Assert.True(mainWindow.Backfilled.WaitOne(10000));
                Assert.IsType<FolderWatcher>(mainWindow.BackfillSender);
                Assert.Equal("ACME", ((TickerInfo)mainWindow.BackfillArgs[0]).GetExchange());
                SecurityRecord bar = ((List<SecurityRecord>)mainWindow.BackfillArgs[2]).Single();
                Assert.Equal(new float[] { 100, 104, 99, 103, 7 }, new[] { bar.Bid(), bar.Ask(), bar.High(), bar.Low(), bar.Open() });
                Assert.Equal(new[] { 2024, 1, 2, 10, 31 }, new[] { (int)bar.Volume(), bar.Decimals(), bar.Session(), bar.Flags(), bar.Category() });
            }
        }
        finally
        {
            MessageBus.Register(null);
            CredentialStore.SaveTextEleven(string.Empty);
            Directory.Delete(infoDir, true);
        }
    }

    private static string Element(int name, string value)
    {
        string tag = StringResources.DecodeString(name);
        return "<" + tag + ">" + value + "</" + tag + ">";
    }

    /// <summary>
    /// A symbol table of one entry in the layout ScriptTableParser reads: a marker, 29 bytes, two
    /// tag bytes, the key and the value each behind a header whose last byte is its length, then an
    /// empty field and 9 bytes.
    /// </summary>
    private static byte[] Table(string key, string value)
    {
        List<byte> bytes = new List<byte>(Encoding.ASCII.GetBytes("scripCode"));
        bytes.AddRange(new byte[29]);
        bytes.AddRange(new byte[] { 6, 6, 0, 0, 0, (byte)key.Length });
        bytes.AddRange(Encoding.ASCII.GetBytes(key));
        bytes.AddRange(new byte[] { 0, 0, 0, 0, 0, (byte)value.Length });
        bytes.AddRange(Encoding.ASCII.GetBytes(value));
        bytes.AddRange(new byte[6 + 9]);
        return bytes.ToArray();
    }
}
