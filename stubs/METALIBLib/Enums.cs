// Stand-in for the enums of METALIBLib, the COM interop library of a charting program's data
// writer, which can't be had here. Only the members the program uses.
namespace METALIBLib
{
    /// <summary>
    /// Bar length of an intraday security.
    /// </summary>
    public enum INTERVAL
    {
        INTRADAY_1_MINUTE,
        INTRADAY_2_MINUTE,
        INTRADAY_3_MINUTE,
        INTRADAY_5_MINUTE,
        INTRADAY_6_MINUTE,
        INTRADAY_10_MINUTE,
        INTRADAY_15_MINUTE,
        INTRADAY_20_MINUTE,
        INTRADAY_30_MINUTE,
        INTRADAY_60_MINUTE
    }

    /// <summary>
    /// Kind of data a security holds.
    /// </summary>
    public enum PERIODICITY
    {
        INTRADAY,
        DAILY
    }
}
