using System;

/// <summary>
/// A symbol's series as DesktopAutomation.LoadChartData reads it from the charting program. Every
/// array holds one entry per bar.
/// </summary>
internal sealed class MetricsData
{
    internal string title;
    internal DateTime[] timestamps;
    internal float[] channel1;
    internal float[] channel2;
    internal float[] channel3;
    internal float[] channel4;
    internal int[] counts;
    internal int[] offsets;
}
