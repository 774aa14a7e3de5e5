// Stand-in for METALIBLib.MLWriterClass, the data writer of the COM interop library METALIBLib
// (a charting program's data folder writer), which can't be had here. Only the members the
// program calls. A data directory is kept as plain text files, so an export can be read back:
//   securities.txt  the list of securities, one a line, tab-separated: file number, symbol, name,
//                   periodicity, interval, session start and stop (HHmm), the last three
//                   empty for a DAILY security;
//   F<number>.txt   one per security, one record a line, comma-separated in invariant culture:
//                   date (yyyyMMdd), time (HHmm), open, high, low, close, volume, open interest.
// A security's records are read when it is opened and written when it is closed (CloseSecurity,
// CloseDirectory, or opening another). Symbols compare case-insensitively. Failures throw
// COMException, as calls into the interop library do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace METALIBLib
{
    public class MLWriterClass
    {
        private const string ListFileName = "securities.txt";

        private string directory;
        private string securityFile;
        private List<Record> records;

        public virtual void OpenDirectory(string path)
        {
            CloseDirectory();
            if (!File.Exists(Path.Combine(path, ListFileName)))
            {
                throw new COMException("Not a data directory: " + path);
            }
            directory = path;
        }

        /// <summary>
        /// Makes path a data directory (creating the folder if needed) and opens it.
        /// </summary>
        public virtual void CreateDirectory(string path)
        {
            CloseDirectory();
            Directory.CreateDirectory(path);
            string list = Path.Combine(path, ListFileName);
            if (!File.Exists(list))
            {
                File.WriteAllText(list, string.Empty);
            }
            directory = path;
        }

        public virtual void CloseDirectory()
        {
            CloseSecurity();
            directory = null;
        }

        public virtual bool get_bSymbolExistsEx2(string symbol, INTERVAL interval)
        {
            return FindSecurity(symbol, null, interval) != null;
        }

        public virtual void OpenSecurityByNameEx(string symbol, PERIODICITY periodicity, INTERVAL interval)
        {
            string[] entry = FindSecurity(symbol, periodicity, interval);
            if (entry == null)
            {
                throw new COMException("No security " + symbol + " " + periodicity + " " + interval);
            }
            OpenSecurity(entry[0]);
        }

        /// <summary>
        /// Adds an intraday security to the list and leaves it open for its records.
        /// </summary>
        public virtual void AppendIntradaySecurity(string symbol, string name, INTERVAL interval, int startTime, int stopTime)
        {
            if (FindSecurity(symbol, PERIODICITY.INTRADAY, interval) != null)
            {
                throw new COMException("Security exists: " + symbol + " " + interval);
            }
            AddSecurity(symbol, name, PERIODICITY.INTRADAY, interval.ToString(),
                startTime.ToString("0000", CultureInfo.InvariantCulture), stopTime.ToString("0000", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Adds a security of a periodicity without interval or session (DAILY) to the list and
        /// leaves it open for its records.
        /// </summary>
        public virtual void AppendSecurity(string symbol, string name, PERIODICITY periodicity)
        {
            if (ReadList().Any(e => string.Equals(e[1], symbol, StringComparison.OrdinalIgnoreCase) && e[3] == periodicity.ToString()))
            {
                throw new COMException("Security exists: " + symbol + " " + periodicity);
            }
            AddSecurity(symbol, name, periodicity, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Opens the first security of the list with that symbol.
        /// </summary>
        public virtual void OpenSecurityBySymbol(string symbol)
        {
            string[] entry = ReadList().FirstOrDefault(e => string.Equals(e[1], symbol, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                throw new COMException("No security " + symbol);
            }
            OpenSecurity(entry[0]);
        }

        public virtual void CloseSecurity()
        {
            if (securityFile == null)
            {
                return;
            }
            File.WriteAllLines(securityFile, records.Select(r => r.ToString()));
            securityFile = null;
            records = null;
        }

        public virtual void AppendIntradayDataRec(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            RequireSecurity();
            records.Add(new Record(date, time, open, high, low, close, volume, openInterest));
        }

        public virtual void AppendDataRec(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            RequireSecurity();
            records.Add(new Record(date, time, open, high, low, close, volume, openInterest));
        }

        /// <summary>
        /// Replaces the security's last record.
        /// </summary>
        public virtual void ChangeLastPriceRecord(int date, int time, float open, float high, float low, float close, float volume, float openInterest)
        {
            RequireSecurity();
            if (records.Count == 0)
            {
                throw new COMException("No record to change");
            }
            records[records.Count - 1] = new Record(date, time, open, high, low, close, volume, openInterest);
        }

        /// <summary>
        /// Sets the prices of every record from fromDate/fromTime through toDate/toTime.
        /// </summary>
        public virtual void ChangePriceFieldsIntraday(int fromDate, int toDate, int fromTime, int toTime, float open, float high, float low, float close, float volume, float openInterest)
        {
            RequireSecurity();
            long from = Record.Key(fromDate, fromTime);
            long to = Record.Key(toDate, toTime);
            for (int i = 0; i < records.Count; i++)
            {
                long key = Record.Key(records[i].Date, records[i].Time);
                if (key >= from && key <= to)
                {
                    records[i] = new Record(records[i].Date, records[i].Time, open, high, low, close, volume, openInterest);
                }
            }
        }

        public virtual void DeleteIntradaySecRecord(int date, int time)
        {
            RequireSecurity();
            if (records.RemoveAll(r => r.Date == date && r.Time == time) == 0)
            {
                throw new COMException("No record at " + date + " " + time);
            }
        }

        /// <summary>
        /// Deletes the records of date whose time lies from fromTime through toTime.
        /// </summary>
        public virtual void DeleteIntradaySecRecordEx(int date, int fromTime, int toTime)
        {
            RequireSecurity();
            records.RemoveAll(r => r.Date == date && r.Time >= fromTime && r.Time <= toTime);
        }

        public virtual bool get_bTimeExists(int date, int time)
        {
            RequireSecurity();
            return records.Exists(r => r.Date == date && r.Time == time);
        }

        public virtual bool get_bDateExists(int date)
        {
            RequireSecurity();
            return records.Exists(r => r.Date == date);
        }

        /// <summary>
        /// Appends one record per element of the arrays (int dates and times, float values).
        /// </summary>
        public virtual void AppendDataRecArrayEx(ref Array dates, ref Array times, ref Array opens, ref Array highs, ref Array lows, ref Array closes, ref Array volumes, ref Array openInterests)
        {
            RequireSecurity();
            for (int i = 0; i < dates.Length; i++)
            {
                records.Add(new Record(Convert.ToInt32(dates.GetValue(i)), Convert.ToInt32(times.GetValue(i)),
                    Convert.ToSingle(opens.GetValue(i)), Convert.ToSingle(highs.GetValue(i)), Convert.ToSingle(lows.GetValue(i)),
                    Convert.ToSingle(closes.GetValue(i)), Convert.ToSingle(volumes.GetValue(i)), Convert.ToSingle(openInterests.GetValue(i))));
            }
        }

        /// <summary>
        /// Puts the security's records in date and time order (records at the same moment keep
        /// their order).
        /// </summary>
        public virtual void Sort()
        {
            RequireSecurity();
            records = records.OrderBy(r => Record.Key(r.Date, r.Time)).ToList();
        }

        /// <summary>
        /// Tells a running charting program to redraw from the files. None runs here, so there is
        /// no one to tell.
        /// </summary>
        public virtual void UpdateChart()
        {
        }

        private void AddSecurity(string symbol, string name, PERIODICITY periodicity, string interval, string startTime, string stopTime)
        {
            string[][] list = ReadList();
            int number = list.Length == 0 ? 1 : list.Max(e => int.Parse(e[0], CultureInfo.InvariantCulture)) + 1;
            string line = string.Join("\t", number.ToString(CultureInfo.InvariantCulture), symbol, name, periodicity.ToString(), interval, startTime, stopTime);
            File.AppendAllLines(Path.Combine(directory, ListFileName), new[] { line });
            File.WriteAllText(Path.Combine(directory, "F" + number.ToString(CultureInfo.InvariantCulture) + ".txt"), string.Empty);
            OpenSecurity(number.ToString(CultureInfo.InvariantCulture));
        }

        private void OpenSecurity(string number)
        {
            CloseSecurity();
            string file = Path.Combine(directory, "F" + number + ".txt");
            records = File.ReadAllLines(file).Where(l => l.Length > 0).Select(Record.Parse).ToList();
            securityFile = file;
        }

        /// <summary>
        /// The list entry of symbol at interval (and periodicity, unless null), or null.
        /// </summary>
        private string[] FindSecurity(string symbol, PERIODICITY? periodicity, INTERVAL interval)
        {
            return ReadList().FirstOrDefault(e => string.Equals(e[1], symbol, StringComparison.OrdinalIgnoreCase)
                && (periodicity == null || e[3] == periodicity.ToString()) && e[4] == interval.ToString());
        }

        private string[][] ReadList()
        {
            if (directory == null)
            {
                throw new COMException("No directory open");
            }
            return File.ReadAllLines(Path.Combine(directory, ListFileName)).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();
        }

        private void RequireSecurity()
        {
            if (securityFile == null)
            {
                throw new COMException("No security open");
            }
        }

        private sealed class Record
        {
            internal readonly int Date;
            internal readonly int Time;
            private readonly float[] values;

            internal Record(int date, int time, params float[] values)
            {
                Date = date;
                Time = time;
                this.values = values;
            }

            internal static long Key(int date, int time)
            {
                return (long)date * 10000 + time;
            }

            internal static Record Parse(string line)
            {
                string[] fields = line.Split(',');
                return new Record(int.Parse(fields[0], CultureInfo.InvariantCulture), int.Parse(fields[1], CultureInfo.InvariantCulture),
                    fields.Skip(2).Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray());
            }

            public override string ToString()
            {
                return string.Join(",", new[] { Date.ToString(CultureInfo.InvariantCulture), Time.ToString(CultureInfo.InvariantCulture) }
                    .Concat(values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            }
        }
    }
}
