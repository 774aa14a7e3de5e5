/// <summary>
/// A page of the setup wizard (MainForm2). When the wizard finishes without an ExportPage among
/// its pages, the account export (toggle twelve) is switched off. MainForm2 only tells its pages
/// apart by type, and no page of this kind is built anywhere.
/// </summary>
internal sealed class ExportPage : ClientFormBase
{
}
