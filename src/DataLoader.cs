using System.Collections.Generic;
using System.IO;

/// <summary>
/// The standard CSV output: a folder with one subfolder per market and in it one file per symbol,
/// named after the symbol, holding that symbol's lines.
/// </summary>
internal static class DataLoader
{
    private const string Extension = ".csv";

    /// <summary>
    /// Appends each line of csvFile to the file of its symbol, the text before the first comma,
    /// under folder\market.
    /// </summary>
    internal static void ImportStandardCsv(string folder, string market, string csvFile)
    {
        string marketFolder = Path.Combine(folder, market);
        Directory.CreateDirectory(marketFolder);
        Dictionary<string, List<string>> linesBySymbol = new Dictionary<string, List<string>>();
        foreach (string line in File.ReadAllLines(csvFile))
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            string symbol = line.Split(',')[0].Trim();
            List<string> lines;
            if (!linesBySymbol.TryGetValue(symbol, out lines))
            {
                lines = new List<string>();
                linesBySymbol.Add(symbol, lines);
            }
            lines.Add(line);
        }
        foreach (KeyValuePair<string, List<string>> pair in linesBySymbol)
        {
            File.AppendAllLines(Path.Combine(marketFolder, pair.Key + Extension), pair.Value);
        }
    }

    /// <summary>
    /// The symbols that have a file under folder\market.
    /// </summary>
    internal static IEnumerable<string> GetSymbols(string folder, string market)
    {
        List<string> symbols = new List<string>();
        string marketFolder = Path.Combine(folder, market);
        if (Directory.Exists(marketFolder))
        {
            foreach (string file in Directory.GetFiles(marketFolder, "*" + Extension))
            {
                symbols.Add(Path.GetFileNameWithoutExtension(file));
            }
        }
        return symbols;
    }
}
