/*
 * Holds one security's quote state as a mutable record: identity strings, price fields, selection
 * and flag state, and an arbitrary tag. Price fields start at -1, which UpdateCurrentPrice and
 * SetLastPrice treat as not yet set, while ratio and delta start at 0. Those two setters keep the
 * previous value and a change figure, which RecordConverter filters on. Name and code are capped
 * at 30 and 15 characters, and each cut is logged.
 */
using System;

internal sealed class QuoteRecord
{
    private string code;
    private string name;
    private string displayName;
    private string notes;
    /// <summary>
    /// The -1 means not set. The checks test for negative values, so a real price of 0 counts as
    /// set.
    /// </summary>
    private float openPrice = -1f;
    private float highPrice = -1f;
    private float lowPrice = -1f;
    private float closePrice = -1f;
    private float volume = -1f;
    private float minPrice = -1f;
    private float targetPrice = -1f;
    private float stopPrice = -1f;
    private float currentPrice = -1f;
    private float lastPrice = -1f;
    private float ratio = 0.0f;
    private float previousLastPrice = -1f;
    private DateTime timestamp;
    private bool selected;
    private float previousPrice = -1f;
    private object tag;
    private bool enabled = true;
    private bool flagged;
    private float delta;

    internal QuoteRecord()
    {
    }

    /// <summary>
    /// name and code must be non-null because their Length is read. The display name is not set
    /// here and stays null until SetName or SetDisplayName is called.
    /// </summary>
    internal QuoteRecord(
      string code,
      string name,
      float openPrice,
      float highPrice,
      float lowPrice,
      float closePrice,
      float volume,
      float lastPrice)
    {
        // A length of 30 or more is logged and cut to the first 30 characters. A 35-character name
        // keeps 30, and an exactly 30-character name is logged but unchanged.
        if (name.Length >= 30)
        {
            object[] objArray = new object[1]
            {
      name
            };
            Diagnostics.LogInfo(StringResources.DecodeString(-1158555031), objArray);
            name = name.Substring(0, 30);
        }
        // Same rule for code, with a limit of 15.
        if (code.Length >= 15)
        {
            object[] objArray = new object[1]
            {
      code
            };
            Diagnostics.LogInfo(StringResources.DecodeString(-1158555082), objArray);
            code = code.Substring(0, 15);
        }
        this.code = code;
        this.name = name;
        this.openPrice = openPrice;
        this.highPrice = highPrice;
        this.lowPrice = lowPrice;
        this.closePrice = closePrice;
        this.volume = volume;
        this.lastPrice = lastPrice;
    }

    internal string GetCode()
    {
        return code;
    }

    /// <summary>
    /// Unlike SetName, this accepts null and stores it as is. Only non-null values of 15 or more
    /// characters are logged and truncated.
    /// </summary>
    internal void SetCode(
      string value)
    {
        if (value != null && value.Length >= 15)
        {
            object[] objArray = new object[1]
            {
      value
            };
            Diagnostics.LogInfo(StringResources.DecodeString(-1158555082), objArray);
            code = value.Substring(0, 15);
        }
        else
            code = value;
    }

    internal string GetName()
    {
        return name;
    }

    /// <summary>
    /// value must not be null. The stored, possibly truncated name also becomes the display name,
    /// overwriting any earlier SetDisplayName.
    /// </summary>
    internal void SetName(
      string value)
    {
        if (value.Length >= 30)
        {
            object[] objArray = new object[1]
            {
      value
            };
            Diagnostics.LogInfo(StringResources.DecodeString(-1158555031), objArray);
            name = value.Substring(0, 30);
        }
        else
            name = value;
        displayName = name;
    }

    internal string GetDisplayName()
    {
        return displayName;
    }

    internal void SetDisplayName(
      string value)
    {
        displayName = value;
    }

    internal string GetNotes()
    {
        return notes;
    }

    internal void SetNotes(
      string value)
    {
        notes = value;
    }

    internal float GetOpenPrice()
    {
        return openPrice;
    }

    internal void SetOpenPrice(
      float value)
    {
        openPrice = value;
    }

    internal float GetHighPrice()
    {
        return highPrice;
    }

    internal void SetHighPrice(
      float value)
    {
        highPrice = value;
    }

    internal float GetLowPrice()
    {
        return lowPrice;
    }

    internal void SetLowPrice(
      float value)
    {
        lowPrice = value;
    }

    internal float GetClosePrice()
    {
        return closePrice;
    }

    internal void SetClosePrice(
      float value)
    {
        closePrice = value;
    }

    internal float GetVolume()
    {
        return volume;
    }

    internal void SetVolume(
      float value)
    {
        volume = value;
    }

    internal DateTime GetTimestamp()
    {
        return timestamp;
    }

    internal void SetTimestamp(
      DateTime value)
    {
        timestamp = value;
    }

    internal float GetMinPrice()
    {
        return minPrice;
    }

    internal void SetMinPrice(
      float value)
    {
        minPrice = value;
    }

    internal float GetTargetPrice()
    {
        return targetPrice;
    }

    internal void SetTargetPrice(
      float value)
    {
        targetPrice = value;
    }

    internal float GetStopPrice()
    {
        return stopPrice;
    }

    internal void SetStopPrice(
      float value)
    {
        stopPrice = value;
    }

    internal float GetDelta()
    {
        return delta;
    }

    internal void SetDelta(
      float value)
    {
        delta = value;
    }

    internal float GetPreviousPrice()
    {
        return previousPrice;
    }

    internal void SetPreviousPrice(
      float value)
    {
        previousPrice = value;
    }

    internal float GetRatio()
    {
        return ratio;
    }

    internal void SetRatio(
      float value)
    {
        ratio = value;
    }

    internal bool IsEnabled()
    {
        return enabled;
    }

    internal void SetEnabled(
      bool value)
    {
        enabled = value;
    }

    internal float GetCurrentPrice()
    {
        return currentPrice;
    }

    /// <summary>
    /// Moves the old current price into previousPrice, and minPrice is seeded only while it is
    /// still negative. On the first update of an enabled record, previous is set to the new price.
    /// For a fresh record, UpdateCurrentPrice(10) gives current 10, previous 10 and min 10; a later
    /// UpdateCurrentPrice(11) gives previous 10. A disabled record keeps previous at -1 after its
    /// first update.
    /// </summary>
    internal void UpdateCurrentPrice(
      float value)
    {
        previousPrice = currentPrice;
        currentPrice = value;
        if (minPrice < 0.0f)
            minPrice = currentPrice;
        if (previousPrice >= 0.0f || !enabled)
            return;
        previousPrice = currentPrice;
    }

    internal float GetLastPrice()
    {
        return lastPrice;
    }

    /// <summary>
    /// Keeps the old last price as previousLastPrice and sets delta to the change. If no last price
    /// was set yet, previous equals the new value and delta is 0. For example, SetLastPrice(5) on a
    /// fresh record gives delta 0, and a following SetLastPrice(7) gives previous 5 and delta 2.
    /// </summary>
    internal void SetLastPrice(
      float value)
    {
        if (lastPrice >= 0.0f)
            previousLastPrice = lastPrice;
        else
            previousLastPrice = value;
        lastPrice = value;
        delta = lastPrice - previousLastPrice;
    }

    internal float GetPreviousLastPrice()
    {
        return previousLastPrice;
    }

    internal bool IsSelected()
    {
        return selected;
    }

    internal void SetSelected(
      bool value)
    {
        selected = value;
    }

    internal object GetTag()
    {
        return tag;
    }

    internal void SetTag(
      object value)
    {
        tag = value;
    }

    internal bool IsFlagged()
    {
        return flagged;
    }

    internal void SetFlagged(
      bool value)
    {
        flagged = value;
    }

    /// <summary>
    /// String conversion yields the possibly truncated name, not the display name.
    /// </summary>
    public override string ToString()
    {
        return name;
    }
}
