/// <summary>
/// Plain data holder with no methods; every array field stays null until a caller assigns one.
/// </summary>
internal sealed class SampleSeries
{
    internal string Label;
    internal System.DateTime[] Timestamps;
    internal float[] Readings;
    internal float[] Baselines;
    internal float[] Tolerances;
    internal float[] Scales;
    internal int[] Indices;
    internal int[] Counts;
}
