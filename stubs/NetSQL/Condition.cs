// Stands in for the NetSQL library (file-backed tables); only what HistoricalDataCache calls.
using System;
using System.Globalization;

namespace NetSQL
{
    /// <summary>
    /// A test of one column against a value. The value is converted to the column's type before
    /// comparing, so a boxed byte 0 matches a byte column and the text "5" a long column.
    /// </summary>
    public sealed class Condition
    {
        internal readonly string Field;
        internal readonly object Value;
        internal readonly ConditionOperator Operator;

        public Condition(string field, object value, ConditionOperator op)
        {
            this.Field = field;
            this.Value = value;
            this.Operator = op;
        }

        internal bool Matches(object columnValue)
        {
            object value = Convert.ChangeType(this.Value, columnValue.GetType(), CultureInfo.InvariantCulture);
            int order = ((IComparable) columnValue).CompareTo(value);
            switch (this.Operator)
            {
                case ConditionOperator.Equal:
                    return order == 0;
                case ConditionOperator.NotEqual:
                    return order != 0;
                case ConditionOperator.LessThan:
                    return order < 0;
                case ConditionOperator.LessThanEqualTo:
                    return order <= 0;
                case ConditionOperator.GreaterThan:
                    return order > 0;
                default:
                    return order >= 0;
            }
        }
    }
}
