using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;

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

    /// <summary>
    /// A unit on 127.0.0.1 taking the rpqz XML requests (POST /rpqz/xml), read with the PQZ protocol map the build
    /// puts in the development data folder: each record of a request is answered as the unit answers it and kept with
    /// its session ID.
    /// </summary>
    internal sealed class RpqzUnit : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly List<Tuple<Guid, FENROBEXRecordBase>> Requests = new List<Tuple<Guid, FENROBEXRecordBase>>();

        public RpqzUnit(Func<FENROBEXRecordBase, FENROBEXRecordBase> answer)
        {
            ProtocolMapping map;
            using (var file = File.OpenRead(Path.Combine(TaskHost.AddOnsFolder, "..", "Configurations", "ProtocolMapping", "PQZProtocolMapping.xml")))
            {
                map = PQZxmlReader.BuildProtocolMapping(file);
            }
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://" + Address + "/rpqz/");
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    try
                    {
                        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        var request = (FENROBEXRequest)PQZxmlReader.ReadMessage(body, map);
                        var response = new FENROBEXResponse(request.ID);
                        foreach (FENROBEXRecordBase record in request.GetRecords())
                        {
                            lock (Requests)
                            {
                                Requests.Add(Tuple.Create(request.SessionID, record));
                            }
                            response.AddRecord(answer(record));
                        }
                        byte[] reply = Encoding.UTF8.GetBytes(PQZxmlWriter.WriteMessage(response, true));
                        context.Response.ContentLength64 = reply.Length;
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                    }
                    catch (Exception)
                    {
                        context.Response.StatusCode = 400;
                    }
                    context.Response.Close();
                }
            });
        }

        public string Address { get; }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
