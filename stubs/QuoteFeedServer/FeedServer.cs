// Stands in for the live quote feed server that LordaTia.QuoteFeedClient and its
// TcpHandshakeClient side connections talk to. Listens on 127.0.0.1 only.
//
// Feed connection: the server sends a Base64 greeting (a random challenge, encrypted with the key
// material below), the client answers "code|SYM1|SYM2|version" NUL decrypted-challenge in ASCII,
// the server replies "OK", or "<REGERROR>..." and closes, then streams tick records:
// [size = 33 + label length][ASCII label][Int64 ticks][six float32: open, high, low, close,
// volume for that timestamp, sixth], little-endian, one batch per write. A record labelled
// LOGIN_ACK is a heartbeat.
// Side connection: after the greeting the client sends "command" NUL "text" and gets one reply.
// AUTORECOVER carries a new login message and changes the symbols of that code's sessions; any
// other command carries a registration code whose sessions are closed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace QuoteFeedServer
{
    public sealed class FeedServer
    {
        // The key material QuoteFeedClient.ConnectToFeed decrypts the greeting with.
        private const string PassPhrase = "<REGISTRATION>";
        private const string Salt = "</REGISTRATION>";
        private const string HashName = "SHA1";
        private const int Iterations = 2;
        private const string InitVector = "@1B2c3D4e5F6g7H8";
        private const int KeySize = 256;

        private sealed class Session
        {
            public string Code;
            public List<string> Symbols;
            public Socket Socket;
            public DateTime ReadyAt;
            public DateTime LastSent;
        }

        private readonly TcpListener listener;
        private readonly bool ticking;
        private readonly List<Session> sessions = new List<Session>();
        private readonly Dictionary<string, float> prices = new Dictionary<string, float>();
        private readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
        private readonly Random random = new Random();
        private DateTime lastTickTime;
        private volatile bool stopped;

        /// <summary>Receives one line per login, command and closed session.</summary>
        public Action<string> Log;

        /// <summary>
        /// port 0 picks a free port. With ticking set, every session gets a tick for each of its
        /// symbols every second; otherwise only heartbeats and what Broadcast sends.
        /// </summary>
        public FeedServer(int port, bool ticking)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.ticking = ticking;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            StartThread(AcceptLoop);
            StartThread(TickLoop);
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    session.Socket.Close();
                }
                sessions.Clear();
            }
        }

        /// <summary>
        /// Waits until a feed session is ready for ticks and returns its symbols, or null on timeout.
        /// </summary>
        public List<string> WaitForSession(int timeoutMilliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.Now < end)
            {
                lock (sessions)
                {
                    foreach (Session session in sessions)
                    {
                        if (DateTime.Now >= session.ReadyAt)
                        {
                            return new List<string>(session.Symbols);
                        }
                    }
                }
                Thread.Sleep(50);
            }
            return null;
        }

        /// <summary>
        /// Sends one batch of records, in one write, to every ready session.
        /// </summary>
        public void Broadcast(byte[] batch)
        {
            lock (sessions)
            {
                foreach (Session session in sessions.ToArray())
                {
                    if (DateTime.Now >= session.ReadyAt)
                    {
                        Send(session, batch);
                    }
                }
            }
        }

        /// <summary>
        /// One tick record in the feed's binary layout.
        /// </summary>
        public static byte[] EncodeTick(string label, DateTime time, float open, float high, float low, float close, float volume, float sixth)
        {
            byte[] text = Encoding.ASCII.GetBytes(label);
            byte[] record = new byte[33 + text.Length];
            record[0] = (byte)record.Length;
            text.CopyTo(record, 1);
            int offset = 1 + text.Length;
            BitConverter.GetBytes(time.Ticks).CopyTo(record, offset);
            offset += 8;
            foreach (float value in new float[] { open, high, low, close, volume, sixth })
            {
                BitConverter.GetBytes(value).CopyTo(record, offset);
                offset += 4;
            }
            return record;
        }

        /// <summary>
        /// The feed's clock: Indian wall-clock time.
        /// </summary>
        public static DateTime MarketNow()
        {
            return DateTime.UtcNow.AddMinutes(330);
        }

        private static void StartThread(ThreadStart loop)
        {
            Thread thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Handle((Socket)state), socket);
            }
        }

        private void Handle(Socket socket)
        {
            try
            {
                socket.ReceiveTimeout = 10000;
                string challenge = Guid.NewGuid().ToString("N");
                socket.Send(Encoding.UTF8.GetBytes(Encrypt(challenge)));
                byte[] buffer = new byte[1024];
                int count = socket.Receive(buffer);
                string[] parts = Encoding.ASCII.GetString(buffer, 0, count).Split('\0');
                if (parts[0].IndexOf('|') >= 0)
                {
                    Login(socket, parts, challenge);
                }
                else
                {
                    string reply = Command(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
                    socket.Send(Encoding.UTF8.GetBytes(reply));
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                Write("connection dropped: " + ex.Message);
                socket.Close();
            }
        }

        /// <summary>
        /// A login needs the decrypted challenge and a 16-character registration code.
        /// </summary>
        private void Login(Socket socket, string[] parts, string challenge)
        {
            string[] fields = parts[0].Split('|');
            string code = fields[0];
            if (parts.Length < 2 || parts[1] != challenge || code.Trim().Length != 16)
            {
                Write("login refused: " + parts[0]);
                socket.Send(Encoding.UTF8.GetBytes("<REGERROR>Login refused"));
                socket.Close();
                return;
            }
            Session session = new Session();
            session.Code = code;
            session.Symbols = SymbolsOf(fields);
            session.Socket = socket;
            // The client reads the reply with one receive, so ticks wait a moment after it.
            session.ReadyAt = DateTime.Now.AddMilliseconds(300);
            session.LastSent = DateTime.Now;
            socket.Send(Encoding.UTF8.GetBytes("OK"));
            lock (sessions)
            {
                sessions.Add(session);
            }
            Write("login " + code + ": " + string.Join(",", session.Symbols.ToArray()));
        }

        /// <summary>
        /// The symbols between the code and the version of "code|SYM1|SYM2|version".
        /// </summary>
        private static List<string> SymbolsOf(string[] fields)
        {
            List<string> symbols = new List<string>();
            for (int i = 1; i < fields.Length - 1; i++)
            {
                if (fields[i].Length > 0)
                {
                    symbols.Add(fields[i]);
                }
            }
            return symbols;
        }

        private string Command(string command, string text)
        {
            Write(command + ": " + text);
            if (command == "AUTORECOVER")
            {
                string[] fields = text.Split('|');
                int changed = 0;
                lock (sessions)
                {
                    foreach (Session session in sessions)
                    {
                        if (session.Code == fields[0])
                        {
                            session.Symbols = SymbolsOf(fields);
                            changed++;
                        }
                    }
                }
                return changed > 0 ? "OK" : "<REGERROR>No session";
            }
            lock (sessions)
            {
                foreach (Session session in sessions.ToArray())
                {
                    if (session.Code == text)
                    {
                        session.Socket.Close();
                        sessions.Remove(session);
                    }
                }
            }
            return "OK";
        }

        /// <summary>
        /// Every second: ticks when ticking, otherwise a heartbeat to sessions quiet for 3 seconds,
        /// well inside the client's 10-second receive timeout.
        /// </summary>
        private void TickLoop()
        {
            while (!stopped)
            {
                Thread.Sleep(1000);
                lock (sessions)
                {
                    foreach (Session session in sessions.ToArray())
                    {
                        if (DateTime.Now < session.ReadyAt)
                        {
                            continue;
                        }
                        if (ticking && session.Symbols.Count > 0)
                        {
                            Send(session, NextTicks(session.Symbols));
                        }
                        else if ((DateTime.Now - session.LastSent).TotalSeconds >= 3)
                        {
                            Send(session, EncodeTick("LOGIN_ACK", MarketNow(), 0f, 0f, 0f, 0f, 0f, 0f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A random walk from 100 per symbol; the volume adds up within one second.
        /// </summary>
        private byte[] NextTicks(List<string> symbols)
        {
            DateTime now = MarketNow();
            now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond);
            List<byte> batch = new List<byte>();
            foreach (string symbol in symbols)
            {
                float price;
                if (!prices.TryGetValue(symbol, out price))
                {
                    price = 100f;
                }
                price = (float)Math.Round(Math.Max(1.0, price + (random.NextDouble() - 0.5)), 2);
                prices[symbol] = price;
                float volume;
                if (!volumes.TryGetValue(symbol, out volume) || now != lastTickTime)
                {
                    volume = 0f;
                }
                volume += random.Next(1, 50) * 10;
                volumes[symbol] = volume;
                batch.AddRange(EncodeTick(symbol, now, price, price + 0.5f, price - 0.5f, price, volume, 0f));
            }
            lastTickTime = now;
            return batch.ToArray();
        }

        private void Send(Session session, byte[] data)
        {
            try
            {
                session.Socket.Send(data);
                session.LastSent = DateTime.Now;
            }
            catch (Exception)
            {
                Write("session closed: " + session.Code);
                session.Socket.Close();
                sessions.Remove(session);
            }
        }

        private static string Encrypt(string text)
        {
            PasswordDeriveBytes password = new PasswordDeriveBytes(PassPhrase, Encoding.ASCII.GetBytes(Salt), HashName, Iterations);
            byte[] key = password.GetBytes(KeySize / 8);
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.Mode = CipherMode.CBC;
            using (ICryptoTransform encryptor = cipher.CreateEncryptor(key, Encoding.ASCII.GetBytes(InitVector)))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private void Write(string line)
        {
            Action<string> log = Log;
            if (log != null)
            {
                log(line);
            }
        }
    }
}
