using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Runs the program's own Main in a process of its own (tests/StartProbe), which is ended at
    /// the end: QuoteCache's expiry path, which Main's window starts, ends that process a minute or
    /// two later, and a window of it can't be taken down from the test run.
    /// </summary>
    [Fact]
    public void MainCreatesTheMainWindowAndRegistersItWithTheBus()
    {
        string folder = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
        ProcessStartInfo info = new ProcessStartInfo("mono", "StartProbe.exe MelroRa.exe");
        info.WorkingDirectory = folder;
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        using (Process probe = Process.Start(info))
        {
            try
            {
                string line;
                while ((line = probe.StandardOutput.ReadLine()) != null && !line.StartsWith("registered: "))
                {
                }
                Assert.Equal("registered: MainForm", line);
            }
            finally
            {
                probe.Kill();
            }
        }
    }
}
