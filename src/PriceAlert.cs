using System.Threading;
using System.Windows.Forms;

/// <summary>
/// A price alert on one symbol: it fires once the close leaves the range between its lower and
/// upper threshold (the bounds themselves count as leaving).
/// </summary>
internal sealed class PriceAlert
{
    private string symbol;
    private string label;
    private float lowerThreshold;
    private float upperThreshold;
    private AlertKind kind;

    public void SetSymbol(string value)
    {
        symbol = value;
    }

    public string GetSymbol()
    {
        return symbol;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public void SetThresholds(float low, float high, AlertKind alertKind)
    {
        lowerThreshold = low;
        upperThreshold = high;
        kind = alertKind;
    }

    public float GetLowerThreshold()
    {
        return lowerThreshold;
    }

    public float GetUpperThreshold()
    {
        return upperThreshold;
    }

    /// <summary>
    /// True when the close reaches a threshold; the user is then told in the console and in a
    /// message box that does not hold up the caller.
    /// </summary>
    public bool CheckAndAlert(float close)
    {
        if (kind != AlertKind.Range || (close > lowerThreshold && close < upperThreshold))
        {
            return false;
        }
        string text = string.Format("{0} {1}: {2} reached {3}", symbol, label, close, close <= lowerThreshold ? lowerThreshold : upperThreshold);
        MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, text);
        ThreadPool.QueueUserWorkItem(state => MessageBox.Show(text, symbol));
        return true;
    }
}
