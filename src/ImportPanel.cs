/*
 * Provides a tabbed panel for choosing ticker directories and paths, listing ticker files in
 * checkable grids and sending the checked tickers off as backfill or subscription requests. The
 * constructor fills three text boxes from stored settings and builds the grids with
 * GetTickerFiles. Any edit to those boxes sets the reSaveForm flag and notifies the main
 * controller, and a later ReloadRes or RefreshResources request through Dispatch writes the boxes
 * back to storage once. The equity send reads each checked ticker's file line by line, converts
 * the lines to SecurityRecord objects and hands them to the message bus, while the futures send
 * routes only the ticker names. Both grids rely on column 0 holding the check box and column 1 the
 * ticker name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Derives from ClientFormBase and answers its requests through the Dispatch override; all work
/// shown here, including reading the equity tick files, runs in the event handlers on the UI
/// thread.
/// </summary>
internal sealed class ImportPanel : ClientFormBase
{
    private IContainer components;
    private TabControl tabCntrlBackfill;
    private TabPage tPageEquity;
    private TabPage tPageFuture;
    private Panel tableLayoutPanelFuturesButtons;
    private Panel panelFutureGrid;
    private Panel panelEquityGrid;
    private Panel tableLayoutPanelEquitiesButtons;
    private DataGridView dataGridEquityTickers;
    private Button btnEquitiesShowHideTickers;
    private DataGridView dataGridFutureTickers;
    private Button btnFuturesShowHideTickers;
    private TabPage tPageManage;
    private Button btnSelectTickerPath;
    private TextBox tBoxFileTickersPath;
    private GroupBox groupBox2;
    private GroupBox groupBox3;
    private Label label3;
    private Label label20;
    private Label label2;
    private DataGridViewCheckBoxColumn checkBoxSelectEquity;
    private DataGridViewTextBoxColumn txtBoxEquityTicker;
    private DataGridViewCheckBoxColumn checkBoxSelectFuture;
    private DataGridViewTextBoxColumn txtBoxFutureTicker;
    private Button btnSelectEquitiesOneMinUpdates;
    private Button btnFuturesSelectAllOrClearAll;
    private TabPage tabPage8;
    private GroupBox groupBox;
    private Label lblDirTickers;
    private TextBox tBoxDirTickers;
    private Button btnTickersDirOpenDlg;
    private Button FtpReadButton;
    private TextBox tBoxFtpDownloadDir;
    private Button btnFtpDownloadDirDlg;
    private Button btnSelectDownloadDir;
    private Button btnFindOneMoreBackfill;
    private Label lblInfo;
    /// <summary>
    /// Main controller; every edit to a path box is reported to it through its Dispatch with
    /// ModifyResources.
    /// </summary>
    private AppController lordatiaMain;
    /// <summary>
    /// Dirty flag: set by any path box edit, cleared when ValidateBackfillSettings saves the boxes
    /// and at the end of the constructor.
    /// </summary>
    private bool reSaveForm;
    private bool removeBackfillFiles;

    internal ImportPanel(AppController mainFormObj)
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158602516));

        // Must be set before InitializeComponent, because the TextChanged handlers wired there
        // call Dispatch on this field and the Text assignments below fire them.
        this.lordatiaMain = mainFormObj;

        InitializeComponent();

        string tickerDir = CacheItemStore.GetActiveName();
        // When no active name is stored, InstallPathResolver.Initialize runs once and the name is
        // read again; it may still be empty, in which case GetTickerFiles drops the equity tab.
        if (String.IsNullOrEmpty(tickerDir))
        {
            InstallPathResolver.Initialize();
            tickerDir = CacheItemStore.GetActiveName();
        }
        string directory = CredentialStore.LoadTextTen();

        tBoxDirTickers.Text = tickerDir;
        tBoxFtpDownloadDir.Text = directory;

        string path = CredentialStore.LoadTextEleven();
        // An empty stored path is replaced by the default tickers folder, which is saved at once
        // so the next load finds it.
        if (String.IsNullOrEmpty(path))
        {
            path = PathProvider.GetTickersFolder();
            CredentialStore.SaveTextEleven(path);
        }
        tBoxFileTickersPath.Text = path;

        GetTickerFiles();

        // The Text assignments above raised TextChanged and set the dirty flag; clearing it here
        // keeps the values just loaded from being saved back as if the user had edited them.
        this.reSaveForm = false;

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158602623));
        return;
    }




    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }




    /// <summary>
    /// Builds four tab pages: equity and futures grids, each with a bottom button strip, a page
    /// holding the ticker directory box, and tabPage8 holding the download directory and ticker
    /// file path. Each grid gets the check box as column 0 and the ticker as column 1, which the
    /// handlers index by number. TextChanged handlers are attached here, so later Text assignments
    /// in the constructor already trigger them.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabCntrlBackfill = new System.Windows.Forms.TabControl();
        this.tPageEquity = new System.Windows.Forms.TabPage();
        this.panelEquityGrid = new System.Windows.Forms.Panel();
        this.dataGridEquityTickers = new System.Windows.Forms.DataGridView();
        this.checkBoxSelectEquity = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.txtBoxEquityTicker = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.tableLayoutPanelEquitiesButtons = new System.Windows.Forms.Panel();
        this.lblInfo = new System.Windows.Forms.Label();
        this.btnSelectEquitiesOneMinUpdates = new System.Windows.Forms.Button();
        this.btnEquitiesShowHideTickers = new System.Windows.Forms.Button();
        this.tPageFuture = new System.Windows.Forms.TabPage();
        this.panelFutureGrid = new System.Windows.Forms.Panel();
        this.dataGridFutureTickers = new System.Windows.Forms.DataGridView();
        this.checkBoxSelectFuture = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.txtBoxFutureTicker = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.tableLayoutPanelFuturesButtons = new System.Windows.Forms.Panel();
        this.label20 = new System.Windows.Forms.Label();
        this.btnFuturesSelectAllOrClearAll = new System.Windows.Forms.Button();
        this.btnFuturesShowHideTickers = new System.Windows.Forms.Button();
        this.tPageManage = new System.Windows.Forms.TabPage();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.label3 = new System.Windows.Forms.Label();
        this.tBoxDirTickers = new System.Windows.Forms.TextBox();
        this.btnTickersDirOpenDlg = new System.Windows.Forms.Button();
        this.tabPage8 = new System.Windows.Forms.TabPage();
        this.groupBox = new System.Windows.Forms.GroupBox();
        this.FtpReadButton = new System.Windows.Forms.Button();
        this.tBoxFileTickersPath = new System.Windows.Forms.TextBox();
        this.btnSelectTickerPath = new System.Windows.Forms.Button();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.label2 = new System.Windows.Forms.Label();
        this.tBoxFtpDownloadDir = new System.Windows.Forms.TextBox();
        this.btnFtpDownloadDirDlg = new System.Windows.Forms.Button();
        this.btnSelectDownloadDir = new System.Windows.Forms.Button();
        this.lblDirTickers = new System.Windows.Forms.Label();
        this.btnFindOneMoreBackfill = new System.Windows.Forms.Button();
        this.tabCntrlBackfill.SuspendLayout();
        this.tPageEquity.SuspendLayout();
        this.panelEquityGrid.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridEquityTickers)).BeginInit();
        this.tableLayoutPanelEquitiesButtons.SuspendLayout();
        this.tPageFuture.SuspendLayout();
        this.panelFutureGrid.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridFutureTickers)).BeginInit();
        this.tableLayoutPanelFuturesButtons.SuspendLayout();
        this.tPageManage.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.tabPage8.SuspendLayout();
        this.groupBox.SuspendLayout();
        this.groupBox3.SuspendLayout();
        this.SuspendLayout();
        // 
        // tabCntrlBackfill
        // 
        this.tabCntrlBackfill.Controls.Add(this.tPageEquity);
        this.tabCntrlBackfill.Controls.Add(this.tPageFuture);
        this.tabCntrlBackfill.Controls.Add(this.tPageManage);
        this.tabCntrlBackfill.Controls.Add(this.tabPage8);
        this.tabCntrlBackfill.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabCntrlBackfill.Location = new System.Drawing.Point(0, 0);
        this.tabCntrlBackfill.Margin = new System.Windows.Forms.Padding(0);
        this.tabCntrlBackfill.Name = StringResources.DecodeString(-1158645190);
        this.tabCntrlBackfill.Padding = new System.Drawing.Point(0, 0);
        this.tabCntrlBackfill.SelectedIndex = 0;
        this.tabCntrlBackfill.Size = new System.Drawing.Size(406, 266);
        this.tabCntrlBackfill.TabIndex = 0;

        // 
        // tPageEquity
        // 
        this.tPageEquity.BackColor = System.Drawing.Color.Transparent;
        this.tPageEquity.Controls.Add(this.panelEquityGrid);
        this.tPageEquity.Controls.Add(this.tableLayoutPanelEquitiesButtons);
        this.tPageEquity.Location = new System.Drawing.Point(4, 22);
        this.tPageEquity.Margin = new System.Windows.Forms.Padding(0);
        this.tPageEquity.Name = StringResources.DecodeString(-1158602571);
        this.tPageEquity.Size = new System.Drawing.Size(398, 240);
        this.tPageEquity.TabIndex = 0;
        this.tPageEquity.Text = StringResources.DecodeString(-1158602577);
        this.tPageEquity.UseVisualStyleBackColor = true;
        // 
        // panelEquityGrid
        // 
        this.panelEquityGrid.Controls.Add(this.dataGridEquityTickers);
        this.panelEquityGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelEquityGrid.Location = new System.Drawing.Point(0, 0);
        this.panelEquityGrid.Name = StringResources.DecodeString(-1158667462);
        this.panelEquityGrid.Size = new System.Drawing.Size(398, 198);
        this.panelEquityGrid.TabIndex = 1;

        // 
        // dataGridEquityTickers
        // 
        this.dataGridEquityTickers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridEquityTickers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.checkBoxSelectEquity,
        this.txtBoxEquityTicker});
        this.dataGridEquityTickers.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataGridEquityTickers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
        this.dataGridEquityTickers.Location = new System.Drawing.Point(0, 0);
        this.dataGridEquityTickers.Name = StringResources.DecodeString(-1158602429);
        this.dataGridEquityTickers.RowHeadersWidth = 20;
        this.dataGridEquityTickers.Size = new System.Drawing.Size(398, 198);
        this.dataGridEquityTickers.TabIndex = 1;
        // 
        // checkBoxSelectEquity
        // 
        this.checkBoxSelectEquity.HeaderText = String.Empty;
        this.checkBoxSelectEquity.Name = StringResources.DecodeString(-1158602372);
        this.checkBoxSelectEquity.Resizable = System.Windows.Forms.DataGridViewTriState.True;
        this.checkBoxSelectEquity.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
        this.checkBoxSelectEquity.Width = 20;
        // 
        // txtBoxEquityTicker
        // 
        this.txtBoxEquityTicker.HeaderText = StringResources.DecodeString(-1158650160);
        this.txtBoxEquityTicker.Name = StringResources.DecodeString(-1158602479);
        this.txtBoxEquityTicker.Width = 350;
        // 
        // tableLayoutPanelEquitiesButtons
        // 
        this.tableLayoutPanelEquitiesButtons.BackColor = System.Drawing.SystemColors.Control;
        this.tableLayoutPanelEquitiesButtons.Controls.Add(this.lblInfo);
        this.tableLayoutPanelEquitiesButtons.Controls.Add(this.btnSelectEquitiesOneMinUpdates);
        this.tableLayoutPanelEquitiesButtons.Controls.Add(this.btnEquitiesShowHideTickers);
        this.tableLayoutPanelEquitiesButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.tableLayoutPanelEquitiesButtons.Location = new System.Drawing.Point(0, 198);
        this.tableLayoutPanelEquitiesButtons.Margin = new System.Windows.Forms.Padding(0);
        this.tableLayoutPanelEquitiesButtons.Name = StringResources.DecodeString(-1158645153);
        this.tableLayoutPanelEquitiesButtons.Size = new System.Drawing.Size(398, 42);
        this.tableLayoutPanelEquitiesButtons.TabIndex = 0;
        // 
        // lblInfo
        // 
        this.lblInfo.Location = new System.Drawing.Point(84, 9);
        this.lblInfo.Name = StringResources.DecodeString(-1158602447);
        this.lblInfo.Size = new System.Drawing.Size(236, 21);
        this.lblInfo.TabIndex = 3;
        this.lblInfo.Text = StringResources.DecodeString(-1158602286);
        this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // btnSelectEquitiesOneMinUpdates
        // 
        this.btnSelectEquitiesOneMinUpdates.Location = new System.Drawing.Point(3, 20);
        this.btnSelectEquitiesOneMinUpdates.Name = StringResources.DecodeString(-1158602242);
        this.btnSelectEquitiesOneMinUpdates.Size = new System.Drawing.Size(75, 20);
        this.btnSelectEquitiesOneMinUpdates.TabIndex = 2;
        this.btnSelectEquitiesOneMinUpdates.Text = StringResources.DecodeString(-1158652097);
        this.btnSelectEquitiesOneMinUpdates.UseVisualStyleBackColor = true;
        this.btnSelectEquitiesOneMinUpdates.Click += new System.EventHandler(this.BtnSelectEquitiesOneMinUpdatesClick);
        // 
        // btnEquitiesShowHideTickers
        // 
        this.btnEquitiesShowHideTickers.Location = new System.Drawing.Point(3, 1);
        this.btnEquitiesShowHideTickers.Name = StringResources.DecodeString(-1158602337);
        this.btnEquitiesShowHideTickers.Size = new System.Drawing.Size(75, 20);
        this.btnEquitiesShowHideTickers.TabIndex = 2;
        this.btnEquitiesShowHideTickers.Text = StringResources.DecodeString(-1158645031);
        this.btnEquitiesShowHideTickers.UseVisualStyleBackColor = true;
        this.btnEquitiesShowHideTickers.Click += new System.EventHandler(this.BtnEquitiesShowHideTickersClick);
        // 
        // tPageFuture
        // 
        this.tPageFuture.BackColor = System.Drawing.Color.Transparent;
        this.tPageFuture.Controls.Add(this.panelFutureGrid);
        this.tPageFuture.Controls.Add(this.tableLayoutPanelFuturesButtons);
        this.tPageFuture.Location = new System.Drawing.Point(4, 22);
        this.tPageFuture.Margin = new System.Windows.Forms.Padding(0);
        this.tPageFuture.Name = StringResources.DecodeString(-1158602319);
        this.tPageFuture.Size = new System.Drawing.Size(398, 240);
        this.tPageFuture.TabIndex = 1;
        this.tPageFuture.Text = StringResources.DecodeString(-1158602332);
        this.tPageFuture.UseVisualStyleBackColor = true;
        // 
        // panelFutureGrid
        // 
        this.panelFutureGrid.Controls.Add(this.dataGridFutureTickers);
        this.panelFutureGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelFutureGrid.Location = new System.Drawing.Point(0, 0);
        this.panelFutureGrid.Name = StringResources.DecodeString(-1158645270);
        this.panelFutureGrid.Size = new System.Drawing.Size(398, 198);
        this.panelFutureGrid.TabIndex = 1;
        // 
        // dataGridFutureTickers
        // 
        this.dataGridFutureTickers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dataGridFutureTickers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.checkBoxSelectFuture,
        this.txtBoxFutureTicker});
        this.dataGridFutureTickers.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataGridFutureTickers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
        this.dataGridFutureTickers.Location = new System.Drawing.Point(0, 0);
        this.dataGridFutureTickers.Name = StringResources.DecodeString(-1158602151);
        this.dataGridFutureTickers.RowHeadersWidth = 20;
        this.dataGridFutureTickers.Size = new System.Drawing.Size(398, 198);
        this.dataGridFutureTickers.TabIndex = 0;
        // 
        // checkBoxSelectFuture
        // 
        this.checkBoxSelectFuture.HeaderText = String.Empty;
        this.checkBoxSelectFuture.Name = StringResources.DecodeString(-1158602117);
        this.checkBoxSelectFuture.Resizable = System.Windows.Forms.DataGridViewTriState.True;
        this.checkBoxSelectFuture.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
        this.checkBoxSelectFuture.Width = 20;
        // 
        // txtBoxFutureTicker
        // 
        this.txtBoxFutureTicker.HeaderText = StringResources.DecodeString(-1158602133);
        this.txtBoxFutureTicker.Name = StringResources.DecodeString(-1158647813);
        this.txtBoxFutureTicker.Width = 280;

        // 
        // tableLayoutPanelFuturesButtons
        // 
        this.tableLayoutPanelFuturesButtons.BackColor = System.Drawing.SystemColors.Control;
        this.tableLayoutPanelFuturesButtons.Controls.Add(this.label20);
        this.tableLayoutPanelFuturesButtons.Controls.Add(this.btnFuturesSelectAllOrClearAll);
        this.tableLayoutPanelFuturesButtons.Controls.Add(this.btnFuturesShowHideTickers);
        this.tableLayoutPanelFuturesButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.tableLayoutPanelFuturesButtons.Location = new System.Drawing.Point(0, 198);
        this.tableLayoutPanelFuturesButtons.Name = StringResources.DecodeString(-1158645779);
        this.tableLayoutPanelFuturesButtons.Size = new System.Drawing.Size(398, 42);
        this.tableLayoutPanelFuturesButtons.TabIndex = 0;
        // 
        // label20
        // 
        this.label20.Location = new System.Drawing.Point(84, 7);
        this.label20.Name = StringResources.DecodeString(-1158662315);
        this.label20.Size = new System.Drawing.Size(305, 19);
        this.label20.TabIndex = 4;
        this.label20.Text = StringResources.DecodeString(-1158602220);
        this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // btnFuturesSelectAllOrClearAll
        // 
        this.btnFuturesSelectAllOrClearAll.Location = new System.Drawing.Point(3, 20);
        this.btnFuturesSelectAllOrClearAll.Name = StringResources.DecodeString(-1158602028);
        this.btnFuturesSelectAllOrClearAll.Size = new System.Drawing.Size(75, 20);
        this.btnFuturesSelectAllOrClearAll.TabIndex = 0;
        this.btnFuturesSelectAllOrClearAll.Text = StringResources.DecodeString(-1158652097);
        this.btnFuturesSelectAllOrClearAll.UseVisualStyleBackColor = true;
        this.btnFuturesSelectAllOrClearAll.Click += new System.EventHandler(this.BtnFuturesSelectAllOrClearAllClick);
        // 
        // btnFuturesShowHideTickers
        // 
        this.btnFuturesShowHideTickers.Location = new System.Drawing.Point(3, 1);
        this.btnFuturesShowHideTickers.Name = StringResources.DecodeString(-1158601994);
        this.btnFuturesShowHideTickers.Size = new System.Drawing.Size(75, 20);
        this.btnFuturesShowHideTickers.TabIndex = 0;
        this.btnFuturesShowHideTickers.Text = StringResources.DecodeString(-1158645031);
        this.btnFuturesShowHideTickers.UseVisualStyleBackColor = true;
        this.btnFuturesShowHideTickers.Click += new System.EventHandler(this.BtnFuturesShowHideTickersClick);
        // 
        // tPageManage
        // 
        this.tPageManage.BackColor = System.Drawing.SystemColors.Control;
        this.tPageManage.Controls.Add(this.groupBox2);
        this.tPageManage.Location = new System.Drawing.Point(4, 22);
        this.tPageManage.Margin = new System.Windows.Forms.Padding(0);
        this.tPageManage.Name = StringResources.DecodeString(-1158602007);
        this.tPageManage.Size = new System.Drawing.Size(398, 240);
        this.tPageManage.TabIndex = 2;
        this.tPageManage.Text = StringResources.DecodeString(-1158602109);
        // 
        // groupBox2
        // 
        this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
        this.groupBox2.Controls.Add(this.label3);
        this.groupBox2.Controls.Add(this.tBoxDirTickers);
        this.groupBox2.Controls.Add(this.btnTickersDirOpenDlg);
        this.groupBox2.Location = new System.Drawing.Point(9, 12);
        this.groupBox2.Name = StringResources.DecodeString(-1158652022);
        this.groupBox2.Size = new System.Drawing.Size(383, 75);
        this.groupBox2.TabIndex = 6;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = StringResources.DecodeString(-1158602057);
        // 
        // label3
        // 
        this.label3.Location = new System.Drawing.Point(93, 43);
        this.label3.Name = StringResources.DecodeString(-1158662835);
        this.label3.Size = new System.Drawing.Size(283, 29);
        this.label3.TabIndex = 4;
        this.label3.Text = StringResources.DecodeString(-1158601902);
        // 
        // tBoxDirTickers
        // 
        this.tBoxDirTickers.Location = new System.Drawing.Point(12, 18);
        this.tBoxDirTickers.Name = StringResources.DecodeString(-1158601984);
        this.tBoxDirTickers.Size = new System.Drawing.Size(365, 20);
        this.tBoxDirTickers.TabIndex = 1;
        this.tBoxDirTickers.TextChanged += new EventHandler(this.tBoxDirTickers_TextChanged);
        // 
        // btnTickersDirOpenDlg
        // 
        this.btnTickersDirOpenDlg.Location = new System.Drawing.Point(12, 43);
        this.btnTickersDirOpenDlg.Name = StringResources.DecodeString(-1158601950);
        this.btnTickersDirOpenDlg.Size = new System.Drawing.Size(75, 23);
        this.btnTickersDirOpenDlg.TabIndex = 2;
        this.btnTickersDirOpenDlg.Text = StringResources.DecodeString(-1158673433);
        this.btnTickersDirOpenDlg.UseVisualStyleBackColor = true;
        this.btnTickersDirOpenDlg.Click += new EventHandler(this.btnSelectTickerDir_Click);
        // 
        // tabPage8
        // 
        this.tabPage8.BackColor = System.Drawing.SystemColors.Control;
        this.tabPage8.Controls.Add(this.groupBox);
        this.tabPage8.Controls.Add(this.groupBox3);
        this.tabPage8.Location = new System.Drawing.Point(4, 22);
        this.tabPage8.Name = StringResources.DecodeString(-1158601791);
        this.tabPage8.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage8.Size = new System.Drawing.Size(398, 240);
        this.tabPage8.TabIndex = 3;
        this.tabPage8.Text = StringResources.DecodeString(-1158601739);
        // 
        // groupBox
        // 
        this.groupBox.BackColor = System.Drawing.SystemColors.Control;
        this.groupBox.Controls.Add(this.FtpReadButton);
        this.groupBox.Controls.Add(this.tBoxFileTickersPath);
        this.groupBox.Controls.Add(this.btnSelectTickerPath);
        this.groupBox.Location = new System.Drawing.Point(6, 109);
        this.groupBox.Name = StringResources.DecodeString(-1158601749);
        this.groupBox.Size = new System.Drawing.Size(383, 68);
        this.groupBox.TabIndex = 10;
        this.groupBox.TabStop = false;
        this.groupBox.Text = StringResources.DecodeString(-1158601829);
        // 
        // FtpReadButton
        // 
        this.FtpReadButton.Location = new System.Drawing.Point(12, 42);
        this.FtpReadButton.Name = StringResources.DecodeString(-1158601817);
        this.FtpReadButton.Size = new System.Drawing.Size(57, 23);
        this.FtpReadButton.TabIndex = 5;
        this.FtpReadButton.Text = StringResources.DecodeString(-1158645031);
        this.FtpReadButton.UseVisualStyleBackColor = true;
        this.FtpReadButton.Click += new EventHandler(this.btnAutoImport_Click);
        // 
        // tBoxFileTickersPath
        // 
        this.tBoxFileTickersPath.Location = new System.Drawing.Point(11, 19);
        this.tBoxFileTickersPath.Name = StringResources.DecodeString(-1158601635);
        this.tBoxFileTickersPath.Size = new System.Drawing.Size(311, 20);
        this.tBoxFileTickersPath.TabIndex = 4;
        this.tBoxFileTickersPath.TextChanged += new EventHandler(this.tBoxDirTickers_OnTextChange);
        // 
        // btnSelectTickerPath
        // 
        this.btnSelectTickerPath.Location = new System.Drawing.Point(327, 16);
        this.btnSelectTickerPath.Name = StringResources.DecodeString(-1158601601);
        this.btnSelectTickerPath.Size = new System.Drawing.Size(51, 23);
        this.btnSelectTickerPath.TabIndex = 3;
        this.btnSelectTickerPath.Text = StringResources.DecodeString(-1158673433);
        this.btnSelectTickerPath.UseVisualStyleBackColor = true;
        this.btnSelectTickerPath.Click += new EventHandler(this.btnSelectTickerPath_Click);
        // 
        // groupBox3
        // 
        this.groupBox3.BackColor = System.Drawing.SystemColors.Control;
        this.groupBox3.Controls.Add(this.label2);
        this.groupBox3.Controls.Add(this.tBoxFtpDownloadDir);
        this.groupBox3.Controls.Add(this.btnFtpDownloadDirDlg);
        this.groupBox3.Controls.Add(this.btnSelectDownloadDir);
        this.groupBox3.Location = new System.Drawing.Point(6, 14);
        this.groupBox3.Name = StringResources.DecodeString(-1158659901);
        this.groupBox3.Size = new System.Drawing.Size(383, 81);
        this.groupBox3.TabIndex = 9;
        this.groupBox3.TabStop = false;
        this.groupBox3.Text = StringResources.DecodeString(-1158601727);
        // 
        // label2
        // 
        this.label2.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label2.ForeColor = System.Drawing.Color.Blue;
        this.label2.Location = new System.Drawing.Point(12, 40);
        this.label2.Name = StringResources.DecodeString(-1158644897);
        this.label2.Size = new System.Drawing.Size(313, 34);
        this.label2.TabIndex = 3;
        this.label2.Text = StringResources.DecodeString(-1158601505);
        // 
        // tBoxFtpDownloadDir
        // 
        this.tBoxFtpDownloadDir.Location = new System.Drawing.Point(12, 18);
        this.tBoxFtpDownloadDir.Name = StringResources.DecodeString(-1158601568);
        this.tBoxFtpDownloadDir.Size = new System.Drawing.Size(313, 20);
        this.tBoxFtpDownloadDir.TabIndex = 1;
        this.tBoxFtpDownloadDir.TextChanged += new EventHandler(this.tBoxDirTickers_OnTextChange);
        // 
        // btnFtpDownloadDirDlg
        // 
        this.btnFtpDownloadDirDlg.Location = new System.Drawing.Point(326, 40);
        this.btnFtpDownloadDirDlg.Name = StringResources.DecodeString(-1158601378);
        this.btnFtpDownloadDirDlg.Size = new System.Drawing.Size(57, 23);
        this.btnFtpDownloadDirDlg.TabIndex = 2;
        this.btnFtpDownloadDirDlg.Text = StringResources.DecodeString(-1158645031);
        this.btnFtpDownloadDirDlg.UseVisualStyleBackColor = true;
        this.btnFtpDownloadDirDlg.Click += new EventHandler(this.btnAutoImport_Click);
        // 
        // btnSelectDownloadDir
        // 
        this.btnSelectDownloadDir.Location = new System.Drawing.Point(326, 17);
        this.btnSelectDownloadDir.Name = StringResources.DecodeString(-1158601347);
        this.btnSelectDownloadDir.Size = new System.Drawing.Size(57, 23);
        this.btnSelectDownloadDir.TabIndex = 2;
        this.btnSelectDownloadDir.Text = StringResources.DecodeString(-1158673433);
        this.btnSelectDownloadDir.UseVisualStyleBackColor = true;
        this.btnSelectDownloadDir.Click += new EventHandler(this.btnSelectDownloadDir_Click);
        // 
        // lblDirTickers
        // 
        this.lblDirTickers.Location = new System.Drawing.Point(84, 7);
        this.lblDirTickers.Name = StringResources.DecodeString(-1158651922);
        this.lblDirTickers.Size = new System.Drawing.Size(305, 19);
        this.lblDirTickers.TabIndex = 1;
        this.lblDirTickers.Text = StringResources.DecodeString(-1158601443);
        this.lblDirTickers.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // btnFindOneMoreBackfill
        // 
        this.btnFindOneMoreBackfill.Location = new System.Drawing.Point(3, 5);
        this.btnFindOneMoreBackfill.Name = StringResources.DecodeString(-1158662379);
        this.btnFindOneMoreBackfill.Size = new System.Drawing.Size(75, 23);
        this.btnFindOneMoreBackfill.TabIndex = 0;
        this.btnFindOneMoreBackfill.Text = StringResources.DecodeString(-1158624223);
        this.btnFindOneMoreBackfill.UseVisualStyleBackColor = true;
        // 
        // ImportPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tabCntrlBackfill);
        this.Name = StringResources.DecodeString(-1158602516);
        this.Size = new System.Drawing.Size(406, 266);
        this.tabCntrlBackfill.ResumeLayout(false);
        this.tPageEquity.ResumeLayout(false);
        this.panelEquityGrid.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridEquityTickers)).EndInit();
        this.tableLayoutPanelEquitiesButtons.ResumeLayout(false);
        this.tPageFuture.ResumeLayout(false);
        this.panelFutureGrid.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridFutureTickers)).EndInit();
        this.tableLayoutPanelFuturesButtons.ResumeLayout(false);
        this.tPageManage.ResumeLayout(false);
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.tabPage8.ResumeLayout(false);
        this.groupBox.ResumeLayout(false);
        this.groupBox.PerformLayout();
        this.groupBox3.ResumeLayout(false);
        this.groupBox3.PerformLayout();
        this.ResumeLayout(false);

    }

    /// <summary>
    /// Only UIInternal requests are handled; any other layer gets null back.
    /// </summary>
    public override object Dispatch(UiLayer reqId, int item, object sender, object arg)
    {
        object result = null;

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158601277), reqId);

        switch (reqId)
        {
            case UiLayer.UIInternal:
                result = UIInternal(item, arg);

                break;
        }

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158601237), reqId);

        return result;
    }



    private object UIInternal(int item, object arg)
    {
        object result = null;

        // item is reinterpreted as ActionKind2; ids not listed below, including ModifyResources,
        // fall through and return null.
        ActionKind2 id = (ActionKind2)item;
        switch (id)
        {
            // ReloadRes and RefreshResources both save pending path edits and return true.
            case ActionKind2.ReloadRes:
                result = ValidateBackfillSettings();
                break;
            case ActionKind2.ValidateMenus:
                result = true;
                break;
            case ActionKind2.RefreshResources:
                result = ValidateBackfillSettings();
                break;
            case ActionKind2.PreSaveResources:
                result = LoadTickerFilesResources();
                break;
        }

        return result;
    }

    /// <summary>
    /// Fills both grids from disk, removing a tab when its directory is empty or missing; it runs
    /// from the constructor and again after a new ticker directory is chosen.
    /// </summary>
    private void GetTickerFiles()
    {
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158601294));

        // load equity tickers (which are stored as files in the equity directory).

        string equityDir = tBoxDirTickers.Text;
        // A missing or empty equity directory removes the equity tab instead of showing an empty
        // grid.
        if (String.IsNullOrEmpty(equityDir) || !Directory.Exists(equityDir))
        {
            tabCntrlBackfill.TabPages.Remove(tPageEquity);
        }
        else
        {
            dataGridEquityTickers.Enabled = true;
            btnEquitiesShowHideTickers.Enabled = true;

            // The scan result maps each ticker to its entry and is kept in the grid's Tag, because
            // the equity send looks entries up there by the ticker shown in column 1.
            Dictionary<string, string> tickers = ResourceIndex.ScanDirectoryFiles(equityDir);
            dataGridEquityTickers.Tag = tickers;
            dataGridEquityTickers.Rows.Clear();

            foreach (string ticker in tickers.Keys)
            {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(dataGridEquityTickers);
                // Every row starts checked.
                row.Cells[0].Value = true;
                row.Cells[1].Value = ticker;
                dataGridEquityTickers.Rows.Add(row);
            }
        }

        // load futures tickers (which are stored as files in the futures directory).

        string futureDir = DefaultSettings.GetDefaultValue();
        // The futures directory comes from default settings, not from a text box; if it is missing
        // the tab is removed and the method returns before its closing log.
        if (String.IsNullOrEmpty(futureDir) || !Directory.Exists(futureDir))
        {
            tabCntrlBackfill.TabPages.Remove(tPageFuture);
            return;
        }
        else
        {
            dataGridFutureTickers.Enabled = true;
            btnFuturesShowHideTickers.Enabled = true;
            dataGridFutureTickers.Rows.Clear();

            // Only files directly in the directory that match the search pattern are listed; the
            // ticker is the file name without extension, and no lookup table is stored for
            // futures.
            string[] files = Directory.GetFiles(futureDir, StringResources.DecodeString(-1158601281), SearchOption.TopDirectoryOnly);
            foreach (string filepath in files)
            {
                string ticker = Path.GetFileNameWithoutExtension(filepath);

                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(dataGridFutureTickers);
                row.Cells[0].Value = true;
                row.Cells[1].Value = ticker;
                dataGridFutureTickers.Rows.Add(row);
            }
        }

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158601301));
    }



    /// <summary>
    /// Answers PreSaveResources with true unless errMsg holds text, in which case that text is
    /// shown in a box owned by this panel and false is returned.
    /// </summary>
    private bool LoadTickerFilesResources()
    {
        bool result = true;

        string errMsg = String.Empty;
        if (errMsg.Length > 0)
        {
            result = false;
            MessageBox.Show(this, errMsg, StringResources.DecodeString(-1158592693), MessageBoxButtons.OK);
        }

        return result;
    }

    private bool ValidateBackfillSettings()
    {
        // The flag is cleared before saving, so each batch of edits is written at most once; with
        // no edits nothing is written and the result is still true.
        if (reSaveForm == true)
        {
            reSaveForm = false;

            // Each box goes back to the store it was loaded from in the constructor: download
            // directory, active ticker name and ticker file path.
            CredentialStore.SaveTextTen(tBoxFtpDownloadDir.Text);
            CacheItemStore.SetActiveName(tBoxDirTickers.Text);
            CredentialStore.SaveTextEleven(tBoxFileTickersPath.Text);
        }
        return true;
    }

    /// <summary>
    /// Shared by the ticker file path and download directory boxes directly and by the ticker
    /// directory box through tBoxDirTickers_TextChanged; the changed control is passed as the
    /// dispatch argument.
    /// </summary>
    private void tBoxDirTickers_OnTextChange(object sender, EventArgs e)
    {
        this.reSaveForm = true;
        this.lordatiaMain.Dispatch(UiLayer.UIInternal,
                              (int)ActionKind2.ModifyResources,
                              this,
                              sender);
    }

    private void btnSelectTickerDir_Click(object sender, EventArgs e)
    {
        // Browsing starts at My Computer; a cancelled dialog leaves the box and grids as they
        // were.
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.MyComputer;

        if (dlg.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        // Setting Text fires TextChanged, which marks the settings dirty; the grids are then
        // rebuilt from the new directory.
        tBoxDirTickers.Text = dlg.SelectedPath;
        GetTickerFiles();
    }

    private void btnSelectDownloadDir_Click(object sender, EventArgs e)
    {
        FolderBrowserDialog dlg = new FolderBrowserDialog();
        dlg.RootFolder = Environment.SpecialFolder.MyComputer;

        if (dlg.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        // Choosing a download directory rebuilds no grid; only the TextChanged dirty marking
        // follows.
        tBoxFtpDownloadDir.Text = dlg.SelectedPath;
    }

    private void btnSelectTickerPath_Click(object sender, EventArgs e)
    {
        // A cancelled dialog gives an empty path and keeps the current text.
        string path = AppPaths.ShowPathDialog();
        if (path.Length > 0)
        {
            tBoxFileTickersPath.Text = path;
        }
    }

    /// <summary>
    /// Returns the price of the last well-formed "time|price|volume" line, without its last two characters.
    /// Nothing is read past the first line unless that line is well-formed.
    /// </summary>
    private string ReadLastTickPrice(string filepath)
    {
        string result = null;

        try
        {
            using (StreamReader reader = new StreamReader(filepath))
            {
                // An empty file makes this ReadLine return null, so Split throws; the catch logs
                // it and the method returns null. The first line is only checked for shape and its
                // price is never kept.
                string line = reader.ReadLine();
                string[] fields = line.Split('|');
                if (fields.Length == 3)
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        fields = line.Split('|');
                        if (fields.Length == 3)
                        {
                            // An empty price field keeps the price from an earlier line, so a
                            // blank price on the last line does not erase the result.
                            if (!String.IsNullOrEmpty(fields[1]))
                            {
                                result = fields[1];
                            }
                        }
                        else
                        {
                            // A malformed line after the first is logged and skipped, not treated
                            // as an error.
                            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158601129), line);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158601140), ex);
            result = null;
        }

        // The last two characters are cut only from strings longer than two: "1420675" becomes
        // "14206", while "75" is returned unchanged.
        if (result != null && result.Length > 2)
        {
            result = result.Substring(0, result.Length - 2);
        }

        return result;
    }

    /// <summary>
    /// For each selected equity ticker, reads its tick file, converts the lines to records and sends them
    /// as one backfill request.
    /// </summary>
    /// <remarks>
    /// Lines look like this: 
    /// 010419148800|1420675|38
    /// 
    /// item1: seconds, offset by 961,668,000 from 2010-06-22 10:00:00.
    /// item2: price x100
    /// item3: volume
    /// </remarks>
    private void BtnEquitiesShowHideTickersClick(object sender, EventArgs e)
    {
        string msg = String.Empty;

        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158601109));

        // check that at least one file is selected

        int nr = 0;
        // The first pass only counts checked rows; a null check cell counts as unchecked here.
        foreach (DataGridViewRow row in dataGridEquityTickers.Rows)
        {
            if (row.Cells[0].Value != null)
            {
                bool selected = (bool)row.Cells[0].Value;
                if (selected)
                {
                    nr++;
                }
            }
        }

        if (nr == 0)
        {
            MessageBox.Show(StringResources.DecodeString(-1158601209), StringResources.DecodeString(-1158658861));
            return;
        }

        // The send button stays disabled until every row has been handled.
        this.btnEquitiesShowHideTickers.Enabled = false;

        foreach (DataGridViewRow row in dataGridEquityTickers.Rows)
        {
            // Each row has its own try, so a missing key, a bad entry or an unreadable file is
            // logged and the next row still runs.
            try
            {
                // Only a cell holding false skips the row; a row whose check cell is null goes on
                // to processing.
                if (row.Cells[0].Value != null)
                {
                    bool selected = (bool)row.Cells[0].Value;
                    if (!selected)
                    {
                        continue;
                    }
                }

                Dictionary<string, string> tickers = dataGridEquityTickers.Tag as Dictionary<string, string>;
                string ticker = row.Cells[1].Value.ToString();
                // Indexing throws KeyNotFoundException when the ticker is not in the Tag
                // dictionary; the catch below handles it.
                string entry = tickers[ticker];
                string filepath = null;
                string exch = null;

                if (String.IsNullOrEmpty(entry))
                {
                    continue;
                }
                else
                {
                    // An entry must split into exactly a path and an exchange at one '|'; anything
                    // else skips the row without a log.
                    string[] parts = entry.Split('|');
                    if (parts.Length != 2)
                    {
                        continue;
                    }
                    ticker = ticker.ToUpper();
                    exch = parts[1];
                    filepath = parts[0];
                }

                List<SecurityRecord> ticks = new List<SecurityRecord>();
                lblInfo.Text = StringResources.DecodeString(-1158601064) + ticker + StringResources.DecodeString(-1158601074);

                // The display mapping runs after upper-casing, and the mapped name is what goes
                // into the records and the TickerInfo.
                ticker = SymbolLookup.MapToDisplay(ticker);

                using (StreamReader reader = new StreamReader(filepath))
                {
                    string line = null;

                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] fields = line.Split('|');
                        // Lines without exactly three fields, and lines whose fields do not parse,
                        // are logged as warnings and skipped without stopping the file.
                        if (fields.Length != 3)
                        {
                            Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158601029), line);
                            continue;
                        }

                        long nsec = 0;
                        float price = 0.0F;
                        float volume = 0.0F;

                        if (!Int64.TryParse(fields[0], out nsec))
                        {
                            Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158600870), line);
                            continue;
                        }
                        if (!Single.TryParse(fields[1], out price))
                        {
                            Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158600870), line);
                            continue;
                        }
                        if (!Single.TryParse(fields[2], out volume))
                        {
                            Diagnostics.Log(TraceCategory.Warning, StringResources.DecodeString(-1158600870), line);
                            continue;
                        }

                        // The count is shifted so that 961668000 lands on the base time: 961668060
                        // gives 2010-06-22 10:01:00 and 961667940 gives 09:59:00. A value large
                        // enough to push AddSeconds past DateTime's range throws, and the catch
                        // then drops the whole file.
                        DateTime saTime = new DateTime(2010, 6, 22, 10, 00, 00);
                        nsec = nsec - 961668000;
                        saTime = saTime.AddSeconds(nsec);

                        // Price arrives in hundredths: 1420675 becomes 14206.75.
                        price = price / 100;

                        SecurityRecord tick = new SecurityRecord();

                        tick.Name((string)ticker);
                        tick.Symbol((string)exch);
                        tick.Volume((ushort)saTime.Year);   // year
                        tick.Decimals((byte)saTime.Month);  // month
                        tick.Session((byte)saTime.Day);     // day
                        tick.Flags((byte)saTime.Hour);      // hour
                        tick.Category((byte)saTime.Minute); // min
                        tick.Exchange((byte)saTime.Second); // sec

                        tick.Sector((ushort)0);
                        tick.Lot((ushort)0);

                        tick.Bid((float)price);
                        tick.Ask((float)price);
                        tick.High((float)price);
                        tick.Low((float)price);
                        tick.Open((float)volume);

                        tick.Close((float)0.0F);

                        tick.Id(1u);

                        ticks.Add(tick);
                    }

                    // One request per file carries the ticker info, the value 1u and all parsed
                    // records; it is sent even when no line parsed, with an empty list.
                    object[] args = new object[3];
                    args[0] = new TickerInfo(ticker, ticker, exch);
                    args[1] = 1u;
                    args[2] = ticks;

                    Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158657181), ticker, exch, ticks.Count);
                    // A new record list is built for each row, so no two requests share a list.
                    MessageBus.BeginDispatch(null, null, UiLayer.Backfill_Int, 0, (object)this, (object)args);
                }

                // After each processed row the UI thread sleeps one second; rows left by continue
                // or by an exception go on without the pause.
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158601109), ex);
            }
        }

        if (msg.Length > 0)
        {
            MessageBox.Show(StringResources.DecodeString(-1158600837) + msg, StringResources.DecodeString(-1158600760));
        }

        // The status label is reset and the button re-enabled once every row is done.
        lblInfo.Text = StringResources.DecodeString(-1158600708);
        btnEquitiesShowHideTickers.Enabled = true;
        Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158600805));
    }


    /// <summary>
    /// Collects the selected futures tickers, appends a suffix to each and sends them as one backfill request.
    /// </summary>
    private void BtnFuturesShowHideTickersClick(object sender, EventArgs e)
    {
        List<string> items = new List<string>();

        int num = 0;
        foreach (DataGridViewRow row in dataGridFutureTickers.Rows)
        {
            if (row.Cells[0].Value != null)
            {
                bool selected = (bool)row.Cells[0].Value;
                if (selected)
                {
                    num++;
                }
            }
        }

        if (num == 0)
        {
            MessageBox.Show(StringResources.DecodeString(-1158601209), StringResources.DecodeString(-1158658861));
            return;
        }

        this.btnFuturesShowHideTickers.Enabled = false;

        // As in the equity send, only a false check cell skips a row; rows with an empty or
        // missing ticker name are left out.
        foreach (DataGridViewRow row in dataGridFutureTickers.Rows)
        {
            if (row.Cells[0].Value != null)
            {
                bool selected = (bool)row.Cells[0].Value;
                if (!selected)
                {
                    continue;
                }
            }
            if (row.Cells[1] != null && row.Cells[1].Value != null)
            {
                string ticker = row.Cells[1].Value.ToString();
                if (!String.IsNullOrEmpty(ticker))
                {
                    // The same suffix is appended to every futures ticker before it is sent.
                    ticker = ticker + StringResources.DecodeString(-1158658919);
                    items.Add(ticker);
                }
            }
        }

        // items is never null here; an empty list just re-enables the button without sending.
        if (items == null || items.Count == 0)
        {
            btnFuturesShowHideTickers.Enabled = true;
            return;
        }
        else
        {
            // All names go out in one routed Backfill command with item -1 and the list as
            // argument.
            MessageBus.RouteCommand(UiLayer.Backfill, BackfillFlags.TickSnapshot, BackfillFlags.SetDataSubscription, -1, (object)this, (object)items);
        }

        btnFuturesShowHideTickers.Enabled = true;
        return;
    }

    /// <summary>
    /// Forwards the ticker directory box's change to the shared handler.
    /// </summary>
    private void tBoxDirTickers_TextChanged(object sender, EventArgs e)
    {
        tBoxDirTickers_OnTextChange(sender, e);
    }

    private void tBoxFtpDownloadDir_TextChanged(object sender, EventArgs e)
    {
        tBoxDirTickers_OnTextChange(sender, e);
    }

    /// <summary>
    /// The button label tracks the next action: when it matches the label's initial text, compared
    /// ignoring case, every row is checked and the label switches to the other text; otherwise
    /// every row is cleared and the label goes back. Rows start checked, so a first click leaves
    /// them checked and only changes the label.
    /// </summary>
    private void BtnSelectEquitiesOneMinUpdatesClick(object sender, EventArgs e)
    {
        bool select = false;

        if (string.Compare(StringResources.DecodeString(-1158652097), btnSelectEquitiesOneMinUpdates.Text, true) == 0)
        {
            select = true;
            btnSelectEquitiesOneMinUpdates.Text = StringResources.DecodeString(-1158600778);
        }
        else
        {
            btnSelectEquitiesOneMinUpdates.Text = StringResources.DecodeString(-1158652097);
        }

        foreach (DataGridViewRow row in dataGridEquityTickers.Rows)
        {
            if (row.Cells[0] != null)
            {
                row.Cells[0].Value = select;
            }
        }
    }

    /// <summary>
    /// Same toggle as the equity one, applied to the futures grid with its own button label.
    /// </summary>
    private void BtnFuturesSelectAllOrClearAllClick(object sender, EventArgs e)
    {
        bool select = false;

        if (string.Compare(StringResources.DecodeString(-1158652097), btnFuturesSelectAllOrClearAll.Text, true) == 0)
        {
            select = true;
            btnFuturesSelectAllOrClearAll.Text = StringResources.DecodeString(-1158600778);
        }
        else
        {
            btnFuturesSelectAllOrClearAll.Text = StringResources.DecodeString(-1158652097);
        }

        foreach (DataGridViewRow row in dataGridFutureTickers.Rows)
        {
            if (row.Cells[0] != null)
            {
                row.Cells[0].Value = select;
            }
        }
    }

    /// <summary>
    /// Sends the same AutoImport request as btnAutoImport_Click.
    /// </summary>
    private void btnSelectEquityTickers_ServerData_Handler(object sender, EventArgs e)
    {
        MessageBus.Dispatch(UiLayer.AutoImport, -1, (object)this, (object)null);
        return;
    }

    /// <summary>
    /// Wired to both FtpReadButton and btnFtpDownloadDirDlg; either sends an AutoImport request
    /// with item -1 and no argument, and pending path edits are not saved first.
    /// </summary>
    private void btnAutoImport_Click(object sender, EventArgs e)
    {
        MessageBus.Dispatch(UiLayer.AutoImport, -1, (object)this, (object)null);
    }
}
