using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FENROBEX.FTP;
using Xunit;

namespace FENROBEX.IO.Tests
{
    /// <summary>
    /// FTPClient.Download against a one-file passive-mode FTP server that the test runs on 127.0.0.1.
    /// </summary>
    public class FtpTests
    {
        private static readonly byte[] Content = Encoding.ASCII.GetBytes("PQZ file content from the device.");

        [Fact]
        public void DownloadResumesAPartlyDownloadedFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string partial = folder + "\\" + "log.pqz" + "_Downloading";
            File.WriteAllBytes(partial, Content.Take(10).ToArray());
            try
            {
                string restOffset = null;
                int port = ServeOnce(offset => restOffset = offset);

                int received = FTPClient.Download("user", "secret", "ftp://127.0.0.1:" + port + "/data/log.pqz", false, folder, true, false);

                Assert.Equal("10", restOffset);
                Assert.Equal(Content.Length - 10, received);
                Assert.Equal(Content, File.ReadAllBytes(partial));
            }
            finally
            {
                File.Delete(partial);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Serves one control connection: login, passive data connections, REST and RETR of Content
        /// from the REST offset on. Returns the control port.
        /// </summary>
        private static int ServeOnce(Action<string> onRest)
        {
            var control = new TcpListener(IPAddress.Loopback, 0);
            control.Start();
            Task.Run(() =>
            {
                using (var client = control.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    TcpListener data = null;
                    int offset = 0;
                    writer.WriteLine("220 ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Split(' ')[0].ToUpperInvariant(), arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                        switch (verb)
                        {
                            case "USER": writer.WriteLine("331 password"); break;
                            case "PASS": writer.WriteLine("230 logged in"); break;
                            case "PWD": writer.WriteLine("257 \"/\""); break;
                            case "CWD": writer.WriteLine("250 ok"); break;
                            case "TYPE": case "OPTS": writer.WriteLine("200 ok"); break;
                            case "REST": onRest(arg); offset = int.Parse(arg); writer.WriteLine("350 restarting"); break;
                            case "PASV":
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int p = ((IPEndPoint)data.LocalEndpoint).Port;
                                writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + (p >> 8) + "," + (p & 255) + ")");
                                break;
                            case "RETR":
                                writer.WriteLine("150 sending");
                                using (var transfer = data.AcceptTcpClient())
                                    transfer.GetStream().Write(Content, offset, Content.Length - offset);
                                data.Stop();
                                writer.WriteLine("226 done");
                                break;
                            case "QUIT": writer.WriteLine("221 bye"); return;
                            default: writer.WriteLine("502 not implemented"); break;
                        }
                    }
                }
            }).ContinueWith(t => control.Stop());
            return ((IPEndPoint)control.LocalEndpoint).Port;
        }
    }
}
