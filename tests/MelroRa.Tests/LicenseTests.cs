/*
 * Checks that LicenseManager refuses a licence: the startup check on this machine ends Invalid
 * with no licence id, a past expiry and the Invalid package, and ValidateLicenseData refuses
 * replies signed with zero bytes or with unfitting fields.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class LicenseTests
{
    [Fact]
    public void TheStartupCheckIsRefusedWithAnExpiryAlreadyPast()
    {
        string licenseId, clientName, centerName;
        DateTime expiry;
        DataProvider package;
        int minutes;

        // Every detail comes back through out parameters alongside the result.
        ValidationResult result = LicenseManager.CheckLicense(out licenseId, out expiry, out clientName, out centerName, out package, out minutes);

        Assert.Equal(ValidationResult.Invalid, result);
        Assert.Null(licenseId);
        Assert.True(expiry < DateTime.Now);
        Assert.Equal(DataProvider.Invalid, package);
        // With no reply and no stored copy, the client name falls back to the local licence id.
        Assert.False(string.IsNullOrEmpty(clientName));
        Assert.Equal(clientName, centerName);
    }

    [Fact]
    public void AReplyThatFailsItsSignatureOrItsFieldsEndsInvalid()
    {
        string licenseId, clientName, centerName;
        DateTime expiry;
        DataProvider package;
        string publicKey;
        // The public half of a fresh 1024-bit key, as XML, ASCII-encoded and then Base64, is the
        // key form the method takes.
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
        {
            publicKey = Convert.ToBase64String(Encoding.ASCII.GetBytes(rsa.ToXmlString(false)));
        }
        // 128 zero bytes match the 1024-bit key's signature length, so only the content fails.
        string signature = Convert.ToBase64String(new byte[128]);

        // Four fields with true, three fields with false, and a reply naming another machine with
        // false must each end Invalid.
        Assert.Equal(ValidationResult.Invalid, LicenseManager.ValidateLicenseData(out licenseId, out expiry, out clientName, out centerName, out package,
            "client;2099/1/1;app;1", signature, publicKey, true));
        Assert.Equal(ValidationResult.Invalid, LicenseManager.ValidateLicenseData(out licenseId, out expiry, out clientName, out centerName, out package,
            "client;2099/1/1;app", signature, publicKey, false));
        Assert.Equal(ValidationResult.Invalid, LicenseManager.ValidateLicenseData(out licenseId, out expiry, out clientName, out centerName, out package,
            "another-machine;2099/1/1;app;1", signature, publicKey, false));
        // After the last refusal the out values hold the Yahoo package and a past expiry, not the
        // 2099 date written in the reply.
        Assert.Equal(DataProvider.Yahoo, package);
        Assert.True(expiry < DateTime.Now);
    }
}
