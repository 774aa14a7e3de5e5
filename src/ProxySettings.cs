using System.Net;

/// <summary>
/// The web proxy the sessions go through; it is used only when an address is set.
/// </summary>
internal sealed class ProxySettings
{
    private readonly string address;

    public ProxySettings(string address)
    {
        this.address = address;
    }

    public bool IsEnabled() { return !string.IsNullOrEmpty(address); }

    public WebProxy CreateWebProxy() { return IsEnabled() ? new WebProxy(address) : null; }
}
