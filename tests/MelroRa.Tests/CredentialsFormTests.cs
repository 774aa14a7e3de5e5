/*
 * Drives the account page of SettingsDialog through two dialog lifetimes. The first fills both
 * user and password pairs and saves. The second is a new instance that must show the saved values,
 * so they have to come back through CredentialStore.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using static TestFields;

public class CredentialsFormTests
{
    /// <summary>
    /// The page is the first control of the first entry in the dialog's private tabs list, reached
    /// through TestFields.Field. A change to the tab order or to the page's place in its tab breaks
    /// this cast.
    /// </summary>
    private static CredentialsForm Page(SettingsDialog dialog)
    {
        return (CredentialsForm)Field<List<CommandTab>>(dialog, "tabs")[0].Controls[0];
    }

    /// <summary>
    /// The account page in the dialog that MainForm opens for it: saved accounts come back in the
    /// fields of the next dialog.
    /// </summary>
    [Fact]
    public void TheAccountPageSavesBothAccountsAndTheNextDialogShowsThem()
    {
        using (SettingsDialog dialog = new SettingsDialog(SettingsPage.YahooRelogin))
        {
            dialog.Show();
            CredentialsForm page = Page(dialog);
            Button save = Field<Button>(page, "saveButton");
            Field<TextBox>(page, "primaryUserTextBox").Text = "first";
            Field<TextBox>(page, "primaryPasswordTextBox").Text = "pw1";
            Field<TextBox>(page, "secondaryUserTextBox").Text = "second";
            Field<TextBox>(page, "secondaryPasswordTextBox").Text = "pw2";
            // Save is clicked while the dialog is shown, and the using block disposes the dialog
            // before the store is read.
            save.PerformClick();
        }
        // LoadAccount gives the primary account, and its Value is the primary password.
        Assert.Equal("pw1", CredentialStore.LoadAccount().Value());

        using (SettingsDialog dialog = new SettingsDialog(SettingsPage.YahooRelogin))
        {
            dialog.Show();
            CredentialsForm page = Page(dialog);
            Assert.Equal("first", Field<TextBox>(page, "primaryUserTextBox").Text);
            Assert.Equal("pw1", Field<TextBox>(page, "primaryPasswordTextBox").Text);
            Assert.Equal("second", Field<TextBox>(page, "secondaryUserTextBox").Text);
            Assert.Equal("pw2", Field<TextBox>(page, "secondaryPasswordTextBox").Text);
        }
    }
}
