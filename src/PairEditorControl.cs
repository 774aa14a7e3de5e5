/*
 * Shows an editable two-column grid that starts with the stored server endpoints, lets the user
 * change them, and writes them back through XmlSettingsStore. The host controller drives it
 * through Dispatch. Ok and Apply save, Validate rejects repeated entries, and Cancel just returns
 * true. Cell edits and row removals set a dirty flag and notify the controller. Save writes only
 * when that flag is set, so an unchanged grid is not rewritten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

sealed class PairEditorControl : ClientFormBase
{
    AppController controller;
    /// <summary>
    /// Dirty flag. Set by any cell edit or row removal and cleared by Save before it writes.
    /// </summary>
    bool boolPageUpdate;
    IContainer components = null;
    Panel panelTop;
    DataGridView gridSymbols;

    internal PairEditorControl(AppController controller, object entries)
    {
        this.controller = controller;
        InitializeComponent();
        Initialize(entries);
        // Cleared after loading, so a freshly opened page counts as unchanged.
        boolPageUpdate = false;
    }

    public override object Dispatch(UiLayer layer, int controlID, object sender, object objData)
    {
        object obj2 = null;
        Diagnostics.Log(TraceCategory.Inner, StringResources.DecodeString(-1158604305), new object[] { layer });
        // Only UIInternal requests are handled. Requests on other layers get null back.
        if (layer == UiLayer.UIInternal)
        {
            obj2 = HandleAction(controlID, objData);
        }
        Diagnostics.Log(TraceCategory.Inner, StringResources.DecodeString(-1158604362), new object[] { layer });
        return obj2;
    }

    object HandleAction(int actionID, object objData)
    {
        object result = null;
        // Ok and Apply both save and return Save's result. Cancel changes nothing and returns
        // true. Unknown IDs return null.
        switch ((ActionKind2) actionID)
        {
            case ActionKind2.Ok:
                result = Save();
                break;
            case ActionKind2.Cancel:
                result = true;
                break;
            case ActionKind2.Apply:
                result = Save();
                break;
            case ActionKind2.Validate:
                result = Validate();
                break;
        }
        return result;
    }

    void Initialize(object entries)
    {
        gridSymbols.CellEndEdit += new DataGridViewCellEventHandler(gridSymbols_CellEndEdit);
        gridSymbols.RowsRemoved += new DataGridViewRowsRemovedEventHandler(gridSymbols_RowsRemoved);
        gridSymbols.Columns.Add(StringResources.DecodeString(-1158650160), StringResources.DecodeString(-1158604196));
        gridSymbols.Columns.Add(StringResources.DecodeString(-1158662874), StringResources.DecodeString(-1158604211));
        gridSymbols.Columns[0].Width = 120;
        gridSymbols.Columns[1].Width = 120;
        // Each stored endpoint becomes one row, with the host in column 0 and the port in column
        // 1.
        List<ServerEndpoint> endpoints = XmlSettingsStore.ReadConfigItems();
        DataGridViewRow row;
        foreach (ServerEndpoint endpoint in endpoints)
        {
            row = new DataGridViewRow();
            row.CreateCells(gridSymbols);
            row.Cells[0].Value = endpoint.GetHost();
            row.Cells[1].Value = endpoint.GetPort();
            gridSymbols.Rows.Add(row);
        }
        // Extra entries fill only column 0, so Save and Validate skip those rows until a value is
        // typed into column 1.
        List<string> list = entries as List<string>;
        if (list != null)
        {
            foreach (string str in list)
            {
                row = new DataGridViewRow();
                row.CreateCells(gridSymbols);
                row.Cells[0].Value = str;
                gridSymbols.Rows.Add(row);
            }
        }
    }

    void gridSymbols_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
        OnGridChanged(this, new EventArgs());
    }

    void gridSymbols_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        OnGridChanged(this, new EventArgs());
    }

    bool Validate()
    {
        bool valid = true;
        string message = string.Empty;
        Hashtable valueTable = new Hashtable();
        Hashtable keyTable = new Hashtable();
        string key, value;
        foreach (DataGridViewRow row in gridSymbols.Rows)
        {
            // Rows lacking either cell value, such as the grid's blank new-row line, are not
            // checked.
            if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null)
            {
                key = row.Cells[0].Value.ToString().ToUpper();
                value = row.Cells[1].Value.ToString().ToUpper();
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                {
                    // Keys and values must each be unique across rows after upper-casing. Rows
                    // (abc, 80) and (ABC, 81) fail on the key, and (a, 80) and (b, 80) fail on the
                    // value. The first repeat ends the scan.
                    if (valueTable[value] != null || keyTable[key] != null)
                    {
                        message = StringResources.DecodeString(-1158604162);
                        break;
                    }
                    valueTable[value] = value;
                    keyTable[key] = key;
                }
            }
        }
        if (message.Length > 0)
        {
            valid = false;
            MessageBox.Show(this, message, StringResources.DecodeString(-1158592693), MessageBoxButtons.OK);
        }
        return valid;
    }

    bool Save()
    {
        // With no edit since the last save nothing is written, yet the result is still true.
        if (boolPageUpdate)
        {
            boolPageUpdate = false;
            List<ServerEndpoint> endpoints = new List<ServerEndpoint>();
            string key, value, extra;
            ServerEndpoint endpoint;
            foreach (DataGridViewRow row in gridSymbols.Rows)
            {
                // Rows missing a value or holding empty text are dropped rather than saved.
                if (row.Cells[0] != null && row.Cells[0].Value != null && row.Cells[1] != null && row.Cells[1].Value != null)
                {
                    key = row.Cells[0].Value.ToString().ToUpper();
                    value = row.Cells[1].Value.ToString().ToUpper();
                    // The third endpoint field is always empty when saved from this grid.
                    extra = string.Empty;
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        endpoint = new ServerEndpoint(key, value, extra);
                        endpoints.Add(endpoint);
                    }
                }
            }
            // The whole list built from the grid goes out in one call. Duplicates are not checked
            // here, only in Validate.
            XmlSettingsStore.WriteConfigItems(endpoints);
        }
        return true;
    }

    void OnGridChanged(object sender, EventArgs e)
    {
        boolPageUpdate = true;
        // Sends action ID 3 on the internal layer, with this control as both sender and data.
        controller.Dispatch(UiLayer.UIInternal, 3, this, sender);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        panelTop = new Panel();
        gridSymbols = new DataGridView();
        panelTop.SuspendLayout();
        ((ISupportInitialize) gridSymbols).BeginInit();
        SuspendLayout();
        panelTop.Controls.Add(gridSymbols);
        panelTop.Dock = DockStyle.Fill;
        panelTop.Location = new Point(0, 0);
        panelTop.Name = StringResources.DecodeString(-1158645270);
        panelTop.Size = new Size(406, 266);
        panelTop.TabIndex = 1;
        gridSymbols.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        gridSymbols.Dock = DockStyle.Fill;
        gridSymbols.Location = new Point(0, 0);
        gridSymbols.Name = StringResources.DecodeString(-1158675393);
        gridSymbols.Size = new Size(406, 266);
        gridSymbols.TabIndex = 0;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(panelTop);
        Name = StringResources.DecodeString(-1158645309);
        Size = new Size(406, 266);
        panelTop.ResumeLayout(false);
        ((ISupportInitialize) gridSymbols).EndInit();
        ResumeLayout(false);
    }
}
