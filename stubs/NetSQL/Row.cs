// Stands in for the NetSQL library (file-backed tables); only what HistoricalDataCache calls.
using System;
using System.Collections.Generic;

namespace NetSQL
{
    /// <summary>
    /// A row as read by Table.Query; columns are found by name, ignoring case.
    /// </summary>
    public sealed class Row
    {
        private readonly Dictionary<string, FieldInstance> fields = new Dictionary<string, FieldInstance>(StringComparer.OrdinalIgnoreCase);

        internal Row(string[] names, object[] values)
        {
            for (int i = 0; i < names.Length; i++)
            {
                this.fields[names[i]] = new FieldInstance(values[i]);
            }
        }

        public FieldInstance this[string name]
        {
            get { return this.fields[name]; }
        }
    }
}
