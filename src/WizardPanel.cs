/*
 * Shows a wizard page where the user picks a working directory, and passes its button clicks to
 * the AppController it was created with. Each navigation button first saves the text box through
 * CredentialStore.SaveTextEight, then sends GO_NEXT, GO_PREVIOUS or GO_CONNECT_TO_MT5. When the
 * host sends INITIALIZE, the page asks the host for GET_ACTIVE_BUTTONS and shows only the buttons
 * it returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


/// <summary>
/// Страница выбора рабочего каталога.
/// </summary>
internal sealed class WizardPanel : ClientFormBase
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button button_NEXT;
    private System.Windows.Forms.Label labelTitle;
    private System.Windows.Forms.Label labelInfo;
    private System.Windows.Forms.Button buttonBrowse;
    private System.Windows.Forms.TextBox workDirectory;
    private System.Windows.Forms.Label labelWorkDirectory;
    private System.Windows.Forms.Button button_MT5;
    private System.Windows.Forms.Button button_PREV;
    /// <summary>
    /// The host that receives every command from this page; set once in the constructor.
    /// </summary>
    private AppController currentAuthPanel;

    /// <summary>
    /// ----
    /// </summary>
    /// <param name="currentSession"></param>
    public WizardPanel(AppController currentSession)
    {
        currentAuthPanel = currentSession;
        InitializeComponent();

        // The box starts with the directory from AppPaths.EnsureCacheDirectory; the stored value
        // is not read back here.
        string tempDir = AppPaths.EnsureCacheDirectory();
        workDirectory.Text = tempDir;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPanel));
        this.button_NEXT = new System.Windows.Forms.Button();
        this.labelTitle = new System.Windows.Forms.Label();
        this.labelInfo = new System.Windows.Forms.Label();
        this.buttonBrowse = new System.Windows.Forms.Button();
        this.workDirectory = new System.Windows.Forms.TextBox();
        this.labelWorkDirectory = new System.Windows.Forms.Label();
        this.button_MT5 = new System.Windows.Forms.Button();
        this.button_PREV = new System.Windows.Forms.Button();
        this.SuspendLayout();
        //
        // button_NEXT
        //
        this.button_NEXT.Location = new System.Drawing.Point(328, 6);
        this.button_NEXT.Name = StringResources.DecodeString(-1158674391);
        this.button_NEXT.Size = new System.Drawing.Size(75, 23);
        this.button_NEXT.TabIndex = 3;
        this.button_NEXT.Text = StringResources.DecodeString(-1158674213);
        this.button_NEXT.UseVisualStyleBackColor = true;
        this.button_NEXT.Click += new System.EventHandler(this.button1_Click);
        //
        // labelTitle
        //
        this.labelTitle.AutoSize = true;
        this.labelTitle.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelTitle.Location = new System.Drawing.Point(124, 4);
        this.labelTitle.Name = StringResources.DecodeString(-1158644897);
        this.labelTitle.Size = new System.Drawing.Size(139, 25);
        this.labelTitle.TabIndex = 2;
        this.labelTitle.Text = StringResources.DecodeString(-1158614302);
        //
        // labelInfo
        //
        this.labelInfo.Location = new System.Drawing.Point(26, 109);
        this.labelInfo.Name = StringResources.DecodeString(-1158651922);
        this.labelInfo.Size = new System.Drawing.Size(371, 159);
        this.labelInfo.TabIndex = 4;
        this.labelInfo.Text = resources.GetString(StringResources.DecodeString(-1158672661));
        //
        // buttonBrowse
        //
        this.buttonBrowse.Location = new System.Drawing.Point(343, 69);
        this.buttonBrowse.Name = StringResources.DecodeString(-1158673518);
        this.buttonBrowse.Size = new System.Drawing.Size(60, 22);
        this.buttonBrowse.TabIndex = 10;
        this.buttonBrowse.Text = StringResources.DecodeString(-1158673433);
        this.buttonBrowse.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.buttonBrowse.UseVisualStyleBackColor = true;
        this.buttonBrowse.Click += new System.EventHandler(this.button4_Click);
        //
        // workDirectory
        //
        this.workDirectory.Location = new System.Drawing.Point(103, 71);
        this.workDirectory.Name = StringResources.DecodeString(-1158614378);
        this.workDirectory.Size = new System.Drawing.Size(234, 20);
        this.workDirectory.TabIndex = 7;
        //
        // labelWorkDirectory
        //
        this.labelWorkDirectory.AutoSize = true;
        this.labelWorkDirectory.Location = new System.Drawing.Point(23, 73);
        this.labelWorkDirectory.Name = StringResources.DecodeString(-1158651990);
        this.labelWorkDirectory.Size = new System.Drawing.Size(78, 13);
        this.labelWorkDirectory.TabIndex = 6;
        this.labelWorkDirectory.Text = StringResources.DecodeString(-1158614387);
        //
        // button_MT5
        //
        this.button_MT5.Location = new System.Drawing.Point(6, 280);
        this.button_MT5.Name = StringResources.DecodeString(-1158673378);
        this.button_MT5.Size = new System.Drawing.Size(75, 23);
        this.button_MT5.TabIndex = 12;
        this.button_MT5.Text = StringResources.DecodeString(-1158658615);
        this.button_MT5.UseVisualStyleBackColor = true;
        this.button_MT5.Visible = false;
        this.button_MT5.Click += new System.EventHandler(this.button3_Click);
        //
        // button_PREV
        //
        this.button_PREV.Location = new System.Drawing.Point(5, 8);
        this.button_PREV.Name = StringResources.DecodeString(-1158673309);
        this.button_PREV.Size = new System.Drawing.Size(75, 23);
        this.button_PREV.TabIndex = 11;
        this.button_PREV.Text = StringResources.DecodeString(-1158673299);
        this.button_PREV.UseVisualStyleBackColor = true;
        this.button_PREV.Visible = false;
        this.button_PREV.Click += new System.EventHandler(this.button2_Click);
        //
        // WizardPanel
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(255, 192, 255);
        this.Controls.Add(this.button_MT5);
        this.Controls.Add(this.button_PREV);
        this.Controls.Add(this.buttonBrowse);
        this.Controls.Add(this.workDirectory);
        this.Controls.Add(this.labelWorkDirectory);
        this.Controls.Add(this.labelInfo);
        this.Controls.Add(this.button_NEXT);
        this.Controls.Add(this.labelTitle);
        this.Name = StringResources.DecodeString(-1158614368);
        this.Size = new System.Drawing.Size(410, 314);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private void button1_Click(object sender, EventArgs e)
    {
        // Saving before dispatching means the host sees the current directory even when the
        // command moves on or finishes the wizard at once.
        CredentialStore.SaveTextEight(workDirectory.Text);
        currentAuthPanel.Dispatch(UiLayer.UIInternal, (int)ActionKind.GO_NEXT, this, null);
    }

    private void button2_Click(object sender, EventArgs e)
    {
        CredentialStore.SaveTextEight(workDirectory.Text);
        currentAuthPanel.Dispatch(UiLayer.UIInternal, (int)ActionKind.GO_PREVIOUS, this, null);
    }

    private void button3_Click(object sender, EventArgs e)
    {
        CredentialStore.SaveTextEight(workDirectory.Text);
        currentAuthPanel.Dispatch(UiLayer.UIInternal, (int)ActionKind.GO_CONNECT_TO_MT5, this, null);
    }

    private void button4_Click(object sender, EventArgs e)
    {

        FolderBrowserDialog FBD = new FolderBrowserDialog();

        FBD.RootFolder = Environment.SpecialFolder.MyComputer;

        // Cancel leaves the text unchanged; any other result copies the chosen path.
        if (FBD.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        workDirectory.Text = FBD.SelectedPath;

    }

    /// <summary>
    /// Обработка внутренних команд и сообщений, связанных с конструированием формы
    /// </summary>
    public override object Dispatch(UiLayer behavior, int subBehavior, object sender, object anyObject)
    {
        object result = null;

        Diagnostics.Log(TraceCategory.Trace, "This member function should be called from thread is control", new object[] { behavior });

        // Внутренние команды формирования формы
        if (behavior == UiLayer.UIInternal)
        {
            // Only UIInternal commands are handled; every other behavior returns null.
            result = UiInternalProcessor(subBehavior, anyObject);
        }

        Diagnostics.Log(TraceCategory.Trace, "EXIT ~ ThisMethodShouldNotBeUsedOutside", new object[] { behavior });
        return result;
    }

    // Внутренняя команда
    private object UiInternalProcessor(int ID, object anyObject)
    {
        object result = null;

        // Only INITIALIZE has an effect; every other ID returns null.
        switch ((ActionKind)ID)
        {
            case ActionKind.INITIALIZE:
                {
                    InitializeHandler();
                    break;
                }
        }
        return result;
    }

    /// <summary>
    /// Обработка настроек возможности элементов управления
    /// После инициализации
    /// </summary>
    void InitializeHandler()
    {
        List<AccountState> structBUTTON = null;
        object tmpResult = currentAuthPanel.Dispatch(UiLayer.UIInternal, (int)ActionKind.GET_ACTIVE_BUTTONS, this, null);
        structBUTTON = tmpResult as List<AccountState>;

        // Возможности формы
        button_NEXT.Visible = false;
        // All three buttons are hidden first, so a page shown again after navigation drops buttons
        // left over from its previous position.
        button_PREV.Visible = false;
        button_MT5.Visible = false;

        // A null or empty answer from the host leaves all three buttons hidden.
        if (structBUTTON == null || structBUTTON.Count == 0)
        {
            return;
        }

        // На основе возможностей формируются доступные кнопки
        foreach (AccountState b in structBUTTON)
        {
            // With MainForm2 on the last of three pages, PREV and MT5 come back, so button_PREV
            // and button_MT5 show and button_NEXT stays hidden.
            if (b == AccountState.NEXT)
            {
                button_NEXT.Visible = true;
            }
            if (b == AccountState.PREV)
            {
                button_PREV.Visible = true;
            }
            if (b == AccountState.MT5)
            {
                button_MT5.Visible = true;
            }
        }
    }
}
