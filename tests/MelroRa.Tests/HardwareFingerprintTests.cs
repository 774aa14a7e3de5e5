using System;
using System.IO;
using Xunit;

public class HardwareFingerprintTests
{
    [Fact]
    public void WhenWmiThrowsTheMachineKeyComesFromFolderTimes()
    {
        // Mono names the desktop folder after XDG_DESKTOP_DIR; it points at a folder that exists,
        // as a Windows desktop always does.
        string desktop = Path.Combine(Path.GetTempPath(), "MelroRa.Tests.Desktop");
        Directory.CreateDirectory(desktop);
        string previous = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
        try
        {
            Assert.Throws<NotImplementedException>(() => HardwareFingerprint.WmiPropertyHash());
            Assert.True(HardwareFingerprint.MacAddressHash() >= 100);

            string key = LicenseManager.BuildMachineKey(true);
            Assert.Equal(16, key.Length);
            Assert.Equal(key, LicenseManager.BuildMachineKey(true));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", previous);
        }
    }
}
