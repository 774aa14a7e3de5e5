using System;
using System.Collections.Generic;

/// <summary>
/// One batch of quotes from a feed: the quotes, their kind, when the batch was taken, a refresh
/// sequence number (start ticks) and the minute it was last processed for (end ticks).
/// </summary>
internal sealed class ScanResult
{
    private List<QuoteRecord> results = new List<QuoteRecord>();
    private FeedDataType source;
    private DateTime timestamp = DateTime.Now;
    private long startTicks;
    private long endTicks;

    public List<QuoteRecord> GetResults() { return results; }
    public void SetResults(List<QuoteRecord> value) { results = value; }
    public FeedDataType GetSource() { return source; }
    public void SetSource(FeedDataType value) { source = value; }
    public DateTime GetTimestamp() { return timestamp; }
    public void SetTimestamp(DateTime value) { timestamp = value; }
    public long GetStartTicks() { return startTicks; }
    public void SetStartTicks(long value) { startTicks = value; }
    public long GetEndTicks() { return endTicks; }
    public void SetEndTicks(long value) { endTicks = value; }
}
