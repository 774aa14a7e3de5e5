// Stands in for the NinjaTrader automated-trading server, speaking ProtocolChannel's framing
// (BinaryWriter layout: int32, double, length-prefixed UTF-8 string). On connect it pushes the
// key QuoteClient waits for with the value "True", as a key string and a value string. It then
// reads messages, each an int32 type followed by:
//   0  one string: the thirteen command fields joined by the client's separator
//   1  int sub-op (0 add, 1 update, 2 insert), string symbol, double price, int size, string tag
//   3  int code
//   4  string symbol, int 1 (enable) or 0 (disable)
// and reports each as one text line. An unknown type closes the connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NinjaTraderServer
{
    public sealed class ChartServer
    {
        private readonly TcpListener listener;
        private readonly List<string> lines = new List<string>();
        private volatile bool stopped;

        /// <summary>Raised for every message, with its text line.</summary>
        public event Action<string> Received;

        /// <summary>port 0 picks a free port.</summary>
        public ChartServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>The text lines of all messages received so far.</summary>
        public List<string> Lines()
        {
            lock (lines)
            {
                return new List<string>(lines);
            }
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
                BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
                try
                {
                    writer.Write(StringResources.DecodeString(-1158584667));
                    writer.Write(true.ToString(CultureInfo.InvariantCulture));
                    writer.Flush();
                    while (!stopped)
                    {
                        string line;
                        int type = reader.ReadInt32();
                        switch (type)
                        {
                            case 0:
                                line = "command " + reader.ReadString();
                                break;
                            case 1:
                                int subOp = reader.ReadInt32();
                                string symbol = reader.ReadString();
                                double price = reader.ReadDouble();
                                int size = reader.ReadInt32();
                                string tag = reader.ReadString();
                                line = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4}", subOp == 0 ? "add" : subOp == 1 ? "update" : "insert", symbol, price, size, tag);
                                break;
                            case 3:
                                line = "code " + reader.ReadInt32();
                                break;
                            case 4:
                                string name = reader.ReadString();
                                line = (reader.ReadInt32() == 1 ? "enable " : "disable ") + name;
                                break;
                            default:
                                Report("unknown message type " + type + "; connection closed");
                                return;
                        }
                        Report(line);
                    }
                }
                catch (EndOfStreamException)
                {
                }
                catch (IOException)
                {
                }
            }
        }

        private void Report(string line)
        {
            lock (lines)
            {
                lines.Add(line);
            }
            Action<string> handler = Received;
            if (handler != null)
            {
                handler(line);
            }
        }
    }
}
