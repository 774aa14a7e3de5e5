using System;
using System.Reflection;
using System.Threading;

/// <summary>
/// Test helper for StartTests: runs the program's own Main (the assembly named by the first
/// argument) on this process's main thread, as the program starts, and prints the type of the
/// controller that Main registers on the message bus. The test reads that line and then ends this
/// process, so the window and QuoteCache's expiry path end with it.
/// </summary>
internal static class StartProbe
{
    [STAThread]
    private static void Main(string[] args)
    {
        Assembly program = Assembly.LoadFrom(args[0]);
        FieldInfo target = program.GetType("MessageBus").GetField("target", BindingFlags.NonPublic | BindingFlags.Static);
        Thread watcher = new Thread(delegate ()
        {
            object registered = null;
            for (int i = 0; i < 600 && registered == null; i++)
            {
                Thread.Sleep(100);
                registered = target.GetValue(null);
            }
            Console.WriteLine("registered: " + (registered == null ? "none" : registered.GetType().Name));
            Console.Out.Flush();
            // Where the window stands once it is shown.
            System.Windows.Forms.Form window = registered as System.Windows.Forms.Form;
            for (int i = 0; i < 600 && window != null && !window.Visible; i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(1000);
            if (window != null)
            {
                Console.WriteLine("location: " + window.Location.X + "," + window.Location.Y);
                Console.Out.Flush();
            }
        });
        watcher.IsBackground = true;
        watcher.Start();
        program.EntryPoint.Invoke(null, null);
    }
}
