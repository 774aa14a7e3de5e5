using System.Windows.Forms;

/// <summary>
/// A tab page that holds one panel, filling it, and hands Dispatch on to that panel.
/// </summary>
internal sealed class CommandTab : TabPage
{
    private readonly ClientFormBase page;

    public CommandTab(string title, ClientFormBase page) : base(title)
    {
        this.page = page;
        page.Dock = DockStyle.Fill;
        this.Controls.Add(page);
    }

    public object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
    {
        return page.Dispatch(layer, calledVerb, sender, data);
    }
}
