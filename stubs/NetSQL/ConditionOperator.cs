// Stands in for the NetSQL library (file-backed tables); only what HistoricalDataCache calls.
namespace NetSQL
{
    public enum ConditionOperator
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanEqualTo,
        GreaterThan,
        GreaterThanEqualTo
    }
}
