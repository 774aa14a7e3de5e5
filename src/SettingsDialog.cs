/*
 * Hosts settings pages as tabs and applies them together: the position constructor builds the full
 * set of pages, and the page constructors build a single page. Pages report edits by dispatching
 * Confirm on the UIInternal layer, which marks the dialog modified and enables OK and Apply.
 * Applying first sends action 4 to every tab and stops at the first false answer; only then does
 * it send action 2 to all tabs, clear the modified flag and broadcast a ConfigChange message.
 * Cancel asks for confirmation only while unapplied edits exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed partial class SettingsDialog : Form, AppController
{
  /// <summary>
  /// Set by any Confirm from a page and cleared only after a full apply, so a rejected apply leaves
  /// it set.
  /// </summary>
  private bool isModified;
  private IContainer components;
  private Panel contentPanel;
  private Panel buttonPanel;
  private Button applyButton;
  private Button cancelButton;
  private Button okButton;
  private TabControl tabControl;
  /// <summary>
  /// Kept in the same order as tabControl.TabPages, and ApplyChanges walks this list rather than
  /// the tab control.
  /// </summary>
  private List<CommandTab> tabs = new List<CommandTab>();

  /// <summary>
  /// InitializeComponent must run before AddTabs, which adds pages to tabControl. The flag is reset
  /// after the pages are built, so an edit raised while they are built does not carry over. When
  /// the stored toggle is off, the dialog stays a normal window.
  /// </summary>
  public SettingsDialog(int x, int y)
  {
    this.InitializeComponent();
    this.AddTabs();
    this.isModified = false;
    this.Location = new Point(x, y);
    if (!CredentialStore.LoadToggleFive())
      return;
    this.TopLevel = true;
    this.TopMost = true;
  }

  /// <summary>
  /// Same as the two-argument form, with arg null.
  /// </summary>
  public SettingsDialog(SettingsPage page)
    : this(page, null)
  {
  }

  /// <summary>
  /// A dialog of the one page that the SettingsPage names; arg goes to the symbol-mapping page.
  /// The same OK/Apply/Cancel protocol runs over that page alone.
  /// </summary>
  public SettingsDialog(SettingsPage page, object arg)
  {
    this.InitializeComponent();
    this.AddTab(page, arg);
    this.isModified = false;
    if (!CredentialStore.LoadToggleFive())
      return;
    this.TopLevel = true;
    this.TopMost = true;
  }

  /// <summary>
  /// Only the UIInternal layer is handled; any other layer, and any unhandled action, returns null.
  /// </summary>
  public object Dispatch(UiLayer layer, int action, object sender, object args)
  {
    object obj = null;
    if (layer == UiLayer.UIInternal)
      obj = this.HandleUiInternal(layer, action, sender, args);
    return obj;
  }

  /// <summary>
  /// Hands the call to AsyncCallResult.Queue, with this dialog as the target, instead of
  /// dispatching it here.
  /// </summary>
  public AsyncCallResult BeginDispatch(AsyncCallback callback, object state, UiLayer layer, int action, object sender, object args)
  {
    return AsyncCallResult.Queue(this, callback, state, layer, action, sender, args);
  }

  /// <summary>
  /// Casts the raw action number to ActionKind2; Confirm returns boxed true after marking the
  /// dialog modified.
  /// </summary>
  private object HandleUiInternal(UiLayer layer, int action, object sender, object args)
  {
    ActionKind2 key = (ActionKind2) action;
    object obj = null;
    switch (key)
    {
      case ActionKind2.Confirm:
        obj = this.OnSettingChanged(sender, args);
        break;
      // The account page asks which of its buttons to show before it refills its fields, as the
      // setup wizard's pages ask theirs: its own save button.
      case ActionKind2.Validate:
        obj = new List<AccountState> { AccountState.NEXT };
        break;
    }
    return obj;
  }

  /// <summary>
  /// The page order here is also the order in which ApplyChanges visits the pages. The connection,
  /// alert and launcher pages are ConfigPanel, the program's page without fields: no class of the
  /// program edits settings of theirs (the proxy profile the web sessions read has no writer).
  /// SettingsPanel's one-argument form is the export page (the folders the charting programs get
  /// their data in).
  /// </summary>
  private void AddTabs()
  {
    // Each page goes into the tab control and into tabs in the same step, which keeps the two in
    // matching order.
    StartupOptionsForm startupPanel = new StartupOptionsForm(this);
    CommandTab startupTab = new CommandTab(";oc", startupPanel);
    this.tabControl.TabPages.Add(startupTab);
    this.tabs.Add(startupTab);
    ConfigPanel connectionPanel = new ConfigPanel(this);
    CommandTab connectionTab = new CommandTab(";nt", connectionPanel);
    this.tabControl.TabPages.Add(connectionTab);
    this.tabs.Add(connectionTab);
    CredentialsForm credentialsPanel = new CredentialsForm(this);
    // The credentials page is refilled with action 5 before it is shown, as in the single-page
    // YahooRelogin case.
    credentialsPanel.Dispatch(UiLayer.UIInternal, 5, this, null);
    CommandTab credentialsTab = new CommandTab(";oa", credentialsPanel);
    this.tabControl.TabPages.Add(credentialsTab);
    this.tabs.Add(credentialsTab);
    ConfigPanel alertPanel = new ConfigPanel(this);
    CommandTab alertTab = new CommandTab(";oe", alertPanel);
    this.tabControl.TabPages.Add(alertTab);
    this.tabs.Add(alertTab);
    XmlSettingsStore.ReadCurrentName();
    SettingsPanel exportPanel = new SettingsPanel(this);
    CommandTab exportTab = new CommandTab(";oi", exportPanel);
    this.tabControl.TabPages.Add(exportTab);
    this.tabs.Add(exportTab);
    ConfigPanel launcherPanel = new ConfigPanel(this);
    CommandTab launcherTab = new CommandTab(";zs", launcherPanel);
    this.tabControl.TabPages.Add(launcherTab);
    this.tabs.Add(launcherTab);
    PathSettingsPanel pathPanel = new PathSettingsPanel(this);
    CommandTab pathTab = new CommandTab(";z?", pathPanel);
    this.tabControl.TabPages.Add(pathTab);
    this.tabs.Add(pathTab);
  }

  /// <summary>
  /// The market pages pick the symbols of one provider; the charting pages are SettingsPanel
  /// narrowed to the group whose name SettingsPanel compares; YahooRelogin is the account page,
  /// which saves through its own button.
  /// </summary>
  private void AddTab(SettingsPage page, object arg)
  {
    // A page value with no case leaves panel null, and a tab is still added for it, titled with
    // the enum name like every other page here.
    ClientFormBase panel = null;
    switch (page)
    {
      case SettingsPage.Equity:
        panel = new SymbolSelectionForm2(this, DataProvider.Equity);
        break;
      case SettingsPage.FX:
        panel = new SymbolSelectionForm2(this, DataProvider.Forex);
        break;
      case SettingsPage.WO:
        panel = new SymbolSelectionForm2(this, DataProvider.Yahoo);
        break;
      case SettingsPage.MCXDirect:
        panel = new SymbolSelectionForm2(this, DataProvider.MCXDirect);
        break;
      case SettingsPage.FnODirect:
        panel = new SymbolSelectionForm2(this, DataProvider.FnODirect);
        break;
      case SettingsPage.NCDEXDirect:
        panel = new SymbolSelectionForm2(this, DataProvider.NCDEXDirect);
        break;
      case SettingsPage.CurDerDirect:
        panel = new SymbolSelectionForm2(this, DataProvider.CurrencyDer);
        break;
      case SettingsPage.ChartingSWZenranix:
        panel = new SettingsPanel(this, StringResources.DecodeString(-1158645711));
        break;
      case SettingsPage.ChartingSWNinjaTrader:
        panel = new SettingsPanel(this, StringResources.DecodeString(-1158645737));
        break;
      case SettingsPage.ChartingSWDroidTrader:
        panel = new SettingsPanel(this, StringResources.DecodeString(-1158645471));
        break;
      // The database folder and program file of this group are what ComWorker and
      // DesktopAutomation start and automate.
      case SettingsPage.ChartingSWAmibrokerTickDB:
        panel = new SettingsPanel(this, StringResources.DecodeString(-1158641525));
        break;
      // The account group's folder and toggle are where DataFeedManager keeps the history files.
      case SettingsPage.ChartingSWMetaTrader:
        panel = new SettingsPanel(this, StringResources.DecodeString(-1158592766));
        break;
      case SettingsPage.SymbolMappingSetting:
        panel = new PairEditorControl(this, arg);
        break;
      case SettingsPage.YahooRelogin:
        panel = new CredentialsForm(this);
        // The page refills its fields from the stored accounts (action 5).
        panel.Dispatch(UiLayer.UIInternal, 5, this, null);
        break;
    }
    CommandTab tab = new CommandTab(page.ToString(), panel);
    this.tabControl.TabPages.Add(tab);
    this.tabs.Add(tab);
  }

  private object OnSettingChanged(object sender, object args)
  {
    object obj = null;
    // OK and Apply are enabled here, and nothing in this class disables them again.
    this.isModified = true;
    this.okButton.Enabled = true;
    this.applyButton.Enabled = true;
    obj = true;
    return obj;
  }

  /// <summary>
  /// Setting DialogResult closes a modal dialog, so the dialog stays open when any page rejects the
  /// apply. With no edits, ApplyChanges returns true and OK simply closes.
  /// </summary>
  private void OkButton_Click(object sender, EventArgs e)
  {
    if (!this.ApplyChanges())
      return;
    this.DialogResult = DialogResult.OK;
  }

  /// <summary>
  /// With unapplied edits, the user must answer Yes to discard them; any other answer keeps the
  /// dialog open.
  /// </summary>
  private void CancelButton_Click(object sender, EventArgs e)
  {
    if (this.isModified)
    {
      if (MessageBox.Show(";zm", ";zl", MessageBoxButtons.YesNo) != DialogResult.Yes)
        return;
      this.DialogResult = DialogResult.Cancel;
    }
    else
      this.DialogResult = DialogResult.Cancel;
  }

  /// <summary>
  /// The result is ignored: on rejection the dialog stays open and isModified stays set, so a later
  /// OK or Apply runs every page again.
  /// </summary>
  private void ApplyButton_Click(object sender, EventArgs e) => this.ApplyChanges();

  /// <summary>
  /// Runs in two passes, and every tab must answer true to action 4 before any tab receives action
  /// 2, so a rejection by a later tab leaves all pages unsaved. Each answer is unboxed as a bool,
  /// so a null answer throws. When nothing was modified, it returns true without touching the
  /// pages.
  /// </summary>
  private bool ApplyChanges()
  {
    bool valid = true;
    if (this.isModified)
    {
      foreach (CommandTab tab in this.tabs)
      {
        valid = (bool) tab.Dispatch(UiLayer.UIInternal, 4, this, null);
        if (!valid)
          return valid;
      }
      foreach (CommandTab tab in this.tabs)
        tab.Dispatch(UiLayer.UIInternal, 2, this, null);
      this.isModified = false;
      MessageBus.Dispatch(UiLayer.ConfigChange, -1, this, null);
    }
    return valid;
  }

  /// <summary>
  /// Disposes the designer components; the panels and tab pages are child controls of the form and
  /// are disposed through base.Dispose.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// Lays out a 428×287 form with a fixed border: the tab control fills the content panel, and a
  /// 29-pixel button strip docked at the bottom holds OK, Cancel and Apply from left to right at x
  /// 88, 169 and 250.
  /// </summary>
  private void InitializeComponent()
  {
    this.contentPanel = new Panel();
    this.tabControl = new TabControl();
    this.buttonPanel = new Panel();
    this.applyButton = new Button();
    this.cancelButton = new Button();
    this.okButton = new Button();
    this.contentPanel.SuspendLayout();
    this.buttonPanel.SuspendLayout();
    this.SuspendLayout();
    this.contentPanel.Controls.Add(this.tabControl);
    this.contentPanel.Dock = DockStyle.Fill;
    this.contentPanel.Location = new Point(0, 0);
    this.contentPanel.Name = ";zn";
    this.contentPanel.Size = new Size(428, 287);
    this.contentPanel.TabIndex = 0;
    this.tabControl.Dock = DockStyle.Fill;
    this.tabControl.Location = new Point(0, 0);
    this.tabControl.Name = ";t!";
    this.tabControl.SelectedIndex = 0;
    this.tabControl.Size = new Size(428, 287);
    this.tabControl.TabIndex = 0;
    this.buttonPanel.Controls.Add(this.applyButton);
    this.buttonPanel.Controls.Add(this.cancelButton);
    this.buttonPanel.Controls.Add(this.okButton);
    this.buttonPanel.Dock = DockStyle.Bottom;
    this.buttonPanel.Location = new Point(0, 258);
    this.buttonPanel.Name = ";zk";
    this.buttonPanel.Size = new Size(428, 29);
    this.buttonPanel.TabIndex = 1;
    this.applyButton.Location = new Point(250, 3);
    this.applyButton.Name = ";zq";
    this.applyButton.Size = new Size(75, 23);
    this.applyButton.TabIndex = 0;
    this.applyButton.Text = ";zp";
    this.applyButton.UseVisualStyleBackColor = true;
    this.applyButton.Click += new EventHandler(this.ApplyButton_Click);
    this.cancelButton.Location = new Point(169, 3);
    this.cancelButton.Name = ";in";
    this.cancelButton.Size = new Size(75, 23);
    this.cancelButton.TabIndex = 0;
    this.cancelButton.Text = ";im";
    this.cancelButton.UseVisualStyleBackColor = true;
    this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
    this.okButton.Location = new Point(88, 3);
    this.okButton.Name = ";in";
    this.okButton.Size = new Size(75, 23);
    this.okButton.TabIndex = 0;
    this.okButton.Text = ";il";
    this.okButton.UseVisualStyleBackColor = true;
    this.okButton.Click += new EventHandler(this.OkButton_Click);
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(428, 287);
    this.Controls.Add(this.buttonPanel);
    this.Controls.Add(this.contentPanel);
    this.FormBorderStyle = FormBorderStyle.FixedSingle;
    this.Name = ";oj";
    this.Text = ";oj";
    this.contentPanel.ResumeLayout(false);
    this.buttonPanel.ResumeLayout(false);
    this.ResumeLayout(false);
  }
}
