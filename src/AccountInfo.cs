/*
 * Holds the user's registration details in private fields behind Get/Set method pairs; each setter
 * stores its value as given, with no checks, so a null or negative value comes back unchanged from
 * its getter.
 */
using System;

/// <summary>
/// What the main window knows of the user's registration; it answers GetRegistrationInfo with one.
/// </summary>
internal sealed class AccountInfo
{
    private string emailAddress;
    private DataProvider provider;
    private string displayName;
    private string authToken;
    /// <summary>
    /// Until SetLastChecked runs, this is DateTime.MinValue, the default of a DateTime field.
    /// </summary>
    private DateTime lastChecked;
    private bool isEnabled;
    /// <summary>
    /// Starts at 0, and nothing here bounds or increments it, so callers own the counting.
    /// </summary>
    private int retryCount;

    public string GetEmailAddress() { return emailAddress; }
    public void SetEmailAddress(string value) { emailAddress = value; }
    public DataProvider GetProvider() { return provider; }
    public void SetProvider(DataProvider value) { provider = value; }
    public string GetDisplayName() { return displayName; }
    public void SetDisplayName(string value) { displayName = value; }
    public string GetAuthToken() { return authToken; }
    public void SetAuthToken(string value) { authToken = value; }
    public DateTime GetLastChecked() { return lastChecked; }
    public void SetLastChecked(DateTime value) { lastChecked = value; }
    public bool GetIsEnabled() { return isEnabled; }
    public void SetIsEnabled(bool value) { isEnabled = value; }
    public int GetRetryCount() { return retryCount; }
    public void SetRetryCount(int value) { retryCount = value; }
}
