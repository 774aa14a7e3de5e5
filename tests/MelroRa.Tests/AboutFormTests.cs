/*
 * Checks AboutForm against a main window that records what it is sent. The form fills its fields
 * from the AccountInfo it is given, a checkbox toggle reaches CredentialStore at once, and OK
 * closes with DialogResult.OK, stores the user id and sends a ConfigChange through MessageBus.
 */
using System;
using System.Windows.Forms;
using Xunit;
using static TestFields;

public class AboutFormTests
{
    /// <summary>
    /// Registered with MessageBus for the test. It keeps only the most recent layer it was
    /// dispatched and returns null.
    /// </summary>
    private sealed class MainWindow : ClientFormBase
    {
        public UiLayer LastLayer;

        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            LastLayer = layer;
            return null;
        }
    }

    [Fact]
    public void AboutShowsTheAccountItIsGivenAndOkSavesAndAnnouncesTheChange()
    {
        AccountInfo account = new AccountInfo();
        account.SetEmailAddress("user@example.com");
        account.SetAuthToken("token-7");
        account.SetLastChecked(new DateTime(2024, 5, 6));
        MainWindow main = new MainWindow();
        // The finally block registers null again, so this window is not left registered after the
        // test, whether or not the asserts pass.
        MessageBus.Register(main);
        try
        {
            using (AboutForm form = new AboutForm(account))
            {
                form.Show();
                Assert.Equal("user@example.com", Field<TextBox>(form, "emailTextBox").Text);
                Assert.Equal("token-7", Field<Label>(form, "tokenLabel").Text);
                CheckBox enabled = Field<CheckBox>(form, "enabledCheckBox");
                // Flipping the box works whatever state the store started in. The store is
                // compared right away, before OK is pressed.
                enabled.Checked = !enabled.Checked;
                Assert.Equal(enabled.Checked, CredentialStore.GetEnabled());

                Field<Button>(form, "okButton").PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(UiLayer.ConfigChange, main.LastLayer);
                Assert.Equal(Field<TextBox>(form, "userIdTextBox").Text, ConfigStore.GetUserId());
            }
        }
        finally
        {
            MessageBus.Register(null);
        }
    }
}
