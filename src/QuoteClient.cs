/*
 * Talks to a quote server over a TCP socket wrapped in a ProtocolChannel and exposes the
 * IChartDataBridge calls on top of it. Each data call first runs EnsureConnected, which opens the
 * link on first use. A failed attempt marks the client as failed, and a one-shot 10-second timer
 * retries until an attempt succeeds. The server pushes key/value strings into the values table
 * through OnValue, and read methods only look keys up there, so they never wait for a reply. Write
 * methods send integer command codes followed by their fields, and the per-symbol getters also
 * write a line to the channel's trace.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

internal sealed class QuoteClient : IChartDataBridge
{
    /// <summary>
    /// Set when the last connect attempt threw. While it is set, EnsureConnected returns -1 at
    /// once, and only the retry timer's call to OpenConnection can clear it.
    /// </summary>
    private bool connectFailed = false;
    /// <summary>
    /// Limits the connection error box to one per run of failures; it is cleared only after a
    /// successful connect.
    /// </summary>
    private bool errorShown = false;
    private ProtocolChannel channel = null;
    /// <summary>
    /// A new one-shot timer is created for each failed attempt, so retries continue every 10
    /// seconds until one connects.
    /// </summary>
    private System.Timers.Timer retryTimer = null;
    /// <summary>
    /// Each OpenConnection reads host and port from these fields; Connect replaces both before it
    /// tries to connect.
    /// </summary>
    private string host = ProtocolChannel.DefaultHost;
    private int port = ProtocolChannel.DefaultPort;
    /// <summary>
    /// Latest string value per key as pushed by the server. OnValue and LookupEntry both lock this
    /// table itself before changing it.
    /// </summary>
    private Hashtable values = new Hashtable();

    public QuoteClient()
    {
    }

    /// <summary>
    /// Returns 0 when a live channel exists and -1 during a run of failures; otherwise it returns
    /// the result of a fresh OpenConnection. showError only matters for that fresh attempt.
    /// </summary>
    private int EnsureConnected(
      bool showError)
    {
        lock (this)
        {
            if (connectFailed)
                return -1;
            return channel != null && channel.IsConnected() ? 0 : OpenConnection(showError);
        }
    }

    /// <summary>
    /// Connects, installs OnValue as the value callback, then waits for a readiness key before
    /// returning 0. Any exception on the way ends in the failure branch, which returns -1.
    /// </summary>
    private int OpenConnection(bool showError)
    {
        lock (this)
        {
            try
            {
                Socket socket = null;
                IPAddress ipAddress;
                try
                {
                    // A host given as an IP literal connects directly. If parsing or that connect
                    // throws, the host is resolved through DNS and only the first returned address
                    // is tried.
                    ipAddress = IPAddress.Parse(host);
                    socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(ipAddress, port);
                }
                catch
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(host);
                    socket = new Socket(hostEntry.AddressList[0].AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(hostEntry.AddressList[0], port);
                }
                // The channel is stored before the wait loop because LookupEntry below goes
                // through EnsureConnected, which would otherwise start a nested connect.
                // lock(this) is re-entrant on the same thread, so that nested call does not block.
                channel = new ProtocolChannel(socket, null, null, null, null, new ProtocolChannel.ValueCallback(OnValue));
                // Waits at most 1000 passes of 10 ms, about 10 seconds, pumping Windows messages
                // on each pass, until the server has pushed a non-empty value for a fixed key.
                // Reaching the limit is not an error, and the method still returns 0.
                for (int index = 0; index < 1000; ++index)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    if (LookupEntry(StringResources.DecodeString(-1158584667)) != string.Empty)
                        break;
                }
            }
            catch (Exception ex)
            {
                // The channel is cleared even if it was created before the exception, so no caller
                // writes to it.
                channel = null;
                connectFailed = true;
                if (!errorShown)
                {
                    errorShown = true;
                    // If the first failure arrives with showError false, errorShown is still set,
                    // so no box appears for the rest of that run. Timer retries pass true, but
                    // they find errorShown already set.
                    if (showError)
                    {
                        string[] strArray = new string[2]
                        {
                StringResources.DecodeString(-1158584493) + port + StringResources.DecodeString(-1158584455),
                ex.Message
                        };
                        MessageBox.Show(string.Concat(strArray), StringResources.DecodeString(-1158584541), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                // AutoReset false makes the timer fire once. OnRetryTimer then calls
                // OpenConnection directly, which bypasses the connectFailed check in
                // EnsureConnected.
                retryTimer = new System.Timers.Timer(10000.0);
                retryTimer.AutoReset = false;
                retryTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnRetryTimer);
                retryTimer.Start();
                return -1;
            }
            // Success ends the run of failures, so EnsureConnected connects normally again and a
            // later failure can show the message again.
            connectFailed = false;
            errorShown = false;
            return 0;
        }
    }

    /// <summary>
    /// The ProtocolChannel calls this for each pushed key/value pair. It traces the pair, then
    /// inserts or overwrites the cached value, replacing any empty placeholder that LookupEntry
    /// added.
    /// </summary>
    private void OnValue(
      string key,
      string value)
    {
        if (channel != null)
        {
            // The field is read once into a local, so the null check and the Trace call use the
            // same instance; the getters below repeat this pattern.
            ProtocolChannel current = channel;
            string[] strArray = new string[5]
            {
      StringResources.DecodeString(-1158584377),
      key,
      StringResources.DecodeString(-1158584341),
      value,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(strArray);
            current.Trace(str);
        }
        // Takes the same lock as LookupEntry, so an insert here and one there cannot run at the
        // same time.
        lock (values)
        {
            if (values.Contains(key))
                values[key] = value;
            else
                values.Add(key, value);
        }
    }

    /// <summary>
    /// Sends command 1 with sub-code 0, then symbol, price, quantity and an empty tag. It returns
    /// -1 without sending anything when no connection is available.
    /// </summary>
    public int AddEntry(
      string symbol,
      double price,
      int quantity)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(1);
        channel.Write(0);
        channel.Write(symbol);
        channel.Write(price);
        channel.Write(quantity);
        channel.Write(string.Empty);
        return 0;
    }

    /// <summary>
    /// Same sequence as AddEntry, except the last field carries the caller's tag instead of an
    /// empty string.
    /// </summary>
    public int AddEntryWithTag(
      string symbol,
      double price,
      int quantity,
      string tag)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(1);
        channel.Write(0);
        channel.Write(symbol);
        channel.Write(price);
        channel.Write(quantity);
        channel.Write(tag);
        return 0;
    }

    /// <summary>
    /// Reads the cached value under a key built as prefix + key + separator + subKey, then traces
    /// it. A result of 0.0 means not connected, not yet pushed, or not parsable.
    /// </summary>
    public double GetPairValue(
      string key,
      string subKey)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        double num = ReadDouble(StringResources.DecodeString(-1158584420) + key + StringResources.DecodeString(-1158621809) + subKey);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[7]
            {
      StringResources.DecodeString(-1158584393),
      key,
      StringResources.DecodeString(-1158584249),
      subKey,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    /// <summary>
    /// Builds the cache key from its own resource prefix plus the symbol. GetValueAlt,
    /// GetSecondaryValue and GetDoubleRaw use the same pattern with different prefixes, so they
    /// read different server values for the same symbol.
    /// </summary>
    public double GetValue(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        double num = ReadDouble(StringResources.DecodeString(-1158584224) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[5]
            {
      StringResources.DecodeString(-1158584300),
      symbol,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    /// <summary>
    /// Same field layout as AddEntry, but with sub-code 1.
    /// </summary>
    public int UpdateEntry(
      string symbol,
      double price,
      int quantity)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(1);
        channel.Write(1);
        channel.Write(symbol);
        channel.Write(price);
        channel.Write(quantity);
        channel.Write(string.Empty);
        return 0;
    }

    /// <summary>
    /// Tagged form of UpdateEntry.
    /// </summary>
    public int UpdateEntryWithTag(
      string symbol,
      double price,
      int quantity,
      string tag)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(1);
        channel.Write(1);
        channel.Write(symbol);
        channel.Write(price);
        channel.Write(quantity);
        channel.Write(tag);
        return 0;
    }

    public double GetValueAlt(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        double num = ReadDouble(StringResources.DecodeString(-1158584288) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[5]
            {
      StringResources.DecodeString(-1158584107),
      symbol,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    public double GetSecondaryValue(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        double num = ReadDouble(StringResources.DecodeString(-1158584094) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[5]
            {
      StringResources.DecodeString(-1158584175),
      symbol,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    /// <summary>
    /// Sends command 0, then all thirteen values as one string joined by a separator resource. Int
    /// and double parts are formatted with the invariant culture, so 2.5 is written with a period
    /// on any system locale.
    /// </summary>
    public int AddDetailedEntry(
      string value1,
      string value2,
      string value3,
      string value4,
      int value5,
      string value6,
      double value7,
      double value8,
      string value9,
      string value10,
      string value11,
      string value12,
      string value13)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(0);
        channel.Write(value1 + StringResources.DecodeString(-1158656048) + value2 + StringResources.DecodeString(-1158656048) + value3 + StringResources.DecodeString(-1158656048) + value4 + StringResources.DecodeString(-1158656048) + value5.ToString(CultureInfo.InvariantCulture) + StringResources.DecodeString(-1158656048) + value6 + StringResources.DecodeString(-1158656048) + value7.ToString(CultureInfo.InvariantCulture) + StringResources.DecodeString(-1158656048) + value8.ToString(CultureInfo.InvariantCulture) + StringResources.DecodeString(-1158656048) + value9 + StringResources.DecodeString(-1158656048) + value10 + StringResources.DecodeString(-1158656048) + value11 + StringResources.DecodeString(-1158656048) + value12 + StringResources.DecodeString(-1158656048) + value13);
        return 0;
    }

    /// <summary>
    /// Sends command 3 with the given code, or returns -1 without sending when not connected.
    /// </summary>
    public int ClearEntry(
      int code)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(3);
        channel.Write(code);
        return 0;
    }

    /// <summary>
    /// Returns 0 only when connected, no error has been shown, and the readiness key awaited by
    /// OpenConnection holds the text True, which is bool.ToString with the invariant culture. Mode
    /// 1 lets a fresh failed attempt show the error box; other modes keep it silent.
    /// </summary>
    public int ResetEntry(
      int mode)
    {
        if (EnsureConnected(mode == 1) == 0 && !errorShown && channel != null && channel.IsConnected() && LookupEntry(StringResources.DecodeString(-1158584667)) == true.ToString(CultureInfo.InvariantCulture))
            return 0;
        return -1;
    }

    /// <summary>
    /// Integer counterpart of the single-symbol getters; 0 stands for not connected, missing or not
    /// parsable.
    /// </summary>
    public int GetIntByKey(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return 0;
        int num = ReadInt(StringResources.DecodeString(-1158584136) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[5]
            {
      StringResources.DecodeString(-1158584150),
      symbol,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    /// <summary>
    /// Parses the cached text for key with the invariant culture. Empty text returns 0.0 at once,
    /// and any parse exception, for example on the text abc, is swallowed so the result is also
    /// 0.0.
    /// </summary>
    public double ReadDouble(
      string key)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        double num = 0.0;
        string str = LookupEntry(key);
        if (str.Length == 0)
            return 0.0;
        try
        {
            num = Convert.ToDouble(str, CultureInfo.InvariantCulture);
        }
        catch
        {
        }
        return num;
    }

    /// <summary>
    /// Works like ReadDouble but for Int32: 42 gives 42, while 4.2 or a number outside Int32 range
    /// throws inside the try and returns 0.
    /// </summary>
    public int ReadInt(
      string key)
    {
        if (EnsureConnected(true) != 0)
            return 0;
        int num = 0;
        string str = LookupEntry(key);
        if (str.Length == 0)
            return 0;
        try
        {
            num = Convert.ToInt32(str, CultureInfo.InvariantCulture);
        }
        catch
        {
        }
        return num;
    }

    /// <summary>
    /// Returns the cached value. On the first request for a key, it registers the key with an empty
    /// placeholder that a later OnValue overwrites. Until then, and while disconnected, the result
    /// is an empty string.
    /// </summary>
    public string LookupEntry(
      string key)
    {
        if (EnsureConnected(true) != 0)
            return string.Empty;
        lock (values)
        {
            if (values.Contains(key))
                return (string)values[key];
            values.Add(key, string.Empty);
            return string.Empty;
        }
    }

    /// <summary>
    /// Same field layout as AddEntry, but with sub-code 2.
    /// </summary>
    public int InsertEntry(
      string symbol,
      double price,
      int quantity)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(1);
        channel.Write(2);
        channel.Write(symbol);
        channel.Write(price);
        channel.Write(quantity);
        channel.Write(string.Empty);
        return 0;
    }

    /// <summary>
    /// Tagged form of InsertEntry.
    /// </summary>
    public int InsertEntryWithTag(
      string symbol,
      double price,
      int quantity,
      string tag)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(1);
        channel.Write(2);
        channel.Write(symbol);
        channel.Write(price);
        channel.Write(quantity);
        channel.Write(tag);
        return 0;
    }

    /// <summary>
    /// Maps field index 0, 1 and 2 to Last, Bid and Ask. Any other index keeps Unknown and still
    /// queries a key built from its numeric value. The key is prefix + symbol + separator + the
    /// enum's integer value, while the trace shows the enum name.
    /// </summary>
    public double GetFieldValue(
      string symbol,
      int fieldIndex)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        QuoteField field = QuoteField.Unknown;
        int num1 = fieldIndex;
        switch (num1)
        {
            case 0:
                field = QuoteField.Last;
                break;
            case 1:
                field = QuoteField.Bid;
                break;
            case 2:
                field = QuoteField.Ask;
                break;
        }
        object[] objArray = new object[4]
        {
    StringResources.DecodeString(-1158583988),
    symbol,
    StringResources.DecodeString(-1158621809),
    (int) field
        };
        string query = string.Concat(objArray);
        double num2 = ReadDouble(query);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray1 = new object[7]
            {
      StringResources.DecodeString(-1158583966),
      symbol,
      StringResources.DecodeString(-1158584051),
      field,
      StringResources.DecodeString(-1158584202),
      num2,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray1);
            current.Trace(str);
        }
        return num2;
    }

    /// <summary>
    /// Integer counterpart of GetPairValue. Its key uses a different prefix but the same separator
    /// between key and subKey.
    /// </summary>
    public int GetPairInt(
      string key,
      string subKey)
    {
        if (EnsureConnected(true) != 0)
            return 0;
        int num = ReadInt(StringResources.DecodeString(-1158584004) + key + StringResources.DecodeString(-1158621809) + subKey);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[7]
            {
      StringResources.DecodeString(-1158583850),
      key,
      StringResources.DecodeString(-1158583835),
      subKey,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    /// <summary>
    /// Formats a fresh GUID with a format specifier taken from the resources and upper-cases it, so
    /// each call returns a different id.
    /// </summary>
    public string NewId()
    {
        return Guid.NewGuid().ToString(StringResources.DecodeString(-1158583909)).ToUpper();
    }

    /// <summary>
    /// Fires once per failed attempt. If this attempt also fails, OpenConnection's catch branch
    /// schedules the next timer.
    /// </summary>
    private void OnRetryTimer(object sender, System.Timers.ElapsedEventArgs e)
    {
        OpenConnection(true);
    }

    /// <summary>
    /// Returns the cached string under prefix + symbol unchanged, or empty when disconnected or not
    /// yet pushed. FetchTextAlt, FetchInfo, FetchDetails and FetchLabel follow the same pattern
    /// with their own prefixes.
    /// </summary>
    public string FetchText(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return string.Empty;
        string str = LookupEntry(StringResources.DecodeString(-1158583933) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            string[] strArray = new string[5]
            {
      StringResources.DecodeString(-1158583923),
      symbol,
      StringResources.DecodeString(-1158584202),
      str,
      StringResources.DecodeString(-1158584428)
            };
            string s = string.Concat(strArray);
            current.Trace(s);
        }
        return str;
    }

    public string FetchTextAlt(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return string.Empty;
        string str = LookupEntry(StringResources.DecodeString(-1158583722) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            string[] strArray = new string[5]
            {
      StringResources.DecodeString(-1158583733),
      symbol,
      StringResources.DecodeString(-1158584202),
      str,
      StringResources.DecodeString(-1158584428)
            };
            string s = string.Concat(strArray);
            current.Trace(s);
        }
        return str;
    }

    /// <summary>
    /// Shows SymbolInputDialog modally and returns the typed symbol after OK, or an empty string
    /// when the dialog is closed any other way. It does not touch the connection.
    /// </summary>
    public string GetLastError()
    {
        SymbolInputDialog dialog = new SymbolInputDialog();
        return dialog.ShowDialog() != DialogResult.OK ? string.Empty : dialog.symbolTextBox.Text;
    }

    public double GetDoubleRaw(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return 0.0;
        double num = ReadDouble(StringResources.DecodeString(-1158583785) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[5]
            {
      StringResources.DecodeString(-1158583804),
      symbol,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string str = string.Concat(objArray);
            current.Trace(str);
        }
        return num;
    }

    /// <summary>
    /// Returns index unchanged and has no other effect; DeleteEntry behaves the same way.
    /// </summary>
    public int SelectEntry(
      int index)
    {
        return index;
    }

    public int DeleteEntry(
      int index)
    {
        return index;
    }

    /// <summary>
    /// Stores the new address before connecting. During a run of failures this returns -1 without
    /// trying, and the next timer retry uses the new host and port.
    /// </summary>
    public int Connect(
      string hostName,
      int portNumber)
    {
        host = hostName;
        port = portNumber;
        return EnsureConnected(true);
    }

    public string FetchInfo(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return string.Empty;
        string str = LookupEntry(StringResources.DecodeString(-1158583599) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            string[] strArray = new string[5]
            {
      StringResources.DecodeString(-1158583609),
      symbol,
      StringResources.DecodeString(-1158584202),
      str,
      StringResources.DecodeString(-1158584428)
            };
            string s = string.Concat(strArray);
            current.Trace(s);
        }
        return str;
    }

    public string FetchDetails(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return string.Empty;
        string str = LookupEntry(StringResources.DecodeString(-1158583663) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            string[] strArray = new string[5]
            {
      StringResources.DecodeString(-1158583673),
      symbol,
      StringResources.DecodeString(-1158584202),
      str,
      StringResources.DecodeString(-1158584428)
            };
            string s = string.Concat(strArray);
            current.Trace(s);
        }
        return str;
    }

    /// <summary>
    /// Integer getter with its own key prefix, following the same pattern as GetIntByKey.
    /// </summary>
    public int GetIntValue(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return 0;
        int num = ReadInt(StringResources.DecodeString(-1158583635) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            object[] objArray = new object[5]
            {
      StringResources.DecodeString(-1158583483),
      symbol,
      StringResources.DecodeString(-1158584202),
      num,
      StringResources.DecodeString(-1158584428)
            };
            string s = string.Concat(objArray);
            current.Trace(s);
        }
        return num;
    }

    /// <summary>
    /// Sends command 4 with the symbol and flag 1; DisableSymbol sends the same command with flag
    /// 0.
    /// </summary>
    public int EnableSymbol(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(4);
        channel.Write(symbol);
        channel.Write(1);
        return 0;
    }

    public string FetchLabel(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return string.Empty;
        string str = LookupEntry(StringResources.DecodeString(-1158583527) + symbol);
        if (channel != null)
        {
            ProtocolChannel current = channel;
            string[] strArray = new string[5]
            {
      StringResources.DecodeString(-1158583539),
      symbol,
      StringResources.DecodeString(-1158584202),
      str,
      StringResources.DecodeString(-1158584428)
            };
            string s = string.Concat(strArray);
            current.Trace(s);
        }
        return str;
    }

    /// <summary>
    /// Closes and drops the channel under the same lock used for connecting. connectFailed is not
    /// set here, so the next data call reconnects.
    /// </summary>
    public int Disconnect()
    {
        lock (this)
        {
            if (channel != null)
                channel.Close();
            channel = null;
        }
        return 0;
    }

    public int DisableSymbol(
      string symbol)
    {
        if (EnsureConnected(true) != 0)
            return -1;
        channel.Write(4);
        channel.Write(symbol);
        channel.Write(0);
        return 0;
    }
}
