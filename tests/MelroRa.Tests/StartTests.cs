using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Runs the program's own Main in a process of its own (tests/StartProbe), which is ended at
    /// the end: QuoteCache's expiry path, which Main's window starts, ends that process a minute or
    /// two later, and a window of it can't be taken down from the test run. The probe prints the
    /// controller that Main registers, then where the shown window stands.
    /// </summary>
    [Fact]
    public void MainCreatesTheMainWindowAndRegistersItWithTheBusAndItOpensWhereItWasLeft()
    {
        CredentialStore.SaveBounds(new Rectangle(123, 77, 900, 500));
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
                Assert.Equal("location: 123,77", probe.StandardOutput.ReadLine());
            }
            finally
            {
                probe.Kill();
            }
        }
    }
}
