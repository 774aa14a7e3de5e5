/*
 * Settings panel with no editable fields that answers the host's dialog actions through Dispatch.
 * Only UIInternal messages are handled: OK and Apply go to SaveSettings, Cancel returns true and
 * Validate runs ValidateSettings, each result boxed as an object, while other layers and action
 * codes return null. isDirty marks unsaved edits; OnSettingChanged sets it and reports the change
 * to the controller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ConfigPanel : ClientFormBase
{
    private IContainer components;
    private AppController controller;
    private bool isDirty;
    /// <summary>
    /// Settings are loaded after InitializeComponent and isDirty is cleared last, so loading never
    /// counts as a user edit.
    /// </summary>
    internal ConfigPanel(AppController owner)
    {
        this.controller = owner;
        this.InitializeComponent();
        this.LoadSettings();
        this.isDirty = false;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        this.SuspendLayout();
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Name = "DialogPanelDataFeedGenericSnapshotFileBaseImpl";
        base.Size = new Size(406, 266);
        this.ResumeLayout(false);
    }
    public override object Dispatch(UiLayer layer, int action, object sender, object data)
    {
        object result = null;
        UiLayer target = layer;
        if (target == UiLayer.UIInternal)
        {
            result = this.HandleAction(action, data);
        }
        return result;
    }
    /// <summary>
    /// The int action is read as an ActionKind2; codes with no case leave the result null.
    /// </summary>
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
    }
    /// <summary>
    /// The message stays empty, so validation returns true and no dialog is shown.
    /// </summary>
    private bool ValidateSettings()
    {
        bool valid = true;
        string message = string.Empty;
        if (message.Length > 0)
        {
            valid = false;
            MessageBox.Show(this, message, "Validation", MessageBoxButtons.OK);
        }
        return valid;
    }
    /// <summary>
    /// Returns true whether or not anything was dirty; the flag is only cleared.
    /// </summary>
    private bool SaveSettings()
    {
        if (this.isDirty)
        {
            this.isDirty = false;
        }
        return true;
    }
    /// <summary>
    /// Sends action code 3 back through the controller's Dispatch, with this panel as sender and
    /// the changed control as data.
    /// </summary>
    private void OnSettingChanged(object sender, EventArgs e)
    {
        this.isDirty = true;
        this.controller.Dispatch(UiLayer.UIInternal, 3, this, sender);
    }
}
