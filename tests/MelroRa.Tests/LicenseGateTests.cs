using Xunit;

public class LicenseGateTests
{
    private sealed class RegistrationController : ClientFormBase
    {
        private readonly bool enabled;

        public RegistrationController(bool enabled)
        {
            this.enabled = enabled;
        }

        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            if (layer != UiLayer.GetRegistrationInfo)
            {
                return null;
            }
            AccountInfo account = new AccountInfo();
            account.SetIsEnabled(enabled);
            return account;
        }
    }

    /// <summary>
    /// The backfill and quote refresh jobs run only while the registered window reports a valid
    /// licence; with no window, or one that reports none, they stay shut.
    /// </summary>
    [Fact]
    public void OpenOnlyWhileTheRegisteredWindowReportsAValidLicence()
    {
        try
        {
            MessageBus.Register(null);
            Assert.False(LicenseGate.IsActive());
            MessageBus.Register(new RegistrationController(false));
            Assert.False(LicenseGate.IsActive());
            MessageBus.Register(new RegistrationController(true));
            Assert.True(LicenseGate.IsActive());
        }
        finally
        {
            MessageBus.Register(null);
        }
    }
}
