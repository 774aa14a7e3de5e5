using System;
using System.Windows.Forms;

internal static class Program
{
    /// <summary>
    /// Creates the main window, makes it the target of the message bus and runs it.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        MainForm mainForm = new MainForm();
        MessageBus.Register(mainForm);
        Application.Run(mainForm);
    }
}
