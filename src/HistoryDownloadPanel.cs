/// <summary>
/// A WinForms panel that lists the items found at one data path, lets the user check some or all of
/// them, and requests end-of-day history for them through QuoteRequestHandler. The constructor puts
/// the path, category and kind into labels, and every later branch reads its state back from those
/// labels. Dispatch handles three layers: Focus fills the list only while it is empty, ConsoleLog
/// appends to the log box, and a Processed status update reloads the list if a download set
/// refreshPending. Both download routes build name/value pairs and pass them to RequestHistory. For
/// one category, names found on several exchanges are resolved through mappings saved under
/// settingsKey.
/// </summary>
internal sealed class HistoryDownloadPanel : ClientFormBase
{
    /// <summary>
    /// Key under which KeyValueSettings keeps name-to-exchange mappings. ResolveExchanges and
    /// OnEditMappingsClick both read and add pairs under it.
    /// </summary>
    private string settingsKey;
    /// <summary>
    /// Set only by OnDownloadClick after it queues a request. The next Processed status update
    /// clears the flag and reloads the list, so later updates don't reload again.
    /// </summary>
    private bool refreshPending;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel leftPanel;
    private System.Windows.Forms.Panel logPanel;
    private System.Windows.Forms.TextBox logTextBox;
    private System.Windows.Forms.Panel headerPanel;
    private System.Windows.Forms.Button updateSelectedButton;
    private System.Windows.Forms.Button downloadButton;
    private System.Windows.Forms.Label kindCaptionLabel;
    private System.Windows.Forms.Label categoryCaptionLabel;
    private System.Windows.Forms.Label pathCaptionLabel;
    private System.Windows.Forms.Panel marginPanel;
    private System.Windows.Forms.Label kindLabel;
    private System.Windows.Forms.Label categoryLabel;
    private System.Windows.Forms.Label pathLabel;
    private System.Windows.Forms.ListView itemsListView;
    private System.Windows.Forms.ColumnHeader nameColumn;
    private System.Windows.Forms.Button selectAllButton;
    private System.Windows.Forms.Button clearAllButton;
    private System.Windows.Forms.Button mappingsButton;

    internal HistoryDownloadPanel(System.Windows.Forms.Panel parent, string path, string category, string kind, string key)
    {
        InitializeComponent();
        pathLabel.Text = path;
        categoryLabel.Text = category;
        kindLabel.Text = kind;
        settingsKey = key;
        // This is the same kind string as the ZenranixWriter branch in Dispatch, so only that
        // kind shows its symbols sorted.
        if (string.Compare(kind, StringResources.DecodeString(-1158645711), true) == 0)
        {
            itemsListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
        }
    }

    /// <summary>
    /// Returns null on every path, because result is never assigned. Layers other than the three
    /// handled here fall through and do nothing.
    /// </summary>
    public override object Dispatch(UiLayer layer, int code, object sender, object data)
    {
        object result = null;
        switch (layer)
        {
            case UiLayer.ConsoleLog:
                // A null payload is ignored rather than logged.
                if (data != null)
                {
                    AppendLog(data.ToString());
                }
                break;
            case UiLayer.StatusUpdate:
                {
                    // Other status codes are ignored. The reload happens only when this panel's
                    // own download set the flag.
                    if ((UpdateKind)code == UpdateKind.Processed)
                    {
                        if (refreshPending)
                        {
                            RefreshItems();
                        }
                    }
                }
                break;
            case UiLayer.Focus:
            {
                // Focus does nothing once the list has items. RefreshItems clears the list first,
                // so re-running this branch fills it again.
                if (itemsListView.Items.Count > 0)
                {
                    break;
                }

                // Determine the context of this tab, and whether certain action buttons should be visible.
                if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158665246), true) != 0)
                {
                    // The mappings button is only ever hidden, never shown again. It stays visible
                    // only for the category whose names go through ResolveExchanges.
                    mappingsButton.Visible = false;
                }

                if (string.Compare(kindLabel.Text, StringResources.DecodeString(-1158646321), true) == 0)
                {
                    var names = DesktopAutomation.GetItemNames(pathLabel.Text);
                    // With no names the list stays empty, so the next Focus event tries the lookup
                    // again.
                    if (names == null || names.Count <= 0)
                    {
                        break;
                    }

                    foreach (var name in names)
                    {
                        var item = new System.Windows.Forms.ListViewItem(name);
                        itemsListView.Items.Add(item);
                    }
                }
                else if (string.Compare(kindLabel.Text, StringResources.DecodeString(-1158645711), true) == 0)
                {
                    // The symbols are read before the writer is disposed, and the list is filled
                    // from the returned collection afterwards.
                    var writer = new ZenranixWriter(pathLabel.Text);
                    var symbols = writer.ReadSymbols();
                    writer.Dispose();
                    foreach (var symbol in symbols)
                    {
                        var symbolItem = new System.Windows.Forms.ListViewItem(symbol);
                        itemsListView.Items.Add(symbolItem);
                    }
                }
                else if (string.Compare(kindLabel.Text, StringResources.DecodeString(-1158645471), true) == 0)
                {
                    // Determine a string for the search operation.
                    string search = null;
                    // Four known categories are translated to a fixed search string. Any other
                    // category text is passed to DataLoader unchanged.
                    if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158663189), true) == 0)
                    {
                        search = StringResources.DecodeString(-1158665234);
                    }
                    else if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158645514), true) == 0)
                    {
                        search = StringResources.DecodeString(-1158654710);
                    }
                    else if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158667332), true) == 0)
                    {
                        search = StringResources.DecodeString(-1158658704);
                    }
                    else if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158645609), true) == 0)
                    {
                        search = StringResources.DecodeString(-1158656139);
                    }
                    else
                    {
                        search = categoryLabel.Text;
                    }

                    var loaded = DataLoader.GetSymbols(pathLabel.Text, search);

                    foreach (var entry in loaded)
                    {
                        var entryItem = new System.Windows.Forms.ListViewItem(entry);
                        itemsListView.Items.Add(entryItem);
                    }
                }
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Keeps the update button enabled exactly while at least one item is checked. The button turns
    /// on with the first check and off when the last check is cleared.
    /// </summary>
    private void OnItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
    {
        if (itemsListView.CheckedItems.Count > 0)
        {
            updateSelectedButton.Enabled = true;
        }
        else
        {
            updateSelectedButton.Enabled = false;
        }
    }

    internal string GetPath()
    {
        return pathLabel.Text;
    }

    internal string GetKind()
    {
        return kindLabel.Text;
    }

    internal string GetCategory()
    {
        return categoryLabel.Text;
    }

    /// <summary>
    /// May be reached from Dispatch on a non-UI thread, so it re-invokes itself on the control's
    /// thread. Invoke blocks until the UI work is done.
    /// </summary>
    private void RefreshItems()
    {
        if (this.InvokeRequired)
        {
            var handler = new ActionHandler(RefreshItems);
            this.Invoke(handler);
        }
        else
        {
            // The flag is cleared before the list is cleared, and the list is cleared before the
            // Focus branch runs. This order is needed because that branch fills only an empty
            // list.
            refreshPending = false;
            itemsListView.Items.Clear();
            Dispatch(UiLayer.Focus, 0, null, null);
        }
    }

    /// <summary>
    /// Uses the same marshalling pattern as RefreshItems, through AppendLogCallback. Each message
    /// gets a fixed decoded suffix before it is appended.
    /// </summary>
    private void AppendLog(string message)
    {
        if (logTextBox.InvokeRequired)
        {
            logTextBox.Invoke(new AppendLogCallback(AppendLog), message);
        }
        else
        {
            message += StringResources.DecodeString(-1158652114);
            logTextBox.AppendText(message);
        }
    }

    private void OnDownloadClick(object sender, System.EventArgs e)
    {
        var path = pathLabel.Text;
        // The path must be an existing directory. Otherwise a message box names the path and
        // nothing is requested.
        if (!System.IO.Directory.Exists(path))
        {
            System.Windows.Forms.MessageBox.Show(path + StringResources.DecodeString(-1158665320) + path + StringResources.DecodeString(-1158665281), StringResources.DecodeString(-1158658861));
            return;
        }

        System.DateTime from;
        System.DateTime to;
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> pairs = null;
        // The mapping category uses TabbedSelectionForm, and other categories use
        // ItemSelectionDialog seeded with the category text. The first dialog aborts only on
        // Cancel, so any other result goes ahead. The second goes ahead only on OK.
        if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158665246), true) == 0)
        {
            var form = new TabbedSelectionForm();
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            pairs = form.GetSelectedPairs();
            from = form.GetStartDate();
            to = form.GetEndDate();
        }
        else
        {
            var dialog = new ItemSelectionDialog(categoryLabel.Text);
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            pairs = dialog.GetCheckedItems();
            from = dialog.GetStartDate();
            to = dialog.GetEndDate();
        }

        RequestHistory(pairs, from, to);
        // The flag is set after the request is handed off. The list is then rebuilt at the next
        // Processed status update from Dispatch.
        refreshPending = true;
    }

    /// <summary>
    /// Collects names from the list. With downloadButton as sender it takes every item; with any
    /// other sender it takes only the checked ones. For example, with five items, two checked, and
    /// the update button as sender, two names are collected.
    /// </summary>
    private void OnUpdateClick(object sender, System.EventArgs e)
    {
        var names = new System.Collections.Generic.List<string>();
        foreach (System.Windows.Forms.ListViewItem item in itemsListView.Items)
        {
            if (sender.Equals(downloadButton))
            {
                names.Add(item.Text);
            }
            else if (item.Checked)
            {
                names.Add(item.Text);
            }
        }

        // An empty selection shows a message and stops before any dialog opens.
        if (names.Count == 0)
        {
            System.Windows.Forms.MessageBox.Show(StringResources.DecodeString(-1158665135));
            return;
        }

        {
            // The dialog starts from the collected names and returns its own lines plus a date
            // range. Its lines replace the selection, and an empty result is logged and ends the
            // request.
            var dialog = new DateRangeDialog(names);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            names = dialog.GetLines();
            var from = dialog.GetFromDate();
            var to = dialog.GetToDate();
            if (names == null || names.Count == 0)
            {
                AppendLog(StringResources.DecodeString(-1158665195));
                return;
            }

            var pairs = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            // For the mapping category, names are resolved to exchanges, and some may be dropped.
            // Otherwise each name is paired with the category text: names A and B in category X
            // give (A, X) and (B, X).
            if (string.Compare(categoryLabel.Text, StringResources.DecodeString(-1158665246), true) == 0)
            {
                pairs = ResolveExchanges(names);
            }
            else
            {
                foreach (var name in names)
                {
                    pairs.Add(new System.Collections.Generic.KeyValuePair<string, string>(name, categoryLabel.Text));
                }
            }

            RequestHistory(pairs, from, to);
        }
    }

    /// <summary>
    /// Packs seven arguments in a fixed order: path, from, to, pairs, an empty string, kind,
    /// category. It hands them to BeginDispatch on the GetEODHistory layer with code -1 and this
    /// panel as sender.
    /// </summary>
    private void RequestHistory(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> pairs, System.DateTime from, System.DateTime to)
    {
        var handler = new QuoteRequestHandler();
        var args = new object[7];
        args[0] = pathLabel.Text;
        args[1] = from;
        args[2] = to;
        args[3] = pairs;
        args[4] = string.Empty;
        args[5] = GetKind();
        args[6] = GetCategory();

        handler.BeginDispatch(null, null, UiLayer.GetEODHistory, -1, this, args);
    }

    private void OnSelectAllClick(object sender, System.EventArgs e)
    {
        foreach (System.Windows.Forms.ListViewItem item in itemsListView.Items)
        {
            item.Checked = true;
        }
    }

    private void OnClearAllClick(object sender, System.EventArgs e)
    {
        foreach (System.Windows.Forms.ListViewItem item in itemsListView.Items)
        {
            item.Checked = false;
        }
    }

    /// <summary>
    /// Pairs each name with one exchange. A name with no exchange is logged and dropped, and a name
    /// with exactly one is paired directly. A name with several uses the first saved mapping whose
    /// key matches case-insensitively, and otherwise waits for the editor. Example: A on one
    /// exchange E1, B on none, C on two with saved C→E2, D on two with nothing saved. This gives
    /// (A, E1) and (C, E2), logs B, and asks the editor about D.
    /// </summary>
    private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> ResolveExchanges(System.Collections.Generic.List<string> names)
    {
        var resolved = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        var unresolved = new System.Collections.Generic.List<string>();
        // Saved pairs are read once before the loop. Pairs added in this call come only from the
        // editor afterwards.
        var saved = KeyValueSettings.GetPairs(settingsKey);
        foreach (var name in names)
        {
            var exchanges = MarketCatalog.FindExchangeNames(name);
            if (exchanges.Count == 0)
            {
                AppendLog(StringResources.DecodeString(-1158665166) + name);
            }
            else if (exchanges.Count == 1)
            {
                resolved.Add(new System.Collections.Generic.KeyValuePair<string, string>(name, exchanges[0]));
            }
            else
            {
                string mapped = null;
                foreach (var pair in saved)
                {
                    if (string.Compare(pair.Key, name, true) == 0)
                    {
                        mapped = pair.Value;
                        break;
                    }
                }

                // An empty saved value counts as no mapping, so that name goes to the editor.
                if (!string.IsNullOrEmpty(mapped))
                {
                    resolved.Add(new System.Collections.Generic.KeyValuePair<string, string>(name, mapped));
                }
                else
                {
                    unresolved.Add(name);
                }
            }
        }

        {
            // If the editor is cancelled, the unresolved names are left out of the request.
            if (unresolved.Count > 0)
            {
                var editor = new MappingEditorForm(unresolved);
                if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var mappings = editor.GetMappings();
                    foreach (var mapping in mappings)
                    {
                        // Each mapping from the editor is saved for later calls and also used in
                        // this request.
                        KeyValueSettings.AddPair(settingsKey, mapping);
                        resolved.Add(mapping);
                    }
                }
            }

            return resolved;
        }
    }

    /// <summary>
    /// Opens the editor on all saved mappings and passes every returned mapping to AddPair. This
    /// method removes nothing itself.
    /// </summary>
    private void OnEditMappingsClick(object sender, System.EventArgs e)
    {
        var saved = KeyValueSettings.GetPairs(settingsKey);
        var editor = new MappingEditorForm(saved);
        if (editor.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }

        var mappings = editor.GetMappings();
        foreach (var mapping in mappings)
        {
            KeyValueSettings.AddPair(settingsKey, mapping);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout. A left panel holds a header docked on top and a log box that fills the
    /// rest. The header holds the caption and value labels, the buttons, and a checkbox list view
    /// on its right. A white margin panel fills the remaining width. Layout is suspended while
    /// controls are added and resumed at the end.
    /// </summary>
    private void InitializeComponent()
    {
        this.leftPanel = new System.Windows.Forms.Panel();
        this.logPanel = new System.Windows.Forms.Panel();
        this.logTextBox = new System.Windows.Forms.TextBox();
        this.headerPanel = new System.Windows.Forms.Panel();
        this.clearAllButton = new System.Windows.Forms.Button();
        this.selectAllButton = new System.Windows.Forms.Button();
        this.itemsListView = new System.Windows.Forms.ListView();
        this.nameColumn = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
        this.updateSelectedButton = new System.Windows.Forms.Button();
        this.downloadButton = new System.Windows.Forms.Button();
        this.kindCaptionLabel = new System.Windows.Forms.Label();
        this.categoryCaptionLabel = new System.Windows.Forms.Label();
        this.kindLabel = new System.Windows.Forms.Label();
        this.categoryLabel = new System.Windows.Forms.Label();
        this.pathLabel = new System.Windows.Forms.Label();
        this.pathCaptionLabel = new System.Windows.Forms.Label();
        this.marginPanel = new System.Windows.Forms.Panel();
        this.mappingsButton = new System.Windows.Forms.Button();
        this.leftPanel.SuspendLayout();
        this.logPanel.SuspendLayout();
        this.headerPanel.SuspendLayout();
        this.SuspendLayout();
        this.leftPanel.Controls.Add(this.logPanel);
        this.leftPanel.Controls.Add(this.headerPanel);
        this.leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
        this.leftPanel.Location = new System.Drawing.Point(0, 0);
        this.leftPanel.Name = StringResources.DecodeString(-1158645779);
        this.leftPanel.Size = new System.Drawing.Size(617, 287);
        this.leftPanel.TabIndex = 0;
        this.logPanel.Controls.Add(this.logTextBox);
        this.logPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.logPanel.Location = new System.Drawing.Point(0, 205);
        this.logPanel.Name = StringResources.DecodeString(-1158645270);
        this.logPanel.Size = new System.Drawing.Size(617, 82);
        this.logPanel.TabIndex = 3;
        this.logTextBox.BackColor = System.Drawing.SystemColors.Window;
        this.logTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.logTextBox.Location = new System.Drawing.Point(0, 0);
        this.logTextBox.Multiline = true;
        this.logTextBox.Name = StringResources.DecodeString(-1158665170);
        this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.logTextBox.Size = new System.Drawing.Size(617, 82);
        this.logTextBox.TabIndex = 0;
        this.headerPanel.BackColor = System.Drawing.Color.OldLace;
        this.headerPanel.Controls.Add(this.mappingsButton);
        this.headerPanel.Controls.Add(this.clearAllButton);
        this.headerPanel.Controls.Add(this.selectAllButton);
        this.headerPanel.Controls.Add(this.itemsListView);
        this.headerPanel.Controls.Add(this.updateSelectedButton);
        this.headerPanel.Controls.Add(this.downloadButton);
        this.headerPanel.Controls.Add(this.kindCaptionLabel);
        this.headerPanel.Controls.Add(this.categoryCaptionLabel);
        this.headerPanel.Controls.Add(this.kindLabel);
        this.headerPanel.Controls.Add(this.categoryLabel);
        this.headerPanel.Controls.Add(this.pathLabel);
        this.headerPanel.Controls.Add(this.pathCaptionLabel);
        this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.headerPanel.Location = new System.Drawing.Point(0, 0);
        this.headerPanel.Name = StringResources.DecodeString(-1158664995);
        this.headerPanel.Size = new System.Drawing.Size(617, 205);
        this.headerPanel.TabIndex = 2;
        this.clearAllButton.Location = new System.Drawing.Point(312, 178);
        this.clearAllButton.Name = StringResources.DecodeString(-1158667432);
        this.clearAllButton.Size = new System.Drawing.Size(95, 23);
        this.clearAllButton.TabIndex = 20;
        this.clearAllButton.Text = StringResources.DecodeString(-1158665012);
        this.clearAllButton.UseVisualStyleBackColor = true;
        this.clearAllButton.Click += new System.EventHandler(this.OnClearAllClick);
        this.selectAllButton.Location = new System.Drawing.Point(312, 154);
        this.selectAllButton.Name = StringResources.DecodeString(-1158667409);
        this.selectAllButton.Size = new System.Drawing.Size(95, 23);
        this.selectAllButton.TabIndex = 20;
        this.selectAllButton.Text = StringResources.DecodeString(-1158652097);
        this.selectAllButton.UseVisualStyleBackColor = true;
        this.selectAllButton.Click += new System.EventHandler(this.OnSelectAllClick);
        this.itemsListView.BackColor = System.Drawing.Color.LightCyan;
        this.itemsListView.CheckBoxes = true;
        this.itemsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.nameColumn});
        this.itemsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.itemsListView.Location = new System.Drawing.Point(413, 0);
        this.itemsListView.Name = StringResources.DecodeString(-1158664991);
        this.itemsListView.Size = new System.Drawing.Size(203, 205);
        this.itemsListView.TabIndex = 19;
        this.itemsListView.UseCompatibleStateImageBehavior = false;
        this.itemsListView.View = System.Windows.Forms.View.Details;
        this.nameColumn.Width = 179;
        this.updateSelectedButton.BackColor = System.Drawing.SystemColors.Control;
        this.updateSelectedButton.Location = new System.Drawing.Point(12, 148);
        this.updateSelectedButton.Name = StringResources.DecodeString(-1158665071);
        this.updateSelectedButton.Size = new System.Drawing.Size(174, 25);
        this.updateSelectedButton.TabIndex = 15;
        this.updateSelectedButton.Text = StringResources.DecodeString(-1158665084);
        this.updateSelectedButton.UseVisualStyleBackColor = false;
        this.updateSelectedButton.Click += new System.EventHandler(this.OnUpdateClick);
        this.downloadButton.BackColor = System.Drawing.SystemColors.Control;
        this.downloadButton.Location = new System.Drawing.Point(12, 177);
        this.downloadButton.Name = StringResources.DecodeString(-1158665055);
        this.downloadButton.Size = new System.Drawing.Size(174, 25);
        this.downloadButton.TabIndex = 14;
        this.downloadButton.Text = StringResources.DecodeString(-1158664876);
        this.downloadButton.UseVisualStyleBackColor = false;
        this.downloadButton.Click += new System.EventHandler(this.OnDownloadClick);
        this.kindCaptionLabel.AutoSize = true;
        this.kindCaptionLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.kindCaptionLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.kindCaptionLabel.Location = new System.Drawing.Point(11, 90);
        this.kindCaptionLabel.Name = StringResources.DecodeString(-1158662835);
        this.kindCaptionLabel.Size = new System.Drawing.Size(72, 13);
        this.kindCaptionLabel.TabIndex = 5;
        this.kindCaptionLabel.Text = StringResources.DecodeString(-1158662792);
        this.categoryCaptionLabel.AutoSize = true;
        this.categoryCaptionLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.categoryCaptionLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.categoryCaptionLabel.Location = new System.Drawing.Point(10, 60);
        this.categoryCaptionLabel.Name = StringResources.DecodeString(-1158651990);
        this.categoryCaptionLabel.Size = new System.Drawing.Size(31, 13);
        this.categoryCaptionLabel.TabIndex = 4;
        this.categoryCaptionLabel.Text = StringResources.DecodeString(-1158662803);
        this.kindLabel.Location = new System.Drawing.Point(95, 90);
        this.kindLabel.Name = StringResources.DecodeString(-1158664848);
        this.kindLabel.Size = new System.Drawing.Size(66, 16);
        this.kindLabel.TabIndex = 6;
        this.kindLabel.Text = StringResources.DecodeString(-1158662886);
        this.categoryLabel.Location = new System.Drawing.Point(95, 60);
        this.categoryLabel.Name = StringResources.DecodeString(-1158664860);
        this.categoryLabel.Size = new System.Drawing.Size(66, 13);
        this.categoryLabel.TabIndex = 6;
        this.categoryLabel.Text = StringResources.DecodeString(-1158662886);
        this.pathLabel.Location = new System.Drawing.Point(95, 2);
        this.pathLabel.Name = StringResources.DecodeString(-1158664940);
        this.pathLabel.Size = new System.Drawing.Size(312, 47);
        this.pathLabel.TabIndex = 6;
        this.pathLabel.Text = StringResources.DecodeString(-1158664954);
        this.pathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.pathCaptionLabel.AutoSize = true;
        this.pathCaptionLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.pathCaptionLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.pathCaptionLabel.Location = new System.Drawing.Point(10, 13);
        this.pathCaptionLabel.Name = StringResources.DecodeString(-1158644897);
        this.pathCaptionLabel.Size = new System.Drawing.Size(47, 13);
        this.pathCaptionLabel.TabIndex = 6;
        this.pathCaptionLabel.Text = StringResources.DecodeString(-1158662886);
        this.marginPanel.BackColor = System.Drawing.Color.White;
        this.marginPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.marginPanel.Location = new System.Drawing.Point(617, 0);
        this.marginPanel.Name = StringResources.DecodeString(-1158667462);
        this.marginPanel.Size = new System.Drawing.Size(28, 287);
        this.marginPanel.TabIndex = 1;
        this.mappingsButton.Location = new System.Drawing.Point(312, 124);
        this.mappingsButton.Name = StringResources.DecodeString(-1158664722);
        this.mappingsButton.Size = new System.Drawing.Size(95, 23);
        this.mappingsButton.TabIndex = 20;
        this.mappingsButton.Text = StringResources.DecodeString(-1158645257);
        this.mappingsButton.UseVisualStyleBackColor = true;
        this.mappingsButton.Click += new System.EventHandler(this.OnEditMappingsClick);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.marginPanel);
        this.Controls.Add(this.leftPanel);
        this.Name = StringResources.DecodeString(-1158664826);
        this.Size = new System.Drawing.Size(645, 287);
        this.leftPanel.ResumeLayout(false);
        this.logPanel.ResumeLayout(false);
        this.logPanel.PerformLayout();
        this.headerPanel.ResumeLayout(false);
        this.headerPanel.PerformLayout();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Lets AppendLog re-invoke itself with its message on the log box's thread.
    /// </summary>
    private delegate void AppendLogCallback(string message);
}
