/*
 * Fills in a RegistrationForm, clicks its download button and captures the HTTP request it posts
 * to a loopback listener. The listener reads headers up to the blank line, then reads a body of
 * Content-Length characters, answers 403 and returns both parts. The test checks the request line,
 * the Base64-decoded form body and the refusal text in the output label.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

public class RegistrationFormTests
{
    /// <summary>
    /// The router address the setting names points at this machine, where a listener takes one
    /// request and refuses it.
    /// </summary>
    private static Task<string[]> RefuseOneRequest(TcpListener listener)
    {
        return Task.Run(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StringBuilder request = new StringBuilder();
                int length = 0;
                string line;
                // ReadLine gives an empty string at the blank line that ends the headers, or null
                // at end of stream; either one ends the loop.
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    request.AppendLine(line);
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        // 15 is the length of "Content-Length:", so "Content-Length: 120" gives
                        // 120.
                        length = int.Parse(line.Substring(15).Trim());
                    }
                }
                char[] body = new char[length];
                // Read can return fewer characters than asked for, so this loops until the whole
                // body has been read.
                for (int read = 0; read < length;)
                {
                    read += reader.Read(body, read, length - read);
                }
                // The refusal goes out only after the full body has been read.
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(reply, 0, reply.Length);
                // Index 0 holds the request line and headers, index 1 the raw body.
                return new string[] { request.ToString(), new string(body) };
            }
        });
    }

    private static T Find<T>(Control form, string name) where T : Control
    {
        // Searches nested controls too and takes the first match; an absent name throws on the
        // index.
        return (T)form.Controls.Find(name, true)[0];
    }

    [Fact]
    public void SendPostsTheFieldsToTheRouterAddressAndShowsTheRefusal()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint to build
        // the URL.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // Started before the click, so the listener is already accepting when the form posts.
            Task<string[]> server = RefuseOneRequest(listener);
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            using (RegistrationForm form = new RegistrationForm("user@example.com", "node-7", DataProvider.Invalid, url))
            {
                form.Show();
                Find<ComboBox>(form, "cmbBrokerID").SelectedIndex = 1;
                Find<ComboBox>(form, "cmbLiveType").SelectedIndex = 0;
                Find<TextBox>(form, "txtTenantFilter").Text = "variant";
                Find<TextBox>(form, "txtTenantPass").Text = "pass";
                Find<TextBox>(form, "txtTenantUID").Text = "pass";
                Find<TextBox>(form, "txtTenantBroker").Text = "B1";
                Find<TextBox>(form, "txtTenantNodeIP").Text = "10.0.0.1";
                Find<CheckBox>(form, "chkSelect").Checked = true;

                Find<Button>(form, "btnDownload").PerformClick();

                // Waits up to ten seconds for the one request to arrive.
                Assert.True(server.Wait(10000));
                string[] parts = server.Result;
                Assert.StartsWith("POST /loader.aspx?cType=66&CheckDigit=", parts[0]);
                string body = Encoding.ASCII.GetString(Convert.FromBase64String(parts[1]));
                Assert.StartsWith("OP=TFileUpload&txtb=user@example.com&txtb2=node-7&EXGS=India-1&AssetGrp=Fyers&LIVEFEED=variant&BRID=BroadcastDepth5&", body);
                // The 403 reply yields the failure text with nothing after the dash.
                Assert.Equal("Operation Failed - ", Find<Label>(form, "txtOutput").Text);
            }
        }
        finally
        {
            listener.Stop();
        }
    }
}
