using System;

/// <summary>
/// PriceBar
/// </summary>
internal class PriceBar
{
    #region メンバー変数　(member variable)

    // シンボル
    public String Symbol;

    // ラベル
    public String Label;

    // 時刻
    public DateTime Timestamp;

    // 寄り付き
    public float Open = -1;

    // 高値
    public float High = -1;

    // 安値
    public float Low = -1;

    // 引け
    public float Close = -1;

    // 出来高
    public float Volume = -1;

    // 平均
    public float Average = -1;

    #endregion  //  メンバー変数　(member variable)

    #region コンストラクタ

    /// <summary>
    /// コンストラクタ
    /// </summary>
    internal PriceBar(){return;}

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="symbol">シンボル</param>
    /// <param name="label">ラベル</param>
    /// <param name="timestamp">時刻</param>
    /// <param name="open">寄り付き</param>
    /// <param name="high">高値</param>
    /// <param name="low">安値</param>
    /// <param name="close">引け</param>
    /// <param name="volume">出来高</param>
    /// <param name="average">平均</param>
    internal PriceBar(String symbol,String label,DateTime timestamp,float open,float high, float low,float close, float volume, float average)
    {
        // Values are stored as given. Pass -1 to mark one as not set, matching the default the
        // parameterless constructor leaves in all six numbers.
        this.Symbol = symbol;
        this.Label = label;
        this.Timestamp = timestamp;
        this.Open = open;
        this.High = high;
        this.Low = low;
        this.Close = close;
        this.Volume = volume;
        this.Average = average;

        return;
    }

    #endregion  //  コンストラクタ
}
