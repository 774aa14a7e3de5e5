/*
 * An options panel that loads bar size, display and sound toggles, toolbar side and a per-user
 * Windows Run entry into its controls, then writes them back when the host asks. The constructor
 * builds the controls, then Init fills them from ConfigStore, CredentialStore and the registry.
 * Edits after loading mark the panel dirty and notify the host. The host calls Dispatch with
 * action codes that validate the bar size or save the dirty values. TrackedEntry is a separate
 * holder for a name, two timestamps, a count and an on/off flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

internal sealed class StartupOptionsForm : ClientFormBase
{
    // Required designer variable.
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox interval_comboBox;
    private System.Windows.Forms.CheckBox autdsp_checkBox;
    private System.Windows.Forms.CheckBox snddsp_checkBox;
    private System.Windows.Forms.CheckBox oldmen_checkBox;
    private System.Windows.Forms.CheckBox SndDsm_checkBox;
    private System.Windows.Forms.GroupBox gb;
    private System.Windows.Forms.RadioButton tbdsp_Right_radioButton;
    private System.Windows.Forms.RadioButton tbdsp_Left_radioButton;
    private System.Windows.Forms.CheckBox same_GUI_checkBox;
    private System.Windows.Forms.CheckBox autline_checkBox;
    private System.Windows.Forms.CheckBox Toolbar_Hide_checkBox;
    /// <summary>
    /// Receives change notifications from OnChanged, with action code 3, this panel and the control
    /// that changed.
    /// </summary>
    private AppController host;
    /// <summary>
    /// Stays false until Init has filled every control, so the change events raised while loading
    /// do not mark the panel dirty or notify the host.
    /// </summary>
    private bool formIsLoaded;
    /// <summary>
    /// Dirty flag: set by OnChanged and cleared by InitForm once the values are written, so
    /// repeated save requests write only once per batch of edits.
    /// </summary>
    private bool UpdateData;

    public override object Dispatch(UiLayer functionType, int startIndex, object arg, object data)
    {
        object result = null;
        // Logs before and after dispatching; codes other than UIInternal skip Execute and return
        // null.
        Diagnostics.Log(TraceCategory.General, StringResources.DecodeString(-1158595188), new object[] { functionType });
        if (functionType == UiLayer.UIInternal)
        {
            result = Execute(startIndex, data);
        }
        Diagnostics.Log(TraceCategory.General, StringResources.DecodeString(-1158594983), new object[] { functionType });
        return result;
    }

    private object Execute(int FunctionType, object semObj)
    {
        object result = null;

        // Both IsInitialized and Unloaded save pending edits through InitForm; unlisted codes
        // return null.
        switch ((ActionKind2)FunctionType)
        {
            case ActionKind2.IsInitialized:
                {
                    result = InitForm();
                    break;
                }
            case ActionKind2.Initialized:
                {
                    result = true;
                    break;
                }
            case ActionKind2.Unloaded:
                {
                    result = InitForm();
                    break;
                }
            case ActionKind2.ValidateData:
                {
                    result = ValidateData();
                    break;
                }
        }

        return result;
    }

    internal StartupOptionsForm(AppController h)
    {
        host = h;

        // Controls must exist before Init reads settings into them.
        InitializeComponent();

        Init();
        // Starts clean so that the values just loaded count as unchanged.
        UpdateData = false;
    }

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

    #region Component Designer generated code
    private void InitializeComponent()
    {
        this.label3 = new System.Windows.Forms.Label();
        this.interval_comboBox = new System.Windows.Forms.ComboBox();
        this.autdsp_checkBox = new System.Windows.Forms.CheckBox();
        this.snddsp_checkBox = new System.Windows.Forms.CheckBox();
        this.oldmen_checkBox = new System.Windows.Forms.CheckBox();
        this.SndDsm_checkBox = new System.Windows.Forms.CheckBox();
        this.gb = new System.Windows.Forms.GroupBox();
        this.tbdsp_Right_radioButton = new System.Windows.Forms.RadioButton();
        this.tbdsp_Left_radioButton = new System.Windows.Forms.RadioButton();
        this.same_GUI_checkBox = new System.Windows.Forms.CheckBox();
        this.autline_checkBox = new System.Windows.Forms.CheckBox();
        this.Toolbar_Hide_checkBox = new System.Windows.Forms.CheckBox();
        this.gb.SuspendLayout();
        this.SuspendLayout();
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(11, 10);
        this.label3.Name = "label3";
        this.label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.label3.Size = new System.Drawing.Size(110, 13);
        this.label3.TabIndex = 0;
        this.label3.Text = "Bar size (Minutes):";
        // 
        // interval_comboBox
        // 
        this.interval_comboBox.FormattingEnabled = true;
        this.interval_comboBox.Items.AddRange(new object[] {
        "1",
        "2",
        "3",
        "4",
        "5",
        "6",
        "9",
        "10",
        "12",
        "15",
        "20",
        "30"});
        this.interval_comboBox.Location = new System.Drawing.Point(139, 7);
        this.interval_comboBox.Name = "interval_comboBox";
        this.interval_comboBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.interval_comboBox.Size = new System.Drawing.Size(61, 21);
        this.interval_comboBox.TabIndex = 1;
        this.interval_comboBox.SelectedIndexChanged += new System.EventHandler(this.OnChanged);
        // 
        // autdsp_checkBox
        // 
        this.autdsp_checkBox.Location = new System.Drawing.Point(11, 52);
        this.autdsp_checkBox.Name = "autdsp_checkBox";
        this.autdsp_checkBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.autdsp_checkBox.Size = new System.Drawing.Size(141, 18);
        this.autdsp_checkBox.TabIndex = 6;
        this.autdsp_checkBox.Text = "Enable Auto Display:";
        this.autdsp_checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.autdsp_checkBox.UseVisualStyleBackColor = true;
        this.autdsp_checkBox.CheckedChanged += new System.EventHandler(this.autodisp_CheckedChanged);
        // 
        // snddsp_checkBox
        // 
        this.snddsp_checkBox.Location = new System.Drawing.Point(11, 71);
        this.snddsp_checkBox.Name = "snddsp_checkBox";
        this.snddsp_checkBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.snddsp_checkBox.Size = new System.Drawing.Size(141, 18);
        this.snddsp_checkBox.TabIndex = 7;
        this.snddsp_checkBox.Text = "Sound on Display:";
        this.snddsp_checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.snddsp_checkBox.UseVisualStyleBackColor = true;
        this.snddsp_checkBox.CheckedChanged += new System.EventHandler(this.snddsp_CheckedChanged);
        // 
        // oldmen_checkBox
        // 
        this.oldmen_checkBox.Location = new System.Drawing.Point(11, 33);
        this.oldmen_checkBox.Name = "oldmen_checkBox";
        this.oldmen_checkBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.oldmen_checkBox.Size = new System.Drawing.Size(141, 18);
        this.oldmen_checkBox.TabIndex = 8;
        this.oldmen_checkBox.Text = "Alert Old Edition:";
        this.oldmen_checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.oldmen_checkBox.UseVisualStyleBackColor = true;
        this.oldmen_checkBox.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // SndDsm_checkBox
        // 
        this.SndDsm_checkBox.Location = new System.Drawing.Point(11, 90);
        this.SndDsm_checkBox.Name = "SndDsm_checkBox";
        this.SndDsm_checkBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.SndDsm_checkBox.Size = new System.Drawing.Size(141, 18);
        this.SndDsm_checkBox.TabIndex = 7;
        this.SndDsm_checkBox.Text = "Sound on Dsm Active:";
        this.SndDsm_checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.SndDsm_checkBox.UseVisualStyleBackColor = true;
        this.SndDsm_checkBox.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // gb
        // 
        this.gb.Controls.Add(this.tbdsp_Right_radioButton);
        this.gb.Controls.Add(this.tbdsp_Left_radioButton);
        this.gb.Location = new System.Drawing.Point(14, 149);
        this.gb.Name = "gb";
        this.gb.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.gb.Size = new System.Drawing.Size(376, 54);
        this.gb.TabIndex = 9;
        this.gb.TabStop = false;
        this.gb.Text = "Toolbar Disp.";
        // 
        // tbdsp_Right_radioButton
        // 
        this.tbdsp_Right_radioButton.AutoSize = true;
        this.tbdsp_Right_radioButton.Location = new System.Drawing.Point(125, 20);
        this.tbdsp_Right_radioButton.Name = "tbdsp_Right_radioButton";
        this.tbdsp_Right_radioButton.Size = new System.Drawing.Size(56, 17);
        this.tbdsp_Right_radioButton.TabIndex = 0;
        this.tbdsp_Right_radioButton.TabStop = true;
        this.tbdsp_Right_radioButton.Text = "Right";
        this.tbdsp_Right_radioButton.UseVisualStyleBackColor = true;
        this.tbdsp_Right_radioButton.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // tbdsp_Left_radioButton
        // 
        this.tbdsp_Left_radioButton.AutoSize = true;
        this.tbdsp_Left_radioButton.Location = new System.Drawing.Point(18, 20);
        this.tbdsp_Left_radioButton.Name = "tbdsp_Left_radioButton";
        this.tbdsp_Left_radioButton.Size = new System.Drawing.Size(59, 17);
        this.tbdsp_Left_radioButton.TabIndex = 0;
        this.tbdsp_Left_radioButton.TabStop = true;
        this.tbdsp_Left_radioButton.Text = "Left";
        this.tbdsp_Left_radioButton.UseVisualStyleBackColor = true;
        this.tbdsp_Left_radioButton.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // same_GUI_checkBox
        // 
        this.same_GUI_checkBox.Location = new System.Drawing.Point(11, 109);
        this.same_GUI_checkBox.Name = "same_GUI_checkBox";
        this.same_GUI_checkBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.same_GUI_checkBox.Size = new System.Drawing.Size(141, 18);
        this.same_GUI_checkBox.TabIndex = 7;
        this.same_GUI_checkBox.Text = "Same UI Regardless:";
        this.same_GUI_checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.same_GUI_checkBox.UseVisualStyleBackColor = true;
        this.same_GUI_checkBox.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // autline_checkBox
        // 
        this.autline_checkBox.Location = new System.Drawing.Point(11, 127);
        this.autline_checkBox.Name = "autline_checkBox";
        this.autline_checkBox.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.autline_checkBox.Size = new System.Drawing.Size(141, 18);
        this.autline_checkBox.TabIndex = 10;
        this.autline_checkBox.Text = "Enable Trend Line:";
        this.autline_checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.autline_checkBox.UseVisualStyleBackColor = true;
        this.autline_checkBox.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // Toolbar_Hide_checkBox
        // 
        this.Toolbar_Hide_checkBox.AutoSize = true;
        this.Toolbar_Hide_checkBox.Location = new System.Drawing.Point(203, 34);
        this.Toolbar_Hide_checkBox.Name = "Toolbar_Hide_checkBox";
        this.Toolbar_Hide_checkBox.Size = new System.Drawing.Size(113, 17);
        this.Toolbar_Hide_checkBox.TabIndex = 11;
        this.Toolbar_Hide_checkBox.Text = "Toolbar Hide?";
        this.Toolbar_Hide_checkBox.UseVisualStyleBackColor = true;
        this.Toolbar_Hide_checkBox.Visible = false;
        this.Toolbar_Hide_checkBox.CheckedChanged += new System.EventHandler(this.OnChanged);
        // 
        // StartupOptionsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.Toolbar_Hide_checkBox);
        this.Controls.Add(this.autline_checkBox);
        this.Controls.Add(this.gb);
        this.Controls.Add(this.oldmen_checkBox);
        this.Controls.Add(this.same_GUI_checkBox);
        this.Controls.Add(this.SndDsm_checkBox);
        this.Controls.Add(this.snddsp_checkBox);
        this.Controls.Add(this.autdsp_checkBox);
        this.Controls.Add(this.interval_comboBox);
        this.Controls.Add(this.label3);
        this.Name = "StartupOptionsForm";
        this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.Size = new System.Drawing.Size(406, 266);
        this.Click += new System.EventHandler(this.OnChanged);
        this.gb.ResumeLayout(false);
        this.gb.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Initializes controls data and event handlers.
    /// </summary>
    private void Init()
    {
        //Get interval
        int interval = ConfigStore.GetIntervalMinutes();
        // Matches the stored minutes against the list text case-insensitively; if nothing matches,
        // no item is selected and ValidateData will ask for one.
        string cmp_interval = interval.ToString();
        for (int j = 0; j < interval_comboBox.Items.Count; j++)
        {
            string text = interval_comboBox.Items[j].ToString();
            if (String.Compare(cmp_interval, text, true) == 0)
            {
                interval_comboBox.SelectedIndex = j;
                break;
            }
        }

        //Get checkbox data
        CredentialStore.LoadEntryList();

        // Checked when a Run value with the startup name exists.
        oldmen_checkBox.Checked = IsStartupEntryPresent();

        // Loading order matters: setting these boxes fires autodisp_CheckedChanged and
        // snddsp_CheckedChanged, which can change the partner box before formIsLoaded is set.
        autdsp_checkBox.Checked = CredentialStore.LoadToggleFour();
        snddsp_checkBox.Checked = CredentialStore.LoadToggleSeven();
        SndDsm_checkBox.Checked = CredentialStore.LoadToggleFive();
        same_GUI_checkBox.Checked = CredentialStore.LoadToggleSeventeen();

        Toolbar_Hide_checkBox.Checked = CredentialStore.LoadToggleTwenty();
        string s = CredentialStore.LoadTextOne();
        // Only text matching "Right", ignoring case, selects Right; any other stored text,
        // including an empty one, selects Left.
        if (String.Compare(tbdsp_Right_radioButton.Text, s, true) == 0) tbdsp_Right_radioButton.Checked = true;
        else tbdsp_Left_radioButton.Checked = true;

        autline_checkBox.Checked = CredentialStore.LoadToggleEight();

        //set the flag so that internal varaibles could be set
        formIsLoaded = true;
    }

    /// <summary>
    /// Validates data.
    /// </summary>
    /// <returns>Indicates wether the data is valid.</returns>
    private bool ValidateData()
    {
        bool result = true;

        string message = string.Empty;

        // Messages accumulate so that one dialog reports every problem.
        if (interval_comboBox.SelectedItem == null)
        {
            message += "Select BarSize (Minutes).\n";
        }
        else
        {
            int value = 0;
            if (!Int32.TryParse(interval_comboBox.SelectedItem.ToString(), out value))
            {
                message += "Bar size (Minutes) value is not valid.\n";
            }
            else
            {
                // The value must divide 60 evenly: 15 gives 60 % 15 = 0 and passes, while the
                // listed 9 gives 60 % 9 = 6 and is rejected; zero is tested first to avoid
                // division by zero.
                if (value == 0 || 60 % value != 0)
                {
                    message += "Bar size (Minutes) value number should be 60 divided by positive number(I.E. 1 - 60)";
                }
            }
        }

        if (message.Length > 0)
        {
            result = false;
            MessageBox.Show(this, message, "Permanent Setting Parameters Data Error!", MessageBoxButtons.OK);
        }

        return result;
    }

    private bool InitForm()
    {
        // Nothing is written unless a control changed after loading.
        if (UpdateData == true)
        {
            int value = 0;

            // Needs an item selected and numeric, which ValidateData checks.
            value = int.Parse(interval_comboBox.SelectedItem.ToString());
            ConfigStore.SetIntervalMinutes(value);

            // An unchecked box removes the startup entry; a checked box adds it if absent.
            SetBSServer(oldmen_checkBox.Checked == false);

            //Save Data
            CredentialStore.SaveToggleFour(autdsp_checkBox.Checked);
            CredentialStore.SaveToggleSeven(snddsp_checkBox.Checked);
            CredentialStore.SaveToggleFive(SndDsm_checkBox.Checked);
            CredentialStore.SaveToggleSeventeen(same_GUI_checkBox.Checked);

            CredentialStore.SaveToggleTwenty(Toolbar_Hide_checkBox.Checked);
            // Stores the button's caption, which Init compares against when reading back.
            if (tbdsp_Left_radioButton.Checked)
            {
                CredentialStore.SaveTextOne(tbdsp_Left_radioButton.Text);
            }
            else
            {
                CredentialStore.SaveTextOne(tbdsp_Right_radioButton.Text);
            }

            CredentialStore.SaveToggleEight(autline_checkBox.Checked);

            UpdateData = false;
        }

        return true;
    }

    private void OnChanged(object sender, EventArgs e)
    {
        // Ignores events raised while Init is loading values.
        if (formIsLoaded)
        {
            UpdateData = true;//indicate that properties changed
                              //Fire controle changes to the host
            host.Dispatch(UiLayer.UIInternal, 3, this, sender);
        }
    }

    private void autodisp_CheckedChanged(object sender, EventArgs e)
    {
        // Keeps the rule that sound on display needs auto display: clearing this box also clears
        // the sound box, whose own handler then runs too, so OnChanged can fire twice for one
        // click.
        if (autdsp_checkBox.Checked == false)
        {
            snddsp_checkBox.Checked = false;
        }
        OnChanged(sender, e);
    }

    private void snddsp_CheckedChanged(object sender, EventArgs e)
    {
        // The reverse side of the same rule: ticking sound also ticks auto display.
        if (snddsp_checkBox.Checked == true)
        {
            autdsp_checkBox.Checked = true;
        }
        OnChanged(sender, e);
    }


    private void SetBSServer(bool FlagKill)
    {
        bool IsPresent = false;

        string btfoldername = System.Reflection.Assembly.GetExecutingAssembly().Location;
        // Quotes the executable path so a path with spaces is read as one command.
        btfoldername = @"""" + btfoldername + @"""";

        RegistryKey regkey = Registry.CurrentUser;
        RegistryKey subkey = regkey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", RegistryKeyPermissionCheck.ReadWriteSubTree);
        string[] REGvalueNames = subkey.GetValueNames();

        foreach (string valname in REGvalueNames)
        {
            // Value names are matched ignoring case.
            if (String.Compare(valname, "BarStrengthServer", true) == 0)
            {
                IsPresent = true;
                break;
            }
            else
            {
                subkey.GetValue(valname);
            }
        }

        // An existing entry is left as is when adding, so a stored path is not refreshed; only
        // SetValue failures are caught and logged.
        if (FlagKill == true)
        {
            if (IsPresent == true)
                subkey.DeleteValue(@"BarStrengthServer");
        }
        else
        {
            if (IsPresent == false)
            {
                try
                {
                    subkey.SetValue(@"BarStrengthServer", btfoldername, RegistryValueKind.String);
                }
                catch (Exception Ex)
                {
                    Diagnostics.LogMessageException("SetBSServer", Ex);
                }
            }
        }

        return;
    }


    private bool IsStartupEntryPresent()
    {
        bool IsPresent = false;

        RegistryKey regkey = Registry.CurrentUser;
        // Same scan as SetBSServer, reporting only whether the startup value exists.
        RegistryKey subkey = regkey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", RegistryKeyPermissionCheck.ReadWriteSubTree);
        string[] REGvalueNames = subkey.GetValueNames();

        foreach (string valname in REGvalueNames)
        {
            if (String.Compare(valname, "BarStrengthServer", true) == 0)
            {
                IsPresent = true;
                break;
            }
            else
            {
                subkey.GetValue(valname);
            }
        }

        return (IsPresent);
    }
}

/// <summary>
/// Plain holder; each getter and setter pair reads or writes one field.
/// </summary>
internal sealed class TrackedEntry
{
    string m_ID;
    System.DateTime m_ChgTime;
    System.DateTime m_OldTime;
    int m_OldIdx;
    bool m_Up;

    internal TrackedEntry(string s, System.DateTime dt)
    {
        m_ID = s;
        m_ChgTime = dt;
        // The last-access time starts at construction time and the count at zero; the enabled flag
        // keeps its default of false.
        m_OldTime = System.DateTime.Now;
        m_OldIdx = 0;
    }
    internal string GetName() { return m_ID; }
    internal void SetName(string val) { m_ID = val; }

    internal DateTime GetStartTime() { return m_ChgTime; }
    internal void SetStartTime(DateTime val) { m_ChgTime = val; }

    internal DateTime GetLastAccess() { return m_OldTime; }
    internal void SetLastAccess(DateTime val) { m_OldTime = val; }

    internal int GetCount() { return m_OldIdx; }
    internal void SetCount(int val) { m_OldIdx = val; }

    internal bool IsEnabled() { return m_Up; }
    internal void SetEnabled(bool val) { m_Up = val; }

}
