/// <summary>
/// The viewer of every product without its own (MainForm.btnViewer_Click).
/// </summary>
internal sealed class SettingsForm : ViewerForm
{
    public SettingsForm(string email, string token, DataProvider provider) : base(email, token, provider)
    {
    }
}
