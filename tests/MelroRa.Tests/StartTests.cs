using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The program's own Main, run in a process of its own (tests/StartProbe), which is ended at the
/// end of each start: QuoteCache's expiry path, which Main's window starts, ends that process a
/// minute or two later, and a window of it can't be taken down from the test run. The probe
/// prints what it sees, a line a step; the tests read those lines.
/// </summary>
public class StartTests
{
    private static void Start(Action<StreamReader> read)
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
                read(probe.StandardOutput);
            }
            finally
            {
                probe.Kill();
            }
        }
    }

    [Fact]
    public void MainCreatesTheMainWindowAndRegistersItWithTheBusAndItOpensWhereItWasLeft()
    {
        CredentialStore.SaveToggleSix(true);
        CredentialStore.SaveBounds(new Rectangle(123, 77, 900, 500));
        Start(output =>
        {
            Assert.Equal("registered: MainForm", output.ReadLine());
            Assert.Equal("location: 123,77", output.ReadLine());
        });
    }

    [Fact]
    public void AFirstStartShowsTheMainWindowWithTheSetupWizardOverItWhoseFinishSavesTheWorkFolderAndTheNextStartShowsNoWizard()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MelroRa"))
        {
            key.DeleteValue("ToggleSix", false);
            key.DeleteValue("TextEight", false);
        }
        Start(output =>
        {
            Assert.Equal("registered: MainForm", output.ReadLine());
            Assert.Equal("wizard: shown over MainForm", output.ReadLine());
            Assert.Equal("wizard: finished, toggle six True, work folder " + AppPaths.EnsureCacheDirectory(), output.ReadLine());
            Assert.StartsWith("location: ", output.ReadLine());
        });
        Start(output =>
        {
            Assert.Equal("registered: MainForm", output.ReadLine());
            Assert.StartsWith("location: ", output.ReadLine());
        });
    }

    [Fact]
    public void TheMainWindowsContextMenuOpensTheOptionsDialogWithItsSevenPagesWhereItsItemWasClicked()
    {
        CredentialStore.SaveToggleSix(true);
        // Windows always has the Run key the startup page reads; Mono's registry starts without it.
        Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
        Start(output =>
        {
            string line;
            while ((line = output.ReadLine()) != null && !line.StartsWith("pointer: "))
            {
            }
            Assert.Equal("options: 7 pages at " + line.Substring("pointer: ".Length), output.ReadLine());
        });
    }
}
