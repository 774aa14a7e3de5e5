using System;
using System.Collections.Generic;
using METALIBLib;

/// <summary>
/// Writes end-of-day bars from a CSV file into a Zenranix data folder through METALIBLib's writer,
/// one daily security per symbol, and lists the securities the folder holds. The folder stays open
/// until Dispose.
/// </summary>
internal sealed class ZenranixWriter : IDisposable
{
    private readonly string directory;
    private readonly MLWriterClass writer = new MLWriterClass();

    internal ZenranixWriter(string directory)
    {
        this.directory = directory;
        // As in ZenraNixExporter, a folder that can't be opened is taken as not made yet.
        try
        {
            writer.OpenDirectory(directory);
        }
        catch
        {
            writer.CreateDirectory(directory);
        }
    }

    /// <summary>
    /// Reads lines of symbol, name, date (month, day and year joined by the date separator), open,
    /// high, low, close, volume and an optional open interest. A line that doesn't parse is logged
    /// and skipped; a day the security already holds is left as it is.
    /// </summary>
    internal void ImportCsvFile(string csvPath)
    {
        string[] dateSeparator = new string[] { StringResources.DecodeString(-1158655281) };
        List<string> stored = new List<string>(ReadSymbols());
        string openSymbol = null;
        foreach (string line in System.IO.File.ReadAllLines(csvPath))
        {
            string[] fields = line.Split(',');
            string[] dateParts = (fields.Length >= 8) ? fields[2].Trim().Split(dateSeparator, StringSplitOptions.None) : new string[0];
            int month = 0, day = 0, year = 0;
            float open = 0, high = 0, low = 0, close = 0, volume = 0, openInterest = 0;
            bool parsed = dateParts.Length == 3
                && int.TryParse(dateParts[0], out month) && int.TryParse(dateParts[1], out day) && int.TryParse(dateParts[2], out year)
                && float.TryParse(fields[3], out open) && float.TryParse(fields[4], out high) && float.TryParse(fields[5], out low)
                && float.TryParse(fields[6], out close) && float.TryParse(fields[7], out volume)
                && (fields.Length == 8 || float.TryParse(fields[8], out openInterest));
            if (!parsed)
            {
                Diagnostics.Log(TraceCategory.Warning, "Zenranix import skips line {0}", new object[] { line });
                continue;
            }
            string symbol = fields[0].Trim();
            if (symbol != openSymbol)
            {
                CloseSecurity(openSymbol);
                if (stored.Exists(s => string.Compare(s, symbol, true) == 0))
                {
                    writer.OpenSecurityBySymbol(symbol);
                }
                else
                {
                    writer.AppendSecurity(symbol, fields[1].Trim(), PERIODICITY.DAILY);
                    stored.Add(symbol);
                }
                openSymbol = symbol;
            }
            int date = year * 10000 + month * 100 + day;
            if (!writer.get_bDateExists(date))
            {
                writer.AppendDataRec(date, 0, open, high, low, close, volume, openInterest);
            }
        }
        CloseSecurity(openSymbol);
    }

    /// <summary>
    /// The symbols of every security in the folder.
    /// </summary>
    internal IEnumerable<string> ReadSymbols()
    {
        List<string> symbols = new List<string>();
        MLReaderClass reader = new MLReaderClass();
        reader.OpenDirectory(directory);
        for (int i = 0; i < reader.iSymbolCount; i++)
        {
            symbols.Add(reader.get_sSymbol(i));
        }
        reader.CloseDirectory();
        return symbols;
    }

    private void CloseSecurity(string symbol)
    {
        if (symbol != null)
        {
            writer.Sort();
            writer.CloseSecurity();
        }
    }

    public void Dispose()
    {
        writer.CloseDirectory();
    }
}
