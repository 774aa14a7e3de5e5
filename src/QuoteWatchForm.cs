/*
 * Shows live quotes for the symbols of a chosen watchlist in a list view and exchanges messages
 * with the host through Dispatch. Starting the feed reads the selected list, splits its symbols
 * into batches and registers them with WatchlistService; ticks then arrive through Dispatch, and
 * UpdateQuotes adds or recolors rows, which itemsBySymbol finds by name. The start menu item's
 * text serves as the running or idle state that the start handler, the watchlist change handler
 * and config changes all test. UpdateQuotes and ClearQuotes first move to the UI thread and then
 * share the monitor on this instance. Backfill requests for selected rows go out as asynchronous
 * bus messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

internal sealed class QuoteWatchForm : ClientFormBase {
    private IContainer components;
    private MenuStrip menuStrip;
    private ToolStripMenuItem statusMenuItem;
    private ToolStripMenuItem startMenuItem;
    private FlickerFreeListView quoteListView;
    private ComboBox watchlistComboBox;
    private Label watchlistLabel;
    /// <summary>
    /// Maps a quote name to its row so later ticks update that row in place; it is cleared together
    /// with the list rows under the same lock.
    /// </summary>
    private Hashtable itemsBySymbol = new Hashtable();
    private ToolStripMenuItem backfillMenuItem;
    /// <summary>
    /// Pending request for the UI image list, read back in OnImagesLoaded.
    /// </summary>
    private AsyncCallResult imagesResult;
    /// <summary>
    /// When true, a tick for an existing row recolors its price even if price and delta are
    /// unchanged; it is reloaded in ClearQuotes.
    /// </summary>
    private bool highlightAll;
    /// <summary>
    /// Set by Focus events; UpdateQuotes drops ticks while this is false.
    /// </summary>
    private bool hasFocus;

    public QuoteWatchForm() {
        this.InitializeComponent();
        this.quoteListView.Columns.Add(StringResources.DecodeString(-1158650160), 100, HorizontalAlignment.Left);
        this.quoteListView.Columns.Add(StringResources.DecodeString(-1158593961), 70, HorizontalAlignment.Right);
        this.quoteListView.Columns.Add(StringResources.DecodeString(-1158593643), 70, HorizontalAlignment.Right);
        this.quoteListView.Columns.Add(StringResources.DecodeString(-1158658756), 135, HorizontalAlignment.Right);
        // Requests the image list asynchronously; OnImagesLoaded finishes the setup (status icon,
        // start label, watchlist choices) once the list arrives.
        this.imagesResult = MessageBus.BeginDispatch(new AsyncCallback(this.OnImagesLoaded), null, UiLayer.GetUIResource, 0, this, null);
        this.itemsBySymbol = new Hashtable();
        this.highlightAll = CredentialStore.LoadToggleTwo();
        this.quoteListView.MouseDown += new MouseEventHandler(this.OnListMouseDown);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.menuStrip = new MenuStrip();
        this.statusMenuItem = new ToolStripMenuItem();
        this.startMenuItem = new ToolStripMenuItem();
        this.quoteListView = new FlickerFreeListView();
        this.watchlistComboBox = new ComboBox();
        this.watchlistLabel = new Label();
        this.backfillMenuItem = new ToolStripMenuItem();
        this.menuStrip.SuspendLayout();
        base.SuspendLayout();
        this.menuStrip.Items.AddRange(new ToolStripItem[] { this.statusMenuItem, this.startMenuItem, this.backfillMenuItem });
        this.menuStrip.Location = new Point(0, 0);
        this.menuStrip.Name = StringResources.DecodeString(-1158666231);
        this.menuStrip.Size = new Size(0x18f, 0x18);
        this.menuStrip.TabIndex = 0;
        this.menuStrip.Text = StringResources.DecodeString(-1158666231);
        this.statusMenuItem.Name = StringResources.DecodeString(-1158593955);
        this.statusMenuItem.Size = new Size(12, 20);
        this.startMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25f, FontStyle.Bold);
        this.startMenuItem.Name = StringResources.DecodeString(-1158593936);
        this.startMenuItem.Size = new Size(0x30, 20);
        this.startMenuItem.Text = StringResources.DecodeString(-1158580490);
        this.startMenuItem.Click += new EventHandler(this.OnStartClick);
        this.quoteListView.BackColor = Color.FromArgb(0x34, 0x34, 0x34);
        this.quoteListView.Dock = DockStyle.Fill;
        this.quoteListView.ForeColor = Color.White;
        this.quoteListView.Location = new Point(0, 0x18);
        this.quoteListView.Name = StringResources.DecodeString(-1158664991);
        this.quoteListView.Size = new Size(0x18f, 0xbf);
        this.quoteListView.TabIndex = 1;
        this.quoteListView.UseCompatibleStateImageBehavior = false;
        this.quoteListView.View = View.Details;
        this.watchlistComboBox.FormattingEnabled = true;
        this.watchlistComboBox.Location = new Point(230, 2);
        this.watchlistComboBox.Name = StringResources.DecodeString(-1158593664);
        this.watchlistComboBox.Size = new Size(0x66, 0x15);
        this.watchlistComboBox.TabIndex = 2;
        this.watchlistComboBox.SelectedIndexChanged += new EventHandler(this.OnWatchlistChanged);
        this.watchlistLabel.AutoSize = true;
        this.watchlistLabel.BackColor = Color.FromArgb(170, 200, 0xff);
        this.watchlistLabel.Location = new Point(150, 4);
        this.watchlistLabel.Name = StringResources.DecodeString(-1158644897);
        this.watchlistLabel.Size = new Size(0x4c, 13);
        this.watchlistLabel.TabIndex = 3;
        this.watchlistLabel.Text = StringResources.DecodeString(-1158594485);
        this.backfillMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25f, FontStyle.Bold);
        this.backfillMenuItem.Name = StringResources.DecodeString(-1158594414);
        this.backfillMenuItem.Size = new Size(0x3b, 20);
        this.backfillMenuItem.Text = StringResources.DecodeString(-1158645031);
        this.backfillMenuItem.Click += new EventHandler(this.OnBackfillClick);
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.watchlistLabel);
        base.Controls.Add(this.watchlistComboBox);
        base.Controls.Add(this.quoteListView);
        base.Controls.Add(this.menuStrip);
        base.Name = StringResources.DecodeString(-1158646108);
        base.Size = new Size(0x18f, 0xd7);
        this.menuStrip.ResumeLayout(false);
        this.menuStrip.PerformLayout();
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    public override object Dispatch(UiLayer nStandardEventType, int nEventType, object oDataReceived1,
            object oDataReceived2) {
        // Stays null except for GetTickerList, so every other event returns null.
        object obj2 = null;
        Diagnostics.Log(TraceCategory.Default, StringResources.DecodeString(-1158593609), new object[] { nStandardEventType });
        switch (nStandardEventType)
                {
            case UiLayer.TickData:
            {
                ModuleSlot tickData = oDataReceived2 as ModuleSlot;
                if (tickData != null) {
                    this.UpdateQuotes(tickData);
                }
                break;
            }

            // An event type of zero means focus was lost; any other value means it was gained.
            case UiLayer.Focus:
                if (nEventType == 0) {
                    this.hasFocus = false;
                }
                else {
                    this.hasFocus = true;
                }
                break;

            case UiLayer.ConfigChange:
            {
                // Rebuilds the watchlist choices, keeping the previous selection if it is still
                // registered and otherwise falling back to the active name.
                List<string> list = XmlSettingsStore.ListRegisteredNames();
                string str = null;
                bool flag = false;
                if (this.watchlistComboBox.SelectedItem != null) {
                    str = this.watchlistComboBox.SelectedItem.ToString();
                }
                this.watchlistComboBox.Items.Clear();
                foreach (string str2 in list) {
                    if ((str != null) && str.Equals(str2)) {
                        flag = true;
                    }
                    this.watchlistComboBox.Items.Add(str2);
                }
                string str3 = XmlSettingsStore.ReadActiveName();
                if (flag) {
                    this.watchlistComboBox.SelectedItem = str;
                }
                else {
                    this.watchlistComboBox.SelectedItem = str3;
                }
                // Only when the feed is running (the label set by OnStartClick): re-register with
                // the new settings, then clear the rows so fresh ticks rebuild them.
                if (string.Compare(this.startMenuItem.Text, StringResources.DecodeString(-1158593998), true) == 0) {
                    WatchlistService service = WatchlistService.GetInstance();
                    service.RemoveBySymbol(this);
                    this.StartFeed();
                    this.ClearQuotes();
                }

                break;
            }
            case UiLayer.GetTickerList: {
                // The unboxing cast requires a bool payload. True returns only the selected rows
                // and leaves the result null when none are selected; false returns every row.
                if (((bool)oDataReceived2) == true) {
                    if (this.quoteListView.SelectedItems.Count > 0) {
                        List<TickerInfo> list3 = new List<TickerInfo>();
                        foreach (ListViewItem item in this.quoteListView.SelectedItems) {
                            string symbol = item.Text;
                            string exchange = StringResources.DecodeString(-1158587353);
                            // The row text serves as both symbol and name, with a fixed exchange.
                            TickerInfo ticker = new TickerInfo(symbol, symbol, exchange);
                            list3.Add(ticker);
                        }
                        obj2 = list3;
                    }
                }
                else {
                    List<TickerInfo> list2 = new List<TickerInfo>();
                    foreach (ListViewItem item2 in this.quoteListView.Items) {
                        string symbol2 = item2.Text;
                        string exchange2 = StringResources.DecodeString(-1158587353);
                        TickerInfo ticker2 = new TickerInfo(symbol2, symbol2, exchange2);
                        list2.Add(ticker2);
                    }
                    obj2 = list2;
                }
                break;
            }
        }
        Diagnostics.Log(TraceCategory.Default, StringResources.DecodeString(-1158593451), new object[] { nStandardEventType });
        return obj2;
    }

    private void OnListMouseDown(object obj, MouseEventArgs e) {
        // Rebuilt on each right-click so that the backfill entry's enabled state follows the
        // current selection.
        if (e.Button == MouseButtons.Right) {
            ContextMenu menu = new ContextMenu();
            int num = this.quoteListView.SelectedItems.Count;
            MenuItem backfillItem = new MenuItem();
            backfillItem.Text = StringResources.DecodeString(-1158645031);
            if (num <= 0) {
                backfillItem.Enabled = false;
            }
            menu.MenuItems.Add(backfillItem);
            MenuItem item = null;
            string marketKey = StringResources.DecodeString(-1158648712);
            if (string.Compare(StringResources.DecodeString(-1158648712), marketKey, true) == 0) {
                item = new MenuItem();
                item.Text = StringResources.DecodeString(-1158586981);
                item.Click += new EventHandler(this.OnBackfillIntervalClick);
                backfillItem.MenuItems.Add(item);
                item = new MenuItem();
                item.Text = StringResources.DecodeString(-1158586993);
                item.Click += new EventHandler(this.OnBackfillIntervalClick);
                backfillItem.MenuItems.Add(item);
            }
            this.ContextMenu = menu;
        }
    }

    /// <summary>
    /// Maps the clicked entry's text to a backfill interval of 1 or 5; any other text gives 0, and
    /// then nothing is sent.
    /// </summary>
    private void OnBackfillIntervalClick(object obj, EventArgs e) {
        MenuItem item = obj as MenuItem;
        if (item != null) {
            int nIntervalOverride = 0;
            string text = item.Text;
            if (text == StringResources.DecodeString(-1158586981)) {
                nIntervalOverride = 1;
            }
            else if (text == StringResources.DecodeString(-1158586993)) {
                nIntervalOverride = 5;
            }
            if ((nIntervalOverride > 0)) {
                // One request per selected row: the payload holds the ticker, the value 60 as uint
                // and null, the interval goes in as the event type, and no callback is given.
                foreach (ListViewItem item2 in this.quoteListView.SelectedItems) {
                    object[] oLevels = new object[3];
                    TickerInfo ticker = new TickerInfo();
                    ticker.SetExchange(item2.Text);
                    ticker.SetDescription(StringResources.DecodeString(-1158647274));
                    oLevels[0] = ticker;
                    oLevels[1] = (uint)60;
                    oLevels[2] = null;
                    MessageBus.BeginDispatch(null, null, UiLayer.Backfill_Int, nIntervalOverride, this, oLevels);
                }
            }
        }
    }

    /// <summary>
    /// Runs on the bus callback thread, so the UI work is re-invoked on the form's thread; nothing
    /// happens if the result is null or not an ImageList.
    /// </summary>
    private void OnImagesLoaded(IAsyncResult ar) {
        Thread.Sleep(100);
        if (ar.IsCompleted && (this.imagesResult.GetResult() != null)) {
            if (base.InvokeRequired) {
                ImagesLoadedCallback method = new ImagesLoadedCallback(this.OnImagesLoaded);
                this.Invoke(method, new object[] { ar });
            }
            else {
                ImageList list;
                if (((list = this.imagesResult.GetResult() as ImageList) != null)) {
                    // Index 3 is the same icon OnStartClick shows when stopping, and the start
                    // label matches the one set in InitializeComponent.
                    this.statusMenuItem.Image = list.Images[3];
                    this.startMenuItem.Text = StringResources.DecodeString(-1158580490);
                    List<string> list2 = XmlSettingsStore.ListRegisteredNames();
                    this.watchlistComboBox.Items.Clear();
                    foreach (string str in list2) {
                        this.watchlistComboBox.Items.Add(str);
                    }
                    string str2 = XmlSettingsStore.ReadActiveName();
                    this.watchlistComboBox.SelectedItem = str2;
                }
            }
        }
    }

    /// <summary>
    /// Registers the selected watchlist's symbols with WatchlistService in batches. It needs a
    /// selection; without one, only a message box is shown.
    /// </summary>
    private void StartFeed() {
        string nReason = null;
        WatchlistService instance = WatchlistService.GetInstance();
        int num = ConfigStore.GetIntervalMinutes();
        List<string> list = null;
        string str2 = StringResources.DecodeString(-1158593414);
        if ((this.watchlistComboBox.SelectedItem == null)) {
            MessageBox.Show(StringResources.DecodeString(-1158593322), StringResources.DecodeString(-1158658861));
        }
        else {
            nReason = this.watchlistComboBox.SelectedItem.ToString();
            if (string.IsNullOrEmpty(nReason)) {
                nReason = XmlSettingsStore.ReadActiveName();
            }
            list = XmlSettingsStore.ReadNamedList(nReason);
            // Drops any earlier registration for this form before the new batches are added.
            instance.RemoveBySymbol(this);
            ScanResult nTicker = null;
            string nTickerList = null;
            AccountInfo rInfo = null;
            // Calls the bus again and again, with no delay or limit, until it returns an
            // AccountInfo.
            while (true) {
                if (rInfo != null)
                    break;
                rInfo = (MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null)) as AccountInfo;
            }
            for (int i = 0; i < list.Count; i++) {
                // When registration is not enabled, every symbol is skipped and nothing is
                // registered.
                if (rInfo.GetIsEnabled()) {
                    // Every 186 symbols, the batch built so far is sent and a new one is begun.
                    // For 400 symbols: i = 0 starts a batch, i = 186 and i = 372 each send 186,
                    // and the last 28 go out after the loop.
                    if ((i % 0xba) == 0) {
                        if ((nTicker != null) && (nTickerList != null)) {
                            nTickerList = str2.Replace(StringResources.DecodeString(-1158589483), nTickerList);
                            instance.AddEntry(nTicker, nTickerList, this, num, FetchMode.Realtime);
                            nTickerList = null;
                            nTicker = new ScanResult();
                            nTicker.SetSource(FeedDataType.WorldStockAndForex);
                            nTicker.SetResults(new List<QuoteRecord>());
                        }
                        else {
                            nTicker = new ScanResult();
                            nTicker.SetSource(FeedDataType.WorldStockAndForex);
                            nTicker.SetResults(new List<QuoteRecord>());
                        }
                    }
                    string symbol = list[i];
                    string exchange = StringResources.DecodeString(-1158647274);
                    // Replaces a decoded substring before the symbol is split on '.'.
                    symbol = symbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));
                    string[] parts = symbol.Split(new char[] { '.' });
                    // A symbol with exactly one dot, one of two suffixes (case-insensitive) and a
                    // base longer than 9 characters is cut to its first 9 characters plus a fixed
                    // suffix; a 12-character base keeps 9.
                    if ((parts.Length == 2) && ((string.Compare(parts[1], StringResources.DecodeString(-1158593305), true) == 0) || (string.Compare(parts[1], StringResources.DecodeString(-1158593298), true) == 0))
                            && (parts[0].Length > 9)) {
                        string shortName = parts[0].Substring(0, 9);
                        symbol = shortName + StringResources.DecodeString(-1158675985);
                    }
                    // Builds the batch's joined symbol string, which is later put into the
                    // template str2.
                    if (string.IsNullOrEmpty(nTickerList)) {
                        nTickerList = symbol;
                    }
                    else {
                        nTickerList = nTickerList + StringResources.DecodeString(-1158663210) + symbol;
                    }
                    QuoteRecord item = new QuoteRecord();
                    // The row name is the upper-cased symbol mapped for display; UpdateQuotes
                    // finds rows by this name.
                    item.SetName(SymbolLookup.MapToDisplay(symbol.ToUpper()));
                    item.SetCode(exchange);
                    nTicker.GetResults().Add(item);
                }
            }
            // Sends the last, partial batch; this is skipped when no symbol was added.
            if ((nTicker != null) && (nTicker.GetResults().Count > 0)) {
                nTickerList = str2.Replace(StringResources.DecodeString(-1158589483), nTickerList);
                instance.AddEntry(nTicker, nTickerList, this, num, FetchMode.Realtime);
            }
        }
    }

    /// <summary>
    /// Ignored while the form lacks focus; otherwise the call is moved to the list's thread.
    /// </summary>
    private void UpdateQuotes(ModuleSlot tickData) {
        if (this.hasFocus) {
            if (this.quoteListView.InvokeRequired) {
                QuoteUpdateCallback method = new QuoteUpdateCallback(this.UpdateQuotes);
                this.quoteListView.Invoke(method, new object[] { tickData });
            }
            else {
                // TryEnter: if ClearQuotes holds the lock, this tick batch is dropped rather than
                // waited for.
                if ((Monitor.TryEnter(this))) {
                    try {
                        foreach (QuoteRecord quote in tickData.GetModule().GetResults()) {
                            ListViewItem item = null;
                            // Unknown name: add a row with the formatted close price, delta and
                            // timestamp; per-subitem styling is turned on so price colors show.
                            if ((this.itemsBySymbol[quote.GetName()] == null)) {
                                string[] items = new string[] { quote.GetName(), quote.GetClosePrice().ToString(StringResources.DecodeString(-1158674402)), quote.GetDelta().ToString(), quote.GetTimestamp().ToString() };
                                item = new ListViewItem(items);
                                this.quoteListView.Items.Add(item);
                                this.itemsBySymbol[quote.GetName()] = item;
                                item.UseItemStyleForSubItems = false;
                                continue;
                            }
                            item = this.itemsBySymbol[quote.GetName()] as ListViewItem;
                            ListViewItem.ListViewSubItem item2 = item.SubItems[1];
                            ListViewItem.ListViewSubItem item3 = item.SubItems[3];
                            item3.Text = quote.GetTimestamp().ToString();
                            // Only an existing row with a price change, a non-zero delta, or
                            // highlightAll set is compared further.
                            if (((quote.GetCurrentPrice() != quote.GetPreviousPrice()) || ((quote.GetDelta() != 0f) || this.highlightAll))) {
                                string str;
                                decimal num;
                                decimal num2;
                                if (((str = item2.Text) != null)) {
                                    if (decimal.TryParse(str, out num2) ) {
                                        // The shown price equals the close rounded to 2 places, so
                                        // there is no move; a non-zero delta resets the highlight
                                        // to the list background and refreshes the delta.
                                        if (num2 == Math.Round((decimal)((float)(quote.GetClosePrice())), 2)) {
                                            if ((quote.GetDelta() != 0f)) {
                                                item2.BackColor = Color.FromArgb(0x34, 0x34, 0x34);
                                                item2 = item.SubItems[2];
                                                item2.Text = quote.GetDelta().ToString();
                                            }
                                            continue;
                                        }
                                        num = Math.Round((decimal)((float)(quote.GetClosePrice())), 2);
                                        // Equality was handled above, so this branch means a drop:
                                        // with 10.50 shown and a new close of 10.40 the cell turns
                                        // red; a rise turns it dark green.
                                        if ((num <= num2)) {
                                            item2.BackColor = Color.Red;
                                            item2.Text = num.ToString(StringResources.DecodeString(-1158674402));
                                            item2 = item.SubItems[2];
                                            item2.Text = quote.GetDelta().ToString();
                                            continue;
                                        }
                                        item2.BackColor = Color.DarkGreen;
                                        item2.Text = num.ToString(StringResources.DecodeString(-1158674402));
                                        item2 = item.SubItems[2];
                                        item2.Text = quote.GetDelta().ToString();
                                        continue;
                                    }
                                    // Price text that can't be parsed gets a black foreground and
                                    // is otherwise left as it is.
                                    item2.ForeColor = Color.Black;
                                    continue;

                                }
                                continue;

                            }
                            continue;

                        }
                    }
                    catch (Exception exception) {
                        // Any error ends the rest of the batch; it is logged, and the lock is
                        // released in finally.
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158593387), exception);
                    }
                    finally {
                        Monitor.Exit(this);
                    }
                }
            }
        }
    }

    private void ClearQuotes() {
        // Refreshes highlightAll on each call, including the marshalled one.
        this.highlightAll = CredentialStore.LoadToggleTwo();
        if (this.quoteListView.InvokeRequired) {
            this.quoteListView.Invoke(new ClearQuotesCallback(this.ClearQuotes));
        }
        else {
            // Same monitor as UpdateQuotes, so within this class rows and the symbol map are not
            // cleared while an update holds the lock.
            lock (this) {
                this.quoteListView.Items.Clear();
                this.itemsBySymbol.Clear();
            }
        }
    }

    /// <summary>
    /// Toggles the feed using the start label as its state; any earlier registration is removed
    /// first in both cases.
    /// </summary>
    private void OnStartClick(object obj, EventArgs ie) {
        WatchlistService instance = WatchlistService.GetInstance();
        instance.RemoveBySymbol(this);
        if (string.Compare(this.startMenuItem.Text, StringResources.DecodeString(-1158593714), true) == 0) {
            ImageList list = (ImageList)MessageBus.Dispatch(UiLayer.GetUIResource, 0, this, null);
            this.statusMenuItem.Image = list.Images[4];
            // This label is the running state that Dispatch and OnWatchlistChanged test.
            this.startMenuItem.Text = StringResources.DecodeString(-1158593998);
            this.StartFeed();
        }
        else if (string.Compare(this.startMenuItem.Text, StringResources.DecodeString(-1158593670), true) == 0) {
            ImageList list2 = (ImageList)MessageBus.Dispatch(UiLayer.GetUIResource, 0, this, null);
            this.statusMenuItem.Image = list2.Images[3];
            this.startMenuItem.Text = StringResources.DecodeString(-1158580490);
            instance.RemoveBySymbol(this);
        }
    }

    private void OnWatchlistChanged(object obj, EventArgs e) {
        // Restarts with the new watchlist only while running; the rows are then cleared.
        if ((string.Compare(this.startMenuItem.Text, StringResources.DecodeString(-1158593998), true) == 0)) {
            WatchlistService instance = WatchlistService.GetInstance();
            instance.RemoveBySymbol(this);
            this.StartFeed();
            this.ClearQuotes();
        }
    }

    /// <summary>
    /// Needs a selection; otherwise it shows a message and no menu.
    /// </summary>
    private void OnBackfillClick(object obj, EventArgs e) {
        ContextMenu menu = new ContextMenu();
        int count = this.quoteListView.SelectedItems.Count;
        if ((count == 0)) {
            MessageBox.Show(StringResources.DecodeString(-1158593689), StringResources.DecodeString(-1158593360));
        }
        else {
            MenuItem item = null;
            string marketKey = StringResources.DecodeString(-1158648712);
            if (string.Compare(StringResources.DecodeString(-1158648712), marketKey, true) == 0) {
                item = new MenuItem();
                item.Text = StringResources.DecodeString(-1158586981);
                item.Click += new EventHandler(this.OnBackfillIntervalClick);
                menu.MenuItems.Add(item);
                item = new MenuItem();
                item.Text = StringResources.DecodeString(-1158586993);
                item.Click += new EventHandler(this.OnBackfillIntervalClick);
                menu.MenuItems.Add(item);
            }
            this.ContextMenu = menu;
            // Shown at (90, 0) in the list view's coordinates.
            menu.Show(this.quoteListView, new Point(90, 0));
        }
    }

    /// <summary>
    /// Delegates used to re-invoke the matching methods on the UI thread.
    /// </summary>
    private delegate void ImagesLoadedCallback(IAsyncResult ar);

    private delegate void ClearQuotesCallback();

    private delegate void QuoteUpdateCallback(ModuleSlot tickData);
}
