/*
 * Holds a symbol, its alias and a timestamp together as one mutable record with public fields.
 */
using System;

internal sealed class TimedSymbol {
    public string Symbol;
    public string Alias;
    public DateTime Timestamp;

    internal TimedSymbol(string symbol, string alias, DateTime timestamp) {
        this.Symbol = symbol;
        this.Alias = alias;
        this.Timestamp = timestamp;
    }
}
