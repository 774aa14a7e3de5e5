// Stands in for the NetSQL library (file-backed tables); only what HistoricalDataCache calls.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace NetSQL
{
    /// <summary>
    /// A table file: a header with the column names and types, then fixed-length rows in the order
    /// they were inserted. The first column holds the row id, the row's place in the file, which
    /// Insert assigns. Columns are byte, int, long, float, double or string; a string column takes
    /// the fixed number of bytes given to CreateTable.
    /// </summary>
    public abstract class TableBase
    {
        protected string[] names;
        protected TypeCode[] types;
        protected int stringLength;
        protected int rowLength;

        public string File { get; protected set; }

        public static void CreateTable(string[] fields, Type[] types, int stringLength, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(fields.Length);
                for (int i = 0; i < fields.Length; i++)
                {
                    TypeCode type = Type.GetTypeCode(types[i]);
                    SizeOf(type, stringLength);
                    writer.Write(fields[i]);
                    writer.Write((byte) type);
                }
                writer.Write(stringLength);
            }
        }

        protected void ReadHeader(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            this.names = new string[count];
            this.types = new TypeCode[count];
            for (int i = 0; i < count; i++)
            {
                this.names[i] = reader.ReadString();
                this.types[i] = (TypeCode) reader.ReadByte();
            }
            this.stringLength = reader.ReadInt32();
            this.rowLength = 0;
            foreach (TypeCode type in this.types)
            {
                this.rowLength += SizeOf(type, this.stringLength);
            }
        }

        protected int IndexOf(string field)
        {
            for (int i = 0; i < this.names.Length; i++)
            {
                if (string.Compare(this.names[i], field, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return i;
                }
            }
            throw new ArgumentException("No column " + field + " in " + this.File);
        }

        protected object ToColumnType(object value, int column)
        {
            if (this.types[column] == TypeCode.String)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, this.types[column], CultureInfo.InvariantCulture);
        }

        private static int SizeOf(TypeCode type, int stringLength)
        {
            switch (type)
            {
                case TypeCode.Byte:
                    return 1;
                case TypeCode.Int32:
                case TypeCode.Single:
                    return 4;
                case TypeCode.Int64:
                case TypeCode.Double:
                    return 8;
                case TypeCode.String:
                    return stringLength;
            }
            throw new NotSupportedException("Column type " + type);
        }

        protected object ReadValue(BinaryReader reader, int column)
        {
            switch (this.types[column])
            {
                case TypeCode.Byte:
                    return reader.ReadByte();
                case TypeCode.Int32:
                    return reader.ReadInt32();
                case TypeCode.Int64:
                    return reader.ReadInt64();
                case TypeCode.Single:
                    return reader.ReadSingle();
                case TypeCode.Double:
                    return reader.ReadDouble();
            }
            return Encoding.UTF8.GetString(reader.ReadBytes(this.stringLength)).TrimEnd('\0');
        }

        protected void WriteValue(BinaryWriter writer, int column, object value)
        {
            switch (this.types[column])
            {
                case TypeCode.Byte:
                    writer.Write((byte) value);
                    return;
                case TypeCode.Int32:
                    writer.Write((int) value);
                    return;
                case TypeCode.Int64:
                    writer.Write((long) value);
                    return;
                case TypeCode.Single:
                    writer.Write((float) value);
                    return;
                case TypeCode.Double:
                    writer.Write((double) value);
                    return;
            }
            // Longer text is cut at the column width; shorter text is padded with zero bytes.
            byte[] text = new byte[this.stringLength];
            byte[] bytes = Encoding.UTF8.GetBytes((string) value);
            Array.Copy(bytes, text, Math.Min(bytes.Length, text.Length));
            writer.Write(text);
        }
    }
}
