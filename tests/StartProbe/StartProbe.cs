using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Test helper for StartTests: runs the program's own Main (the assembly named by the first
/// argument) on this process's main thread, as the program starts. It prints the type of the
/// controller that Main registers on the message bus; if the settings say the setup wizard is due,
/// it waits for the wizard, prints its owner, finishes it and prints what it saved; then it prints
/// where the shown window stands, opens the options dialog from the window's context menu and
/// prints its pages and place. The test reads those lines and then ends this process, so the
/// windows and QuoteCache's expiry path end with it.
/// </summary>
internal static class StartProbe
{
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [STAThread]
    private static void Main(string[] args)
    {
        // Under Mono's X11 driver a second thread's message loop can take the X events that the
        // main thread waits for while it creates a window, and that window then hangs. At start the
        // program opens its contract reminder in a message box on a pool thread, so the pool is
        // kept busy while this process lives (Windows needs no such care).
        int workers, ports;
        ThreadPool.GetMinThreads(out workers, out ports);
        ThreadPool.SetMaxThreads(workers, ports);
        for (int i = 0; i < workers; i++)
        {
            ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(Timeout.Infinite); });
        }
        Assembly program = Assembly.LoadFrom(args[0]);
        FieldInfo target = program.GetType("MessageBus").GetField("target", BindingFlags.NonPublic | BindingFlags.Static);
        Type store = program.GetType("CredentialStore");
        bool wizardDue = !(bool)store.GetMethod("LoadToggleSix").Invoke(null, null);
        Thread watcher = new Thread(delegate ()
        {
            object registered = null;
            for (int i = 0; i < 600 && registered == null; i++)
            {
                Thread.Sleep(100);
                registered = target.GetValue(null);
            }
            Print("registered: " + (registered == null ? "none" : registered.GetType().Name));
            // Where the window stands once it is shown.
            Form window = registered as Form;
            for (int i = 0; i < 600 && window != null && !window.Visible; i++)
            {
                Thread.Sleep(100);
            }
            Form wizard = null;
            for (int i = 0; i < 600 && wizardDue && wizard == null; i++)
            {
                Thread.Sleep(100);
                wizard = OpenForm("MainForm2");
            }
            if (wizard != null)
            {
                // The wizard's own finish button, on its start page; then what it saved.
                wizard.Invoke(new MethodInvoker(delegate ()
                {
                    Print("wizard: shown over " + (wizard.Owner == null ? "nothing" : wizard.Owner.GetType().Name));
                    Control page = ((Panel)wizard.GetType().GetField("panelOfSession", Private).GetValue(wizard)).Controls[0];
                    ((Button)page.GetType().GetField("button_MT5", Private).GetValue(page)).PerformClick();
                }));
                Print("wizard: finished, toggle six " + store.GetMethod("LoadToggleSix").Invoke(null, null) + ", work folder " + store.GetMethod("LoadTextEight").Invoke(null, null));
            }
            Thread.Sleep(1000);
            if (window == null)
            {
                return;
            }
            Print("location: " + window.Location.X + "," + window.Location.Y);
            // The options item of the window's context menu, clicked with the pointer on the window.
            window.BeginInvoke(new MethodInvoker(delegate ()
            {
                Cursor.Position = window.PointToScreen(new Point(40, 30));
                window.ContextMenu.MenuItems[0].PerformClick();
            }));
            Form options = null;
            for (int i = 0; i < 600 && options == null; i++)
            {
                Thread.Sleep(100);
                options = OpenForm("SettingsDialog");
            }
            window.Invoke(new MethodInvoker(delegate ()
            {
                Print("pointer: " + Cursor.Position.X + "," + Cursor.Position.Y);
                Print("options: " + ((ICollection)options.GetType().GetField("tabs", Private).GetValue(options)).Count + " pages at " + options.Left + "," + options.Top);
            }));
        });
        watcher.IsBackground = true;
        watcher.Start();
        program.EntryPoint.Invoke(null, null);
    }

    private static Form OpenForm(string typeName)
    {
        try
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.GetType().Name == typeName)
                {
                    return form;
                }
            }
        }
        catch (InvalidOperationException)
        {
            // The list changed while it was read; the next look reads it again.
        }
        return null;
    }

    private static void Print(string line)
    {
        Console.WriteLine(line);
        Console.Out.Flush();
    }
}
