using System.Windows.Forms;

/// <summary>
/// A tab of an FATabStrip. Built with a panel, it holds that panel, filling it, and hands Dispatch
/// on to it; built with a title alone, its caller fills it.
/// </summary>
internal class ContentTab : FarsiLibrary.Win.FATabStripItem
{
    private readonly ClientFormBase content;

    public ContentTab(string title)
    {
        this.Title = title;
    }

    public ContentTab(string title, ClientFormBase content) : this(title)
    {
        this.content = content;
        content.Dock = DockStyle.Fill;
        this.Controls.Add(content);
    }

    public ClientFormBase GetContent()
    {
        return this.content;
    }

    public object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
    {
        return (this.content == null) ? null : this.content.Dispatch(layer, calledVerb, sender, data);
    }
}
