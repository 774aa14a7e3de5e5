using System;

/// <summary>
/// One row of market data as the importers and exporters pass it on: a day bar (symbol, name,
/// date, open, high, low, close, volume, open interest), a quote (timestamp, description, bid,
/// offer, last, settlement) or an earnings report row (estimate changes in percent, EPS).
/// </summary>
internal sealed class DataRecord
{
    /// <summary>
    /// No field is set at construction. Each getter returns null, DateTime.MinValue or 0 until its
    /// setter runs.
    /// </summary>
    private string symbol;
    private string name;
    private DateTime date;
    /// <summary>
    /// Prices are float, so they keep about 7 significant digits; for example, 1234567.89 is held
    /// as 1234567.875.
    /// </summary>
    private float open;
    private float high;
    private float low;
    private float close;
    /// <summary>
    /// Volume and open interest are int, so they hold at most 2,147,483,647.
    /// </summary>
    private int volume;
    private int openInterest;
    /// <summary>
    /// Date and Timestamp are separate; setting one leaves the other unchanged, and neither sets
    /// DateTime.Kind.
    /// </summary>
    private DateTime timestamp;
    private string description;
    private float bid;
    private float offer;
    private float last;
    private float settlement;
    private float currentQuarterChange;
    private float nextQuarterChange;
    private float currentYearChange;
    private float nextYearChange;
    /// <summary>
    /// The EPS fields are int and hold no fraction. Whatever scale a caller applies is not recorded
    /// here.
    /// </summary>
    private int currentQuarterEps;
    private int nextYearEps;
    // The period and time columns of the import file; no reader fills them, so they stay null.
    private string period;
    private string time;

    public string GetSymbol() { return symbol; }
    public void SetSymbol(string value) { symbol = value; }
    public string GetName() { return name; }
    public void SetName(string value) { name = value; }
    public DateTime GetDate() { return date; }
    public void SetDate(DateTime value) { date = value; }
    public float GetOpen() { return open; }
    public void SetOpen(float value) { open = value; }
    public float GetHigh() { return high; }
    public void SetHigh(float value) { high = value; }
    public float GetLow() { return low; }
    public void SetLow(float value) { low = value; }
    public float GetClose() { return close; }
    public void SetClose(float value) { close = value; }
    public int GetVolume() { return volume; }
    public void SetVolume(int value) { volume = value; }
    public int GetOpenInterest() { return openInterest; }
    public void SetOpenInterest(int value) { openInterest = value; }
    public DateTime GetTimestamp() { return timestamp; }
    public void SetTimestamp(DateTime value) { timestamp = value; }
    public string GetDescription() { return description; }
    public void SetDescription(string value) { description = value; }
    public float GetBid() { return bid; }
    public void SetBid(float value) { bid = value; }
    public float GetOffer() { return offer; }
    public void SetOffer(float value) { offer = value; }
    public float GetLast() { return last; }
    public void SetLast(float value) { last = value; }
    public float GetSettlement() { return settlement; }
    public void SetSettlement(float value) { settlement = value; }
    public float GetCurrentQuarterChange() { return currentQuarterChange; }
    public void SetCurrentQuarterChange(float value) { currentQuarterChange = value; }
    public float GetNextQuarterChange() { return nextQuarterChange; }
    public void SetNextQuarterChange(float value) { nextQuarterChange = value; }
    public float GetCurrentYearChange() { return currentYearChange; }
    public void SetCurrentYearChange(float value) { currentYearChange = value; }
    public float GetNextYearChange() { return nextYearChange; }
    public void SetNextYearChange(float value) { nextYearChange = value; }
    public int GetCurrentQuarterEps() { return currentQuarterEps; }
    public void SetCurrentQuarterEps(int value) { currentQuarterEps = value; }
    public int GetNextYearEps() { return nextYearEps; }
    public void SetNextYearEps(int value) { nextYearEps = value; }
    public string GetPeriod() { return period; }
    public string GetTime() { return time; }
}
