/*
 * Keeps a live quote watchlist fed over a TCP socket and passes updates on through MessageBus. The
 * constructor builds an empty watchlist and starts two worker threads. FeedLoop loads the
 * watchlist from configuration, connects and logs in through ConnectToFeed, then receives byte
 * batches, parses them into Reading objects and updates the matching QuoteRecord entries.
 * WatchdogLoop checks every ten seconds whether a blocking receive has waited over 90 seconds and,
 * if so, closes the socket so that FeedLoop reconnects. UI messages to Dispatch only set a refresh
 * flag, and FeedLoop acts on it during its next pass. Dispose sets connectionState to Dying, which
 * both loops poll, and each loop clears its own thread field on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;

namespace LordaTia
{
    internal sealed class QuoteFeedClient : EventReporter, IDisposable
    {
        Dictionary<string, QuoteRecord> quoteCache = new Dictionary<string, QuoteRecord>();
        /// <summary>
        /// Replaced by a new ScanResult on each LoadWatchlist call, so a reference handed out
        /// earlier, such as the one sent with WatchlistRefresh, still points to the old object.
        /// </summary>
        ScanResult watchlist = null;
        /// <summary>
        /// Primary server taken from ExchangeConfig for the current provider. Its NestedLocation,
        /// when not null, is the second server that ConnectToFeed tries, and RecoverFeeds also runs
        /// a session for it.
        /// </summary>
        FileLocation feedLocation;
        /// <summary>
        /// Whichever of feedLocation or its nested location last accepted the login. AutoRecover
        /// logs in to it, and ResubscribeIfMoved compares hosts against it.
        /// </summary>
        FileLocation connectedLocation;
        DataProvider dataProvider;
        /// <summary>
        /// Pipe-joined uppercase symbols from the previous LoadWatchlist. Comparing the new text
        /// with it decides whether the watchlist changed.
        /// </summary>
        string symbolListText = null;
        /// <summary>
        /// FeedLoop sets this to Running after its first load, and Dispose sets it to Dying. Both
        /// loops stop when they see Dying.
        /// </summary>
        ConnectionState connectionState;
        /// <summary>
        /// Registration code, symbol list and assembly version joined by '|'. Each LoadWatchlist
        /// rebuilds it, and ConnectToFeed and AutoRecover send it to log in.
        /// </summary>
        string loginMessage;
        /// <summary>
        /// Taken from the account's display name. ConnectToFeed refuses to connect and closes the
        /// application unless the trimmed value is exactly 16 characters long.
        /// </summary>
        string registrationCode = null;
        WorkerThread feedThread;
        WorkerThread watchdogThread;
        /// <summary>
        /// Keyed by the symbol text exactly as LoadWatchlist stored it. FeedLoop looks up each
        /// reading's label here with the default case-sensitive comparison, and the values are the
        /// same QuoteRecord objects held in watchlist.
        /// </summary>
        Dictionary<string, QuoteRecord> quotesBySymbol = new Dictionary<string, QuoteRecord>();
        /// <summary>
        /// Null means disconnected. FeedLoop, WatchdogLoop and Dispose each close the client and
        /// set this to null, and FeedLoop's next pass then reconnects.
        /// </summary>
        TcpClient feedClient;
        /// <summary>
        /// Set by RequestRefresh on the caller's thread and cleared by FeedLoop after it reloads
        /// the watchlist.
        /// </summary>
        bool refreshRequested;
        /// <summary>
        /// Receiving holds only while FeedLoop waits in Receive. The watchdog acts only in that
        /// state, so time spent parsing (Busy) or reloading (Idle) never counts as a stalled
        /// socket.
        /// </summary>
        ReceiveState receiveState;
        /// <summary>
        /// For each server host, the time a connection error was last shown on the console. This
        /// limits console messages to one per host every 90 seconds, and a successful login clears
        /// the table.
        /// </summary>
        Dictionary<string, DateTime> lastErrorTimes = new Dictionary<string, DateTime>();
        /// <summary>
        /// Stamped just before each blocking Receive. The watchdog measures how long the current
        /// wait has lasted from this value.
        /// </summary>
        DateTime lastReceiveTime = DateTime.Now;
        /// <summary>
        /// The provider stays fixed for the life of the object. The watchlist is created empty here
        /// so that GetWatchlist and FeedLoop's count check have a list before the first
        /// LoadWatchlist replaces it.
        /// </summary>
        internal QuoteFeedClient(DataProvider provider)
        {
            watchlist = new ScanResult();
            watchlist.SetSource(FeedDataType.ComboRTData);
            watchlist.SetResults(new List<QuoteRecord>());
            dataProvider = provider;
            KeyFactory.LoadSymbolsInBackground(provider);
            feedThread = WorkerThread.Start(new WorkerThread.TaskCallback(FeedLoop));
            watchdogThread = WorkerThread.Start(new WorkerThread.TaskCallback(WatchdogLoop));
        }
		
		/// <summary>
		/// Answers UI messages and returns null for any message it does not handle or that only
		/// triggers an action. A config or watchlist change only sets refreshRequested, so the
		/// reload runs later on the feed thread rather than on the caller's thread.
		/// </summary>
		public override object Dispatch(UiLayer message, int id, object sender, object data)
		{
			object value = null;
			switch (message)
			{
			case UiLayer.ConfigChange:
				RequestRefresh();
				break;
			case UiLayer.GetAvailableSymbolList:
				try
				{
					// For the two combo providers the symbol-to-market map is returned as it is.
					// For other providers the result is a one-element list holding every key
					// joined by '|'; for example, keys A and B give ["A|B"]. If the lookup throws,
					// the exception is logged and null is returned.
					Dictionary<string, string> dictionary = KeyFactory.GetSymbolMarkets(dataProvider, true);
					if (dataProvider == DataProvider.Combo || dataProvider == DataProvider.ComboType2)
					{
						value = dictionary;
						break;
					}
					string[] array = dictionary.Keys.ToArray();
					List<string> list = new List<string>();
					list.Add(string.Join("|", array));
					value = list;
				}
				catch (Exception ex)
				{
					Diagnostics.LogException(ex);
				}
				break;
			case UiLayer.WatchlistChanged:
				RequestRefresh();
				break;
			case UiLayer.GetWatchlist:
				value = GetWatchlist();
				break;
			case UiLayer.Dispose:
				Dispose();
				break;
			}
			return value;
		}

        /// <summary>
        /// Setting Dying first makes both loops stop at their next check. When a client exists,
        /// RecoverFeeds(false) runs the recovery sessions on this thread before the socket is
        /// closed, and any exception during this is swallowed so the waits below still run.
        /// </summary>
        public void Dispose()
        {
            connectionState = ConnectionState.Dying;
            try
            {
                if (feedClient != null)
                {
                    RecoverFeeds(false);
                    feedClient.Client.Close();
                    feedClient.Close();
                }
                feedClient = null;
            }
            catch
            {
            }
            // Each wait polls once a second, at most 20 times. A thread that finishes in time has
            // already set its field to null, so WorkerThread.Dispose is called only for a thread
            // that is still running.
            for (int i = 0; i < 20; i++)
            {
                if (feedThread == null) { break; }
                System.Threading.Thread.Sleep(1000);
            }
            
            for (int i = 0; i < 20; i++)
            {
                if (watchdogThread == null) { break; }

                System.Threading.Thread.Sleep(1000);
            }

            if (feedThread != null) { feedThread.Dispose(); }
            feedThread = null;
           
            if (watchdogThread != null) { watchdogThread.Dispose(); }
            watchdogThread = null;
        }
        /// <summary>
        /// Builds a new list from the current watchlist. For each quote it passes the notes (the
        /// raw symbol stored by LoadWatchlist), the display name and the code.
        /// </summary>
        List<TickerInfo> GetWatchlist()
        {
            List<TickerInfo> retVal = new List<TickerInfo>();
            foreach (QuoteRecord quote in watchlist.GetResults())
            {
                retVal.Add(new TickerInfo(quote.GetNotes(), quote.GetName(), quote.GetCode()));
            }
            return retVal;
        }
        /// <summary>
        /// Ticks once a second and checks on every tenth tick. If FeedLoop is in Receiving and more
        /// than 90 seconds have passed since lastReceiveTime, it queues the recovery sessions,
        /// closes the socket and clears feedClient, so FeedLoop's pending Receive fails and the
        /// next pass reconnects. Exceptions are logged and the loop carries on.
        /// </summary>
        void WatchdogLoop()
        {
            long stopwatch = 0;
            while (true)
            {
                if (connectionState == ConnectionState.Dying)
                {
                    break;
                }
                stopwatch++;
                System.Threading.Thread.Sleep(1000);
                if (stopwatch % 10 == 0)
                {
                    if (receiveState == ReceiveState.Receiving)
                    {
                        try
                        {
                            if ((DateTime.Now - lastReceiveTime).TotalSeconds > 90 && feedClient != null)
                            {
                                Diagnostics.Log(TraceCategory.Error, "KOTAKWATCHDOG: Killing socket client {0}", new object[]
                                {
                                    DateTime.UtcNow.AddMinutes(330)
                                });
                                RecoverFeeds(true);
                                feedClient.Client.Close();
                                feedClient.Close();
                                feedClient = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.LogMessageException("KOTAKWATCHDOG: Exception", ex);
                        }

                    }
                }
            }            
            // Clearing the field is the signal that Dispose waits for.
            watchdogThread = null;
        }

        /// <summary>
        /// Runs on feedThread until connectionState is Dying. The result of the first LoadWatchlist
        /// is ignored, and RecoverFeeds(true) runs once before the loop. Each pass does one thing:
        /// idles, reloads on refresh, connects when there is no client, or receives one buffer and
        /// applies its readings. On exit it runs the recovery sessions on this thread, closes any
        /// client and clears feedThread.
        /// </summary>
        private void FeedLoop()
        {
            bool flag = true;
            // One 51200-byte buffer is reused for every Receive, and only the first totalBytes
            // bytes of it are parsed each time.
            byte[] buffer = new byte[51200];
            LoadWatchlist(out flag);
            flag = false;
            refreshRequested = false;
            connectionState = ConnectionState.Running;
            // Counts zero-byte receives in a row. Any data, or a new connection, resets it.
            int localHostFeedErrorCounter = 0;
            RecoverFeeds(true);

            while (true)
            {
                if (connectionState == ConnectionState.Dying)
                {
                    break;
                }
                // With an empty watchlist and no pending refresh, the loop idles without
                // connecting. A LoadWatchlist that returned early therefore leaves the loop here
                // until another refresh is requested.
                if (watchlist.GetResults().Count == 0 && !refreshRequested)
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                // A refresh always rebuilds the watchlist. Only when the symbol text changed and a
                // client exists is the AUTORECOVER login sent with the new loginMessage. Any
                // answer except OK (any case) queues the recovery sessions, drops the socket and
                // waits 2 seconds so that the next pass reconnects. An OK answer requests backfill
                // instead.
                if (refreshRequested)
                {
                    receiveState = ReceiveState.Idle;
                    LoadWatchlist(out flag);
                    if (feedClient != null)
                    {
                        bool trigger = false;
                        if (flag)
                        {
                            string text = AutoRecover(connectedLocation, loginMessage);
                            trigger = (string.Compare("OK", text, true) == 0);
                            if (!trigger)
                            {
                                RecoverFeeds(true);                                
                                feedClient.Client.Close();
                                feedClient.Close();
                                feedClient = null;
                                System.Threading.Thread.Sleep(2000);
                            }
                            else
                            {
                                RequestBackfill();
                            }
                        }
                    }
                    refreshRequested = false;
                }
                // Reconnect path. It waits 5 seconds before each attempt, so failures repeat no
                // faster than that. It then polls GetRegistrationInfo with no pause until an
                // AccountInfo comes back, and connects only if the account is enabled. Otherwise
                // this path runs again on the next pass.
                if (feedClient == null)
                {
                    System.Threading.Thread.Sleep(5000);
                    AccountInfo account = null;
                    do
                    {
                        account = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null) as AccountInfo;
                    }
                    while (account == null);
                    if (account.GetIsEnabled())
                    {
                        feedClient = ConnectToFeed();
                        if (feedClient != null)
                        {
                            // After a new connection, a recovery session is queued for each
                            // configured server other than the one that accepted the login, and
                            // then backfill is requested.
                            ResubscribeIfMoved();

                            RequestBackfill();

                        }
                        localHostFeedErrorCounter = 0;                        
                    }                    
                }
                else
                {
                    int totalBytes = 0;
                    try
                    {
                        // These are set just before the blocking Receive so that the watchdog
                        // times only the wait for data. Setting Busy afterwards keeps parsing time
                        // out of that check.
                        lastReceiveTime = DateTime.Now;
                        receiveState = ReceiveState.Receiving;
                        totalBytes = feedClient.Client.Receive(buffer);
                        receiveState = ReceiveState.Busy;

                        // A zero-byte receive is counted, and the second one in a row drops the
                        // socket and writes a forced-refresh line to the console. A single empty
                        // read only ends this pass.
                        if (totalBytes == 0)
                        {                            
                            localHostFeedErrorCounter++;
                            if (localHostFeedErrorCounter >= 2)
                            {                                
                                RecoverFeeds(true);
                                feedClient.Client.Close();
                                feedClient.Close();
                                feedClient = null;
                                MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, Clock.CurrentTimeText() + " | GALVETRO WATCHDOG HAS FORCED REFRESH");
                            }                            
                        }
                        else
                        {
                            localHostFeedErrorCounter = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        string s = string.Format("KO |{0} ::{1}", feedLocation.FileName(), ex.Message);
                        Diagnostics.Log(TraceCategory.Error, s, new object[0]);
                        Diagnostics.Log(TraceCategory.Error, "Exception Stacktrace {0}", new object[]
                        {
                            ex.StackTrace
                        });
                        
                        try
                        {
                            if (feedClient != null)
                            {
                                RecoverFeeds(true);
                                feedClient.Client.Close();
                                feedClient.Close();
                            }
                            
                        }
                        catch { }
                        feedClient = null;
                        totalBytes = 0;
                    }
                    if (totalBytes == 0)
                    {
                        continue;
                    }
                    // Parsing and applying run inside their own try, so a batch that fails is
                    // logged and the connection is kept.
                    try
                    {
                        List<Reading> list = Reading.DeserializeAll(buffer, totalBytes);
                        Diagnostics.Log(TraceCategory.Debug, "{0} bytes of Galvetro Data received | TotalMessages:{1}", new object[]
						{
							totalBytes,
							list.Count
						});
                        // Reading times are compared with UTC shifted by 330 minutes. A reading
                        // older than 1800 seconds is skipped unless the provider is Forex or the
                        // matched quote's code is "Eq.Cd.".
                        DateTime dateTime = DateTime.UtcNow.AddMinutes(330);
                        double num = 1800.0;
                        // When the batch holds any reading, every quote is first unselected. Only
                        // the quotes updated from this batch are selected again, so the selected
                        // flag marks what the latest batch changed.
                        if (list.Count > 0)
                        {
                            foreach (QuoteRecord quote in watchlist.GetResults())
                            {
                                quote.SetSelected(false);
                            }
                        }
						
						int num2 = 0;
                        foreach (Reading reading in list)
                            {
                            // A reading is used only if its label is not LOGIN_ACK (any case) and
                            // its first four values, which become open, high, low and
                            // current/close below, are all positive.
                            if (!(string.Compare(reading.GetLabel(), "LOGIN_ACK", true) == 0) && reading.GetFourthValue() > 0f && reading.GetSecondValue() > 0f && reading.GetFirstValue() > 0f && reading.GetThirdValue() > 0f)
                            {
                                QuoteRecord quote = null;
                                // num2 counts every reading that passes the checks, whether or not
                                // its label is in quotesBySymbol. Only a matched quote is updated.
                                if (quotesBySymbol.ContainsKey(reading.GetLabel()))
                                {
                                    quote = quotesBySymbol[reading.GetLabel()];
                                }
                                TimeSpan timeSpan = dateTime - reading.GetTime();
                                if (!(timeSpan.TotalSeconds > num) || dataProvider == DataProvider.Forex || (quote != null && quote.GetCode() == "Eq.Cd."))
                                {
                                    if (quote != null)
                                    {
                                        // When the reading's timestamp equals the stored one,
                                        // delta is the rise in volume; for example, stored 1000
                                        // and reading 1250 give 250. With a new timestamp, the
                                        // reading's whole volume is used. Delta is set only when
                                        // positive. This must run before SetTimestamp and
                                        // SetVolume, because it reads the old values.
                                        float num3 = (quote.GetTimestamp().Ticks == reading.GetTime().Ticks) ? (reading.GetFifthValue() - quote.GetVolume()) : reading.GetFifthValue();
                                        if (num3 > 0f)
                                        {
                                            quote.SetDelta(num3);
                                        }
                                        quote.UpdateCurrentPrice(reading.GetFourthValue());
                                        quote.SetTimestamp(reading.GetTime());
                                        quote.SetOpenPrice(reading.GetFirstValue());
                                        quote.SetHighPrice(reading.GetSecondValue());
                                        quote.SetLowPrice(reading.GetThirdValue());
                                        quote.SetClosePrice(reading.GetFourthValue());
                                        quote.SetVolume(reading.GetFifthValue());
                                        quote.SetRatio(reading.GetSixthValue());
                                        quote.SetSelected(true);
                                    }
									num2++;
                                }
                            }
                        }
						// The whole watchlist goes to the UI once per batch, and only when at
						// least one reading passed the checks.
						if (num2 > 0)
						{
							MessageBus.Dispatch(UiLayer.WatchlistRefresh, -1, this, watchlist);
						}
						}
                    catch (Exception ex)
                    {
                        Diagnostics.LogMessageException("Exception inside Galvetro Nextgen Feed Process", ex);
                    }
                }
            }
            // Exit path. The recovery sessions run on this thread before the socket is closed.
            RecoverFeeds(false);
            if (feedClient != null)
            {
                feedClient.Client.Close();
                feedClient.Close();
                feedClient = null;
            }
            feedThread = null;
        }
        /// <summary>
        /// Tries the primary location and then its nested one, and returns the first client whose
        /// login succeeds, or null. For each server it connects, reads a greeting of up to 1024
        /// bytes, decrypts it, sends loginMessage, a NUL and the decrypted text as ASCII, and then
        /// reads the reply. A reply that starts with &lt;REGERROR&gt; (any case) rejects the login,
        /// while an empty reply counts as success. A zero-byte greeting ends the search without
        /// trying the second server.
        /// </summary>
        TcpClient ConnectToFeed()
        {
            TcpClient tcpClient = null;
            FileLocation[] array = new FileLocation[]
			{
				feedLocation,
				feedLocation == null ? null : feedLocation.NestedLocation()
			};
            // This check runs before any socket is opened. A missing code, or one whose trimmed
            // length is not 16, shows an error box, asks the application to exit and returns null.
            if (string.IsNullOrEmpty(registrationCode) || registrationCode.Trim().Length != 16)
            {
                string message = string.Format("Invalid registration code {0}. Please contact technical support", registrationCode);
                System.Windows.Forms.MessageBox.Show(message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                System.Windows.Forms.Application.Exit();
                return null;
            }
            FileLocation[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                FileLocation location = array2[i];
                if (location != null)
                {
                    string text = location.FileName();
                    int num = location.Line();                    
                    tcpClient = new TcpClient();
                    try
                    {
                        tcpClient.Connect(text, num);
                        tcpClient.Client.Blocking = true;
                        // The 10-second timeout covers both login reads and stays on the socket
                        // afterwards, so FeedLoop's Receive also fails after 10 seconds without
                        // data.
                        tcpClient.Client.ReceiveTimeout = 10000;
                        string text2 = loginMessage.ToString();
                        byte[] array3 = new byte[1024];
                        int num2 = tcpClient.Client.Receive(array3);
                        if (num2 <= 0)
                        {
                            tcpClient.Close();
                            tcpClient = null;
                            break;
                        }
                        else
                        {
                            // Passphrase and salt are the code's own values. The hash name and
                            // the 16-byte initialisation vector are CipherDemo's, since Rijndael and
                            // PasswordDeriveBytes refuse the placeholders that stood here.
                            string text3 = "<REGISTRATION>";
                            string text4 = "</REGISTRATION>";
                            string text5 = "SHA1";
                            int num3 = 2;
                            string text6 = "@1B2c3D4e5F6g7H8";
                            int length = 256;
                            // The greeting is read as UTF-8, decrypted with the fixed parameters
                            // above, and then appended after a NUL separator.
                            string input = Encoding.UTF8.GetString(array3, 0, num2);
                            input = AesCrypto.DecryptFromBase64(input, text3, text4, text5, num3, text6, length);
                            text2 = text2 + "\0" + input;
                            byte[] array4 = null;
                            int num4 = 0;
                            Diagnostics.LogInfo("Sending Registration Message To " + location.Label(), new object[0]);
                            array4 = Encoding.ASCII.GetBytes(text2);
                            num4 = tcpClient.Client.Send(array4);
                            // A short send counts as a failure, and the loop moves on to the next
                            // location.
                            if (num4 != array4.Length)
                            {
                                tcpClient.Close();
                                tcpClient = null;
                                Diagnostics.LogInfo("Error While Sending Registration Message To " + location.Label(), new object[0]);
                            }
                            else
                            {
                                bool flag = true;
                                array3 = new byte[1024];
                                num4 = tcpClient.Client.Receive(array3);
                                if (num4 != 0)
                                {
                                    string @string = Encoding.UTF8.GetString(array3, 0, num4);
                                    if (@string.StartsWith("<REGERROR>", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        flag = false;
                                    }
                                }
                                if (flag)
                                {
                                    string msg = string.Format("{0}|Connection Established For {1} To {2}", Clock.CurrentTimeText(), GetSegmentName(dataProvider), location.Label());
                                    MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, msg);
                                    // On success the console error throttle is reset and
                                    // connectedLocation records which server answered, then the
                                    // search stops.
                                    lastErrorTimes.Clear();
                                    connectedLocation = location;
                                    break;
                                }
                                tcpClient.Close();
                                tcpClient = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string text7 = string.Format("Error While Connecting {0} To {1}::{2}", GetSegmentName(dataProvider), location.Label(), ex.Message);
                        Diagnostics.LogInfo(text7, new object[0]);
                        Diagnostics.LogInfo("Exception STACK TRACE{0}", new object[]
                        {
                            ex.StackTrace
                        });

                        // Connection errors always go to the log, but reach the console at most
                        // once per host every 90 seconds. Before showing it, the host and port are
                        // removed from the text. With host "srv" and port 9000, "srv:9000" becomes
                        // ":9000" after the first replace and empty after the second, and the
                        // third removes any bare "9000" still left.
                        bool flag2 = false;
                        if (!lastErrorTimes.ContainsKey(location.FileName()))
                        {
                            flag2 = true;
                            lastErrorTimes.Add(location.FileName(), DateTime.Now);
                        }
                        else
                        {
                            DateTime dateTime = lastErrorTimes[location.FileName()];
                            if ((DateTime.Now - dateTime).TotalSeconds > 90.0)
                            {
                                flag2 = true;
                                lastErrorTimes[location.FileName()] = DateTime.Now;
                            }
                        }
                        if (flag2)
                        {
                            text7 = text7.Replace(location.FileName().ToString(), string.Empty);
                            text7 = text7.Replace(":" + location.Line().ToString(), string.Empty);
                            text7 = text7.Replace(location.Line().ToString(), string.Empty);
                            MessageBus.Dispatch(UiLayer.ConsoleLog, -1, this, Clock.CurrentTimeText() + "|" + text7);
                        }
                        if (tcpClient != null)
                        {
                            tcpClient.Close();
                        }
                        tcpClient = null;
                        
                    }
                }
            }
            return tcpClient;
        }

        /// <summary>
        /// Only sets the flag; FeedLoop does the reload on its own thread.
        /// </summary>
        private void RequestRefresh()
        {
            refreshRequested = true;
        }
        /// <summary>
        /// Rebuilds watchlist and quotesBySymbol from the configured list for dataProvider. changed
        /// is false only when the new pipe-joined symbol text equals the previous text. The
        /// watchlist is replaced and emptied before either early return, so a futures product with
        /// a non-Combo provider, or a provider with no connection settings, leaves an empty
        /// watchlist and changed set to true.
        /// </summary>
        private void LoadWatchlist(out bool changed)
        {
            changed = true;
            watchlist = new ScanResult();
            watchlist.SetSource(FeedDataType.ComboRTData);
            watchlist.SetResults(new List<QuoteRecord>());
            quotesBySymbol.Clear();
            List<string> list4 = null;            
            AccountInfo account = null;
            do
            {
                object result = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
                account = (result as AccountInfo);
            }
            while (account == null);
            string text = null;
            if (LicenseManager.IsFuturesProduct() && dataProvider != DataProvider.Combo)
            {
                Diagnostics.Log(TraceCategory.Error, "Galvetro lite doesnt support {0} watchlist", new object[]
				{
					dataProvider
				});
                return;
            }

            list4 = ConfigXml.GetListByKind(dataProvider);
            feedLocation = ExchangeConfig.GetSettings(dataProvider);
            if (feedLocation == null)
            {
                Diagnostics.Log(TraceCategory.Error, "Unable to find default connection details for {0}", new object[]
				{
					dataProvider
				});
                return;
            }
            registrationCode = account.GetDisplayName();
            lock (this)
            {
                watchlist.GetResults().Clear();
                foreach (string text3 in list4)
                {
                    string text4 = null;
                    string text5 = null;
                    // A combo entry must be "market,symbol" with exactly two non-empty parts. The
                    // market becomes a feed code through KeyFactory and the symbol is uppercased,
                    // so "x,abc" gives the symbol "ABC". For any other provider the whole entry is
                    // the symbol, and the code depends on the provider.
                    if (dataProvider == DataProvider.Combo || dataProvider == DataProvider.ComboType2)
                    {
                        string[] array = text3.Split(new char[]
						{
							','
						}, StringSplitOptions.RemoveEmptyEntries);
                        if (array == null || array.Length != 2)
                        {
                            continue;
                        }
                        text4 = KeyFactory.GetFeedCode(array[0]);
                        text5 = array[1].ToUpper();
                    }
                    else
                    {
                        text5 = text3;
                        switch (dataProvider)
                        {
                            case DataProvider.FnODirect:
                                text4 = "FNO|FAO";
                                break;
                            case DataProvider.MCXDirect:
                                text4 = "CURRENCY|nse_fo";
                                break;
                            case DataProvider.NCDEXDirect:
                                text4 = "CURRENCY|cde_fo";
                                break;
                            case DataProvider.CurrencyDer:
                                text4 = "CURRENCY|CUR";
                                break;
                            case DataProvider.Equity:
                                text4 = "FNO|FAO";
                                break;
                            case DataProvider.Forex:
                                text4 = "Eq.Cd.";
                                break;
                            case DataProvider.Yahoo:
                                text4 = "FNO|FAO";
                                break;
                            default:
                                text4 = "FNO|FAO";
                                break;
                        }
                    }
                    // An entry whose symbol is already a key (exact match) or whose code is empty
                    // is skipped, so a symbol appears only once in the list, the map and the
                    // joined text.
                    if (!quotesBySymbol.ContainsKey(text5) && !string.IsNullOrEmpty(text4))
                    {
                        if (string.IsNullOrEmpty(text))
                        {
                            text = text5.ToUpper();
                        }
                        else
                        {
                            text = text + "|" + text5.ToUpper();
                        }
                        QuoteRecord quote = new QuoteRecord();
                        quote.SetName(SymbolLookup.MapToDisplay(text5));
                        quote.SetCode(text4);
                        quote.SetNotes(text5);
                        quote.SetEnabled(false);
                        watchlist.GetResults().Add(quote);
                        quotesBySymbol.Add(text5, quote);
                    }
                }
                // string.Compare treats two nulls as equal, so an empty list loaded twice in a row
                // also counts as unchanged.
                if (string.Compare(symbolListText, text) == 0)
                {
                    changed = false;
                }
                symbolListText = text;
                // For example, code C, symbols A|B and version V give "C|A|B|V".
                loginMessage = string.Format("{0}|{1}|{2}", registrationCode, symbolListText, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                Diagnostics.Log(TraceCategory.Error, "KNG {0}", new object[]
				{
					symbolListText
				});
            }
        }
        /// <summary>
        /// Names a provider for console messages. A provider with no case falls back to its enum
        /// name.
        /// </summary>
        static string GetSegmentName(DataProvider segment)
        {
            string text = string.Empty;
            DataProvider provider = segment;
            switch (provider)
            {
                case DataProvider.Equity:
                    text = "Equity";
                    break;
                case DataProvider.FnODirect:
                    text = "Derivatives";
                    break;
                case DataProvider.Forex:
                    text = "Currency";
                    break;
                case DataProvider.MCXDirect:
                    text = "MCX";
                    break;
                case DataProvider.NCDEXDirect:
                    text = "NCDEX";
                    break;
                case DataProvider.CurrencyDer:
                    text = "CDS";
                    break;
                case DataProvider.Combo:
                    text = "Combo";
                    break;
                case DataProvider.ComboType2:
                    text = "ComboType2";
                    break;
                case DataProvider.Yahoo:
                    text = "Yahoo";
                    break;
                default:
                    text = segment.ToString();
                    break;
            }
            return text;
        }
        /// <summary>
        /// Runs TcpHandshakeClient.RunSession for the primary location and, if present, the nested
        /// one, each time passing a fixed category string, the registration code and the location.
        /// With async true each session is queued on the thread pool and the method returns at
        /// once. With false they run one after another on the calling thread, as Dispose and the
        /// end of FeedLoop use it. Does nothing while feedLocation is null.
        /// </summary>
        void RecoverFeeds(bool async)
        {
            Diagnostics.Log(TraceCategory.Error, "Resubscribe to Primary and Secondary Feed.", new object[0]);
            if (feedLocation == null)
            {
                return;
            }
            string categoryString = "ERROR>>>ReconnectToFeed>>>RecoveringFeedsNow";
            WaitCallback callBack;
            object[] array = new object[]
			{
				categoryString,
				registrationCode,
				feedLocation
			};
            if (async)
            {
                callBack = TcpHandshakeClient.RunSession;
                ThreadPool.QueueUserWorkItem(callBack, array);
            }
            else
            {
                TcpHandshakeClient.RunSession(array);
            }
            if (feedLocation.NestedLocation() != null)
            {
                array = new object[]
				{
					categoryString,
					registrationCode,
					feedLocation.NestedLocation()
				};
                if (async)
                {
                    callBack = TcpHandshakeClient.RunSession;
                    ThreadPool.QueueUserWorkItem(callBack, array);
                    return;
                }
                TcpHandshakeClient.RunSession(array);
            }
        }
        /// <summary>
        /// Queues a recovery session for each configured server whose host differs (any case) from
        /// connectedLocation's host. After connecting to the primary, only the nested server gets a
        /// session, and the other way round. Nothing is queued while either location is null.
        /// </summary>
        void ResubscribeIfMoved()
        {
            WaitCallback callBack;
            Diagnostics.Log(TraceCategory.Error, "ReconnectToFeed>>>RecoveringFeedsNow:: Resubscribe to Primary and Secondary Feed, if current feed IP Address is different.", new object[0]);
            string categoryString = "ERROR>>>ReconnectToFeed>>>RecoveringFeedsNow";            
            object[] array = null;
            if ((feedLocation != null) && (connectedLocation != null) && (string.Compare(feedLocation.FileName(), connectedLocation.FileName(), true) != 0))
            {
                array = new object[]
				{
					categoryString,
					registrationCode,
					feedLocation
				};
                callBack = TcpHandshakeClient.RunSession;
                ThreadPool.QueueUserWorkItem(callBack, array);
            }
            if ((feedLocation != null) && (feedLocation.NestedLocation() != null) && (connectedLocation != null) && (string.Compare(feedLocation.NestedLocation().FileName(), connectedLocation.FileName(), true) != 0))
            {
                array = new object[]
				{
					categoryString,
					registrationCode,
					feedLocation.NestedLocation()
				};
                callBack = TcpHandshakeClient.RunSession;
                ThreadPool.QueueUserWorkItem(callBack, array);
            }
        }
        /// <summary>
        /// Logs in again to the given server with the current login message and returns the
        /// handshake's reply text. FeedLoop treats only "OK" (any case) as success.
        /// </summary>
        string AutoRecover(FileLocation location, string message)
        {
            return TcpHandshakeClient.PerformLogin(new object[]
			{
				"AUTORECOVER",
				message,
				location
			});
        }
        /// <summary>
        /// Does nothing unless CredentialStore.LoadToggleSixteen returns true. The day of the week
        /// comes from UTC shifted by 330 minutes. Unlike GetWatchlist, each TickerInfo here uses
        /// the display name in both of its first two places. The chosen quotes are gathered first,
        /// and then each is sent in its own Backfill_Int message with 60u as the second item.
        /// </summary>
        void RequestBackfill()
        {
            if (!CredentialStore.LoadToggleSixteen())
            {
                return;
            }
            DateTime value = DateTime.UtcNow.AddMinutes(330.0);
            List<TickerInfo> list = new List<TickerInfo>();
            foreach (QuoteRecord quote in watchlist.GetResults())
            {
                bool flag = false;
                TickerInfo item = new TickerInfo(quote.GetName(), quote.GetName(), quote.GetCode());
                // Saturday backfills only "Eq.Cd." quotes. Sunday backfills those that
                // KeyFactory.TradesOnSunday also accepts. Weekdays backfill every quote.
                if (value.DayOfWeek == DayOfWeek.Saturday)
                {
                    if (quote.GetCode() == "Eq.Cd.")
                    {
                        flag = true;
                    }
                }
                else if (value.DayOfWeek == DayOfWeek.Sunday)
                {
                    if (quote.GetCode() == "Eq.Cd." && KeyFactory.TradesOnSunday(quote.GetName()))
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
                if (flag)
                {
                    list.Add(item);
                }
            }
            
            foreach (TickerInfo o in list)
            {
                MessageBus.Dispatch(UiLayer.Backfill_Int, 1, this, new object[]
				{
					o,
					60u,
					null
				});
            }
        }
    }
}
