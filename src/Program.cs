using System;
using System.Windows.Forms;

internal static class Program
{
    /// <summary>
    /// Shows the setup wizard on a machine that has not finished it, then creates the main window,
    /// makes it the target of the message bus and runs it.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // The wizard's finish sets toggle six; closed before that, it shows again at the next start.
        if (!CredentialStore.LoadToggleSix())
        {
            using (MainForm2 wizard = new MainForm2())
            {
                wizard.ShowDialog();
            }
        }
        MainForm mainForm = new MainForm();
        MessageBus.Register(mainForm);
        Application.Run(mainForm);
    }
}
