/// <summary>
/// Holds a symbol, an exchange and a description as plain get/set fields, plus an active flag that
/// starts false and changes only through SetActive. The parameterless constructor leaves all three
/// strings null. ToString passes symbol, exchange and description, in that order, as arguments 0, 1
/// and 2 to string.Format with a format string taken from the resources.
/// </summary>
internal sealed class TickerInfo
{
    private string symbol;
    private string exchange;
    private string description;
    private bool active;

    internal TickerInfo()
    {
    }

    internal TickerInfo(
      string symbol,
      string exchange,
      string description)
    {
        this.symbol = symbol;
        this.exchange = exchange;
        this.description = description;
    }

    internal string GetSymbol()
    {
        return symbol;
    }

    internal void SetSymbol(
      string value)
    {
        symbol = value;
    }

    internal string GetExchange()
    {
        return exchange;
    }

    internal void SetExchange(
      string value)
    {
        exchange = value;
    }

    internal string GetDescription()
    {
        return description;
    }

    internal void SetDescription(
      string value)
    {
        description = value;
    }

    internal bool IsActive()
    {
        return active;
    }

    internal void SetActive(
      bool value)
    {
        active = value;
    }

    public override string ToString()
    {
        string text = string.Format(StringResources.DecodeString(-1158554944), symbol, exchange, description);
        return text;
    }
}
