using System;
using System.Windows.Forms;
using FarsiLibrary.Win;

/// <summary>
/// The main window's views, one tab each in a tab strip: the quote list, the feed list, the watch
/// list, the backfill import and the browser tabs, where the login page opens in front. The views
/// are made when the panel is first shown, once the main window answers on the bus. Ticks go to
/// every view, which keeps what is its own; any other command goes to the view on show. A change
/// of tab tells each view whether it is on show (Focus) and the one on show that it was selected.
/// </summary>
internal sealed class MainPanel : ClientFormBase
{
    private FATabStrip tabStrip;

    public MainPanel()
    {
        this.tabStrip = new FATabStrip();
        this.tabStrip.Dock = DockStyle.Fill;
        this.Controls.Add(this.tabStrip);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        AppController mainWindow = MessageBus.Dispatch(UiLayer.GetMainWindow, -1, this, null) as AppController;
        BrowserTabHost browser = new BrowserTabHost();
        ClientFormBase[] views = { new QuoteListForm(), new WatchListForm(), new QuoteWatchForm(), new ImportPanel(mainWindow), browser };
        foreach (ClientFormBase view in views)
        {
            this.tabStrip.Items.Add(new ContentTab(view.Name, view));
        }
        this.tabStrip.SelectedItem = this.tabStrip.Items[0];
        this.tabStrip.TabStripItemSelectionChanged += new TabStripItemChangedHandler(this.OnTabSelected);
        this.OnTabSelected(null);
        LoginPage login = new LoginPage(WebSession2.GetInstance());
        browser.Dispatch(UiLayer.Add, -1, login.Name, new ContentTab(login.Name, login));
    }

    public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
    {
        if (layer == UiLayer.TickData)
        {
            for (int i = 0; i < this.tabStrip.Items.Count; i++)
            {
                ((ContentTab)this.tabStrip.Items[i]).Dispatch(layer, calledVerb, sender, data);
            }
            return null;
        }
        ContentTab shown = this.tabStrip.SelectedItem as ContentTab;
        return (shown == null) ? null : shown.Dispatch(layer, calledVerb, sender, data);
    }

    private void OnTabSelected(TabStripItemChangedEventArgs e)
    {
        for (int i = 0; i < this.tabStrip.Items.Count; i++)
        {
            ContentTab tab = (ContentTab)this.tabStrip.Items[i];
            tab.Dispatch(UiLayer.Focus, (tab == this.tabStrip.SelectedItem) ? 1 : 0, this, null);
        }
        ContentTab shown = this.tabStrip.SelectedItem as ContentTab;
        if (shown != null)
        {
            shown.Dispatch(UiLayer.Selected, -1, this, null);
        }
    }
}
