using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FarsiLibrary.Win;
using Xunit;

public class BrowserTabHostTests
{
    /// <summary>
    /// The host where the program places it: filling a ContentTab of a tab strip in a window.
    /// </summary>
    private static BrowserTabHost OpenHost(out Form window)
    {
        BrowserTabHost host = new BrowserTabHost();
        ContentTab tab = new ContentTab("browser", host);
        FATabStrip strip = new FATabStrip();
        strip.Dock = DockStyle.Fill;
        strip.Items.Add(tab);
        strip.SelectedItem = tab;
        window = new Form();
        window.Controls.Add(strip);
        window.Show();
        return host;
    }

    private static FATabStrip Pages(BrowserTabHost host)
    {
        return host.Controls.OfType<FATabStrip>().Single();
    }

    /// <summary>
    /// A right press on the host's strip, as the user gives it; the host builds its menu then.
    /// </summary>
    private static Menu.MenuItemCollection RightClickMenu(BrowserTabHost host)
    {
        MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
        onMouseDown.Invoke(Pages(host), new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
        return host.ContextMenu.MenuItems;
    }

    [Fact]
    public void OpensWithABlankTabThatBecomesAPageAndTabsAreAddedAndClosed()
    {
        Form window;
        BrowserTabHost host = OpenHost(out window);
        try
        {
            FATabStrip pages = Pages(host);
            Assert.Equal(1, pages.Items.Count);
            Assert.Equal(string.Empty, pages.Items[0].Name);

            // Selecting the blank tab turns it into the index page's tab and appends a new blank tab.
            pages.SelectedItem = pages.Items[0];
            Assert.Equal(2, pages.Items.Count);
            Assert.Equal(StringResources.DecodeString(-1158561716), pages.Items[0].Title);
            Assert.NotEqual(string.Empty, pages.Items[0].Name);
            Assert.Same(pages.Items[0], pages.SelectedItem);
            Assert.Equal(string.Empty, pages.Items[1].Name);

            // New tab goes in front of the blank tab.
            RightClickMenu(host)[1].PerformClick();
            Assert.Equal(3, pages.Items.Count);
            FATabStripItem added = pages.Items[1];
            Assert.Equal(StringResources.DecodeString(-1158561732), added.Title);
            Assert.Equal(string.Empty, pages.Items[2].Name);

            // Closing it selects the tab before it; the last two tabs stay.
            pages.SelectedItem = added;
            host.Dispatch(UiLayer.Close, -1, null, null);
            Assert.Equal(2, pages.Items.Count);
            Assert.True(added.IsDisposed);
            Assert.Same(pages.Items[0], pages.SelectedItem);
            host.Dispatch(UiLayer.Close, -1, null, null);
            Assert.Equal(2, pages.Items.Count);
        }
        finally
        {
            window.Dispose();
        }
    }

    [Fact]
    public void TimerMenuStartsTheSelectedTabsTimerAndSetsItsRefreshTimeAndTheTimerCountsItDown()
    {
        Form window;
        BrowserTabHost host = OpenHost(out window);
        try
        {
            host.Dispatch(UiLayer.Add, -1, "page", "http://127.0.0.1:1/page");
            FATabStrip pages = Pages(host);
            pages.SelectedItem = pages.Items[0];
            EditorHost state = pages.Items[0].Controls.OfType<EditorHost>().Single();
            state.SetPosition(250);

            MenuItem timer = RightClickMenu(host)[2];
            timer.MenuItems[0].PerformClick();
            BrowserMenuItem rate30 = timer.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).OfType<BrowserMenuItem>().Single(m => m.Value() == 30);
            rate30.PerformClick();

            Assert.True(state.IsActive());
            Assert.Equal(30, state.GetTimeout());
            // The countdown is pulled down to the shorter time, and the host's timer counts it down.
            Assert.Equal(30, state.GetPosition());
            // One tick of the host's running 5-second timer, fired at once.
            Timer ticker = ((IContainer)typeof(BrowserTabHost).GetField("components", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host)).Components.OfType<Timer>().Single();
            Assert.True(ticker.Enabled);
            Assert.Equal(5000, ticker.Interval);
            typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ticker, new object[] { EventArgs.Empty });
            Assert.Equal(25, state.GetPosition());
        }
        finally
        {
            window.Dispose();
        }
    }
}
