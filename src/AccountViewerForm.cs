/// <summary>
/// The viewer of product 6 (MainForm.btnViewer_Click).
/// </summary>
internal sealed class AccountViewerForm : ViewerForm
{
    public AccountViewerForm(string email, string token, DataProvider provider) : base(email, token, provider)
    {
    }
}
