/// <summary>
/// The viewer of product 52 (MainForm.btnViewer_Click).
/// </summary>
internal sealed class ResultViewerForm : ViewerForm
{
    public ResultViewerForm(string email, string token, DataProvider provider) : base(email, token, provider)
    {
    }
}
