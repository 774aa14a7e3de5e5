/*
 * Settings panel for directory paths that shows one of three group boxes depending on the client
 * platform. The text boxes are filled from TokenStore and DefaultSettings; edits raise
 * OnSettingChanged, which marks the panel dirty and notifies the controller, and OK or Apply
 * writes both values back only when dirty. The browse buttons open folder dialogs, and the
 * master-quotes button saves its choice straight to KeyValueStore. Dispatch handles only
 * UIInternal actions, mapped the same way as in ConfigPanel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

internal sealed class PathSettingsPanel : ClientFormBase
{
    private AppController controller;
    private bool isDirty;
    private IContainer components;
    private TextBox textBoxPathOfIncomingFiles;
    private Button buttonBrowseIncomingFilesDir;
    private Label labelTheText;
    private TextBox textBoxThePath;
    private Button buttonBrowseThePath;
    private GroupBox groupBoxPathOfSettings;
    private GroupBox groupBoxIncomingFilesDir;
    private Label labelTheTextTop;
    private GroupBox groupBoxMasterQFile;
    private Label labelTheChanFile;
    private TextBox textBoxMasterQuotesFile;
    private Button buttonBrowseMasterQFile;
    /// <summary>
    /// controller is set before LoadSettings because filling the text boxes can raise TextChanged,
    /// whose handler calls controller.Dispatch; isDirty is cleared afterwards so that loading is
    /// not taken as an edit.
    /// </summary>
    internal PathSettingsPanel(AppController owner)
    {
        this.controller = owner;
        this.InitializeComponent();
        this.LoadSettings();
        this.isDirty = false;
    }
    /// <summary>
    /// The chained constructor runs first, so controls exist and settings are loaded. All three
    /// boxes start hidden: TerminalTrader shows the incoming-files box, PIB the settings box and
    /// TradeTiger2 the master-quotes box, and the first and last are moved to the settings box's
    /// place at the top. TradeTiger and any other value only log and leave every box hidden.
    /// </summary>
    internal PathSettingsPanel(AppController owner, ClientPlatform platform) : this(owner)
    {
        Diagnostics.Log(TraceCategory.Info, "Creating {0} with type {1}", new object[0]);
        ClientPlatform kind = platform;
        switch (kind)
        {
        case ClientPlatform.TerminalTrader:
                this.groupBoxIncomingFilesDir.Location = this.groupBoxPathOfSettings.Location;
                this.groupBoxIncomingFilesDir.Visible = true;
                return;
        case ClientPlatform.PIB:
                this.groupBoxPathOfSettings.Visible = true;
                return;
        case ClientPlatform.TradeTiger2:
                this.groupBoxMasterQFile.Visible = true;
                this.groupBoxMasterQFile.Location = this.groupBoxPathOfSettings.Location;
                return;
        case ClientPlatform.TradeTiger:
        default:
                Diagnostics.Log(TraceCategory.Error, "Unhandled type", new object[0]);
                return;
        }
    }
    /// <summary>
    /// Logs the layer before and after handling; only UIInternal reaches HandleAction, and other
    /// layers return null.
    /// </summary>
    public override object Dispatch(UiLayer layer, int action, object sender, object data)
    {
        object result = null;
        Diagnostics.Log(TraceCategory.Debug, "Event [{0}]", new object[] { layer });
        UiLayer target = layer;
        if (target == UiLayer.UIInternal)
        {
            result = this.HandleAction(action, data);
        }
        Diagnostics.Log(TraceCategory.Debug, "Event [{0}]", new object[] { layer });
        return result;
    }
    private object HandleAction(int action, object data)
    {
        object result = null;
        ActionKind2 kind = (ActionKind2)action;
        ActionKind2 current = kind;
        switch (current)
        {
        case ActionKind2.Ok:
                result = this.SaveSettings();
                break;
        case ActionKind2.Cancel:
                result = true;
                break;
        case ActionKind2.Apply:
                result = this.SaveSettings();
                break;
        case ActionKind2.Validate:
                result = this.ValidateSettings();
                break;
        }
        return result;
    }
    private void LoadSettings()
    {
        this.textBoxPathOfIncomingFiles.Text = TokenStore.ReadToken();
        this.textBoxThePath.Text = DefaultSettings.GetDefaultValue();
        this.isDirty = false;
    }
    /// <summary>
    /// Returns true at once when nothing changed; with the message left empty, a dirty panel also
    /// validates as true.
    /// </summary>
    private bool ValidateSettings()
    {
        bool valid = true;
        string message = string.Empty;
        if (!this.isDirty)
        {
            return valid;
        }
        if (message.Length > 0)
        {
            valid = false;
            MessageBox.Show(this, message, "Validation", MessageBoxButtons.OK);
        }
        return valid;
    }
    /// <summary>
    /// Writes happen only when dirty: the incoming-files path goes to TokenStore.TokenExists and
    /// the settings path to DefaultSettings.SetDefaultValue. The result is true either way.
    /// </summary>
    private bool SaveSettings()
    {
        if (this.isDirty)
        {
            TokenStore.TokenExists(this.textBoxPathOfIncomingFiles.Text);
            DefaultSettings.SetDefaultValue(this.textBoxThePath.Text);
            this.isDirty = false;
        }
        return true;
    }
    private void OnSettingChanged(object sender, EventArgs e)
    {
        this.isDirty = true;
        this.controller.Dispatch(UiLayer.UIInternal, 3, this, sender);
    }
    /// <summary>
    /// Shared by both browse buttons, told apart by reference; a sender that is not a Button is
    /// logged and ignored. The dialog opens at the box's current text, or, for the incoming-files
    /// button with an empty box, at the directory ProcessHelper reports for "MDEX.MX" if that
    /// directory exists.
    /// </summary>
    private void OnBrowseFolderClick(object sender, EventArgs e)
    {
        Button button = sender as Button;
        if (button == null)
        {
            Diagnostics.Log(TraceCategory.Error, "(\"minnefi\") does not seemed to have been called on Button.Wow?", new object[0]);
            return;
        }
        FolderBrowserDialog dialog = new FolderBrowserDialog();
        dialog.Description = "Select folder for trade tiger master data feed destination directory.";
        dialog.ShowNewFolderButton = false;
        dialog.RootFolder = Environment.SpecialFolder.Desktop;
        if (object.ReferenceEquals(button, this.buttonBrowseIncomingFilesDir))
        {
            if (this.textBoxPathOfIncomingFiles.Text != null && this.textBoxPathOfIncomingFiles.Text.Length > 0)
            {
                dialog.SelectedPath = this.textBoxPathOfIncomingFiles.Text;
            }
            else
            {
                string processDirectory = ProcessHelper.GetProcessDirectory("MDEX.MX");
                if (!string.IsNullOrEmpty(processDirectory) && Directory.Exists(processDirectory))
                {
                    dialog.SelectedPath = processDirectory;
                }
            }
        }
        else if (object.ReferenceEquals(button, this.buttonBrowseThePath))
        {
            if (this.textBoxThePath.Text != null && this.textBoxThePath.Text.Length > 0)
            {
                dialog.SelectedPath = this.textBoxThePath.Text;
            }
        }
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // The chosen folder is written to the text box before the "MDEX.MX" check, so a folder
            // without that file is kept and the message only warns.
            if (object.ReferenceEquals(button, this.buttonBrowseIncomingFilesDir))
            {
                this.textBoxPathOfIncomingFiles.Text = dialog.SelectedPath;
                string dataFile = dialog.SelectedPath;
                dataFile = Path.Combine(dataFile, "MDEX.MX");
                if (!File.Exists(dataFile))
                {
                    MessageBox.Show("Selected folder (\"" + dialog.SelectedPath + "\") does not have any master data file matching input data file name patterns \"MDEX.MX\"", "Save", MessageBoxButtons.OK);
                    return;
                }
            }
            else if (object.ReferenceEquals(button, this.buttonBrowseThePath))
            {
                this.textBoxThePath.Text = dialog.SelectedPath;
            }
        }
    }
    private void OnBrowseMasterQuotesClick(object sender, EventArgs e)
    {
        FolderBrowserDialog dialog = new FolderBrowserDialog();
        dialog.Description = "Select Trade Tiger Master NIBE ascii file with names ending TIFAO9.5.160 for handling, and directory for handled file data.";
        dialog.RootFolder = Environment.SpecialFolder.Desktop;
        dialog.ShowNewFolderButton = false;
        // Starts from the stored value when it is an existing directory; otherwise from the
        // directory ProcessHelper reports for "TigerStockList.csv", joined with the pattern
        // "TIFAO9.5.160*".
        string path = KeyValueStore.ReadKeyValue();
        if (Directory.Exists(path))
        {
            dialog.SelectedPath = path;
        }
        else
        {
            path = ProcessHelper.GetProcessDirectory("TigerStockList.csv");
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                path = Path.Combine(path, "TIFAO9.5.160*");
                dialog.SelectedPath = path;
            }
        }
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // The choice goes straight to KeyValueStore without touching isDirty, so it stays
            // stored even if the panel is then cancelled.
            KeyValueStore.WriteKeyValue(dialog.SelectedPath);
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Designer layout: the three 375×54 group boxes stack at y = 13, 73 and 133 and all start
    /// hidden, while the two path text boxes share OnSettingChanged and their browse buttons share
    /// OnBrowseFolderClick.
    /// </summary>
    private void InitializeComponent()
    {
        this.textBoxPathOfIncomingFiles = new TextBox();
        this.buttonBrowseIncomingFilesDir = new Button();
        this.labelTheText = new Label();
        this.textBoxThePath = new TextBox();
        this.buttonBrowseThePath = new Button();
        this.groupBoxPathOfSettings = new GroupBox();
        this.groupBoxIncomingFilesDir = new GroupBox();
        this.labelTheTextTop = new Label();
        this.groupBoxMasterQFile = new GroupBox();
        this.labelTheChanFile = new Label();
        this.textBoxMasterQuotesFile = new TextBox();
        this.buttonBrowseMasterQFile = new Button();
        this.groupBoxPathOfSettings.SuspendLayout();
        this.groupBoxIncomingFilesDir.SuspendLayout();
        this.groupBoxMasterQFile.SuspendLayout();
        this.SuspendLayout();
        this.textBoxPathOfIncomingFiles.Location = new Point(92, 22);
        this.textBoxPathOfIncomingFiles.Name = "textBoxPathOfIncomingFiles";
        this.textBoxPathOfIncomingFiles.Size = new Size(230, 20);
        this.textBoxPathOfIncomingFiles.TabIndex = 1;
        this.textBoxPathOfIncomingFiles.TextChanged += new EventHandler(this.OnSettingChanged);
        this.buttonBrowseIncomingFilesDir.Location = new Point(326, 21);
        this.buttonBrowseIncomingFilesDir.Name = "buttonBrowseIncomingFilesDir";
        this.buttonBrowseIncomingFilesDir.Size = new Size(38, 23);
        this.buttonBrowseIncomingFilesDir.TabIndex = 2;
        this.buttonBrowseIncomingFilesDir.Text = ". . .";
        this.buttonBrowseIncomingFilesDir.TextAlign = ContentAlignment.TopCenter;
        this.buttonBrowseIncomingFilesDir.UseVisualStyleBackColor = true;
        this.buttonBrowseIncomingFilesDir.Click += new EventHandler(this.OnBrowseFolderClick);
        this.labelTheText.AutoSize = true;
        this.labelTheText.Location = new Point(24, 22);
        this.labelTheText.Name = "labelTheText";
        this.labelTheText.Size = new Size(49, 13);
        this.labelTheText.TabIndex = 0;
        this.labelTheText.Text = "The Text";
        this.textBoxThePath.Location = new Point(92, 19);
        this.textBoxThePath.Name = "textBoxThePath";
        this.textBoxThePath.Size = new Size(230, 20);
        this.textBoxThePath.TabIndex = 1;
        this.textBoxThePath.TextChanged += new EventHandler(this.OnSettingChanged);
        this.buttonBrowseThePath.Location = new Point(326, 18);
        this.buttonBrowseThePath.Name = "buttonBrowseThePath";
        this.buttonBrowseThePath.Size = new Size(38, 23);
        this.buttonBrowseThePath.TabIndex = 2;
        this.buttonBrowseThePath.Text = ". . .";
        this.buttonBrowseThePath.TextAlign = ContentAlignment.TopCenter;
        this.buttonBrowseThePath.UseVisualStyleBackColor = true;
        this.buttonBrowseThePath.Click += new EventHandler(this.OnBrowseFolderClick);
        this.groupBoxPathOfSettings.Controls.Add(this.textBoxThePath);
        this.groupBoxPathOfSettings.Controls.Add(this.buttonBrowseThePath);
        this.groupBoxPathOfSettings.Controls.Add(this.labelTheText);
        this.groupBoxPathOfSettings.Location = new Point(16, 13);
        this.groupBoxPathOfSettings.Name = "groupBoxPathOfSettings";
        this.groupBoxPathOfSettings.Size = new Size(375, 54);
        this.groupBoxPathOfSettings.TabIndex = 3;
        this.groupBoxPathOfSettings.TabStop = false;
        this.groupBoxPathOfSettings.Text = "Operations' path";
        this.groupBoxPathOfSettings.Visible = false;
        this.groupBoxIncomingFilesDir.Controls.Add(this.labelTheTextTop);
        this.groupBoxIncomingFilesDir.Controls.Add(this.textBoxPathOfIncomingFiles);
        this.groupBoxIncomingFilesDir.Controls.Add(this.buttonBrowseIncomingFilesDir);
        this.groupBoxIncomingFilesDir.Location = new Point(16, 73);
        this.groupBoxIncomingFilesDir.Name = "groupBoxIncomingFilesDir";
        this.groupBoxIncomingFilesDir.Size = new Size(375, 54);
        this.groupBoxIncomingFilesDir.TabIndex = 4;
        this.groupBoxIncomingFilesDir.TabStop = false;
        this.groupBoxIncomingFilesDir.Text = "Input files directory";
        this.groupBoxIncomingFilesDir.Visible = false;
        this.labelTheTextTop.AutoSize = true;
        this.labelTheTextTop.Location = new Point(24, 22);
        this.labelTheTextTop.Name = "labelTheTextTOP";
        this.labelTheTextTop.Size = new Size(49, 13);
        this.labelTheTextTop.TabIndex = 0;
        this.labelTheTextTop.Text = "The Text";
        this.groupBoxMasterQFile.Controls.Add(this.labelTheChanFile);
        this.groupBoxMasterQFile.Controls.Add(this.textBoxMasterQuotesFile);
        this.groupBoxMasterQFile.Controls.Add(this.buttonBrowseMasterQFile);
        this.groupBoxMasterQFile.Location = new Point(16, 133);
        this.groupBoxMasterQFile.Name = "groupBoxMasterQFile";
        this.groupBoxMasterQFile.Size = new Size(375, 54);
        this.groupBoxMasterQFile.TabIndex = 5;
        this.groupBoxMasterQFile.TabStop = false;
        this.groupBoxMasterQFile.Text = "Master quotes source file";
        this.groupBoxMasterQFile.Visible = false;
        this.labelTheChanFile.AutoSize = true;
        this.labelTheChanFile.Location = new Point(24, 22);
        this.labelTheChanFile.Name = "labelTheChanFile";
        this.labelTheChanFile.Size = new Size(49, 13);
        this.labelTheChanFile.TabIndex = 0;
        this.labelTheChanFile.Text = "The Text";
        this.textBoxMasterQuotesFile.Location = new Point(92, 22);
        this.textBoxMasterQuotesFile.Name = "textBoxMasterQuotesFile";
        this.textBoxMasterQuotesFile.Size = new Size(230, 20);
        this.textBoxMasterQuotesFile.TabIndex = 1;
        this.buttonBrowseMasterQFile.Location = new Point(326, 21);
        this.buttonBrowseMasterQFile.Name = "buttonBrowseMasterQfile";
        this.buttonBrowseMasterQFile.Size = new Size(38, 23);
        this.buttonBrowseMasterQFile.TabIndex = 2;
        this.buttonBrowseMasterQFile.Text = ". . .";
        this.buttonBrowseMasterQFile.TextAlign = ContentAlignment.TopCenter;
        this.buttonBrowseMasterQFile.UseVisualStyleBackColor = true;
        this.buttonBrowseMasterQFile.Click += new EventHandler(this.OnBrowseMasterQuotesClick);
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.groupBoxMasterQFile);
        base.Controls.Add(this.groupBoxIncomingFilesDir);
        base.Controls.Add(this.groupBoxPathOfSettings);
        base.Name = "DialogPanelDataFeedSnapshotOrZdffBase";
        base.Size = new Size(406, 266);
        this.groupBoxPathOfSettings.ResumeLayout(false);
        this.groupBoxPathOfSettings.PerformLayout();
        this.groupBoxIncomingFilesDir.ResumeLayout(false);
        this.groupBoxIncomingFilesDir.PerformLayout();
        this.groupBoxMasterQFile.ResumeLayout(false);
        this.groupBoxMasterQFile.PerformLayout();
        this.ResumeLayout(false);
    }
}
