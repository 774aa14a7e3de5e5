/*
 * Builds one page of an options dialog that shows a single settings group, chosen by a tab name,
 * and moves its values between the controls and CredentialStore. The tab constructor picks the
 * visible group and then calls LoadInformation to fill the controls. Every edit handler funnels
 * into InvalidUIData, which sets dataChanged and notifies the parent AppController. The dialog
 * drives Apply, Ok, Cancel and Validate through Dispatch with UiLayer.UIInternal, which reaches
 * DataTransferInternal; GetData reports the dataChanged flag. Several load and save steps run only
 * for the visible group, so each group's Visible state records which tab the page serves.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
#endregion

// This class implements a tab on the options dialog window
internal sealed class SettingsPanel : ClientFormBase
{
    private IContainer components = null;

    #region Variable declaration

    GroupBox gbDBConnection;
    Button btnDBFileSelect;
    TextBox txtDBConnection;
    Label lblDBPath;

    GroupBox gbHistGen;
    Button btnHistGenPath;
    TextBox txtHistGenPath;
    Label lblHistGenPath;

    GroupBox gbTickLog;
    Button btnTickLogPath;
    TextBox txtTickLogPath;
    Label lblTickLogPath;

    Button btnConfigFileSelect;
    TextBox txtConfigFile;
    Label lblConfigFile;
    CheckBox cbScheduleEOD;
    CheckBox cbMultipleAccount;

    GroupBox gbOption;
    CheckBox cbOption;
    Button btnOptionService;
    Label lblOptionFolder;
    Button OptionLogSelect;
    TextBox txtOptionLogSelect;
    Label lblOptionNote;

    GroupBox gbModules;
    CheckBox cbModuleEnable;

    Button btnDefaultFolder;
    CheckBox cbAccountHide;
    Label lblAccountPath;
    CheckBox cbAccountShow;

    GroupBox gbAccount;
    Button btnLogSelect;
    TextBox txtLogSelect;
    Label lblLogSelect;
    CheckBox cbAccountEnable;
    CheckBox cbServiceVerify;
    Label lblHiddenReport;
    Label lblServiceStatus;

    GroupBox gbOther;
    Button btnHelperPick;
    TextBox txtHelperPath;
    Label lblHelperPath;
    CheckBox cbHelperEnable;
    Label InstallHelperWarning;
    Button btnHelperFolder;

    /// <summary>
    /// Holds the six resource-string items; SaveInformation parses the selected item as an int, and
    /// LoadInformation selects by the stored limit's text.
    /// </summary>
    ComboBox cbPriority;
    Label lblAccountNumber;
    Label lblPriority;
    Label esLbl;
    CheckBox cbEnableTrading;
    Label lblAccountKey;
    Label lblAccountUser;
    Label lblAccountHost;
    Label lblAccountLogin;
    TextBox txtAccountUser;
    TextBox txtAccountKey;
    TextBox txtAccountHost;
    Label lblHistGenInstruction;
    Label lblHistGenCaution;
    Label lblAccountCaption;
    Label lblAccountCaution;
    Label lblSQLInstruction;
    Label lblAccCaution;

    /// <summary>
    /// AppController that InvalidUIData notifies on every edit through Dispatch(UIInternal, 3,
    /// this, sender).
    /// </summary>
    AppController myParentCaller;
    /// <summary>
    /// Set on any edit and cleared only after a complete save; SaveInformation writes nothing while
    /// it is false, and GetData returns it.
    /// </summary>
    bool dataChanged = false;
    #endregion

    #region Constructor
    /// <summary>
    /// The cbAccountShow handler is attached only after InitializeComponent has created the
    /// control, so checking the box shows its message before the change is recorded.
    /// </summary>
    internal SettingsPanel(AppController myParentCallerIn)
    {
        myParentCaller = myParentCallerIn;
        InitializeComponent();
        cbAccountShow.CheckedChanged += new System.EventHandler(this.cbShowAll_Checked);
        dataChanged = false;
    }

    /// <summary>
    /// Takes the tab name, which is matched case-insensitively against seven resource strings. With
    /// no match, every group stays hidden and the name is logged.
    /// </summary>
    internal SettingsPanel(AppController myParentCallerIn, string optionTab)
        : this(myParentCallerIn)
    {
        // These five groups are hidden here; gbOption and gbOther start hidden from the designer. Each branch below shows one group and moves it to (12, 10).
        gbDBConnection.Visible = false;

        gbModules.Visible = false;

        gbTickLog.Visible = false;

        gbHistGen.Visible = false;

        gbAccount.Visible = false;

        if (string.Compare(optionTab, StringResources.DecodeString(-1158641525), true) == 0)
        {
            // An empty stored value is replaced by the backup config file and saved at once, so
            // the LoadTextSix call inside LoadInformation reads the fallback into txtConfigFile.
            string tmpvar = CredentialStore.LoadTextSix();
            if (string.IsNullOrEmpty(tmpvar))
            {
                tmpvar = AppPaths.BackupConfigFile();
                CredentialStore.SaveTextSix(tmpvar);
            }
            gbDBConnection.Visible = true;
            gbDBConnection.Location = new Point(12, 10);
        }
        else if (string.Compare(optionTab, StringResources.DecodeString(-1158645711), true) == 0)
        {
            gbHistGen.Visible = true;
            gbHistGen.Location = new Point(12, 10);
        }
        else if (string.Compare(optionTab, StringResources.DecodeString(-1158648337), true) == 0)
        {
            gbTickLog.Visible = true;
            gbTickLog.Location = new Point(12, 10);
        }
        else if (string.Compare(optionTab, StringResources.DecodeString(-1158645737), true) == 0)
        {
            gbOption.Visible = true;
            gbOption.Location = new Point(12, 10);
        }
        else if (string.Compare(optionTab, StringResources.DecodeString(-1158641326), true) == 0)
        {
            gbModules.Visible = true;
            gbModules.Location = new Point(12, 10);
        }
        else if (string.Compare(optionTab, StringResources.DecodeString(-1158592766), true) == 0)
        {
            gbAccount.Visible = true;

            gbAccount.Location = new Point(12, 10);
        }
        else if (string.Compare(optionTab, StringResources.DecodeString(-1158645471), true) == 0)
        {
            gbOther.Visible = true;
            gbOther.Location = new Point(12, 10);
        }
        else
        {
            // Passes the unmatched tab name as the log argument; no group is shown, so the later
            // Visible checks skip every group-specific load and save.
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158592719), new object[] { optionTab });
        }

        lblLogSelect.Text = StringResources.DecodeString(-1158592724);

        // Assigning the loaded values fires change handlers that set the field and notify the
        // parent. This assignment runs last, so it replaces that flag with LoadInformation's own
        // result, which is true only when a default log folder was filled in.
        dataChanged = LoadInformation();

    }


    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Disposes the designer container when disposing is true, then lets the base class release the
    /// control's resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region InitializeComponent()
    // Called in the constructor to initialize this tab on the options window
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsPanel));
        this.gbDBConnection = new System.Windows.Forms.GroupBox();
        this.lblSQLInstruction = new System.Windows.Forms.Label();
        this.lblAccCaution = new System.Windows.Forms.Label();
        this.cbServiceVerify = new System.Windows.Forms.CheckBox();
        this.cbMultipleAccount = new System.Windows.Forms.CheckBox();
        this.cbScheduleEOD = new System.Windows.Forms.CheckBox();
        this.btnConfigFileSelect = new System.Windows.Forms.Button();
        this.btnDefaultFolder = new System.Windows.Forms.Button();
        this.btnDBFileSelect = new System.Windows.Forms.Button();
        this.txtConfigFile = new System.Windows.Forms.TextBox();
        this.lblConfigFile = new System.Windows.Forms.Label();
        this.txtDBConnection = new System.Windows.Forms.TextBox();
        this.lblDBPath = new System.Windows.Forms.Label();
        this.gbHistGen = new System.Windows.Forms.GroupBox();
        this.lblHistGenInstruction = new System.Windows.Forms.Label();
        this.lblHistGenCaution = new System.Windows.Forms.Label();
        this.cbPriority = new System.Windows.Forms.ComboBox();
        this.lblAccountNumber = new System.Windows.Forms.Label();
        this.lblPriority = new System.Windows.Forms.Label();
        this.cbAccountShow = new System.Windows.Forms.CheckBox();
        this.cbAccountHide = new System.Windows.Forms.CheckBox();
        this.btnHistGenPath = new System.Windows.Forms.Button();
        this.txtHistGenPath = new System.Windows.Forms.TextBox();
        this.lblHiddenReport = new System.Windows.Forms.Label();
        this.lblAccountPath = new System.Windows.Forms.Label();
        this.lblHistGenPath = new System.Windows.Forms.Label();
        this.gbTickLog = new System.Windows.Forms.GroupBox();
        this.btnTickLogPath = new System.Windows.Forms.Button();
        this.txtTickLogPath = new System.Windows.Forms.TextBox();
        this.lblTickLogPath = new System.Windows.Forms.Label();
        this.gbOption = new System.Windows.Forms.GroupBox();
        this.lblServiceStatus = new System.Windows.Forms.Label();
        this.OptionLogSelect = new System.Windows.Forms.Button();
        this.txtOptionLogSelect = new System.Windows.Forms.TextBox();
        this.lblOptionNote = new System.Windows.Forms.Label();
        this.lblOptionFolder = new System.Windows.Forms.Label();
        this.btnOptionService = new System.Windows.Forms.Button();
        this.cbOption = new System.Windows.Forms.CheckBox();
        this.gbModules = new System.Windows.Forms.GroupBox();
        this.cbModuleEnable = new System.Windows.Forms.CheckBox();
        this.gbAccount = new System.Windows.Forms.GroupBox();
        this.lblAccountCaption = new System.Windows.Forms.Label();
        this.lblAccountKey = new System.Windows.Forms.Label();
        this.lblAccountCaution = new System.Windows.Forms.Label();
        this.lblAccountUser = new System.Windows.Forms.Label();
        this.lblAccountHost = new System.Windows.Forms.Label();
        this.lblAccountLogin = new System.Windows.Forms.Label();
        this.esLbl = new System.Windows.Forms.Label();
        this.cbEnableTrading = new System.Windows.Forms.CheckBox();
        this.btnLogSelect = new System.Windows.Forms.Button();
        this.txtAccountUser = new System.Windows.Forms.TextBox();
        this.txtAccountKey = new System.Windows.Forms.TextBox();
        this.txtAccountHost = new System.Windows.Forms.TextBox();
        this.txtLogSelect = new System.Windows.Forms.TextBox();
        this.lblLogSelect = new System.Windows.Forms.Label();
        this.cbAccountEnable = new System.Windows.Forms.CheckBox();
        this.gbOther = new System.Windows.Forms.GroupBox();
        this.btnHelperFolder = new System.Windows.Forms.Button();
        this.InstallHelperWarning = new System.Windows.Forms.Label();
        this.cbHelperEnable = new System.Windows.Forms.CheckBox();
        this.btnHelperPick = new System.Windows.Forms.Button();
        this.txtHelperPath = new System.Windows.Forms.TextBox();
        this.lblHelperPath = new System.Windows.Forms.Label();
        this.gbDBConnection.SuspendLayout();
        this.gbHistGen.SuspendLayout();
        this.gbTickLog.SuspendLayout();
        this.gbOption.SuspendLayout();
        this.gbModules.SuspendLayout();
        this.gbAccount.SuspendLayout();
        this.gbOther.SuspendLayout();
        this.SuspendLayout();
        // 
        // gbDBConnection
        // 
        this.gbDBConnection.Controls.Add(this.lblSQLInstruction);
        this.gbDBConnection.Controls.Add(this.lblAccCaution);
        this.gbDBConnection.Controls.Add(this.cbServiceVerify);
        this.gbDBConnection.Controls.Add(this.cbMultipleAccount);
        this.gbDBConnection.Controls.Add(this.cbScheduleEOD);
        this.gbDBConnection.Controls.Add(this.btnConfigFileSelect);
        this.gbDBConnection.Controls.Add(this.btnDefaultFolder);
        this.gbDBConnection.Controls.Add(this.btnDBFileSelect);
        this.gbDBConnection.Controls.Add(this.txtConfigFile);
        this.gbDBConnection.Controls.Add(this.lblConfigFile);
        this.gbDBConnection.Controls.Add(this.txtDBConnection);
        this.gbDBConnection.Controls.Add(this.lblDBPath);
        this.gbDBConnection.Location = new System.Drawing.Point(13, 11);
        this.gbDBConnection.Name = StringResources.DecodeString(-1158592570);
        this.gbDBConnection.Size = new System.Drawing.Size(383, 319);
        this.gbDBConnection.TabIndex = 0;
        this.gbDBConnection.TabStop = false;
        // 
        // lblSQLInstruction
        // 
        this.lblSQLInstruction.Font = new System.Drawing.Font(StringResources.DecodeString(-1158624164), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblSQLInstruction.ForeColor = System.Drawing.Color.Red;
        this.lblSQLInstruction.Location = new System.Drawing.Point(14, 172);
        this.lblSQLInstruction.Name = StringResources.DecodeString(-1158592514);
        this.lblSQLInstruction.Size = new System.Drawing.Size(357, 106);
        this.lblSQLInstruction.TabIndex = 14;
        this.lblSQLInstruction.Text = resources.GetString(StringResources.DecodeString(-1158592536));
        // 
        // lblAccCaution
        // 
        this.lblAccCaution.AutoSize = true;
        this.lblAccCaution.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblAccCaution.Location = new System.Drawing.Point(12, 154);
        this.lblAccCaution.Name = StringResources.DecodeString(-1158592611);
        this.lblAccCaution.Size = new System.Drawing.Size(251, 13);
        this.lblAccCaution.TabIndex = 13;
        this.lblAccCaution.Text = StringResources.DecodeString(-1158592625);
        // 
        // cbServiceVerify
        // 
        this.cbServiceVerify.AutoSize = true;
        this.cbServiceVerify.Location = new System.Drawing.Point(19, 91);
        this.cbServiceVerify.Name = StringResources.DecodeString(-1158592417);
        this.cbServiceVerify.Size = new System.Drawing.Size(91, 17);
        this.cbServiceVerify.TabIndex = 4;
        this.cbServiceVerify.Text = StringResources.DecodeString(-1158592394);
        this.cbServiceVerify.UseVisualStyleBackColor = true;
        this.cbServiceVerify.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // cbMultipleAccount
        // 
        this.cbMultipleAccount.AutoSize = true;
        this.cbMultipleAccount.Location = new System.Drawing.Point(19, 111);
        this.cbMultipleAccount.Name = StringResources.DecodeString(-1158592406);
        this.cbMultipleAccount.Size = new System.Drawing.Size(270, 17);
        this.cbMultipleAccount.TabIndex = 3;
        this.cbMultipleAccount.Text = StringResources.DecodeString(-1158592501);
        this.cbMultipleAccount.UseVisualStyleBackColor = true;
        this.cbMultipleAccount.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // cbScheduleEOD
        // 
        this.cbScheduleEOD.AutoSize = true;
        this.cbScheduleEOD.Location = new System.Drawing.Point(19, 129);
        this.cbScheduleEOD.Name = StringResources.DecodeString(-1158592291);
        this.cbScheduleEOD.Size = new System.Drawing.Size(310, 17);
        this.cbScheduleEOD.TabIndex = 3;
        this.cbScheduleEOD.Text = StringResources.DecodeString(-1158592257);
        this.cbScheduleEOD.UseVisualStyleBackColor = true;
        this.cbScheduleEOD.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // btnConfigFileSelect
        // 
        this.btnConfigFileSelect.Location = new System.Drawing.Point(352, 65);
        this.btnConfigFileSelect.Name = StringResources.DecodeString(-1158673458);
        this.btnConfigFileSelect.Size = new System.Drawing.Size(29, 23);
        this.btnConfigFileSelect.TabIndex = 2;
        this.btnConfigFileSelect.Text = StringResources.DecodeString(-1158592324);
        this.btnConfigFileSelect.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnConfigFileSelect.UseVisualStyleBackColor = true;
        this.btnConfigFileSelect.Click += new System.EventHandler(this.SelectConfigFile);
        // 
        // btnDefaultFolder
        // 
        this.btnDefaultFolder.Location = new System.Drawing.Point(214, 38);
        this.btnDefaultFolder.Name = StringResources.DecodeString(-1158592342);
        this.btnDefaultFolder.Size = new System.Drawing.Size(134, 22);
        this.btnDefaultFolder.TabIndex = 2;
        this.btnDefaultFolder.Text = StringResources.DecodeString(-1158614648);
        this.btnDefaultFolder.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnDefaultFolder.UseVisualStyleBackColor = true;
        this.btnDefaultFolder.Click += new System.EventHandler(this.SelectDefaultFolder);
        // 
        // btnDBFileSelect
        // 
        this.btnDBFileSelect.Location = new System.Drawing.Point(104, 38);
        this.btnDBFileSelect.Name = StringResources.DecodeString(-1158673518);
        this.btnDBFileSelect.Size = new System.Drawing.Size(104, 22);
        this.btnDBFileSelect.TabIndex = 2;
        this.btnDBFileSelect.Text = StringResources.DecodeString(-1158592179);
        this.btnDBFileSelect.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnDBFileSelect.UseVisualStyleBackColor = true;
        this.btnDBFileSelect.Click += new System.EventHandler(this.SelectDBFile);
        // 
        // txtConfigFile
        // 
        this.txtConfigFile.Location = new System.Drawing.Point(104, 66);
        this.txtConfigFile.Name = StringResources.DecodeString(-1158673525);
        this.txtConfigFile.Size = new System.Drawing.Size(244, 20);
        this.txtConfigFile.TabIndex = 1;
        this.txtConfigFile.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblConfigFile
        // 
        this.lblConfigFile.AutoSize = true;
        this.lblConfigFile.Location = new System.Drawing.Point(16, 68);
        this.lblConfigFile.Name = StringResources.DecodeString(-1158662835);
        this.lblConfigFile.Size = new System.Drawing.Size(82, 13);
        this.lblConfigFile.TabIndex = 0;
        this.lblConfigFile.Text = StringResources.DecodeString(-1158673476);
        // 
        // txtDBConnection
        // 
        this.txtDBConnection.Location = new System.Drawing.Point(104, 16);
        this.txtDBConnection.Name = StringResources.DecodeString(-1158673322);
        this.txtDBConnection.Size = new System.Drawing.Size(273, 20);
        this.txtDBConnection.TabIndex = 1;
        this.txtDBConnection.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblDBPath
        // 
        this.lblDBPath.AutoSize = true;
        this.lblDBPath.Location = new System.Drawing.Point(16, 18);
        this.lblDBPath.Name = StringResources.DecodeString(-1158644897);
        this.lblDBPath.Size = new System.Drawing.Size(77, 13);
        this.lblDBPath.TabIndex = 0;
        this.lblDBPath.Text = StringResources.DecodeString(-1158673329);
        // 
        // gbHistGen
        // 
        this.gbHistGen.Controls.Add(this.lblHistGenInstruction);
        this.gbHistGen.Controls.Add(this.lblHistGenCaution);
        this.gbHistGen.Controls.Add(this.cbPriority);
        this.gbHistGen.Controls.Add(this.lblAccountNumber);
        this.gbHistGen.Controls.Add(this.lblPriority);
        this.gbHistGen.Controls.Add(this.cbAccountShow);
        this.gbHistGen.Controls.Add(this.cbAccountHide);
        this.gbHistGen.Controls.Add(this.btnHistGenPath);
        this.gbHistGen.Controls.Add(this.txtHistGenPath);
        this.gbHistGen.Controls.Add(this.lblHiddenReport);
        this.gbHistGen.Controls.Add(this.lblAccountPath);
        this.gbHistGen.Controls.Add(this.lblHistGenPath);
        this.gbHistGen.Location = new System.Drawing.Point(11, 345);
        this.gbHistGen.Name = StringResources.DecodeString(-1158592153);
        this.gbHistGen.Size = new System.Drawing.Size(383, 261);
        this.gbHistGen.TabIndex = 1;
        this.gbHistGen.TabStop = false;
        // 
        // lblHistGenInstruction
        // 
        this.lblHistGenInstruction.Font = new System.Drawing.Font(StringResources.DecodeString(-1158624164), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblHistGenInstruction.ForeColor = System.Drawing.Color.Red;
        this.lblHistGenInstruction.Location = new System.Drawing.Point(20, 115);
        this.lblHistGenInstruction.Name = StringResources.DecodeString(-1158592225);
        this.lblHistGenInstruction.Size = new System.Drawing.Size(357, 114);
        this.lblHistGenInstruction.TabIndex = 12;
        this.lblHistGenInstruction.Text = resources.GetString(StringResources.DecodeString(-1158592247));
        // 
        // lblHistGenCaution
        // 
        this.lblHistGenCaution.AutoSize = true;
        this.lblHistGenCaution.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblHistGenCaution.Location = new System.Drawing.Point(18, 97);
        this.lblHistGenCaution.Name = StringResources.DecodeString(-1158592194);
        this.lblHistGenCaution.Size = new System.Drawing.Size(260, 13);
        this.lblHistGenCaution.TabIndex = 11;
        this.lblHistGenCaution.Text = StringResources.DecodeString(-1158592216);
        // 
        // cbPriority
        // 
        this.cbPriority.FormattingEnabled = true;
        this.cbPriority.Items.AddRange(new object[] {
        StringResources.DecodeString(-1158645046),
        StringResources.DecodeString(-1158644998),
        StringResources.DecodeString(-1158592001),
        StringResources.DecodeString(-1158645014),
        StringResources.DecodeString(-1158645096),
        StringResources.DecodeString(-1158645106)});
        this.cbPriority.Location = new System.Drawing.Point(103, 40);
        this.cbPriority.Name = StringResources.DecodeString(-1158592026);
        this.cbPriority.Size = new System.Drawing.Size(76, 21);
        this.cbPriority.TabIndex = 10;
        this.cbPriority.SelectedIndexChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblAccountNumber
        // 
        this.lblAccountNumber.AutoSize = true;
        this.lblAccountNumber.Location = new System.Drawing.Point(181, 43);
        this.lblAccountNumber.Name = StringResources.DecodeString(-1158592099);
        this.lblAccountNumber.Size = new System.Drawing.Size(50, 13);
        this.lblAccountNumber.TabIndex = 9;
        this.lblAccountNumber.Text = StringResources.DecodeString(-1158592113);
        // 
        // lblPriority
        // 
        this.lblPriority.AutoSize = true;
        this.lblPriority.Location = new System.Drawing.Point(16, 42);
        this.lblPriority.Name = StringResources.DecodeString(-1158674161);
        this.lblPriority.Size = new System.Drawing.Size(78, 13);
        this.lblPriority.TabIndex = 8;
        this.lblPriority.Text = StringResources.DecodeString(-1158592065);
        // 
        // cbAccountShow
        // 
        this.cbAccountShow.AutoSize = true;
        this.cbAccountShow.Location = new System.Drawing.Point(237, 37);
        this.cbAccountShow.Name = StringResources.DecodeString(-1158591919);
        this.cbAccountShow.Size = new System.Drawing.Size(121, 17);
        this.cbAccountShow.TabIndex = 5;
        this.cbAccountShow.Text = StringResources.DecodeString(-1158591885);
        this.cbAccountShow.UseVisualStyleBackColor = true;
        this.cbAccountShow.Visible = false;
        // 
        // cbAccountHide
        // 
        this.cbAccountHide.AutoSize = true;
        this.cbAccountHide.Location = new System.Drawing.Point(16, 67);
        this.cbAccountHide.Name = StringResources.DecodeString(-1158591895);
        this.cbAccountHide.Size = new System.Drawing.Size(121, 17);
        this.cbAccountHide.TabIndex = 4;
        this.cbAccountHide.Text = StringResources.DecodeString(-1158591996);
        this.cbAccountHide.UseVisualStyleBackColor = true;
        this.cbAccountHide.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // btnHistGenPath
        // 
        this.btnHistGenPath.Location = new System.Drawing.Point(352, 14);
        this.btnHistGenPath.Name = StringResources.DecodeString(-1158591940);
        this.btnHistGenPath.Size = new System.Drawing.Size(29, 23);
        this.btnHistGenPath.TabIndex = 2;
        this.btnHistGenPath.Text = StringResources.DecodeString(-1158592324);
        this.btnHistGenPath.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnHistGenPath.UseVisualStyleBackColor = true;
        this.btnHistGenPath.Click += new System.EventHandler(this.SelectHistGen);
        // 
        // txtHistGenPath
        // 
        this.txtHistGenPath.Location = new System.Drawing.Point(103, 16);
        this.txtHistGenPath.Name = StringResources.DecodeString(-1158591955);
        this.txtHistGenPath.Size = new System.Drawing.Size(245, 20);
        this.txtHistGenPath.TabIndex = 1;
        this.txtHistGenPath.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblHiddenReport
        // 
        this.lblHiddenReport.AutoSize = true;
        this.lblHiddenReport.ForeColor = System.Drawing.Color.Red;
        this.lblHiddenReport.Location = new System.Drawing.Point(238, 55);
        this.lblHiddenReport.Name = StringResources.DecodeString(-1158634683);
        this.lblHiddenReport.Size = new System.Drawing.Size(223, 13);
        this.lblHiddenReport.TabIndex = 0;
        this.lblHiddenReport.Text = StringResources.DecodeString(-1158591808);
        this.lblHiddenReport.Visible = false;
        // 
        // lblAccountPath
        // 
        this.lblAccountPath.AutoSize = true;
        this.lblAccountPath.ForeColor = System.Drawing.Color.Red;
        this.lblAccountPath.Location = new System.Drawing.Point(136, 68);
        this.lblAccountPath.Name = StringResources.DecodeString(-1158611473);
        this.lblAccountPath.Size = new System.Drawing.Size(248, 13);
        this.lblAccountPath.TabIndex = 0;
        this.lblAccountPath.Text = StringResources.DecodeString(-1158591847);
        // 
        // lblHistGenPath
        // 
        this.lblHistGenPath.AutoSize = true;
        this.lblHistGenPath.Location = new System.Drawing.Point(16, 18);
        this.lblHistGenPath.Name = StringResources.DecodeString(-1158651922);
        this.lblHistGenPath.Size = new System.Drawing.Size(86, 13);
        this.lblHistGenPath.TabIndex = 0;
        this.lblHistGenPath.Text = StringResources.DecodeString(-1158591657);
        // 
        // gbTickLog
        // 
        this.gbTickLog.Controls.Add(this.btnTickLogPath);
        this.gbTickLog.Controls.Add(this.txtTickLogPath);
        this.gbTickLog.Controls.Add(this.lblTickLogPath);
        this.gbTickLog.Location = new System.Drawing.Point(818, 275);
        this.gbTickLog.Name = StringResources.DecodeString(-1158591671);
        this.gbTickLog.Size = new System.Drawing.Size(383, 42);
        this.gbTickLog.TabIndex = 0;
        this.gbTickLog.TabStop = false;
        // 
        // btnTickLogPath
        // 
        this.btnTickLogPath.Location = new System.Drawing.Point(352, 14);
        this.btnTickLogPath.Name = StringResources.DecodeString(-1158591645);
        this.btnTickLogPath.Size = new System.Drawing.Size(29, 23);
        this.btnTickLogPath.TabIndex = 2;
        this.btnTickLogPath.Text = StringResources.DecodeString(-1158592324);
        this.btnTickLogPath.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnTickLogPath.UseVisualStyleBackColor = true;
        this.btnTickLogPath.Click += new System.EventHandler(this.SelectTickLogFolder);
        // 
        // txtTickLogPath
        // 
        this.txtTickLogPath.Location = new System.Drawing.Point(104, 16);
        this.txtTickLogPath.Name = StringResources.DecodeString(-1158591724);
        this.txtTickLogPath.Size = new System.Drawing.Size(244, 20);
        this.txtTickLogPath.TabIndex = 1;
        this.txtTickLogPath.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblTickLogPath
        // 
        this.lblTickLogPath.AutoSize = true;
        this.lblTickLogPath.Location = new System.Drawing.Point(16, 18);
        this.lblTickLogPath.Name = StringResources.DecodeString(-1158651990);
        this.lblTickLogPath.Size = new System.Drawing.Size(62, 13);
        this.lblTickLogPath.TabIndex = 0;
        this.lblTickLogPath.Text = StringResources.DecodeString(-1158591732);
        // 
        // gbOption
        // 
        this.gbOption.Controls.Add(this.lblServiceStatus);
        this.gbOption.Controls.Add(this.OptionLogSelect);
        this.gbOption.Controls.Add(this.txtOptionLogSelect);
        this.gbOption.Controls.Add(this.lblOptionNote);
        this.gbOption.Controls.Add(this.lblOptionFolder);
        this.gbOption.Controls.Add(this.btnOptionService);
        this.gbOption.Controls.Add(this.cbOption);
        this.gbOption.Location = new System.Drawing.Point(820, 157);
        this.gbOption.Name = StringResources.DecodeString(-1158591710);
        this.gbOption.Size = new System.Drawing.Size(383, 105);
        this.gbOption.TabIndex = 1;
        this.gbOption.TabStop = false;
        this.gbOption.Visible = false;
        // 
        // lblServiceStatus
        // 
        this.lblServiceStatus.AutoSize = true;
        this.lblServiceStatus.Location = new System.Drawing.Point(318, 21);
        this.lblServiceStatus.Name = StringResources.DecodeString(-1158591528);
        this.lblServiceStatus.Size = new System.Drawing.Size(41, 13);
        this.lblServiceStatus.TabIndex = 6;
        this.lblServiceStatus.Text = StringResources.DecodeString(-1158591538);
        // 
        // OptionLogSelect
        // 
        this.OptionLogSelect.Location = new System.Drawing.Point(352, 38);
        this.OptionLogSelect.Name = StringResources.DecodeString(-1158591496);
        this.OptionLogSelect.Size = new System.Drawing.Size(29, 23);
        this.OptionLogSelect.TabIndex = 5;
        this.OptionLogSelect.Text = StringResources.DecodeString(-1158592324);
        this.OptionLogSelect.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.OptionLogSelect.UseVisualStyleBackColor = true;
        this.OptionLogSelect.Click += new System.EventHandler(this.SelectOptFolder);
        // 
        // txtOptionLogSelect
        // 
        this.txtOptionLogSelect.Location = new System.Drawing.Point(139, 41);
        this.txtOptionLogSelect.Name = StringResources.DecodeString(-1158591600);
        this.txtOptionLogSelect.Size = new System.Drawing.Size(209, 20);
        this.txtOptionLogSelect.TabIndex = 4;
        this.txtOptionLogSelect.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblOptionNote
        // 
        this.lblOptionNote.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
        this.lblOptionNote.Location = new System.Drawing.Point(16, 66);
        this.lblOptionNote.Name = StringResources.DecodeString(-1158674268);
        this.lblOptionNote.Size = new System.Drawing.Size(361, 36);
        this.lblOptionNote.TabIndex = 3;
        this.lblOptionNote.Text = StringResources.DecodeString(-1158591608);
        // 
        // lblOptionFolder
        // 
        this.lblOptionFolder.AutoSize = true;
        this.lblOptionFolder.Location = new System.Drawing.Point(16, 43);
        this.lblOptionFolder.Name = StringResources.DecodeString(-1158662315);
        this.lblOptionFolder.Size = new System.Drawing.Size(86, 13);
        this.lblOptionFolder.TabIndex = 3;
        this.lblOptionFolder.Text = StringResources.DecodeString(-1158612738);
        // 
        // btnOptionService
        // 
        this.btnOptionService.BackColor = System.Drawing.Color.Gold;
        this.btnOptionService.Location = new System.Drawing.Point(233, 15);
        this.btnOptionService.Margin = new System.Windows.Forms.Padding(2);
        this.btnOptionService.Name = StringResources.DecodeString(-1158591388);
        this.btnOptionService.Size = new System.Drawing.Size(75, 23);
        this.btnOptionService.TabIndex = 2;
        this.btnOptionService.Text = StringResources.DecodeString(-1158580490);
        this.btnOptionService.UseVisualStyleBackColor = false;
        this.btnOptionService.Click += new System.EventHandler(this.btnOptionService_Click);
        // 
        // cbOption
        // 
        this.cbOption.AutoSize = true;
        this.cbOption.Location = new System.Drawing.Point(17, 18);
        this.cbOption.Name = StringResources.DecodeString(-1158591457);
        this.cbOption.Size = new System.Drawing.Size(121, 17);
        this.cbOption.TabIndex = 0;
        this.cbOption.Text = StringResources.DecodeString(-1158591438);
        this.cbOption.UseVisualStyleBackColor = true;
        this.cbOption.CheckedChanged += new System.EventHandler(this.OptionService);
        // 
        // gbModules
        // 
        this.gbModules.Controls.Add(this.cbModuleEnable);
        this.gbModules.Location = new System.Drawing.Point(818, 337);
        this.gbModules.Name = StringResources.DecodeString(-1158591446);
        this.gbModules.Size = new System.Drawing.Size(383, 42);
        this.gbModules.TabIndex = 2;
        this.gbModules.TabStop = false;
        // 
        // cbModuleEnable
        // 
        this.cbModuleEnable.AutoSize = true;
        this.cbModuleEnable.Location = new System.Drawing.Point(18, 18);
        this.cbModuleEnable.Name = StringResources.DecodeString(-1158591266);
        this.cbModuleEnable.Size = new System.Drawing.Size(120, 17);
        this.cbModuleEnable.TabIndex = 0;
        this.cbModuleEnable.Text = StringResources.DecodeString(-1158591237);
        this.cbModuleEnable.UseVisualStyleBackColor = true;
        this.cbModuleEnable.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // gbAccount
        // 
        this.gbAccount.Controls.Add(this.lblAccountCaption);
        this.gbAccount.Controls.Add(this.lblAccountKey);
        this.gbAccount.Controls.Add(this.lblAccountCaution);
        this.gbAccount.Controls.Add(this.lblAccountUser);
        this.gbAccount.Controls.Add(this.lblAccountHost);
        this.gbAccount.Controls.Add(this.lblAccountLogin);
        this.gbAccount.Controls.Add(this.esLbl);
        this.gbAccount.Controls.Add(this.cbEnableTrading);
        this.gbAccount.Controls.Add(this.btnLogSelect);
        this.gbAccount.Controls.Add(this.txtAccountUser);
        this.gbAccount.Controls.Add(this.txtAccountKey);
        this.gbAccount.Controls.Add(this.txtAccountHost);
        this.gbAccount.Controls.Add(this.txtLogSelect);
        this.gbAccount.Controls.Add(this.lblLogSelect);
        this.gbAccount.Controls.Add(this.cbAccountEnable);
        this.gbAccount.Location = new System.Drawing.Point(415, 22);
        this.gbAccount.Name = StringResources.DecodeString(-1158591341);
        this.gbAccount.Size = new System.Drawing.Size(383, 310);
        this.gbAccount.TabIndex = 3;
        this.gbAccount.TabStop = false;
        this.gbAccount.Visible = false;
        // 
        // lblAccountCaption
        // 
        this.lblAccountCaption.Font = new System.Drawing.Font(StringResources.DecodeString(-1158624164), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblAccountCaption.ForeColor = System.Drawing.Color.Red;
        this.lblAccountCaption.Location = new System.Drawing.Point(18, 202);
        this.lblAccountCaption.Name = StringResources.DecodeString(-1158591350);
        this.lblAccountCaption.Size = new System.Drawing.Size(357, 106);
        this.lblAccountCaption.TabIndex = 12;
        this.lblAccountCaption.Text = resources.GetString(StringResources.DecodeString(-1158591308));
        // 
        // lblAccountKey
        // 
        this.lblAccountKey.AutoSize = true;
        this.lblAccountKey.Location = new System.Drawing.Point(46, 160);
        this.lblAccountKey.Name = StringResources.DecodeString(-1158591319);
        this.lblAccountKey.Size = new System.Drawing.Size(44, 13);
        this.lblAccountKey.TabIndex = 11;
        this.lblAccountKey.Text = StringResources.DecodeString(-1158591141);
        // 
        // lblAccountCaution
        // 
        this.lblAccountCaution.AutoSize = true;
        this.lblAccountCaution.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblAccountCaution.Location = new System.Drawing.Point(16, 184);
        this.lblAccountCaution.Name = StringResources.DecodeString(-1158591164);
        this.lblAccountCaution.Size = new System.Drawing.Size(224, 13);
        this.lblAccountCaution.TabIndex = 11;
        this.lblAccountCaution.Text = StringResources.DecodeString(-1158591114);
        // 
        // lblAccountUser
        // 
        this.lblAccountUser.AutoSize = true;
        this.lblAccountUser.Location = new System.Drawing.Point(45, 138);
        this.lblAccountUser.Name = StringResources.DecodeString(-1158591229);
        this.lblAccountUser.Size = new System.Drawing.Size(59, 13);
        this.lblAccountUser.TabIndex = 11;
        this.lblAccountUser.Text = StringResources.DecodeString(-1158591219);
        // 
        // lblAccountHost
        // 
        this.lblAccountHost.AutoSize = true;
        this.lblAccountHost.Location = new System.Drawing.Point(46, 118);
        this.lblAccountHost.Name = StringResources.DecodeString(-1158591172);
        this.lblAccountHost.Size = new System.Drawing.Size(39, 13);
        this.lblAccountHost.TabIndex = 11;
        this.lblAccountHost.Text = StringResources.DecodeString(-1158591186);
        // 
        // lblAccountLogin
        // 
        this.lblAccountLogin.AutoSize = true;
        this.lblAccountLogin.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblAccountLogin.Location = new System.Drawing.Point(16, 99);
        this.lblAccountLogin.Name = StringResources.DecodeString(-1158673967);
        this.lblAccountLogin.Size = new System.Drawing.Size(85, 13);
        this.lblAccountLogin.TabIndex = 10;
        this.lblAccountLogin.Text = StringResources.DecodeString(-1158591016);
        // 
        // esLbl
        // 
        this.esLbl.AutoSize = true;
        this.esLbl.ForeColor = System.Drawing.Color.Red;
        this.esLbl.Location = new System.Drawing.Point(120, 71);
        this.esLbl.Name = StringResources.DecodeString(-1158590989);
        this.esLbl.Size = new System.Drawing.Size(177, 13);
        this.esLbl.TabIndex = 9;
        this.esLbl.Text = StringResources.DecodeString(-1158590979);
        // 
        // cbEnableTrading
        // 
        this.cbEnableTrading.AutoSize = true;
        this.cbEnableTrading.Checked = true;
        this.cbEnableTrading.CheckState = System.Windows.Forms.CheckState.Checked;
        this.cbEnableTrading.Location = new System.Drawing.Point(17, 69);
        this.cbEnableTrading.Name = StringResources.DecodeString(-1158591095);
        this.cbEnableTrading.Size = new System.Drawing.Size(96, 17);
        this.cbEnableTrading.TabIndex = 8;
        this.cbEnableTrading.Text = StringResources.DecodeString(-1158591065);
        this.cbEnableTrading.UseVisualStyleBackColor = true;
        this.cbEnableTrading.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // btnLogSelect
        // 
        this.btnLogSelect.Location = new System.Drawing.Point(352, 38);
        this.btnLogSelect.Name = StringResources.DecodeString(-1158590886);
        this.btnLogSelect.Size = new System.Drawing.Size(29, 23);
        this.btnLogSelect.TabIndex = 5;
        this.btnLogSelect.Text = StringResources.DecodeString(-1158592324);
        this.btnLogSelect.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnLogSelect.UseVisualStyleBackColor = true;
        this.btnLogSelect.Click += new System.EventHandler(this.SelectLogFile);
        // 
        // txtAccountUser
        // 
        this.txtAccountUser.Location = new System.Drawing.Point(139, 134);
        this.txtAccountUser.Name = StringResources.DecodeString(-1158590864);
        this.txtAccountUser.Size = new System.Drawing.Size(138, 20);
        this.txtAccountUser.TabIndex = 4;
        this.txtAccountUser.Text = StringResources.DecodeString(-1158590869);
        this.txtAccountUser.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // txtAccountKey
        // 
        this.txtAccountKey.Location = new System.Drawing.Point(139, 155);
        this.txtAccountKey.Name = StringResources.DecodeString(-1158590960);
        this.txtAccountKey.Size = new System.Drawing.Size(138, 20);
        this.txtAccountKey.TabIndex = 4;
        this.txtAccountKey.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // txtAccountHost
        // 
        this.txtAccountHost.Location = new System.Drawing.Point(139, 113);
        this.txtAccountHost.Name = StringResources.DecodeString(-1158590971);
        this.txtAccountHost.Size = new System.Drawing.Size(138, 20);
        this.txtAccountHost.TabIndex = 4;
        this.txtAccountHost.Text = StringResources.DecodeString(-1158590869);
        this.txtAccountHost.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // txtLogSelect
        // 
        this.txtLogSelect.Location = new System.Drawing.Point(139, 41);
        this.txtLogSelect.Name = StringResources.DecodeString(-1158613040);
        this.txtLogSelect.Size = new System.Drawing.Size(209, 20);
        this.txtLogSelect.TabIndex = 4;
        this.txtLogSelect.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblLogSelect
        // 
        this.lblLogSelect.AutoSize = true;
        this.lblLogSelect.Location = new System.Drawing.Point(14, 44);
        this.lblLogSelect.Name = StringResources.DecodeString(-1158590917);
        this.lblLogSelect.Size = new System.Drawing.Size(100, 13);
        this.lblLogSelect.TabIndex = 3;
        this.lblLogSelect.Text = StringResources.DecodeString(-1158613022);
        // 
        // cbAccountEnable
        // 
        this.cbAccountEnable.AutoSize = true;
        this.cbAccountEnable.Location = new System.Drawing.Point(17, 18);
        this.cbAccountEnable.Name = StringResources.DecodeString(-1158590932);
        this.cbAccountEnable.Size = new System.Drawing.Size(161, 17);
        this.cbAccountEnable.TabIndex = 0;
        this.cbAccountEnable.Text = StringResources.DecodeString(-1158613065);
        this.cbAccountEnable.UseVisualStyleBackColor = true;
        this.cbAccountEnable.CheckedChanged += new System.EventHandler(this.cbAccountEnable_Checked);
        // 
        // gbOther
        // 
        this.gbOther.Controls.Add(this.btnHelperFolder);
        this.gbOther.Controls.Add(this.InstallHelperWarning);
        this.gbOther.Controls.Add(this.cbHelperEnable);
        this.gbOther.Controls.Add(this.btnHelperPick);
        this.gbOther.Controls.Add(this.txtHelperPath);
        this.gbOther.Controls.Add(this.lblHelperPath);
        this.gbOther.Location = new System.Drawing.Point(820, 11);
        this.gbOther.Name = StringResources.DecodeString(-1158590772);
        this.gbOther.Size = new System.Drawing.Size(383, 133);
        this.gbOther.TabIndex = 4;
        this.gbOther.TabStop = false;
        this.gbOther.Visible = false;
        // 
        // btnHelperFolder
        // 
        this.btnHelperFolder.Location = new System.Drawing.Point(139, 33);
        this.btnHelperFolder.Name = StringResources.DecodeString(-1158590742);
        this.btnHelperFolder.Size = new System.Drawing.Size(104, 22);
        this.btnHelperFolder.TabIndex = 5;
        this.btnHelperFolder.Text = StringResources.DecodeString(-1158592179);
        this.btnHelperFolder.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnHelperFolder.UseVisualStyleBackColor = true;
        this.btnHelperFolder.Click += new System.EventHandler(this.SelectHelperFolder);
        // 
        // InstallHelperWarning
        // 
        this.InstallHelperWarning.ForeColor = System.Drawing.Color.Red;
        this.InstallHelperWarning.Location = new System.Drawing.Point(18, 85);
        this.InstallHelperWarning.Name = StringResources.DecodeString(-1158591538);
        this.InstallHelperWarning.Size = new System.Drawing.Size(360, 36);
        this.InstallHelperWarning.TabIndex = 4;
        this.InstallHelperWarning.Text = StringResources.DecodeString(-1158590843);
        // 
        // cbHelperEnable
        // 
        this.cbHelperEnable.AutoSize = true;
        this.cbHelperEnable.Location = new System.Drawing.Point(18, 23);
        this.cbHelperEnable.Name = StringResources.DecodeString(-1158590692);
        this.cbHelperEnable.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.cbHelperEnable.Size = new System.Drawing.Size(118, 17);
        this.cbHelperEnable.TabIndex = 3;
        this.cbHelperEnable.Text = StringResources.DecodeString(-1158614509);
        this.cbHelperEnable.UseVisualStyleBackColor = true;
        this.cbHelperEnable.CheckedChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // btnHelperPick
        // 
        this.btnHelperPick.Location = new System.Drawing.Point(242, 33);
        this.btnHelperPick.Name = StringResources.DecodeString(-1158590664);
        this.btnHelperPick.Size = new System.Drawing.Size(134, 22);
        this.btnHelperPick.TabIndex = 2;
        this.btnHelperPick.Text = StringResources.DecodeString(-1158614648);
        this.btnHelperPick.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.btnHelperPick.UseVisualStyleBackColor = true;
        this.btnHelperPick.Click += new System.EventHandler(this.SelectHelper);
        // 
        // txtHelperPath
        // 
        this.txtHelperPath.Location = new System.Drawing.Point(104, 58);
        this.txtHelperPath.Name = StringResources.DecodeString(-1158590499);
        this.txtHelperPath.Size = new System.Drawing.Size(273, 20);
        this.txtHelperPath.TabIndex = 1;
        this.txtHelperPath.TextChanged += new System.EventHandler(this.InvalidUIData);
        // 
        // lblHelperPath
        // 
        this.lblHelperPath.AutoSize = true;
        this.lblHelperPath.Location = new System.Drawing.Point(15, 61);
        this.lblHelperPath.Name = StringResources.DecodeString(-1158590479);
        this.lblHelperPath.Size = new System.Drawing.Size(84, 13);
        this.lblHelperPath.TabIndex = 0;
        this.lblHelperPath.Text = StringResources.DecodeString(-1158614462);
        // 
        // SettingsPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.gbOther);
        this.Controls.Add(this.gbAccount);
        this.Controls.Add(this.gbModules);
        this.Controls.Add(this.gbOption);
        this.Controls.Add(this.gbHistGen);
        this.Controls.Add(this.gbTickLog);
        this.Controls.Add(this.gbDBConnection);
        this.Name = StringResources.DecodeString(-1158590493);
        this.Size = new System.Drawing.Size(1219, 667);
        this.gbDBConnection.ResumeLayout(false);
        this.gbDBConnection.PerformLayout();
        this.gbHistGen.ResumeLayout(false);
        this.gbHistGen.PerformLayout();
        this.gbTickLog.ResumeLayout(false);
        this.gbTickLog.PerformLayout();
        this.gbOption.ResumeLayout(false);
        this.gbOption.PerformLayout();
        this.gbModules.ResumeLayout(false);
        this.gbModules.PerformLayout();
        this.gbAccount.ResumeLayout(false);
        this.gbAccount.PerformLayout();
        this.gbOther.ResumeLayout(false);
        this.gbOther.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
    #endregion

    /// <summary>
    /// Handles calls from the dialog. UIInternal forwards variableIn as the action code. GetData
    /// returns dataChanged only when variableIn equals ResultCode.Success. Every other case returns
    /// null. Entry and exit are both logged at debug level.
    /// </summary>
    public override object Dispatch(UiLayer functionIn, int variableIn, object inputOne, object inputTwo)
    {
        object tmpOut = null;
        Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158590566), new object[] { functionIn });
        switch (functionIn)
        {
            case UiLayer.UIInternal:
                tmpOut = DataTransferInternal(variableIn, inputTwo);
                break;
            case UiLayer.GetData:
                ResultCode desStr = (ResultCode)variableIn;
                if (desStr == ResultCode.Success)
                {
                    tmpOut = dataChanged;
                }
                break;
        }
        Diagnostics.Log(TraceCategory.Debug, StringResources.DecodeString(-1158590556), new object[] { functionIn });
        return tmpOut;
    }

    /// <summary>
    /// Maps the action code to a boxed bool. Apply and Ok both save, Cancel returns true without
    /// touching the store or the flag, and Validate runs VerifySettings. An unknown code returns
    /// null.
    /// </summary>
    private object DataTransferInternal(int funcCallType, object myVariablesIn)
    {
        object myReturn = null;

        switch ((ActionKind2)funcCallType)
        {
            case ActionKind2.Apply:
                myReturn = SaveInformation();
                break;

            case ActionKind2.Cancel:
                myReturn = true;
                break;

            case ActionKind2.Ok:
                myReturn = SaveInformation();
                break;

            case ActionKind2.Validate:
                myReturn = VerifySettings();
                break;
        }

        return myReturn;
    }

    /// <summary>
    /// Common values and toggles load whatever the tab, while the HistGen, Account and Other values
    /// load only when their group is visible. The local flag here is what the constructor stores
    /// into the field.
    /// </summary>
    private bool LoadInformation()
    {
        bool dataChanged = false;
        txtDBConnection.Text = CredentialStore.LoadTextFour();
        cbServiceVerify.Checked = CredentialStore.LoadToggleNine();
        txtConfigFile.Text = CredentialStore.LoadTextSix();
        cbScheduleEOD.Checked = CredentialStore.LoadToggleTen();
        cbMultipleAccount.Checked = CredentialStore.LoadToggleEleven();
        cbModuleEnable.Checked = CredentialStore.LoadToggleNineteen();

        if (gbHistGen.Visible)
        {
            // The stored limit is converted to text so it can match one of the combo box's string
            // items.
            cbPriority.SelectedItem = CredentialStore.LoadLimit().ToString();
            cbAccountHide.Checked = CredentialStore.LoadToggleFourteen();
            cbAccountShow.Checked = CredentialStore.LoadToggleFifteen();
        }

        if (gbAccount.Visible)
        {
            string tmp = CredentialStore.LoadTextSeven();
            // The key box is filled from LicenseManager rather than from the store, and
            // SaveInformation never writes it back.
            txtAccountKey.Text = LicenseManager.GetProductFileBase();
            // With no stored log folder, the documents folder is used if it exists. For example,
            // documents folder D:\Docs and account A1 create D:\Docs\<resource name>\A1 if
            // missing, put D:\Docs in the box, and mark the page changed so Save persists it.
            if (string.IsNullOrEmpty(tmp))
            {
                tmp = FolderLocator.GetDocumentsFolder();
                if (!string.IsNullOrEmpty(tmp) && Directory.Exists(tmp))
                {
                    string tmpAccount = PathProvider.GetAccountName();
                    string tmpFolder = Path.Combine(tmp, StringResources.DecodeString(-1158579765));
                    tmpFolder = Path.Combine(tmpFolder, tmpAccount);
                    if (!Directory.Exists(tmpFolder))
                        Directory.CreateDirectory(tmpFolder);

                    txtLogSelect.Text = tmp;
                    dataChanged = true;
                }
            }
            else
                txtLogSelect.Text = tmp;

            cbAccountEnable.Checked = CredentialStore.LoadToggleTwelve();
            cbEnableTrading.Checked = CredentialStore.LoadToggleThirteen();
        }

        if (gbOther.Visible)
        {
            txtHelperPath.Text = CredentialStore.LoadTextFourteen();
            cbHelperEnable.Checked = CredentialStore.LoadToggleTwenty();
        }

        // These two paths load whatever the tab, but only the tick log path is saved
        // unconditionally.
        txtHistGenPath.Text = CredentialStore.LoadTextNine();
        txtTickLogPath.Text = CredentialStore.LoadTextEight();
        bool flagOption = CredentialStore.LoadToggleEighteen();
        cbOption.Checked = flagOption;
        MessageBus.Dispatch(UiLayer.GetUIResource, 0, this, null);

        string tmpService = CredentialStore.LoadTextTwelve();
        // A case-insensitive match with the stored state string shows the second button caption
        // and a green status; any other value, including empty, shows the first caption and
        // orange-red. btnOptionService_Click uses the caption as its state, so these captions must
        // match the ones it compares.
        if (string.Compare(tmpService, StringResources.DecodeString(-1158583162), true) == 0)
        {
            btnOptionService.Text = StringResources.DecodeString(-1158593998);
            lblServiceStatus.Text = StringResources.DecodeString(-1158598539);
            lblServiceStatus.BackColor = Color.Green;
        }
        else
        {
            btnOptionService.Text = StringResources.DecodeString(-1158580490);
            lblServiceStatus.Text = StringResources.DecodeString(-1158598553);
            lblServiceStatus.BackColor = Color.OrangeRed;
        }

        // With the option service unchecked, the start/stop button and its status label are
        // hidden.
        if (!cbOption.Checked)
        {
            btnOptionService.Visible = false;
            lblServiceStatus.Visible = false;
        }

        string tmpOptionPath = CredentialStore.LoadTextThirteen();
        txtOptionLogSelect.Text = tmpOptionPath;
        return dataChanged;

    }

    /// <summary>
    /// Returns false if either check fails, and each failing check shows its own message box.
    /// </summary>
    private bool VerifySettings()
    {
        bool flagValid = true;
        string tmpMessage = string.Empty;

        // The DB checks run only when the DB group is shown and a folder is entered. The folder
        // must hold a resource-named file, and the config file must exist. Both failures are
        // joined into one message; for example, a good folder with a missing config file yields
        // only the config path text.
        if (gbDBConnection.Visible && !string.IsNullOrEmpty(txtDBConnection.Text))
        {
            string tmpFile = Path.Combine(txtDBConnection.Text, StringResources.DecodeString(-1158598639));
            if (!File.Exists(tmpFile))
                tmpMessage = txtDBConnection.Text + StringResources.DecodeString(-1158598646);

            if (!File.Exists(txtConfigFile.Text))
                tmpMessage = tmpMessage + txtConfigFile.Text + StringResources.DecodeString(-1158598441);
        }

        if (tmpMessage.Length > 0)
        {
            flagValid = false;
            MessageBox.Show(this, tmpMessage, StringResources.DecodeString(-1158592693), MessageBoxButtons.OK);
        }

        // Directory.Exists is false for an empty path, so an empty HistGen box on that tab fails
        // validation.
        if (gbHistGen.Visible && !Directory.Exists(txtHistGenPath.Text))
        {
            MessageBox.Show(StringResources.DecodeString(-1158598455) + txtHistGenPath.Text + StringResources.DecodeString(-1158598417));
            flagValid = false;
        }

        return flagValid;
    }

    /// <summary>
    /// Returns true without writing when nothing changed. It returns false only on a plugin
    /// database conflict, which is detected before any value is stored, so the store stays
    /// untouched and dataChanged stays set.
    /// </summary>
    private bool SaveInformation()
    {
        if (dataChanged)
        {
            if (gbDBConnection.Visible)
            {
                List<string> pluginDbList = MessageBus.Dispatch(UiLayer.GetPluginDbList, -1, this, null) as List<string>;
                string tmpPath = txtDBConnection.Text;
                // If the entered path and each plugin entry end with the same resource string,
                // their last character is dropped before a case-insensitive compare, so the two
                // forms with and without that ending count as the same database.
                if (tmpPath != null && tmpPath.EndsWith(StringResources.DecodeString(-1158598528)))
                    tmpPath = tmpPath.Substring(0, tmpPath.Length - 1);

                if (pluginDbList != null && pluginDbList.Count > 0)
                {
                    foreach (string pluginDb in pluginDbList)
                    {
                        string tmpDb = pluginDb;
                        if (tmpDb != null && tmpDb.EndsWith(StringResources.DecodeString(-1158598528)))
                            tmpDb = tmpDb.Substring(0, tmpDb.Length - 1);

                        if (string.Compare(tmpPath, tmpDb, true) == 0)
                        {
                            MessageBox.Show(tmpPath + StringResources.DecodeString(-1158598520), StringResources.DecodeString(-1158658861));
                            return false;
                        }
                    }
                }
            }

            // Written whatever the tab; values of hidden groups go back as LoadInformation read
            // them, unless their handlers changed them.
            CredentialStore.SaveTextFour(txtDBConnection.Text);
            CredentialStore.SaveTextSix(txtConfigFile.Text);
            CredentialStore.SaveToggleTen(cbScheduleEOD.Checked);
            CredentialStore.SaveToggleEleven(cbMultipleAccount.Checked);
            CredentialStore.SaveToggleNine(cbServiceVerify.Checked);
            CredentialStore.SaveTextEight(txtTickLogPath.Text);
            CredentialStore.SaveToggleEighteen(cbOption.Checked);
            CredentialStore.SaveTextThirteen(txtOptionLogSelect.Text);
            CredentialStore.SaveToggleNineteen(cbModuleEnable.Checked);

            if (gbHistGen.Visible)
            {
                CredentialStore.SaveTextNine(txtHistGenPath.Text);
                CredentialStore.SaveToggleFourteen(cbAccountHide.Checked);
                CredentialStore.SaveToggleFifteen(cbAccountShow.Checked);
                {
                    // Falls back to 1 when nothing is selected or the item text is not an integer;
                    // for example, selecting "5" stores 5.
                    int tmpPriority = 1;
                    if (cbPriority.SelectedItem != null)
                        if (!int.TryParse(cbPriority.SelectedItem.ToString(), out tmpPriority))
                            tmpPriority = 1;
                    CredentialStore.SaveLimit(tmpPriority);
                }
            }

            if (gbOther.Visible)
            {
                CredentialStore.SaveTextFourteen(txtHelperPath.Text);
                CredentialStore.SaveToggleTwenty(cbHelperEnable.Checked);
            }

            if (gbAccount.Visible)
            {
                // The old path is read before saving so a changed location can be announced after
                // the new one is stored.
                string tmpOldPath = CredentialStore.LoadTextSeven();
                bool flagAccountEnable = cbAccountEnable.Checked;
                string tmpPath = txtLogSelect.Text;
                int accountCount = 3;

                // A missing or empty folder disables the account feature and stores an empty path,
                // after showing the path in a message.
                if (!Directory.Exists(tmpPath))
                {
                    MessageBox.Show(StringResources.DecodeString(-1158598292) + tmpPath + StringResources.DecodeString(-1158584428), StringResources.DecodeString(-1158598386));
                    flagAccountEnable = false;
                    tmpPath = string.Empty;
                }

                CredentialStore.SaveToggleTwelve(flagAccountEnable);
                CredentialStore.SaveTextSeven(tmpPath);
                CredentialStore.SaveCount(accountCount);
                CredentialStore.SaveToggleThirteen(cbEnableTrading.Checked);

                // The change message appears only if an old path existed and differs
                // case-insensitively, which includes the case where the new path was just blanked
                // above.
                if (!string.IsNullOrEmpty(tmpOldPath) && string.Compare(tmpOldPath, tmpPath, true) != 0)
                    MessageBox.Show(StringResources.DecodeString(-1158598363), StringResources.DecodeString(-1158598167));

                // When still enabled, makes sure the resource-named subfolder and the account-name
                // folder exist under the chosen path.
                if (flagAccountEnable)
                {
                    string tmpAccount = PathProvider.GetAccountName();
                    tmpPath = Path.Combine(tmpPath, StringResources.DecodeString(-1158579765));
                    tmpPath = Path.Combine(tmpPath, tmpAccount);
                    if (!Directory.Exists(tmpPath))
                        Directory.CreateDirectory(tmpPath);
                }
            }

            dataChanged = false;
        }
        return true;
    }

    /// <summary>
    /// Shared change handler. Unchecking cbAccountHide forces cbAccountShow off. If that box was
    /// checked, its handler runs and re-enters this method once, and the second pass changes
    /// nothing more. The parent receives code 3 and the control that raised the change.
    /// </summary>
    private void InvalidUIData(object funcCallerIn, System.EventArgs e)
    {
        if (!cbAccountHide.Checked)
            cbAccountShow.Checked = false;

        dataChanged = true;
        myParentCaller.Dispatch(UiLayer.UIInternal, 3, this, funcCallerIn);
    }

    /// <summary>
    /// Stores the folder of the chosen file, not the file itself. The explicit InvalidUIData call
    /// marks the page changed even when the folder text is unchanged and TextChanged does not fire.
    /// </summary>
    private void SelectDBFile(object funcCallerIn, EventArgs e)
    {
        System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
        ofd.Filter = StringResources.DecodeString(-1158673261);
        ofd.InitialDirectory = StringResources.DecodeString(-1158673066);
        ofd.Title = StringResources.DecodeString(-1158673060);
        ofd.CheckFileExists = true;
        ofd.Multiselect = false;
        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.FileName;
            tmpPath = Path.GetDirectoryName(tmpPath);
            txtDBConnection.Text = tmpPath;
            InvalidUIData(this, new EventArgs());
        }
    }

    /// <summary>
    /// An empty selection leaves the text box and the changed flag as they were.
    /// </summary>
    private void SelectHistGen(object funcCallerIn, EventArgs e)
    {
        System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
        ofd.RootFolder = System.Environment.SpecialFolder.Desktop;
        ofd.Description = StringResources.DecodeString(-1158598258);
        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.SelectedPath;
            if (!string.IsNullOrEmpty(tmpPath))
            {
                txtHistGenPath.Text = tmpPath;
                InvalidUIData(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// The message appears only when the box is being checked; unchecking just records the change.
    /// </summary>
    private void cbShowAll_Checked(object funcCallerIn, EventArgs e)
    {
        if (cbAccountShow.Checked)
        {
            MessageBox.Show(StringResources.DecodeString(-1158598227), StringResources.DecodeString(-1158642729));
        }

        InvalidUIData(funcCallerIn, e);
    }

    private void SelectTickLogFolder(object funcCallerIn, EventArgs e)
    {
        System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
        ofd.RootFolder = System.Environment.SpecialFolder.Desktop;
        ofd.Description = StringResources.DecodeString(-1158598034);
        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.SelectedPath;
            if (!string.IsNullOrEmpty(tmpPath))
            {
                txtTickLogPath.Text = tmpPath;
                InvalidUIData(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// Unlike SelectDBFile, keeps the full file path that the dialog confirmed exists.
    /// </summary>
    private void SelectConfigFile(object funcCallerIn, EventArgs e)
    {
        System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
        ofd.Filter = StringResources.DecodeString(-1158673048);
        ofd.InitialDirectory = StringResources.DecodeString(-1158673066);
        ofd.Title = StringResources.DecodeString(-1158673120);
        ofd.CheckFileExists = true;
        ofd.Multiselect = false;
        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.FileName;
            txtConfigFile.Text = tmpPath;
            InvalidUIData(this, new EventArgs());
        }
    }

    /// <summary>
    /// Uses the button caption as the service state. Starting first requires a resource-named
    /// executable to be running, otherwise a message box is shown and nothing happens. Start sends
    /// command 0 and stop sends command 1, and the reply must be a bool. On success the caption,
    /// status and stored state string change at once, without waiting for SaveInformation. On
    /// failure nothing changes.
    /// </summary>
    private void btnOptionService_Click(object funcCallerIn, EventArgs e)
    {
        if (string.Compare(btnOptionService.Text, StringResources.DecodeString(-1158580490), true) == 0)
        {
            if (!ProcessHelper.IsExecutableRunning(StringResources.DecodeString(-1158598087), false))
            {
                MessageBox.Show(StringResources.DecodeString(-1158597933), StringResources.DecodeString(-1158658861));
                return;
            }

            bool flagStarted = (bool)MessageBus.Dispatch(UiLayer.NinjaTraderCommand, 0, this, null);
            if (flagStarted)
            {
                MessageBus.Dispatch(UiLayer.GetUIResource, 0, this, null);
                btnOptionService.Text = StringResources.DecodeString(-1158593998);
                lblServiceStatus.Text = StringResources.DecodeString(-1158598539);
                lblServiceStatus.BackColor = Color.Green;
                CredentialStore.SaveTextTwelve(StringResources.DecodeString(-1158583162));
            }
        }
        else if (string.Compare(btnOptionService.Text, StringResources.DecodeString(-1158593998), true) == 0)
        {
            bool flagStopped = (bool)MessageBus.Dispatch(UiLayer.NinjaTraderCommand, 1, this, null);
            if (flagStopped)
            {
                MessageBus.Dispatch(UiLayer.GetUIResource, 0, this, null);
                btnOptionService.Text = StringResources.DecodeString(-1158580490);
                lblServiceStatus.BackColor = Color.OrangeRed;
                lblServiceStatus.Text = StringResources.DecodeString(-1158598553);
                CredentialStore.SaveTextTwelve(StringResources.DecodeString(-1158582851));
            }
        }
    }

    /// <summary>
    /// Shows or hides the start/stop button and enables or disables the status label to follow the
    /// checkbox, recording the change before and after.
    /// </summary>
    private void OptionService(object funcCallerIn, EventArgs e)
    {
        InvalidUIData(this, new EventArgs());
        if (cbOption.Checked)
        {
            btnOptionService.Visible = true;
            lblServiceStatus.Enabled = true;
        }
        else
        {
            btnOptionService.Visible = false;
            lblServiceStatus.Enabled = false;
        }

        InvalidUIData(this, new EventArgs());
    }

    private void SelectOptFolder(object funcCallerIn, EventArgs e)
    {
        System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
        ofd.RootFolder = System.Environment.SpecialFolder.Desktop;
        ofd.Description = StringResources.DecodeString(-1158597916);

        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.SelectedPath;
            if (!string.IsNullOrEmpty(tmpPath))
            {
                txtOptionLogSelect.Text = tmpPath;
                InvalidUIData(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// Puts whatever AppPaths.ShowPathDialog returns into the DB folder box, with no existence
    /// check, and marks the page changed.
    /// </summary>
    private void SelectDefaultFolder(object funcCallerIn, EventArgs e)
    {
        string tmpPath = AppPaths.ShowPathDialog();
        txtDBConnection.Text = tmpPath;
        InvalidUIData(this, new EventArgs());
    }

    /// <summary>
    /// Accepts a folder only if it already contains the resource-named subfolder, the same one
    /// LoadInformation creates under the documents folder. Otherwise it shows a message and leaves
    /// the text unchanged.
    /// </summary>
    private void SelectLogFile(object funcCallerIn, EventArgs e)
    {
        System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
        ofd.RootFolder = System.Environment.SpecialFolder.Desktop;
        ofd.Description = StringResources.DecodeString(-1158597966);

        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.SelectedPath;
            if (!string.IsNullOrEmpty(tmpPath))
            {
                string tmpFolder = Path.Combine(tmpPath, StringResources.DecodeString(-1158579765));
                if (Directory.Exists(tmpFolder))
                {
                    txtLogSelect.Text = tmpPath;
                    InvalidUIData(this, new EventArgs());
                    return;
                }
                MessageBox.Show(StringResources.DecodeString(-1158597799));
            }
        }
    }

    /// <summary>
    /// Checking or unchecking only records the change; SaveInformation decides what the flag means.
    /// </summary>
    private void cbAccountEnable_Checked(object funcCallerIn, EventArgs e)
    {
        InvalidUIData(this, new EventArgs());
    }

    /// <summary>
    /// A cancelled pick leaves the helper path and the changed flag untouched.
    /// </summary>
    private void SelectHelper(object funcCallerIn, EventArgs e)
    {
        bool flagCancelled = false;
        string tmpPath = AddressPicker.PickPath(out flagCancelled);
        if (!flagCancelled)
        {
            txtHelperPath.Text = tmpPath;
            InvalidUIData(this, new EventArgs());
        }
    }

    private void SelectHelperFolder(object funcCallerIn, EventArgs e)
    {
        FolderBrowserDialog ofd = new FolderBrowserDialog();

        ofd.RootFolder = System.Environment.SpecialFolder.Desktop;
        ofd.Description = StringResources.DecodeString(-1158597870);

        if (ofd.ShowDialog() == DialogResult.OK)
        {
            string tmpPath = ofd.SelectedPath;
            // A folder without the helper file is taken only after the user confirms it.
            if (Directory.Exists(tmpPath))
            {
                string tmpFile = Path.Combine(tmpPath, StringResources.DecodeString(-1158597826));
                if (!File.Exists(tmpFile) && MessageBox.Show(tmpPath + StringResources.DecodeString(-1158597677), StringResources.DecodeString(-1158642729), MessageBoxButtons.YesNo) == DialogResult.No)
                    return;
            }

            // A path that does not exist skips the confirmation above and is accepted here if it
            // is not empty.
            if (!string.IsNullOrEmpty(tmpPath))
            {
                txtHelperPath.Text = tmpPath;
                InvalidUIData(this, new EventArgs());
            }
        }
    }
}
