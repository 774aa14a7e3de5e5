/*
 * Hosts three command tabs in a docked tab control and routes commands between the tabs and the
 * parent controller. Dispatch handles only the internal UI layer and passes the command on to
 * HandleCommand. HandleCommand forwards connection settings to the controller, asks every tab to
 * enter or exit the step, and allows going back without asking the tabs. Each tab's panel is given
 * this form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

internal sealed class TabbedForm : ClientFormBase
{
    IContainer components;
    TabControl tabControl;
    AppController controller;

    internal TabbedForm(AppController cParentCtrl)
    {
        controller = cParentCtrl;
        InitializeComponent();
        InitializeTabs();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the tab control that fills the form; the constructor runs this before
    /// InitializeTabs, which adds pages to it.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabControl = new TabControl();
        this.SuspendLayout();
        this.tabControl.Dock = DockStyle.Fill;
        this.tabControl.Location = new Point(0, 0);
        this.tabControl.Name = StringResources.DecodeString(-1158604533);
        this.tabControl.SelectedIndex = 0;
        this.tabControl.Size = new Size(264, 191);
        this.tabControl.TabIndex = 0;
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.tabControl);
        this.Name = StringResources.DecodeString(-1158602938);
        this.Size = new Size(264, 191);
        this.ResumeLayout(false);
    }

    #region ClientFormBase Members

    /// <summary>
    /// Commands for other layers are ignored and give null; verbose log lines bracket the call.
    /// </summary>
    public override object Dispatch(UiLayer layer
        , int command, object originator, object args)
    {
        object result = null;
        Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158602890), new object[] { layer });
        switch (layer)
        {
            case UiLayer.UIInternal:
                result = HandleCommand( command, args);
                break;
        }
        Diagnostics.Log(TraceCategory.Verbose, StringResources.DecodeString(-1158602983), new object[] { layer });
        return result;
    }

    #endregion ClientFormBase Members

    /// <summary>
    /// Unknown commands give null. Next step and exit step both run the exit checks, so moving
    /// forward gives true only when every tab agrees.
    /// </summary>
    private object HandleCommand(int cmd, object data )
    {
        object result = null;
        ActionKind2 cmdExec = (ActionKind2)cmd;
        switch(cmdExec)
        {
            case ActionKind2.SetConnection:
                controller.Dispatch(UiLayer.UIInternal, (int)ActionKind2.SetConnection, this, data);
                break;

            case ActionKind2.NextStep:
                result = ExitAllTabs();
                break;

            case ActionKind2.PreviousStep:
                result = true;
                break;

            case ActionKind2.EnterStep:
                result = EnterAllTabs();
                break;


            case ActionKind2.ExitStep:
                result = ExitAllTabs();
                break;

        }
        return result;
    }

    /// <summary>
    /// The order added here is the order in which EnterAllTabs and ExitAllTabs visit the tabs.
    /// </summary>
    private void InitializeTabs()
    {
        CommandTab tab = null;
        tab = new CommandTab(StringResources.DecodeString(-1158602973), new KeyValueListPanel(this));
        tabControl.TabPages.Add(tab);

        tab = new CommandTab(StringResources.DecodeString(-1158602793), new ListManagerPanel(this));
        tabControl.TabPages.Add(tab);

        tab = new CommandTab(StringResources.DecodeString(-1158663279), new StringListPanel(this));
        tabControl.TabPages.Add(tab);
    }

    /// <summary>
    /// Asks each CommandTab in order to exit and stops at the first that returns false, which
    /// becomes the result. Pages that are not a CommandTab are logged and skipped. A non-bool reply
    /// makes the cast throw. With no tabs the result is true.
    /// </summary>
    private bool ExitAllTabs() //exit
    {
        bool result = true;
        CommandTab s;
        foreach (TabPage tb in tabControl.TabPages)
        {
            s = tb as CommandTab;
            if(s == null)
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158602812), new object[0]);
                continue;
            }

            result = (bool)s.Dispatch(UiLayer.UIInternal, (int)ActionKind2.ExitStep,this, null);
            if(result == false)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Tells every CommandTab to enter, ignores their replies, and always returns true.
    /// </summary>
    private bool EnterAllTabs() //enter
    {
        //call enter
        CommandTab s;
        foreach (TabPage tb in tabControl.TabPages)
        {
            s = tb as CommandTab;
            if(s == null)
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158602812), new object[0]);
                continue;
            }
            s.Dispatch(UiLayer.UIInternal, (int)ActionKind2.EnterStep, this, null);
        }

        return true;
    }

}
