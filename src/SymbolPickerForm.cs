/*
 * Builds named symbol lists for one exchange segment. Symbols fetched over the message bus fill a
 * checkable list, which the category radio buttons filter. Checked symbols are copied into a
 * per-category view and into a grouped view that holds the whole list. Picking a list in the combo
 * box clears all three views and rebuilds the grouped view from ConfigXml.BuildComboMap. It then
 * re-runs the category filter so the checkboxes match. Checking is capped by a limit read from the
 * account info, and OK or Apply write the grouped view back through ConfigXml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

internal sealed class SymbolPickerForm : global::System.Windows.Forms.Form
{

    private bool isDirty = false;

    private DataProvider dataProvider;

    /// <summary>
    /// Stays INVALID unless LoadData sees the Combo provider. Every ConfigXml call is keyed by it,
    /// so saved lists are kept per segment.
    /// </summary>
    private ExchangeSegment segment = ExchangeSegment.INVALID;

    /// <summary>
    /// Maps each symbol to its category key. The value is compared with GetSelectedCategory's
    /// string to filter the available view, and the keys decide which saved symbols OnListChanged
    /// can show.
    /// </summary>
    private Dictionary<string, string> availableSymbols;

    /// <summary>
    /// The category the available view was last built for. Setting it to null forces the next
    /// OnCategoryChanged call to rebuild even when the radio button has not changed.
    /// </summary>
    private string currentCategory;

    /// <summary>
    /// True while OnCategoryChanged re-checks items in code. This lets OnAvailableItemCheck skip
    /// the limit test for symbols that are already in the grouped view.
    /// </summary>
    private bool isRefreshing;

    /// <summary>
    /// Starts at 5 and is replaced in LoadData. It caps the number of items in allSelectedListView,
    /// counted across all categories.
    /// </summary>
    private int symbolLimit = 5;

    private IContainer components;

    private ListView availableListView;

    private ListView selectedListView;

    private ColumnHeader availableColumn;

    private ColumnHeader selectedColumn;

    private Button removeButton;

    private Button clearButton;

    private Label listLabel;

    private Button deleteListButton;

    private Button newListButton;

    private ComboBox listComboBox;

    /// <summary>
    /// Holds the whole list across categories. Each item's Group.Name is the category key written
    /// out by SaveSelection and matched again by OnListChanged.
    /// </summary>
    private ListView allSelectedListView;

    private ColumnHeader allSelectedColumn;

    private GroupBox categoryGroupBox;

    private RadioButton categoryRadioE;

    private RadioButton categoryRadioG;

    private RadioButton categoryRadioF;

    private RadioButton categoryRadioA;

    private RadioButton categoryRadioB;

    private Label totalCountLabel;

    private Label totalCaptionLabel;

    private Label selectedCaptionLabel;

    private Label selectedCountLabel;

    private ListViewGroup groupB;

    private ListViewGroup groupA;

    private ListViewGroup groupE;

    private ListViewGroup groupF;

    private ListViewGroup groupG;

    private ListViewGroup groupC;

    private ListViewGroup groupD;

    private Button okButton;

    private Button cancelButton;

    private Button applyButton;

    private Label limitLabel;

    private Label separatorLabel;

    private RadioButton categoryRadioD;

    private RadioButton categoryRadioC;

    /// <summary>
    /// Groups are built after InitializeComponent because allSelectedListView must exist to receive
    /// them. LoadData runs last because OnListChanged assigns these groups to items.
    /// </summary>
    internal SymbolPickerForm(AppController controller, DataProvider provider) {
        dataProvider = provider;
        InitializeComponent();
        // The constructor text and Header are the same string, but Name uses a separate id. That
        // Name must equal the matching key returned by GetSelectedCategory and compared in
        // OnListChanged.
        this.groupB = new ListViewGroup(StringResources.DecodeString(-1158597549), HorizontalAlignment.Left);
        this.groupA = new ListViewGroup(StringResources.DecodeString(-1158645514), HorizontalAlignment.Left);
        this.groupE = new ListViewGroup(StringResources.DecodeString(-1158645609), HorizontalAlignment.Left);
        this.groupF = new ListViewGroup(StringResources.DecodeString(-1158645474), HorizontalAlignment.Left);
        this.groupG = new ListViewGroup(StringResources.DecodeString(-1158645571), HorizontalAlignment.Left);
        this.groupC = new ListViewGroup(StringResources.DecodeString(-1158670253), HorizontalAlignment.Left);
        this.groupD = new ListViewGroup(StringResources.DecodeString(-1158595882), HorizontalAlignment.Left);
        this.groupB.Header = StringResources.DecodeString(-1158597549);
        this.groupB.Name = StringResources.DecodeString(-1158663189);
        this.groupA.Header = StringResources.DecodeString(-1158645514);
        this.groupA.Name = StringResources.DecodeString(-1158650173);
        this.groupE.Header = StringResources.DecodeString(-1158645609);
        this.groupE.Name = StringResources.DecodeString(-1158663241);
        this.groupF.Header = StringResources.DecodeString(-1158645474);
        this.groupF.Name = StringResources.DecodeString(-1158667332);
        this.groupG.Header = StringResources.DecodeString(-1158645571);
        this.groupG.Name = StringResources.DecodeString(-1158588157);
        this.groupC.Header = StringResources.DecodeString(-1158670253);
        this.groupC.Name = StringResources.DecodeString(-1158597610);
        this.groupD.Header = StringResources.DecodeString(-1158595882);
        this.groupD.Name = StringResources.DecodeString(-1158595904);
        this.allSelectedListView.Groups.AddRange(new ListViewGroup[]
		{
			this.groupA,
			this.groupB,
			this.groupC,
			this.groupD,
			this.groupE,
			this.groupF,
			this.groupG
		});
        this.LoadData();
        this.isDirty = false;
    }

    private void LoadData() {
        AccountInfo accountInfo = null;
        object obj;
        // Repeats the dispatch until an AccountInfo comes back, so construction blocks until the
        // registration info is available.
        do {
            obj = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
            accountInfo = (obj as AccountInfo);
        } while (accountInfo == null);
        if (accountInfo != null) {
            _ = (int)accountInfo.GetProvider() & 16777216;
        }

        // The limit read here is the value checked in OnAvailableItemCheck, and it is shown in
        // limitLabel.
        symbolLimit = accountInfo.GetRetryCount();
        limitLabel.Text = symbolLimit.ToString();
        // ListView.Clear also removes columns, so the single column is added again, 180 wide, in
        // place of the designer's 150-wide one.
        availableListView.Clear();
        availableListView.Columns.Add(StringResources.DecodeString(-1158650160), 180, HorizontalAlignment.Left);
        selectedListView.Clear();
        selectedListView.Columns.Add(StringResources.DecodeString(-1158650160), 180, HorizontalAlignment.Left);
        SymbolFilter command = SymbolFilter.All;
        if (dataProvider == DataProvider.Combo) {
            segment = ExchangeSegment.Combo;
        }

        // Must complete before OnListChanged runs at the end of this method, since both
        // OnListChanged and OnCategoryChanged read availableSymbols.
        obj = MessageBus.Dispatch(UiLayer.GetAvailableSymbolList, (int)command, this, null);
        availableSymbols = (obj as Dictionary<string, string>);

        selectedListView.HeaderStyle = ColumnHeaderStyle.None;
        availableListView.HeaderStyle = ColumnHeaderStyle.None;
        List<string> list = ConfigXml.LoadEntries(segment);
        // When no list is saved for the segment, one is created under a fixed name, made the
        // default and reloaded. This keeps list[0] below valid.
        if (list == null || list.Count == 0) {
            ConfigXml.ClearEntries(segment, StringResources.DecodeString(-1158650449));
            ConfigXml.SetDefaultEntry(segment, StringResources.DecodeString(-1158650449));
            list = ConfigXml.LoadEntries(segment);
        }
        foreach (string current in list) {
            listComboBox.Items.Add(current);
        }
        string text = ConfigXml.GetDefaultEntry(segment);
        // When no default is stored, the first saved list becomes the default and is persisted.
        if (string.IsNullOrEmpty(text)) {
            ConfigXml.SetDefaultEntry(segment, list[0]);
            text = list[0];
        }
        // SelectedItem is set before SelectedIndexChanged is wired, so no event fires here.
        // OnListChanged is instead called once explicitly at the end.
        listComboBox.SelectedItem = text;
        listComboBox.SelectedIndexChanged += new EventHandler(OnListChanged);
        // ItemCheck is wired before that explicit call, so the re-checks done during the first
        // category refresh already go through OnAvailableItemCheck.
        availableListView.ItemCheck += new ItemCheckEventHandler(OnAvailableItemCheck);
        OnListChanged(this, new EventArgs());
    }

    /// <summary>
    /// ItemCheck fires before the checkbox changes, and writing e.NewValue overrides the user's
    /// action. Checking adds the symbol to the category view and to the grouped view under the
    /// current radio's group, skipping either view that already has it. Unchecking removes it from
    /// both views.
    /// </summary>
    private void OnAvailableItemCheck(object sender, ItemCheckEventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597404), new object[0]);

        int num = this.symbolLimit;
        ListViewItem item = this.availableListView.Items[e.Index];
        string s = null;
        s = StringResources.DecodeString(-1158597288) + num.ToString() + StringResources.DecodeString(-1158597253);
        if (e.NewValue == CheckState.Checked) {
            // Example with a limit of 5: when the grouped view already has 5 items, checking a
            // sixth gives 5+1 > 5, so the message shows and the check is reverted. During a
            // refresh the test is skipped, because those symbols are already counted.
            if (this.allSelectedListView.Items.Count + 1 > num & ! this.isRefreshing) {
                MessageBox.Show(s, StringResources.DecodeString(-1158597360));
                e.NewValue = CheckState.Unchecked;
            } else {
                ListViewItem listViewItem = this.FindItem(this.selectedListView, item.Text);
                if (listViewItem == null) {
                    listViewItem = new ListViewItem(item.Text);
                    this.selectedListView.Items.Add(listViewItem);
                }
                listViewItem = this.FindItem(this.allSelectedListView, item.Text);
                if (listViewItem == null) {
                    listViewItem = new ListViewItem(item.Text);
                    ListViewGroup group = this.GetSelectedGroup();
                    listViewItem.Group = group;
                    this.allSelectedListView.Items.Add(listViewItem);
                }
            }
        } else {
            ListViewItem listViewItem = this.FindItem(this.selectedListView, item.Text);
            if (listViewItem != null) {
                this.selectedListView.Items.Remove(listViewItem);
            }
            listViewItem = this.FindItem(this.allSelectedListView, item.Text);
            if (listViewItem != null) {
                this.allSelectedListView.Items.Remove(listViewItem);
            }
        }
        this.totalCountLabel.Text = this.allSelectedListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }

    private bool ValidateInput() {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597348), new object[0]);
        bool result = true;
        string text = string.Empty;
        if (text.Length > 0) {
            result = false;
            MessageBox.Show(this, text, StringResources.DecodeString(-1158597328), MessageBoxButtons.OK);
        }
        return result;
    }

    private bool SaveSelection() {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597332), new object[0]);
        List<string> list = new List<string>();
        foreach (ListViewItem listViewItem in this.allSelectedListView.Items) {
            // Each entry is the group name, then a separator string, then the symbol. No list name
            // is passed to SaveList.
            string item = listViewItem.Group.Name + StringResources.DecodeString(-1158650266) + listViewItem.Text;
            list.Add(item);
        }
        ConfigXml.SaveList(this.segment, list);
        this.isDirty = false;
        return true;
    }

    /// <summary>
    /// Acts on every item in the category view, not only highlighted ones. Each item is unchecked
    /// in the available view and removed from the grouped view, then the category view is emptied.
    /// </summary>
    private void OnRemoveClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597182), new object[0]);
        foreach (ListViewItem listViewItem in this.selectedListView.Items) {
            ListViewItem listViewItem2 = this.FindItem(this.availableListView, listViewItem.Text);
            if (listViewItem2 != null) {
                listViewItem2.Checked = false;
            }
            listViewItem2 = this.FindItem(this.allSelectedListView, listViewItem.Text);
            if (listViewItem2 != null) {
                this.allSelectedListView.Items.Remove(listViewItem2);
            }
        }
        this.selectedListView.Items.Clear();
        this.totalCountLabel.Text = this.allSelectedListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }

    private void OnSelectedIndexChanged(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597132), new object[0]);
        if (this.selectedListView.SelectedItems.Count > 0) {
            this.removeButton.Enabled = true;
        } else {
            this.removeButton.Enabled = true;
        }
    }

    /// <summary>
    /// Unchecking raises ItemCheck for each item. Both views are then cleared outright, so entries
    /// from every category are dropped, not just the shown one.
    /// </summary>
    private void OnClearClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597219), new object[0]);
        foreach (ListViewItem listViewItem in this.availableListView.Items) {
            listViewItem.Checked = false;
        }
        this.selectedListView.Items.Clear();
        this.allSelectedListView.Items.Clear();
        this.totalCountLabel.Text = this.allSelectedListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }

    private void OnNewListClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597195), new object[0]);
        bool flag = this.isDirty;
        this.isDirty = false;
        // A cancelled dialog returns before anything is saved.
        TextInputDialog inputDialog = new TextInputDialog(StringResources.DecodeString(-1158597039), StringResources.DecodeString(-1158597048), false);
        inputDialog.ShowDialog();
        if (inputDialog.IsCancelled()) {
            return;
        }
        string text = inputDialog.GetInputText();
        List<string> list;
        list = ConfigXml.LoadEntries(segment);
        foreach(string s in list) {
            // The ignoreCase argument is true, so a name differing only in letter case from an
            // existing list is rejected. For example, "main" clashes with "Main".
            if(string.Compare(s, text, true) == 0) {
                MessageBox.Show(StringResources.DecodeString(-1158597021));
                return;
            }
        }
        // The new list is stored empty and made the default. Selecting it in the combo box raises
        // SelectedIndexChanged, which reloads all views through OnListChanged.
        ConfigXml.SaveListAs(this.segment, text, new List<string>());
        ConfigXml.SetDefaultEntry(segment, text);
        listComboBox.Items.Add(text);
        listComboBox.SelectedItem = text;
        selectedListView.Items.Clear();
        selectedCountLabel.Text = selectedListView.Items.Count.ToString();
    }

    private void OnDeleteListClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597114), new object[0]);
        bool flag2 = false;
        if (listComboBox.SelectedItem == null) {
            return;
        }
        // Deletion is refused when only one list remains, so the combo box never runs empty and
        // LoadData's list[0] fallback stays valid.
        if (listComboBox.Items.Count <= 1) {
            MessageBox.Show(StringResources.DecodeString(-1158597081), StringResources.DecodeString(-1158658861));
            return;
        }
        string text = listComboBox.SelectedItem.ToString();
        if (string.IsNullOrEmpty(text)) {
            return;
        }
        // Only OK goes on; Cancel leaves the stored lists untouched.
        if (MessageBox.Show(StringResources.DecodeString(-1158596924) + text, StringResources.DecodeString(-1158596874), MessageBoxButtons.OKCancel) == DialogResult.Cancel) {
            return;
        }
        flag2 = ConfigXml.RemoveEntry(segment, text);
        if (flag2) {
            isDirty = false;
            listComboBox.Items.Remove(listComboBox.SelectedItem);
            // After a successful removal, the selection moves to the first remaining list.
            listComboBox.SelectedIndex = 0;
            isDirty = false;
            flag2 = true;
        }
    }

    /// <summary>
    /// Loads the list named in the combo box and also makes it the stored default. A null or empty
    /// selection returns before any view is touched.
    /// </summary>
    private void OnListChanged(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596881), new object[0]);
        bool flag = this.isDirty;
        this.isDirty = false;
        string text = null;
        if (listComboBox.SelectedItem == null) {
            return;
        }
        text = listComboBox.SelectedItem.ToString();
        if (string.IsNullOrEmpty(text)) {
            return;
        }
        ConfigXml.SetDefaultEntry(segment, text);
        Dictionary<string, string> dictionary = null;
        // The map's keys are symbols and its values are category keys matching the group Names.
        dictionary = ConfigXml.BuildComboMap(text);
        this.availableListView.Items.Clear();
        this.selectedListView.Items.Clear();
        this.allSelectedListView.Items.Clear();
        this.totalCountLabel.Text = this.allSelectedListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
        // A saved symbol is shown only if availableSymbols also has it and its category matches
        // one of the seven group Names. Anything else is left out of the grouped view, and so out
        // of the next save.
        foreach (string key in dictionary.Keys) {
            if (this.availableSymbols.ContainsKey(key)) {
                ListViewItem listViewItem = new ListViewItem(key);
                ListViewGroup listViewGroup = null;
                string text2;
                if ((text2 = dictionary[key]) != null && text2 == StringResources.DecodeString(-1158667332)) {
                    listViewGroup = this.groupF;
                }
                if (text2 != null && text2 == StringResources.DecodeString(-1158588157)) {
                    listViewGroup = this.groupG;
                }
                if (text2 != null && text2 == StringResources.DecodeString(-1158650173)) {
                    listViewGroup = this.groupA;
                }
                if (text2 != null && text2 == StringResources.DecodeString(-1158663189)) {
                    listViewGroup = this.groupB;
                }
                if (text2 != null && text2 == StringResources.DecodeString(-1158663241)) {
                    listViewGroup = this.groupE;
                }
                if (text2 != null && text2 == StringResources.DecodeString(-1158597610)) {
                    listViewGroup = this.groupC;
                }
                if (text2 != null && text2 == StringResources.DecodeString(-1158595904)) {
                    listViewGroup = this.groupD;
                }
                if (listViewGroup != null) {
                    listViewItem.Group = listViewGroup;
                    this.allSelectedListView.Items.Add(listViewItem);
                }
            }
        }
        // Nulling the category makes OnCategoryChanged rebuild the available view. Its re-checks
        // then repopulate the category view from the freshly loaded grouped view.
        this.currentCategory = null;
        this.OnCategoryChanged(this, new EventArgs());
        this.totalCountLabel.Text = this.allSelectedListView.Items.Count.ToString();
    }

    private void OnFormLoad(object sender, EventArgs e) {
    }

    /// <summary>
    /// Wired to every radio button's CheckedChanged, so a single switch raises it twice, once for
    /// the button turning off and once for the one turning on. Only the first call, where the
    /// category differs from currentCategory, does any work.
    /// </summary>
    private void OnCategoryChanged(object sender, EventArgs e) {
        this.isRefreshing = true;
        string text = this.GetSelectedCategory();
        if (text != this.currentCategory) {
            this.currentCategory = text;
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596929), new object[0]);
            try {
                string text2 = this.currentCategory;
                // No radio button checked means no category key. A message is shown, and
                // isRefreshing is cleared before the early return.
                if (string.IsNullOrEmpty(text2)) {
                    MessageBox.Show(StringResources.DecodeString(-1158596769));
                    this.isRefreshing = false;
                    return;
                } else {
                    availableListView.Items.Clear();
                    selectedListView.Items.Clear();
                    List<ListViewItem> list = new List<ListViewItem>();
                    string text3;

                    foreach(string current in availableSymbols.Keys) {
                        if (!availableSymbols.ContainsKey(current)) {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596748) + current, new object[0]);
                        }
                        text3 = availableSymbols[current];
                        // Only symbols whose category value equals the selected key are listed.
                        if (text3 == text2) {
                            list.Add(new ListViewItem(current));
                        }
                    }
                    availableListView.Items.AddRange(list.ToArray());
                    // A symbol is re-checked only when its grouped-view item belongs to the
                    // selected category's group. Each re-check raises ItemCheck, which adds it
                    // back to the just-cleared category view. For example, with category B shown,
                    // X in group B and Y in group A, only X is checked and the count reads 1.
                    foreach (ListViewItem listViewItem in this.allSelectedListView.Items) {
                        ListViewItem listViewItem2 = this.FindItem(this.availableListView, listViewItem.Text);
                        if (listViewItem2 != null && listViewItem.Group != null && listViewItem.Group.Name == text2) {
                            listViewItem2.Checked = true;
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception is logged and dropped, and the category count below is still
                // refreshed.
                Diagnostics.LogException(ex);
            }
            this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
        }
        this.isRefreshing = false;
    }

    /// <summary>
    /// Returns the key for the checked radio button, or null when none is checked. If more than one
    /// were checked, the last test in the chain would win. The keys are the same strings used as
    /// group Names in the constructor.
    /// </summary>
    private string GetSelectedCategory() {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596846), new object[0]);
        string result = null;
        if (this.categoryRadioB.Checked) {
            result = StringResources.DecodeString(-1158663189);
        }
        if (this.categoryRadioA.Checked) {
            result = StringResources.DecodeString(-1158650173);
        }
        if (this.categoryRadioE.Checked) {
            result = StringResources.DecodeString(-1158663241);
        }
        if (this.categoryRadioF.Checked) {
            result = StringResources.DecodeString(-1158667332);
        }
        if (this.categoryRadioG.Checked) {
            result = StringResources.DecodeString(-1158588157);
        }
        if (this.categoryRadioC.Checked) {
            result = StringResources.DecodeString(-1158597610);
        }
        if (this.categoryRadioD.Checked) {
            result = StringResources.DecodeString(-1158595904);
        }
        return result;
    }

    /// <summary>
    /// Uses the same radio order as GetSelectedCategory and returns the group whose Name equals
    /// that method's key. Any change to one must be made to the other.
    /// </summary>
    private ListViewGroup GetSelectedGroup() {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596856), new object[0]);
        ListViewGroup result = null;
        if (this.categoryRadioB.Checked) {
            result = this.groupB;
        }
        if (this.categoryRadioA.Checked) {
            result = this.groupA;
        }
        if (this.categoryRadioE.Checked) {
            result = this.groupE;
        }
        if (this.categoryRadioF.Checked) {
            result = this.groupF;
        }
        if (this.categoryRadioG.Checked) {
            result = this.groupG;
        }
        if (this.categoryRadioC.Checked) {
            result = this.groupC;
        }
        if (this.categoryRadioD.Checked) {
            result = this.groupD;
        }
        return result;
    }

    /// <summary>
    /// An empty view returns null without a search, since FindItemWithText rejects a start index of
    /// 0 when there are no items. A false isPrefixSearch means only whole-text matches count.
    /// </summary>
    private ListViewItem FindItem(ListView listView, string text) {
        ListViewItem result = null;
        if (listView.Items.Count > 0) {
            result = listView.FindItemWithText(text, false, 0, false);
        }
        return result;
    }

    private void OnOkClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596823), new object[0]);
        // The save result is not checked. Setting DialogResult closes the form when it is shown
        // modally.
        this.SaveSelection();
        this.DialogResult = DialogResult.OK;
    }

    private void OnCancelClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596643), new object[0]);
        // Only the checkbox selection is discarded. Lists created or deleted with the New and
        // Delete buttons were already written through ConfigXml.
        this.DialogResult = DialogResult.Cancel;
    }

    private void OnApplyClick(object sender, EventArgs e) {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596617), new object[0]);
        // Saves without closing, so the dialog stays open for further edits.
        this.SaveSelection();
    }

    private void OnTotalCountClick(object sender, EventArgs e) {
    }

    protected override void Dispose(bool disposing) {
        // The components container is disposed only on an explicit dispose, then the base Form
        // releases its own resources.
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Only availableListView has CheckBoxes, so it is the only view that raises ItemCheck.
    /// categoryRadioA is set checked before its CheckedChanged handler is attached, so a category
    /// is selected from the start without firing OnCategoryChanged. All seven radio buttons sit in
    /// one GroupBox, which makes them mutually exclusive.
    /// </summary>
    private void InitializeComponent() {
        this.availableListView = new ListView();
        this.availableColumn = new ColumnHeader();
        this.selectedListView = new ListView();
        this.selectedColumn = new ColumnHeader();
        this.removeButton = new Button();
        this.clearButton = new Button();
        this.listLabel = new Label();
        this.deleteListButton = new Button();
        this.newListButton = new Button();
        this.listComboBox = new ComboBox();
        this.allSelectedListView = new ListView();
        this.allSelectedColumn = new ColumnHeader();
        this.categoryGroupBox = new GroupBox();
        this.categoryRadioD = new RadioButton();
        this.categoryRadioA = new RadioButton();
        this.categoryRadioC = new RadioButton();
        this.categoryRadioB = new RadioButton();
        this.categoryRadioE = new RadioButton();
        this.categoryRadioG = new RadioButton();
        this.categoryRadioF = new RadioButton();
        this.totalCountLabel = new Label();
        this.totalCaptionLabel = new Label();
        this.selectedCaptionLabel = new Label();
        this.selectedCountLabel = new Label();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.applyButton = new Button();
        this.limitLabel = new Label();
        this.separatorLabel = new Label();
        this.categoryGroupBox.SuspendLayout();
        base.SuspendLayout();
        this.availableListView.CheckBoxes = true;
        this.availableListView.Columns.AddRange(new ColumnHeader[]
		{
			this.availableColumn
		});
        this.availableListView.Location = new Point(3, 56);
        this.availableListView.Name = StringResources.DecodeString(-1158596630);
        this.availableListView.Size = new Size(212, 192);
        this.availableListView.Sorting = SortOrder.Ascending;
        this.availableListView.TabIndex = 0;
        this.availableListView.UseCompatibleStateImageBehavior = false;
        this.availableListView.View = View.Details;
        this.availableColumn.Text = StringResources.DecodeString(-1158650160);
        this.availableColumn.Width = 150;
        this.selectedListView.Columns.AddRange(new ColumnHeader[]
		{
			this.selectedColumn
		});
        this.selectedListView.Location = new Point(218, 56);
        this.selectedListView.Name = StringResources.DecodeString(-1158596735);
        this.selectedListView.Size = new Size(205, 192);
        this.selectedListView.Sorting = SortOrder.Ascending;
        this.selectedListView.TabIndex = 0;
        this.selectedListView.UseCompatibleStateImageBehavior = false;
        this.selectedListView.View = View.Details;
        this.selectedListView.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
        this.selectedColumn.Text = StringResources.DecodeString(-1158650160);
        this.selectedColumn.Width = 150;
        this.removeButton.Location = new Point(433, 207);
        this.removeButton.Name = StringResources.DecodeString(-1158596679);
        this.removeButton.Size = new Size(73, 23);
        this.removeButton.TabIndex = 3;
        this.removeButton.Text = StringResources.DecodeString(-1158596524);
        this.removeButton.UseVisualStyleBackColor = true;
        this.removeButton.Click += new EventHandler(this.OnRemoveClick);
        this.clearButton.Location = new Point(433, 370);
        this.clearButton.Name = StringResources.DecodeString(-1158596535);
        this.clearButton.Size = new Size(73, 23);
        this.clearButton.TabIndex = 4;
        this.clearButton.Text = StringResources.DecodeString(-1158596524);
        this.clearButton.UseVisualStyleBackColor = true;
        this.clearButton.Click += new EventHandler(this.OnClearClick);
        this.listLabel.AutoSize = true;
        this.listLabel.Location = new Point(317, 40);
        this.listLabel.Name = StringResources.DecodeString(-1158651990);
        this.listLabel.Size = new Size(72, 13);
        this.listLabel.TabIndex = 12;
        this.listLabel.Text = StringResources.DecodeString(-1158596481);
        this.deleteListButton.Location = new Point(426, 103);
        this.deleteListButton.Name = StringResources.DecodeString(-1158596500);
        this.deleteListButton.Size = new Size(88, 23);
        this.deleteListButton.TabIndex = 11;
        this.deleteListButton.Text = StringResources.DecodeString(-1158596597);
        this.deleteListButton.UseVisualStyleBackColor = true;
        this.deleteListButton.Click += new EventHandler(this.OnDeleteListClick);
        this.newListButton.Location = new Point(426, 81);
        this.newListButton.Name = StringResources.DecodeString(-1158596552);
        this.newListButton.Size = new Size(88, 23);
        this.newListButton.TabIndex = 10;
        this.newListButton.Text = StringResources.DecodeString(-1158596398);
        this.newListButton.UseVisualStyleBackColor = true;
        this.newListButton.Click += new EventHandler(this.OnNewListClick);
        this.listComboBox.FormattingEnabled = true;
        this.listComboBox.Location = new Point(427, 58);
        this.listComboBox.Name = StringResources.DecodeString(-1158596414);
        this.listComboBox.Size = new Size(87, 21);
        this.listComboBox.TabIndex = 9;
        this.allSelectedListView.Columns.AddRange(new ColumnHeader[]
		{
			this.allSelectedColumn
		});
        this.allSelectedListView.HeaderStyle = ColumnHeaderStyle.None;
        this.allSelectedListView.Location = new Point(3, 251);
        this.allSelectedListView.Name = StringResources.DecodeString(-1158596353);
        this.allSelectedListView.Size = new Size(420, 156);
        this.allSelectedListView.Sorting = SortOrder.Ascending;
        this.allSelectedListView.TabIndex = 13;
        this.allSelectedListView.UseCompatibleStateImageBehavior = false;
        this.allSelectedListView.View = View.Details;
        this.allSelectedColumn.Text = StringResources.DecodeString(-1158650160);
        this.allSelectedColumn.Width = 180;
        this.categoryGroupBox.BackColor = SystemColors.ButtonFace;
        this.categoryGroupBox.Controls.Add(this.categoryRadioD);
        this.categoryGroupBox.Controls.Add(this.categoryRadioA);
        this.categoryGroupBox.Controls.Add(this.categoryRadioC);
        this.categoryGroupBox.Controls.Add(this.categoryRadioB);
        this.categoryGroupBox.Controls.Add(this.categoryRadioE);
        this.categoryGroupBox.Controls.Add(this.categoryRadioG);
        this.categoryGroupBox.Controls.Add(this.categoryRadioF);
        this.categoryGroupBox.Location = new Point(4, 4);
        this.categoryGroupBox.Name = StringResources.DecodeString(-1158652022);
        this.categoryGroupBox.Size = new Size(511, 49);
        this.categoryGroupBox.TabIndex = 14;
        this.categoryGroupBox.TabStop = false;
        this.categoryRadioD.AutoSize = true;
        this.categoryRadioD.Location = new Point(291, 8);
        this.categoryRadioD.Name = StringResources.DecodeString(-1158595854);
        this.categoryRadioD.Size = new Size(59, 17);
        this.categoryRadioD.TabIndex = 4;
        this.categoryRadioD.Text = StringResources.DecodeString(-1158595882);
        this.categoryRadioD.UseVisualStyleBackColor = true;
        this.categoryRadioD.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadioA.AutoSize = true;
        this.categoryRadioA.Checked = true;
        this.categoryRadioA.Location = new Point(7, 8);
        this.categoryRadioA.Name = StringResources.DecodeString(-1158596272);
        this.categoryRadioA.Size = new Size(54, 17);
        this.categoryRadioA.TabIndex = 4;
        this.categoryRadioA.TabStop = true;
        this.categoryRadioA.Text = StringResources.DecodeString(-1158645514);
        this.categoryRadioA.UseVisualStyleBackColor = true;
        this.categoryRadioA.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadioC.AutoSize = true;
        this.categoryRadioC.Location = new Point(188, 8);
        this.categoryRadioC.Name = StringResources.DecodeString(-1158596282);
        this.categoryRadioC.Size = new Size(61, 17);
        this.categoryRadioC.TabIndex = 3;
        this.categoryRadioC.Text = StringResources.DecodeString(-1158670253);
        this.categoryRadioC.UseVisualStyleBackColor = true;
        this.categoryRadioC.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadioB.AutoSize = true;
        this.categoryRadioB.Location = new Point(87, 8);
        this.categoryRadioB.Name = StringResources.DecodeString(-1158595865);
        this.categoryRadioB.Size = new Size(63, 17);
        this.categoryRadioB.TabIndex = 3;
        this.categoryRadioB.Text = StringResources.DecodeString(-1158595952);
        this.categoryRadioB.UseVisualStyleBackColor = true;
        this.categoryRadioB.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadioE.AutoSize = true;
        this.categoryRadioE.Location = new Point(7, 26);
        this.categoryRadioE.Name = StringResources.DecodeString(-1158596321);
        this.categoryRadioE.Size = new Size(67, 17);
        this.categoryRadioE.TabIndex = 2;
        this.categoryRadioE.Text = StringResources.DecodeString(-1158645609);
        this.categoryRadioE.UseVisualStyleBackColor = true;
        this.categoryRadioE.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadioG.AutoSize = true;
        this.categoryRadioG.Location = new Point(188, 26);
        this.categoryRadioG.Name = StringResources.DecodeString(-1158596135);
        this.categoryRadioG.Size = new Size(97, 17);
        this.categoryRadioG.TabIndex = 1;
        this.categoryRadioG.Text = StringResources.DecodeString(-1158645571);
        this.categoryRadioG.UseVisualStyleBackColor = true;
        this.categoryRadioG.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadioF.AutoSize = true;
        this.categoryRadioF.Location = new Point(87, 29);
        this.categoryRadioF.Name = StringResources.DecodeString(-1158596112);
        this.categoryRadioF.Size = new Size(76, 17);
        this.categoryRadioF.TabIndex = 0;
        this.categoryRadioF.Text = StringResources.DecodeString(-1158645474);
        this.categoryRadioF.UseVisualStyleBackColor = true;
        this.categoryRadioF.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.totalCountLabel.AutoSize = true;
        this.totalCountLabel.Font = new Font(StringResources.DecodeString(-1158645874), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.totalCountLabel.ForeColor = Color.Red;
        this.totalCountLabel.Location = new Point(430, 328);
        this.totalCountLabel.Name = StringResources.DecodeString(-1158596117);
        this.totalCountLabel.Size = new Size(21, 13);
        this.totalCountLabel.TabIndex = 15;
        this.totalCountLabel.Text = StringResources.DecodeString(-1158595967);
        this.totalCountLabel.Click += new EventHandler(this.OnTotalCountClick);
        this.totalCaptionLabel.AutoSize = true;
        this.totalCaptionLabel.Location = new Point(426, 343);
        this.totalCaptionLabel.Name = StringResources.DecodeString(-1158651922);
        this.totalCaptionLabel.Size = new Size(91, 13);
        this.totalCaptionLabel.TabIndex = 15;
        this.totalCaptionLabel.Text = StringResources.DecodeString(-1158596161);
        this.selectedCaptionLabel.AutoSize = true;
        this.selectedCaptionLabel.Location = new Point(425, 182);
        this.selectedCaptionLabel.Name = StringResources.DecodeString(-1158662835);
        this.selectedCaptionLabel.Size = new Size(91, 13);
        this.selectedCaptionLabel.TabIndex = 17;
        this.selectedCaptionLabel.Text = StringResources.DecodeString(-1158596161);
        this.selectedCountLabel.AutoSize = true;
        this.selectedCountLabel.Font = new Font(StringResources.DecodeString(-1158645874), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.selectedCountLabel.ForeColor = Color.Blue;
        this.selectedCountLabel.Location = new Point(452, 166);
        this.selectedCountLabel.Name = StringResources.DecodeString(-1158596016);
        this.selectedCountLabel.Size = new Size(21, 13);
        this.selectedCountLabel.TabIndex = 16;
        this.selectedCountLabel.Text = StringResources.DecodeString(-1158595967);
        this.okButton.Location = new Point(53, 410);
        this.okButton.Name = StringResources.DecodeString(-1158596022);
        this.okButton.Size = new Size(75, 23);
        this.okButton.TabIndex = 18;
        this.okButton.Text = StringResources.DecodeString(-1158595980);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.OnOkClick);
        this.cancelButton.Location = new Point(143, 410);
        this.cancelButton.Name = StringResources.DecodeString(-1158659822);
        this.cancelButton.Size = new Size(75, 23);
        this.cancelButton.TabIndex = 19;
        this.cancelButton.Text = StringResources.DecodeString(-1158659838);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);
        this.applyButton.Location = new Point(237, 410);
        this.applyButton.Name = StringResources.DecodeString(-1158641664);
        this.applyButton.Size = new Size(75, 23);
        this.applyButton.TabIndex = 19;
        this.applyButton.Text = StringResources.DecodeString(-1158641615);
        this.applyButton.UseVisualStyleBackColor = true;
        this.applyButton.Click += new EventHandler(this.OnApplyClick);
        this.limitLabel.AutoSize = true;
        this.limitLabel.Font = new Font(StringResources.DecodeString(-1158645874), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.limitLabel.ForeColor = Color.Red;
        this.limitLabel.Location = new Point(486, 328);
        this.limitLabel.Name = StringResources.DecodeString(-1158595999);
        this.limitLabel.Size = new Size(21, 13);
        this.limitLabel.TabIndex = 20;
        this.limitLabel.Text = StringResources.DecodeString(-1158595967);
        this.separatorLabel.AutoSize = true;
        this.separatorLabel.Font = new Font(StringResources.DecodeString(-1158645874), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.separatorLabel.ForeColor = Color.Red;
        this.separatorLabel.Location = new Point(463, 328);
        this.separatorLabel.Name = StringResources.DecodeString(-1158644897);
        this.separatorLabel.Size = new Size(13, 13);
        this.separatorLabel.TabIndex = 21;
        this.separatorLabel.Text = StringResources.DecodeString(-1158655281);
        this.separatorLabel.TextAlign = ContentAlignment.MiddleRight;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(518, 435);
        base.Controls.Add(this.separatorLabel);
        base.Controls.Add(this.limitLabel);
        base.Controls.Add(this.applyButton);
        base.Controls.Add(this.cancelButton);
        base.Controls.Add(this.okButton);
        base.Controls.Add(this.selectedCaptionLabel);
        base.Controls.Add(this.selectedCountLabel);
        base.Controls.Add(this.totalCaptionLabel);
        base.Controls.Add(this.totalCountLabel);
        base.Controls.Add(this.categoryGroupBox);
        base.Controls.Add(this.allSelectedListView);
        base.Controls.Add(this.listLabel);
        base.Controls.Add(this.deleteListButton);
        base.Controls.Add(this.newListButton);
        base.Controls.Add(this.listComboBox);
        base.Controls.Add(this.clearButton);
        base.Controls.Add(this.removeButton);
        base.Controls.Add(this.selectedListView);
        base.Controls.Add(this.availableListView);
        base.FormBorderStyle = FormBorderStyle.FixedSingle;
        base.Name = StringResources.DecodeString(-1158595960);
        this.Text = StringResources.DecodeString(-1158635941);
        base.Load += new EventHandler( this.OnFormLoad );
        this.categoryGroupBox.ResumeLayout(false);
        this.categoryGroupBox.PerformLayout();
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
