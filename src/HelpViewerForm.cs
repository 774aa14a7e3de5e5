/// <summary>
/// The browser window that shows a help page.
/// </summary>
internal sealed class HelpViewerForm : BrowserForm
{
	public HelpViewerForm(string url) : base(url)
	{
	}
}
