using System;

/// <summary>
/// The last quote HistoricalDataCache stored for a name: its time, its close (positionX) and its
/// volume (positionY).
/// </summary>
internal sealed class PositionSample
{
    internal DateTime lastSeen;
    internal float positionX;
    internal float positionY;
}
