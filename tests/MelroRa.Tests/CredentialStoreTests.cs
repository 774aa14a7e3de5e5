/*
 * Runs CredentialStore against the real current-user registry key Software\MelroRa. One test saves
 * values, reads them back and checks two raw value names and their formats. The other deletes
 * values first to see what each load returns when nothing was saved.
 */
using System.Drawing;
using Microsoft.Win32;
using Xunit;

public class CredentialStoreTests
{
    [Fact]
    public void SettingsAreKeptInTheUsersRegistryKeyAndReadBack()
    {
        CredentialStore.SaveBounds(new Rectangle(10, 20, 300, 400));
        CredentialStore.SaveTextNine("/tmp/zenranix");
        CredentialStore.SaveToggleFive(true);
        CredentialStore.SaveAccount(new Credentials("user", "secret"));

        Assert.Equal(new Rectangle(10, 20, 300, 400), CredentialStore.LoadBounds());
        Assert.Equal("/tmp/zenranix", CredentialStore.LoadTextNine());
        Assert.True(CredentialStore.LoadToggleFive());
        Assert.Equal("secret", CredentialStore.LoadAccount().Value());
        // Bounds are stored as one comma-separated string in X,Y,Width,Height order: Rectangle(10,
        // 20, 300, 400) becomes "10,20,300,400".
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\MelroRa"))
        {
            Assert.Equal("/tmp/zenranix", key.GetValue("TextNine"));
            Assert.Equal("10,20,300,400", key.GetValue("Bounds"));
        }

        // Saving false afterwards shows the toggle value is overwritten, not merely present.
        CredentialStore.SaveToggleFive(false);
        Assert.False(CredentialStore.LoadToggleFive());
    }

    [Fact]
    public void ValuesNeverSavedReadAsEmptyAndAnUnsavedAccountAsNull()
    {
        // CreateSubKey opens the key or creates it, so the deletes also work on a fresh profile.
        // The false argument lets an already missing value pass without an exception.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MelroRa"))
        {
            key.DeleteValue("TextThirteen", false);
            key.DeleteValue("Bounds", false);
            key.DeleteValue("BackupAccountUser", false);
        }
        Assert.Equal(string.Empty, CredentialStore.LoadTextThirteen());
        Assert.Equal(Rectangle.Empty, CredentialStore.LoadBounds());
        // An unsaved account still loads as an object, since Key() is called on it, and its key is
        // null.
        Assert.Null(CredentialStore.LoadBackupAccount().Key());
    }
}
