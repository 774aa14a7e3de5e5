using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class ExportTests
{
    private static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// The end-of-day lines as the exporters write them (symbol, name, month/day/year joined by
    /// the program's date separator, open, high, low, close, volume), imported twice: the second
    /// import finds the days stored and adds nothing.
    /// </summary>
    [Fact]
    public void ZenranixWriterStoresTheBarsOfTwoSymbolsAndTheyReadBack()
    {
        string folder = NewFolder();
        string separator = StringResources.DecodeString(-1158655281);
        string csv = Path.Combine(folder, "eod.csv");
        File.WriteAllLines(csv, new[]
        {
            "ABC,Alpha,3" + separator + "7" + separator + "2024,10,12,9,11,1500",
            "ABC,Alpha,3" + separator + "8" + separator + "2024,11,13,10,12,1600",
            "XYZ,Xylo,3" + separator + "7" + separator + "2024,20,22,19,21,2500,7",
        });
        string data = Path.Combine(folder, "zenranix");
        for (int i = 0; i < 2; i++)
        {
            using (ZenranixWriter writer = new ZenranixWriter(data))
            {
                writer.ImportCsvFile(csv);
            }
        }

        using (ZenranixWriter writer = new ZenranixWriter(data))
        {
            Assert.Equal(new[] { "ABC", "XYZ" }, writer.ReadSymbols());
        }
        // The METALIBLib stand-in keeps each security's records in F<number>.txt.
        Dictionary<string, string> files = File.ReadAllLines(Path.Combine(data, "securities.txt"))
            .Select(l => l.Split('\t')).ToDictionary(e => e[1], e => Path.Combine(data, "F" + e[0] + ".txt"));
        Assert.Equal(new[] { "20240307,0,10,12,9,11,1500,0", "20240308,0,11,13,10,12,1600,0" }, File.ReadAllLines(files["ABC"]));
        Assert.Equal(new[] { "20240307,0,20,22,19,21,2500,7" }, File.ReadAllLines(files["XYZ"]));
    }

    private static PriceBar3 Bar(int day, double close)
    {
        PriceBar3 bar = new PriceBar3();
        bar.SetTimestamp(new DateTime(2024, 3, day));
        bar.SetOpen(close - 1);
        bar.SetHigh(close + 2);
        bar.SetLow(close - 2);
        bar.SetClose(close);
        bar.SetVolume(day * 100);
        return bar;
    }

    /// <summary>
    /// A second batch that overlaps the stored bars replaces them from its first bar on and keeps
    /// the older ones; every bar, the last one included, reads back.
    /// </summary>
    [Fact]
    public void MetaTraderHistoryWrittenByRecordLogReadsBackWithTheSameBars()
    {
        string folder = NewFolder();
        using (RecordLog log = new RecordLog(folder, "eurusd", null, 1440))
        {
            log.WriteRecords(new List<PriceBar3> { Bar(4, 10), Bar(5, 11), Bar(6, 12) });
        }
        using (RecordLog log = new RecordLog(folder, "eurusd", null, 1440))
        {
            log.WriteRecords(new List<PriceBar3> { Bar(6, 13), Bar(7, 14) });
        }

        string file = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Single();
        LogHeader header;
        List<PriceBar3> bars = RecordLog.ReadAll(Path.GetDirectoryName(file), Path.GetFileName(file), out header);

        Assert.Equal("EURUSD", header.GetSymbol());
        Assert.Equal(1440, header.GetFormat());
        Assert.Equal(new[] { 4, 5, 6, 7 }, bars.Select(b => b.GetTimestamp().Day));
        Assert.Equal(new[] { 10.0, 11, 13, 14 }, bars.Select(b => b.GetClose()));
        Assert.Equal(new[] { 400.0, 500, 600, 700 }, bars.Select(b => b.GetVolume()));
        Assert.Equal(new[] { 12.0, 15, 11 }, new[] { bars[2].GetOpen(), bars[2].GetHigh(), bars[2].GetLow() });
    }
}
