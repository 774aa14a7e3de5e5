using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Xunit;

/// <summary>
/// The history server's address is hidden, so its replies are fed to the reply handling that every
/// RecordDownloader download goes through.
/// </summary>
public class RecordDownloaderTests
{
    internal static byte[] PackWithXz(string text)
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(text));
            ProcessStartInfo info = new ProcessStartInfo("xz", "--format=lzma --stdout \"" + path + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process xz = Process.Start(info))
            using (MemoryStream output = new MemoryStream())
            {
                xz.StandardOutput.BaseStream.CopyTo(output);
                xz.WaitForExit();
                Assert.Equal(0, xz.ExitCode);
                return output.ToArray();
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void LzmaReplyIsUnpackedAndReadRowByRow()
    {
        // A short line and a row with an unreadable time are skipped. The first full row reaches
        // the price parsing, whose culture is a hidden name: with the stand-in's token it is not
        // found, so the download methods log it and return the bars read before (none).
        byte[] reply = PackWithXz("NAME,TIME\r\nGOLD,soon,1,2,3,4,5\r\nGOLD,447000000,50000,50010,49990,50005,1200,7\r\n");
        List<SecurityRecord> bars = new List<SecurityRecord>();
        Assert.Throws<CultureNotFoundException>(() => RecordDownloader.ReadReply(reply, "MCX", bars));
        Assert.Empty(bars);

        RecordDownloader.ReadReply(PackWithXz("NAME,TIME\r\nGOLD,soon,1,2,3,4,5\r\n"), "MCX", bars);
        Assert.Empty(bars);
    }

    [Fact]
    public void EmptyReplyGivesNoBarsAndAFailedRequestThrowsToTheCallersCatch()
    {
        List<SecurityRecord> bars = new List<SecurityRecord>();
        RecordDownloader.ReadReply(string.Empty, "MCX", bars);
        Assert.Empty(bars);
        // SessionClient.SendRequest gives null when the request fails.
        Assert.Throws<NullReferenceException>(() => RecordDownloader.ReadReply(null, "MCX", bars));
    }
}
