/// <summary>
/// A user name and its password.
/// </summary>
internal sealed class Credentials
{
    private readonly string user;
    private readonly string password;

    public Credentials(string user, string password)
    {
        this.user = user;
        this.password = password;
    }

    public string Key() { return user; }
    public string Value() { return password; }
}
