/*
 * Main application window. It builds a fixed grid of market, charting and utility buttons, then
 * reshapes that grid for the current product code. It checks the PC clock against a server and
 * validates the license. Only when the license is Valid does it create the data components and
 * subscribe them to the quote cache. After that it acts as the central command router: other
 * components call Dispatch or BeginDispatch, and it forwards each command to the right component.
 * A one-second timer drives the polling feeds. Dispatch does nothing until LaunchComponents sets
 * _bIsMainWindowInitialized, and a failed license check, an expiry or a logoff ends the process
 * through OnExternalAppClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LordaTia;

/// <summary>
/// Serves as the window, as an AppController (synchronous Dispatch and thread-pool BeginDispatch)
/// and as an ICommandRouter. The license fields, the component fields and the initialization flag
/// are shared by UI-thread handlers, pool-thread callbacks and the timer. Only ExpireCheckThread
/// takes a lock (on this), and it holds that lock only while it refreshes the license fields.
/// </summary>
internal sealed class MainForm : Form, AppController, ICommandRouter
{
    # region winapi
    /// <summary>
    /// Win32 debugger probe. The constructor combines it with the managed Debugger.IsAttached
    /// check, so either kind of attached debugger triggers the startup check.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern bool IsDebuggerPresent();

    [DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    #endregion

    # region dataclass

    //UI dataclass
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Docked at the top of the window. It holds the market buttons on the left and the
    /// charting-software buttons to the right of the red separator label. The layout methods also
    /// move utility buttons into it.
    /// </summary>
    private System.Windows.Forms.Panel pnlMainWindowTopPanel;
    /// <summary>
    /// Fills the space below the top panel. It holds the utility button row (pnlMainWindowBtmPanel)
    /// above the console panel.
    /// </summary>
    private System.Windows.Forms.Panel pnlMainWindowBottomPanel;
    /// <summary>
    /// Row of utility buttons (Backfill with its count box, About, Symbol mapping, EOD, Help,
    /// Viewer, Browser, Register). Some product layouts empty this row, move its controls to the
    /// top panel and hide it.
    /// </summary>
    private System.Windows.Forms.Panel pnlMainWindowBtmPanel;
    private System.Windows.Forms.Button btnNCDEXDirect;
    private System.Windows.Forms.Button btnFnODirect;
    private System.Windows.Forms.Button btnMCXDirect;
    private System.Windows.Forms.Button btnEquity;
    private System.Windows.Forms.Button btnNinjaTrader;
    private System.Windows.Forms.Button btnZenranix;
    private System.Windows.Forms.Button btnAmiBroker;
    private System.Windows.Forms.Button btnSymbolMapping;
    /// <summary>
    /// Holds splitContainer1. LaunchComponents places the main panel in the container's upper pane;
    /// the console text box sits in the lower pane.
    /// </summary>
    private System.Windows.Forms.Panel pnlConsole;
    private System.Windows.Forms.Label lblBarSeperator;
    private System.Windows.Forms.Button btnBackfill;
    /// <summary>
    /// Record count for backfill. btnBackfill_Click parses it as a positive integer or checks it
    /// for the unlimited entry, which is the last item in the designer list. The constructor
    /// selects index 0.
    /// </summary>
    private System.Windows.Forms.ComboBox cmbolCount;
    private System.Windows.Forms.Label lblCount;
    /// <summary>
    /// Horizontal split: Panel1 receives the MainPanel created in LaunchComponents, and Panel2
    /// holds the console text box.
    /// </summary>
    private System.Windows.Forms.SplitContainer splitContainer1;
    /// <summary>
    /// Console output. AppendConsoleText clears it once its text passes 50000 characters, so it
    /// never grows without bound.
    /// </summary>
    private System.Windows.Forms.TextBox rtbMainWindowConsole;
    private System.Windows.Forms.Button btnAbout;
    private System.Windows.Forms.Button btnEod;
    private System.Windows.Forms.Button btnOnlineHelp;
    private System.Windows.Forms.Button btnViewer;
    /// <summary>
    /// Icon strip loaded from the form resources. Dispatch returns it for GetUIResource, and the
    /// constructor passes it to LicenseManager.GetProductIcon as an icon fallback.
    /// </summary>
    private System.Windows.Forms.ImageList ilSideBarIcons;
    private System.Windows.Forms.Button btnDroidTrader;
    private System.Windows.Forms.Button btnCurDer;
    private System.Windows.Forms.Button btnMetaTrader;
    private System.Windows.Forms.Button btnBrowser;
    private System.Windows.Forms.Button btnForex;
    private System.Windows.Forms.Button btnRegister;
    /// <summary>
    /// Serves only as a measuring template in ResizeButtonFonts, which hides it after use. Its
    /// click handler is the same as btnMCXDirect's.
    /// </summary>
    private System.Windows.Forms.Button btnMCXDirectTop;
    private System.Windows.Forms.Button btnWO;

    //Licence information
    private string _sAuthToken;
    /// <summary>
    /// License expiry. The Backfill command compares it with the clock, InitializeLicense shows a
    /// renewal dialog when it is under seven days away, and it is reported in About and
    /// GetRegistrationInfo.
    /// </summary>
    private DateTime _expiryDate;
    /// <summary>
    /// Filled, along with the other license strings, by the out parameters of
    /// LicenseManager.CheckLicense or CheckLicenseCached, so any re-check overwrites it.
    /// </summary>
    private string _sEmailAddress;
    private string _sDisplayName;
    /// <summary>
    /// Bit flags of the licensed feeds and packages. Every test has the form (_eProvider &amp;
    /// Flag) == Flag, so several markets can be enabled at once.
    /// </summary>
    private DataProvider _eProvider = DataProvider.Invalid;
    /// <summary>
    /// Set only by the startup CheckLicense call. It is reported solely through
    /// GetRegistrationInfo.
    /// </summary>
    private int _iRetryCount;
    /// <summary>
    /// Counts Backfill commands. At 600, 1200 and so on (never at 0), the license is re-read from
    /// the cache.
    /// </summary>
    private int _mainwindowupdatecount;

    /// <summary>
    /// WinForms timer, so Tick runs on the UI thread every 1000 ms once the constructor starts it.
    /// Its handler ignores ticks until initialization finishes.
    /// </summary>
    private System.Windows.Forms.Timer _mainWindowTimer = new System.Windows.Forms.Timer();

    private ChannelSession _channelSession;
    private MarketDataFeed _marketDataFeed;
    private HistoricalDataCache _historicalDataCache;
    private QuoteCache _quoteCache;
    private CaptureSession _captureSession;
    private DataFromFT _exportWriter;
    /// <summary>
    /// Created when its toggle is set, at launch or on a later ConfigChange. It receives ticks and
    /// NinjaTraderCommand requests.
    /// </summary>
    private MarketDataProcessor _marketDataProcessor;
    private DocAquireImpl _extraDataHandler;
    /// <summary>
    /// Exists only while its toggle is on and its folder exists. ConfigChange creates it or
    /// disposes it and resets it to null as those settings change.
    /// </summary>
    private DataFeedManager _dataFeedManager;
    private BackgroundService _backgroundService;
    /// <summary>
    /// Starts as Invalid, so nothing launches unless InitializeLicense turns it to Valid. Expiry,
    /// logoff or failed re-checks later change it again.
    /// </summary>
    private ValidationResult _validation = ValidationResult.Invalid;
    private long _requestCount;
    /// <summary>
    /// Time of the last successful or failed periodic license check. InitializeLicense backdates it
    /// by half the verification interval, so the first re-check is due about 30 minutes after
    /// startup.
    /// </summary>
    private DateTime _dtLastVerified = DateTime.Now;
    /// <summary>
    /// Consecutive failed periodic checks. One failure shortens the interval to 6 minutes, two to 3
    /// minutes, and a third ends the program.
    /// </summary>
    private int _iVerifyFailures;
    private int _iCallCount;
    /// <summary>
    /// Minutes between periodic license checks, used with _dtLastVerified. It is reset to 60 after
    /// any successful check.
    /// </summary>
    private int _iVerificationTime = 60;
    /// <summary>
    /// Receives Backfill_Int commands synchronously and is told to shut down first in Shutdown.
    /// </summary>
    private BackfillWorker _backfillWorker;
    private ClientFormBase _mainPanel;
    /// <summary>
    /// Name of the active group in XmlSettingsStore. LaunchComponents sets it, and DeleteTickWatch
    /// removes entries from it.
    /// </summary>
    private string _currentGroup;
    private string _savedText;
    /// <summary>
    /// Gate for Dispatch and the timer. It becomes true only at the end of LaunchComponents and is
    /// cleared on expiry, logoff or a failed re-check.
    /// </summary>
    private bool _bIsMainWindowInitialized;
    /// <summary>
    /// Each per-market field holds a QuoteFeedClient when its LicenseManager Enabled flag is set,
    /// or a WatchlistRefresher otherwise. A field stays null when the market is not licensed or the
    /// product is a futures or index product.
    /// </summary>
    private AppController _mcxClient;
    private AppController _fnoClient;
    private AppController _ncdexClient;
    private AppController _curDerClient;
    private AppController _equityClient;
    private AppController _forexClient;
    private AppController _yahooClient;
    /// <summary>
    /// Single client used by futures products (Combo flag) and index products (ComboType2 flag)
    /// instead of the per-market fields.
    /// </summary>
    private QuoteFeedClient _comboClient;
    /// <summary>
    /// Contract end copied once from QuoteCache.expiryDate. Unless the provider has
    /// LifeTimePackage, InitializeLicense compares it with today's date and Dispatch compares it
    /// with the current time on every call.
    /// </summary>
    private DateTime _dtContractTime = QuoteCache.expiryDate;
    /// <summary>
    /// Chooses how timer ticks reach the polling feeds: false (the default) queues them with
    /// BeginDispatch, true calls Dispatch inline on the UI thread.
    /// </summary>
    private bool _bSynchronousTimer;
    /// <summary>
    /// Font size chosen by ResizeButtonFonts so that the button captions fit.
    /// </summary>
    private float _currMainWindowFontSize = 11;
    # endregion

    #region initialization

    /// <summary>
    /// The steps run in a set order. Fonts, images and product-specific labels are set first. Then
    /// come the debugger check, the clock check and the license check, then saved window position
    /// and the timer. Components are launched only for a Valid license. The button-set layout runs
    /// last because it reads _validation and _eProvider.
    /// </summary>
    public MainForm()
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158636724), new object[0]);
        MessageBus.Send(StringResources.DecodeString(-1158636695));
        InitializeComponent();
        // Setting an equal minimum and maximum width pins the window at 860 pixels wide while
        // letting the height range from 450 to 1600.
        this.MinimumSize = new System.Drawing.Size(860, 450);
        this.MaximumSize = new System.Drawing.Size(860, 1600);
        _currMainWindowFontSize = ResizeButtonFonts();
        SetButtonImages();
        ConfigureRunningLabels();

        // When a debugger is attached, construction fails with an exception unless the process
        // command line ends with a specific suffix from the string table.
        if (System.Diagnostics.Debugger.IsAttached || IsDebuggerPresent())
        {
            string commandLine = Environment.CommandLine;
            if (!commandLine.EndsWith(StringResources.DecodeString(-1158636770)))
            {
                throw new Exception(StringResources.DecodeString(-1158636585));
            }
        }

        // Created before the license check and regardless of its result. Shutdown disposes it
        // asynchronously.
        _backgroundService = new BackgroundService();
        // Runs on a thread pool thread in parallel with the rest of construction, so its message
        // boxes and update check do not block the window from being built.
        ThreadPool.QueueUserWorkItem(new WaitCallback(ShowLicenceReminder), null);

        System.Drawing.Icon icon;
        // Replaces the designer icon and caption with the product's own. It uses the icon embedded
        // in the running module and falls back to one taken from the image list when extraction
        // returns null.
        if (LicenseManager.CheckOnStart)
        {
            icon = System.Drawing.Icon.ExtractAssociatedIcon(PathNormalizer.GetCurrentModuleLocation());
            if (icon == null)
            {
                icon = LicenseManager.GetProductIcon(ilSideBarIcons);
            }
            if (icon != null)
            {
                this.Icon = icon;
            }
            this.Text = LicenseManager.GetProductName();
        }

        // CheckLocalTime returns false only when neither server-time source answers. In that case
        // the license is never checked, _validation stays Invalid, and LaunchComponents is skipped
        // below.
        if (CheckLocalTime())
        {
            InitializeLicense();
        }

        this.SizeChanged += new EventHandler(MainForm_SizeChanged);
        this.LocationChanged += new EventHandler(MainForm_LocationChanged);
        // MainForm_FormClosing logs off on the server. OnExternalAppClosed detaches this handler
        // before closing, so the logoff does not run twice.
        this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
        // The options dialog opens from the window's context menu, where its item was clicked.
        this.ContextMenu = new ContextMenu(new MenuItem[] { new MenuItem("Options...", new EventHandler(OptionsMenuItem_Click)) });

        // Only the saved position is reused; the size comes from the layout code. Bounds with zero
        // or negative width or height (for example nothing saved yet) leave the default start
        // position.
        Rectangle bounds = CredentialStore.LoadBounds();
        if (bounds.Width > 0 && bounds.Height > 0)
        {
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(bounds.X, bounds.Y);
        }

        // The timer starts even if the license is not valid. Its handler then just logs and
        // returns because the initialization flag stays false.
        _mainWindowTimer.Interval = 1000;
        _mainWindowTimer.Tick += new EventHandler(MainWindowTimer_Tick);
        _mainWindowTimer.Start();

        MessageBus.Send(StringResources.DecodeString(-1158636672));
        // Components, the main panel and the quote-cache subscriptions exist only after a Valid
        // license. Otherwise every Dispatch call returns null.
        if (_validation == ValidationResult.Valid)
        {
            LaunchComponents(null);
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158636612), new object[0]);
        MessageBus.Send(StringResources.DecodeString(-1158636450));

        cmbolCount.SelectedIndex = 0;
        // In the default state the DroidTrader button is shown, and the size limits and current
        // size all grow by 80 pixels. This keeps the fixed width (860 to 940) consistent with the
        // extra button.
        if (CredentialStore.IsStateDefault())
        {
            btnDroidTrader.Visible = true;
            this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width + 80, this.MaximumSize.Height);
            this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width + 80, this.MinimumSize.Height);
            this.Size = new System.Drawing.Size(this.Size.Width + 80, this.Size.Height);
        }
        else
        {
            btnDroidTrader.Visible = false;
        }
        // Must follow InitializeLicense, because the futures and index layouts enable or disable
        // the Equity button from the license result.
        ConfigureMainWindowButtonSet();
    }

    /// <summary>
    /// Disposes the designer component container (which owns the image list) before the base form
    /// cleans up its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. It builds the two docked panels, the split console area and every button.
    /// Each button's Tag holds the key SetButtonImages uses to find its icon file. The market,
    /// Backfill and EOD buttons start disabled until InitializeLicense enables them per license
    /// flag, and Register starts hidden until a product layout shows it.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        this.pnlMainWindowTopPanel = new System.Windows.Forms.Panel();
        this.btnWO = new System.Windows.Forms.Button();
        this.btnForex = new System.Windows.Forms.Button();
        this.btnCurDer = new System.Windows.Forms.Button();
        this.lblBarSeperator = new System.Windows.Forms.Label();
        this.btnNCDEXDirect = new System.Windows.Forms.Button();
        this.btnMetaTrader = new System.Windows.Forms.Button();
        this.btnNinjaTrader = new System.Windows.Forms.Button();
        this.btnFnODirect = new System.Windows.Forms.Button();
        this.btnZenranix = new System.Windows.Forms.Button();
        this.btnMCXDirect = new System.Windows.Forms.Button();
        this.btnDroidTrader = new System.Windows.Forms.Button();
        this.btnAmiBroker = new System.Windows.Forms.Button();
        this.btnEquity = new System.Windows.Forms.Button();
        this.btnSymbolMapping = new System.Windows.Forms.Button();
        this.pnlMainWindowBottomPanel = new System.Windows.Forms.Panel();
        this.pnlConsole = new System.Windows.Forms.Panel();
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.btnMCXDirectTop = new System.Windows.Forms.Button();
        this.rtbMainWindowConsole = new System.Windows.Forms.TextBox();
        this.pnlMainWindowBtmPanel = new System.Windows.Forms.Panel();
        this.btnRegister = new System.Windows.Forms.Button();
        this.btnBrowser = new System.Windows.Forms.Button();
        this.btnViewer = new System.Windows.Forms.Button();
        this.btnOnlineHelp = new System.Windows.Forms.Button();
        this.btnEod = new System.Windows.Forms.Button();
        this.btnAbout = new System.Windows.Forms.Button();
        this.btnBackfill = new System.Windows.Forms.Button();
        this.cmbolCount = new System.Windows.Forms.ComboBox();
        this.lblCount = new System.Windows.Forms.Label();
        this.ilSideBarIcons = new System.Windows.Forms.ImageList(this.components);
        this.pnlMainWindowTopPanel.SuspendLayout();
        this.pnlMainWindowBottomPanel.SuspendLayout();
        this.pnlConsole.SuspendLayout();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        this.pnlMainWindowBtmPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // pnlMainWindowTopPanel
        // 
        this.pnlMainWindowTopPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pnlMainWindowTopPanel.Controls.Add(this.btnWO);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnForex);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnCurDer);
        this.pnlMainWindowTopPanel.Controls.Add(this.lblBarSeperator);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnNCDEXDirect);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnMetaTrader);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnNinjaTrader);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnFnODirect);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnZenranix);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnMCXDirect);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnDroidTrader);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnAmiBroker);
        this.pnlMainWindowTopPanel.Controls.Add(this.btnEquity);
        this.pnlMainWindowTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlMainWindowTopPanel.Location = new System.Drawing.Point(0, 0);
        this.pnlMainWindowTopPanel.Name = StringResources.DecodeString(-1158645779);
        this.pnlMainWindowTopPanel.Size = new System.Drawing.Size(984, 57);
        this.pnlMainWindowTopPanel.TabIndex = 0;
        // 
        // btnWO
        // 
        this.btnWO.Enabled = false;
        this.btnWO.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnWO.Location = new System.Drawing.Point(154, 3);
        this.btnWO.Name = StringResources.DecodeString(-1158636468);
        this.btnWO.Size = new System.Drawing.Size(76, 48);
        this.btnWO.TabIndex = 10;
        this.btnWO.Tag = StringResources.DecodeString(-1158663079);
        this.btnWO.Text = StringResources.DecodeString(-1158612477);
        this.btnWO.UseVisualStyleBackColor = true;
        this.btnWO.Click += new System.EventHandler(this.btnWO_Click);
        // 
        // btnForex
        // 
        this.btnForex.Enabled = false;
        this.btnForex.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnForex.Location = new System.Drawing.Point(458, 3);
        this.btnForex.Name = StringResources.DecodeString(-1158636443);
        this.btnForex.Size = new System.Drawing.Size(76, 48);
        this.btnForex.TabIndex = 9;
        this.btnForex.Tag = StringResources.DecodeString(-1158663279);
        this.btnForex.Text = StringResources.DecodeString(-1158663279);
        this.btnForex.UseVisualStyleBackColor = true;
        this.btnForex.Click += new System.EventHandler(this.btnForex_Click);
        // 
        // btnCurDer
        // 
        this.btnCurDer.Enabled = false;
        this.btnCurDer.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnCurDer.Location = new System.Drawing.Point(382, 3);
        this.btnCurDer.Name = StringResources.DecodeString(-1158645535);
        this.btnCurDer.Size = new System.Drawing.Size(76, 48);
        this.btnCurDer.TabIndex = 8;
        this.btnCurDer.Tag = StringResources.DecodeString(-1158645609);
        this.btnCurDer.Text = StringResources.DecodeString(-1158645609);
        this.btnCurDer.UseVisualStyleBackColor = true;
        this.btnCurDer.Click += new System.EventHandler(this.CurDer_Market_Click);
        // 
        // lblBarSeperator
        // 
        this.lblBarSeperator.BackColor = System.Drawing.Color.Red;
        this.lblBarSeperator.Location = new System.Drawing.Point(534, 5);
        this.lblBarSeperator.Name = StringResources.DecodeString(-1158645864);
        this.lblBarSeperator.Size = new System.Drawing.Size(3, 45);
        this.lblBarSeperator.TabIndex = 7;
        // 
        // btnNCDEXDirect
        // 
        this.btnNCDEXDirect.Enabled = false;
        this.btnNCDEXDirect.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnNCDEXDirect.Location = new System.Drawing.Point(306, 3);
        this.btnNCDEXDirect.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
        this.btnNCDEXDirect.Name = StringResources.DecodeString(-1158645632);
        this.btnNCDEXDirect.Size = new System.Drawing.Size(76, 48);
        this.btnNCDEXDirect.TabIndex = 0;
        this.btnNCDEXDirect.Tag = StringResources.DecodeString(-1158645583);
        this.btnNCDEXDirect.Text = StringResources.DecodeString(-1158645571);
        this.btnNCDEXDirect.UseVisualStyleBackColor = true;
        this.btnNCDEXDirect.Click += new System.EventHandler(this.NcDex_Market_Click);
        // 
        // btnMetaTrader
        // 
        this.btnMetaTrader.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnMetaTrader.Location = new System.Drawing.Point(690, 2);
        this.btnMetaTrader.Name = StringResources.DecodeString(-1158645696);
        this.btnMetaTrader.Size = new System.Drawing.Size(76, 48);
        this.btnMetaTrader.TabIndex = 6;
        this.btnMetaTrader.Tag = StringResources.DecodeString(-1158645644);
        this.btnMetaTrader.Text = StringResources.DecodeString(-1158645644);
        this.btnMetaTrader.UseVisualStyleBackColor = true;
        this.btnMetaTrader.Click += new System.EventHandler(this.btnMT4Setup_Click);
        // 
        // btnNinjaTrader
        // 
        this.btnNinjaTrader.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnNinjaTrader.Location = new System.Drawing.Point(766, 2);
        this.btnNinjaTrader.Name = StringResources.DecodeString(-1158645653);
        this.btnNinjaTrader.Size = new System.Drawing.Size(76, 48);
        this.btnNinjaTrader.TabIndex = 6;
        this.btnNinjaTrader.Tag = StringResources.DecodeString(-1158645737);
        this.btnNinjaTrader.Text = StringResources.DecodeString(-1158645737);
        this.btnNinjaTrader.UseVisualStyleBackColor = true;
        this.btnNinjaTrader.Click += new System.EventHandler(this.btnNinjaSetup_Click);
        // 
        // btnFnODirect
        // 
        this.btnFnODirect.Enabled = false;
        this.btnFnODirect.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnFnODirect.Location = new System.Drawing.Point(77, 3);
        this.btnFnODirect.Name = StringResources.DecodeString(-1158645424);
        this.btnFnODirect.Size = new System.Drawing.Size(76, 48);
        this.btnFnODirect.TabIndex = 0;
        this.btnFnODirect.Tag = StringResources.DecodeString(-1158645437);
        this.btnFnODirect.Text = StringResources.DecodeString(-1158645388);
        this.btnFnODirect.UseVisualStyleBackColor = true;
        this.btnFnODirect.Click += new System.EventHandler(this.FnOMarket_Click);
        // 
        // btnZenranix
        // 
        this.btnZenranix.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnZenranix.Location = new System.Drawing.Point(614, 3);
        this.btnZenranix.Name = StringResources.DecodeString(-1158645755);
        this.btnZenranix.Size = new System.Drawing.Size(76, 48);
        this.btnZenranix.TabIndex = 5;
        this.btnZenranix.Tag = StringResources.DecodeString(-1158645711);
        this.btnZenranix.Text = StringResources.DecodeString(-1158645711);
        this.btnZenranix.UseVisualStyleBackColor = true;
        this.btnZenranix.Click += new System.EventHandler(this.btnMSIntro_Click);
        // 
        // btnMCXDirect
        // 
        this.btnMCXDirect.Enabled = false;
        this.btnMCXDirect.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnMCXDirect.Location = new System.Drawing.Point(230, 3);
        this.btnMCXDirect.Name = StringResources.DecodeString(-1158645396);
        this.btnMCXDirect.Size = new System.Drawing.Size(76, 48);
        this.btnMCXDirect.TabIndex = 0;
        this.btnMCXDirect.Tag = StringResources.DecodeString(-1158645474);
        this.btnMCXDirect.Text = StringResources.DecodeString(-1158645474);
        this.btnMCXDirect.UseVisualStyleBackColor = true;
        this.btnMCXDirect.Click += new System.EventHandler(this.MCDirect_Market_Click);
        // 
        // btnDroidTrader
        // 
        this.btnDroidTrader.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnDroidTrader.Location = new System.Drawing.Point(867, 2);
        this.btnDroidTrader.Name = StringResources.DecodeString(-1158645490);
        this.btnDroidTrader.Size = new System.Drawing.Size(76, 48);
        this.btnDroidTrader.TabIndex = 4;
        this.btnDroidTrader.Tag = StringResources.DecodeString(-1158645471);
        this.btnDroidTrader.Text = StringResources.DecodeString(-1158645471);
        this.btnDroidTrader.UseVisualStyleBackColor = true;
        this.btnDroidTrader.Click += new System.EventHandler(this.btnDroidTrader_Click);
        // 
        // btnAmiBroker
        // 
        this.btnAmiBroker.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnAmiBroker.Location = new System.Drawing.Point(538, 3);
        this.btnAmiBroker.Name = StringResources.DecodeString(-1158645542);
        this.btnAmiBroker.Size = new System.Drawing.Size(76, 48);
        this.btnAmiBroker.TabIndex = 4;
        this.btnAmiBroker.Tag = StringResources.DecodeString(-1158646321);
        this.btnAmiBroker.Text = StringResources.DecodeString(-1158646321);
        this.btnAmiBroker.UseVisualStyleBackColor = true;
        this.btnAmiBroker.Click += new System.EventHandler(this.btnDataApiConnecAmiBroker_Click);
        // 
        // btnEquity
        // 
        this.btnEquity.Enabled = false;
        this.btnEquity.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnEquity.Location = new System.Drawing.Point(1, 3);
        this.btnEquity.Name = StringResources.DecodeString(-1158645563);
        this.btnEquity.Size = new System.Drawing.Size(76, 48);
        this.btnEquity.TabIndex = 0;
        this.btnEquity.Tag = StringResources.DecodeString(-1158645514);
        this.btnEquity.Text = StringResources.DecodeString(-1158645514);
        this.btnEquity.UseVisualStyleBackColor = true;
        this.btnEquity.Click += new System.EventHandler(this.EquityMarket_Click);
        // 
        // btnSymbolMapping
        // 
        this.btnSymbolMapping.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnSymbolMapping.Location = new System.Drawing.Point(320, 3);
        this.btnSymbolMapping.Name = StringResources.DecodeString(-1158645289);
        this.btnSymbolMapping.Size = new System.Drawing.Size(80, 48);
        this.btnSymbolMapping.TabIndex = 6;
        this.btnSymbolMapping.Tag = StringResources.DecodeString(-1158645309);
        this.btnSymbolMapping.Text = StringResources.DecodeString(-1158645257);
        this.btnSymbolMapping.UseVisualStyleBackColor = true;
        this.btnSymbolMapping.Click += new System.EventHandler(this.btnChartingSWSymbolMapping_Click);
        // 
        // pnlMainWindowBottomPanel
        // 
        this.pnlMainWindowBottomPanel.Controls.Add(this.pnlConsole);
        this.pnlMainWindowBottomPanel.Controls.Add(this.pnlMainWindowBtmPanel);
        this.pnlMainWindowBottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlMainWindowBottomPanel.Location = new System.Drawing.Point(0, 57);
        this.pnlMainWindowBottomPanel.Name = StringResources.DecodeString(-1158645270);
        this.pnlMainWindowBottomPanel.Size = new System.Drawing.Size(984, 488);
        this.pnlMainWindowBottomPanel.TabIndex = 1;
        // 
        // pnlConsole
        // 
        this.pnlConsole.Controls.Add(this.splitContainer1);
        this.pnlConsole.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlConsole.Location = new System.Drawing.Point(0, 57);
        this.pnlConsole.Name = StringResources.DecodeString(-1158645355);
        this.pnlConsole.Size = new System.Drawing.Size(984, 431);
        this.pnlConsole.TabIndex = 3;
        // 
        // splitContainer1
        // 
        this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer1.Location = new System.Drawing.Point(0, 0);
        this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
        this.splitContainer1.Name = StringResources.DecodeString(-1158645365);
        this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // 
        // splitContainer1.Panel1
        // 
        this.splitContainer1.Panel1.Controls.Add(this.btnMCXDirectTop);
        this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
        // 
        // splitContainer1.Panel2
        // 
        this.splitContainer1.Panel2.Controls.Add(this.rtbMainWindowConsole);
        this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.splitContainer1.Size = new System.Drawing.Size(984, 431);
        this.splitContainer1.SplitterDistance = 326;
        this.splitContainer1.TabIndex = 0;
        // 
        // btnMCXDirectTop
        // 
        this.btnMCXDirectTop.Enabled = false;
        this.btnMCXDirectTop.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnMCXDirectTop.Location = new System.Drawing.Point(488, 6);
        this.btnMCXDirectTop.Name = StringResources.DecodeString(-1158636527);
        this.btnMCXDirectTop.Size = new System.Drawing.Size(76, 48);
        this.btnMCXDirectTop.TabIndex = 0;
        this.btnMCXDirectTop.Tag = StringResources.DecodeString(-1158645474);
        this.btnMCXDirectTop.Text = StringResources.DecodeString(-1158645474);
        this.btnMCXDirectTop.UseVisualStyleBackColor = true;
        this.btnMCXDirectTop.Click += new System.EventHandler(this.MCDirect_Market_Click);
        // 
        // rtbMainWindowConsole
        // 
        this.rtbMainWindowConsole.Dock = System.Windows.Forms.DockStyle.Fill;
        this.rtbMainWindowConsole.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645315), 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.rtbMainWindowConsole.Location = new System.Drawing.Point(0, 0);
        this.rtbMainWindowConsole.Multiline = true;
        this.rtbMainWindowConsole.Name = StringResources.DecodeString(-1158645335);
        this.rtbMainWindowConsole.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.rtbMainWindowConsole.Size = new System.Drawing.Size(984, 101);
        this.rtbMainWindowConsole.TabIndex = 0;
        // 
        // pnlMainWindowBtmPanel
        // 
        this.pnlMainWindowBtmPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnRegister);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnBrowser);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnViewer);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnSymbolMapping);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnOnlineHelp);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnEod);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnAbout);
        this.pnlMainWindowBtmPanel.Controls.Add(this.btnBackfill);
        this.pnlMainWindowBtmPanel.Controls.Add(this.cmbolCount);
        this.pnlMainWindowBtmPanel.Controls.Add(this.lblCount);
        this.pnlMainWindowBtmPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlMainWindowBtmPanel.Location = new System.Drawing.Point(0, 0);
        this.pnlMainWindowBtmPanel.Name = StringResources.DecodeString(-1158645153);
        this.pnlMainWindowBtmPanel.Size = new System.Drawing.Size(984, 57);
        this.pnlMainWindowBtmPanel.TabIndex = 1;
        // 
        // btnRegister
        // 
        this.btnRegister.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnRegister.Location = new System.Drawing.Point(543, -10);
        this.btnRegister.Name = StringResources.DecodeString(-1158636540);
        this.btnRegister.Size = new System.Drawing.Size(80, 48);
        this.btnRegister.TabIndex = 12;
        this.btnRegister.Tag = StringResources.DecodeString(-1158636486);
        this.btnRegister.Text = StringResources.DecodeString(-1158636501);
        this.btnRegister.UseVisualStyleBackColor = true;
        this.btnRegister.Visible = false;
        this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
        // 
        // btnBrowser
        // 
        this.btnBrowser.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnBrowser.Location = new System.Drawing.Point(679, 3);
        this.btnBrowser.Name = StringResources.DecodeString(-1158645174);
        this.btnBrowser.Size = new System.Drawing.Size(80, 48);
        this.btnBrowser.TabIndex = 11;
        this.btnBrowser.Tag = StringResources.DecodeString(-1158645122);
        this.btnBrowser.Text = StringResources.DecodeString(-1158645122);
        this.btnBrowser.UseVisualStyleBackColor = true;
        this.btnBrowser.Click += new System.EventHandler(this.btnBrowser_Click);
        // 
        // btnViewer
        // 
        this.btnViewer.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnViewer.Location = new System.Drawing.Point(590, 3);
        this.btnViewer.Name = StringResources.DecodeString(-1158645845);
        this.btnViewer.Size = new System.Drawing.Size(80, 48);
        this.btnViewer.TabIndex = 10;
        this.btnViewer.Tag = StringResources.DecodeString(-1158635187);
        this.btnViewer.Text = StringResources.DecodeString(-1158635187);
        this.btnViewer.UseVisualStyleBackColor = true;
        this.btnViewer.Click += new System.EventHandler(this.btnViewer_Click);
        // 
        // btnOnlineHelp
        // 
        this.btnOnlineHelp.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnOnlineHelp.Location = new System.Drawing.Point(500, 3);
        this.btnOnlineHelp.Name = StringResources.DecodeString(-1158645139);
        this.btnOnlineHelp.Size = new System.Drawing.Size(80, 48);
        this.btnOnlineHelp.TabIndex = 10;
        this.btnOnlineHelp.Tag = StringResources.DecodeString(-1158645217);
        this.btnOnlineHelp.Text = StringResources.DecodeString(-1158645217);
        this.btnOnlineHelp.UseVisualStyleBackColor = true;
        this.btnOnlineHelp.Click += new System.EventHandler(this.btnOnlineHelp_Click);
        // 
        // btnEod
        // 
        this.btnEod.Enabled = false;
        this.btnEod.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnEod.Location = new System.Drawing.Point(410, 3);
        this.btnEod.Name = StringResources.DecodeString(-1158645727);
        this.btnEod.Size = new System.Drawing.Size(80, 48);
        this.btnEod.TabIndex = 10;
        this.btnEod.Tag = StringResources.DecodeString(-1158645716);
        this.btnEod.Text = StringResources.DecodeString(-1158645716);
        this.btnEod.UseVisualStyleBackColor = true;
        this.btnEod.Click += new System.EventHandler(this.btnEod_Click);
        // 
        // btnAbout
        // 
        this.btnAbout.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnAbout.Location = new System.Drawing.Point(230, 3);
        this.btnAbout.Name = StringResources.DecodeString(-1158645244);
        this.btnAbout.Size = new System.Drawing.Size(80, 48);
        this.btnAbout.TabIndex = 10;
        this.btnAbout.Tag = StringResources.DecodeString(-1158645190);
        this.btnAbout.Text = StringResources.DecodeString(-1158645190);
        this.btnAbout.UseVisualStyleBackColor = true;
        this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
        // 
        // btnBackfill
        // 
        this.btnBackfill.Enabled = false;
        this.btnBackfill.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnBackfill.Location = new System.Drawing.Point(140, 3);
        this.btnBackfill.Name = StringResources.DecodeString(-1158645205);
        this.btnBackfill.Size = new System.Drawing.Size(80, 48);
        this.btnBackfill.TabIndex = 9;
        this.btnBackfill.Tag = StringResources.DecodeString(-1158645031);
        this.btnBackfill.Text = StringResources.DecodeString(-1158645031);
        this.btnBackfill.UseVisualStyleBackColor = true;
        this.btnBackfill.Click += new System.EventHandler(this.btnBackfill_Click);
        // 
        // cmbolCount
        // 
        this.cmbolCount.FormattingEnabled = true;
        this.cmbolCount.Items.AddRange(new object[] {
        StringResources.DecodeString(-1158645046),
        StringResources.DecodeString(-1158645006),
        StringResources.DecodeString(-1158644998),
        StringResources.DecodeString(-1158645022),
        StringResources.DecodeString(-1158645014),
        StringResources.DecodeString(-1158645103),
        StringResources.DecodeString(-1158645096),
        StringResources.DecodeString(-1158645113),
        StringResources.DecodeString(-1158645106),
        StringResources.DecodeString(-1158636325),
        StringResources.DecodeString(-1158645067)});
        this.cmbolCount.Location = new System.Drawing.Point(75, 14);
        this.cmbolCount.Name = StringResources.DecodeString(-1158645081);
        this.cmbolCount.Size = new System.Drawing.Size(57, 24);
        this.cmbolCount.TabIndex = 8;
        // 
        // lblCount
        // 
        this.lblCount.AutoSize = true;
        this.lblCount.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblCount.Location = new System.Drawing.Point(2, 18);
        this.lblCount.Name = StringResources.DecodeString(-1158636351);
        this.lblCount.Size = new System.Drawing.Size(89, 15);
        this.lblCount.TabIndex = 7;
        this.lblCount.Text = StringResources.DecodeString(-1158644918);
        // 
        // ilSideBarIcons
        // 
        this.ilSideBarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(StringResources.DecodeString(-1158644866))));
        this.ilSideBarIcons.TransparentColor = System.Drawing.Color.Transparent;
        this.ilSideBarIcons.Images.SetKeyName(0, StringResources.DecodeString(-1158644967));
        this.ilSideBarIcons.Images.SetKeyName(1, StringResources.DecodeString(-1158644991));
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Control;
        this.ClientSize = new System.Drawing.Size(984, 545);
        this.Controls.Add(this.pnlMainWindowBottomPanel);
        this.Controls.Add(this.pnlMainWindowTopPanel);
        this.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645315), 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringResources.DecodeString(-1158644983))));
        this.ImeMode = System.Windows.Forms.ImeMode.Off;
        this.Margin = new System.Windows.Forms.Padding(4);
        this.MaximumSize = new System.Drawing.Size(1000, 1600);
        this.MinimumSize = new System.Drawing.Size(784, 450);
        this.Name = StringResources.DecodeString(-1158636297);
        this.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.Text = StringResources.DecodeString(-1158644781);
        this.pnlMainWindowTopPanel.ResumeLayout(false);
        this.pnlMainWindowBottomPanel.ResumeLayout(false);
        this.pnlConsole.ResumeLayout(false);
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        this.splitContainer1.Panel2.PerformLayout();
        this.splitContainer1.ResumeLayout(false);
        this.pnlMainWindowBtmPanel.ResumeLayout(false);
        this.pnlMainWindowBtmPanel.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    # region events

    //Yahoo login
    private void ShowYahooLogin()
    {
        // Can be reached from Dispatch on a background thread (DoYahooLogin). It re-invokes itself
        // synchronously on the UI thread before creating the dialog.
        if (this.InvokeRequired)
        {
            this.Invoke(new VoidDelegate(ShowYahooLogin));
            return;
        }
        // Opens the settings dialog on its Yahoo re-login page as a modal child centred on this
        // window.
        SettingsDialog _frmGwyLogin = new SettingsDialog(SettingsPage.YahooRelogin);
        _frmGwyLogin.StartPosition = FormStartPosition.CenterParent;
        _frmGwyLogin.ShowDialog();
    }

    //Backfill
    private void btnBackfill_Click(object sender, EventArgs e)
    {
        // Reads the count as typed or selected. It can also be edited freely because the combo box
        // is not a drop-down list.
        string sCount = cmbolCount.Text;
        bool bUnlimited = false;

        if (String.IsNullOrEmpty(sCount))
        {
            MessageBox.Show(StringResources.DecodeString(-1158636313));
            return;
        }

        // int.TryParse writes 0 on failure, so an unlimited selection reaches the dispatch below
        // with a count of 0. For example, "100" parses to 100, while "0", "-5" or text all fall
        // into the branch below.
        int iMaxRecordCount = -1;
        if (!int.TryParse(sCount, out iMaxRecordCount) || iMaxRecordCount <= 0)
        {
            // Text that is not a positive number is accepted only when it starts with the
            // unlimited entry; anything else shows an error and stops.
            if (sCount.StartsWith(StringResources.DecodeString(-1158645067)))
            {
                bUnlimited = true;
            }
            else
            {
                MessageBox.Show(StringResources.DecodeString(-1158636416));
                return;
            }
        }

        DialogResult dResult;
        // Trial licenses are capped at 15 records after a notice: a request for 30 becomes 15.
        // Other licenses may exceed 60 only after the user confirms with OK.
        if ((_eProvider & DataProvider.Trial) == DataProvider.Trial)
        {
            if (iMaxRecordCount > 15)
            {
                MessageBox.Show(StringResources.DecodeString(-1158636206), StringResources.DecodeString(-1158675525));
                iMaxRecordCount = 15;
            }
        }
        else if (iMaxRecordCount > 60)
        {
            dResult = MessageBox.Show(this, StringResources.DecodeString(-1158636183), StringResources.DecodeString(-1158636232),
                                      MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            if (dResult == DialogResult.Cancel)
            {
                return;
            }
        }

        MessageBus.Dispatch(UiLayer.StatusBarUpdate, -1, null, StringResources.DecodeString(-1158636076));

        // Asks whoever handles GetTickerList through the message bus for the current tickers.
        // Passing false as data and this as sender is part of that request.
        List<TickerInfo> lTickers = (List<TickerInfo>)MessageBus.Dispatch(UiLayer.GetTickerList, -1, this, false);
        // With no tickers selected, or with an unlimited request, the backfill dialog is opened
        // asynchronously with the count (0 for unlimited) instead of backfilling directly.
        if (lTickers == null || lTickers.Count == 0 || bUnlimited)
        {
            MessageBus.BeginDispatch((AsyncCallback)null, null, UiLayer.BackfillDialog, iMaxRecordCount, this, null);
            return;
        }

        object[] cmd;
        // Each ticker is backfilled synchronously, in list order, through Backfill_Int. The
        // command array carries the ticker, the unsigned value 60 and a null third slot.
        foreach (TickerInfo ticker in lTickers)
        {
            cmd = new object[3];
            cmd[0] = ticker;
            cmd[1] = 60u;
            cmd[2] = null;
            MessageBus.Dispatch(UiLayer.Backfill_Int, iMaxRecordCount, this, cmd);
        }
    }

    //Equity market
    private void EquityMarket_Click(object sender, EventArgs e)
    {
        // Combo takes precedence over ComboType2 when both flags are set. In either combo case,
        // confirming the symbol picker sends ConfigChange to the combo client so that it reloads.
        // Other licenses get the Equity settings page instead.
        if ((_eProvider & DataProvider.Combo) == DataProvider.Combo)
        {
            SymbolPickerForm _frmMarketWatchCombo = new SymbolPickerForm(null, DataProvider.Combo);
            _frmMarketWatchCombo.StartPosition = FormStartPosition.CenterParent;
            if (_frmMarketWatchCombo.ShowDialog() == DialogResult.OK)
            {
                _comboClient.Dispatch(UiLayer.ConfigChange, -1, this, null);
            }
        }
        else if ((_eProvider & DataProvider.ComboType2) == DataProvider.ComboType2)
        {
            SymbolSelectionForm _frmMarketWatchCombo = new SymbolSelectionForm(null, DataProvider.ComboType2);
            _frmMarketWatchCombo.StartPosition = FormStartPosition.CenterParent;
            if (_frmMarketWatchCombo.ShowDialog() == DialogResult.OK)
            {
                _comboClient.Dispatch(UiLayer.ConfigChange, -1, this, null);
            }
        }
        else
        {
            SettingsDialog _frmWatchEquity = new SettingsDialog(SettingsPage.Equity);
            _frmWatchEquity.StartPosition = FormStartPosition.CenterParent;
            _frmWatchEquity.ShowDialog();
        }
    }

    //Forex Market
    private void btnForex_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmWatchForex = new SettingsDialog(SettingsPage.FX);
        _frmWatchForex.StartPosition = FormStartPosition.CenterParent;
        _frmWatchForex.ShowDialog();
    }

    private void OptionsMenuItem_Click(object sender, EventArgs e)
    {
        // Places the options dialog at the current cursor position, which is where the
        // context-menu item was clicked, instead of centring it.
        Point at = Control.MousePosition;
        SettingsDialog _frmOptions = new SettingsDialog(at.X, at.Y);
        _frmOptions.StartPosition = FormStartPosition.Manual;
        _frmOptions.ShowDialog();
    }

    private void btnWO_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmWO = new SettingsDialog(SettingsPage.WO);
        _frmWO.StartPosition = FormStartPosition.CenterParent;
        _frmWO.ShowDialog();
    }

    //MCXDirect Market
    private void MCDirect_Market_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmWatchMcx = new SettingsDialog(SettingsPage.MCXDirect);
        _frmWatchMcx.StartPosition = FormStartPosition.CenterParent;
        _frmWatchMcx.ShowDialog();
    }

    //FNO Market
    private void FnOMarket_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmWatchFno = new SettingsDialog(SettingsPage.FnODirect);
        _frmWatchFno.StartPosition = FormStartPosition.CenterParent;
        _frmWatchFno.ShowDialog();
    }

    //NCDEX Direct Market
    private void NcDex_Market_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmWatchNcdex = new SettingsDialog(SettingsPage.NCDEXDirect);
        _frmWatchNcdex.StartPosition = FormStartPosition.CenterParent;
        _frmWatchNcdex.ShowDialog();
    }

    //CurDer
    private void CurDer_Market_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmWatchCurDer = new SettingsDialog(SettingsPage.CurDerDirect);
        _frmWatchCurDer.StartPosition = FormStartPosition.CenterParent;
        _frmWatchCurDer.ShowDialog();
    }

    //AmiBroker
    private void btnDataApiConnecAmiBroker_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmAmiBroker = new SettingsDialog(SettingsPage.ChartingSWAmibrokerTickDB);
        _frmAmiBroker.StartPosition = FormStartPosition.CenterParent;
        _frmAmiBroker.ShowDialog();
    }

    private void btnDroidTrader_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmDroidTrader = new SettingsDialog(SettingsPage.ChartingSWDroidTrader);
        _frmDroidTrader.StartPosition = FormStartPosition.CenterParent;
        _frmDroidTrader.ShowDialog();
    }

    //Zenranix
    private void btnMSIntro_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmZenranix = new SettingsDialog(SettingsPage.ChartingSWZenranix);
        _frmZenranix.StartPosition = FormStartPosition.CenterParent;
        _frmZenranix.ShowDialog();
    }

    //MetaTrader
    private void btnMT4Setup_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmMetaTrader = new SettingsDialog(SettingsPage.ChartingSWMetaTrader);
        _frmMetaTrader.StartPosition = FormStartPosition.CenterParent;
        _frmMetaTrader.ShowDialog();
    }

    //Ninja Trader
    private void btnNinjaSetup_Click(object sender, EventArgs e)
    {
        SettingsDialog _frmNinjaTrader = new SettingsDialog(SettingsPage.ChartingSWNinjaTrader);
        _frmNinjaTrader.StartPosition = FormStartPosition.CenterParent;
        _frmNinjaTrader.ShowDialog();
    }

    //Symbol Mapping
    private void btnChartingSWSymbolMapping_Click(object sender, EventArgs e)
    {
        ShowSymbolMapping(null);
    }

    /// <summary>
    /// Shared by the button (no argument) and by the SymbolMapping command in Dispatch, which
    /// passes its data through as the dialog's initial argument.
    /// </summary>
    private void ShowSymbolMapping(object arg)
    {
        SettingsDialog _frmSym = new SettingsDialog(SettingsPage.SymbolMappingSetting, arg);
        _frmSym.StartPosition = FormStartPosition.CenterParent;
        _frmSym.ShowDialog();
    }

    private void btnAbout_Click(object sender, EventArgs e)
    {
        // Copies the current license fields into a fresh AccountInfo, so the About box shows a
        // snapshot taken when it opens.
        AccountInfo info = new AccountInfo();
        info.SetEmailAddress(_sEmailAddress);
        info.SetProvider(_eProvider);
        info.SetDisplayName(_sDisplayName);
        info.SetAuthToken(_sAuthToken);
        info.SetLastChecked(_expiryDate);
        info.SetIsEnabled(_validation == ValidationResult.Valid);
        AboutForm _frmAbout = new AboutForm(info);
        _frmAbout.StartPosition = FormStartPosition.CenterParent;
        _frmAbout.ShowDialog();
    }

    private void btnEod_Click(object sender, EventArgs e)
    {
        // Opened modeless, so several EOD windows can be open at once alongside the main window.
        MainForm3 _frmEod = new MainForm3();
        _frmEod.Show();
    }

    private void btnOnlineHelp_Click(object sender, EventArgs e)
    {
        // Link for this product's online help.
        TextPair link = ConfigSections.GetSection1();
        ConfigSections.GetSection2();
        // Product 83 shows the link in its own modeless browser window. Other products hand it to
        // the shell, and any failure to launch is swallowed. In both paths an empty link disables
        // the button, so later clicks are impossible.
        if (LicenseManager.ProductCode == 83)
        {
            if (string.IsNullOrEmpty(link.Name))
            {
                btnOnlineHelp.Enabled = false;
                return;
            }
            BrowserWaitForm _frmBrowser = new BrowserWaitForm(link.Name);
            _frmBrowser.Show();
            return;
        }

        if (!string.IsNullOrEmpty(link.Name))
        {
            try
            {
                System.Diagnostics.Process.Start(link.Name);
            }
            catch
            {
            }
        }
        else
        {
            btnOnlineHelp.Enabled = false;
        }
    }

    private void btnViewer_Click(object sender, EventArgs e)
    {
        // Chooses the viewer window by product code (83, 6, 52, 65, 66). All others get the
        // settings form. Every variant receives the same e-mail, token and provider.
        if (LicenseManager.ProductCode == 83)
        {
            ViewerForm viewer = new ViewerForm(_sEmailAddress, _sAuthToken, _eProvider);
            viewer.ShowDialog();
            return;
        }
        if (LicenseManager.ProductCode == 6)
        {
            AccountViewerForm viewer = new AccountViewerForm(_sEmailAddress, _sAuthToken, _eProvider);
            viewer.ShowDialog();
            return;
        }
        if (LicenseManager.ProductCode == 52)
        {
            ResultViewerForm viewer = new ResultViewerForm(_sEmailAddress, _sAuthToken, _eProvider);
            viewer.ShowDialog();
            return;
        }
        if (LicenseManager.ProductCode == 65)
        {
            SwitchableViewForm viewer = new SwitchableViewForm(_sEmailAddress, _sAuthToken, _eProvider);
            viewer.ShowDialog();
            return;
        }
        if (LicenseManager.ProductCode == 66)
        {
            ViewerForm2 viewer = new ViewerForm2(_sEmailAddress, _sAuthToken, _eProvider);
            viewer.ShowDialog();
            return;
        }
        SettingsForm settings = new SettingsForm(_sEmailAddress, _sAuthToken, _eProvider);
        settings.ShowDialog();
    }

    private void btnBrowser_Click(object sender, EventArgs e)
    {
        // Link for the in-app browser. An empty link disables the button instead of opening a
        // blank window.
        TextPair link = ConfigSections.GetSection4();
        if (string.IsNullOrEmpty(link.Name))
        {
            btnBrowser.Enabled = false;
            return;
        }
        BrowserForm _frmBrowser = new BrowserForm(link.Name);
        _frmBrowser.Show();
    }

    private void btnRegister_Click(object sender, EventArgs e)
    {
        string url = ConfigSections.GetSection6().Name;
        // Product 66 does not open a form. It asks Dispatch for the registration snapshot,
        // repeating until the reply is an AccountInfo, and shows a notice only when the license is
        // enabled.
        if (LicenseManager.ProductCode == 66)
        {
            AccountInfo info = null;
            object reply;
            do
            {
                reply = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
                info = reply as AccountInfo;
            }
            while (info == null);

            if (info.GetIsEnabled())
            {
                MessageBox.Show(StringResources.DecodeString(-1158636036), StringResources.DecodeString(-1158636158));
            }
            return;
        }

        // Products 6, 52 and 65 open the web page form with the real provider. Every other product
        // opens the registration form with DataProvider.Invalid as its provider.
        if (LicenseManager.ProductCode == 6 || LicenseManager.ProductCode == 52 || LicenseManager.ProductCode == 65)
        {
            WebPageForm _frmWebPage = new WebPageForm(_sEmailAddress, _sAuthToken, _eProvider, url);
            _frmWebPage.ShowDialog();
            return;
        }

        RegistrationForm _frmRegister = new RegistrationForm(_sEmailAddress, _sAuthToken, DataProvider.Invalid, url);
        _frmRegister.ShowDialog();
    }

    # endregion

    # region layout

    /// <summary>
    /// Finds the largest bold font that fits the 76-pixel template button, starting at 11 points
    /// and stepping down by 0.1. If the caption at 11 points prefers 82 pixels, it tries 10.9, 10.8
    /// and so on until the preferred width is at most 76. That size is then applied to every button
    /// and the count label, and returned.
    /// </summary>
    private float ResizeButtonFonts()
    {
        Size oldsize = btnMCXDirectTop.Size;
        // The template is narrowed while measuring so its current width does not shape the
        // preferred size. The original size is restored after the loop.
        btnMCXDirectTop.Size = new Size(10, btnMCXDirectTop.Height);

        float calcFontSize = 11;
        Size resSize;
        while (true)
        {
            btnMCXDirectTop.Font = new Font(StringResources.DecodeString(-1158645874), calcFontSize, FontStyle.Bold, GraphicsUnit.Point, 0);
            resSize = btnMCXDirectTop.GetPreferredSize(btnMCXDirectTop.Size);
            if (resSize.Width <= oldsize.Width)
            {
                break;
            }
            calcFontSize -= 0.1f;
        }
        btnMCXDirectTop.Font = new Font(StringResources.DecodeString(-1158645874), calcFontSize, FontStyle.Bold, GraphicsUnit.Point, 0);
        btnMCXDirectTop.Size = oldsize;

        //button resize
        Button[] btns = new Button[] {
                                         btnEquity,
                                         btnFnODirect,
                                         btnWO,
                                         btnMCXDirect,
                                         btnNCDEXDirect,
                                         btnCurDer,
                                         btnForex,
                                         btnAmiBroker,
                                         btnZenranix,
                                         btnMetaTrader,
                                         btnNinjaTrader,
                                         btnDroidTrader,
                                         btnBackfill,
                                         btnAbout,
                                         btnSymbolMapping,
                                         btnEod,
                                         btnOnlineHelp,
                                         btnViewer,
                                         btnBrowser,
                                         btnRegister
        };

        foreach (Button btn in btns)
        {
            btn.Font = new Font(StringResources.DecodeString(-1158645874), calcFontSize, FontStyle.Bold, GraphicsUnit.Point, 0);
        }
        lblCount.Font = new Font(StringResources.DecodeString(-1158645874), calcFontSize, FontStyle.Bold, GraphicsUnit.Point, 0);
        // The template's job ends once the size is found, so it is hidden. It stays in the split
        // pane's upper panel, where the main panel later docks.
        btnMCXDirectTop.Visible = false;
        return calcFontSize;
    }

    /// <summary>
    /// Swaps text captions for icons, but only for products 66 and 52. Each button's Tag (minus two
    /// removed tokens) names an image in a folder under the data folder. A missing image may be
    /// downloaded, and the caption moves into a tooltip once the image is set. Failures are logged
    /// per button, so one bad image does not stop the rest.
    /// </summary>
    private void SetButtonImages()
    {
        string path = PathProvider.GetDataFolder();
        path = System.IO.Path.Combine(path, StringResources.DecodeString(-1158653995));

        Button[] btns = { btnEquity, btnFnODirect, btnWO, btnMCXDirect, btnNCDEXDirect, btnCurDer, btnForex, btnAmiBroker,
                          btnZenranix, btnMetaTrader, btnNinjaTrader, btnDroidTrader, btnBackfill, btnAbout, btnSymbolMapping,
                          btnEod, btnOnlineHelp, btnViewer, btnBrowser, btnRegister };

        // Extensions tried in this order; the first existing file wins.
        string[] lExtindex = new string[] { StringResources.DecodeString(-1158636103), StringResources.DecodeString(-1158636121), StringResources.DecodeString(-1158636115) };

        // Product 66 and the long list below are disjoint, so at most one relabelling of the
        // Equity button applies.
        if (LicenseManager.ProductCode == 66)
        {
            btnEquity.Tag = StringResources.DecodeString(-1158635941);
            btnEquity.Text = StringResources.DecodeString(-1158635941);
        }

        if (LicenseManager.ProductCode == 68 || LicenseManager.ProductCode == 69 || LicenseManager.ProductCode == 70 || LicenseManager.ProductCode == 71 ||
            LicenseManager.ProductCode == 72 || LicenseManager.ProductCode == 73 || LicenseManager.ProductCode == 74 || LicenseManager.ProductCode == 76 || LicenseManager.ProductCode == 77 ||
            LicenseManager.ProductCode == 79 || LicenseManager.ProductCode == 80 || LicenseManager.ProductCode == 81 || LicenseManager.ProductCode == 82 || LicenseManager.ProductCode == 84)
        {
            btnEquity.Tag = StringResources.DecodeString(-1158675330);
            btnEquity.Text = StringResources.DecodeString(-1158675330);
        }
        // The relabelling above is kept even when the image folder is missing. Only the image work
        // is skipped.
        if (!System.IO.Directory.Exists(path))
        {
            return;
        }

        foreach (Button btn in btns)
        {
            // Every other product leaves all buttons with their text captions.
            if (LicenseManager.ProductCode == 66 || LicenseManager.ProductCode == 52)
            {
                try
                {
                    string tag = btn.Tag.ToString();
                    tag = tag.Replace(StringResources.DecodeString(-1158660452), string.Empty);
                    tag = tag.Replace(StringResources.DecodeString(-1158664358), string.Empty);
                    string fullpath = System.IO.Path.Combine(path, tag);
                    string fp;
                    fp = null;
                    foreach (string ext in lExtindex)
                    {
                        if (System.IO.File.Exists(fullpath + StringResources.DecodeString(-1158672063) + ext))
                        {
                            fp = fullpath + StringResources.DecodeString(-1158672063) + ext;
                            break;
                        }
                    }
                    // When no extension matched, fp is still null and File.Exists(null) is false,
                    // so this branch is taken and may try a download.
                    if (!System.IO.File.Exists(fp))
                    {
                        //icons images
                        bool doDownload = true;
                        // Within this loop only product 66 can satisfy this list. For 66, the six
                        // hidden market buttons are not downloaded, because its layout hides them.
                        if (LicenseManager.ProductCode == 66 || LicenseManager.ProductCode == 68 || LicenseManager.ProductCode == 69 || LicenseManager.ProductCode == 70
                            || LicenseManager.ProductCode == 71 || LicenseManager.ProductCode == 72 || LicenseManager.ProductCode == 73 || LicenseManager.ProductCode == 74
                            || LicenseManager.ProductCode == 76 || LicenseManager.ProductCode == 77 || LicenseManager.ProductCode == 79 || LicenseManager.ProductCode == 80
                            || LicenseManager.ProductCode == 81 || LicenseManager.ProductCode == 82 || LicenseManager.ProductCode == 84)
                        {
                            if (btn == btnFnODirect || btn == btnMCXDirect || btn == btnCurDer || btn == btnNCDEXDirect
                                || btn == btnWO || btn == btnDroidTrader)
                            {
                                doDownload = false;
                            }
                        }
                        // Base address for icon downloads. When it is empty, nothing is downloaded
                        // and the button keeps its caption.
                        TextPair imageSource = ConfigSections.GetSection3();

                        if (!string.IsNullOrEmpty(imageSource.Name))
                        {
                            if (doDownload)
                            {
                                // The download target uses a fixed extension, so fp now points at
                                // the file the download should have produced.
                                string sUrl = imageSource.Name + StringResources.DecodeString(-1158655281) + tag + StringResources.DecodeString(-1158626729);
                                fp = fullpath + StringResources.DecodeString(-1158626729);

                                // Up to three attempts are made. If they all fail, any partly
                                // written file is deleted, with errors ignored, so the next start
                                // does not treat it as a valid image.
                                if (!FileDownloader.DownloadFile(sUrl, fp, 3))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(fp);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }

                    // No usable image (nothing found and no successful download) leaves the
                    // button's caption in place.
                    if (string.IsNullOrEmpty(fp) || !System.IO.File.Exists(fp))
                    {
                        continue;
                    }

                    Image image = Image.FromFile(fp);
                    // A 48 by 48 Bitmap copy replaces the loaded image on the button, matching the
                    // button's 48-pixel height.
                    image = ScaleImage(image, new Size(48, 48));
                    btn.Image = image;

                    ToolTip toolTip1 = new ToolTip();
                    // The tooltip keeps the caption, with one token replaced, before the caption
                    // is cleared so the icon stands alone.
                    toolTip1.SetToolTip(btn, btn.Text.Replace(StringResources.DecodeString(-1158635918), StringResources.DecodeString(-1158664358)));
                    btn.Text = string.Empty;
                }
                catch (Exception ex)
                {
                    Diagnostics.LogException(ex);
                }
            }
        }
    }

    /// <summary>
    /// Shrinks each dimension by twice the padding only when the dimension is larger than that.
    /// With 48 by 48 and padding 4, the result is 40 by 40. With padding 30, 60 is not less than
    /// 48, so it stays 48.
    /// </summary>
    public static System.Drawing.Image ScaleImage(System.Drawing.Image sourceImage, Size size, int padding)
    {
        if (size.Width > padding * 2)
            size.Width -= 2 * padding;
        if (size.Height > padding * 2)
            size.Height -= 2 * padding;
        return new Bitmap(sourceImage, size);
    }

    /// <summary>
    /// Scales to exactly the given size with no padding or aspect-ratio adjustment.
    /// </summary>
    public static System.Drawing.Image ScaleImage(System.Drawing.Image sourceImage, Size size)
    {
        return new Bitmap(sourceImage, size);
    }

    /// <summary>
    /// The three layouts run in this order, and each returns early when the product does not
    /// qualify. An index product passes through the futures layout first, then the index layout
    /// overwrites its window sizes and button positions.
    /// </summary>
    private void ConfigureMainWindowButtonSet()
    {
        ConfigureFuturesLayout();
        ConfigureIndexLayout();
        ConfigureSpecialLayout();
    }

    /// <summary>
    /// Runs only for products that LicenseManager reports as special. Only codes 6, 52 and 66
    /// change anything; other special codes fall through the switch.
    /// </summary>
    private void ConfigureSpecialLayout()
    {
        if (!LicenseManager.IsSpecialProduct())
        {
            return;
        }

        switch (LicenseManager.ProductCode)
        {
            case 6:
                {
                    // Code 6 puts Register where Viewer was and moves Viewer right by Viewer's
                    // distance from Help. With Viewer at 590 and Help at 500, Viewer lands at 680.
                    btnRegister.Location = new Point(btnViewer.Location.X, btnViewer.Location.Y);
                    int x = btnViewer.Location.X + btnViewer.Location.X - btnOnlineHelp.Location.X;
                    int y = btnViewer.Location.Y;
                    btnViewer.Location = new Point(x, y);
                    btnViewer.Text = StringResources.DecodeString(-1158635187);
                    btnRegister.Visible = true;
                    break;
                }
            case 52:
                {
                    // Code 52 lines up eight 75-pixel buttons from x = 130 in steps of 78 (130,
                    // 208, 286, ...), leaving a 3-pixel gap, and moves the count box to fit.
                    int x = 130;
                    cmbolCount.Location = new Point(71, 15);
                    Button[] btns = { btnBackfill, btnAbout, btnSymbolMapping, btnEod, btnOnlineHelp, btnRegister, btnViewer, btnBrowser };
                    foreach (Button btn in btns)
                    {
                        btn.Size = new Size(75, 48);
                        btn.Location = new Point(x, 3);
                        x += 78;
                    }
                    btnRegister.Visible = true;
                    break;
                }
            case 66:
                {
                    // Code 66 lines up six 73-pixel buttons from x = 128 in steps of 73, so they
                    // touch edge to edge.
                    int x = 128;
                    cmbolCount.Location = new Point(71, 15);
                    Button[] btns = { btnBackfill, btnAbout, btnSymbolMapping, btnOnlineHelp, btnBrowser, btnRegister };
                    foreach (Button btn in btns)
                    {
                        btn.Size = new Size(73, 48);
                        btn.Location = new Point(x, 3);
                        x += 73;
                    }
                    btnRegister.Visible = true;
                    break;
                }
        }
    }

    /// <summary>
    /// Compacts the window for futures and index products whose code is in the listed set. It hides
    /// the direct-market buttons, moves EOD and Viewer into the top row and narrows the window to
    /// 584 pixels.
    /// </summary>
    private void ConfigureFuturesLayout()
    {
        if (!LicenseManager.IsFuturesProduct() && !LicenseManager.IsIndexProduct())
        {
            return;
        }
        if (LicenseManager.ProductCode != 66 && LicenseManager.ProductCode != 68 && LicenseManager.ProductCode != 69 && LicenseManager.ProductCode != 70
            && LicenseManager.ProductCode != 71 && LicenseManager.ProductCode != 72 && LicenseManager.ProductCode != 73 && LicenseManager.ProductCode != 74
            && LicenseManager.ProductCode != 76 && LicenseManager.ProductCode != 77 && LicenseManager.ProductCode != 79 && LicenseManager.ProductCode != 80
            && LicenseManager.ProductCode != 81 && LicenseManager.ProductCode != 82 && LicenseManager.ProductCode != 84)
        {
            return;
        }

        this.Size = new System.Drawing.Size(584, 483);
        this.MinimumSize = new System.Drawing.Size(584, 450);
        this.MaximumSize = new System.Drawing.Size(584, 1600);

        // With a Valid license, Equity is enabled for either combo flag; without one, its earlier
        // state is kept. Any other license result forces it off.
        if (_validation == ValidationResult.Valid)
        {
            if ((_eProvider & DataProvider.Combo) == DataProvider.Combo || (_eProvider & DataProvider.ComboType2) == DataProvider.ComboType2)
            {
                btnEquity.Enabled = true;
            }
        }
        else
        {
            btnEquity.Enabled = false;
        }

        btnFnODirect.Visible = false;
        btnMCXDirect.Visible = false;
        btnNCDEXDirect.Visible = false;
        btnCurDer.Visible = false;
        btnDroidTrader.Visible = false;
        btnForex.Visible = false;
        btnWO.Visible = false;
        // EOD and Viewer are re-parented from the bottom row to the top row, then placed beside
        // Equity.
        pnlMainWindowBtmPanel.Controls.Remove(btnEod);
        pnlMainWindowBtmPanel.Controls.Remove(btnViewer);
        pnlMainWindowTopPanel.Controls.Add(btnEod);
        pnlMainWindowTopPanel.Controls.Add(btnViewer);
        btnEod.Location = new System.Drawing.Point(81, 3);
        btnViewer.Location = new System.Drawing.Point(161, 3);
        lblBarSeperator.Location = new System.Drawing.Point(241, 5);
        btnAmiBroker.Location = new System.Drawing.Point(244, 3);
        btnZenranix.Location = new System.Drawing.Point(324, 3);
        btnMetaTrader.Location = new System.Drawing.Point(404, 3);
        btnNinjaTrader.Location = new System.Drawing.Point(484, 3);
        btnBackfill.Location = new System.Drawing.Point(142, 3);
        btnAbout.Location = new System.Drawing.Point(228, 3);
        btnSymbolMapping.Location = new System.Drawing.Point(313, 3);
        btnOnlineHelp.Location = new System.Drawing.Point(398, 3);
        btnBrowser.Location = new System.Drawing.Point(483, 3);

        // Product 84 also empties and hides the bottom row. Seven buttons go into the top row at 1
        // + k·82 (1, 83, ..., 493), the count box at 1 + 7·82 = 575 and its label at 575 + 60 + 3
        // = 638. The window widens to 690.
        if (LicenseManager.ProductCode == 84)
        {
            pnlMainWindowBtmPanel.Controls.Remove(cmbolCount);
            pnlMainWindowBtmPanel.Controls.Remove(btnBackfill);
            pnlMainWindowBtmPanel.Controls.Remove(btnAbout);
            pnlMainWindowBtmPanel.Controls.Remove(btnSymbolMapping);
            pnlMainWindowBtmPanel.Controls.Remove(lblCount);
            pnlMainWindowBtmPanel.Controls.Remove(btnOnlineHelp);
            pnlMainWindowBtmPanel.Visible = false;
            btnAmiBroker.Visible = false;
            btnMetaTrader.Visible = false;
            btnNinjaTrader.Visible = false;
            lblBarSeperator.Visible = false;
            btnDroidTrader.Visible = false;
            btnOnlineHelp.Visible = false;
            pnlMainWindowTopPanel.Controls.Add(cmbolCount);
            pnlMainWindowTopPanel.Controls.Add(btnBackfill);
            pnlMainWindowTopPanel.Controls.Add(btnAbout);
            pnlMainWindowTopPanel.Controls.Add(btnSymbolMapping);
            pnlMainWindowTopPanel.Controls.Add(lblCount);
            Button[] btns = { btnEquity, btnEod, btnViewer, btnAbout, btnSymbolMapping, btnZenranix, btnBackfill };

            for (int k = 0; k < btns.Length; k++)
            {
                btns[k].Size = new System.Drawing.Size(80, 48);
                btns[k].Location = new System.Drawing.Point(1 + k * 82, 3);
            }
            cmbolCount.Size = new System.Drawing.Size(60, 24);
            cmbolCount.Location = new System.Drawing.Point(1 + btns.Length * 82, 14);
            lblCount.Location = new System.Drawing.Point(cmbolCount.Location.X + cmbolCount.Size.Width + 3, 20);
            lblCount.Text = StringResources.DecodeString(-1158635911);
            this.Size = new System.Drawing.Size(690, 483);
            this.MinimumSize = new System.Drawing.Size(690, 450);
            this.MaximumSize = new System.Drawing.Size(690, 1600);
        }
    }

    /// <summary>
    /// Index products get a single top row. Eight buttons sit at 1 + k·82, the count box at 1 +
    /// 8·82 = 657 and the label at 657 + 60 + 3 = 720, all inside a 774-pixel window. The bottom
    /// row is emptied and hidden.
    /// </summary>
    private void ConfigureIndexLayout()
    {
        if (!LicenseManager.IsIndexProduct())
        {
            return;
        }

        this.Size = new System.Drawing.Size(774, 483);
        this.MinimumSize = new System.Drawing.Size(774, 450);
        this.MaximumSize = new System.Drawing.Size(774, 1600);
        if (_validation == ValidationResult.Valid)
        {
            if ((_eProvider & DataProvider.Combo) == DataProvider.Combo || (_eProvider & DataProvider.ComboType2) == DataProvider.ComboType2)
            {
                btnEquity.Enabled = true;
            }
        }
        else
        {
            btnEquity.Enabled = false;
        }

        // Relabels Equity's caption only; its Tag, and so its icon key, is left unchanged.
        btnEquity.Text = StringResources.DecodeString(-1158635930);
        btnFnODirect.Visible = false;
        btnMCXDirect.Visible = false;
        btnNCDEXDirect.Visible = false;
        btnCurDer.Visible = false;
        btnForex.Visible = false;
        btnWO.Visible = false;
        btnDroidTrader.Visible = false;
        btnMetaTrader.Visible = false;
        btnZenranix.Visible = false;
        btnNinjaTrader.Visible = false;
        lblBarSeperator.Visible = false;
        pnlMainWindowBtmPanel.Controls.Remove(btnEod);
        pnlMainWindowBtmPanel.Controls.Remove(btnViewer);
        pnlMainWindowBtmPanel.Controls.Remove(btnAbout);
        pnlMainWindowBtmPanel.Controls.Remove(btnSymbolMapping);
        pnlMainWindowBtmPanel.Controls.Remove(btnBackfill);
        pnlMainWindowBtmPanel.Controls.Remove(lblCount);
        pnlMainWindowBtmPanel.Controls.Remove(cmbolCount);
        pnlMainWindowBtmPanel.Controls.Remove(btnOnlineHelp);
        pnlMainWindowBtmPanel.Visible = false;
        pnlMainWindowTopPanel.Controls.Add(btnEod);
        pnlMainWindowTopPanel.Controls.Add(btnViewer);
        pnlMainWindowTopPanel.Controls.Add(btnAbout);
        pnlMainWindowTopPanel.Controls.Add(btnSymbolMapping);
        pnlMainWindowTopPanel.Controls.Add(btnBackfill);
        pnlMainWindowTopPanel.Controls.Add(lblCount);
        pnlMainWindowTopPanel.Controls.Add(cmbolCount);
        pnlMainWindowTopPanel.Controls.Add(btnOnlineHelp);
        Button[] btns = { btnEquity, btnEod, btnAmiBroker, btnViewer, btnAbout, btnSymbolMapping, btnOnlineHelp, btnBackfill };

        for (int k = 0; k < btns.Length; k++)
        {
            btns[k].Size = new System.Drawing.Size(80, 48);
            btns[k].Location = new System.Drawing.Point(1 + k * 82, 3);
        }
        cmbolCount.Size = new System.Drawing.Size(60, 24);
        cmbolCount.Location = new System.Drawing.Point(1 + btns.Length * 82, 14);
        lblCount.Location = new System.Drawing.Point(cmbolCount.Location.X + cmbolCount.Size.Width + 3, 20);
        lblCount.Text = StringResources.DecodeString(-1158635911);
    }

    /// <summary>
    /// Runs from the constructor before the license check, so it only hides, moves or shows
    /// controls by product code. It never touches enabled state.
    /// </summary>
    private void ConfigureRunningLabels()
    {
        if (LicenseManager.ProductCode == 9)
        {
            btnEod.Visible = false;
        }
        if (LicenseManager.ProductCode == 65)
        {
            btnNinjaTrader.Visible = false;
            btnMetaTrader.Visible = false;
            btnDroidTrader.Visible = false;
            this.Size = new System.Drawing.Size(700, 520);
            this.MinimumSize = new System.Drawing.Size(754, 450);
            this.MaximumSize = new System.Drawing.Size(754, 1600);

            // Product 65 lays the utility buttons out from Backfill's position at a pitch of
            // button width plus 6 (80 + 6 = 86), so from x = 140 they fall at 140, 226, 312 and so
            // on.
            int x = btnBackfill.Location.X;
            int y = btnBackfill.Location.Y;
            int width = btnBackfill.Width;
            int gap = 6;
            Button[] btns = { btnBackfill, btnAbout, btnSymbolMapping, btnEod, btnOnlineHelp, btnRegister, btnViewer };

            cmbolCount.Location = new System.Drawing.Point(cmbolCount.Location.X - 2, cmbolCount.Location.Y);

            for (int i = 0; i < btns.Length; i++)
            {
                btns[i].Location = new System.Drawing.Point(x, y);
                x += width + gap;
            }
            btnViewer.Text = StringResources.DecodeString(-1158635187);
            btnRegister.Visible = true;

            // Each top button grows by 5 pixels and shifts right by 5 times its index in this
            // array. Forex (index 6) moves from 458 to 488 and now ends at 569. The separator
            // moves from 534 to 569, and AmiBroker (index 7) starts at 573.
            Button[] topButtons = { btnEquity, btnFnODirect, btnWO, btnMCXDirect, btnNCDEXDirect, btnCurDer, btnForex, btnAmiBroker, btnZenranix };
            for (int k = 0; k < topButtons.Length; k++)
            {
                Button btn = topButtons[k];
                btn.Width += 5;
                btn.Location = new System.Drawing.Point(btn.Location.X + k * 5, btn.Location.Y);
            }
            lblBarSeperator.Location = new System.Drawing.Point(lblBarSeperator.Location.X + 35, lblBarSeperator.Location.Y);
        }
        // The browser button is hidden for every product except 52 and 66.
        btnBrowser.Visible = false;
        if (LicenseManager.ProductCode == 52 || LicenseManager.ProductCode == 66)
        {
            btnBrowser.Visible = true;
        }
        if (LicenseManager.ProductCode == 67)
        {
            btnViewer.Visible = false;
        }
    }

    # endregion

    # region window events

    /// <summary>
    /// Reports whether LaunchComponents has finished and the window has not been deactivated by
    /// expiry, logoff or a failed re-check.
    /// </summary>
    public bool IsActive()
    {
        return _bIsMainWindowInitialized;
    }

    /// <summary>
    /// Saves the window bounds on every move so the next start can restore the position. Tiny
    /// bounds (height under 50 or width under 120) are not saved.
    /// </summary>
    private void MainForm_LocationChanged(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158636005), new object[0]);
        Point location = this.Location;
        Rectangle bounds = new Rectangle(location.X, this.Location.Y, this.Width, this.Height);
        if (bounds.Height < 50 || bounds.Width < 120)
        {
            return;
        }
        CredentialStore.SaveBounds(bounds);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635999), new object[0]);
    }

    private void MainForm_SizeChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Logs off on the server and reports the server's response when logoff fails, then tears
    /// everything down. Process exit follows either way.
    /// </summary>
    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635828), new object[0]);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635799), new object[0]);
        string response = null;
        bool loggedOff = LicenseManager.VerifyServerResponse(_sDisplayName, out response);
        if (!loggedOff)
        {
            MessageBox.Show(StringResources.DecodeString(-1158635903) + response);
        }
        OnExternalAppClosed(this, new EventArgs());
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635858), new object[0]);
    }

    /// <summary>
    /// Stops the timer first so that no more polls start. Backfill shutdown runs synchronously, and
    /// the remaining components are told to dispose on their own threads. The method does not wait
    /// for them.
    /// </summary>
    protected void Shutdown()
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635704), new object[0]);
        if (_mainWindowTimer != null)
        {
            _mainWindowTimer.Stop();
            _mainWindowTimer.Dispose();
        }
        if (_backfillWorker != null)
        {
            _backfillWorker.Dispatch(UiLayer.Shutdown, -1, null, null);
        }
        if (_extraDataHandler != null)
        {
            _extraDataHandler.BeginDispatch(null, null, UiLayer.Dispose, -1, this, null);
        }
        if (_backgroundService != null)
        {
            _backgroundService.BeginDispatch(null, null, UiLayer.Dispose, -1, this, null);
        }
        if (_dataFeedManager != null)
        {
            _dataFeedManager.BeginDispatch(null, null, UiLayer.Dispose, -1, null, null);
        }
        if (_comboClient != null)
        {
            _comboClient.BeginDispatch(null, null, UiLayer.Dispose, -1, null, null);
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635655), new object[0]);
    }

    //Main window
    private void MainWindowTimer_Tick(object sender, EventArgs e)
    {
        // Ticks that arrive before LaunchComponents finishes, or after the window has been
        // deactivated, are logged and dropped.
        if (!_bIsMainWindowInitialized)
        {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635665), new object[0]);
            return;
        }

        if (!_bSynchronousTimer)
        {
            // Timer ticks go only to feeds whose Enabled flag is false. Those are the
            // WatchlistRefresher instances from LaunchComponents, which rely on this 1 s tick.
            if ((_eProvider & DataProvider.Yahoo) == DataProvider.Yahoo && _yahooClient != null && !LicenseManager.YahooEnabled)
            {
                _yahooClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.MCXDirect) == DataProvider.MCXDirect && _mcxClient != null && !LicenseManager.McxDirectEnabled)
            {
                _mcxClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.NCDEXDirect) == DataProvider.NCDEXDirect && _ncdexClient != null && !LicenseManager.NcdexDirectEnabled)
            {
                _ncdexClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.CurrencyDer) == DataProvider.CurrencyDer && _curDerClient != null && !LicenseManager.CurrencyDerEnabled)
            {
                _curDerClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.Equity) == DataProvider.Equity && _equityClient != null && !LicenseManager.EquityEnabled)
            {
                _equityClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.Forex) == DataProvider.Forex && _forexClient != null && !LicenseManager.ForexEnabled)
            {
                _forexClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.FnODirect) == DataProvider.FnODirect && _fnoClient != null && !LicenseManager.FnoDirectEnabled)
            {
                _fnoClient.BeginDispatch(null, null, UiLayer.Timer, -1, null, null);
            }
        }
        else
        {
            if ((_eProvider & DataProvider.Yahoo) == DataProvider.Yahoo && _yahooClient != null && !LicenseManager.YahooEnabled)
            {
                // In synchronous mode the Yahoo feed receives this window as sender; the other
                // feeds receive null.
                _yahooClient.Dispatch(UiLayer.Timer, -1, this, null);
            }
            if ((_eProvider & DataProvider.MCXDirect) == DataProvider.MCXDirect && _mcxClient != null && !LicenseManager.McxDirectEnabled)
            {
                _mcxClient.Dispatch(UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.NCDEXDirect) == DataProvider.NCDEXDirect && _ncdexClient != null && !LicenseManager.NcdexDirectEnabled)
            {
                _ncdexClient.Dispatch(UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.CurrencyDer) == DataProvider.CurrencyDer && _curDerClient != null && !LicenseManager.CurrencyDerEnabled)
            {
                _curDerClient.Dispatch(UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.Equity) == DataProvider.Equity && _equityClient != null && !LicenseManager.EquityEnabled)
            {
                _equityClient.Dispatch(UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.Forex) == DataProvider.Forex && _forexClient != null && !LicenseManager.ForexEnabled)
            {
                _forexClient.Dispatch(UiLayer.Timer, -1, null, null);
            }
            if ((_eProvider & DataProvider.FnODirect) == DataProvider.FnODirect && _fnoClient != null && !LicenseManager.FnoDirectEnabled)
            {
                _fnoClient.Dispatch(UiLayer.Timer, -1, null, null);
            }
        }
    }

    # endregion

    # region external app events

    /// <summary>
    /// Only logs the command twice and always returns null; no command is acted on here.
    /// </summary>
    public object RouteCommand(UiLayer command, BackfillFlags source, BackfillFlags target, int param, object sender, object data)
    {
        object rtv = null;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635774), new object[] { command });
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635720), new object[] { command });
        return rtv;
    }

    // UI events window receive command/notifications from external apps
    public object Dispatch(UiLayer command, int param, object sender, object data)
    {
        object rtv = null;
        TickerInfo ticker = null;

        if (_bIsMainWindowInitialized)
        {
            _requestCount++;
            switch (command)
            {
                case UiLayer.Backfill_Int:
                    _backfillWorker.Dispatch(command, param, sender, data);
                    break;
                // Expiry clears the gate, but this call still completes; later calls return null.
                case UiLayer.Backfill:
                    if (DateTime.Now > _expiryDate)
                    {
                        _validation = ValidationResult.Expired;
                        _bIsMainWindowInitialized = false;
                    }
                    // Every 600th backfill (600, 1200, ...) re-reads the cached license and
                    // overwrites the license fields.
                    if (_mainwindowupdatecount % 600 == 0 && _mainwindowupdatecount != 0)
                    {
                        _validation = LicenseManager.CheckLicenseCached(out _sAuthToken, out _expiryDate, out _sEmailAddress, out _sDisplayName, out _eProvider);
                    }
                    // The historical cache answers first, and its result (not the incoming data)
                    // is what gets fanned out to the other consumers and returned.
                    rtv = _historicalDataCache.Dispatch(UiLayer.Backfill, param, sender, data);
                    _mainwindowupdatecount++;

                    // Backfills from the channel session go to every other consumer but not back
                    // to the channel session. Backfills from the listed UI and import senders also
                    // reach the channel session. Any other sender type updates only the historical
                    // cache.
                    if (sender is ChannelSession)
                    {
                        if (_captureSession != null)
                        {
                            _captureSession.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_exportWriter != null)
                        {
                            _exportWriter.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_marketDataProcessor != null)
                        {
                            _marketDataProcessor.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_extraDataHandler != null)
                        {
                            _extraDataHandler.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_dataFeedManager != null)
                        {
                            _dataFeedManager.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                    }
                    if (sender is QuoteListForm || sender is WatchListForm || sender is QuoteFeedClient || sender is FolderWatcher
                        || sender is TickerListForm || sender is QuoteWatchForm || sender is ImportPanel || sender is MainForm
                        || sender is DocAquireImpl)
                    {
                        if (_captureSession != null)
                        {
                            _captureSession.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_channelSession != null)
                        {
                            _channelSession.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_exportWriter != null)
                        {
                            _exportWriter.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_marketDataProcessor != null)
                        {
                            _marketDataProcessor.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_extraDataHandler != null)
                        {
                            _extraDataHandler.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                        if (_dataFeedManager != null)
                        {
                            _dataFeedManager.Dispatch(UiLayer.Backfill, param, sender, rtv);
                        }
                    }
                    break;
                case UiLayer.BackfillDialog:
                    // Forwarded to the main panel; the dialog's own result is not returned.
                    _mainPanel.Dispatch(command, param, sender, data);
                    break;
                // Re-reads settings and brings the components in line with them. New components
                // are created and subscribed before the forwarding below, so a freshly created one
                // also receives this ConfigChange.
                case UiLayer.ConfigChange:
                    string sBackfillIntervalfolder = null;
                    sBackfillIntervalfolder = CredentialStore.LoadTextNine();
                    Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158635557), new object[] { sBackfillIntervalfolder });

                    // An export writer is created, and subscribed to ticks, once its folder exists.
                    // It is not removed here when the folder setting is cleared.
                    if (!string.IsNullOrEmpty(sBackfillIntervalfolder) && System.IO.Directory.Exists(sBackfillIntervalfolder) && _exportWriter == null)
                    {
                        _exportWriter = new DataFromFT();
                        _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_exportWriter, FeedDataType.Tick));
                    }
                    if (CredentialStore.LoadToggleEighteen() && _marketDataProcessor == null)
                    {
                        _marketDataProcessor = new MarketDataProcessor();
                        _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_marketDataProcessor, FeedDataType.Tick));
                    }
                    // Symbol map and file logging are reloaded before any component is notified,
                    // so components see the new settings.
                    SymbolLookup.LoadSymbolMap();
                    FileLogger.Configure();
                    if (_channelSession != null)
                    {
                        _channelSession.Dispatch(UiLayer.ConfigChange, -1, this, null);
                    }
                    if (_captureSession != null)
                    {
                        _captureSession.Dispatch(command, -1, this, null);
                    }
                    if (_extraDataHandler != null)
                    {
                        _extraDataHandler.Dispatch(command, -1, this, null);
                    }
                    if (_marketDataProcessor != null)
                    {
                        _marketDataProcessor.Dispatch(command, -1, this, null);
                    }
                    else if (CredentialStore.LoadToggleEighteen())
                    {
                        _marketDataProcessor = new MarketDataProcessor();
                        _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_marketDataProcessor, FeedDataType.Tick));
                    }
                    if (_marketDataFeed != null)
                    {
                        _marketDataFeed.Dispatch(command, -1, this, null);
                    }
                    if (_exportWriter != null)
                    {
                        _exportWriter.Dispatch(command, -1, this, null);
                    }
                    if (_mcxClient != null)
                    {
                        _mcxClient.Dispatch(command, -1, this, null);
                    }
                    if (_ncdexClient != null)
                    {
                        _ncdexClient.Dispatch(command, -1, this, null);
                    }
                    if (_curDerClient != null)
                    {
                        _curDerClient.Dispatch(command, -1, this, null);
                    }
                    if (_equityClient != null)
                    {
                        _equityClient.Dispatch(command, -1, this, null);
                    }
                    if (_forexClient != null)
                    {
                        _forexClient.Dispatch(command, -1, this, null);
                    }
                    if (_fnoClient != null)
                    {
                        _fnoClient.Dispatch(command, -1, this, null);
                    }
                    if (_yahooClient != null)
                    {
                        _yahooClient.Dispatch(command, -1, this, null);
                    }
                    _historicalDataCache.Dispatch(command, -1, this, null);

                    // DataFeedManager lives only while its toggle is on and its folder exists.
                    // When either condition goes away, it is disposed asynchronously and the field
                    // is reset to null, so the forwarding below skips it.
                    if (CredentialStore.LoadToggleTwelve() && System.IO.Directory.Exists(CredentialStore.LoadTextSeven()))
                    {
                        if (_dataFeedManager == null)
                        {
                            _dataFeedManager = new DataFeedManager();
                            _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_dataFeedManager, FeedDataType.Tick));
                        }
                    }
                    else if (_dataFeedManager != null)
                    {
                        _dataFeedManager.BeginDispatch(null, null, UiLayer.Dispose, -1, null, null);
                        _dataFeedManager = null;
                    }
                    if (_dataFeedManager != null)
                    {
                        _dataFeedManager.Dispatch(command, -1, this, null);
                    }
                    // Reapplies topmost and startup settings last, after every component has seen
                    // the change.
                    ApplyWindowSettings();
                    break;
                case UiLayer.DeleteTickWatch:
                    ticker = data as TickerInfo;
                    if (ticker != null)
                    {
                        // Deletes the ticker from the active group by exchange and description,
                        // and returns the store's result. The channel session is then told to
                        // reload its configuration.
                        rtv = XmlSettingsStore.RemoveEntry(_currentGroup, ticker.GetExchange(), ticker.GetDescription());
                        if (_channelSession != null)
                        {
                            _channelSession.Dispatch(UiLayer.ConfigChange, -1, this, null);
                        }
                    }
                    break;
                case UiLayer.GetWatchlist:
                    rtv = GetWatchlist(sender, data);
                    break;
                case UiLayer.GetHistory:
                    rtv = _historicalDataCache.Dispatch(command, -1, sender, data);
                    break;
                case UiLayer.SymbolMapping:
                    ShowSymbolMapping(data);
                    break;
                case UiLayer.WatchlistChanged:
                    if (_channelSession != null)
                    {
                        _channelSession.Dispatch(UiLayer.WatchlistChanged, -1, sender, data);
                    }
                    if (_comboClient != null)
                    {
                        _comboClient.Dispatch(UiLayer.WatchlistChanged, -1, sender, data);
                    }
                    break;
                case UiLayer.StatusBarUpdate:
                    this.DisplayOnConsole(sender, data);
                    break;
                case UiLayer.ConsoleLog:
                    this.DisplayOnConsole(sender, data);
                    break;
                case UiLayer.Close:
                    OnExternalAppClosed(null, null);
                    break;
                // With a Valid license the scan result is forwarded. Otherwise results with more
                // than two entries are dropped, and a license re-check is triggered when the
                // result is None; results of two or fewer are still forwarded. For example, three
                // results under an Invalid license are discarded.
                case UiLayer.WatchlistRefresh:
                    ScanResult scan = data as ScanResult;
                    if (_validation == ValidationResult.Valid)
                    {
                        _quoteCache.Dispatch(command, -1, sender, data);
                    }
                    else if (scan.GetResults().Count > 2)
                    {
                        if (_validation == ValidationResult.None)
                        {
                            _validation = LicenseManager.CheckLicenseCached(out _sAuthToken, out _expiryDate, out _sEmailAddress, out _sDisplayName, out _eProvider);
                        }
                    }
                    else
                    {
                        _quoteCache.Dispatch(command, -1, sender, data);
                    }
                    break;
                case UiLayer.GetMainWindow:
                    rtv = this;
                    break;
                case UiLayer.GetUIResource:
                    rtv = ilSideBarIcons;
                    break;
                case UiLayer.AutoImport:
                    // The ticker-files folder is scanned on the thread pool; each file found is
                    // queued as a backfill sent by the watcher.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DirectoryScanner.ScanAndQueueFiles), new FolderWatcher());
                    break;
                // Only a two-element array of message and caption is shown; any other shape is
                // ignored.
                case UiLayer.DisplayMainWindowMsg:
                    object[] objs = data as object[];
                    if (objs != null && objs.Length == 2)
                    {
                        string message = objs[0] as string;
                        string caption = objs[1] as string;
                        DisplayMessage(message, caption);
                    }
                    break;
                case UiLayer.SubscribeWatch:
                case UiLayer.UnsubscribeWatch:
                    _quoteCache.Dispatch(command, param, sender, data);
                    break;
                case UiLayer.GetTickerList:
                    rtv = _mainPanel.Dispatch(command, param, sender, data);
                    break;
                case UiLayer.Refresh:
                    if (param == 1)
                    {
                        break;
                    }
                    break;
                // Same snapshot as the About box, plus the retry count. btnRegister_Click reads it
                // for product 66.
                case UiLayer.GetRegistrationInfo:
                    AccountInfo info = new AccountInfo();
                    info.SetEmailAddress(_sEmailAddress);
                    info.SetProvider(_eProvider);
                    info.SetDisplayName(_sDisplayName);
                    info.SetAuthToken(_sAuthToken);
                    info.SetLastChecked(_expiryDate);
                    info.SetRetryCount(_iRetryCount);
                    info.SetIsEnabled(_validation == ValidationResult.Valid);
                    rtv = info;
                    break;
                // Picks the market client by filter. When the client does not exist, or the filter
                // matches none of these cases, the reply stays null. Both combo filters go to the
                // single combo client.
                case UiLayer.GetAvailableSymbolList:
                    switch ((SymbolFilter)param)
                    {
                        case SymbolFilter.McxDirect:
                            if (_mcxClient != null)
                            {
                                rtv = _mcxClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.FnoDirect:
                            if (_fnoClient != null)
                            {
                                rtv = _fnoClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.NcdexDirect:
                            if (_ncdexClient != null)
                            {
                                rtv = _ncdexClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.CurrencyDer:
                            if (_curDerClient != null)
                            {
                                rtv = _curDerClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.Equity:
                            if (_equityClient != null)
                            {
                                rtv = _equityClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.Forex:
                            if (_forexClient != null)
                            {
                                rtv = _forexClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.Yahoo:
                            if (_yahooClient != null)
                            {
                                rtv = _yahooClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                        case SymbolFilter.Combo:
                        case SymbolFilter.ComboType2:
                            if (_comboClient != null)
                            {
                                rtv = _comboClient.Dispatch(UiLayer.GetAvailableSymbolList, param, sender, data);
                            }
                            break;
                    }
                    break;
                case UiLayer.NinjaTraderCommand:
                    if (_marketDataProcessor != null)
                    {
                        rtv = _marketDataProcessor.Dispatch(command, param, sender, data);
                    }
                    break;
                case UiLayer.GetNSESymbols:
                    // A new handler is created for each request, and the reply is returned to the
                    // caller.
                    QuoteRequestHandler quoteRequest = new QuoteRequestHandler();
                    rtv = quoteRequest.Dispatch(command, -1, null, data);
                    break;
                case UiLayer.DoYahooLogin:
                    ShowYahooLogin();
                    break;
                case UiLayer.LogOff:
                    string response1 = null;
                    // A successful logoff shows a notice, clears the gate and the license state,
                    // and exits the whole process. A failed one shows the server's response and
                    // leaves the window running.
                    if (LicenseManager.VerifyServerResponse(_sDisplayName, out response1))
                    {
                        MessageBox.Show(StringResources.DecodeString(-1158635525), StringResources.DecodeString(-1158623917));
                        _bIsMainWindowInitialized = false;
                        _validation = ValidationResult.Invalid;
                        OnExternalAppClosed(this, new EventArgs());
                    }
                    else
                    {
                        MessageBox.Show(StringResources.DecodeString(-1158635540) + response1, StringResources.DecodeString(-1158658861));
                    }
                    break;
                case UiLayer.Disable:
                    DisableTarget target = (DisableTarget)param;
                    // The capture session is unsubscribed from the quote cache before being
                    // disposed, and the field is nulled so later Backfill and ConfigChange calls
                    // skip it.
                    if (target == DisableTarget.Capture)
                    {
                        _quoteCache.Dispatch(UiLayer.UnsubscribeWatch, -1, null, new ItemPair((AppController)_captureSession, FeedDataType.Tick));
                        _captureSession.Dispatch(UiLayer.Dispose, -1, null, null);
                        _captureSession = null;
                    }
                    break;
                case UiLayer.GetPluginDbList:
                    if (_channelSession != null)
                    {
                        rtv = _channelSession.Dispatch(command, param, sender, data);
                    }
                    break;
            }

            // On the 61st call after each reset, while Valid, the counter resets. If the last
            // check is older than the interval, ExpireCheckThread is queued. For example, with a
            // 60-minute interval and a last check at 10:00, a call at 11:01 queues a check and
            // then blocks the calling thread for one second.
            _iCallCount++;
            if (_iCallCount > 60 && _validation == ValidationResult.Valid)
            {
                _iCallCount = 0;
                if (_dtLastVerified.AddMinutes(_iVerificationTime) < DateTime.Now)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ExpireCheckThread));
                    Thread.Sleep(1000);
                }
            }

            // Checked on every handled call. Once the contract end passes, a non-lifetime license
            // expires, a notice is shown and the program exits.
            if (DateTime.Now > _dtContractTime && _validation == ValidationResult.Valid
                && (_eProvider & DataProvider.LifeTimePackage) != DataProvider.LifeTimePackage)
            {
                _validation = ValidationResult.Expired;
                _bIsMainWindowInitialized = false;
                MessageBox.Show(StringResources.DecodeString(-1158635644), StringResources.DecodeString(-1158643628));
                OnExternalAppClosed(this, new EventArgs());
            }
        }
        return rtv;
    }

    /// <summary>
    /// Marshals to the UI thread with a synchronous Invoke so the message box is owned by this
    /// window.
    /// </summary>
    private void DisplayMessage(string message, string caption)
    {
        if (this.InvokeRequired)
        {
            StringPairHandler handler = new StringPairHandler(this.DisplayMessage);
            object[] objArray = new object[2];
            objArray[0] = message;
            objArray[1] = caption;
            this.Invoke(handler, objArray);
            return;
        }
        MessageBox.Show(this, message, caption);
    }

    //Licence re-validation
    private void ExpireCheckThread(object state)
    {
        try
        {
            lock (this)
            {
                if (_dtLastVerified.AddMinutes(_iVerificationTime) < DateTime.Now)
                {
                    ValidationResult result = LicenseManager.CheckLicenseCached(out _sAuthToken, out _expiryDate, out _sEmailAddress, out _sDisplayName, out _eProvider);
                    if (result == ValidationResult.Valid)
                    {
                        // Both outcomes stamp the check time, so the next attempt waits for the
                        // (possibly shortened) interval.
                        _dtLastVerified = DateTime.Now;
                        _iVerifyFailures = 0;
                        _iVerificationTime = 60;
                    }
                    else
                    {
                        _dtLastVerified = DateTime.Now;
                        _iVerifyFailures++;
                        if (_iVerifyFailures == 1)
                        {
                            _iVerificationTime = 6;
                        }
                        else if (_iVerifyFailures == 2)
                        {
                            _iVerificationTime = 3;
                        }
                        else
                        {
                            _validation = result;
                            _bIsMainWindowInitialized = false;
                            MessageBox.Show(StringResources.DecodeString(-1158635644), StringResources.DecodeString(-1158643628));
                            OnExternalAppClosed(this, new EventArgs());
                        }
                    }
                }
            }
        }
        catch
        {
            MessageBox.Show(StringResources.DecodeString(-1158635644), StringResources.DecodeString(-1158643628));
            OnExternalAppClosed(this, new EventArgs());
        }
    }

    /// <summary>
    /// Returns immediately with a pending result. The command is processed later on a thread pool
    /// thread through the same Dispatch switch.
    /// </summary>
    public AsyncCallResult BeginDispatch(AsyncCallback callback, object state, UiLayer command, int param, object sender, object data)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643635), new object[] { command });
        AsyncCallResult result = new AsyncCallResult(callback, state, command, param, sender, data);
        ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessAsyncCall), result);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643692), new object[] { command });
        return result;
    }

    /// <summary>
    /// Complete runs in finally, so anyone waiting on the result is released even when Dispatch
    /// throws. The exception itself is not caught here.
    /// </summary>
    private void ProcessAsyncCall(object state)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643678), new object[0]);
        AsyncCallResult result = state as AsyncCallResult;
        try
        {
            result.SetResult(Dispatch(result.GetCommand(), result.GetParameter(), result.GetSender(), result.GetData()));
        }
        finally
        {
            result.Complete();
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643496), new object[0]);
    }

    /// <summary>
    /// Asks each existing market client, in a fixed order, for its watchlist and merges the
    /// replies. Duplicates are detected by upper-cased exchange, so the first client to report an
    /// exchange wins. For example, "nifty" from the MCX client and "NIFTY" from the FnO client
    /// yield only the MCX entry. Non-list replies are skipped.
    /// </summary>
    private List<TickerInfo> GetWatchlist(object sender, object data)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643467), new object[0]);
        List<TickerInfo> watchlist = new List<TickerInfo>();
        Hashtable seen = new Hashtable();
        List<TickerInfo> tickers = null;
        object reply = null;
        AppController[] providers = { _mcxClient, _fnoClient, _equityClient, _forexClient, _ncdexClient, _curDerClient, _yahooClient, _comboClient };
        foreach (AppController provider in providers)
        {
            if (provider != null)
            {
                reply = provider.Dispatch(UiLayer.GetWatchlist, -1, sender, data);
                tickers = reply as List<TickerInfo>;
                if (tickers != null)
                {
                    foreach (TickerInfo ticker in tickers)
                    {
                        if (!seen.ContainsKey(ticker.GetExchange().ToUpper()))
                        {
                            seen.Add(ticker.GetExchange().ToUpper(), ticker);
                            watchlist.Add(ticker);
                        }
                    }
                }
            }
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643559), new object[0]);
        seen.Clear();
        return watchlist;
    }

    # endregion

    # region init handlers

    //if the local PC and the server time is different
    private bool CheckLocalTime()
    {
        DateTime serverTime;
        DateTime localPCTimeInUTC;
        DateTime requestStart;
        DateTime requestEnd;
        bool rtv = false;
        MessageBus.Send(StringResources.DecodeString(-1158643524));
        requestStart = DateTime.Now;
        rtv = PathProvider.TryGetServerTime(out serverTime);
        if (!rtv)
        {
            rtv = PathProvider.TryGetServerTimeFallback(out serverTime);
            if (!rtv)
            {
                return rtv;
            }
        }
        requestEnd = DateTime.Now;
        TimeSpan elapsed = requestEnd - requestStart;
        // Half the request's round trip is added to both the server time and the local start time,
        // so both refer to roughly the same moment. A 2-second request shifts each by 1 second.
        serverTime = serverTime.AddSeconds(elapsed.TotalSeconds / 2);
        requestStart = requestStart.AddSeconds(elapsed.TotalSeconds / 2);
        localPCTimeInUTC = requestStart.ToUniversalTime();

        // Local UTC more than 60 minutes from server time shows the mismatch details, logs them,
        // tears down and exits the application.
        if (localPCTimeInUTC < serverTime.AddSeconds(-60 * 60) //one hour fallback
            || localPCTimeInUTC > serverTime.AddSeconds(60 * 60))
        {
            // Shifts only the server time shown in the message; the comparison above has already
            // been made.
            serverTime = serverTime.AddMinutes(330);
            DateTime localNow = DateTime.Now;
            DateTime localNowUtc = localNow.ToUniversalTime();
            // Local offset from UTC. A prefix is added when local time is ahead, and both dates
            // and times are formatted into the message.
            TimeSpan ts = localNow - localNowUtc;
            string sTimeDifference = string.Format(StringResources.DecodeString(-1158643366),
                localNow > localNowUtc ? StringResources.DecodeString(-1158663210) : string.Empty, ts.ToString());
            string sText = string.Format(StringResources.DecodeString(-1158643384), StringResources.DecodeString(-1158643256), sTimeDifference,
                serverTime.ToShortDateString(), requestStart.ToShortDateString(), serverTime.ToLongTimeString(), requestStart.ToLongTimeString());

            MessageBox.Show(sText, StringResources.DecodeString(-1158643229));
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158643297), new object[] { sText });

            OnExternalAppClosed(null, null);
            Application.Exit();
        }
        else
        {
            // A gap between 30 and 60 minutes only warns and continues. For example, 45 minutes
            // off warns, while 61 minutes off exits.
            if (localPCTimeInUTC < serverTime.AddSeconds(-30 * 60)
                || localPCTimeInUTC > serverTime.AddSeconds(30 * 60))
            {
                MessageBox.Show(StringResources.DecodeString(-1158643271), StringResources.DecodeString(-1158643229));
            }
            rtv = true;
        }
        return rtv;
    }

    //Initialize license settings
    private bool InitializeLicense()
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158643123), new object[0]);
        bool rtv = true;
        LicenseManager.InitializeLookupTables();
        MessageBus.Send(StringResources.DecodeString(-1158643091));
        _validation = LicenseManager.CheckLicense(out _sAuthToken, out _expiryDate, out _sEmailAddress, out _sDisplayName, out _eProvider, out _iRetryCount);

        DateTime now = DateTime.Now;
        DateTime today = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day);
        // Compares the date only, so the contract's last day still counts as valid. A lifetime
        // package skips this check.
        if (today > _dtContractTime && (_eProvider & DataProvider.LifeTimePackage) != DataProvider.LifeTimePackage)
        {
            _validation = ValidationResult.Expired;
            rtv = false;
        }

        // Every gated button is turned off first, so only the Valid branch below turns any of them
        // back on.
        btnEquity.Enabled = false;
        btnForex.Enabled = false;
        btnMCXDirect.Enabled = false;
        btnFnODirect.Enabled = false;
        btnNCDEXDirect.Enabled = false;
        btnCurDer.Enabled = false;
        btnBackfill.Enabled = false;
        btnEod.Enabled = false;

        switch (_validation)
        {
            case ValidationResult.Invalid:
                if (LicenseManager.IsSpecialProduct())
                {
                    MessageBox.Show(StringResources.DecodeString(-1158643193), StringResources.DecodeString(-1158643051), MessageBoxButtons.OK);
                }
                else
                {
                    FeedbackForm feedback = new FeedbackForm(_sEmailAddress);
                    feedback.ShowDialog();
                }
                rtv = false;
                break;
            case ValidationResult.Expired:
                if (LicenseManager.IsSpecialProduct())
                {
                    MessageBox.Show(StringResources.DecodeString(-1158643193), StringResources.DecodeString(-1158643051), MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(StringResources.DecodeString(-1158643060));
                }
                rtv = false;
                break;
            case ValidationResult.Valid:
                // Integer arithmetic: -1 × 60 / 2 = -30, so the last check is backdated 30
                // minutes. The first periodic re-check therefore falls due about 30 minutes after
                // startup.
                _dtLastVerified = DateTime.Now.AddMinutes(-1 * _iVerificationTime / 2);
                if ((_eProvider & DataProvider.Yahoo) == DataProvider.Yahoo)
                {
                    btnWO.Enabled = true;
                }
                if ((_eProvider & DataProvider.MCXDirect) == DataProvider.MCXDirect)
                {
                    btnMCXDirect.Enabled = true;
                }
                if ((_eProvider & DataProvider.FnODirect) == DataProvider.FnODirect)
                {
                    btnFnODirect.Enabled = true;
                }
                if ((_eProvider & DataProvider.NCDEXDirect) == DataProvider.NCDEXDirect)
                {
                    btnNCDEXDirect.Enabled = true;
                }
                if ((_eProvider & DataProvider.CurrencyDer) == DataProvider.CurrencyDer)
                {
                    btnCurDer.Enabled = true;
                }
                if ((_eProvider & DataProvider.Equity) == DataProvider.Equity)
                {
                    btnEquity.Enabled = true;
                }
                if ((_eProvider & DataProvider.Forex) == DataProvider.Forex)
                {
                    btnForex.Enabled = true;
                }
                // When the product code is listed as true in the valid-code table, EOD needs the
                // EOD provider flag. Products not listed, or listed as false, get EOD
                // unconditionally.
                if (LicenseManager.ValidProductCodes != null && LicenseManager.ValidProductCodes.ContainsKey(LicenseManager.ProductCode)
                    && LicenseManager.ValidProductCodes[LicenseManager.ProductCode])
                {
                    if ((_eProvider & DataProvider.EOD) == DataProvider.EOD)
                    {
                        btnEod.Enabled = true;
                    }
                    else
                    {
                        btnEod.Enabled = false;
                    }
                }
                else
                {
                    btnEod.Enabled = true;
                }
                btnBackfill.Enabled = true;
                break;
            // Any result other than Invalid, Expired or Valid shows a message, tears down, waits
            // nine seconds and exits.
            default:
                MessageBus.Send(StringResources.DecodeString(-1158613966));
                OnExternalAppClosed(null, null);
                rtv = false;
                Thread.Sleep(9000);
                Application.Exit();
                break;
        }

        // Within seven days of expiry, a renewal dialog is shown modally and the title gains the
        // expiry date.
        if (_validation == ValidationResult.Valid && _expiryDate.AddDays(-7) < DateTime.Now)
        {
            DateNoticeForm _frmRenew = new DateNoticeForm(_expiryDate, _sEmailAddress, _sAuthToken);
            _frmRenew.ShowDialog();
            string windowText;
            windowText = null;
            windowText = LicenseManager.GetProductName() + StringResources.DecodeString(-1158642864) + _expiryDate.ToShortDateString();
            this.Text = windowText;
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642870), new object[0]);
        return rtv;
    }

    //Show licence window
    private void ShowLicenceReminder(object obj)
    {
        if ((_eProvider & DataProvider.LifeTimePackage) != DataProvider.LifeTimePackage)
        {
            if (DateTime.Now.AddDays(21) > _dtContractTime)
            {
                MessageBox.Show(StringResources.DecodeString(-1158642839), StringResources.DecodeString(-1158642729));
            }

            if (UpdateChecker.CheckForUpdate(this))
            {
                OnExternalAppClosed(this, new EventArgs());
            }
        }
    }

    //Intialize the submodules after a successful licence check
    private void LaunchComponents(object arg)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642751), new object[0]);
        _historicalDataCache = new HistoricalDataCache();
        List<string> groups = XmlSettingsStore.ListNames();
        // A missing or empty group list creates a default group with one entry and makes it
        // current. Otherwise the saved current name is used, falling back to (and saving) the
        // first group when none is saved.
        if (groups == null || groups.Count == 0)
        {
            XmlSettingsStore.CreateGroup(StringResources.DecodeString(-1158642740));
            _currentGroup = XmlSettingsStore.WriteCurrentName(StringResources.DecodeString(-1158642740));
            XmlSettingsStore.AddEntry(StringResources.DecodeString(-1158642740), StringResources.DecodeString(-1158642690), StringResources.DecodeString(-1158654710));
        }
        else
        {
            _currentGroup = XmlSettingsStore.ReadCurrentName();
            if (string.IsNullOrEmpty(_currentGroup))
            {
                _currentGroup = groups[0];
                XmlSettingsStore.WriteCurrentName(_currentGroup);
            }
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642709), new object[0]);

        _savedText = CredentialStore.LoadTextTwo();
        _backfillWorker = new BackfillWorker();

        string folder = CredentialStore.LoadTextEight();
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642794), new object[] { folder });
        if (!string.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder))
        {
            _marketDataFeed = new MarketDataFeed();
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642802), new object[0]);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642759), new object[0]);

        _quoteCache = new QuoteCache();
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642780), new object[0]);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642601), new object[0]);

        _captureSession = new CaptureSession();
        if (CredentialStore.LoadToggleTwelve() && System.IO.Directory.Exists(CredentialStore.LoadTextSeven()))
        {
            _dataFeedManager = new DataFeedManager();
        }

        folder = CredentialStore.LoadTextNine();
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642622), new object[] { folder });
        if (!string.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder))
        {
            _exportWriter = new DataFromFT();
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642588), new object[0]);

        if (CredentialStore.LoadToggleEighteen())
        {
            _marketDataProcessor = new MarketDataProcessor();
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642666), new object[0]);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642688), new object[0]);

        // Futures products need the Combo flag and index products need ComboType2. Without the
        // flag a message is shown and no combo client is created, so the watchlist and symbol
        // requests that use it return nothing.
        if (LicenseManager.IsFuturesProduct())
        {
            if ((_eProvider & DataProvider.Combo) == DataProvider.Combo)
            {
                _comboClient = new QuoteFeedClient(DataProvider.Combo);
            }
            else
            {
                MessageBox.Show(StringResources.DecodeString(-1158642638), StringResources.DecodeString(-1158642487));
            }
        }
        else if (LicenseManager.IsIndexProduct())
        {
            if ((_eProvider & DataProvider.ComboType2) == DataProvider.ComboType2)
            {
                _comboClient = new QuoteFeedClient(DataProvider.ComboType2);
            }
            else
            {
                MessageBox.Show(StringResources.DecodeString(-1158642435), StringResources.DecodeString(-1158642487));
            }
        }
        else
        {
            // For each licensed market, a QuoteFeedClient is used when the Enabled flag is set,
            // and otherwise a WatchlistRefresher, which the main timer drives.
            if ((_eProvider & DataProvider.MCXDirect) == DataProvider.MCXDirect)
            {
                if (LicenseManager.McxDirectEnabled)
                {
                    _mcxClient = new QuoteFeedClient(DataProvider.MCXDirect);
                }
                else
                {
                    _mcxClient = new WatchlistRefresher(DataProvider.MCXDirect);
                }
            }
            if ((_eProvider & DataProvider.NCDEXDirect) == DataProvider.NCDEXDirect)
            {
                if (LicenseManager.NcdexDirectEnabled)
                {
                    _ncdexClient = new QuoteFeedClient(DataProvider.NCDEXDirect);
                }
                else
                {
                    _ncdexClient = new WatchlistRefresher(DataProvider.NCDEXDirect);
                }
            }
            if ((_eProvider & DataProvider.CurrencyDer) == DataProvider.CurrencyDer)
            {
                if (LicenseManager.CurrencyDerEnabled)
                {
                    _curDerClient = new QuoteFeedClient(DataProvider.CurrencyDer);
                }
                else
                {
                    _curDerClient = new WatchlistRefresher(DataProvider.CurrencyDer);
                }
            }
            if ((_eProvider & DataProvider.Equity) == DataProvider.Equity)
            {
                if (LicenseManager.EquityEnabled)
                {
                    _equityClient = new QuoteFeedClient(DataProvider.Equity);
                }
                else
                {
                    _equityClient = new WatchlistRefresher(DataProvider.Equity);
                }
            }
            if ((_eProvider & DataProvider.Forex) == DataProvider.Forex)
            {
                if (LicenseManager.ForexEnabled)
                {
                    _forexClient = new QuoteFeedClient(DataProvider.Forex);
                }
                else
                {
                    _forexClient = new WatchlistRefresher(DataProvider.Forex);
                }
            }
            if ((_eProvider & DataProvider.FnODirect) == DataProvider.FnODirect)
            {
                if (LicenseManager.FnoDirectEnabled)
                {
                    _fnoClient = new QuoteFeedClient(DataProvider.FnODirect);
                }
                else
                {
                    _fnoClient = new WatchlistRefresher(DataProvider.FnODirect);
                }
            }
            if ((_eProvider & DataProvider.Yahoo) == DataProvider.Yahoo)
            {
                if (LicenseManager.YahooEnabled)
                {
                    _yahooClient = new QuoteFeedClient(DataProvider.Yahoo);
                }
                else
                {
                    _yahooClient = new WatchlistRefresher(DataProvider.Yahoo);
                }
            }
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642501), new object[0]);

        // The extra handler is created only in the default state and when its toggle is on.
        if (CredentialStore.IsStateDefault() && CredentialStore.LoadToggleTwenty())
        {
            _extraDataHandler = new DocAquireImpl();
        }

        // The main panel fills the upper pane of the split container, where the hidden measuring
        // button also sits.
        _mainPanel = new MainPanel();
        _mainPanel.Dock = DockStyle.Fill;
        splitContainer1.Panel1.Controls.Add(_mainPanel);
        PathProvider.CompleteInitialization();
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642523), new object[0]);

        // Subscription data types differ: the main panel, capture session and optional writers
        // receive ticks, the historical cache receives last candlesticks, and the market data feed
        // receives candlestick ticks.
        _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_mainPanel, FeedDataType.Tick));
        _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_historicalDataCache, FeedDataType.CandleStickLast));
        _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_captureSession, FeedDataType.Tick));
        if (_exportWriter != null)
        {
            _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_exportWriter, FeedDataType.Tick));
        }
        if (_marketDataProcessor != null)
        {
            _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_marketDataProcessor, FeedDataType.Tick));
        }
        if (_marketDataFeed != null)
        {
            _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_marketDataFeed, FeedDataType.CandleStickTick));
        }
        if (_extraDataHandler != null)
        {
            _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_extraDataHandler, FeedDataType.Tick));
        }
        if (_dataFeedManager != null)
        {
            _quoteCache.Dispatch(UiLayer.SubscribeWatch, -1, null, new ItemPair((AppController)_dataFeedManager, FeedDataType.Tick));
        }

        ApplyWindowSettings();
        _bIsMainWindowInitialized = true;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642345), new object[0]);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642367), new object[0]);
        FileLogger.Configure();
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642317), new object[0]);
    }

    //Console
    private void DisplayOnConsole(object sender, object message)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642335), new object[0]);
        if (this.InvokeRequired)
        {
            AppendLogDelegate appendLog = new AppendLogDelegate(DisplayOnConsole);
            object[] objArray = new object[2];
            objArray[0] = sender;
            objArray[1] = message;
            this.Invoke(appendLog, objArray);
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642432), new object[0]);
            return;
        }
        AppendConsoleText(message);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642432), new object[0]);
    }

    private void AppendConsoleText(object message)
    {
        // Non-string messages are ignored. When the console already holds over 50000 characters it
        // is cleared before appending. A line terminator is added unless the text already ends
        // with one.
        string text = message as string;
        if (text == null)
        {
            return;
        }
        if (rtbMainWindowConsole.Text.Length > 50000)
        {
            rtbMainWindowConsole.Clear();
        }
        if (text.EndsWith(StringResources.DecodeString(-1158652114)))
        {
            rtbMainWindowConsole.AppendText(text);
            return;
        }
        rtbMainWindowConsole.AppendText(text + StringResources.DecodeString(-1158652114));
    }

    /// <summary>
    /// Applies the topmost preference from settings, and the startup preference when its toggle is
    /// on. Runs at launch and after every ConfigChange.
    /// </summary>
    private void ApplyWindowSettings()
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642394), new object[0]);
        if (CredentialStore.LoadToggleFive())
        {
            this.TopLevel = true;
            this.TopMost = true;
        }
        else
        {
            this.TopMost = false;
        }
        CredentialStore.LoadToggleFour();
        if (CredentialStore.LoadToggleOne())
        {
            PathProvider.ApplyStartupSetting();
        }
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642211), new object[0]);
    }

    /// <summary>
    /// Final teardown. Off the UI thread it shuts down components and asks the application to exit.
    /// On the UI thread it also detaches the closing handler so the logoff is not repeated, closes
    /// the form and ends the process with Environment.Exit, so the last log line there is never
    /// reached.
    /// </summary>
    private void OnExternalAppClosed(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642258), new object[0]);
        if (this.InvokeRequired)
        {
            Shutdown();
            Application.Exit();
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642061), new object[0]);
            return;
        }
        Shutdown();
        this.FormClosing -= new FormClosingEventHandler(this.MainForm_FormClosing);
        this.Close();
        Environment.Exit(0);
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158642061), new object[0]);
    }

    # endregion

    private delegate void ObjectDelegate(object arg);
    /// <summary>
    /// Signature DisplayOnConsole uses to re-invoke itself on the UI thread.
    /// </summary>
    private delegate void AppendLogDelegate(object sender, object message);
    /// <summary>
    /// Signature ShowYahooLogin uses to re-invoke itself on the UI thread.
    /// </summary>
    private delegate void VoidDelegate();
}
