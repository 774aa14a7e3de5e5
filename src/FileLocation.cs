using System.Xml;

/// <summary>
/// Where a feed server listens: host and port, and optionally a second (backup) host and port that
/// is tried next. Kept as text "host,port[,backupHost,backupPort]".
/// </summary>
internal sealed class FileLocation
{
    private string host;
    private int port;
    private string backupHost;
    private int backupPort;

    internal FileLocation(string host, int port, string backupHost, int backupPort)
    {
        this.host = host;
        this.port = port;
        this.backupHost = backupHost;
        this.backupPort = backupPort;
    }

    /// <summary>
    /// Reads "host,port" or "host,port,backupHost,backupPort". Returns null for anything else,
    /// including a missing host or a port that is not a number from 1 to 65535.
    /// </summary>
    internal static FileLocation Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        string[] parts = text.Split(',');
        if (parts.Length != 2 && parts.Length != 4)
        {
            return null;
        }
        int port;
        int secondPort = 0;
        string secondHost = null;
        if (parts[0].Trim().Length == 0 || !TryParsePort(parts[1], out port))
        {
            return null;
        }
        if (parts.Length == 4)
        {
            secondHost = parts[2].Trim();
            if (secondHost.Length == 0 || !TryParsePort(parts[3], out secondPort))
            {
                return null;
            }
        }
        return new FileLocation(parts[0].Trim(), port, secondHost, secondPort);
    }

    /// <summary>
    /// The location written as the node's text, or null when there is no node or it cannot be read.
    /// </summary>
    internal static FileLocation FromXmlNode(XmlNode node)
    {
        if (node == null)
        {
            return null;
        }
        return Parse(node.InnerText);
    }

    private static bool TryParsePort(string text, out int port)
    {
        return int.TryParse(text.Trim(), out port) && port > 0 && port <= 65535;
    }

    /// <summary>The host.</summary>
    internal string FileName()
    {
        return host;
    }

    /// <summary>The port.</summary>
    internal int Line()
    {
        return port;
    }

    /// <summary>The backup host, or null.</summary>
    internal string ZeroBasedLine()
    {
        return backupHost;
    }

    /// <summary>The backup port, 0 when there is no backup.</summary>
    internal int Column()
    {
        return backupPort;
    }

    /// <summary>"host:port", for messages.</summary>
    internal string Label()
    {
        return host + ":" + port;
    }

    /// <summary>
    /// The backup host and port as a location of its own, or null when there is none.
    /// </summary>
    internal FileLocation NestedLocation()
    {
        if (string.IsNullOrEmpty(backupHost))
        {
            return null;
        }
        return new FileLocation(backupHost, backupPort, null, 0);
    }
}
