/*
 * Defines a small window that shows a computer ID, a store of exchange entries kept in an XML file
 * beside the running module, and a quote cache that routes market data to subscribers and also
 * enforces an expiry date and a remote contract check. UsageRegistry loads its list lazily,
 * updates it under a type lock, and rewrites both the XML file and a generated index file after
 * every change. QuoteCache keeps static state shared by every instance. Its static constructor
 * computes the interval length and the expiry date before any data is dispatched. Dispatch is the
 * single entry point for subscribe, unsubscribe, configuration and refresh actions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using IO = System.IO;

/// <summary>
/// Fixed-size tool window that shows one ID value in a read-only-looking text box, with a single
/// button. The button's Click is wired to CancelExitbutton_Click, so pressing it ends a modal
/// ShowDialog with DialogResult.OK.
/// </summary>
public sealed class CopyValueDialog : Form
{

    //-------------------------------------------------------------
    // properties and methods
    //-------------------------------------------------------------

    private IContainer components;
    private Label label1;
    private TextBox cidTextBox;
    private Button OKbutton;
    private string _regFilePath;

    #region Methods

    // pop up a form to display the active CID
    public CopyValueDialog(string cidKey, bool newCID, string regFilePath)
    {
        _regFilePath = regFilePath;
        InitializeComponent();

        if (_regFilePath == null) _regFilePath = string.Empty;
        // When newCID is true, the title and button caption are replaced. Otherwise the captions
        // set in InitializeComponent stay.
        if (newCID)
        {
            this.Text = "Zenranix License Manager";
            OKbutton.Text = "Hide Window!";
        }

        cidTextBox.Text = cidKey;

        // Keeps the window above other windows so the ID is not hidden behind the main
        // application.
        TopMost = true;
        TopLevel = true;
    }

    /// <summary>
    /// Standard Form disposal: the component container is released only on an explicit Dispose
    /// (disposing true), and then the base Form releases its own handles.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the three controls at fixed pixel positions inside a 292x105 client area, suspending
    /// layout while doing so. Tab order starts at the button (TabIndex 0), so Enter or Space acts
    /// on it first.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new Label();
        this.cidTextBox = new TextBox();
        this.OKbutton = new Button();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.label1.Location = new System.Drawing.Point(5, 5);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(275, 42);
        this.label1.TabIndex = 1;
        this.label1.Text = "Please provide Computer System ID (CID) to Administrator for approval.";
        this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // cidTextBox
        // 
        this.cidTextBox.BackColor = System.Drawing.Color.LightPink;
        this.cidTextBox.Location = new System.Drawing.Point(40, 50);
        this.cidTextBox.Name = "cidTextBox";
        this.cidTextBox.Size = new System.Drawing.Size(209, 20);
        this.cidTextBox.TabIndex = 3;
        this.cidTextBox.TextAlign = HorizontalAlignment.Center;
        // 
        // OKbutton
        // 
        this.OKbutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.OKbutton.Location = new System.Drawing.Point(95, 75);
        this.OKbutton.Name = "OKbutton";
        this.OKbutton.Size = new System.Drawing.Size(110, 23);
        this.OKbutton.TabIndex = 0;
        this.OKbutton.Text = "Copy CID for E-mail ...";
        this.OKbutton.UseVisualStyleBackColor = true;
        this.OKbutton.Click += new System.EventHandler(this.CancelExitbutton_Click);
        // 
        // CopyValueDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(292, 105);
        this.Controls.Add(this.cidTextBox);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.OKbutton);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "ZenranixLicenseManagerActiveCID";
        this.Text = "Please Copy CID to be send to Administrator for Approval";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Copies the text box contents to the clipboard only when it is non-empty. A clipboard failure
    /// is logged and not rethrown, so the dialog still closes with DialogResult.Cancel.
    /// </summary>
    private void OKbutton_Click(object sender, EventArgs e)
    {
        if (cidTextBox.Text != null && cidTextBox.Text.Length > 0)
        {
            try
            {
                Clipboard.SetText(cidTextBox.Text);
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException("Error copy text to clipboard.", ex);
            }
        }

        DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Setting DialogResult on a form shown with ShowDialog closes it and returns OK to the caller.
    /// </summary>
    private void CancelExitbutton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }
    #endregion
}

//-------------------------------------------------------------
// 
// this is zenranix data management file
//
//-------------------------------------------------------------

internal sealed class UsageRegistry
{
    #region Static Variables
    /// <summary>
    /// Full path of the XML store, computed once by GetExecutedPath and reused by every load and
    /// save.
    /// </summary>
    private static string _filepath;
    /// <summary>
    /// In-memory list of RegistryEntry objects. It stays null until BoardList runs, and is then
    /// shared by all static methods.
    /// </summary>
    private static System.Collections.ArrayList _boards;
    #endregion
    #region Methods
    /// <summary>
    /// Returns the cached path, or builds it from the directory of the current module plus a fixed
    /// file name. Later calls never recompute it.
    /// </summary>
    private static string GetExecutedPath()
    {
        if (_filepath != null) return _filepath;

        string executingPath = IO.Path.GetDirectoryName(PathNormalizer.GetCurrentModuleLocation());
        _filepath = IO.Path.Combine(executingPath, "MSL---DO---NOT---DELETE---.xml");

        return _filepath;
    }

    /// <summary>
    /// Registers one exchange key: returns false for rejected input, otherwise either bumps the
    /// matching entry's count or appends a new entry, then persists. A null argument throws at the
    /// ToLower call.
    /// </summary>
    internal static bool RegisterEntry(string exchange)
    {
        string e = exchange.ToLower();
        string lix = null;
        string pathZenraNix = GetIndexFilePath();
        // The index path is compared in forward-slash form, so "C:\a\b" becomes "C:/a/b" before
        // the containment checks.
        pathZenraNix = pathZenraNix.Replace('\\', '/');


        // Rejects "@" in any letter case, and any value that contains the index path or is
        // contained in it. Nothing is saved in that case.
        if (string.Compare(exchange, "@", true) == 0 || exchange.Contains(pathZenraNix) || pathZenraNix.Contains(exchange))
            return false;
        bool founded = false;

        // Loads the list from disk on first use, so the loop below never sees a null list.
        if (_boards == null)
            BoardList();

        // E.g. US/xxxx or INDEXCB/.XSH1
        lix = NormalizeKey(e);    // Returns US or INDEXCB

        lock (typeof(UsageRegistry))
        {
            // Linear scan, stopping at the first entry whose normalized key matches the new one.
            for (int i = 0; i < _boards.Count; i++)
            {
                RegistryEntry board = _boards[i] as RegistryEntry;
                string bs = board.ExchangePath().ToLower();

                // Remove heading string e.g. US/XXXX => US
                //                            INDEXCB/.XSH1 => INDEXCB
                string n = null;
                // Strips the same two fixed substrings that NormalizeKey strips, so both sides of
                // the comparison are reduced the same way.
                bs = bs.Replace(StringResources.DecodeString(-1158650037), String.Empty);
                bs = bs.Replace(StringResources.DecodeString(-1158660720), String.Empty);
                n = NormalizeKey(bs);
                // Matching is by prefix before the first slash, case-insensitive. With an existing
                // "US/ABC" at count 2, registering "us/xyz" gives "us" on both sides, and the
                // count becomes 3.
                if (string.Compare(n, lix, true) == 0)
                {
                    board.OpenIssueCount(board.GetOpenIssueCount() + 1);
                    founded = true;

                }

                if (founded)
                    break;
            }

            if (!founded)
            {
                // A new entry stores the original, un-lowercased text with count 0. Only a second
                // registration with the same prefix raises it to 1.
                RegistryEntry newBoard = new RegistryEntry(exchange, 0);
                _boards.Add(newBoard);
            }

        }   // unlock thisk

        // Every accepted call rewrites both the XML file and the index file.
        SaveBoardList(_boards);
        return (true);

    }

    /// <summary>
    /// Replaces _boards with a fresh list and fills it from the XML file when the file exists. A
    /// missing file yields an empty list.
    /// </summary>
    private static System.Collections.ArrayList BoardList()
    {

        GetExecutedPath();
        _boards = new System.Collections.ArrayList();

        if (_filepath != null && IO.File.Exists(_filepath))
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(_filepath);

            XmlNodeList boardNodeList = doc.GetElementsByTagName("Board");
            if (boardNodeList != null && boardNodeList.Count > 0)
            {
                foreach (XmlNode node in boardNodeList)
                {
                    string neglected = null;
                    string openIssueCount = null;

                    if (string.Compare(node.Name, "Board", true) == 0)
                    {
                        // Attribute names are matched case-insensitively, and unknown attributes
                        // are ignored. A missing attribute leaves its variable null.
                        foreach (XmlAttribute a in node.Attributes)
                        {
                            switch (a.Name.ToLower())
                            {
                                case "neglected":
                                    neglected = a.InnerText;
                                    break;

                                case "openissuecount":
                                    openIssueCount = a.InnerText;
                                    break;

                                default:
                                    break;
                            }
                        }

                        RegistryEntry board = new RegistryEntry(neglected);

                        // A missing or non-numeric count makes int.Parse throw, and the empty
                        // catch then keeps whatever count the one-argument constructor set.
                        try
                        {
                            board.OpenIssueCount(int.Parse(openIssueCount));
                        }
                        catch { }

                        _boards.Add(board);
                    }
                }
            }
        }

        return _boards;
    }


    /// <summary>
    /// Writes a fresh document whose root holds one Board element per entry. The element uses the
    /// same attribute names BoardList reads back, then the index file is regenerated.
    /// </summary>
    private static void SaveBoardList(System.Collections.ArrayList boards)
    {
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        System.Xml.XmlElement rootNode = doc.CreateElement("ZenranixExchangeList");
        doc.AppendChild(rootNode);

        // Sorts the passed list in place. When called with _boards, this reorders the shared list
        // as a side effect.
        boards.Sort(new EntryComparer());

        foreach (RegistryEntry b in boards)
        {
            System.Xml.XmlElement n = doc.CreateElement("Board");
            n.SetAttribute("neglected", b.ExchangePath());
            n.SetAttribute("openissuecount", b.GetOpenIssueCount().ToString());

            rootNode.AppendChild(n);
        }

        // Overwrites the whole file, so the saved file always mirrors the current list.
        doc.Save(_filepath);

        SaveExchangeListFile(boards);

    }

    /// <summary>
    /// Ensures the list is loaded, empties it, and saves. Both files are rewritten with no entries.
    /// </summary>
    internal static void ClearEntries()
    {
        if (_boards == null)
            BoardList();

        _boards.Clear();
        SaveBoardList(_boards);

        return;
    }

    /// <summary>
    /// The index file lives in the same folder as the XML store, under a fixed encoded name.
    /// </summary>
    internal static string GetIndexFilePath()
    {
        GetExecutedPath();
        string folder = IO.Path.GetDirectoryName(_filepath);
        string path = IO.Path.Combine(folder, StringResources.DecodeString(-1158553648));
        return path;
    }

    // IE: US/CXYB.ZZC               returns US
    // IE: INDEXSZSE/.SZZS           returns INDEXSZSE
    internal static string NormalizeKey(string data)
    {
        data = data.Replace(StringResources.DecodeString(-1158650037), string.Empty);
        data = data.Replace(StringResources.DecodeString(-1158660720), string.Empty);

        // Cuts at the first '/'. When the slash is absent or at index 0, the whole string is
        // returned, so "/abc" stays "/abc".
        int dotPos = data.IndexOf('/');
        if (dotPos > 0)
        {
            data = data.Substring(0, dotPos);
        }
        return data;
    }

    /// <summary>
    /// Fills a stored template by replacing its placeholder with one generated fragment per entry.
    /// Each fragment wraps the entry's path twice between three fixed pieces, and the result
    /// overwrites the index file.
    /// </summary>
    private static void SaveExchangeListFile(ArrayList boards)
    {
        string path = GetIndexFilePath();
        string template = StringResources.DecodeString(-1158553659);
        string exchanges = string.Empty;

        for (int i = 0; i < boards.Count; i++)
        {
            RegistryEntry entry = boards[i] as RegistryEntry;
            string line = StringResources.DecodeString(-1158553714) + entry.ExchangePath() + StringResources.DecodeString(-1158553694) + entry.ExchangePath() + StringResources.DecodeString(-1158553687);
            // With an empty list, the placeholder is replaced by an empty string and the template
            // is written with no entries.
            exchanges += line;
        }

        template = template.Replace(StringResources.DecodeString(-1158561708), exchanges);

        // StreamWriter with a path truncates any existing file, and WriteLine appends one trailing
        // newline.
        IO.StreamWriter sw = new IO.StreamWriter(path);
        sw.WriteLine(template);
        sw.Close();
    }
    #endregion
}


#region Classes
/// <summary>
/// Event arguments that carry two untyped objects. Each can be read or replaced through the
/// overloaded Left and Right methods.
/// </summary>
public sealed class PairEventArgs : EventArgs
{
    private object _item;
    private object _board;
    
    public PairEventArgs(object item, object board)
    {
        _item = item;
        _board = board;
    }

    public object Left()
    {
        return _item;
    }
    public void Left(object value)
    {
        _item = value;
    }
    public object Right()
    {
        return _board;
    }
    public void Right(object value)
    {
        _board = value;
    }
}
#endregion

/// <summary>
/// Static hub that keeps the subscriber table, converts incoming scan results into interval bars,
/// and forwards them by subscription type. It also queues expiry notices and periodically polls a
/// contract URL, which can switch all dispatching off.
/// </summary>
internal sealed class QuoteCache : EventReporter
{
    #region Static Variables
    /// <summary>
    /// Maps a string key built from a subscriber's hash and feed type to its ItemPair. All access
    /// goes through lock on typeof(QuoteCache).
    /// </summary>
    protected static Hashtable subscribers;
    /// <summary>
    /// Length of one refresh interval in ticks. With a 60-second interval it is 60 x 10,000,000 =
    /// 600,000,000, and dividing a time's ticks by it gives that time's interval number.
    /// </summary>
    private static long _metaTicksIn60Secs;
    private static int _refreshIntervalInSecs;
    /// <summary>
    /// Last record seen per record name, used to rebuild a full snapshot for CandleStickTick
    /// subscribers.
    /// </summary>
    private static Dictionary<string, QuoteRecord> _lastRTValues;
    /// <summary>
    /// Reusable result container. It is filled, dispatched and emptied again within SortAndRefresh.
    /// </summary>
    private static ScanResult _worldstock;
    /// <summary>
    /// Time of the last pruning of _lastRTValues. Pruning runs at most about every two minutes.
    /// </summary>
    private static DateTime _lastremovedStock;
    private static bool _alwaysUpdate;
    /// <summary>
    /// Compared with 60 in DispatchMessage. The contract check runs only when it exceeds 60, and it
    /// is reset to 0 then.
    /// </summary>
    private static int _timeFrame;
    /// <summary>
    /// Starts 30 minutes in the past. Together with _minutesBetweenCheck, this decides when the
    /// next contract request is allowed.
    /// </summary>
    private static DateTime _lastCheckContractReg;
    private static int _minutesBetweenCheck;
    private static bool _contractActive;
    private static string _urlContractName;
    /// <summary>
    /// Count of consecutive failed contract answers. It is reset to 0 on any success.
    /// </summary>
    private static int _inDomainCounter;
    private static int[] _dueNewcontractDate;
    internal static DateTime expiryDate;
    private static string _notice;
    #endregion

    /// <summary>
    /// Initializes all shared state before the first use of the type. The order matters because
    /// CheckExpiry reads expiryDate and the queued callbacks read _notice.
    /// </summary>
    static QuoteCache()
    {
        subscribers = new Hashtable();
        _metaTicksIn60Secs = 0;
        _refreshIntervalInSecs = 0;
        _lastRTValues = new Dictionary<string, QuoteRecord>();
        _worldstock = null;
        _lastremovedStock = DateTime.Now;
        _alwaysUpdate = false;
        _timeFrame = 0;
        _lastCheckContractReg = DateTime.Now.AddMinutes(-30);
        _minutesBetweenCheck = 60;
        _contractActive = true;
        _urlContractName = null;
        _inDomainCounter = 0;
        // Year, month and day of expiry. The year is offset from 2000 and the day is fixed at 15.
        _dueNewcontractDate = new int[] { 2000 + Tuning.Value01, Tuning.Value02, 15 };
        expiryDate = new DateTime(_dueNewcontractDate[0], _dueNewcontractDate[1], _dueNewcontractDate[2]);
        _notice = StringResources.DecodeString(-1158590325);
        // An exception thrown here, such as an invalid refresh rate, surfaces to callers as a
        // TypeInitializationException.
        CheckExpiry();
    }

    /// <summary>
    /// Each new instance reruns CheckExpiry, re-reading the configuration and possibly queuing
    /// another notice.
    /// </summary>
    internal QuoteCache()
    {
        CheckExpiry();
    }

    /// <summary>
    /// Routes one UI action and always returns null. The subscribe and unsubscribe actions expect
    /// an ItemPair in the board argument and ignore anything else.
    /// </summary>
    public override object Dispatch(UiLayer action, int code, object item, object board)
    {
        object cap = null;

        switch (action)
        {
            case UiLayer.SubscribeWatch:
                ItemPair newPair = board as ItemPair;
                if (newPair != null)
                    InsertToILB(newPair);

                break;

            case UiLayer.ConfigChange:
                CheckExpiry();
                break;

            case UiLayer.UnsubscribeWatch:
                ItemPair oldPair = board as ItemPair;
                if (oldPair != null)
                    RemoveFromILB(oldPair);

                break;

            case UiLayer.WatchlistRefresh:
                ScanResult data = board as ScanResult;
                DispatchMessage(data);


                break;

            case UiLayer.Dispose:
            default:
                break;
        }

        return cap;
    }

    /// <summary>
    /// Reloads the refresh rate and toggle, recomputes the interval tick length, and queues at most
    /// one expiry notice per call. It returns early after queuing.
    /// </summary>
    protected static void CheckExpiry()
    {
        Diagnostics.Log(TraceCategory.Info, "Loading board configuration file...", new object[0]);

        _refreshIntervalInSecs = ConfigStore.GetTimeoutMinutes();

        // Zero or a negative value falls back to 60.
        if (_refreshIntervalInSecs <= 0)
            _refreshIntervalInSecs = 60;

        // Accepted values are 60, 120, 180 and so on. For example, 90 fails the modulo test and
        // throws.
        if ((_refreshIntervalInSecs < 60) || ((_refreshIntervalInSecs % 60) != 0))
            throw new Exception("Realtime Data Refresh Rate should be >= 1 minute and multiple of 1 minutes.");

        // Calculate how many uptimes in 60 sec
        DateTime baseTime = new DateTime(2009, 1, 1, 1, 1, 1);
        DateTime sectime = new DateTime(2009, 1, 1, 1, 1, 2);
        // The two times differ by exactly one second (10,000,000 ticks). With a value of 120, this
        // gives 1,200,000,000 ticks.
        _metaTicksIn60Secs = (sectime.Ticks - baseTime.Ticks) * _refreshIntervalInSecs;


        _alwaysUpdate = CredentialStore.LoadToggleTwo();

        // Past expiry queues the exiting notice. Within the last 30 days, it queues only a
        // warning; otherwise nothing is queued.
        if (expiryDate < DateTime.Now)
        {
            ThreadPool.QueueUserWorkItem(EndWithMessageBox);
            return;
        }
        else if (expiryDate.AddDays(-30) < DateTime.Now)
        {
            ThreadPool.QueueUserWorkItem(ShowExpiryWarning);
            return;
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread. Next(31,121) yields 31–120, so the wait is 34,162 to 132,240
    /// ms before the stored notice is shown and the application exits.
    /// </summary>
    private static void EndWithMessageBox (object state)
    {
        var ran = new Random();
        int seconds = ran.Next(31,121);
        Thread.Sleep(seconds * 1102);
        byte[] data = Convert.FromBase64String(_notice);
        string decodedString = Encoding.ASCII.GetString(data);
        MessageBox.Show(decodedString, "Northwind Software");
        Application.Exit();
    }

    /// <summary>
    /// Same random delay as EndWithMessageBox, but it only shows a different stored text and leaves
    /// the application running.
    /// </summary>
    private static void ShowExpiryWarning (object state)
    {
        var ran = new Random();
        int seconds = ran.Next(31,121);
        Thread.Sleep(seconds * 1102);

        byte[] data = Convert.FromBase64String(StringResources.DecodeString(-1158590107));
        string decodedString = Encoding.ASCII.GetString(data);
        MessageBox.Show(decodedString, "Northwind Software");

    }

    // Adds symbol to internal log book (ILB).
    // This function is thread safed.
    private static void InsertToILB(ItemPair board)
    {
        string key;
        // The key joins the first item's hash in decimal with the feed type's name, for example
        // 12345 and Tick giving "12345Tick". RemoveFromILB must build it the same way.
        int exhash =board.GetFirstItem().GetHashCode();
        key = exhash.ToString() + board.GetSecondItem().ToString();

        lock (typeof(QuoteCache))
        {
            // A key already present keeps its first pair, and after expiryDate no new
            // subscriptions are added.
            if (subscribers[key] == null)
            {
                if (expiryDate > DateTime.Now)
                    subscribers[key] = board;
            }
        }
    }


    // This function is thread safed.
    private static void RemoveFromILB(ItemPair board)
    {
        string key;
        int exhash = board.GetFirstItem().GetHashCode();
        key = exhash.ToString() + board.GetSecondItem().ToString();

        lock (typeof(QuoteCache))
        {
            if (subscribers[key] != null)
            {
                subscribers.Remove(key);
            }
        }
    }

    /// <summary>
    /// Once the contract flag is false, every later refresh is dropped here. Otherwise it may poll
    /// the contract URL, then routes the data by its source type.
    /// </summary>
    protected static void DispatchMessage(ScanResult ds)
    {
        if (!_contractActive)
            return;

        if (_timeFrame > 60)
        {
            _timeFrame = 0;
            try
            {
                // The URL is built only once: the loop blocks until the message bus returns an
                // AccountInfo, whose display name fills the {0} slot.
                if (string.IsNullOrEmpty(_urlContractName))
                {
                    byte[] data = Convert.FromBase64String("aHR0cDovL2xpY2Vuc2UuZXhhbXBsZS9jb250cmFjdC5waHA/Y2lkPXswfQ==");
                    _urlContractName = Encoding.ASCII.GetString(data);
                    AccountInfo account = null;
                    do
                    {
                        object info = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null);
                        account = info as AccountInfo;
                    } while (account == null);
                    _urlContractName = String.Format(_urlContractName, account.GetDisplayName());
                }

                // A request is made only when the current wait has elapsed since the last check.
                if ((_lastCheckContractReg.AddMinutes(_minutesBetweenCheck) < DateTime.Now) && (!String.IsNullOrEmpty(_urlContractName)))
                {
                    using (WebClient webClient = new WebClient())
                    {
                        var neRsp = webClient.DownloadString(_urlContractName);

                        bool bRSP = true;

                        if (String.IsNullOrEmpty(neRsp))
                            bRSP = false;
                        else
                        {
                            int nRSP; ;

                            // A non-numeric answer leaves nRSP at 0, so only a positive integer
                            // counts as success.
                            bRSP = int.TryParse(neRsp, out nRSP);
                            if (nRSP > 0)
                                bRSP = true;
                            else
                                bRSP = false;
                        }


                        if (bRSP)
                        {
                            _lastCheckContractReg = DateTime.Now;
                            _inDomainCounter = 0;
                            _minutesBetweenCheck = 60;
                        }
                        else
                        {
                            // Failures shorten the wait to 6, then 3 minutes, and a third
                            // consecutive failure turns dispatching off for good.
                            _lastCheckContractReg = DateTime.Now;
                            _inDomainCounter++;
                            if (_inDomainCounter == 1)
                                _minutesBetweenCheck = 6;
                            else if (_inDomainCounter == 2)
                                _minutesBetweenCheck = 3;
                            else
                                _contractActive = false;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Backdates the last check by half the wait, so a 60-minute wait retries after
                // about 30 minutes.
                _lastCheckContractReg = DateTime.Now.AddMinutes(-1d * _minutesBetweenCheck / 2d);
                Diagnostics.LogException(ex);
            }

        }
        switch (ds.GetSource())
        {
            case FeedDataType.Tick:
                Tick(ds);
                break;

            case FeedDataType.WorldStockAndForex:
                SortAndRefresh(ds);
                break;

            case FeedDataType.ComboRTData:
                SortAndRefresh(ds);
                break;

            // Index values go only to subscribers registered for that same type, with code 1, and
            // are not passed on to SortAndRefresh.
            case FeedDataType.WorldIndicesLTP:
                lock (typeof(QuoteCache))
                foreach (ItemPair pair in subscribers.Values)
                {
                    if (pair.GetSecondItem() == FeedDataType.WorldIndicesLTP)
                        pair.GetFirstItem().Dispatch(UiLayer.TickData,  1, null, ds);
                }
                return;

            case FeedDataType.CandleStickTick:
            case FeedDataType.CandleStickLast:
            case FeedDataType.RTDirectData:
                return;

            default:
                return;
        }
    }


    /// <summary>
    /// Decides whether a tick batch extends the current interval or starts a new one, updates the
    /// records in place, and then refreshes subscribers. Batches over 300 records are logged and
    /// dropped entirely.
    /// </summary>
    private static void Tick(ScanResult ds)
    {

        if (ds.GetResults().Count > 300)
        {
            Diagnostics.Log(TraceCategory.Error, "Periodic update will not continue, too many symbols {0}", new object[] { ds.GetResults().Count });
            return;
        }

        // Rebuilds the timestamp at millisecond precision, dropping any sub-millisecond ticks
        // before the interval number is computed.
        DateTime ctimenow = new DateTime(ds.GetTimestamp().Year, ds.GetTimestamp().Month, ds.GetTimestamp().Day,
            ds.GetTimestamp().Hour, ds.GetTimestamp().Minute, ds.GetTimestamp().Second, ds.GetTimestamp().Millisecond);

        long metatick = ctimenow.Ticks / _metaTicksIn60Secs;

        lock (typeof(QuoteCache))
        {
            // Same interval number as the batch's end value means the bar is still open, so values
            // are accumulated.
            if (metatick == ds.GetEndTicks() && ds.GetStartTicks() > 0)
            {
                SendLastRTValues(ds);
            }
            else
            {
                if (ds.GetEndTicks() > 0  &&  ds.GetStartTicks() > 0 )
                {
                    // Re-entering the same lock is allowed because Monitor locks are reentrant on
                    // one thread.
                    lock (typeof(QuoteCache))
                    {
                        // CandleStickLast subscribers receive the batch before it is restamped, so
                        // they still see the previous interval's end value.
                        foreach (ItemPair i in subscribers.Values)
                        {
                            if (i.GetSecondItem() == FeedDataType.CandleStickLast)
                            {
                                // Submit the same data to ensure that the last tick is stick
                                i.GetFirstItem().Dispatch(UiLayer.TickData, -1, null, ds);
                            }
                        }
                    }


                }

                ProcessDataWithCandleData(ds, metatick);

            }
        }

        // Must be placed available to both INDEX and REAL-TIME data source
        SortAndRefresh(ds);

    }


    /// <summary>
    /// Sends each subscriber what its type needs. Tick subscribers get the batch as-is with code 0,
    /// and CandleStickTick subscribers get a merged snapshot with code -1.
    /// </summary>
    private static void SortAndRefresh(ScanResult data)
    {
        lock (typeof(QuoteCache))
        {
            foreach (ItemPair ds in subscribers.Values)
            {
                FeedDataType type = ds.GetSecondItem();

                switch (type)
                {
                    case FeedDataType.Tick:
                        ds.GetFirstItem().Dispatch(UiLayer.TickData, 0, null, data);
                        break;

                    case FeedDataType.CandleStickTick:

                        // Later records replace earlier ones with the same name, so the snapshot
                        // holds one record per name.
                        foreach (QuoteRecord r in data.GetResults())
                        {
                            if (!_lastRTValues.ContainsKey(r.GetName()))
                            {
                                _lastRTValues.Add(r.GetName(), r);
                            }
                            else
                            {
                                _lastRTValues[r.GetName()] = r;
                            }
                        }

                        DateTime tmnow = DateTime.Now;

                        if ((tmnow - _lastremovedStock).TotalMinutes > 2)
                        {
                            List<QuoteRecord> inactiveRecords = new List<QuoteRecord>();
                            DateTime timenow = DateTime.Now;

                            long currTicks = timenow.Ticks;

                            foreach (QuoteRecord l in _lastRTValues.Values)
                            {
                                // Removes records older than two intervals. With a 60-second
                                // interval, that is 1,200,000,000 ticks, or 2 minutes.
                                if ((currTicks - l.GetTimestamp().Ticks) > (2 * _metaTicksIn60Secs))
                                    inactiveRecords.Add(l);
                            }

                            foreach (QuoteRecord s in inactiveRecords)
                            {
                                _lastRTValues.Remove(s.GetName());
                            }

                            _lastremovedStock = DateTime.Now;
                        }


                        if (_worldstock == null)
                        {
                            _worldstock = new ScanResult();
                            _worldstock.SetResults(new List<QuoteRecord>());
                        }
                        else
                            _worldstock.GetResults().Clear();

                        _worldstock.SetEndTicks(data.GetEndTicks());

                        _worldstock.GetResults().AddRange(_lastRTValues.Values);
                        ds.GetFirstItem().Dispatch(UiLayer.TickData, -1, null, _worldstock);
                        // The snapshot list is emptied right after dispatch, so a receiver that
                        // keeps the list reference later sees it empty.
                        _worldstock.GetResults().Clear();

                        break;

                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Starts a new bar for each changed record: it stamps the batch with the interval number
    /// itiation itsn and sets the record's time from its trading calendar. Open, high, low and
    /// close all take the current price.
    /// </summary>
    private static void ProcessDataWithCandleData(ScanResult data, long itsn)
    {
        data.SetEndTicks(itsn);

        Hashtable startTimewmrt = new Hashtable();
        DateTime mscTime;
        DateTime orgStartTime;
        Calendar frm;

        foreach (QuoteRecord kv in data.GetResults())
        {
            if (startTimewmrt[kv.GetCode()] == null)
            {
                // Multiplying the interval number back gives the interval's start. With a
                // 60-second interval, 10:00:45 maps to 10:00:00.
                orgStartTime = new DateTime(data.GetEndTicks() * _metaTicksIn60Secs);
                frm = CalendarFactory.GetCalendar(kv.GetCode());

                if (frm == null)
                {
                    Diagnostics.Log(TraceCategory.Error, "Invalid Securty {0} for ZenraNix RTD", new object[] { kv.GetCode() });
                    // An unknown code stops the whole batch, and records already handled keep
                    // their changes.
                    throw AppException.FormatError("Invalid Securty {0} for ZenraNix RTD", new object[] { kv.GetCode() });
                }

                mscTime = frm.GetTradingDateBasedonTime(orgStartTime);

                startTimewmrt[kv.GetCode()] = mscTime;
            }
            else
            {
                mscTime = (DateTime)startTimewmrt[kv.GetCode()];
            }

            if ((kv.GetCurrentPrice() != kv.GetPreviousPrice()) || (kv.GetDelta() != 0) || _alwaysUpdate)
            {
                kv.SetClosePrice(kv.GetCurrentPrice());

                kv.SetOpenPrice(kv.GetClosePrice());

                kv.SetHighPrice(kv.GetClosePrice());

                kv.SetLowPrice(kv.GetClosePrice());

                kv.SetVolume(kv.GetLastPrice() - kv.GetPreviousLastPrice());

                kv.SetTimestamp(mscTime);

                // Target only rises and stop only falls. For example, target 10 with current 12
                // becomes 12, and stop 9 with current 8 becomes 8, while a stop of 0 or below
                // takes the current price.
                kv.SetTargetPrice(kv.GetTargetPrice() < kv.GetCurrentPrice() ? kv.GetCurrentPrice() : kv.GetTargetPrice());

                if (kv.GetStopPrice() <= 0)
                    kv.SetStopPrice(kv.GetCurrentPrice());
                else
                    kv.SetStopPrice(kv.GetStopPrice() > kv.GetCurrentPrice() ? kv.GetCurrentPrice() : kv.GetStopPrice());

                if (kv.GetVolume() < 0)
                {
                    kv.SetVolume(0);
                }
            }
        }
    }

    /// <summary>
    /// Updates records inside the open interval. A record whose time differs from the interval
    /// start is reset as a new bar; otherwise the bar is extended.
    /// </summary>
    private static void SendLastRTValues(ScanResult data)
    {
        Hashtable tickTimes = new Hashtable();

        DateTime lastTickTime;
        DateTime orgTime;
        Calendar dateHolder;
        foreach (QuoteRecord kv in data.GetResults())
        {

            if (tickTimes[kv.GetCode()] == null)
            {
                orgTime = new DateTime(data.GetEndTicks() * _metaTicksIn60Secs);

                dateHolder = CalendarFactory.GetCalendar(kv.GetCode());
                lastTickTime = dateHolder.GetTradingDateBasedonTime(orgTime);

                tickTimes[kv.GetCode()] = lastTickTime;
            }
            else
            {
                lastTickTime = (DateTime)tickTimes[kv.GetCode()];
            }

            if ((kv.GetCurrentPrice() != kv.GetPreviousPrice()) || kv.GetDelta() != 0 || _alwaysUpdate)
            {
                if(kv.GetTimestamp() != lastTickTime)
                {
                    kv.SetClosePrice(kv.GetCurrentPrice());
                    kv.SetOpenPrice(kv.GetClosePrice());
                    kv.SetHighPrice(kv.GetClosePrice());
                    kv.SetLowPrice(kv.GetClosePrice());

                    kv.SetVolume(kv.GetLastPrice() - kv.GetPreviousLastPrice());

                    kv.SetTimestamp(lastTickTime);

                    kv.SetTargetPrice(kv.GetTargetPrice() < kv.GetCurrentPrice() ? kv.GetCurrentPrice() : kv.GetTargetPrice());

                    if (kv.GetStopPrice() <= 0)
                        kv.SetStopPrice(kv.GetCurrentPrice());
                    else
                        kv.SetStopPrice(kv.GetStopPrice() > kv.GetCurrentPrice() ? kv.GetCurrentPrice() : kv.GetStopPrice());

                    if (kv.GetVolume() < 0)
                        kv.SetVolume(0);
                }
                else
                {
                    kv.SetTimestamp(lastTickTime);
                    kv.SetClosePrice(kv.GetCurrentPrice());

                    // Extending keeps the running maximum and minimum, and adds this tick's
                    // last-price difference to the volume.
                    kv.SetHighPrice(kv.GetHighPrice() > kv.GetClosePrice() ? kv.GetHighPrice() : kv.GetClosePrice());
                    kv.SetLowPrice(kv.GetLowPrice() < kv.GetClosePrice() ? kv.GetLowPrice() : kv.GetClosePrice());

                    kv.SetVolume(kv.GetVolume() + kv.GetLastPrice() - kv.GetPreviousLastPrice());

                    kv.SetTargetPrice(kv.GetTargetPrice() < kv.GetCurrentPrice() ? kv.GetCurrentPrice() : kv.GetTargetPrice());

                    kv.SetStopPrice(kv.GetStopPrice() > kv.GetCurrentPrice() ? kv.GetCurrentPrice() : kv.GetStopPrice());
                }

                // Negative high, open or low values are logged and reset to the close price.
                if (kv.GetHighPrice() < 0)
                {
                    Diagnostics.Log(TraceCategory.Error, "Post 2021 warning x3: {0}", new object[] { kv.GetName() });
                    kv.SetHighPrice(kv.GetClosePrice());
                }

                if (kv.GetOpenPrice() < 0)
                {
                    Diagnostics.Log(TraceCategory.Error, "Post 2021 warning x4: {0}", new object[] { kv.GetName() });
                    kv.SetOpenPrice(kv.GetClosePrice());
                }

                if (kv.GetLowPrice() < 0)
                {
                    Diagnostics.Log(TraceCategory.Error, "Post 2021 warning x5: {0}", new object[] { kv.GetName() });
                    kv.SetLowPrice(kv.GetClosePrice());
                }

                if (kv.GetVolume() < 0)
                {
                    kv.SetVolume(0);
                }

            }

        }

        tickTimes.Clear();
        tickTimes = null;
    }
}
