/// <summary>
/// The browser window that the help button opens for product 83.
/// </summary>
internal sealed class BrowserWaitForm : BrowserForm
{
	public BrowserWaitForm(string url) : base(url)
	{
	}
}
