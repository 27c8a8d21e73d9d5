using System;
using System.Collections.Generic;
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
    /// FTPClient.Download and Upload against a one-file passive-mode FTP server that the test runs on 127.0.0.1.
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
                int port = Serve(offset => restOffset = offset, null, "226 done");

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

        [Fact]
        public void AnUploadRetriedAfterAFailedTransferSendsTheWholeFile()
        {
            var stored = new List<byte[]>();
            // The first transfer is refused after its data arrived; the next one is taken.
            int port = Serve(null, stored, "451 local error", "226 done");

            FTPClient.Upload("user", "secret", "ftp://127.0.0.1:" + port, "", "log.pqz", new MemoryStream(Content), false, true, false);

            lock (stored)
            {
                Assert.Equal(2, stored.Count);
                Assert.Equal(Content, stored[1]);
            }
        }

        /// <summary>
        /// Serves one control connection per transfer reply: login, passive data connections, REST and RETR of
        /// Content from the REST offset on, STOR whose bytes are added to stored and answered with the reply.
        /// Returns the control port.
        /// </summary>
        private static int Serve(Action<string> onRest, List<byte[]> stored, params string[] transferReplies)
        {
            var control = new TcpListener(IPAddress.Loopback, 0);
            control.Start();
            Task.Run(() =>
            {
                foreach (string transferReply in transferReplies)
                using (var client = control.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    TcpListener data = null;
                    int offset = 0;
                    writer.WriteLine("220 ready");
                    string line;
                    bool open = true;
                    while (open && (line = reader.ReadLine()) != null)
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
                                writer.WriteLine(transferReply);
                                break;
                            case "STOR":
                                writer.WriteLine("150 receiving");
                                var received = new MemoryStream();
                                using (var transfer = data.AcceptTcpClient())
                                    transfer.GetStream().CopyTo(received);
                                data.Stop();
                                lock (stored)
                                    stored.Add(received.ToArray());
                                writer.WriteLine(transferReply);
                                break;
                            case "QUIT": writer.WriteLine("221 bye"); open = false; break;
                            default: writer.WriteLine("502 not implemented"); break;
                        }
                    }
                }
            }).ContinueWith(t => control.Stop());
            return ((IPEndPoint)control.LocalEndpoint).Port;
        }
    }
}
