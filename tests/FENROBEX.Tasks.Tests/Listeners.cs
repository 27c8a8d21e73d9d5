using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FENROBEX.Tasks.Tests
{
    /// <summary>A mail server on 127.0.0.1 that takes one message and gives its DATA text.</summary>
    internal sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Task<string> Message;

        public SmtpListener()
        {
            _listener.Start();
            Message = Task.Run(() => Receive());
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        private string Receive()
        {
            using (TcpClient client = _listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var data = new StringBuilder();
                writer.WriteLine("220 localhost");
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    string command = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line;
                    if (command == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        for (string text = reader.ReadLine(); text != "."; text = reader.ReadLine())
                        {
                            data.AppendLine(text);
                        }
                        writer.WriteLine("250 queued");
                    }
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                    {
                        writer.WriteLine(command == "EHLO" ? "250 localhost" : "250 OK");
                    }
                }
                return data.ToString();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
