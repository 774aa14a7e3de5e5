/// <summary>
/// A page of the setup wizard (MainForm2). When the wizard finishes, a SetupDialog or
/// ConfirmationForm among its pages has the main data folder (text four) created. MainForm2 only
/// tells its pages apart by type, and no page of this kind is built anywhere.
/// </summary>
internal sealed class SetupDialog : ClientFormBase
{
}
