/*
 * Drives the settings dialogs through their controls, reaching private fields with
 * TestFields.Field. It checks what each page saves through ConfigXml, CredentialStore and
 * XmlSettingsStore, and what it shows when opened again. TestController records every layer it is
 * asked for and answers the registration and symbol-list requests. The class shares the
 * "SettingsFile" collection with SettingsStoreTests, so xUnit never runs the two in parallel on
 * the one settings file. Most tests unregister the controller in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static TestFields;

/// <summary>
/// The settings pages as MainForm opens them: each test starts from a first start (no settings
/// file) with a controller on the bus that answers what MainForm answers behind the licence check.
/// </summary>
[Collection("SettingsFile")]
public class SettingsPagesTests
{
    /// <summary>
    /// Records each requested layer in order, so tests can see that a ConfigChange was sent. The
    /// registration answer is an MCXDirect | Combo account with a retry count of 5.
    /// </summary>
    private sealed class TestController : ClientFormBase
    {
        public readonly List<UiLayer> Layers = new List<UiLayer>();

        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            Layers.Add(layer);
            switch (layer)
            {
                case UiLayer.GetRegistrationInfo:
                    AccountInfo account = new AccountInfo();
                    account.SetProvider(DataProvider.MCXDirect | DataProvider.Combo);
                    account.SetRetryCount(5);
                    return account;
                case UiLayer.GetAvailableSymbolList:
                    // As QuoteFeedClient answers: the combo feed gives symbol -> category, the
                    // others one string of symbols joined by '|'.
                    if (calledVerb == (int)SymbolFilter.All)
                    {
                        // Both symbols get the same category string, which the combo picker test
                        // later expects for GOLD.
                        return new Dictionary<string, string> { { "NIFTY", StringResources.DecodeString(-1158650173) }, { "GOLD", StringResources.DecodeString(-1158650173) } };
                    }
                    // The market page test expects this one string to give three available items.
                    return new List<string> { "CRUDEOIL|GOLD|SILVER" };
            }
            return null;
        }
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with a fresh controller and
    /// an empty Layers list.
    /// </summary>
    private readonly TestController controller = new TestController();

    public SettingsPagesTests()
    {
        // File.Delete does not throw when the file is absent, so this also works when no earlier
        // run left files behind.
        File.Delete(XmlSettingsStore.GetSettingsPath());
        File.Delete(Path.Combine(Path.GetDirectoryName(XmlSettingsStore.GetSettingsPath()), StringResources.DecodeString(-1158652647)));
        MessageBus.Register(controller);
    }

    private static T Page<T>(SettingsDialog dialog, int index = 0)
    {
        // Each tab in the dialog's private tabs list holds its page as its first control; the cast
        // through object lets T be any page type.
        return (T)(object)Field<List<CommandTab>>(dialog, "tabs")[index].Controls[0];
    }

    private static List<string> Texts(ListView list)
    {
        List<string> texts = new List<string>();
        foreach (ListViewItem item in list.Items)
        {
            texts.Add(item.Text);
        }
        return texts;
    }

    [Fact]
    public void AMarketPageSavesTheTickedSymbolsAndShowsThemWhenOpenedAgain()
    {
        try
        {
            using (SettingsDialog dialog = new SettingsDialog(SettingsPage.MCXDirect))
            {
                dialog.Show();
                // The MCXDirect page lists the symbols split from the controller's '|'-joined
                // string.
                ListView available = Field<ListView>(Page<SymbolSelectionForm2>(dialog), "listViewAvailable");
                Assert.Equal(new List<string> { "CRUDEOIL", "GOLD", "SILVER" }, Texts(available));
                available.Items[0].Checked = true;
                available.Items[2].Checked = true;
                // Apply saves the ticked items 0 and 2, CRUDEOIL and SILVER, as the commodity
                // list.
                Field<Button>(dialog, "applyButton").PerformClick();
            }
            Assert.Equal(new List<string> { "CRUDEOIL", "SILVER" }, ConfigXml.GetList(ExchangeSegment.COMMODITY));
            // Saving also sends ConfigChange over the bus.
            Assert.Contains(UiLayer.ConfigChange, controller.Layers);

            using (SettingsDialog dialog = new SettingsDialog(SettingsPage.MCXDirect))
            {
                dialog.Show();
                SymbolSelectionForm2 page = Page<SymbolSelectionForm2>(dialog);
                Assert.Equal(new List<string> { "CRUDEOIL", "SILVER" }, Texts(Field<ListView>(page, "listViewSelected")));
                // Ticking GOLD and pressing OK saves again, so the list then reads CRUDEOIL, GOLD,
                // SILVER.
                Field<ListView>(page, "listViewAvailable").Items[1].Checked = true;
                Field<Button>(dialog, "okButton").PerformClick();
            }
            Assert.Equal(new List<string> { "CRUDEOIL", "GOLD", "SILVER" }, ConfigXml.GetList(ExchangeSegment.COMMODITY));
        }
        finally
        {
            MessageBus.Register(null);
        }
    }

    [Fact]
    public void TheComboPickerOfTheFuturesProductSavesItsListWithCategoriesAndReopensOnIt()
    {
        try
        {
            // No owner is passed; the Combo kind makes the picker save to the Combo segment's
            // default entry.
            using (SymbolPickerForm picker = new SymbolPickerForm(null, DataProvider.Combo))
            {
                picker.Show();
                ListView available = Field<ListView>(picker, "availableListView");
                available.FindItemWithText("GOLD").Checked = true;
                Field<Button>(picker, "okButton").PerformClick();
            }
            Assert.Equal(StringResources.DecodeString(-1158650173), ConfigXml.BuildComboMap(ConfigXml.GetDefaultEntry(ExchangeSegment.Combo))["GOLD"]);

            using (SymbolPickerForm picker = new SymbolPickerForm(null, DataProvider.Combo))
            {
                picker.Show();
                // On reopening, the saved GOLD shows in the selected list.
                Assert.Equal(new List<string> { "GOLD" }, Texts(Field<ListView>(picker, "allSelectedListView")));
            }
        }
        finally
        {
            MessageBus.Register(null);
        }
    }

    [Fact]
    public void AChartingProgramPageSavesItsFolderAndOptionsAndTheChangeReachesTheController()
    {
        string folder = Path.Combine(Path.GetTempPath(), "zenranix-settings-test");
        Directory.CreateDirectory(folder);
        // Starts with the toggle off, so the assertion below proves that the page switched it on.
        CredentialStore.SaveToggleFourteen(false);
        try
        {
            using (SettingsDialog dialog = new SettingsDialog(SettingsPage.ChartingSWZenranix))
            {
                dialog.Show();
                SettingsPanel page = Page<SettingsPanel>(dialog);
                // The folder is created above, so the page is given a directory that exists.
                Field<TextBox>(page, "txtHistGenPath").Text = folder;
                Field<CheckBox>(page, "cbAccountHide").Checked = true;
                Field<Button>(dialog, "applyButton").PerformClick();
            }
            Assert.Equal(folder, CredentialStore.LoadTextNine());
            Assert.True(CredentialStore.LoadToggleFourteen());
            // ConfigChange is the last layer recorded, so it comes after any other request the
            // page made.
            Assert.Equal(UiLayer.ConfigChange, controller.Layers[controller.Layers.Count - 1]);
        }
        finally
        {
            MessageBus.Register(null);
        }
    }

    [Fact]
    public void ASymbolMappingIsSavedAndReadBack()
    {
        try
        {
            // The one-symbol list seeds one grid row; column 1 is the mapped name.
            using (SettingsDialog dialog = new SettingsDialog(SettingsPage.SymbolMappingSetting, new List<string> { "RELIANCE.NS" }))
            {
                dialog.Show();
                DataGridView grid = Field<DataGridView>(Page<PairEditorControl>(dialog), "gridSymbols");
                grid.CurrentCell = grid.Rows[0].Cells[1];
                // BeginEdit returns false when the cell cannot be edited; asserting true ensures
                // EditingControl exists below.
                Assert.True(grid.BeginEdit(false));
                // Typed in lower case; the assertion below expects it stored in upper case.
                grid.EditingControl.Text = "reliance";
                grid.EndEdit();
                Field<Button>(dialog, "okButton").PerformClick();
            }
            // The saved mapping reads back as a ServerEndpoint whose host is the symbol and whose
            // port is the mapped name.
            ServerEndpoint mapping = XmlSettingsStore.ReadConfigItems()[0];
            Assert.Equal("RELIANCE.NS", mapping.GetHost());
            Assert.Equal("RELIANCE", mapping.GetPort());

            // Opened with a null list and never shown, the grid still fills from the saved
            // mapping.
            using (SettingsDialog dialog = new SettingsDialog(SettingsPage.SymbolMappingSetting, null))
            {
                DataGridView grid = Field<DataGridView>(Page<PairEditorControl>(dialog), "gridSymbols");
                Assert.Equal("RELIANCE", grid.Rows[0].Cells[1].Value);
            }
        }
        finally
        {
            MessageBus.Register(null);
        }
    }

    [Fact]
    public void TheOptionsDialogOpensWithItsSevenPagesAndApplySaves()
    {
        // Windows always has the Run key the startup page reads; Mono's registry starts without it.
        Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
        // Starts with the toggle off, so the assertion below proves that the ticked box saved it.
        CredentialStore.SaveToggleFour(false);
        try
        {
            // The (10, 10) constructor opens the options dialog; its first tab is the startup
            // page.
            using (SettingsDialog dialog = new SettingsDialog(10, 10))
            {
                dialog.Show();
                Assert.Equal(7, Field<List<CommandTab>>(dialog, "tabs").Count);
                StartupOptionsForm page = Page<StartupOptionsForm>(dialog);
                // The value "5" must match one of the combo's items for the selection to take.
                Field<ComboBox>(page, "interval_comboBox").SelectedItem = "5";
                Field<CheckBox>(page, "autdsp_checkBox").Checked = true;
                Field<Button>(dialog, "applyButton").PerformClick();
            }
            Assert.True(CredentialStore.LoadToggleFour());
            Assert.Contains(UiLayer.ConfigChange, controller.Layers);
            // The saved bar interval is what the page shows when the dialog is opened again.
            using (SettingsDialog dialog = new SettingsDialog(10, 10))
            {
                Assert.Equal("5", Field<ComboBox>(Page<StartupOptionsForm>(dialog), "interval_comboBox").SelectedItem);
            }
        }
        finally
        {
            MessageBus.Register(null);
        }
    }

    [Fact]
    public void TheSetupWizardFinishesOnItsStartPageWithTheWorkDirectorySavedAndTheFoldersOfAbsentPagesCleared()
    {
        string folder = Path.Combine(Path.GetTempPath(), "wizard-settings-test");
        // Seeds the value with the folder, so the final assertion shows that the wizard cleared
        // it.
        CredentialStore.SaveTextNine(folder);
        using (MainForm2 wizard = new MainForm2())
        {
            wizard.Show();
            WizardPanel page = (WizardPanel)Field<Panel>(wizard, "panelOfSession").Controls[0];
            // On the start page the Next button is hidden.
            Assert.False(Field<Button>(page, "button_NEXT").Visible);
            Field<TextBox>(page, "workDirectory").Text = folder;
            // This button finishes the wizard with OK straight from the start page.
            Field<Button>(page, "button_MT5").PerformClick();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
        }
        // The work directory is saved through SaveTextEight, while the value read by LoadTextNine
        // is emptied.
        Assert.Equal(folder, CredentialStore.LoadTextEight());
        Assert.Equal(string.Empty, CredentialStore.LoadTextNine());
    }

    [Fact]
    public void TheOtherDialogsOpenAndTheImportDialogTakesAnExistingFolderWithANewDriverNumber()
    {
        try
        {
            using (ExportSettingsForm import = new ExportSettingsForm())
            {
                import.Show();
                // The temp path is an existing folder, and 7 is the driver number typed in.
                Field<TextBox>(import, "txtTarget").Text = Path.GetTempPath();
                Field<TextBox>(import, "txtDriverNo").Text = "7";
                Field<Button>(import, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, import.DialogResult);
            }
            using (Form host = new Form())
            {
                // These controls are only built and shown; the test passes if neither throws.
                host.Controls.Add(new TabbedForm(controller));
                host.Controls.Add(new DataDirectoryForm(controller));
                host.Show();
            }
            // Each dialog is shown and disposed at once; the check is that none throws.
            Form[] dialogs = { new DataPathDialog(), new MappingEditorForm(new List<string> { "RELIANCE" }), new SymbolSelectionForm(null, DataProvider.ComboType2) };
            foreach (Form dialog in dialogs)
            {
                dialog.Show();
                dialog.Dispose();
            }
        }
        finally
        {
            MessageBus.Register(null);
        }
    }
}
