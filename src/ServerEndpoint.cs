/// <summary>
/// One entry of the symbol alias map: the source symbol (host), the symbol shown for it (port)
/// and a free label. All three are text.
/// </summary>
internal sealed class ServerEndpoint
{
    private string host;
    private string port;
    private string label;

    public ServerEndpoint()
    {
    }

    public ServerEndpoint(string host, string port, string label)
    {
        this.host = host;
        this.port = port;
        this.label = label;
    }

    public string GetHost()
    {
        return host;
    }

    public void SetHost(string value)
    {
        host = value;
    }

    public string GetPort()
    {
        return port;
    }

    public void SetPort(string value)
    {
        port = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }
}
