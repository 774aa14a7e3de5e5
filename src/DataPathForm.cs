/// <summary>
/// A page of the setup wizard (MainForm2). When the wizard finishes, a DataPathForm among its
/// pages has the second data folder (text nine) created and the terminal started. MainForm2 only
/// tells its pages apart by type, and no page of this kind is built anywhere.
/// </summary>
internal sealed class DataPathForm : ClientFormBase
{
}
