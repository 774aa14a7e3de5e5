/// <summary>
/// Whether the licence lets the data jobs run. The answer comes from the registered main window,
/// through the registration info it gives on the message bus (enabled only while its licence
/// check says Valid); with no window registered, or no answer, the jobs do not run.
/// </summary>
internal static class LicenseGate
{
    public static bool IsActive()
    {
        AccountInfo account = MessageBus.Dispatch(UiLayer.GetRegistrationInfo, -1, null, null) as AccountInfo;
        return account != null && account.GetIsEnabled();
    }
}
