// Stands in for the NetSQL library (file-backed tables); only what HistoricalDataCache calls.
namespace NetSQL
{
    /// <summary>
    /// One column of a row read from a table, boxed as the column's type.
    /// </summary>
    public sealed class FieldInstance
    {
        internal FieldInstance(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }
    }
}
