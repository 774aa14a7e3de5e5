/*
 * Shows live quotes in a list view with one row per record name, tracks price alerts per symbol,
 * and lets the user change stored options and remove symbols from saved watch lists. Data enters
 * through Dispatch: tick batches go to ProcessTick, which moves to the list's thread, adds a row
 * the first time a name appears and later recolors and rewrites its price cell. Alert commands and
 * dialogs fill _alertLists, and ProcessTick checks it on each record. RefreshQuotes clears the
 * rows and _watchLists together, so the next ticks rebuild them while alerts stay. Menu and
 * context-menu handlers send requests through MessageBus, save settings through CredentialStore
 * and XmlSettingsStore, or rewrite watch lists through ConfigXml.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

internal sealed class QuoteListForm : ClientFormBase
{
    #region Fields

    /// <summary>
    /// Maps a record name to its ListViewItem. Rows are created with that name as their first cell,
    /// so a row's Text equals its key. ProcessTick adds entries and RefreshQuotes clears them
    /// together with the list items.
    /// </summary>
    private Hashtable _watchLists = new Hashtable();
    /// <summary>
    /// Maps a symbol to its PriceAlert. RefreshQuotes does not clear it. An entry is removed when
    /// ProcessTick sees the alert fire, or when the user clears it from the menu or the context
    /// menu.
    /// </summary>
    private Hashtable _alertLists = new Hashtable();
    /// <summary>
    /// When true, ProcessTick rewrites a selected record's row even if its price did not move and
    /// its delta is zero. It is reloaded from CredentialStore in the constructor and on every
    /// RefreshQuotes.
    /// </summary>
    private bool _alwaysUpdate;

    /// <summary>
    /// Set by the Focus command. While it is false, ProcessTick returns at once and the tick batch
    /// is dropped, not queued.
    /// </summary>
    private bool _show = true;

    #endregion

    /// <summary>
    /// Back color given back to a price cell when the price is unchanged but the delta is not zero.
    /// It is captured after the designer sets Navy, and ApplyProductTheme replaces it if it changes
    /// the list color.
    /// </summary>
    private Color defaultColor;
    /// <summary>
    /// Filled on the first tick ProcessTick handles and kept from then on, so the provider check
    /// uses the same account for the rest of the form's life.
    /// </summary>
    private AccountInfo registrationInfo;
    private System.ComponentModel.IContainer components;
    private FlickerFreeListView _lv;
    private MenuStrip _menuStrip;
    private ToolStripMenuItem watchlistToolStripMenuItem;
    private ToolStripMenuItem alertsToolStripMenuItem;
    private ToolStripMenuItem clearAlertsToolStripMenuItem;
    private ToolStripMenuItem refreshToolStripMenuItem;
    private ToolStripMenuItem symbolMappingToolStripMenuItem;
    private ToolStripMenuItem optionsToolStripMenuItem;
    private ToolStripMenuItem displayModeToolStripMenuItem;
    private ToolStripMenuItem displayModeFirstToolStripMenuItem;
    private ToolStripMenuItem displayModeSecondToolStripMenuItem;
    private ToolStripMenuItem exportModeToolStripMenuItem;
    private ToolStripMenuItem exportModeSecondToolStripMenuItem;
    private ToolStripMenuItem exportModeFirstToolStripMenuItem;
    private ToolStripMenuItem flatWatchListToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem optionToggleToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem logOffToolStripMenuItem;
    private ToolStripMenuItem divider1ToolStripMenuItem;
    private ToolStripMenuItem divider2ToolStripMenuItem;
    private ToolStripMenuItem divider3ToolStripMenuItem;
    private ToolStripMenuItem divider4ToolStripMenuItem;
    private ToolStripMenuItem divider5ToolStripMenuItem;

    public QuoteListForm()
    {
        this.InitializeComponent();
        // Only three columns are added. Each row built by ProcessTick still has five cells, and
        // the alert code writes the low and high thresholds into cells 3 and 4.
        _lv.Columns.Add(StringResources.DecodeString(-1158667308), 85, HorizontalAlignment.Left);
        _lv.Columns.Add(StringResources.DecodeString(-1158635203), 70, HorizontalAlignment.Right );
        _lv.Columns.Add(StringResources.DecodeString(-1158587343), 70, HorizontalAlignment.Right);
        _lv.MouseDown += new MouseEventHandler (HandleMouseDown);
        _lv.DoubleClick += new System.EventHandler(HandleDoubleClick);
        // Loads the same flag RefreshQuotes reloads, so a changed setting takes effect at the next
        // refresh.
        _alwaysUpdate = CredentialStore.LoadToggleTwo();
        // Builds one drop-down item per stored flat watch list. Every item gets the same Tag,
        // which is how FLATWL_CLICK tells these items from the mode items. The item whose name
        // matches the stored current name, ignoring case, starts checked.
        List<string> flatWatchlists = XmlSettingsStore.ListNames();
        string selectedflat = XmlSettingsStore.ReadCurrentName();
        foreach (string name in flatWatchlists)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Click += new System.EventHandler(this.FLATWL_CLICK);
            item.Text = name;
            item.Tag = StringResources.DecodeString(-1158652623);
            flatWatchListToolStripMenuItem.DropDownItems.Add(item);
            if (string.Compare(selectedflat, name, true) == 0)
            {
                item.Checked = true;
            }
        }
        string displayMode = CredentialStore.LoadTextTwo();
        String exportMode = CredentialStore.LoadTextOne();
        bool toggleOption = CredentialStore.LoadToggleFive();
        {
            // The stored mode is upper-cased and compared with the same two values FLATWL_CLICK
            // compares menu texts with. If neither matches, an error is logged and both items stay
            // unchecked.
            String upperDisplayMode = displayMode.ToUpper();
            if (upperDisplayMode == StringResources.DecodeString(-1158587353))
            {
                displayModeFirstToolStripMenuItem.Checked = true;
                displayModeSecondToolStripMenuItem.Checked = false;
            }
            else if (upperDisplayMode == StringResources.DecodeString(-1158587181))
            {
                displayModeFirstToolStripMenuItem.Checked = false;
                displayModeSecondToolStripMenuItem.Checked = true;
            }
            else
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158587170), new object[0]);
            }
            // Export mode follows the same scheme with the same two values, but it sets the export
            // pair of items.
            String upperExportMode = exportMode.ToUpper();
            if (upperExportMode == StringResources.DecodeString(-1158587353))
            {
                exportModeSecondToolStripMenuItem.Checked = false;
                exportModeFirstToolStripMenuItem.Checked = true;
            }
            else if (upperExportMode == StringResources.DecodeString(-1158587181))
            {
                exportModeSecondToolStripMenuItem.Checked = true;
                exportModeFirstToolStripMenuItem.Checked = false;
            }
            else
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158587147), new object[0]);
            }
            if (toggleOption)
                optionToggleToolStripMenuItem.Checked = true;
            else
                optionToggleToolStripMenuItem.Checked = false;
            // Taken after InitializeComponent so it holds the designer's color. ApplyProductTheme
            // runs afterward and may overwrite it.
            defaultColor = _lv.BackColor;
            // The menu strip starts hidden. Its items are wired in InitializeComponent.
            _menuStrip.Visible = false;
            // Tiles the logo image behind the rows only when LicenseManager returns one.
            Image backImage = LicenseManager.LoadLogoImage();
            if (backImage != null)
            {
                _lv.BackgroundImage = backImage;
                _lv.BackgroundImageTiled = true;
            }
            ApplyProductTheme();
        }
    }


    /// <summary>
    /// Routes one bus command. The meaning of value and data depends on the command, and only
    /// GetTickerList returns anything other than null.
    /// </summary>
    public override object Dispatch(UiLayer command, int value, object sender, object data)
    {
        object result = null;

        switch (command)
        {
            case UiLayer.TickData:
                ProcessTick(data as ScanResult);
                break;

            case UiLayer.BackfillDialog:
                ShowWatchlistDialog(value);
                break;

            case UiLayer.Focus:
                // A zero value turns off tick processing. Any other value turns it back on.
                if (value == 0)
                    this._show = false;
                else
                    this._show = true;
                break;

            case UiLayer.Refresh:
                RefreshQuotes();
                break;

            // Expects an object array of exactly three items: symbol, label and a boxed float.
            // Unboxing with (float) throws if the third item is boxed as any other type, such as a
            // double.
            case UiLayer.SetAllert:
                object[] args = data as object[];
                if (args != null)
                {
                    if (args.Length == 3)
                    {
                        string symbol = args[0] as string;
                        string label = args[1] as string;
                        float condition = (float)args[2];

                        ShowAlertDialog(symbol, label, condition);
                    }
                }
                break;

            case UiLayer.ContinueAlert:
                // Needs four items, and the last two must be boxed floats. Other shapes are logged
                // and ignored.
                object[] continuedata = data as object[];
                if (continuedata == null || continuedata.Length != 4)
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158587241), new object[0]);
                else
                {
                    string symbol = continuedata[0] as string;
                    string label = continuedata[1] as string;
                    float con1 = (float)continuedata[2];
                    float con2 = (float)continuedata[3];
                    ContinueAlert(symbol, label, con1, con2);
                }
                break;
            case UiLayer.GetTickerList:
                // Data must be a boxed bool. When called off the list's thread, Invoke runs
                // GetTickerList on that thread and blocks until its list comes back.
                bool moredetails = (bool)data;
                if (_lv.InvokeRequired)
                {
                    result = _lv.Invoke(new GetSelectedDelegate(GetTickerList), new object[] { moredetails });
                }
                else
                {
                    result = GetTickerList(moredetails);
                }
                break;
            case UiLayer.Selected:
                break;
        }

        return result;
    }

    /// <summary>
    /// Builds TickerInfo entries from rows: selected rows only when moredetails is true, otherwise
    /// every row. For example, a row with text "ABC" and tag "X" becomes TickerInfo("ABC", "ABC",
    /// "X"). The tag is the record code ProcessTick stored. With moredetails true and nothing
    /// selected, the list is empty.
    /// </summary>
    private List<TickerInfo> GetTickerList(bool moredetails)
    {
        List<TickerInfo> retlist = new List<TickerInfo>();
        if (moredetails)
        {
            if (_lv.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in _lv.SelectedItems)
                {
                    string ticker = item.Text;
                    string symbol = item.Tag.ToString();
                    TickerInfo cdp = new TickerInfo(ticker, ticker, symbol);
                    retlist.Add(cdp);
                }
            }
        }
        else
        {
            foreach (ListViewItem item in _lv.Items)
            {
                string ticker = item.Text;
                string symbol = item.Tag.ToString();
                TickerInfo cdp = new TickerInfo(ticker, ticker, symbol);
                retlist.Add(cdp);
            }
        }
        return retlist;
    }

    private void ShowWatchlistDialog(int index)
    {
      // The dialog is modal, so when this runs through Invoke from another thread, that thread
      // waits until the dialog closes.
      if (!this.InvokeRequired)
      {
        new TickerListForm(index).ShowDialog();
      }
      else
      {
        this.Invoke(new ShowDialogDelegate(this.ShowWatchlistDialog), index);
      }
    }

    private void ApplyProductTheme()
    {
        // Only when ProductCode is 84 does the list turn black. defaultColor is updated too, so
        // cells reset by ProcessTick match the new background.
        if (LicenseManager.ProductCode == 84)
        {
            _lv.BackColor = Color.Black;
            defaultColor = _lv.BackColor;
        }
    }

    /// <summary>
    /// Opens the alert dialog of the first selected row: its symbol, its code and the price in its
    /// price cell, read as ProcessTick reads that cell.
    /// </summary>
    private void HandleDoubleClick(object sender, EventArgs e)
    {
        if (_lv.SelectedItems.Count == 0)
            return;
        ListViewItem item = _lv.SelectedItems[0];
        decimal price;
        // If the cell text does not parse, price stays 0, and ShowAlertDialog then logs an error
        // and returns without opening the dialog.
        decimal.TryParse(item.SubItems[1].Text, out price);
        ShowAlertDialog(item.Text, item.Tag.ToString(), (float)price);
    }

    /// <summary>
    /// Rebuilds the context menu on every right press and assigns it to the form. The enabled state
    /// of each item therefore follows the selection count at that moment. HandleMoreClick and
    /// QuoteConfigClick later pick the action by comparing the clicked item's text.
    /// </summary>
    private void HandleMouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Right) return;
        ContextMenu menu = new ContextMenu();
        int selectedCount = _lv.SelectedItems.Count;

        MenuItem dwn = new MenuItem();
        dwn = new MenuItem();
        dwn.Text = StringResources.DecodeString(-1158587204);
        dwn.Click += this.HandleMoreClick;
        // The first item needs a selection, since ShowDetailQuote sends the selected row texts.
        if (selectedCount <= 0)
            dwn.Enabled = false;
        menu.MenuItems.Add(dwn);

        MenuItem mi2 = new MenuItem();
        mi2.Text = StringResources.DecodeString(-1158645031);
        if (selectedCount <= 0)
            mi2.Enabled = false;
        menu.MenuItems.Add(mi2);
        CredentialStore.LoadTextOne();

        // These ten texts are the lookup keys QuoteConfigClick maps to indexes 2 through 11. Keys
        // 0 and 1 in that lookup are not offered here.
        MenuItem viewItem1 = new MenuItem();
        viewItem1.Text = StringResources.DecodeString(-1158587053);
        viewItem1.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem1);

        MenuItem viewItem2 = new MenuItem();
        viewItem2.Text = StringResources.DecodeString(-1158587041);
        viewItem2.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem2);

        MenuItem viewItem3 = new MenuItem();
        viewItem3.Text = StringResources.DecodeString(-1158587062);
        viewItem3.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem3);

        MenuItem viewItem4 = new MenuItem();
        viewItem4.Text = StringResources.DecodeString(-1158587019);
        viewItem4.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem4);

        MenuItem viewItem5 = new MenuItem();
        viewItem5.Text = StringResources.DecodeString(-1158587040);
        viewItem5.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem5);

        MenuItem viewItem6 = new MenuItem();
        viewItem6.Text = StringResources.DecodeString(-1158587118);
        viewItem6.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem6);

        MenuItem viewItem7 = new MenuItem();
        viewItem7.Text = StringResources.DecodeString(-1158587108);
        viewItem7.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem7);

        MenuItem viewItem8 = new MenuItem();
        viewItem8.Text = StringResources.DecodeString(-1158587122);
        viewItem8.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem8);

        MenuItem viewItem9 = new MenuItem();
        viewItem9.Text = StringResources.DecodeString(-1158587080);
        viewItem9.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem9);

        MenuItem viewItem10 = new MenuItem();
        viewItem10.Text = StringResources.DecodeString(-1158587094);
        viewItem10.Click += QuoteConfigClick;
        mi2.MenuItems.Add(viewItem10);

        // The refresh item stays enabled even with nothing selected, because RefreshQuotes does
        // not use the selection.
        dwn = new MenuItem();
        dwn.Text = StringResources.DecodeString(-1158586917);
        dwn.Click += this.HandleMoreClick;
        menu.MenuItems.Add(dwn);

        MenuItem texportMI = new MenuItem();
        texportMI.Text = StringResources.DecodeString(-1158645966);
        texportMI.Click += this.HandleMoreClick;
        if (selectedCount <= 0)
            texportMI.Enabled = false;
        menu.MenuItems.Add(texportMI);

        this.ContextMenu = menu;
    }

    /// <summary>
    /// Chooses an action by comparing the sender's text with decoded strings. Senders that are not
    /// MenuItems, and texts that match no branch, do nothing.
    /// </summary>
    private void HandleMoreClick(object sender, EventArgs e)
    {
      MenuItem menu = sender as MenuItem;

      if (menu == null)
        return;

      string text = menu.Text;

      if (text == StringResources.DecodeString(-1158586917))
      {
        this.RefreshQuotes();
      }
      else if (text == StringResources.DecodeString(-1158645966))
      {
        this.SaveWatches();
      }
      else if (text == StringResources.DecodeString(-1158586937))
      {
        this.HandleDoubleClick(sender, e);
      }
      else if (text == StringResources.DecodeString(-1158587204))
      {
        this.ShowDetailQuote();
      }
      else if (text == StringResources.DecodeString(-1158586890))
      {
        // Drops the alert of each selected row that has one and blanks its threshold cells. Unlike
        // ClearAlertsHandler, it leaves the row's tooltip alone.
        if (_lv.SelectedItems.Count == 0)
          return;
        foreach (ListViewItem item in _lv.SelectedItems)
        {
          if (_alertLists[item.Text] != null)
          {
            _alertLists.Remove(item.Text);
            item.SubItems[3].Text = string.Empty;
            item.SubItems[4].Text = string.Empty;
          }
        }
      }
      else if (text == StringResources.DecodeString(-1158586901))
      {
        // Joins the selected row texts with a decoded separator, in selection order: rows A and B
        // give A, separator, B. With nothing selected, symlist stays null and the clipboard is not
        // touched.
        string symlist = null;
        foreach (ListViewItem item in _lv.SelectedItems)
        {
          if (symlist == null)
          {
            symlist = item.Text;
          }
          else
          {
            symlist += StringResources.DecodeString(-1158652114) + item.Text;
          }
        }
        if (!string.IsNullOrEmpty(symlist))
        {
          Clipboard.SetText(symlist);
        }
      }
    }


    /// <summary>
    /// Sends the selected row texts to the bus as the SymbolMapping command. With no selection the
    /// list is sent empty.
    /// </summary>
    private void ShowDetailQuote()
    {
        List<string> symlist = new List<string>();
        foreach (ListViewItem item in _lv.SelectedItems)
        {
            symlist.Add(item.Text);
        }
        MessageBus.Dispatch(UiLayer.SymbolMapping, -1, this, symlist);
    }

    /// <summary>
    /// Turns the clicked item's text into a backfill interval and asks for backfill of every
    /// selected row. The text-to-index lookup is built once, on first use, and stored in the shared
    /// CodeLookups.TenthLookup. Every later call reuses it.
    /// </summary>
    private void QuoteConfigClick(object sender, EventArgs e)
    {
        MenuItem menu = sender as MenuItem;
        if (menu == null)
            return;
        int interval = -1;
        if (CodeLookups.TenthLookup == null)
        {
            Dictionary<string, int> dict = new Dictionary<string, int>(12);
            dict.Add(StringResources.DecodeString(-1158586981), 0);
            dict.Add(StringResources.DecodeString(-1158586993), 1);
            dict.Add(StringResources.DecodeString(-1158587053), 2);
            dict.Add(StringResources.DecodeString(-1158587041), 3);
            dict.Add(StringResources.DecodeString(-1158587062), 4);
            dict.Add(StringResources.DecodeString(-1158587019), 5);
            dict.Add(StringResources.DecodeString(-1158587040), 6);
            dict.Add(StringResources.DecodeString(-1158587118), 7);
            dict.Add(StringResources.DecodeString(-1158587108), 8);
            dict.Add(StringResources.DecodeString(-1158587122), 9);
            dict.Add(StringResources.DecodeString(-1158587080), 10);
            dict.Add(StringResources.DecodeString(-1158587094), 11);
            CodeLookups.TenthLookup = dict;
        }
        int val;
        if (menu.Text != null && CodeLookups.TenthLookup.TryGetValue(menu.Text, out val))
        {
            // The index picks the interval. For example, index 5 gives 7 and index 11 gives 120. A
            // text missing from the lookup is logged, interval stays -1, and the method returns.
            switch (val)
            {
                case 0:
                    interval = 1;
                    break;
                case 1:
                    interval = 5;
                    break;
                case 2:
                    interval = 1;
                    break;
                case 3:
                    interval = 3;
                    break;
                case 4:
                    interval = 5;
                    break;
                case 5:
                    interval = 7;
                    break;
                case 6:
                    interval = 15;
                    break;
                case 7:
                    interval = 20;
                    break;
                case 8:
                    interval = 30;
                    break;
                case 9:
                    interval = 45;
                    break;
                case 10:
                    interval = 60;
                    break;
                case 11:
                    interval = 120;
                    break;
            }
        }
        else
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158586974) + menu.Text, new object[0]);
        }
        if (interval <= 0) return;

        AccountInfo regInfo;

        object regObj;

        // Keeps asking the bus until it returns an AccountInfo. Until then the calling thread is
        // blocked.
        do
        {
            regObj = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
            regInfo = regObj as AccountInfo;

        } while (regInfo == null);

        // Trial accounts are capped at 15 with a message, so index 9 (45) becomes 15. Other
        // accounts get an OK/Cancel prompt only above 60, which among the listed values means 120,
        // and Cancel stops the request.
        if ((regInfo.GetProvider() & DataProvider.Trial) == DataProvider.Trial)
        {
            if (interval > 15)
            {
                MessageBox.Show(StringResources.DecodeString(-1158636206), StringResources.DecodeString(-1158675525));
                interval = 15;
            }
        }
        else
        {
            if (interval > 60)
            {
                DialogResult st = MessageBox.Show(this, StringResources.DecodeString(-1158636183), StringResources.DecodeString(-1158636232), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (st == DialogResult.Cancel)
                    return;
            }
        }


        // Sends one asynchronous backfill request per selected row. The TickerInfo carries the row
        // text as exchange and the row tag as description, followed by an unsigned 60 and null.
        // With no selection, nothing is sent.
        foreach (ListViewItem item in _lv.SelectedItems)
        {
            object[] args = new object[3];
            TickerInfo def = new TickerInfo();
            def.SetExchange(item.Text);
            def.SetDescription(item.Tag.ToString());
            args[0] = def;
            args[1] = 60u;
            args[2] = null;
            MessageBus.BeginDispatch(null, null, UiLayer.Backfill_Int, interval, this, args);
        }
    }

    /// <summary>
    /// Applies one tick batch to the rows. Calls from other threads are passed to the list's thread
    /// through Invoke. The image list and registration info are fetched lazily the first time they
    /// are needed.
    /// </summary>
    private void ProcessTick(ScanResult result)
    {
        if (!this._show) return;
        if (this._lv.InvokeRequired)
        {
            this._lv.Invoke(new UpdateQuotesDelegate(ProcessTick), result);
        }
        else
        {
            if( _lv.SmallImageList == null )
              _lv.SmallImageList = (ImageList)MessageBus.Dispatch(UiLayer.GetUIResource, 0, this, null);
            if (registrationInfo == null)
            {
                object regObj;
                do
                {
                    regObj = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
                    registrationInfo = regObj as AccountInfo;
                }
                while (registrationInfo == null);
            }
            // TryEnter does not wait. If another thread holds the form's monitor, for example
            // RefreshQuotes' lock, this whole batch is skipped rather than delayed.
            if (Monitor.TryEnter(this))
            {
                try
                {
                    foreach (QuoteRecord info in result.GetResults())
                    {
                        // Codes are compared ignoring case. One match selects four-decimal
                        // rounding, the other five, and any other code two, with a matching format
                        // string for each.
                        bool isfourdecimals = string.Compare(info.GetCode(), StringResources.DecodeString(-1158656139), true) == 0;
                        bool isoptions = string.Compare(info.GetCode(), StringResources.DecodeString(-1158647190), true) == 0;
                        info.GetDelta();
                        // For Combo providers, a record is skipped entirely, alert check included,
                        // unless its current, high, open and low prices are all above zero. For
                        // example, an open price of 0 skips it. Records from other providers are
                        // always processed.
                        if ((registrationInfo.GetProvider() & DataProvider.Combo) != DataProvider.Combo || (!(info.GetCurrentPrice() <= 0f) && !(info.GetHighPrice() <= 0f) && !(info.GetOpenPrice() <= 0f) && !(info.GetLowPrice() <= 0f)))
                        {
                            // Alerts are checked against the close price. When one fires, it is
                            // removed and the row tooltip is cleared, but the threshold cells 3
                            // and 4 keep their text.
                            if (_alertLists[info.GetName()] != null)
                            {
                                PriceAlert con = _alertLists[info.GetName()] as PriceAlert;
                                if (con.CheckAndAlert(info.GetClosePrice()))
                                {
                                    _alertLists.Remove(info.GetName());
                                    if (_watchLists[info.GetName()] != null)
                                    {
                                        ListViewItem item = _watchLists[info.GetName()] as ListViewItem;
                                        item.ToolTipText = null;
                                    }
                                }
                            }
                            ListViewItem row = null;
                            // The first record for a name creates its row: name, current price as
                            // text, and delta. Cells 3 and 4 are left empty. The tag stores the
                            // code, and UseItemStyleForSubItems is set to false so the price cell
                            // can carry its own colors.
                            if (_watchLists[info.GetName()] == null)
                            {
                                string[] columns = new string[5];
                                columns[0] = info.GetName();
                                if (isfourdecimals)
                                {
                                    columns[1] = info.GetCurrentPrice().ToString(StringResources.DecodeString(-1158586790));
                                }
                                else if (isoptions)
                                {
                                    columns[1] = info.GetCurrentPrice().ToString(StringResources.DecodeString(-1158586815));
                                }
                                else
                                    columns[1] = info.GetCurrentPrice().ToString(StringResources.DecodeString(-1158674402));
                                columns[2] = info.GetDelta().ToString();
                                row = new ListViewItem(columns);
                                _lv.Items.Add(row);
                                _watchLists[info.GetName()] = row;
                                row.Tag = info.GetCode().ToString();
                                row.UseItemStyleForSubItems = false;
                            }
                            else if (info.IsSelected())
                            {
                                if (info.GetCurrentPrice() != info.GetPreviousPrice() || info.GetDelta() != 0f || _alwaysUpdate)
                                {
                                    row = _watchLists[info.GetName()] as ListViewItem;
                                    ListViewItem.ListViewSubItem iop1 = row.SubItems[1];
                                    string oldText = iop1.Text;
                                    decimal res;
                                    decimal newprice;
                                    // The new value comes from the close price, even though the
                                    // row was first filled from the current price. It is rounded
                                    // to the record's decimal places and compared with the parsed
                                    // cell text. With a cell of 10.25, a close of 10.254 rounds
                                    // equal, so only the delta updates if it is not zero. A close
                                    // of 10.26 paints the cell green and rewrites it.
                                    if (isfourdecimals)
                                        newprice = decimal.Round((decimal)info.GetClosePrice(), 4);
                                    else if (isoptions)
                                        newprice = decimal.Round((decimal)info.GetClosePrice(), 5);
                                    else
                                        newprice = decimal.Round((decimal)info.GetClosePrice(), 2);
                                    // Parsing uses the current culture. If the cell text does not
                                    // parse, only the fore color is set and the text stays as it
                                    // was.
                                    if (decimal.TryParse(oldText, out res))
                                    {
                                        if (res == newprice)
                                        {
                                            if (info.GetDelta() != 0f)
                                            {
                                                iop1.BackColor = defaultColor;
                                                ListViewItem.ListViewSubItem iop2 = row.SubItems[2];
                                                iop2.Text = info.GetDelta().ToString();
                                            }
                                        }
                                        else if (newprice > res)
                                        {
                                            iop1.BackColor = Color.DarkGreen;
                                            if (isfourdecimals)
                                            {
                                                iop1.Text = newprice.ToString(StringResources.DecodeString(-1158586790));
                                            }
                                            else if (isoptions)
                                            {
                                                iop1.Text = newprice.ToString(StringResources.DecodeString(-1158586815));
                                            }
                                            else
                                                iop1.Text = newprice.ToString(StringResources.DecodeString(-1158674402));
                                            ListViewItem.ListViewSubItem iop3 = row.SubItems[2];
                                            iop3.Text = info.GetDelta().ToString();
                                        }
                                        else
                                        {
                                            iop1.BackColor = Color.Red;
                                            if (isfourdecimals)
                                            {
                                                iop1.Text = newprice.ToString(StringResources.DecodeString(-1158586790));
                                            }
                                            else if (isoptions)
                                            {
                                                iop1.Text = newprice.ToString(StringResources.DecodeString(-1158586815));
                                            }
                                            else
                                                iop1.Text = newprice.ToString(StringResources.DecodeString(-1158674402));
                                            ListViewItem.ListViewSubItem iop4 = row.SubItems[2];
                                            iop4.Text = info.GetDelta().ToString();
                                        }
                                    }
                                    else
                                    {
                                        iop1.ForeColor = Color.Black;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Diagnostics.LogMessageException(StringResources.DecodeString(-1158586808), ex);
                }
                finally
                {
                    // Released in finally so an exception in the loop, which has already been
                    // logged, cannot leave the monitor held.
                    Monitor.Exit(this);
                }
            }
        }
    }

    private void RefreshQuotes()
    {
      // Reloads the setting before the thread check as well, so a call from another thread reads
      // it twice: once here and once in the invoked call.
      _alwaysUpdate = CredentialStore.LoadToggleTwo();
      if (this._lv.InvokeRequired)
      {
        this._lv.Invoke(new RefreshDelegate(RefreshQuotes));
        return;
      }
      // Clears the rows and the name map under one lock so ProcessTick cannot see a map that
      // points at removed rows. Alerts remain, and rows rebuilt later do not show their thresholds
      // again.
      lock (this)
      {
        this._lv.Items.Clear();
        this._watchLists.Clear();
      }
    }

    /// <summary>
    /// Removes the selected symbols from saved watch lists. Index and futures products use a flat
    /// list for a single segment, and all other products use the per-segment lists.
    /// </summary>
    private void SaveWatches()
    {
        if (LicenseManager.IsIndexProduct())
        {
            SaveFlatWatchList(ExchangeSegment.ComboType2);
            return;
        }
        if (LicenseManager.IsFuturesProduct())
        {
            SaveFlatWatchList(ExchangeSegment.Combo);
            return;
        }
        SaveWatchListUnstructured();
    }

    /// <summary>
    /// Only removes symbols found as keys of the segment's default map. If none are found, the
    /// method returns without saving. Otherwise the remaining pairs are rewritten as value,
    /// separator, key, for example {"ABC": v} gives v + separator + "ABC". It then announces the
    /// change and refreshes. An empty name, a null map or an empty map leaves everything as it is.
    /// </summary>
    private void SaveFlatWatchList(ExchangeSegment segment)
    {
        string name = ConfigXml.GetDefaultEntry(segment);
        if (string.IsNullOrEmpty(name))
            return;
        Dictionary<string, string> watchDict = (segment == ExchangeSegment.Combo) ? ConfigXml.BuildComboMap(name) : ConfigXml.BuildComboType2Map(name);
        if (watchDict != null)
        {
            if (watchDict.Count == 0)
                return;
            if (_lv.SelectedItems.Count == 0)
                return;
            int removed = 0;
            foreach (ListViewItem item in _lv.SelectedItems)
            {
                if (watchDict.ContainsKey(item.Text))
                {
                    watchDict.Remove(item.Text);
                    removed++;
                }
            }
            if (removed == 0)
                return;
            List<string> entries = new List<string>();
            foreach (string key in watchDict.Keys)
            {
                string entry = watchDict[key] + StringResources.DecodeString(-1158650266) + key;
                entries.Add(entry);
            }
            ConfigXml.SaveList(segment, entries);
            MessageBus.Dispatch(UiLayer.WatchlistChanged, -1, this, null);
            RefreshQuotes();
        }
    }

    /// <summary>
    /// Visits six segments in a fixed order. For each segment with a default file, it removes the
    /// selected symbols and saves the list only if it changed. List.Remove drops only the first
    /// copy of a symbol, so a duplicate stays. ConfigChange and a refresh follow only if at least
    /// one symbol was removed.
    /// </summary>
    private void SaveWatchListUnstructured()
    {
        if (_lv.SelectedItems.Count == 0)
            return;
        List<ExchangeSegment> segments = new List<ExchangeSegment>();
        segments.Add(ExchangeSegment.COMMODITY);
        segments.Add(ExchangeSegment.FNO);
        segments.Add(ExchangeSegment.NCDEX);
        segments.Add(ExchangeSegment.CD);
        segments.Add(ExchangeSegment.EQUITY);
        segments.Add(ExchangeSegment.FX);
        int removed = 0;
        List<string> selectedSymbols = new List<string>();

        foreach (ListViewItem item in _lv.SelectedItems)
        {
            selectedSymbols.Add(item.Text);
        }

        foreach (ExchangeSegment segment in segments)
        {
            int removedInSegment = 0;
            string filename = ConfigXml.GetDefaultEntry(segment);
            if (!string.IsNullOrEmpty(filename))
            {
                List<string> symbols = ConfigXml.LoadList(segment, filename);
                foreach (string symbol in selectedSymbols)
                {
                    if (symbols.Contains(symbol))
                    {
                        symbols.Remove(symbol);
                        removedInSegment++;
                        removed++;
                    }
                }
                if (removedInSegment > 0)
                    ConfigXml.SaveList(segment, symbols);
            }
        }
        if (removed == 0) return;
        MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
        RefreshQuotes();
    }

    /// <summary>
    /// Rejects an empty symbol or a price of zero or less. An existing alert prefills the dialog
    /// and is edited in place, so it is never added twice. Cancel returns before any setter runs,
    /// which leaves the old thresholds untouched and adds no new alert.
    /// </summary>
    private void ShowAlertDialog(String symbol, String label, float price)
    {
        if (string.IsNullOrEmpty(symbol) || price <= 0.0f)
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158586769), new object[0]);
            return;
        }
        PriceAlert con = null;
        if (_alertLists[symbol] != null)
        {
            con = (PriceAlert)_alertLists[symbol];
        }
        PriceRangeDialog ac = new PriceRangeDialog(symbol, price);
        if (con != null)
        {
            ac.HighValue(con.GetUpperThreshold());
            ac.LowValue(con.GetLowerThreshold());
        }
        else
        {
            con = new PriceAlert();
        }
        if (ac.ShowDialog() == DialogResult.Cancel)
            return;
        float lowValue = ac.LowValue();
        float highValue = ac.HighValue();
        AlertKind mode = ac.GetSelectedMode();
        con.SetSymbol(symbol);
        con.SetLabel(label);
        con.SetThresholds(lowValue, highValue, mode);
        if (_alertLists[con.GetSymbol()] == null)
        {
            _alertLists.Add(con.GetSymbol(), con);
        }
        // The tooltip and threshold cells are written only if the symbol already has a row.
        // Otherwise the alert is stored with nothing shown.
        if (_watchLists[con.GetSymbol()] != null)
        {
            ListViewItem item = _watchLists[con.GetSymbol()] as ListViewItem;
            item.ToolTipText = StringResources.DecodeString(-1158586825) + lowValue.ToString(StringResources.DecodeString(-1158674402)) + StringResources.DecodeString(-1158586820) + highValue.ToString(StringResources.DecodeString(-1158674402));
            item.SubItems[3].Text = lowValue.ToString();
            item.SubItems[4].Text = highValue.ToString();
        }
    }
    /// <summary>
    /// Sets a Range alert without a dialog and without checking a price. The second value becomes
    /// the lower threshold (cell 3) and the first the upper (cell 4), in the same order
    /// SetThresholds receives them in ShowAlertDialog.
    /// </summary>
    private void ContinueAlert(String symbol, String label, float first, float second)
    {
        if (string.IsNullOrEmpty(symbol))
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158586769), new object[0]);
            return;
        }
        PriceAlert con = null;
        if (_alertLists[symbol] != null)
        {
            con = (PriceAlert)_alertLists[symbol];
        }
        if (con == null)
        {
            con = new PriceAlert();
        }
        AlertKind mode = AlertKind.Range;
        con.SetSymbol(symbol);
        con.SetLabel(label);
        con.SetThresholds(second, first, mode);
        if (_alertLists[con.GetSymbol()] == null)
        {
            _alertLists.Add(con.GetSymbol(), con);
        }
        if (_watchLists[con.GetSymbol()] != null)
        {
            ListViewItem item = _watchLists[con.GetSymbol()] as ListViewItem;
            item.ToolTipText = StringResources.DecodeString(-1158586825) + second.ToString(StringResources.DecodeString(-1158674402)) + StringResources.DecodeString(-1158586820) + first.ToString(StringResources.DecodeString(-1158674402));
            item.SubItems[3].Text = second.ToString();
            item.SubItems[4].Text = first.ToString();
        }
    }

    /// <summary>
    /// Opens the watch list dialog modally, without an index, unlike the BackfillDialog command.
    /// </summary>
    private void ShowlWatches_Click(object sender, EventArgs e)
    {
        TickerListForm wl = new TickerListForm();
        wl.ShowDialog();
    }

    /// <summary>
    /// Lets the alerts menu item use HandleDoubleClick, so it acts on the first selected row.
    /// </summary>
    private void HandleDoubleClickHandler(object sender, System.EventArgs e)
    {
        HandleDoubleClick(sender, e);
    }

    /// <summary>
    /// With no selection it only shows a message. Otherwise it removes the alerts of the selected
    /// rows and blanks their threshold cells. Every selected row's tooltip is cleared, even when
    /// that row had no alert.
    /// </summary>
    private void ClearAlertsHandler(object sender, EventArgs e)
    {
        if (_lv.SelectedItems.Count == 0)
        {
            MessageBox.Show(StringResources.DecodeString(-1158586833));
            return;
        }
        string symbol;
        foreach (ListViewItem item in _lv.SelectedItems)
        {
            symbol = item.Text;
            if (_alertLists[symbol] != null)
            {
                _alertLists.Remove(symbol);
                item.SubItems[3].Text = string.Empty;
                item.SubItems[4].Text = string.Empty;
            }

            item.ToolTipText = null;
        }
    }

    private void ForceRefreshHandler(object sender, System.EventArgs e)
    {
        RefreshQuotes();
    }

    private void ShowDetailQuoteHandler(object sender, EventArgs e)
    {
        ShowDetailQuote();
    }

    /// <summary>
    /// Shared click handler for the display and export mode items, the option toggle and the flat
    /// watch list items. An upper-cased text matching one of the constructor's two mode values is
    /// treated as a mode item, and the Tag then decides whether the export or the display setting
    /// is saved. Each branch unchecks the pair of items, checks the clicked one, saves the setting
    /// and announces ConfigChange.
    /// </summary>
    private void FLATWL_CLICK(object sender, EventArgs e)
    {
        ToolStripMenuItem menu = sender as ToolStripMenuItem;
        if (menu == null)
            return;
        string upperText = menu.Text.ToUpper();
        if (upperText == StringResources.DecodeString(-1158587353))
        {
            if (String.Compare(menu.Tag.ToString(), StringResources.DecodeString(-1158586733), true) == 0)
            {
                exportModeSecondToolStripMenuItem.Checked = false;
                exportModeFirstToolStripMenuItem.Checked = false;
                CredentialStore.SaveTextOne(StringResources.DecodeString(-1158648712));
                menu.Checked = true;
                MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
            }
            else if (String.Compare(menu.Tag.ToString(), StringResources.DecodeString(-1158586724), true) == 0)
            {
                displayModeSecondToolStripMenuItem.Checked = false;
                displayModeFirstToolStripMenuItem.Checked = false;
                CredentialStore.SaveTextTwo(StringResources.DecodeString(-1158648712));
                menu.Checked = true;
                MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
            }
        }
        else if (upperText == StringResources.DecodeString(-1158587181))
        {
            if (String.Compare(menu.Tag.ToString(), StringResources.DecodeString(-1158586733), true) == 0)
            {
                exportModeSecondToolStripMenuItem.Checked = false;
                exportModeFirstToolStripMenuItem.Checked = false;
                CredentialStore.SaveTextOne(StringResources.DecodeString(-1158648918));
                menu.Checked = true;
                MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
            }
            else if (String.Compare(menu.Tag.ToString(), StringResources.DecodeString(-1158586724), true) == 0)
            {
                displayModeSecondToolStripMenuItem.Checked = false;
                displayModeFirstToolStripMenuItem.Checked = false;
                CredentialStore.SaveTextTwo(StringResources.DecodeString(-1158648918));
                menu.Checked = true;
                MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
            }
        }
        else if (upperText == StringResources.DecodeString(-1158586625))
        {
            if (menu.Checked)
                menu.Checked = false;
            else
                menu.Checked = true;
            CredentialStore.SaveToggleFive(menu.Checked);
            MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
        }
        else if (menu.Tag != null && String.Compare(menu.Tag.ToString(), StringResources.DecodeString(-1158652623), true) == 0)
        {
            foreach (ToolStripMenuItem item in flatWatchListToolStripMenuItem.DropDownItems)
            {
                item.Checked = false;
            }
            string selectedName = menu.Text;
            XmlSettingsStore.WriteCurrentName(selectedName);
            MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
            menu.Checked = true;
        }
    }


    private void LogOffHandler(object sender, EventArgs e)
    {
        MessageBus.Dispatch(UiLayer.LogOff, -1, this, null);
    }

    /// <summary>
    /// When the bus returns an AccountInfo, the three mode and list entries are hidden. This call
    /// does not retry like the others, so a null reply leaves them visible.
    /// </summary>
    private void OptionsMenuClick(object sender, EventArgs e)
    {
        object regObj = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
        AccountInfo regInfo = regObj as AccountInfo;
        if (regInfo != null)
        {
            exportModeToolStripMenuItem.Visible = false;
            displayModeToolStripMenuItem.Visible = false;
            flatWatchListToolStripMenuItem.Visible = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the list over the whole form and wires the menu strip items to their handlers. The
    /// list's ascending sort orders rows by their first cell, whatever order ticks add them in. The
    /// divider items have no click handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this._lv = new FlickerFreeListView();
        this._menuStrip = new MenuStrip();
        this.optionsToolStripMenuItem = new ToolStripMenuItem();
        this.displayModeToolStripMenuItem = new ToolStripMenuItem();
        this.displayModeFirstToolStripMenuItem = new ToolStripMenuItem();
        this.displayModeSecondToolStripMenuItem = new ToolStripMenuItem();
        this.exportModeToolStripMenuItem = new ToolStripMenuItem();
        this.exportModeSecondToolStripMenuItem = new ToolStripMenuItem();
        this.exportModeFirstToolStripMenuItem = new ToolStripMenuItem();
        this.flatWatchListToolStripMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator1 = new ToolStripSeparator();
        this.optionToggleToolStripMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator2 = new ToolStripSeparator();
        this.logOffToolStripMenuItem = new ToolStripMenuItem();
        this.divider1ToolStripMenuItem = new ToolStripMenuItem();
        this.watchlistToolStripMenuItem = new ToolStripMenuItem();
        this.divider2ToolStripMenuItem = new ToolStripMenuItem();
        this.symbolMappingToolStripMenuItem = new ToolStripMenuItem();
        this.divider3ToolStripMenuItem = new ToolStripMenuItem();
        this.alertsToolStripMenuItem = new ToolStripMenuItem();
        this.divider4ToolStripMenuItem = new ToolStripMenuItem();
        this.clearAlertsToolStripMenuItem = new ToolStripMenuItem();
        this.divider5ToolStripMenuItem = new ToolStripMenuItem();
        this.refreshToolStripMenuItem = new ToolStripMenuItem();
        this._menuStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // _lv
        // 
        this._lv.BackColor = Color.Navy;
        this._lv.Dock = DockStyle.Fill;
        this._lv.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this._lv.ForeColor = Color.White;
        this._lv.FullRowSelect = true;
        this._lv.HideSelection = false;
        this._lv.Location = new Point(0, 24);
        this._lv.Name = StringResources.DecodeString(-1158664991);
        this._lv.Size = new Size(629, 290);
        this._lv.Sorting = SortOrder.Ascending;
        this._lv.TabIndex = 2;
        this._lv.UseCompatibleStateImageBehavior = false;
        this._lv.View = View.Details;
        // 
        // _menuStrip
        // 
        this._menuStrip.Items.AddRange(new ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.divider1ToolStripMenuItem,
            this.watchlistToolStripMenuItem,
            this.divider2ToolStripMenuItem,
            this.symbolMappingToolStripMenuItem,
            this.divider3ToolStripMenuItem,
            this.alertsToolStripMenuItem,
            this.divider4ToolStripMenuItem,
            this.clearAlertsToolStripMenuItem,
            this.divider5ToolStripMenuItem,
            this.refreshToolStripMenuItem});
        this._menuStrip.Location = new Point(0, 0);
        this._menuStrip.Name = StringResources.DecodeString(-1158666231);
        this._menuStrip.Size = new Size(629, 24);
        this._menuStrip.TabIndex = 3;
        this._menuStrip.Text = StringResources.DecodeString(-1158666231);
        // 
        // optionsToolStripMenuItem
        // 
        this.optionsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.displayModeToolStripMenuItem,
            this.exportModeToolStripMenuItem,
            this.flatWatchListToolStripMenuItem,
            this.toolStripSeparator1,
            this.optionToggleToolStripMenuItem,
            this.toolStripSeparator2,
            this.logOffToolStripMenuItem});
        this.optionsToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.optionsToolStripMenuItem.Name = StringResources.DecodeString(-1158586741);
        this.optionsToolStripMenuItem.Padding = new Padding(0);
        this.optionsToolStripMenuItem.Size = new Size(48, 20);
        this.optionsToolStripMenuItem.Text = StringResources.DecodeString(-1158670253);
        this.optionsToolStripMenuItem.Click += new System.EventHandler(this.OptionsMenuClick);
        // 
        // displayModeToolStripMenuItem
        // 
        this.displayModeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.displayModeFirstToolStripMenuItem,
            this.displayModeSecondToolStripMenuItem});
        this.displayModeToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.displayModeToolStripMenuItem.Name = StringResources.DecodeString(-1158586719);
        this.displayModeToolStripMenuItem.Size = new Size(145, 22);
        this.displayModeToolStripMenuItem.Text = StringResources.DecodeString(-1158586553);
        // 
        // displayModeFirstToolStripMenuItem
        // 
        this.displayModeFirstToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.displayModeFirstToolStripMenuItem.Name = StringResources.DecodeString(-1158586507);
        this.displayModeFirstToolStripMenuItem.Size = new Size(107, 22);
        this.displayModeFirstToolStripMenuItem.Tag = StringResources.DecodeString(-1158586724);
        this.displayModeFirstToolStripMenuItem.Text = StringResources.DecodeString(-1158648712);
        this.displayModeFirstToolStripMenuItem.Click += new System.EventHandler(this.FLATWL_CLICK);
        // 
        // displayModeSecondToolStripMenuItem
        // 
        this.displayModeSecondToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.displayModeSecondToolStripMenuItem.Name = StringResources.DecodeString(-1158586594);
        this.displayModeSecondToolStripMenuItem.Size = new Size(107, 22);
        this.displayModeSecondToolStripMenuItem.Tag = StringResources.DecodeString(-1158586724);
        this.displayModeSecondToolStripMenuItem.Text = StringResources.DecodeString(-1158648918);
        this.displayModeSecondToolStripMenuItem.Click += new System.EventHandler(this.FLATWL_CLICK);
        // 
        // exportModeToolStripMenuItem
        // 
        this.exportModeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.exportModeSecondToolStripMenuItem,
            this.exportModeFirstToolStripMenuItem});
        this.exportModeToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.exportModeToolStripMenuItem.Name = StringResources.DecodeString(-1158586586);
        this.exportModeToolStripMenuItem.Size = new Size(145, 22);
        this.exportModeToolStripMenuItem.Text = StringResources.DecodeString(-1158586432);
        // 
        // exportModeSecondToolStripMenuItem
        // 
        this.exportModeSecondToolStripMenuItem.Name = StringResources.DecodeString(-1158586374);
        this.exportModeSecondToolStripMenuItem.Size = new Size(107, 22);
        this.exportModeSecondToolStripMenuItem.Tag = StringResources.DecodeString(-1158586733);
        this.exportModeSecondToolStripMenuItem.Text = StringResources.DecodeString(-1158648918);
        this.exportModeSecondToolStripMenuItem.Click += new System.EventHandler(this.FLATWL_CLICK);
        // 
        // exportModeFirstToolStripMenuItem
        // 
        this.exportModeFirstToolStripMenuItem.Name = StringResources.DecodeString(-1158586468);
        this.exportModeFirstToolStripMenuItem.Size = new Size(107, 22);
        this.exportModeFirstToolStripMenuItem.Tag = StringResources.DecodeString(-1158645031);
        this.exportModeFirstToolStripMenuItem.Text = StringResources.DecodeString(-1158648712);
        this.exportModeFirstToolStripMenuItem.Click += new System.EventHandler(this.FLATWL_CLICK);
        // 
        // flatWatchListToolStripMenuItem
        // 
        this.flatWatchListToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.flatWatchListToolStripMenuItem.Name = StringResources.DecodeString(-1158586457);
        this.flatWatchListToolStripMenuItem.Size = new Size(145, 22);
        this.flatWatchListToolStripMenuItem.Text = StringResources.DecodeString(-1158594485);
        this.flatWatchListToolStripMenuItem.Click += new System.EventHandler(this.FLATWL_CLICK);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = StringResources.DecodeString(-1158665617);
        this.toolStripSeparator1.Size = new Size(142, 6);
        // 
        // optionToggleToolStripMenuItem
        // 
        this.optionToggleToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.optionToggleToolStripMenuItem.Name = StringResources.DecodeString(-1158594433);
        this.optionToggleToolStripMenuItem.Size = new Size(145, 22);
        this.optionToggleToolStripMenuItem.Text = StringResources.DecodeString(-1158594532);
        this.optionToggleToolStripMenuItem.Click += new System.EventHandler(this.FLATWL_CLICK);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = StringResources.DecodeString(-1158594512);
        this.toolStripSeparator2.Size = new Size(142, 6);
        // 
        // logOffToolStripMenuItem
        // 
        this.logOffToolStripMenuItem.Name = StringResources.DecodeString(-1158594513);
        this.logOffToolStripMenuItem.Size = new Size(145, 22);
        this.logOffToolStripMenuItem.Text = StringResources.DecodeString(-1158594359);
        this.logOffToolStripMenuItem.Click += new System.EventHandler(this.LogOffHandler);
        // 
        // divider1ToolStripMenuItem
        // 
        this.divider1ToolStripMenuItem.Name = StringResources.DecodeString(-1158594309);
        this.divider1ToolStripMenuItem.Padding = new Padding(0);
        this.divider1ToolStripMenuItem.Size = new Size(14, 20);
        this.divider1ToolStripMenuItem.Text = StringResources.DecodeString(-1158621809);
        // 
        // watchlistToolStripMenuItem
        // 
        this.watchlistToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.watchlistToolStripMenuItem.Name = StringResources.DecodeString(-1158594414);
        this.watchlistToolStripMenuItem.Padding = new Padding(0);
        this.watchlistToolStripMenuItem.Size = new Size(43, 20);
        this.watchlistToolStripMenuItem.Text = StringResources.DecodeString(-1158645031);
        this.watchlistToolStripMenuItem.Click += new System.EventHandler(this.ShowlWatches_Click);
        // 
        // divider2ToolStripMenuItem
        // 
        this.divider2ToolStripMenuItem.Name = StringResources.DecodeString(-1158594382);
        this.divider2ToolStripMenuItem.Padding = new Padding(0);
        this.divider2ToolStripMenuItem.Size = new Size(14, 20);
        this.divider2ToolStripMenuItem.Text = StringResources.DecodeString(-1158621809);
        // 
        // symbolMappingToolStripMenuItem
        // 
        this.symbolMappingToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.symbolMappingToolStripMenuItem.Name = StringResources.DecodeString(-1158594391);
        this.symbolMappingToolStripMenuItem.Padding = new Padding(0);
        this.symbolMappingToolStripMenuItem.Size = new Size(68, 20);
        this.symbolMappingToolStripMenuItem.Text = StringResources.DecodeString(-1158594232);
        this.symbolMappingToolStripMenuItem.Click += new System.EventHandler(this.ShowDetailQuoteHandler);
        // 
        // divider3ToolStripMenuItem
        // 
        this.divider3ToolStripMenuItem.Name = StringResources.DecodeString(-1158594177);
        this.divider3ToolStripMenuItem.Padding = new Padding(0);
        this.divider3ToolStripMenuItem.Size = new Size(14, 20);
        this.divider3ToolStripMenuItem.Text = StringResources.DecodeString(-1158621809);
        // 
        // alertsToolStripMenuItem
        // 
        this.alertsToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.alertsToolStripMenuItem.Name = StringResources.DecodeString(-1158594282);
        this.alertsToolStripMenuItem.Padding = new Padding(0);
        this.alertsToolStripMenuItem.Size = new Size(53, 20);
        this.alertsToolStripMenuItem.Text = StringResources.DecodeString(-1158594250);
        this.alertsToolStripMenuItem.Click += new System.EventHandler(this.HandleDoubleClickHandler);
        // 
        // divider4ToolStripMenuItem
        // 
        this.divider4ToolStripMenuItem.Name = StringResources.DecodeString(-1158594266);
        this.divider4ToolStripMenuItem.Padding = new Padding(0);
        this.divider4ToolStripMenuItem.Size = new Size(14, 20);
        this.divider4ToolStripMenuItem.Text = StringResources.DecodeString(-1158621809);
        // 
        // clearAlertsToolStripMenuItem
        // 
        this.clearAlertsToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.clearAlertsToolStripMenuItem.Name = StringResources.DecodeString(-1158594083);
        this.clearAlertsToolStripMenuItem.Padding = new Padding(0);
        this.clearAlertsToolStripMenuItem.Size = new Size(62, 20);
        this.clearAlertsToolStripMenuItem.Text = StringResources.DecodeString(-1158594056);
        this.clearAlertsToolStripMenuItem.Click += new System.EventHandler(this.ClearAlertsHandler);
        // 
        // divider5ToolStripMenuItem
        // 
        this.divider5ToolStripMenuItem.Name = StringResources.DecodeString(-1158594066);
        this.divider5ToolStripMenuItem.Padding = new Padding(0);
        this.divider5ToolStripMenuItem.Size = new Size(14, 20);
        this.divider5ToolStripMenuItem.Text = StringResources.DecodeString(-1158621809);
        // 
        // refreshToolStripMenuItem
        // 
        this.refreshToolStripMenuItem.Font = new Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.refreshToolStripMenuItem.Name = StringResources.DecodeString(-1158594171);
        this.refreshToolStripMenuItem.Padding = new Padding(0);
        this.refreshToolStripMenuItem.Size = new Size(39, 20);
        this.refreshToolStripMenuItem.Text = StringResources.DecodeString(-1158586917);
        this.refreshToolStripMenuItem.Click += new System.EventHandler(this.ForceRefreshHandler);
        // 
        // QuoteListForm
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this._lv);
        this.Controls.Add(this._menuStrip);
        this.Name = StringResources.DecodeString(-1158594144);
        this.Size = new Size(629, 314);
        this._menuStrip.ResumeLayout(false);
        this._menuStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// These delegates are used with Invoke to rerun a method on the UI thread. Each one matches
    /// the signature of the method it wraps.
    /// </summary>
    private delegate void ShowDialogDelegate(int index);
    private delegate List<TickerInfo> GetSelectedDelegate(bool moredetails);
    private delegate void RefreshDelegate();
    private delegate void UpdateQuotesDelegate(ScanResult result);
}
