/*
 * Downloads bar history for an instrument from a history server and turns each reply line into a
 * SecurityRecord. The four loaders share one path: wait on the message bus for registration info,
 * return null if the account isn't enabled, convert a start time to seconds since 2010-01-01 with
 * ToEpochUnits, fill a cached URL format with display name, request symbol and those seconds,
 * attach a CreateSessionToken result when CredentialStore.GetEnabled() is false, send through the
 * MCXDirect SessionClient, and parse the reply with ReadReply. Static fields cache URL formats and
 * tick constants for all callers. Errors are logged and the bars gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

internal sealed class RecordDownloader
{
    //CacheLocation1
    static string CacheLocation1 = null;

    /// <summary>
    /// One URL format per record kind, each built by ExchangeConfig the first time a by-kind loader
    /// needs it and reused afterwards.
    /// </summary>
    private static string _StreamURL = null;
    private static string _DepthURL = null;
    private static string _QuoteURL = null;
    private static string _SnapshotURL = null;

    /// <summary>
    /// Number of whole seconds from DateTime.MinValue to 2010-01-01, set together with ticks per
    /// second (10,000,000, since a tick is 100 ns) on the first ToEpochUnits or FromEpochUnits call
    /// while either is not positive.
    /// </summary>
    static long Datetobsecondval = 0;
    static long Datetobsecound;

    /// <summary>
    /// Fetches bars starting at 08:00 local time, interval days before today; returns null when the
    /// account is disabled, and an empty or partly filled list when anything throws.
    /// </summary>
    internal static List<SecurityRecord> LoadRecordsForDaysAgo(string symbol, string instrument, uint token, int interval)
    {
        List<SecurityRecord> evx = new List<SecurityRecord>();

        try
        {
            // Keeps today's date but fixes the time at 08:00, so the start doesn't depend on when
            // the call is made; with interval 3 on the 15th the start is 08:00 on the 12th.
            DateTime from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 08, 00, 00);
            long subFrom = 0;

            string MYrequest = null;

            from = from.AddDays(-1 * interval);

            AccountInfo forTS = null;
            // Repeats the dispatch until the reply is an AccountInfo, so this call doesn't return
            // before registration info is available.
            do
            {
                object response = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null);
                forTS = response as AccountInfo;
            }
            while (forTS == null);

            // Null here, unlike the empty list on errors, so callers must handle both.
            if (!forTS.GetIsEnabled())
                return null;

            // this is the total seconds from 1-1-2010
            subFrom = ToEpochUnits(from);

            string requestSymbol = instrument;

            // Case-insensitive matches against resource strings swap the instrument for another
            // name; the second check sees the result of the first, so a name mapped here can be
            // mapped again below.
            if (string.Compare(requestSymbol, StringResources.DecodeString(-1158670425), true) == 0)
            {
                requestSymbol = StringResources.DecodeString(-1158611101);
            }

            if ((string.Compare(requestSymbol, StringResources.DecodeString(-1158611096), true) == 0) || (string.Compare(requestSymbol, StringResources.DecodeString(-1158611176), true) == 0))
            {
                requestSymbol = StringResources.DecodeString(-1158611185);
            }

            // Runs after the alias mapping, so every occurrence of the one substring is replaced
            // in mapped names as well.
            requestSymbol = requestSymbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));

            // Built once and kept in the static field for later calls of both non-kind loaders.
            if (string.IsNullOrEmpty(CacheLocation1))
            {
                CacheLocation1 = ExchangeConfig.BuildSocketPath();
            }

            MYrequest = string.Format(CacheLocation1, new object[]
                                                      {
                                                          forTS.GetDisplayName(),
                                                          requestSymbol,
                                                          subFrom
                                                      });

            byte[] requestval = null;
            // Only when the credential store reports disabled is a fresh encrypted token sent;
            // otherwise null goes with the request.
            if (!CredentialStore.GetEnabled())
            {
                requestval = CreateSessionToken();
            }

            // The request always goes through the MCXDirect session client, whatever the
            // instrument.
            SessionClient objvalu = SessionClient.ForMarket(DataProvider.MCXDirect);
            object obj = objvalu.SendRequest(MYrequest, StringResources.DecodeString(-1158672353), requestval);

            // ReadReply appends to evx directly, so if it throws midway the bars already added
            // stay in the returned list.
            ReadReply(obj, symbol, evx);
        }
        catch (Exception e)
        {
            Diagnostics.LogMessageException("Error getting information", e);
        }

        return evx;
    }

    /// <summary>
    /// Same flow as LoadRecordsForDaysAgo, but the start is the given moment as it is, with no
    /// 08:00 adjustment; its Kind isn't checked before conversion.
    /// </summary>
    internal static List<SecurityRecord> LoadRecordsFromDate(string symbol, string instrument, uint token, System.DateTime from)
    {
        List<SecurityRecord> evx = new List<SecurityRecord>();

        try
        {
            DateTime from1 = from;
            long subFrom = 0;

            string MYrequest = null;

            AccountInfo forTS = null;
            do
            {
                object response = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null);
                forTS = response as AccountInfo;
            }
            while (forTS == null);

            if (!forTS.GetIsEnabled())
                return null;

            // this is the total seconds from 1-1-2010
            subFrom = ToEpochUnits(from1);

            string requestSymbol = instrument;

            if (string.Compare(requestSymbol, StringResources.DecodeString(-1158670425), true) == 0)
            {
                requestSymbol = StringResources.DecodeString(-1158611101);
            }

            if ((string.Compare(requestSymbol, StringResources.DecodeString(-1158611096), true) == 0) || (string.Compare(requestSymbol, StringResources.DecodeString(-1158611176), true) == 0))
            {
                requestSymbol = StringResources.DecodeString(-1158611185);
            }

            requestSymbol = requestSymbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));

            if (string.IsNullOrEmpty(CacheLocation1))
            {
                CacheLocation1 = ExchangeConfig.BuildSocketPath();
            }

            MYrequest = string.Format(CacheLocation1, new object[]
                                                      {
                                                          forTS.GetDisplayName(),
                                                          requestSymbol,
                                                          subFrom
                                                      });

            byte[] requestval = null;
            if (!CredentialStore.GetEnabled())
            {
                requestval = CreateSessionToken();
            }

            SessionClient objvalu = SessionClient.ForMarket(DataProvider.MCXDirect);
            object obj = objvalu.SendRequest(MYrequest, StringResources.DecodeString(-1158672353), requestval);

            ReadReply(obj, symbol, evx);
        }
        catch (Exception e)
        {
            Diagnostics.LogMessageException("Error getting information", e);
        }

        return evx;
    }

    /// <summary>
    /// Picks the URL format from symbol instead of the single socket path and skips the alias
    /// mapping. If symbol matches none of the kinds, url stays null, string.Format throws
    /// ArgumentNullException, and the caught error yields an empty list.
    /// </summary>
    internal static List<SecurityRecord> LoadRecordsByKindForDaysAgo(string symbol, string instrument, uint token, int interval)
    {
        List<SecurityRecord> evx = new List<SecurityRecord>();
        string url = null;

        try
        {
            DateTime from = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 08, 00, 00);
            long subFrom = 0;

            string MYrequest = null;

            // The kind checks are separate ifs rather than an else chain, so when several match
            // the last one decides the URL.
            if (string.Compare(symbol, StringResources.DecodeString(-1158654710), true) == 0)
            {
                if (_DepthURL == null)
                    _DepthURL = ExchangeConfig.BuildDepthPath();

                url = _DepthURL;
            }

            if (string.Compare(symbol, StringResources.DecodeString(-1158656139), true) == 0)
            {
                if (_QuoteURL == null)
                    _QuoteURL = ExchangeConfig.BuildQuotePath();

                url = _QuoteURL;
            }

            if (string.Compare(symbol, StringResources.DecodeString(-1158647190), true) == 0)
            {
                if (_SnapshotURL == null)
                    _SnapshotURL = ExchangeConfig.BuildQuoteSnapshotPath();

                url = _SnapshotURL;
            }

            // Two different symbol values share the stream URL format.
            if ((string.Compare(symbol, StringResources.DecodeString(-1158658704), true) == 0) || (string.Compare(symbol, StringResources.DecodeString(-1158645583), true) == 0))
            {
                if (_StreamURL == null)
                    _StreamURL = ExchangeConfig.BuildStreamPath();

                url = _StreamURL;
            }

            // The start date is set after the URL is chosen; a failed URL choice still leaves the
            // list empty rather than null.
            from = from.AddDays(-1 * interval);

            AccountInfo forTS = null;
            do
            {
                object response = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null);
                forTS = response as AccountInfo;
            }
            while (forTS == null);

            if (!forTS.GetIsEnabled())
                return null;

            // this is the total seconds from 1-1-2010
            subFrom = ToEpochUnits(from);

            string requestSymbol = instrument;
            // Only the substring replacement is applied here, not the instrument alias mapping of
            // the other loaders.
            requestSymbol = requestSymbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));

            MYrequest = string.Format(url, new object[]
                                           {
                                               forTS.GetDisplayName(),
                                               requestSymbol,
                                               subFrom
                                           });

            byte[] requestval = null;
            if (!CredentialStore.GetEnabled())
            {
                requestval = CreateSessionToken();
            }

            SessionClient objvalu = SessionClient.ForMarket(DataProvider.MCXDirect);
            object obj = objvalu.SendRequest(MYrequest, StringResources.DecodeString(-1158672353), requestval);

            ReadReply(obj, symbol, evx);
        }
        catch (Exception e)
        {
            Diagnostics.LogMessageException("Error getting information", e);
        }

        return evx;
    }

    /// <summary>
    /// By-kind selection as in LoadRecordsByKindForDaysAgo, with the caller's start moment used
    /// directly as in LoadRecordsFromDate.
    /// </summary>
    internal static List<SecurityRecord> LoadRecordsByKindFromDate(string symbol, string instrument, uint token, System.DateTime from)
    {
        List<SecurityRecord> evx = new List<SecurityRecord>();
        string url = null;

        try
        {
            DateTime from1 = from;
            long subFrom = 0;

            string MYrequest = null;

            if (string.Compare(symbol, StringResources.DecodeString(-1158654710), true) == 0)
            {
                if (_DepthURL == null)
                    _DepthURL = ExchangeConfig.BuildDepthPath();

                url = _DepthURL;
            }

            if (string.Compare(symbol, StringResources.DecodeString(-1158656139), true) == 0)
            {
                if (_QuoteURL == null)
                    _QuoteURL = ExchangeConfig.BuildQuotePath();

                url = _QuoteURL;
            }

            if (string.Compare(symbol, StringResources.DecodeString(-1158647190), true) == 0)
            {
                if (_SnapshotURL == null)
                    _SnapshotURL = ExchangeConfig.BuildQuoteSnapshotPath();

                url = _SnapshotURL;
            }

            if ((string.Compare(symbol, StringResources.DecodeString(-1158658704), true) == 0) || (string.Compare(symbol, StringResources.DecodeString(-1158645583), true) == 0))
            {
                if (_StreamURL == null)
                    _StreamURL = ExchangeConfig.BuildStreamPath();

                url = _StreamURL;
            }

            AccountInfo forTS = null;
            do
            {
                object response = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null);
                forTS = response as AccountInfo;
            }
            while (forTS == null);

            if (!forTS.GetIsEnabled())
                return null;

            // this is the total seconds from 1-1-2010
            subFrom = ToEpochUnits(from1);

            string requestSymbol = instrument;
            requestSymbol = requestSymbol.Replace(StringResources.DecodeString(-1158664358), StringResources.DecodeString(-1158664382));

            MYrequest = string.Format(url, new object[]
                                           {
                                               forTS.GetDisplayName(),
                                               requestSymbol,
                                               subFrom
                                           });

            byte[] requestval = null;
            if (!CredentialStore.GetEnabled())
            {
                requestval = CreateSessionToken();
            }

            SessionClient objvalu = SessionClient.ForMarket(DataProvider.MCXDirect);
            object obj = objvalu.SendRequest(MYrequest, StringResources.DecodeString(-1158672353), requestval);

            ReadReply(obj, symbol, evx);
        }
        catch (Exception e)
        {
            Diagnostics.LogMessageException("Error getting information", e);
        }

        return evx;
    }

    /// <summary>
    /// Reads a reply of the history server into bars: text as it is, bytes LZMA-decoded first. Lines
    /// are name,seconds since 2010-01-01,open,high,low,close,volume[,open interest]; shorter or
    /// unreadable lines are logged and skipped. Exceptions go to the caller, which keeps the bars
    /// read so far.
    /// </summary>
    internal static void ReadReply(object obj, string symbol, List<SecurityRecord> evx)
    {
        // Stays null when the reply is neither string nor byte[]; the Split below then throws
        // NullReferenceException, which reaches the caller's catch.
        string Covertedobj = null;

        if (obj is string)
            Covertedobj = obj as string;

        if (obj is byte[])
        {
            byte[] Actprice = obj as byte[];
            // The decompressed bytes are read as ASCII, so any byte above 127 becomes '?'.
            Actprice = LzmaCodec.DecompressBytes(Actprice);
            Covertedobj = Encoding.ASCII.GetString(Actprice);
        }

        // Splitting on both CR and LF with empty entries removed handles CRLF endings without
        // yielding blank lines.
        string[] newline = Covertedobj.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (string line in newline)
        {
            if (!string.IsNullOrEmpty(line))
            {
                string[] FieldObj = line.Split(',');

                // Lines with fewer than seven comma-separated fields are logged and produce no
                // bar.
                if (FieldObj.Length < 7)
                {
                    Diagnostics.Log(TraceCategory.General, StringResources.DecodeString(-1158656488), new object[] { line });
                }
                else
                {
                    string convertDate = FieldObj[0];
                    long ObstoTocksDate = 0;
                    // Prices and volume start at -1 but are only used after each parse succeeds;
                    // open interest defaults to 0 because its field is optional.
                    float open = -1, high = -1, low = -1, close = -1, volume = -1, OI = 0;

                    // Each field is parsed in order and the first failure logs the line and drops
                    // it. The float parses allow a decimal point and exponent but no sign, so
                    // "123.45" and "1e3" parse while "-2" fails and drops the line.
                    if (!long.TryParse(FieldObj[1], out ObstoTocksDate))
                    {
                        FileLogger.WriteFormatted(StringResources.DecodeString(-1158656449), new object[] { line });
                    }
                    else if (!float.TryParse(FieldObj[2], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringResources.DecodeString(-1158611143)), out open))
                    {
                        FileLogger.WriteFormatted(StringResources.DecodeString(-1158656449), new object[] { line });
                    }
                    else if (!float.TryParse(FieldObj[3], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringResources.DecodeString(-1158611143)), out high))
                    {
                        FileLogger.WriteFormatted(StringResources.DecodeString(-1158656296), new object[] { line });
                    }
                    else if (!float.TryParse(FieldObj[4], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringResources.DecodeString(-1158611143)), out low))
                    {
                        FileLogger.WriteFormatted(StringResources.DecodeString(-1158656263), new object[] { line });
                    }
                    else if (!float.TryParse(FieldObj[5], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringResources.DecodeString(-1158611143)), out close))
                    {
                        FileLogger.WriteFormatted(StringResources.DecodeString(-1158656357), new object[] { line });
                    }
                    else if (!float.TryParse(FieldObj[6], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringResources.DecodeString(-1158611143)), out volume))
                    {
                        FileLogger.WriteFormatted(StringResources.DecodeString(-1158656325), new object[] { line });
                    }
                    else
                    {
                        // An eighth field is optional; if it doesn't parse, the failure is logged,
                        // OI is reset to 0 and the bar is still kept. Fields after the eighth are
                        // ignored.
                        if (FieldObj.Length > 7)
                        {
                            if (!float.TryParse(FieldObj[7], NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringResources.DecodeString(-1158611143)), out OI))
                            {
                                FileLogger.WriteFormatted(StringResources.DecodeString(-1158656166), new object[] { line });
                                OI = 0;
                            }
                        }

                        // The seconds value is added to 2010-01-01 00:00:00 with an unspecified
                        // Kind; 86400 gives 2010-01-02 00:00:00.
                        DateTime idt = new DateTime(2010, 1, 1, 0, 0, 0);
                        // Datetime started from 1-1-2010
                        idt = idt.AddSeconds(ObstoTocksDate);

                        // Values go into setters whose names differ from their contents: close to
                        // Low, high to Ask, low to High, open interest to Close, open to Bid,
                        // volume to Open. The date is split into Session (day), Flags (hour),
                        // Category (minute), Decimals (month), Exchange (second) and Volume
                        // (year). Every record gets Id 60, zero Lot and Sector, and the
                        // upper-cased first field as Name.
                        SecurityRecord cp = new SecurityRecord();
                        cp.Name(convertDate.ToUpper());
                        cp.Symbol(symbol);
                        cp.Low(close);
                        cp.Session((byte)idt.Day);
                        cp.Ask(high);
                        cp.Flags((byte)idt.Hour);
                        cp.High(low);
                        cp.Lot((UInt16)0);
                        cp.Sector((UInt16)0);
                        cp.Category((byte)idt.Minute);
                        cp.Decimals((byte)idt.Month);
                        cp.Close(OI);
                        cp.Bid(open);
                        cp.Exchange((byte)idt.Second);
                        cp.Open(volume);
                        cp.Volume((UInt16)idt.Year);
                        cp.Id((uint)60);
                        evx.Add(cp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Whole seconds since 2010-01-01 for a DateTime, dividing its ticks by ticks per second and
    /// subtracting the 2010 offset. Sub-second parts are truncated and Kind is ignored; 2010-01-02
    /// 08:00:00.7 gives 86400 + 28800 = 115200, and dates before 2010 give negative numbers.
    /// </summary>
    public static long ToEpochUnits(DateTime Date)
    {

        // Both cached values are set on first use, or whenever either is not positive.
        if (Datetobsecondval <= 0 || Datetobsecound <= 0)
        {
            Datetobsecondval = 0;
            DateTime Newdt = new DateTime(2010, 1, 1, 0, 0, 0);
            DateTime DTimeval = new DateTime(2010, 1, 1, 0, 0, 1);
            Datetobsecound = DTimeval.Ticks - Newdt.Ticks;
            Datetobsecondval = Newdt.Ticks / Datetobsecound;
        }

        long ticks = Date.Ticks / Datetobsecound;
        ticks -= Datetobsecondval;
        return ticks;
    }

    /// <summary>
    /// Inverse of ToEpochUnits, built by adding the seconds to 2010-01-01; 115200 gives 2010-01-02
    /// 08:00:00, so a round trip loses only the fractional seconds.
    /// </summary>
    public static DateTime FromEpochUnits(long Date)
    {
        if (Datetobsecondval <= 0 || Datetobsecound <= 0)
        {
            Datetobsecondval = 0;
            DateTime Newdt = new DateTime(2010, 1, 1, 0, 0, 0);
            DateTime DTimeval = new DateTime(2010, 1, 1, 0, 0, 1);
            Datetobsecound = DTimeval.Ticks - Newdt.Ticks;
            Datetobsecondval = Newdt.Ticks / Datetobsecound;
        }

        DateTime ConvertedTime = new DateTime(2010, 1, 1, 0, 0, 0);
        ConvertedTime = ConvertedTime.AddSeconds(Date);


        return ConvertedTime;
    }

    /// <summary>
    /// Encrypts the current UTC tick count as decimal text with AesCrypto, under a password that
    /// changes each UTC day; since the ticks change, every call gives a different token.
    /// </summary>
    public static byte[] CreateSessionToken()
    {

        byte[] UseSecurity = null;
        DateTime ConvertingTime = DateTime.UtcNow;
        // The password is a fixed prefix plus month as four digits, day as two, then the year; d2
        // only sets a minimum width, so the year keeps all four digits, and month 3, day 5 give
        // "0003" and "05".
        string bu = "LottoV" + string.Format("{0:d4}{1:d2}{2:d2}", ConvertingTime.Month, ConvertingTime.Day, ConvertingTime.Year);
        string action = System.DateTime.UtcNow.Ticks.ToString();
        string salt = "!QAZ2wsx";
        string hash = "SHA1";
        int iterations = 2;
        string iv = "@1B2c3D4e5F6g7H8";
        int keySize = 256;
        // SHA1, two iterations, a fixed salt and IV, and a 256-bit key are passed to AesCrypto
        // with the tick text and the daily password.
        UseSecurity = AesCrypto.EncryptToBytes(action, bu, salt, hash, iterations, iv, keySize);
        return UseSecurity;
    }
}
