/*
 * Hosts a strip of browser tabs, each pairing a web browser control with a top-docked address box
 * and a hidden EditorHost that carries that tab's refresh countdown. The last tab is a blank
 * placeholder. Selecting it turns it into a real tab pointed at the usage index file and appends a
 * fresh blank tab. Tabs added with a title or URL are inserted just before the last tab. A
 * 5-second timer counts down the selected tab's position and reloads the page at zero, but only
 * while this host sits in its outer strip's selected tab and the main form is not minimized. A
 * right-click menu rebuilt on each click, and Dispatch's UiLayer commands, drive the same tab and
 * countdown operations.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FarsiLibrary.Win;

/// <summary>
/// Sealed control deriving from ClientFormBase, whose Dispatch it overrides as the entry point for
/// commands from the rest of the program.
/// </summary>
internal sealed class BrowserTabHost : ClientFormBase
{
    /// <summary>
    /// Created in the constructor after InitializeComponent; navigateTimer is built into it, so
    /// Dispose releases both together.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private FarsiLibrary.Win.FATabStrip tabStrip;
    private System.Windows.Forms.Timer navigateTimer;

    /// <summary>
    /// Order matters: InitializeComponent must create tabStrip before handlers are attached and the
    /// first tab is added, and the timer starts last, so no tick can arrive before that tab exists.
    /// </summary>
    public BrowserTabHost()
    {
        InitializeComponent();
        // The handler name is overloaded: MouseDown reaches the mouse overload that builds the
        // context menu, while selection changes reach the overload that converts the placeholder
        // tab.
        this.tabStrip.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabStrip1_Click);
        this.tabStrip.TabStripItemSelectionChanged += new TabStripItemChangedHandler(this.tabStrip1_Click);
        // An empty title and URL append this tab at the end, making it the placeholder that a
        // later selection converts.
        AddTab(string.Empty, string.Empty);
        // Ticks the selected tab's countdown, which OnBrowserNavigateTimer takes 5 seconds off.
        this.components = new System.ComponentModel.Container();
        this.navigateTimer = new System.Windows.Forms.Timer(this.components);
        this.navigateTimer.Interval = 5000;
        this.navigateTimer.Tick += new EventHandler(this.OnBrowserNavigateTimer);
        this.navigateTimer.Start();
    }

    /// <summary>
    /// Acts only when the selected tab has an EditorHost and an empty Name, which AddTab leaves on
    /// tabs created with an empty title.
    /// </summary>
    private void tabStrip1_Click(TabStripItemChangedEventArgs e)
    {
        ContentTab tab = this.tabStrip.SelectedItem as ContentTab;
        EditorHost b = GetBrowser(tab);
        if (null != b && tab.Name == string.Empty)
        {
            tab.Text = StringResources.DecodeString(-1158561716);
            // A fresh GUID makes Name non-empty, so this tab is not converted again, even by the
            // selection change raised below.
            tab.Name = Guid.NewGuid().ToString();
            string url = UsageRegistry.GetIndexFilePath();
            b.GetSource().Navigate(url);
            // Appends a new placeholder so a blank tab is again last.
            AddTab(string.Empty, string.Empty);
            // Keeps the converted tab selected after the new placeholder is appended.
            tabStrip.SelectedItem = tab;
        }
    }

    /// <summary>
    /// Builds one tab holding the browser, the address box and a hidden EditorHost linking them;
    /// GetBrowser later finds the EditorHost. A tab with a non-empty title or URL goes just before
    /// the current last tab; one with both empty is appended.
    /// </summary>
    private ContentTab AddTab(string title, string url)
    {
        ContentTab newTab = new ContentTab(title);

        // Add MouseDown event.
        newTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabStrip1_Click);

        Instrument webBrowser = new Instrument();
        webBrowser.ScriptErrorsSuppressed = true;
        // New-window requests go to browser_NewWindowRequested, which cancels them and may open
        // the target as a tab instead.
        webBrowser.HandleNewWindowHook(new System.EventHandler<TextCancelEventArgs>(this.browser_NewWindowRequested));
        webBrowser.HandleDocCompleteHook(new System.EventHandler<ObjectCancelEventArgs>(this.BrowserPage_NavigatedRemoval));
        webBrowser.NewWindow += new CancelEventHandler(browser_NewWindow);
        webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(browser_Navigated);
        webBrowser.HandleDocCompleteHook(new System.EventHandler<TextCancelEventArgs>(this.browser_DocumentCompleted));
        System.Windows.Forms.TextBox urlTextBox = new System.Windows.Forms.TextBox();
        urlTextBox.Name = StringResources.DecodeString(-1158561666);
        urlTextBox.Dock = System.Windows.Forms.DockStyle.Top;
        urlTextBox.Size = new System.Drawing.Size(20, 12);
        urlTextBox.TextChanged += new EventHandler(urlTextBox_TextChanged);
        urlTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.urlTextBox_KeyUp);
        EditorHost browser = new EditorHost(webBrowser, urlTextBox);
        browser.Name = StringResources.DecodeString(-1158561688);
        browser.Visible = false;
        webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
        webBrowser.Location = new System.Drawing.Point(0, 0);
        webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
        webBrowser.Name = title;
        webBrowser.Size = new System.Drawing.Size(30, 30);
        webBrowser.TabIndex = 0;
        browser.SetTextBox(urlTextBox);
        // The browser is added before the top-docked text box; WinForms docks in reverse
        // collection order, so the box takes the top strip and the browser fills the rest.
        newTab.Controls.Add(webBrowser);
        newTab.Controls.Add(urlTextBox);
        newTab.Controls.Add(browser);
        if (string.Empty != title || string.Empty != url)
        {
            if (tabStrip.Items.Count > 0)
            {
                // Keep the main tab as the last tab
                ContentTab appTab = tabStrip.Items[tabStrip.Items.Count - 1] as ContentTab;
                // Removing and re-adding the last tab puts the new tab in front of it, e.g. [A,
                // blank] becomes [A, new, blank].
                tabStrip.Items.RemoveAt(tabStrip.Items.Count - 1);
                tabStrip.Items.Add(newTab);
                tabStrip.Items.Add(appTab);
            }
            else
            {
                tabStrip.Items.Add(newTab);
            }
        }
        else
        {
            tabStrip.Items.Add(newTab);
        }

        // 
        // browserPage1
        // 
        newTab.Location = new System.Drawing.Point(4, 22);
        newTab.Name = title;
        newTab.Padding = new System.Windows.Forms.Padding(3);
        newTab.Size = new System.Drawing.Size(792, 275);
        newTab.TabIndex = 0;
        newTab.Text = title;
        // Navigation starts only after the tab is in the strip and sized.
        webBrowser.Navigate(url);

        return newTab;
    }

    /// <summary>
    /// Timer tick for the selected tab: counts down and refreshes the page when the interval has elapsed.
    /// </summary>
    private void OnBrowserNavigateTimer(object sender, EventArgs e)
    {
        // Assumes this host sits two parent levels below an outer tab strip, inside one of its
        // ContentTabs. The checks below return early if the main form is minimized or this host is
        // not in that strip's selected tab, so hidden hosts never count down.
        FATabStrip parentTabStrip = (FATabStrip)this.Parent.Parent;
        ContentTab currentTab = (ContentTab)parentTabStrip.SelectedItem;
        System.Windows.Forms.Control parent = parentTabStrip.Parent;
        bool foundTab = false;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158561790), new object[0]);
        // Exact type test, so only a MainForm itself, not a subclass, triggers the minimized
        // check.
        if (parent.GetType() == typeof(MainForm))
        {
            MainForm mainForm = (MainForm)parent;
            if (mainForm.WindowState == FormWindowState.Minimized)
            {
                return;
            }
        }
        foreach (System.Windows.Forms.Control control in currentTab.Controls)
        {
            if (control.GetType() == typeof(BrowserTabHost))
            {
                BrowserTabHost uiWindow = (BrowserTabHost)control;
                if (uiWindow == this)
                {
                    foundTab = true;
                    break;
                }
            }
        }
        if (!foundTab)
        {
            return;
        }
        // Walks this host's own controls to reach its inner tab strip and the ContentTab selected
        // in it.
        foreach (System.Windows.Forms.Control control in this.Controls)
        {
            if (control.GetType() == typeof(FATabStrip))
            {
                FATabStrip tabStrip2 = (FATabStrip)control;
                foreach (System.Windows.Forms.Control control2 in control.Controls)
                {
                    if (control2.GetType() == typeof(ContentTab))
                    {
                        ContentTab tab = (ContentTab)control2;
                        if (tab == (ContentTab)tabStrip2.SelectedItem)
                        {
                            EditorHost browser = GetBrowser(tab);
                            // An inactive countdown, set by TimerIsRunning(false), or a tab
                            // without an EditorHost ends the walk for this tick.
                            if (null == browser || browser.IsActive() == false)
                            {
                                break;
                            }
                            // Each tick removes 5, matching the 5000 ms interval, so position
                            // counts seconds. With timeout 15 and position 15 the ticks give 10,
                            // 5, 0, and the page reloads on the third tick.
                            browser.SetPosition(browser.GetPosition() - 5);
                            if (browser.GetPosition() <= 0)
                            {
                                browser.GetSource().Refresh();
                                // Resets to the full timeout after each reload, so an overshoot
                                // such as -5 from Dispatch's Selected path is dropped, not carried
                                // over.
                                browser.SetPosition(browser.GetTimeout());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handler for the new-tab menu item; AddTab places the tab before the last one unless both
    /// title and URL are empty.
    /// </summary>
    private void InitNewWindowHook(object sender, EventArgs e)
    {
        ContentTab newTab = AddTab(StringResources.DecodeString(-1158561732), string.Empty);
        newTab.Focus();
    }

    /// <summary>
    /// Mouse overload: only the right button does anything, rebuilding the context menu; left and
    /// middle clicks fall through.
    /// </summary>
    void tabStrip1_Click(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        switch (e.Button)
        {
            case MouseButtons.Right:
                this.contextMenu1_Clicked();
                break;
            case MouseButtons.Left:
                break;
            case MouseButtons.Middle:
                break;
        }
    }

    /// <summary>
    /// Builds a fresh ContextMenu on every right-click and assigns it to this control, replacing
    /// the previous one. Start and Stop follow the selected tab's countdown: an active one disables
    /// Start, an inactive one disables Stop, and with no EditorHost both stay enabled.
    /// </summary>
    void contextMenu1_Clicked()
    {
        EditorHost browser = GetBrowser((ContentTab)tabStrip.SelectedItem);

        System.Windows.Forms.ContextMenu browserMenu = new System.Windows.Forms.ContextMenu();
        System.Windows.Forms.MenuItem closeMenuItem = new System.Windows.Forms.MenuItem();
        closeMenuItem.Index = 0;
        closeMenuItem.Text = StringResources.DecodeString(-1158561750);
        closeMenuItem.Click += new System.EventHandler(closeMenuItem_Click);

        System.Windows.Forms.MenuItem newTabMenuItem = new System.Windows.Forms.MenuItem();
        newTabMenuItem.Index = 1;
        newTabMenuItem.Text = StringResources.DecodeString(-1158561597);
        newTabMenuItem.Click += new System.EventHandler(InitNewWindowHook);

        System.Windows.Forms.MenuItem timerMenuItem = new System.Windows.Forms.MenuItem();
        timerMenuItem.Index = 2;
        timerMenuItem.Text = StringResources.DecodeString(-1158561587);

        System.Windows.Forms.MenuItem start = new System.Windows.Forms.MenuItem();
        start.Index = 0;
        start.Text = StringResources.DecodeString(-1158561543);
        start.Click += new System.EventHandler(TimerStartMenuItem_Click);

        System.Windows.Forms.MenuItem stop = new System.Windows.Forms.MenuItem();
        stop.Index = 1;
        stop.Text = StringResources.DecodeString(-1158561564);
        stop.Click += new System.EventHandler(TimerStopMenuItem_Click);

        timerMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { start, stop });
        if (null != browser)
        {
            if (browser.IsActive())
            {
                start.Enabled = false;
            }
            else
            {
                stop.Enabled = false;
            }
        }

        // 
        // timerNameMenuItem
        // 
        System.Windows.Forms.MenuItem timerNameMenuItem = new System.Windows.Forms.MenuItem();
        timerNameMenuItem.Index = 3;
        timerNameMenuItem.Text = StringResources.DecodeString(-1158561642);

        // BrowserMenuItem carries the number TimerRateMenuItem_Click reads through Value(); at 5
        // per 5-second tick these run as seconds, from 5 to 600.
        System.Windows.Forms.MenuItem timer5MenuItem = new BrowserMenuItem(5);
        timer5MenuItem.Index = 0;
        timer5MenuItem.Text = StringResources.DecodeString(-1158561660);
        timer5MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer10MenuItem = new BrowserMenuItem(10);
        timer10MenuItem.Index = 0;
        timer10MenuItem.Text = StringResources.DecodeString(-1158561616);
        timer10MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer15MenuItem = new BrowserMenuItem(15);
        timer15MenuItem.Index = 0;
        timer15MenuItem.Text = StringResources.DecodeString(-1158561629);
        timer15MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer30MenuItem = new BrowserMenuItem(30);
        timer30MenuItem.Index = 0;
        timer30MenuItem.Text = StringResources.DecodeString(-1158561618);
        timer30MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer60MenuItem = new BrowserMenuItem(60);
        timer60MenuItem.Index = 0;
        timer60MenuItem.Text = StringResources.DecodeString(-1158561447);
        timer60MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer120MenuItem = new BrowserMenuItem(120);
        timer120MenuItem.Index = 0;
        timer120MenuItem.Text = StringResources.DecodeString(-1158561468);
        timer120MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer300MenuItem = new BrowserMenuItem(300);
        timer300MenuItem.Index = 0;
        timer300MenuItem.Text = StringResources.DecodeString(-1158561424);
        timer300MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        System.Windows.Forms.MenuItem timer600MenuItem = new BrowserMenuItem(600);
        timer600MenuItem.Index = 0;
        timer600MenuItem.Text = StringResources.DecodeString(-1158561412);
        timer600MenuItem.Click += new System.EventHandler(TimerRateMenuItem_Click);

        timerNameMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { timer5MenuItem, timer10MenuItem, timer15MenuItem, timer30MenuItem, timer60MenuItem, timer120MenuItem, timer300MenuItem, timer600MenuItem });
        timerMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { start, stop, timerNameMenuItem });

        System.Windows.Forms.MenuItem feedMenu = new System.Windows.Forms.MenuItem();
        feedMenu.Index = 1;
        feedMenu.Text = StringResources.DecodeString(-1158561425);
        feedMenu.Click += new System.EventHandler(FeedMenuItem_Click);

        browserMenu.MenuItems.Add(closeMenuItem);
        browserMenu.MenuItems.Add(newTabMenuItem);
        browserMenu.MenuItems.Add(timerMenuItem);
        browserMenu.MenuItems.Add(feedMenu);

        ContextMenu = browserMenu;
    }

    /// <summary>
    /// Sets the selected tab's countdown length and clamps the current position to it, so a shorter
    /// rate applies at once. Position 500 with a new rate of 30 becomes 30, reloading after six
    /// 5-second ticks.
    /// </summary>
    void TimerRateMenuItem_Click(Object sender, EventArgs e)
    {
        // Exact type check; clicks from any other sender are ignored.
        if (sender.GetType() != typeof(BrowserMenuItem))
            return;

        BrowserMenuItem menuItem = (BrowserMenuItem)sender;
        EditorHost browser = GetBrowser((ContentTab)tabStrip.SelectedItem);

        if (null == browser || null == menuItem)
        {
            return;
        }

        browser.SetTimeout(menuItem.Value());
        if (browser.GetPosition() > browser.GetTimeout())
        {
            browser.SetPosition(browser.GetTimeout());
        }
    }

    /// <summary>
    /// Empties UsageRegistry, the same registry that browser_Navigated registers each visited URL
    /// with.
    /// </summary>
    void FeedMenuItem_Click(Object sender, EventArgs e)
    {
        UsageRegistry.ClearEntries();
    }

    void TimerStopMenuItem_Click(Object sender, EventArgs e)
    {
        this.TimerIsRunning(false, null);
    }

    void TimerStartMenuItem_Click(Object sender, EventArgs e)
    {
        this.TimerIsRunning(true, null);
    }

    /// <summary>
    /// Sets the active flag that OnBrowserNavigateTimer checks before counting down; a null tab
    /// means the selected one. Logs an error and changes nothing when the tab has no EditorHost.
    /// </summary>
    private void TimerIsRunning(bool enable, ContentTab tab)
    {
        if (tabStrip.Items.Count == 0)
        {
            return;
        }

        if (null == tab)
        {
            tab = tabStrip.SelectedItem as ContentTab;
        }

        if (null == tab)
        {
            return;
        }

        EditorHost browser = GetBrowser(tab);
        if (null == browser)
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158561508), new object[0]);
            return;
        }
        browser.SetActive(enable);
    }

    void closeMenuItem_Click(Object sender, EventArgs e)
    {
        closeselectedtab();
    }

    /// <summary>
    /// The tab title gets the page title cut to 15 characters, so a 40-character title keeps only
    /// its first 15. The address box shows the URL only when RegisterEntry returns true.
    /// </summary>
    void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {
        if (sender.GetType() != typeof(Instrument))
        {
            return;
        }

        Instrument browser = (Instrument)sender;
        ContentTab currentTab = null;
        if (null != browser)
        {
            // The browser's parent is the tab that AddTab added it to.
            currentTab = ((ContentTab)browser.Parent);
        }
        if (string.IsNullOrEmpty(browser.Document.Title) == false)
        {
            if (null != currentTab)
            {
                if (browser.Document.Title.Length > 15)
                {
                    currentTab.Title = browser.Document.Title.Substring(0, 15);
                }
                else
                {
                    currentTab.Title = browser.Document.Title;
                }
            }
        }

        EditorHost browserWindow = GetBrowser(currentTab);
        if (null != browserWindow)
        {
            if (UsageRegistry.RegisterEntry(browser.Url.ToString()))
            {
                browserWindow.GetTextBox().Text = browser.Url.ToString();
            }
        }
    }

    void browser_NewWindow(object sender, CancelEventArgs e)
    {
    }

    void BrowserPage_NavigatedRemoval(object sender, ObjectCancelEventArgs e)
    {
    }

    /// <summary>
    /// Every new-window request is cancelled. When the event code is 262148 and Control is not the
    /// only modifier held, nothing else happens; otherwise the target text opens as a new tab
    /// through Dispatch's Add path.
    /// </summary>
    void browser_NewWindowRequested(object sender, TextCancelEventArgs e)
    {
        bool controlRequired = e.GetCode() == 262148u;
        if (controlRequired && System.Windows.Forms.Control.ModifierKeys != Keys.Control)
        {
            e.Cancel = true;
            return;
        }

        // Add does not read the -1 verb; it treats the two strings as title and URL.
        Dispatch(UiLayer.Add, -1, StringResources.DecodeString(-1158561597), e.GetFirstText());
        e.Cancel = true;
    }

    void browser_DocumentCompleted(object sender, TextCancelEventArgs e)
    {
    }

    /// <summary>
    /// Enter in an address box navigates the selected tab's browser to the text of that tab's
    /// EditorHost text box.
    /// </summary>
    private void urlTextBox_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        {
            EditorHost browser = GetBrowser((ContentTab)tabStrip.SelectedItem);

            if (null == browser)
            {
                return;
            }
            browser.GetSource().Navigate(browser.GetTextBox().Text);
        }
    }

    /// <summary>
    /// Returns the first control in the tab whose exact type is EditorHost, or null for a null tab
    /// or a tab without one; every caller checks for null before using it.
    /// </summary>
    EditorHost GetBrowser(ContentTab tab)
    {
        EditorHost browser = null;
        if (null != tab)
        {
            foreach (System.Windows.Forms.Control control in tab.Controls)
            {
                if (control.GetType() == typeof(EditorHost))
                {
                    browser = (EditorHost)control;
                    break;
                }
            }
        }

        return browser;
    }

    private void urlTextBox_TextChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Maps UiLayer commands onto tab operations, logging the layer before and after, and returns
    /// null in every case. Argument use depends on the layer: Open and Find read a string from
    /// secondArg, and Add takes a title and URL pair or a ContentTab in secondArg. calledVerb is
    /// not read.
    /// </summary>
    public override object Dispatch(UiLayer layer, int calledVerb, object firstArg, object secondArg)
    {
        object retVal = null;
        string title = null;
        string url = null;
        ContentTab currentTab;

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158561494), new object[] { layer });
        switch (layer)
        {
            case UiLayer.Selected:
                currentTab = tabStrip.SelectedItem as ContentTab;
                EditorHost selectedBrowser = GetBrowser(currentTab);
                if (null != selectedBrowser)
                {
                    // Zeroing the position makes the immediate timer call reach 0 - 5 = -5, so an
                    // active countdown reloads the page at once and restarts from the timeout.
                    selectedBrowser.SetPosition(0);
                    OnBrowserNavigateTimer(firstArg, (EventArgs)secondArg);
                }
                break;

            case UiLayer.Refresh:     // Refresh button clicked
                currentTab = tabStrip.SelectedItem as ContentTab;
                EditorHost browser = GetBrowser(currentTab);
                if (null != browser)
                {
                    browser.GetSource().Refresh();
                }
                break;

            case UiLayer.Open:
                {
                    title = StringResources.DecodeString(-1158561597);
                    url = (string)secondArg;
                    ContentTab newTab = AddTab(title, url);

                    // Tabs opened this way start their countdown immediately.
                    TimerIsRunning(true, newTab);
                }
                break;

            case UiLayer.Close:
                {
                    closeselectedtab();
                    break;
                }

            case UiLayer.Find:
                {
                    string text = (string)firstArg;

                    // Only a string secondArg equal to one resource string starts a search; the
                    // text replaces a placeholder in a URL template, and the result opens as a new
                    // tab.
                    if (secondArg.GetType() == typeof(string))
                    {
                        url = (string)secondArg;
                        if (url == StringResources.DecodeString(-1158561294))
                        {
                            string newTabUrl = StringResources.DecodeString(-1158561311).Replace(StringResources.DecodeString(-1158561185), text);
                            AddTab(StringResources.DecodeString(-1158561162), newTabUrl);
                        }
                    }
                }
                break;

            case UiLayer.Add:
                if (firstArg.GetType() == typeof(string) && secondArg.GetType() == typeof(string))
                {
                    title = (string)firstArg;
                    url = (string)secondArg;

                    AddTab(title, url);
                }
                else if (secondArg.GetType() == typeof(ContentTab))
                {
                    ContentTab tab = secondArg as ContentTab;
                    hostDataReceived(tab);
                }
                break;

            case UiLayer.Back:
                tabGoPrevClicked();
                break;

            case UiLayer.Next:
                tabGoNextClicked();
                break;

            case UiLayer.Timer:
                break;

            case UiLayer.Shutdown:
                break;

            default:
                break;
        }

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158561174), new object[] { layer });

        return retVal;
    }

    /// <summary>
    /// Marshals to the tab strip's thread with a synchronous Invoke that calls back into this
    /// method, then inserts the tab at index 0, leaving the placeholder last.
    /// </summary>
    private void hostDataReceived(ContentTab tabId)
    {
        if (this.tabStrip.InvokeRequired)
        {
            ContentTab id = tabId;
            this.tabStrip.Invoke(new InsertTabDelegate(hostDataReceived), id);
        }
        else
        {
            this.tabStrip.Items.Insert(0, tabId);
        }
    }

    // Close the current tab
    private void closeselectedtab()
    {
        if (this.tabStrip.Items.Count <= 2)  // The last two tabs cannot be closed
            return;

        // Finds the selected tab's index before removal so its neighbour can be selected
        // afterwards.
        ContentTab currentTab = this.tabStrip.SelectedItem as ContentTab;
        int iIndex = -1;

        for (int idx = 0; idx < this.tabStrip.Items.Count; idx++)
        {
            ContentTab tab = this.tabStrip.Items[idx] as ContentTab;

            if (tab == currentTab)
            {
                iIndex = idx;
                break;
            }
        }

        this.tabStrip.Items.Remove(currentTab);

        // Shifts the selection left if it would land on the last tab. With 5 tabs and index 3
        // closed, 4 remain and 3 >= 3, so index 2 is chosen instead of the placeholder. Closing
        // index 1 selects index 1, the tab that followed.
        if (iIndex >= (this.tabStrip.Items.Count - 1))
            iIndex--;

        this.tabStrip.Items[iIndex].Selected = true;

        // Disposed only after removal from the strip and reselection.
        currentTab.Dispose();
    }

    private void tabGoPrevClicked()
    {
        // Go back
        tabGo(false);
    }

    private void tabGoNextClicked()
    {
        // Go forth
        tabGo(true);
    }

    /// <summary>
    /// Moves the selected tab's browser through its history; nothing happens if the tab has no
    /// EditorHost.
    /// </summary>
    private void tabGo(bool forward)
    {
        ContentTab currentTab = this.tabStrip.SelectedItem as ContentTab;
        EditorHost browserControl = GetBrowser(currentTab);

        if (browserControl == null)
            return;

        if (forward)
            browserControl.GetSource().GoForward();
        else
            browserControl.GetSource().GoBack();
    }

    /// <summary>
    /// Disposing components also disposes navigateTimer, which was created in that container.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds only the tab strip; the constructor adds the timer, its container and the first tab
    /// afterwards.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabStrip = new FarsiLibrary.Win.FATabStrip();
        ((System.ComponentModel.ISupportInitialize)(this.tabStrip)).BeginInit();
        this.SuspendLayout();
        // 
        // tabControl
        // 
        this.tabStrip.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabStrip.Font = new System.Drawing.Font(StringResources.DecodeString(-1158666136), 8.25F);
        this.tabStrip.Location = new System.Drawing.Point(0, 0);
        this.tabStrip.Name = StringResources.DecodeString(-1158666213);
        this.tabStrip.Size = new System.Drawing.Size(567, 357);
        this.tabStrip.TabIndex = 1;
        this.tabStrip.Text = StringResources.DecodeString(-1158666213);
        // 
        // BrowserTabControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tabStrip);
        this.Name = StringResources.DecodeString(-1158561231);
        this.Size = new System.Drawing.Size(567, 357);
        ((System.ComponentModel.ISupportInitialize)(this.tabStrip)).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Signature hostDataReceived uses to re-invoke itself on the tab strip's thread.
    /// </summary>
    private delegate void InsertTabDelegate(ContentTab tab);
}
