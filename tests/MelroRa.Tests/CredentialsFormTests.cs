using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class CredentialsFormTests
{
    /// <summary>
    /// Stands where SettingsDialog hosts the page: answers action 4 with the account states and
    /// records the verbs the page sends.
    /// </summary>
    private sealed class SettingsHost : ClientFormBase
    {
        public readonly List<int> Verbs = new List<int>();

        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            Verbs.Add(calledVerb);
            return calledVerb == 4 ? new List<AccountState> { AccountState.NEXT } : null;
        }
    }

    private static T Field<T>(object page, string name)
    {
        return (T)typeof(CredentialsForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
    }

    [Fact]
    public void SaveStoresBothAccountsThroughCredentialStoreAndReloadFillsThePage()
    {
        SettingsHost host = new SettingsHost();
        using (Form window = new Form())
        {
            CredentialsForm page = new CredentialsForm(host);
            window.Controls.Add(page);
            window.Show();
            Button save = Field<Button>(page, "saveButton");

            Field<TextBox>(page, "primaryUserTextBox").Text = "first";
            Field<TextBox>(page, "primaryPasswordTextBox").Text = "pw1";
            Field<TextBox>(page, "secondaryUserTextBox").Text = "second";
            Assert.False(save.Visible);
            Field<TextBox>(page, "secondaryPasswordTextBox").Text = "pw2";
            Assert.True(save.Visible);
            save.PerformClick();

            Assert.Equal("pw1", CredentialStore.LoadAccount().Value());
            Assert.Equal("second", CredentialStore.LoadBackupAccount().Key());
            Assert.Equal(new List<int> { 0 }, host.Verbs);

            CredentialsForm reloaded = new CredentialsForm(host);
            window.Controls.Add(reloaded);
            reloaded.Dispatch(UiLayer.UIInternal, 5, null, null);
            Assert.Equal("first", Field<TextBox>(reloaded, "primaryUserTextBox").Text);
            Assert.Equal("pw2", Field<TextBox>(reloaded, "secondaryPasswordTextBox").Text);
        }
    }
}
