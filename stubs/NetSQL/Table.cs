// Stands in for the NetSQL library (file-backed tables); only what HistoricalDataCache calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NetSQL
{
    /// <summary>
    /// An open table file. Every write goes to the file at once.
    /// </summary>
    public sealed class Table : TableBase, IDisposable
    {
        private readonly FileStream stream;
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;
        private readonly long dataStart;

        public Table(string path, FileAccess access, FileShare share)
        {
            this.File = path;
            this.stream = new FileStream(path, FileMode.Open, access, share);
            this.reader = new BinaryReader(this.stream, Encoding.UTF8, true);
            this.writer = new BinaryWriter(this.stream, Encoding.UTF8, true);
            this.ReadHeader(this.reader);
            this.dataStart = this.stream.Position;
        }

        private long RowCount()
        {
            return (this.stream.Length - this.dataStart) / this.rowLength;
        }

        private object[] ReadRow(long rowId)
        {
            this.stream.Position = this.dataStart + rowId * this.rowLength;
            object[] row = new object[this.names.Length];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = this.ReadValue(this.reader, i);
            }
            return row;
        }

        private void WriteRow(long rowId, object[] row)
        {
            this.stream.Position = this.dataStart + rowId * this.rowLength;
            for (int i = 0; i < row.Length; i++)
            {
                this.WriteValue(this.writer, i, row[i]);
            }
            this.writer.Flush();
        }

        private void SetValues(object[] row, string[] fields, object[] values)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                int column = this.IndexOf(fields[i]);
                row[column] = this.ToColumnType(values[i], column);
            }
        }

        /// <summary>
        /// Appends a row. Columns not named get 0 or an empty text; the row id column gets the new
        /// row's id, which is also handed back in rowId.
        /// </summary>
        public void Insert(string[] fields, object[] values, ref long rowId)
        {
            object[] row = new object[this.names.Length];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = (this.types[i] == TypeCode.String) ? string.Empty : this.ToColumnType(0, i);
            }
            this.SetValues(row, fields, values);
            long id = this.RowCount();
            row[0] = this.ToColumnType(id, 0);
            this.WriteRow(id, row);
            rowId = id;
        }

        public void UpdateRecord(string[] fields, object[] values, long rowId)
        {
            if ((rowId < 0) || (rowId >= this.RowCount()))
            {
                throw new ArgumentOutOfRangeException("rowId", rowId, "No such row in " + this.File);
            }
            object[] row = this.ReadRow(rowId);
            this.SetValues(row, fields, values);
            this.WriteRow(rowId, row);
        }

        /// <summary>
        /// Updates every row that meets all the tests of where: "column op value", joined by AND,
        /// op one of = == != &lt;&gt; &lt; &lt;= &gt; &gt;=, text values in single quotes.
        /// </summary>
        public void UpdateRecord(string[] fields, object[] values, string where)
        {
            List<Condition> conditions = new List<Condition>();
            foreach (string test in Regex.Split(where.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                Match match = Regex.Match(test, @"^(\w+)\s*(==|=|!=|<>|<=|>=|<|>)\s*('(?:[^']|'')*'|[^\s']+)$");
                if (!match.Success)
                {
                    throw new ArgumentException("Cannot read the condition \"" + test + "\"", "where");
                }
                string value = match.Groups[3].Value;
                if (value.StartsWith("'"))
                {
                    value = value.Substring(1, value.Length - 2).Replace("''", "'");
                }
                conditions.Add(new Condition(match.Groups[1].Value, value, ParseOperator(match.Groups[2].Value)));
            }
            long count = this.RowCount();
            for (long rowId = 0; rowId < count; rowId++)
            {
                object[] row = this.ReadRow(rowId);
                if (conditions.TrueForAll(c => c.Matches(row[this.IndexOf(c.Field)])))
                {
                    this.SetValues(row, fields, values);
                    this.WriteRow(rowId, row);
                }
            }
        }

        private static ConditionOperator ParseOperator(string text)
        {
            switch (text)
            {
                case "=":
                case "==":
                    return ConditionOperator.Equal;
                case "!=":
                case "<>":
                    return ConditionOperator.NotEqual;
                case "<":
                    return ConditionOperator.LessThan;
                case "<=":
                    return ConditionOperator.LessThanEqualTo;
                case ">":
                    return ConditionOperator.GreaterThan;
            }
            return ConditionOperator.GreaterThanEqualTo;
        }

        /// <summary>
        /// The rows meeting condition, in the order they were inserted.
        /// </summary>
        public List<Row> Query(Condition condition)
        {
            int column = this.IndexOf(condition.Field);
            List<Row> rows = new List<Row>();
            long count = this.RowCount();
            for (long rowId = 0; rowId < count; rowId++)
            {
                object[] row = this.ReadRow(rowId);
                if (condition.Matches(row[column]))
                {
                    rows.Add(new Row(this.names, row));
                }
            }
            return rows;
        }

        public void Dispose()
        {
            this.stream.Dispose();
        }
    }
}
