using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Runs the program's own Main in an application domain of its own, which is unloaded at the
    /// end: QuoteCache's expiry path, which Main's window starts, ends the process a minute or two
    /// later and must not end the test run.
    /// </summary>
    [Fact]
    public void MainCreatesTheMainWindowAndRegistersItWithTheBus()
    {
        AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            StartProbe probe = (StartProbe)domain.CreateInstanceAndUnwrap(typeof(StartProbe).Assembly.FullName, typeof(StartProbe).FullName);
            Assert.Equal("MainForm shown", probe.Run());
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    public sealed class StartProbe : MarshalByRefObject
    {
        public string Run()
        {
            Thread main = new Thread(delegate () { typeof(MainForm).Assembly.EntryPoint.Invoke(null, null); });
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            FieldInfo target = typeof(MessageBus).GetField("target", BindingFlags.NonPublic | BindingFlags.Static);
            Form form = null;
            for (int i = 0; i < 600 && form == null; i++)
            {
                Thread.Sleep(100);
                form = target.GetValue(null) as MainForm;
            }
            if (form == null)
            {
                return "not registered";
            }
            for (int i = 0; i < 600 && !form.IsHandleCreated; i++)
            {
                Thread.Sleep(100);
            }
            return form.GetType().Name + (form.IsHandleCreated ? " shown" : " not shown");
        }
    }
}
