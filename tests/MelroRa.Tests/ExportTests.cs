using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

public class ExportTests
{
    private sealed class LogController : ClientFormBase
    {
        public readonly List<string> Lines = new List<string>();

        public override object Dispatch(UiLayer layer, int code, object sender, object data)
        {
            if (layer == UiLayer.ConsoleLog)
            {
                Lines.Add(data.ToString());
            }
            return null;
        }
    }

    private static string S(int id)
    {
        return StringResources.DecodeString(id);
    }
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

    /// <summary>
    /// A stored entry whose scope is the third charting target (the standard CSV folder), with
    /// one feed of its market in the settings: the day page the exporter downloads is fed from a
    /// local file (WebClient reads an address that is no URI as a path), written in the page's
    /// own tag and month names. Each row becomes the program's day line, which the standard CSV
    /// folder keeps per symbol; under the string stand-in that line is the format's token.
    /// </summary>
    [Fact]
    public void StoredEntryDownloadFedWithALocalPageWritesItsRecordsForTheChosenProgram()
    {
        string folder = NewFolder();
        string market = S(-1158658742);
        XmlDocument original = XmlSettingsStore.LoadDocument();
        XmlDocument settings = XmlSettingsStore.LoadDocument();
        XmlNode channel = settings.DocumentElement.SelectSingleNode("WorldChannel")
            ?? settings.DocumentElement.AppendChild(settings.CreateElement("WorldChannel"));
        XmlElement security = settings.CreateElement("Security");
        security.SetAttribute("Exchange", "ABC");
        channel.AppendChild(settings.CreateElement(market)).AppendChild(settings.CreateElement("Securities")).AppendChild(security);
        XmlSettingsStore.SaveDocument(settings);

        string block = S(-1158661830), row = S(-1158661850), cell = S(-1158661675);
        Func<string[], string> rowOf = cells => "<" + row + ">" + string.Concat(cells.Select(c => "<" + cell + ">" + c + "</" + cell + ">")) + "</" + row + ">";
        string page = string.Concat(Enumerable.Repeat("<" + block + ">", 4))
            + rowOf(new[] { "Date", "Open", "High", "Low", "Close" })
            + rowOf(new[] { "7 " + S(-1158660249), "10", "12", "9", "11" })
            + rowOf(new[] { "8 " + S(-1158660249), "11", "13", "10", "12" })
            + "</" + block + ">";
        string workingFolder = Environment.CurrentDirectory;
        Environment.CurrentDirectory = folder;
        File.WriteAllText(S(-1158667919), page);

        StoredEntry entry = new StoredEntry();
        entry.SetScope(S(-1158645471));
        LogController controller = new LogController();
        try
        {
            new ScheduleExporter(controller).ExportSchedule(new DateTime(2024, 3, 7), new DateTime(2024, 3, 7), Path.Combine(folder, "eod"), entry);
        }
        finally
        {
            Environment.CurrentDirectory = workingFolder;
            XmlSettingsStore.SaveDocument(original);
        }

        Assert.Contains(S(-1158661512) + "ABC" + S(-1158661522) + "2", controller.Lines);
        Assert.Equal(new[] { S(-1158645971) }, DataLoader.GetSymbols(Path.Combine(folder, "eod"), market));
        Assert.Equal(new[] { S(-1158645971), S(-1158645971) }, File.ReadAllLines(Path.Combine(folder, "eod", market, S(-1158645971) + ".csv")));
    }
}
