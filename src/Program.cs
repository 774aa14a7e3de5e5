using System;
using System.Windows.Forms;

internal static class Program
{
    /// <summary>
    /// Creates the main window, makes it the target of the message bus and runs it; on a machine
    /// that has not finished the setup wizard, the wizard shows over the main window once it is shown.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        MainForm mainForm = new MainForm();
        MessageBus.Register(mainForm);
        // The wizard's finish sets toggle six; closed before that, it shows again at the next start.
        if (!CredentialStore.LoadToggleSix())
        {
            mainForm.Shown += delegate
            {
                using (MainForm2 wizard = new MainForm2())
                {
                    wizard.ShowDialog(mainForm);
                }
            };
        }
        Application.Run(mainForm);
    }
}
