/// <summary>
/// Finds the Calendar of an exchange by name in the exchange list that ExchangeConfig serves.
/// </summary>
internal static class CalendarFactory
{
    /// <summary>
    /// The name is trimmed and upper-cased, as the list keeps it. Null when it is not listed.
    /// </summary>
    internal static Calendar GetCalendar(string name)
    {
        return ExchangeConfig.AddExchangeDetails(name.Trim().ToUpper());
    }
}
