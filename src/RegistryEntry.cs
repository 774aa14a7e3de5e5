/// <summary>
/// One address in the usage registry and how often it was used.
/// </summary>
internal sealed class RegistryEntry
{
    private string exchangePath;
    private int openIssueCount;

    public RegistryEntry(string path, int count)
    {
        exchangePath = path;
        openIssueCount = count;
    }

    public RegistryEntry(string path) : this(path, 0)
    {
    }

    public string ExchangePath()
    {
        return exchangePath;
    }

    public int GetOpenIssueCount()
    {
        return openIssueCount;
    }

    public void OpenIssueCount(int count)
    {
        openIssueCount = count;
    }
}
