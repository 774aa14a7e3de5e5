using System;
using System.Net.Sockets;
using System.Text;

namespace LordaTia
{
    /// <summary>
    /// Side connections to a feed server, next to QuoteFeedClient's feed socket. Each call opens its
    /// own connection, waits for the server's greeting, sends the command and its text separated by
    /// a NUL in ASCII, reads one reply of at most 1024 bytes and closes.
    /// </summary>
    internal static class TcpHandshakeClient
    {
        /// <summary>
        /// Tells the server the feed of a registration code is being recovered, so it can release
        /// the old session. state is object[]{category, registration code, FileLocation}; a null
        /// location does nothing. Runs on the thread pool, so it never throws.
        /// </summary>
        internal static void RunSession(object state)
        {
            object[] args = state as object[];
            try
            {
                string reply = Exchange(args[2] as FileLocation, args[0] as string, args[1] as string);
                Diagnostics.Log(TraceCategory.Info, "Feed recovery {0}: {1}", new object[] { args[0], reply });
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException("Feed recovery session failed", ex);
            }
        }

        /// <summary>
        /// args is object[]{command, message, FileLocation}. Returns the server's reply, or an empty
        /// text when the server cannot be reached.
        /// </summary>
        internal static string PerformLogin(object[] args)
        {
            try
            {
                return Exchange(args[2] as FileLocation, args[0] as string, args[1] as string);
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException("Feed login failed", ex);
                return string.Empty;
            }
        }

        private static string Exchange(FileLocation location, string command, string text)
        {
            if (location == null)
            {
                return string.Empty;
            }
            using (TcpClient client = new TcpClient())
            {
                client.Connect(location.FileName(), location.Line());
                client.Client.ReceiveTimeout = 10000;
                byte[] buffer = new byte[1024];
                client.Client.Receive(buffer);
                client.Client.Send(Encoding.ASCII.GetBytes(command + "\0" + text));
                int count = client.Client.Receive(buffer);
                return Encoding.UTF8.GetString(buffer, 0, count);
            }
        }
    }
}
