/*
 * Internal enum of three exchange kinds: stock, commodity and forex.
 */
namespace MelroRa.Utils
{
    internal enum ExchangeType
    {
        Stock,
        Commodity,
        Forex
    }
}
