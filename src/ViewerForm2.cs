/// <summary>
/// The viewer of product 66 (MainForm.btnViewer_Click).
/// </summary>
internal sealed class ViewerForm2 : ViewerForm
{
    public ViewerForm2(string email, string token, DataProvider provider) : base(email, token, provider)
    {
    }
}
