using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// QuoteClient's connection to the chart server. Outgoing values are written as BinaryWriter lays
/// them out: int32 and double little-endian, a string as its 7-bit encoded UTF-8 length followed by
/// the bytes. The server pushes key/value pairs, two such strings each, which a background reader
/// hands to the value callback.
/// </summary>
internal sealed class ProtocolChannel
{
    internal delegate void ValueCallback(string key, string value);

    /// <summary>
    /// The chart server runs on the same machine.
    /// </summary>
    internal static string DefaultHost = "127.0.0.1";
    internal static int DefaultPort = 36973;

    private Socket socket;
    private BinaryWriter writer;
    private BinaryReader reader;
    private EventHandler opened;
    private EventHandler closed;
    private Action<Exception> failed;
    private Action<string> traced;
    private ValueCallback valueReceived;
    private bool connected;

    /// <summary>
    /// Every handler may be null. opened and the reader start here; closed follows the reader's
    /// end, failed any read or write error, traced every Trace line.
    /// </summary>
    internal ProtocolChannel(Socket socket, EventHandler opened, EventHandler closed, Action<Exception> failed, Action<string> traced, ValueCallback valueReceived)
    {
        this.socket = socket;
        this.opened = opened;
        this.closed = closed;
        this.failed = failed;
        this.traced = traced;
        this.valueReceived = valueReceived;
        NetworkStream stream = new NetworkStream(socket, false);
        writer = new BinaryWriter(stream, Encoding.UTF8);
        reader = new BinaryReader(stream, Encoding.UTF8);
        connected = true;
        Thread thread = new Thread(new ThreadStart(ReadLoop));
        thread.IsBackground = true;
        thread.Start();
        if (opened != null)
            opened(this, EventArgs.Empty);
    }

    internal void Write(int value)
    {
        Send(delegate { writer.Write(value); });
    }

    internal void Write(double value)
    {
        Send(delegate { writer.Write(value); });
    }

    internal void Write(string value)
    {
        Send(delegate { writer.Write(value); });
    }

    /// <summary>
    /// A failed write marks the channel closed and is rethrown to the caller.
    /// </summary>
    private void Send(ThreadStart write)
    {
        try
        {
            lock (writer)
            {
                write();
                writer.Flush();
            }
        }
        catch (Exception ex)
        {
            connected = false;
            if (failed != null)
                failed(ex);
            throw;
        }
    }

    internal bool IsConnected()
    {
        return connected && socket.Connected;
    }

    internal void Close()
    {
        connected = false;
        try
        {
            socket.Shutdown(SocketShutdown.Both);
        }
        catch (SocketException)
        {
        }
        socket.Close();
    }

    internal void Trace(string text)
    {
        Diagnostics.Log(TraceCategory.Debug, text, new object[0]);
        if (traced != null)
            traced(text);
    }

    /// <summary>
    /// Runs until the server closes the connection or a read fails.
    /// </summary>
    private void ReadLoop()
    {
        try
        {
            while (true)
            {
                string key = reader.ReadString();
                string value = reader.ReadString();
                if (valueReceived != null)
                    valueReceived(key, value);
            }
        }
        catch (Exception ex)
        {
            if (connected && failed != null && !(ex is EndOfStreamException))
                failed(ex);
        }
        connected = false;
        if (closed != null)
            closed(this, EventArgs.Empty);
    }
}
