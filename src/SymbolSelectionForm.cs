/*
 * Runs a modal dialog for building named watch lists of symbols, grouped into ten categories. The
 * constructor builds the watch list's groups and calls LoadSettings. LoadSettings gets account
 * info and the symbol-to-category map through MessageBus, loads the saved list names from
 * ConfigXml, and then calls OnListSelectionChanged to fill the watch list from the chosen list.
 * The category radio buttons drive OnCategoryChanged, which fills the checkable available list.
 * Checking or unchecking a symbol there keeps the selected list and the watch list in step,
 * matching items by text through FindItem. SaveSelection writes the watch list back to ConfigXml
 * under the current exchange segment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
internal sealed class SymbolSelectionForm : Form
{
    /// <summary>
    /// Set to false after loading and after list changes, and cleared again by SaveSelection.
    /// </summary>
    private bool isModified;
    private DataProvider provider;
    /// <summary>
    /// Set in LoadSettings when the account carries the Trial provider flag. OnAvailableItemCheck
    /// uses it only to pick which limit message text to build.
    /// </summary>
    private bool isTrial;
    /// <summary>
    /// Maps each symbol to its category string. OnCategoryChanged lists the keys whose value equals
    /// the selected category. OnListSelectionChanged drops saved symbols that are not keys here.
    /// </summary>
    private Dictionary<string, string> availableSymbols;
    /// <summary>
    /// The category last loaded into the available list. OnCategoryChanged does nothing when the
    /// selected category still equals it, and OnListSelectionChanged sets it to null to force a
    /// reload.
    /// </summary>
    private string currentCategory;
    /// <summary>
    /// True only while OnCategoryChanged runs. Its programmatic re-checks of watched symbols pass
    /// through OnAvailableItemCheck, and this flag lets them skip the symbol cap.
    /// </summary>
    private bool isLoadingCategory;
    private IContainer components;
    private ListView availableListView;
    private ListView selectedListView;
    private ColumnHeader availableColumn;
    private ColumnHeader selectedColumn;
    private Button removeButton;
    private Button clearAllButton;
    private Label listLabel;
    private Button deleteListButton;
    private Button newListButton;
    private ComboBox listComboBox;
    private ListView watchListView;
    private ColumnHeader watchColumn;
    private GroupBox categoryGroupBox;
    private RadioButton categoryRadio4;
    private RadioButton categoryRadio6;
    private RadioButton categoryRadio5;
    private RadioButton categoryRadio1;
    private RadioButton categoryRadio2;
    private Label watchCountLabel;
    private Label watchCaptionLabel;
    private Label selectedCaptionLabel;
    private Label selectedCountLabel;
    /// <summary>
    /// Each group's Name equals one category string. GetSelectedCategory returns these Names,
    /// SaveSelection writes them, and OnCategoryChanged compares watch items' Group.Name against
    /// them.
    /// </summary>
    private ListViewGroup categoryGroup2;
    private ListViewGroup categoryGroup3;
    private ListViewGroup categoryGroup1;
    private ListViewGroup categoryGroup4;
    private ListViewGroup categoryGroup5;
    private ListViewGroup categoryGroup6;
    private ListViewGroup categoryGroup7;
    private ListViewGroup categoryGroup8;
    private ListViewGroup categoryGroup9;
    private ListViewGroup categoryGroup10;
    private Button okButton;
    private Button cancelButton;
    private Button saveButton;
    private Label limitLabel;
    private Label separatorLabel1;
    private RadioButton categoryRadio3;
    private RadioButton categoryRadio7;
    private RadioButton categoryRadio9;
    private RadioButton categoryRadio8;
    private Label separatorLabel2;
    private Label availableCountLabel;
    private RadioButton categoryRadio10;
    private LinkLabel helpLinkLabel;
    /// <summary>
    /// Stays INVALID unless the provider is ComboType2. Every ConfigXml call in this form passes
    /// it, so it selects which set of saved lists is read and written.
    /// </summary>
    private ExchangeSegment exchangeSegment = ExchangeSegment.INVALID;
    /// <summary>
    /// The cap on watch list entries. It starts at 50 and LoadSettings raises it to 300 for
    /// accounts without the Trial flag.
    /// </summary>
    private int maxSymbols = 50;
    /// <summary>
    /// The groups are created after InitializeComponent because watchListView must already exist to
    /// receive them. LoadSettings comes last because it fills all three views. isModified is reset
    /// afterwards so that loading does not count as a change.
    /// </summary>
    internal SymbolSelectionForm(AppController controller, DataProvider provider)
    {
        this.provider = provider;
        this.InitializeComponent();
        this.categoryGroup1 = new ListViewGroup(StringResources.DecodeString(-1158645514), HorizontalAlignment.Left);
        this.categoryGroup2 = new ListViewGroup(StringResources.DecodeString(-1158597549), HorizontalAlignment.Left);
        this.categoryGroup3 = new ListViewGroup(StringResources.DecodeString(-1158670253), HorizontalAlignment.Left);
        this.categoryGroup4 = new ListViewGroup(StringResources.DecodeString(-1158645609), HorizontalAlignment.Left);
        this.categoryGroup5 = new ListViewGroup(StringResources.DecodeString(-1158645474), HorizontalAlignment.Left);
        this.categoryGroup6 = new ListViewGroup(StringResources.DecodeString(-1158645571), HorizontalAlignment.Left);
        this.categoryGroup7 = new ListViewGroup(StringResources.DecodeString(-1158663279), HorizontalAlignment.Left);
        this.categoryGroup8 = new ListViewGroup(StringResources.DecodeString(-1158597539), HorizontalAlignment.Left);
        this.categoryGroup9 = new ListViewGroup(StringResources.DecodeString(-1158597559), HorizontalAlignment.Left);
        this.categoryGroup10 = new ListViewGroup(StringResources.DecodeString(-1158597507), HorizontalAlignment.Left);
        this.categoryGroup2.Header = StringResources.DecodeString(-1158597549);
        this.categoryGroup2.Name = StringResources.DecodeString(-1158665234);
        this.categoryGroup3.Header = StringResources.DecodeString(-1158670253);
        this.categoryGroup3.Name = StringResources.DecodeString(-1158597610);
        this.categoryGroup1.Header = StringResources.DecodeString(-1158645514);
        this.categoryGroup1.Name = StringResources.DecodeString(-1158650173);
        this.categoryGroup4.Header = StringResources.DecodeString(-1158645609);
        this.categoryGroup4.Name = StringResources.DecodeString(-1158663241);
        this.categoryGroup5.Header = StringResources.DecodeString(-1158645474);
        this.categoryGroup5.Name = StringResources.DecodeString(-1158667332);
        this.categoryGroup6.Header = StringResources.DecodeString(-1158645571);
        this.categoryGroup6.Name = StringResources.DecodeString(-1158588157);
        this.categoryGroup7.Header = StringResources.DecodeString(-1158663279);
        this.categoryGroup7.Name = StringResources.DecodeString(-1158647190);
        this.categoryGroup8.Header = StringResources.DecodeString(-1158597539);
        this.categoryGroup8.Name = StringResources.DecodeString(-1158597632);
        this.categoryGroup9.Header = StringResources.DecodeString(-1158597620);
        this.categoryGroup9.Name = StringResources.DecodeString(-1158597593);
        this.categoryGroup10.Header = StringResources.DecodeString(-1158597413);
        this.categoryGroup10.Name = StringResources.DecodeString(-1158597389);
        // AddRange fixes the order in which the groups are displayed. Items are assigned to these
        // groups later, by OnAvailableItemCheck and OnListSelectionChanged.
        this.watchListView.Groups.AddRange(new ListViewGroup[]
        {
            this.categoryGroup1,
            this.categoryGroup2,
            this.categoryGroup3,
            this.categoryGroup4,
            this.categoryGroup5,
            this.categoryGroup6,
            this.categoryGroup7,
            this.categoryGroup8,
            this.categoryGroup9,
            this.categoryGroup10
        });
        this.watchListView.HeaderStyle = ColumnHeaderStyle.None;
        this.LoadSettings();
        this.isModified = false;
    }
    /// <summary>
    /// Runs once from the constructor. It sets the symbol cap, loads the symbol map and the saved
    /// list names, selects the default list, and only then attaches the change handlers.
    /// </summary>
    private void LoadSettings()
    {
        AccountInfo accountInfo = null;
        // The loop keeps dispatching until the reply casts to AccountInfo, so the constructor does
        // not return before one arrives.
        while (accountInfo == null)
        {
            object obj = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, this, null);
            accountInfo = (obj as AccountInfo);
        }
        // This is a bitwise test: a provider value that combines Trial with other flags still
        // counts as trial.
        if (accountInfo != null && (accountInfo.GetProvider() & DataProvider.Trial) == DataProvider.Trial)
        {
            this.isTrial = true;
        }
        else
        {
            this.maxSymbols = 300;
        }
        this.limitLabel.Text = this.maxSymbols.ToString();
        // ListView.Clear removes columns as well as items, so the single column is added back
        // right after.
        this.availableListView.Clear();
        this.availableListView.Columns.Add(StringResources.DecodeString(-1158650160), 203, HorizontalAlignment.Left);
        this.selectedListView.Clear();
        this.selectedListView.Columns.Add(StringResources.DecodeString(-1158650160), 198, HorizontalAlignment.Left);
        SymbolFilter filter = SymbolFilter.All;
        if (this.provider == DataProvider.ComboType2)
        {
            this.exchangeSegment = ExchangeSegment.ComboType2;
        }
        // The filter is passed as the integer argument. Any reply that is not a
        // Dictionary<string,string> becomes null through the as-cast.
        this.availableSymbols = MessageBus.Dispatch(UiLayer.GetAvailableSymbolList, (int)filter, this, null) as Dictionary<string, string>;
        // This replaces the limit text set above, so the label shows the number of entries in the
        // available map.
        this.limitLabel.Text = this.availableSymbols.Count.ToString();
        this.selectedListView.HeaderStyle = ColumnHeaderStyle.None;
        this.availableListView.HeaderStyle = ColumnHeaderStyle.None;
        List<string> list = ConfigXml.LoadEntries(this.exchangeSegment);
        // With no saved lists, one entry is cleared and made the default under the same resource
        // name, and the names are reloaded. Later lines read list[0], so they rely on this reload
        // returning at least one name.
        if (list == null || list.Count == 0)
        {
            ConfigXml.ClearEntries(this.exchangeSegment, StringResources.DecodeString(-1158650449));
            ConfigXml.SetDefaultEntry(this.exchangeSegment, StringResources.DecodeString(-1158650449));
            list = ConfigXml.LoadEntries(this.exchangeSegment);
        }
        foreach (string item in list)
        {
            this.listComboBox.Items.Add(item);
        }
        string text = ConfigXml.GetDefaultEntry(this.exchangeSegment);
        // If no default is recorded, the first saved name becomes the default and is also written
        // back to ConfigXml.
        if (string.IsNullOrEmpty(text))
        {
            ConfigXml.SetDefaultEntry(this.exchangeSegment, list[0]);
            text = list[0];
        }
        // SelectedItem is set before the handler is attached, so this assignment does not fire
        // OnListSelectionChanged. The explicit call at the end does the first load exactly once.
        this.listComboBox.SelectedItem = text;
        this.listComboBox.SelectedIndexChanged += new EventHandler(this.OnListSelectionChanged);
        // ItemCheck is attached only here, so the earlier Clear and Columns.Add calls never reach
        // OnAvailableItemCheck.
        this.availableListView.ItemCheck += new ItemCheckEventHandler(this.OnAvailableItemCheck);
        this.OnListSelectionChanged(this, new EventArgs());
    }
    /// <summary>
    /// ItemCheck fires before the check state changes, so setting e.NewValue to Unchecked cancels
    /// the check. A check adds the symbol to the selected list and the watch list, skipping
    /// whichever already holds it. An uncheck removes the symbol from both.
    /// </summary>
    private void OnAvailableItemCheck(object sender, ItemCheckEventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597404), new object[0]);
        int num = this.maxSymbols;
        ListViewItem listViewItem = this.availableListView.Items[e.Index];
        string text = null;
        if (this.isTrial)
        {
            text = StringResources.DecodeString(-1158597495) + this.maxSymbols.ToString() + StringResources.DecodeString(-1158597468);
        }
        else
        {
            text = StringResources.DecodeString(-1158597288) + num.ToString() + StringResources.DecodeString(-1158597253);
        }
        if (e.NewValue == CheckState.Checked)
        {
            // The cap test counts the watch list across all categories. For example, with cap 50,
            // 50 watched items give 51 > 50 and the check is refused, while 49 give 50, which
            // passes. Re-checks made during a category load skip the test.
            if (this.watchListView.Items.Count + 1 > num && !this.isLoadingCategory)
            {
                MessageBox.Show(text, StringResources.DecodeString(-1158597360));
                e.NewValue = CheckState.Unchecked;
            }
            else
            {
                ListViewItem listViewItem2 = this.FindItem(this.selectedListView, listViewItem.Text);
                if (listViewItem2 == null)
                {
                    listViewItem2 = new ListViewItem(listViewItem.Text);
                    this.selectedListView.Items.Add(listViewItem2);
                }
                ListViewItem listViewItem3 = this.FindItem(this.watchListView, listViewItem.Text);
                if (listViewItem3 == null)
                {
                    listViewItem3 = new ListViewItem(listViewItem.Text);
                    // The new watch item takes the group of the checked radio button, which is the
                    // category the available list currently shows.
                    ListViewGroup group = this.GetSelectedGroup();
                    listViewItem3.Group = group;
                    this.watchListView.Items.Add(listViewItem3);
                }
            }
        }
        else
        {
            ListViewItem listViewItem4 = this.FindItem(this.selectedListView, listViewItem.Text);
            if (listViewItem4 != null)
            {
                this.selectedListView.Items.Remove(listViewItem4);
            }
            ListViewItem listViewItem5 = this.FindItem(this.watchListView, listViewItem.Text);
            if (listViewItem5 != null)
            {
                this.watchListView.Items.Remove(listViewItem5);
            }
        }
        // Both count labels are refreshed on every check and uncheck, including refused checks.
        this.watchCountLabel.Text = this.watchListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }
    /// <summary>
    /// Each entry is the group Name, a separator string and the symbol text, so the category can be
    /// recovered on reload. The list name is not passed; this form keeps ConfigXml's default entry
    /// equal to the combo box selection. The method returns true on every path.
    /// </summary>
    private bool SaveSelection()
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597332), new object[0]);
        List<string> list = new List<string>();
        foreach (ListViewItem listViewItem in this.watchListView.Items)
        {
            string item = listViewItem.Group.Name + StringResources.DecodeString(-1158650266) + listViewItem.Text;
            list.Add(item);
        }
        ConfigXml.SaveList(this.exchangeSegment, list);
        this.isModified = false;
        return true;
    }
    /// <summary>
    /// Removes every symbol in the selected list, not just the highlighted rows. Unchecking a
    /// symbol's available item runs OnAvailableItemCheck, which also removes it from both lists.
    /// The explicit watch removal and the final Clear cover symbols that have no item in the
    /// available list.
    /// </summary>
    private void OnRemoveClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597182), new object[0]);
        foreach (ListViewItem listViewItem in this.selectedListView.Items)
        {
            ListViewItem listViewItem2 = this.FindItem(this.availableListView, listViewItem.Text);
            if (listViewItem2 != null)
            {
                listViewItem2.Checked = false;
            }
            ListViewItem listViewItem3 = this.FindItem(this.watchListView, listViewItem.Text);
            if (listViewItem3 != null)
            {
                this.watchListView.Items.Remove(listViewItem3);
            }
        }
        this.selectedListView.Items.Clear();
        this.watchCountLabel.Text = this.watchListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }
    /// <summary>
    /// Wired in InitializeComponent to the selected list's SelectedIndexChanged. It sets the Remove
    /// button's Enabled state.
    /// </summary>
    private void OnSelectedListSelectionChanged(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597132), new object[0]);
        if (this.selectedListView.SelectedItems.Count > 0)
        {
            this.removeButton.Enabled = true;
            return;
        }
        this.removeButton.Enabled = true;
    }
    /// <summary>
    /// Unchecking each available item goes through OnAvailableItemCheck. The two Clear calls then
    /// also drop watched symbols from categories not currently shown.
    /// </summary>
    private void OnClearAllClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597219), new object[0]);
        foreach (ListViewItem listViewItem in this.availableListView.Items)
        {
            listViewItem.Checked = false;
        }
        this.selectedListView.Items.Clear();
        this.watchListView.Items.Clear();
        this.watchCountLabel.Text = this.watchListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }
    /// <summary>
    /// Asks for a name and rejects any that matches an existing list ignoring case; for example,
    /// "Tech" is refused when "tech" exists. It then saves an empty list under the name and makes
    /// it the default.
    /// </summary>
    private void OnNewListClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597195), new object[0]);
        this.isModified = false;
        TextInputDialog inputDialog = new TextInputDialog(StringResources.DecodeString(-1158597039), StringResources.DecodeString(-1158597048), false);
        inputDialog.ShowDialog();
        if (inputDialog.IsCancelled())
        {
            return;
        }
        string text = inputDialog.GetInputText();
        List<string> list = ConfigXml.LoadEntries(this.exchangeSegment);
        using (List<string>.Enumerator enumerator = list.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                string name = enumerator.Current;
                if (string.Compare(name, text, true) == 0)
                {
                    MessageBox.Show(StringResources.DecodeString(-1158597021));
                    return;
                }
            }
        }
        ConfigXml.SaveListAs(this.exchangeSegment, text, new List<string>());
        ConfigXml.SetDefaultEntry(this.exchangeSegment, text);
        this.listComboBox.Items.Add(text);
        // Selecting the new item fires OnListSelectionChanged, which reloads all three views from
        // the new empty list.
        this.listComboBox.SelectedItem = text;
        this.selectedListView.Items.Clear();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
    }
    /// <summary>
    /// Deletes the selected saved list after confirmation, but never the last one, so at least one
    /// list always remains.
    /// </summary>
    private void OnDeleteListClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158597114), new object[0]);
        bool value = false;
        if (this.listComboBox.SelectedItem == null)
        {
            return;
        }
        if (this.listComboBox.Items.Count <= 1)
        {
            MessageBox.Show(StringResources.DecodeString(-1158597081), StringResources.DecodeString(-1158658861));
            return;
        }
        string text = this.listComboBox.SelectedItem.ToString();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        if (MessageBox.Show(StringResources.DecodeString(-1158596924) + text, StringResources.DecodeString(-1158596874), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
        {
            return;
        }
        // If ConfigXml reports failure, the combo box is left unchanged.
        value = ConfigXml.RemoveEntry(this.exchangeSegment, text);
        if (!value)
        {
            return;
        }
        this.isModified = false;
        this.listComboBox.Items.Remove(this.listComboBox.SelectedItem);
        // Setting index 0 fires OnListSelectionChanged, which makes the first remaining list the
        // default and reloads the views from it.
        this.listComboBox.SelectedIndex = 0;
        this.isModified = false;
    }
    /// <summary>
    /// Makes the selected list the default, reads its symbol-to-category map, and rebuilds the
    /// watch list from it. A symbol is kept only if availableSymbols contains it and its category
    /// maps to a group. Others are dropped silently.
    /// </summary>
    private void OnListSelectionChanged(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596881), new object[0]);
        this.isModified = false;
        if (this.listComboBox.SelectedItem == null)
        {
            return;
        }
        string text = this.listComboBox.SelectedItem.ToString();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        ConfigXml.SetDefaultEntry(this.exchangeSegment, text);
        Dictionary<string, string> dictionary = ConfigXml.BuildComboType2Map(text);
        // All three views are cleared because they must reflect only the newly chosen list.
        this.availableListView.Items.Clear();
        this.selectedListView.Items.Clear();
        this.watchListView.Items.Clear();
        this.watchCountLabel.Text = this.watchListView.Items.Count.ToString();
        this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
        foreach (string text2 in dictionary.Keys)
        {
            if (this.availableSymbols.ContainsKey(text2))
            {
                ListViewItem listViewItem = new ListViewItem(text2);
                ListViewGroup listViewGroup = null;
                string text3 = dictionary[text2];
                if (text3 != null)
                {
                    // The category-to-index table is built once and cached in the shared
                    // CodeLookups.EighthLookup. Each string maps to the index whose case selects
                    // the group with that same Name. For example, the string used as
                    // categoryGroup5.Name maps to 0, and case 0 picks categoryGroup5.
                    if (CodeLookups.EighthLookup == null)
                    {
                        Dictionary<string, int> dictionary2 = new Dictionary<string, int>(10);
                        dictionary2.Add(StringResources.DecodeString(-1158667332), 0);
                        dictionary2.Add(StringResources.DecodeString(-1158588157), 1);
                        dictionary2.Add(StringResources.DecodeString(-1158650173), 2);
                        dictionary2.Add(StringResources.DecodeString(-1158665234), 3);
                        dictionary2.Add(StringResources.DecodeString(-1158597610), 4);
                        dictionary2.Add(StringResources.DecodeString(-1158597632), 5);
                        dictionary2.Add(StringResources.DecodeString(-1158647190), 6);
                        dictionary2.Add(StringResources.DecodeString(-1158597593), 7);
                        dictionary2.Add(StringResources.DecodeString(-1158597389), 8);
                        dictionary2.Add(StringResources.DecodeString(-1158663241), 9);
                        CodeLookups.EighthLookup = dictionary2;
                    }
                    int num2;
                    if (CodeLookups.EighthLookup.TryGetValue(text3, out num2))
                    {
                        switch (num2)
                        {
                            case 0:
                                listViewGroup = this.categoryGroup5;
                                break;
                            case 1:
                                listViewGroup = this.categoryGroup6;
                                break;
                            case 2:
                                listViewGroup = this.categoryGroup1;
                                break;
                            case 3:
                                listViewGroup = this.categoryGroup2;
                                break;
                            case 4:
                                listViewGroup = this.categoryGroup3;
                                break;
                            case 5:
                                listViewGroup = this.categoryGroup8;
                                break;
                            case 6:
                                listViewGroup = this.categoryGroup7;
                                break;
                            case 7:
                                listViewGroup = this.categoryGroup9;
                                break;
                            case 8:
                                listViewGroup = this.categoryGroup10;
                                break;
                            case 9:
                                listViewGroup = this.categoryGroup4;
                                break;
                        }
                    }
                }
                // A null category or an unknown string leaves listViewGroup null, so the symbol is
                // not added.
                if (listViewGroup != null)
                {
                    listViewItem.Group = listViewGroup;
                    this.watchListView.Items.Add(listViewItem);
                }
            }
        }
        // Resetting currentCategory forces OnCategoryChanged to reload the available list and
        // re-check the watched symbols, even if the radio selection has not changed.
        this.currentCategory = null;
        this.OnCategoryChanged(this, new EventArgs());
        this.watchCountLabel.Text = this.watchListView.Items.Count.ToString();
    }
    private void OnFormLoad(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Each category radio's CheckedChanged calls this, so a switch can call it twice. Any call
    /// that finds the same category as currentCategory does nothing. It fills the available list
    /// with that category's symbols, then re-checks the ones already watched.
    /// </summary>
    private void OnCategoryChanged(object sender, EventArgs e)
    {
        this.isLoadingCategory = true;
        string text = this.GetSelectedCategory();
        if (text != this.currentCategory)
        {
            this.currentCategory = text;
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596929), new object[0]);
            bool updateCount = true;
            try
            {
                string text2 = this.currentCategory;
                if (string.IsNullOrEmpty(text2))
                {
                    // With no radio checked, the category is null. A message is shown and the
                    // views and the selected count are left as they are.
                    MessageBox.Show(StringResources.DecodeString(-1158596769));
                    updateCount = false;
                }
                else
                {
                    this.availableListView.Items.Clear();
                    this.selectedListView.Items.Clear();
                    List<ListViewItem> list = new List<ListViewItem>();
                    foreach (string text3 in this.availableSymbols.Keys)
                    {
                        if (!this.availableSymbols.ContainsKey(text3))
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596748) + text3, new object[0]);
                        }
                        string text4 = this.availableSymbols[text3];
                        if (text4 == text2)
                        {
                            list.Add(new ListViewItem(text3));
                        }
                    }
                    this.availableListView.Items.AddRange(list.ToArray());
                    this.availableCountLabel.Text = this.availableListView.Items.Count.ToString();
                    // Checked = true goes through OnAvailableItemCheck while isLoadingCategory is
                    // set, which skips the cap. The item is added to the just-cleared selected
                    // list but not duplicated in the watch list. The selected list thus ends up as
                    // the watched symbols of this category.
                    foreach (ListViewItem listViewItem in this.watchListView.Items)
                    {
                        ListViewItem listViewItem2 = this.FindItem(this.availableListView, listViewItem.Text);
                        if (listViewItem2 != null && listViewItem.Group != null && listViewItem.Group.Name == text2)
                        {
                            listViewItem2.Checked = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics.LogException(ex);
            }
            if (updateCount)
            {
                this.selectedCountLabel.Text = this.selectedListView.Items.Count.ToString();
            }
        }
        this.isLoadingCategory = false;
    }
    /// <summary>
    /// Returns the Name of the category group for the checked radio, or null when none is checked.
    /// When several checks pass, the later one wins; the radios share one group box, so normally
    /// only one is checked.
    /// </summary>
    private string GetSelectedCategory()
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596846), new object[0]);
        string result = null;
        if (this.categoryRadio2.Checked)
        {
            result = StringResources.DecodeString(-1158665234);
        }
        if (this.categoryRadio3.Checked)
        {
            result = StringResources.DecodeString(-1158597610);
        }
        if (this.categoryRadio7.Checked)
        {
            result = StringResources.DecodeString(-1158647190);
        }
        if (this.categoryRadio8.Checked)
        {
            result = StringResources.DecodeString(-1158597632);
        }
        if (this.categoryRadio9.Checked)
        {
            result = StringResources.DecodeString(-1158597593);
        }
        if (this.categoryRadio10.Checked)
        {
            result = StringResources.DecodeString(-1158597389);
        }
        if (this.categoryRadio1.Checked)
        {
            result = StringResources.DecodeString(-1158650173);
        }
        if (this.categoryRadio4.Checked)
        {
            result = StringResources.DecodeString(-1158663241);
        }
        if (this.categoryRadio5.Checked)
        {
            result = StringResources.DecodeString(-1158667332);
        }
        if (this.categoryRadio6.Checked)
        {
            result = StringResources.DecodeString(-1158588157);
        }
        return result;
    }
    /// <summary>
    /// Uses the same radio order as GetSelectedCategory and returns the group whose Name that
    /// method returns, or null when no radio is checked.
    /// </summary>
    private ListViewGroup GetSelectedGroup()
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596856), new object[0]);
        ListViewGroup result = null;
        if (this.categoryRadio2.Checked)
        {
            result = this.categoryGroup2;
        }
        if (this.categoryRadio3.Checked)
        {
            result = this.categoryGroup3;
        }
        if (this.categoryRadio7.Checked)
        {
            result = this.categoryGroup7;
        }
        if (this.categoryRadio8.Checked)
        {
            result = this.categoryGroup8;
        }
        if (this.categoryRadio9.Checked)
        {
            result = this.categoryGroup9;
        }
        if (this.categoryRadio10.Checked)
        {
            result = this.categoryGroup10;
        }
        if (this.categoryRadio1.Checked)
        {
            result = this.categoryGroup1;
        }
        if (this.categoryRadio4.Checked)
        {
            result = this.categoryGroup4;
        }
        if (this.categoryRadio5.Checked)
        {
            result = this.categoryGroup5;
        }
        if (this.categoryRadio6.Checked)
        {
            result = this.categoryGroup6;
        }
        return result;
    }
    /// <summary>
    /// Searches item text only, not subitems, without prefix matching, starting at index 0. The
    /// count guard returns null for an empty list instead of searching it, because start index 0 is
    /// out of range for an empty list.
    /// </summary>
    private ListViewItem FindItem(ListView listView, string text)
    {
        ListViewItem result = null;
        if (listView.Items.Count > 0)
        {
            result = listView.FindItemWithText(text, false, 0, false);
        }
        return result;
    }
    /// <summary>
    /// Saves the watch list, then sets DialogResult so the modal dialog closes with OK.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596823), new object[0]);
        this.SaveSelection();
        base.DialogResult = DialogResult.OK;
    }
    /// <summary>
    /// Closes without saving the watch list. List creation, deletion and default-entry changes were
    /// already written to ConfigXml when they happened.
    /// </summary>
    private void OnCancelClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596643), new object[0]);
        base.DialogResult = DialogResult.Cancel;
    }
    /// <summary>
    /// Saves the watch list without closing the dialog.
    /// </summary>
    private void OnSaveClick(object sender, EventArgs e)
    {
        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158596617), new object[0]);
        this.SaveSelection();
    }
    private void OnWatchCountClick(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Opens the help viewer modally, and only when the configured section has a non-empty Name.
    /// </summary>
    private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        TextPair textPair = ConfigSections.GetSection9();
        if (!string.IsNullOrEmpty(textPair.Name))
        {
            HelpViewerForm helpViewer = new HelpViewerForm(textPair.Name);
            helpViewer.ShowDialog();
        }
    }
    /// <summary>
    /// Disposes the designer component container along with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Builds the fixed layout. Only the available list has checkboxes, and all three lists sort
    /// ascending by text. categoryRadio1 is set to Checked before its handler is attached, so no
    /// category load runs during construction. The first load comes from OnListSelectionChanged
    /// through LoadSettings.
    /// </summary>
    private void InitializeComponent()
    {
        this.availableListView = new ListView();
        this.availableColumn = new ColumnHeader();
        this.selectedListView = new ListView();
        this.selectedColumn = new ColumnHeader();
        this.removeButton = new Button();
        this.clearAllButton = new Button();
        this.listLabel = new Label();
        this.deleteListButton = new Button();
        this.newListButton = new Button();
        this.listComboBox = new ComboBox();
        this.watchListView = new ListView();
        this.watchColumn = new ColumnHeader();
        this.categoryGroupBox = new GroupBox();
        this.helpLinkLabel = new LinkLabel();
        this.categoryRadio10 = new RadioButton();
        this.categoryRadio1 = new RadioButton();
        this.categoryRadio3 = new RadioButton();
        this.categoryRadio2 = new RadioButton();
        this.categoryRadio7 = new RadioButton();
        this.categoryRadio4 = new RadioButton();
        this.categoryRadio9 = new RadioButton();
        this.categoryRadio8 = new RadioButton();
        this.categoryRadio6 = new RadioButton();
        this.categoryRadio5 = new RadioButton();
        this.watchCountLabel = new Label();
        this.watchCaptionLabel = new Label();
        this.selectedCaptionLabel = new Label();
        this.selectedCountLabel = new Label();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.saveButton = new Button();
        this.limitLabel = new Label();
        this.separatorLabel1 = new Label();
        this.separatorLabel2 = new Label();
        this.availableCountLabel = new Label();
        this.categoryGroupBox.SuspendLayout();
        base.SuspendLayout();
        this.availableListView.CheckBoxes = true;
        this.availableListView.Columns.AddRange(new ColumnHeader[]
        {
            this.availableColumn
        });
        this.availableListView.Location = new System.Drawing.Point(-1, 74);
        this.availableListView.Name = StringResources.DecodeString(-1158596630);
        this.availableListView.Size = new System.Drawing.Size(210, 192);
        this.availableListView.Sorting = SortOrder.Ascending;
        this.availableListView.TabIndex = 0;
        this.availableListView.UseCompatibleStateImageBehavior = false;
        this.availableListView.View = View.Details;
        this.availableColumn.Text = StringResources.DecodeString(-1158650160);
        this.availableColumn.Width = 203;
        this.selectedListView.Columns.AddRange(new ColumnHeader[]
        {
            this.selectedColumn
        });
        this.selectedListView.Location = new System.Drawing.Point(212, 74);
        this.selectedListView.Name = StringResources.DecodeString(-1158596735);
        this.selectedListView.Size = new System.Drawing.Size(200, 192);
        this.selectedListView.Sorting = SortOrder.Ascending;
        this.selectedListView.TabIndex = 0;
        this.selectedListView.UseCompatibleStateImageBehavior = false;
        this.selectedListView.View = View.Details;
        this.selectedListView.SelectedIndexChanged += new EventHandler(this.OnSelectedListSelectionChanged);
        this.selectedColumn.Text = StringResources.DecodeString(-1158650160);
        this.selectedColumn.Width = 198;
        this.removeButton.Location = new System.Drawing.Point(422, 225);
        this.removeButton.Name = StringResources.DecodeString(-1158596679);
        this.removeButton.Size = new System.Drawing.Size(73, 23);
        this.removeButton.TabIndex = 3;
        this.removeButton.Text = StringResources.DecodeString(-1158596524);
        this.removeButton.UseVisualStyleBackColor = true;
        this.removeButton.Click += new EventHandler(this.OnRemoveClick);
        this.clearAllButton.Location = new System.Drawing.Point(422, 388);
        this.clearAllButton.Name = StringResources.DecodeString(-1158596535);
        this.clearAllButton.Size = new System.Drawing.Size(73, 23);
        this.clearAllButton.TabIndex = 4;
        this.clearAllButton.Text = StringResources.DecodeString(-1158596524);
        this.clearAllButton.UseVisualStyleBackColor = true;
        this.clearAllButton.Click += new EventHandler(this.OnClearAllClick);
        this.listLabel.AutoSize = true;
        this.listLabel.Location = new System.Drawing.Point(317, 40);
        this.listLabel.Name = StringResources.DecodeString(-1158651990);
        this.listLabel.Size = new System.Drawing.Size(72, 13);
        this.listLabel.TabIndex = 12;
        this.listLabel.Text = StringResources.DecodeString(-1158596481);
        this.deleteListButton.Location = new System.Drawing.Point(415, 121);
        this.deleteListButton.Name = StringResources.DecodeString(-1158596500);
        this.deleteListButton.Size = new System.Drawing.Size(88, 23);
        this.deleteListButton.TabIndex = 11;
        this.deleteListButton.Text = StringResources.DecodeString(-1158596597);
        this.deleteListButton.UseVisualStyleBackColor = true;
        this.deleteListButton.Click += new EventHandler(this.OnDeleteListClick);
        this.newListButton.Location = new System.Drawing.Point(415, 99);
        this.newListButton.Name = StringResources.DecodeString(-1158596552);
        this.newListButton.Size = new System.Drawing.Size(88, 23);
        this.newListButton.TabIndex = 10;
        this.newListButton.Text = StringResources.DecodeString(-1158596398);
        this.newListButton.UseVisualStyleBackColor = true;
        this.newListButton.Click += new EventHandler(this.OnNewListClick);
        this.listComboBox.FormattingEnabled = true;
        this.listComboBox.Location = new System.Drawing.Point(416, 76);
        this.listComboBox.Name = StringResources.DecodeString(-1158596414);
        this.listComboBox.Size = new System.Drawing.Size(87, 21);
        this.listComboBox.TabIndex = 9;
        this.watchListView.Columns.AddRange(new ColumnHeader[]
        {
            this.watchColumn
        });
        this.watchListView.Location = new System.Drawing.Point(3, 269);
        this.watchListView.Name = StringResources.DecodeString(-1158596353);
        this.watchListView.Size = new System.Drawing.Size(409, 156);
        this.watchListView.Sorting = SortOrder.Ascending;
        this.watchListView.TabIndex = 13;
        this.watchListView.UseCompatibleStateImageBehavior = false;
        this.watchListView.View = View.Details;
        this.watchColumn.Text = StringResources.DecodeString(-1158650160);
        this.watchColumn.Width = 198;
        this.categoryGroupBox.BackColor = System.Drawing.SystemColors.ButtonFace;
        this.categoryGroupBox.Controls.Add(this.helpLinkLabel);
        this.categoryGroupBox.Controls.Add(this.categoryRadio10);
        this.categoryGroupBox.Controls.Add(this.categoryRadio1);
        this.categoryGroupBox.Controls.Add(this.categoryRadio3);
        this.categoryGroupBox.Controls.Add(this.categoryRadio2);
        this.categoryGroupBox.Controls.Add(this.categoryRadio7);
        this.categoryGroupBox.Controls.Add(this.categoryRadio4);
        this.categoryGroupBox.Controls.Add(this.categoryRadio9);
        this.categoryGroupBox.Controls.Add(this.categoryRadio8);
        this.categoryGroupBox.Controls.Add(this.categoryRadio6);
        this.categoryGroupBox.Controls.Add(this.categoryRadio5);
        this.categoryGroupBox.Location = new System.Drawing.Point(4, 4);
        this.categoryGroupBox.Name = StringResources.DecodeString(-1158652022);
        this.categoryGroupBox.Size = new System.Drawing.Size(498, 66);
        this.categoryGroupBox.TabIndex = 14;
        this.categoryGroupBox.TabStop = false;
        this.helpLinkLabel.AutoSize = true;
        this.helpLinkLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.helpLinkLabel.Location = new System.Drawing.Point(6, 45);
        this.helpLinkLabel.Name = StringResources.DecodeString(-1158596462);
        this.helpLinkLabel.Size = new System.Drawing.Size(90, 13);
        this.helpLinkLabel.TabIndex = 6;
        this.helpLinkLabel.TabStop = true;
        this.helpLinkLabel.Text = StringResources.DecodeString(-1158596479);
        this.helpLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
        this.categoryRadio10.AutoSize = true;
        this.categoryRadio10.Location = new System.Drawing.Point(370, 27);
        this.categoryRadio10.Name = StringResources.DecodeString(-1158596428);
        this.categoryRadio10.Size = new System.Drawing.Size(108, 17);
        this.categoryRadio10.TabIndex = 5;
        this.categoryRadio10.Text = StringResources.DecodeString(-1158597413);
        this.categoryRadio10.UseVisualStyleBackColor = true;
        this.categoryRadio1.AutoSize = true;
        this.categoryRadio1.Checked = true;
        this.categoryRadio1.Location = new System.Drawing.Point(8, 8);
        this.categoryRadio1.Name = StringResources.DecodeString(-1158596272);
        this.categoryRadio1.Size = new System.Drawing.Size(54, 17);
        this.categoryRadio1.TabIndex = 4;
        this.categoryRadio1.TabStop = true;
        this.categoryRadio1.Text = StringResources.DecodeString(-1158645514);
        this.categoryRadio1.UseVisualStyleBackColor = true;
        this.categoryRadio1.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio3.AutoSize = true;
        this.categoryRadio3.Location = new System.Drawing.Point(195, 8);
        this.categoryRadio3.Name = StringResources.DecodeString(-1158596282);
        this.categoryRadio3.Size = new System.Drawing.Size(61, 17);
        this.categoryRadio3.TabIndex = 3;
        this.categoryRadio3.Text = StringResources.DecodeString(-1158670253);
        this.categoryRadio3.UseVisualStyleBackColor = true;
        this.categoryRadio3.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio2.AutoSize = true;
        this.categoryRadio2.Location = new System.Drawing.Point(113, 8);
        this.categoryRadio2.Name = StringResources.DecodeString(-1158596229);
        this.categoryRadio2.Size = new System.Drawing.Size(60, 17);
        this.categoryRadio2.TabIndex = 3;
        this.categoryRadio2.Text = StringResources.DecodeString(-1158597549);
        this.categoryRadio2.UseVisualStyleBackColor = true;
        this.categoryRadio2.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio7.AutoSize = true;
        this.categoryRadio7.Location = new System.Drawing.Point(113, 25);
        this.categoryRadio7.Name = StringResources.DecodeString(-1158596248);
        this.categoryRadio7.Size = new System.Drawing.Size(51, 17);
        this.categoryRadio7.TabIndex = 2;
        this.categoryRadio7.Text = StringResources.DecodeString(-1158663279);
        this.categoryRadio7.UseVisualStyleBackColor = true;
        this.categoryRadio7.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio4.AutoSize = true;
        this.categoryRadio4.Location = new System.Drawing.Point(272, 8);
        this.categoryRadio4.Name = StringResources.DecodeString(-1158596321);
        this.categoryRadio4.Size = new System.Drawing.Size(67, 17);
        this.categoryRadio4.TabIndex = 2;
        this.categoryRadio4.Text = StringResources.DecodeString(-1158645609);
        this.categoryRadio4.UseVisualStyleBackColor = true;
        this.categoryRadio4.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio9.AutoSize = true;
        this.categoryRadio9.Location = new System.Drawing.Point(272, 27);
        this.categoryRadio9.Name = StringResources.DecodeString(-1158596301);
        this.categoryRadio9.Size = new System.Drawing.Size(92, 17);
        this.categoryRadio9.TabIndex = 1;
        this.categoryRadio9.Text = StringResources.DecodeString(-1158597620);
        this.categoryRadio9.UseVisualStyleBackColor = true;
        this.categoryRadio9.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio8.AutoSize = true;
        this.categoryRadio8.Location = new System.Drawing.Point(195, 25);
        this.categoryRadio8.Name = StringResources.DecodeString(-1158596310);
        this.categoryRadio8.Size = new System.Drawing.Size(57, 17);
        this.categoryRadio8.TabIndex = 0;
        this.categoryRadio8.Text = StringResources.DecodeString(-1158597539);
        this.categoryRadio8.UseVisualStyleBackColor = true;
        this.categoryRadio8.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio6.AutoSize = true;
        this.categoryRadio6.Location = new System.Drawing.Point(8, 25);
        this.categoryRadio6.Name = StringResources.DecodeString(-1158596135);
        this.categoryRadio6.Size = new System.Drawing.Size(97, 17);
        this.categoryRadio6.TabIndex = 1;
        this.categoryRadio6.Text = StringResources.DecodeString(-1158645571);
        this.categoryRadio6.UseVisualStyleBackColor = true;
        this.categoryRadio6.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.categoryRadio5.AutoSize = true;
        this.categoryRadio5.Location = new System.Drawing.Point(370, 8);
        this.categoryRadio5.Name = StringResources.DecodeString(-1158596112);
        this.categoryRadio5.Size = new System.Drawing.Size(76, 17);
        this.categoryRadio5.TabIndex = 0;
        this.categoryRadio5.Text = StringResources.DecodeString(-1158645474);
        this.categoryRadio5.UseVisualStyleBackColor = true;
        this.categoryRadio5.CheckedChanged += new EventHandler(this.OnCategoryChanged);
        this.watchCountLabel.AutoSize = true;
        this.watchCountLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.watchCountLabel.ForeColor = System.Drawing.Color.Red;
        this.watchCountLabel.Location = new System.Drawing.Point(421, 346);
        this.watchCountLabel.Name = StringResources.DecodeString(-1158596117);
        this.watchCountLabel.Size = new System.Drawing.Size(28, 13);
        this.watchCountLabel.TabIndex = 15;
        this.watchCountLabel.Text = StringResources.DecodeString(-1158596195);
        this.watchCountLabel.Click += new EventHandler(this.OnWatchCountClick);
        this.watchCaptionLabel.AutoSize = true;
        this.watchCaptionLabel.Location = new System.Drawing.Point(422, 361);
        this.watchCaptionLabel.Name = StringResources.DecodeString(-1158651922);
        this.watchCaptionLabel.Size = new System.Drawing.Size(73, 13);
        this.watchCaptionLabel.TabIndex = 15;
        this.watchCaptionLabel.Text = StringResources.DecodeString(-1158596213);
        this.selectedCaptionLabel.AutoSize = true;
        this.selectedCaptionLabel.Location = new System.Drawing.Point(414, 200);
        this.selectedCaptionLabel.Name = StringResources.DecodeString(-1158662835);
        this.selectedCaptionLabel.Size = new System.Drawing.Size(91, 13);
        this.selectedCaptionLabel.TabIndex = 17;
        this.selectedCaptionLabel.Text = StringResources.DecodeString(-1158596161);
        this.selectedCountLabel.AutoSize = true;
        this.selectedCountLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.selectedCountLabel.ForeColor = System.Drawing.Color.Blue;
        this.selectedCountLabel.Location = new System.Drawing.Point(425, 184);
        this.selectedCountLabel.Name = StringResources.DecodeString(-1158596016);
        this.selectedCountLabel.Size = new System.Drawing.Size(28, 13);
        this.selectedCountLabel.TabIndex = 16;
        this.selectedCountLabel.Text = StringResources.DecodeString(-1158596195);
        this.okButton.Location = new System.Drawing.Point(53, 428);
        this.okButton.Name = StringResources.DecodeString(-1158596022);
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.TabIndex = 18;
        this.okButton.Text = StringResources.DecodeString(-1158595980);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.OnOkClick);
        this.cancelButton.Location = new System.Drawing.Point(143, 428);
        this.cancelButton.Name = StringResources.DecodeString(-1158659822);
        this.cancelButton.Size = new System.Drawing.Size(75, 23);
        this.cancelButton.TabIndex = 19;
        this.cancelButton.Text = StringResources.DecodeString(-1158659838);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);
        this.saveButton.Location = new System.Drawing.Point(237, 428);
        this.saveButton.Name = StringResources.DecodeString(-1158641664);
        this.saveButton.Size = new System.Drawing.Size(75, 23);
        this.saveButton.TabIndex = 19;
        this.saveButton.Text = StringResources.DecodeString(-1158641615);
        this.saveButton.UseVisualStyleBackColor = true;
        this.saveButton.Click += new EventHandler(this.OnSaveClick);
        this.limitLabel.AutoSize = true;
        this.limitLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.limitLabel.ForeColor = System.Drawing.Color.Red;
        this.limitLabel.Location = new System.Drawing.Point(467, 346);
        this.limitLabel.Name = StringResources.DecodeString(-1158595999);
        this.limitLabel.Size = new System.Drawing.Size(35, 13);
        this.limitLabel.TabIndex = 20;
        this.limitLabel.Text = StringResources.DecodeString(-1158596071);
        this.separatorLabel1.AutoSize = true;
        this.separatorLabel1.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.separatorLabel1.ForeColor = System.Drawing.Color.Red;
        this.separatorLabel1.Location = new System.Drawing.Point(452, 346);
        this.separatorLabel1.Name = StringResources.DecodeString(-1158644897);
        this.separatorLabel1.Size = new System.Drawing.Size(13, 13);
        this.separatorLabel1.TabIndex = 21;
        this.separatorLabel1.Text = StringResources.DecodeString(-1158655281);
        this.separatorLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.separatorLabel2.AutoSize = true;
        this.separatorLabel2.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.separatorLabel2.ForeColor = System.Drawing.Color.Blue;
        this.separatorLabel2.Location = new System.Drawing.Point(454, 184);
        this.separatorLabel2.Name = StringResources.DecodeString(-1158662315);
        this.separatorLabel2.Size = new System.Drawing.Size(13, 13);
        this.separatorLabel2.TabIndex = 16;
        this.separatorLabel2.Text = StringResources.DecodeString(-1158655281);
        this.availableCountLabel.AutoSize = true;
        this.availableCountLabel.Font = new System.Drawing.Font(StringResources.DecodeString(-1158645874), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.availableCountLabel.ForeColor = System.Drawing.Color.Blue;
        this.availableCountLabel.Location = new System.Drawing.Point(471, 184);
        this.availableCountLabel.Name = StringResources.DecodeString(-1158596090);
        this.availableCountLabel.Size = new System.Drawing.Size(28, 13);
        this.availableCountLabel.TabIndex = 16;
        this.availableCountLabel.Text = StringResources.DecodeString(-1158596195);
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new System.Drawing.Size(504, 454);
        base.Controls.Add(this.separatorLabel1);
        base.Controls.Add(this.limitLabel);
        base.Controls.Add(this.saveButton);
        base.Controls.Add(this.cancelButton);
        base.Controls.Add(this.okButton);
        base.Controls.Add(this.selectedCaptionLabel);
        base.Controls.Add(this.availableCountLabel);
        base.Controls.Add(this.separatorLabel2);
        base.Controls.Add(this.selectedCountLabel);
        base.Controls.Add(this.watchCaptionLabel);
        base.Controls.Add(this.watchCountLabel);
        base.Controls.Add(this.categoryGroupBox);
        base.Controls.Add(this.watchListView);
        base.Controls.Add(this.listLabel);
        base.Controls.Add(this.deleteListButton);
        base.Controls.Add(this.newListButton);
        base.Controls.Add(this.listComboBox);
        base.Controls.Add(this.clearAllButton);
        base.Controls.Add(this.removeButton);
        base.Controls.Add(this.selectedListView);
        base.Controls.Add(this.availableListView);
        base.FormBorderStyle = FormBorderStyle.FixedSingle;
        base.Name = StringResources.DecodeString(-1158596036);
        this.Text = StringResources.DecodeString(-1158635941);
        base.Load += new EventHandler(this.OnFormLoad);
        this.categoryGroupBox.ResumeLayout(false);
        this.categoryGroupBox.PerformLayout();
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
