/*
 * User control that shows one tab per stored entry in a tab strip and lets the user add, delete
 * and regenerate entries from its menu. LoadTabs reads entries from EntryStore, drops those whose
 * folder is gone, rewrites or drops outdated ones through MigrateEntries, saves the list back when
 * anything changed and builds a HistoryDownloadPanel inside a ContentTab for each. Every panel is
 * given the same hidden pnlWeb panel. Selecting a tab sends it a Focus dispatch, and closing or
 * deleting a tab removes its entry from EntryStore after a Yes/No confirmation.
 */
using FarsiLibrary.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

internal sealed class WorkspaceView : ClientFormBase
{
	/// <summary>
	/// Attaching the selection handler after LoadTabs keeps it from firing while the strip is
	/// filled; the first tab is then selected and also sent Focus directly.
	/// </summary>
	public WorkspaceView()
	{
		this.InitializeComponent();
		this.LoadTabs();
		this.tabstripMain.TabStripItemSelectionChanged += new TabStripItemChangedHandler(this.TabStrip_SelectionChanged);
		if (this.tabstripMain.Items.Count > 0)
		{
			FATabStripItem selectedItem = this.tabstripMain.Items[0];
			this.tabstripMain.SelectedItem = selectedItem;
			ContentTab tab = selectedItem as ContentTab;
			if (tab != null)
			{
				tab.Dispatch(UiLayer.Focus, -1, null, null);
			}
		}
		// Product code 83 hides the This Week and This Day items and 84 hides This Week and All
		// Stocks; This Week already starts hidden in InitializeComponent.
		if (LicenseManager.ProductCode == 83)
		{
			this.tsmiEODWeek.Visible = false;
			this.tsmiEODDay.Visible = false;
		}
		if (LicenseManager.ProductCode == 84)
		{
			this.tsmiEODWeek.Visible = false;
			this.tsmiEODAll.Visible = false;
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

	private void InitializeComponent()
	{
		this.tabstripMain = new FATabStrip();
		this.mnsMenu = new MenuStrip();
		this.tsmiDefs = new ToolStripMenuItem();
		this.tsmiEOD = new ToolStripMenuItem();
		this.tsmiEODAll = new ToolStripMenuItem();
		this.tsmiEODDay = new ToolStripMenuItem();
		this.tsmiEODWeek = new ToolStripMenuItem();
		this.tsmiImport = new ToolStripMenuItem();
		this.tsmiRefresh = new ToolStripMenuItem();
		this.tsmiFiller = new ToolStripMenuItem();
		this.pnlWeb = new Panel();
		((ISupportInitialize)this.tabstripMain).BeginInit();
		this.mnsMenu.SuspendLayout();
		base.SuspendLayout();
		this.tabstripMain.Dock = DockStyle.Fill;
		this.tabstripMain.Font = new Font("Tahoma", 8.25f);
		this.tabstripMain.Location = new Point(0, 24);
		this.tabstripMain.Name = "tabstripMain";
		this.tabstripMain.Size = new Size(522, 197);
		this.tabstripMain.TabIndex = 0;
		this.tabstripMain.Text = "tabstripMain";
		this.mnsMenu.BackColor = Color.LightGray;
		this.mnsMenu.Items.AddRange(new ToolStripItem[]
		{
			this.tsmiDefs,
			this.tsmiEOD,
			this.tsmiImport,
			this.tsmiRefresh,
			this.tsmiFiller
		});
		this.mnsMenu.Location = new Point(0, 0);
		this.mnsMenu.Name = "mnsMenu";
		this.mnsMenu.Size = new Size(522, 24);
		this.mnsMenu.TabIndex = 1;
		this.mnsMenu.Text = "mnsMenu";
		this.tsmiDefs.ForeColor = Color.Blue;
		this.tsmiDefs.Name = "tsmiDefs";
		this.tsmiDefs.Size = new Size(119, 20);
		this.tsmiDefs.Text = "Symbols Definition";
		this.tsmiDefs.Click += new EventHandler(this.DefineSymbol_Click);
		this.tsmiEOD.ForeColor = Color.Blue;
		this.tsmiEOD.DropDownItems.AddRange(new ToolStripItem[]
		{
			this.tsmiEODAll,
			this.tsmiEODDay,
			this.tsmiEODWeek
		});
		this.tsmiEOD.Name = "tsmiEOD";
		this.tsmiEOD.Size = new Size(133, 20);
		this.tsmiEOD.Text = "Create End of Day";
		this.tsmiEODAll.ForeColor = Color.Blue;
		this.tsmiEODAll.Name = "tsmiEODAll";
		this.tsmiEODAll.Size = new Size(223, 22);
		this.tsmiEODAll.Text = "All Stocks";
		this.tsmiEODAll.Click += new EventHandler(this.CreateAll_Click);
		this.tsmiEODDay.BackColor = SystemColors.Control;
		this.tsmiEODDay.ForeColor = Color.Blue;
		this.tsmiEODDay.Name = "tsmiEODDay";
		this.tsmiEODDay.Size = new Size(223, 22);
		this.tsmiEODDay.Text = "This Day";
		this.tsmiEODDay.Click += new EventHandler(this.CreateDay_Click);
		this.tsmiEODWeek.ForeColor = Color.Blue;
		this.tsmiEODWeek.Name = "tsmiEODWeek";
		this.tsmiEODWeek.Size = new Size(223, 22);
		this.tsmiEODWeek.Text = "This Week";
		this.tsmiEODWeek.Visible = false;
		this.tsmiEODWeek.Click += new EventHandler(this.CreateWeek_Click);
		this.tsmiImport.ForeColor = Color.Blue;
		this.tsmiImport.Name = "tsmiImport";
		this.tsmiImport.Size = new Size(178, 20);
		this.tsmiImport.Text = "Create From CSV (Bean Oil)";
		this.tsmiImport.Click += new EventHandler(this.Import_Click);
		this.tsmiRefresh.ForeColor = Color.Blue;
		this.tsmiRefresh.Name = "tsmiRefresh";
		this.tsmiRefresh.Size = new Size(52, 20);
		this.tsmiRefresh.Text = "Refresh";
		this.tsmiRefresh.Click += new EventHandler(this.DeleteSelected_Click);
		this.tsmiFiller.Name = "tsmiFiller";
		this.tsmiFiller.Size = new Size(12, 20);
		this.pnlWeb.Location = new Point(0, 24);
		this.pnlWeb.Name = "pnlWeb";
		this.pnlWeb.Size = new Size(147, 61);
		this.pnlWeb.TabIndex = 0;
		this.pnlWeb.Visible = false;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Controls.Add(this.tabstripMain);
		base.Controls.Add(this.mnsMenu);
		base.Name = "TabSymbols";
		base.Size = new Size(522, 221);
		((ISupportInitialize)this.tabstripMain).EndInit();
		this.mnsMenu.ResumeLayout(false);
		this.mnsMenu.PerformLayout();
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	/// <summary>
	/// Answers every layer with null after the Begin and End trace entries; this view handles no
	/// dispatch itself.
	/// </summary>
	public override object Dispatch(UiLayer layer, int code, object sender, object args)
	{
		object result = null;
		Diagnostics.Log(TraceCategory.Trace, "Begin {0}", new object[]
		{
			layer
		});
		Diagnostics.Log(TraceCategory.Trace, "End {0}", new object[]
		{
			layer
		});
		return result;
	}

	private void TabStrip_SelectionChanged(TabStripItemChangedEventArgs e)
	{
		ContentTab tab = this.tabstripMain.SelectedItem as ContentTab;
		if (tab == null)
		{
			return;
		}
		tab.Dispatch(UiLayer.Focus, -1, null, null);
	}

	private void LoadTabs()
	{
		// Entries whose name is not an existing directory are collected first and removed
		// afterwards, since removing inside the foreach would break the enumeration.
		List<StoredEntry> list = EntryStore.LoadEntries();
		List<StoredEntry> missing = new List<StoredEntry>();
		foreach (StoredEntry entry in list)
		{
			if (!Directory.Exists(entry.GetName()))
			{
				missing.Add(entry);
			}
		}
		foreach (StoredEntry item in missing)
		{
			list.Remove(item);
		}
		// MigrateEntries is left of the OR, so it always runs and rewrites the list even when
		// folders were missing; either change saves the list.
		if (this.MigrateEntries(list) || missing.Count > 0)
		{
			EntryStore.SaveEntries(list);
		}
		// Removes each KeyValueSettings value that matches no remaining entry tag, compared
		// case-insensitively.
		List<string> values = KeyValueSettings.GetValues();
		foreach (string value in values)
		{
			bool found = false;
			foreach (StoredEntry entry in list)
			{
				if (string.Compare(entry.GetTag(), value, true) == 0)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				KeyValueSettings.RemoveValue(value);
			}
		}
		this.tabstripMain.Items.Clear();
		if (list == null)
		{
			return;
		}
		if (list.Count == 0)
		{
			return;
		}
		// Removing before adding keeps a single ItemClosing subscription however often LoadTabs
		// runs, for example after each Create End of Day item.
		this.tabstripMain.TabStripItemClosing -= new TabStripItemClosingHandler(this.TabStrip_ItemClosing);
		this.tabstripMain.TabStripItemClosing += new TabStripItemClosingHandler(this.TabStrip_ItemClosing);
		foreach (StoredEntry entry in list)
		{
			// Tag ABC with category UST_1 gives the title ABC : UST_1; with no tag and scope
			// Script it becomes UST_1 ( S ), and an unknown scope leaves the bare category.
			string title = entry.GetCategory();
			if (!string.IsNullOrEmpty(entry.GetTag()))
			{
				title = entry.GetTag() + " : " + entry.GetCategory();
			}
			else if (string.Compare(entry.GetScope(), "Script", true) == 0)
			{
				title += " ( S )";
			}
			else if (string.Compare(entry.GetScope(), "DJSharedScript", true) == 0)
			{
				title += " ( P )";
			}
			else if (string.Compare(entry.GetScope(), "StandardCSV", true) == 0)
			{
				title += " ( C )";
			}
			// The panel takes name, category, scope and tag in this order; DefineSymbol_Click and
			// Import_Click pass their dialog values in the same positions.
			HistoryDownloadPanel panel = new HistoryDownloadPanel(this.pnlWeb, entry.GetName(), entry.GetCategory(), entry.GetScope(), entry.GetTag());
			ContentTab item = new ContentTab(title, panel);
			this.tabstripMain.Items.Add(item);
		}
	}

	/// <summary>
	/// Returns true when any entry has a non-empty value or any entry is removed. An empty value
	/// keeps the entry only if its upper-cased category is in the known list. A non-empty value is
	/// cleared with the category remapped, or the entry is dropped: yahoo_v2 becomes DJMC.DJSH,
	/// yahooEOD becomes DJXC.DJSH, esasysco keeps UST_1 or TBILL10YR_YLD and folds TBILL26WA_YLD
	/// and TBILL52WA_YLD into TBILL13WA_YLD, and esalmeti or any other value is removed.
	/// </summary>
	private bool MigrateEntries(List<StoredEntry> entries)
	{
		bool result = false;
		List<StoredEntry> toRemove = new List<StoredEntry>();
		foreach (StoredEntry entry in entries)
		{
			if (string.IsNullOrEmpty(entry.GetValue()))
			{
				string[] knownCategories = new string[]
				{
					"UST_1",
					"TBILL13WA_YLD",
					"TBILL10YR_YLD",
					"DJMC.DJSH",
					"DJXC.DJSH",
					"DJFC_AVG.DJSH"
				};
				if (!knownCategories.Contains(entry.GetCategory().ToUpper()))
				{
					toRemove.Add(entry);
				}
			}
			else
			{
				result = true;
				if (string.Compare(entry.GetValue(), "esalmeti", true) == 0)
				{
					toRemove.Add(entry);
				}
				else if (string.Compare(entry.GetValue(), "yahoo_v2", true) == 0)
				{
					entry.SetValue(string.Empty);
					entry.SetCategory("DJMC.DJSH");
				}
				else if (string.Compare(entry.GetValue(), "yahooEOD", true) == 0)
				{
					entry.SetValue(string.Empty);
					entry.SetCategory("DJXC.DJSH");
				}
				else if (string.Compare(entry.GetValue(), "esasysco", true) == 0)
				{
					string category = entry.GetCategory().ToUpper();
					if (category == "UST_1")
					{
						entry.SetValue(string.Empty);
						entry.SetCategory(entry.GetCategory().ToUpper());
					}
					else if (category == "TBILL13WA_YLD" || category == "TBILL26WA_YLD" || category == "TBILL52WA_YLD")
					{
						entry.SetValue(string.Empty);
						entry.SetCategory("TBILL13WA_YLD");
					}
					else if (category == "TBILL10YR_YLD")
					{
						entry.SetValue(string.Empty);
						entry.SetCategory("TBILL10YR_YLD");
					}
					else
					{
						toRemove.Add(entry);
					}
				}
				else
				{
					toRemove.Add(entry);
				}
			}
		}
		foreach (StoredEntry entry in toRemove)
		{
			result = true;
			entries.Remove(entry);
		}
		return result;
	}

	private void TabStrip_ItemClosing(TabStripItemClosingEventArgs e)
	{
		ContentTab tab = e.Item as ContentTab;
		if (tab == null)
		{
			return;
		}
		ClientFormBase content = tab.GetContent();
		HistoryDownloadPanel panel = content as HistoryDownloadPanel;
		if (panel == null)
		{
			return;
		}
		// Yes removes the entry from EntryStore by path and category and lets the tab close.
		if (MessageBox.Show("Are you sure you want to delete " + panel.GetPath() + " ?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
		{
			EntryStore.RemoveEntry(panel.GetPath(), panel.GetCategory());
		}
		else
		{
			// Keeps the tab whose entry is kept.
			e.Cancel = true;
		}
	}

	private void DefineSymbol_Click(object sender, EventArgs e)
	{
		// A cancelled dialog adds nothing; otherwise the entry is saved with an empty value and
		// its new tab is moved to the front of the strip.
		LordaTia.SymbolEntryForm form = new LordaTia.SymbolEntryForm();
		DialogResult dialogResult = form.ShowDialog();
		if (dialogResult == DialogResult.Cancel)
		{
			return;
		}
		string folderPath = form.GetFolderPath();
		string value = string.Empty;
		string mode = form.GetSelectedMode();
		string exchange = form.GetSelectedExchange();
		string symbolText = form.GetSymbolText();
		EntryStore.SaveEntryExtended(folderPath, value, mode, exchange, symbolText);
		string title = symbolText + " : " + mode;
		HistoryDownloadPanel panel = new HistoryDownloadPanel(this.pnlWeb, folderPath, mode, exchange, symbolText);
		ContentTab tab = new ContentTab(title, panel);
		this.tabstripMain.Items.Add(tab);
		this.tabstripMain.Items.MoveTo(0, tab);
	}

	/// <summary>
	/// Runs from the Refresh menu item: after confirmation it removes the selected tab's entry and
	/// the tab, then selects the first remaining tab. Nothing happens when no ContentTab with a
	/// HistoryDownloadPanel is selected or the answer is No.
	/// </summary>
	private void DeleteSelected_Click(object sender, EventArgs e)
	{
		FATabStripItem selectedItem = this.tabstripMain.SelectedItem;
		ContentTab tab = selectedItem as ContentTab;
		if (tab == null)
		{
			return;
		}
		HistoryDownloadPanel panel = tab.GetContent() as HistoryDownloadPanel;
		if (panel == null)
		{
			return;
		}
		if (MessageBox.Show("Are you sure you want to delete " + panel.GetPath(), "Confirm", MessageBoxButtons.YesNo) == DialogResult.No)
		{
			return;
		}
		EntryStore.RemoveEntry(panel.GetPath(), panel.GetCategory());
		this.tabstripMain.Items.Remove(selectedItem);
		if (this.tabstripMain.Items.Count > 0)
		{
			this.tabstripMain.SelectedItem = this.tabstripMain.Items[0];
		}
	}

	/// <summary>
	/// Each Create End of Day item creates its set of folders through DataFolderSetup and then
	/// rebuilds all tabs, so entries whose directory now exists are no longer dropped.
	/// </summary>
	private void CreateAll_Click(object sender, EventArgs e)
	{
		DataFolderSetup.CreateMainFolders();
		this.LoadTabs();
	}

	private void CreateDay_Click(object sender, EventArgs e)
	{
		DataFolderSetup.CreateAltFolders();
		this.LoadTabs();
	}

	private void CreateWeek_Click(object sender, EventArgs e)
	{
		DataFolderSetup.CreateLegacyFolders();
		this.LoadTabs();
	}

	/// <summary>
	/// Same flow as DefineSymbol_Click, with ExportSettingsForm values in the panel's positions:
	/// source path as name, default name as category, default format as scope, and target path as
	/// tag and title prefix.
	/// </summary>
	private void Import_Click(object sender, EventArgs e)
	{
		ExportSettingsForm form = new ExportSettingsForm();
		DialogResult dialogResult = form.ShowDialog();
		if (dialogResult == DialogResult.Cancel)
		{
			return;
		}
		string value = form.GetSourcePath();
		string text = string.Empty;
		string text2 = form.GetDefaultName();
		string text3 = form.GetDefaultFormat();
		string text4 = form.GetTargetPath();
		EntryStore.SaveEntryExtended(value, text, text2, text3, text4);
		string value2 = text4 + " : " + text2;
		HistoryDownloadPanel panel = new HistoryDownloadPanel(this.pnlWeb, value, text2, text3, text4);
		ContentTab tab = new ContentTab(value2, panel);
		this.tabstripMain.Items.Add(tab);
		this.tabstripMain.Items.MoveTo(0, tab);
	}

	internal delegate void TabSelectionHandler(object sender, bool selected);

	private IContainer components;

	private FATabStrip tabstripMain;

	private MenuStrip mnsMenu;

	private ToolStripMenuItem tsmiDefs;

	private ToolStripMenuItem tsmiRefresh;

	/// <summary>
	/// Hidden panel handed to every HistoryDownloadPanel; it starts invisible and nothing in this
	/// control shows it.
	/// </summary>
	private Panel pnlWeb;

	private ToolStripMenuItem tsmiEOD;

	private ToolStripMenuItem tsmiEODAll;

	private ToolStripMenuItem tsmiEODDay;

	private ToolStripMenuItem tsmiEODWeek;

	private ToolStripMenuItem tsmiImport;

	private ToolStripMenuItem tsmiFiller;
}
