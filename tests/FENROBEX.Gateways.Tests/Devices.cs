using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// A device on 127.0.0.1: accepts connections until disposed and answers each with Serve.
    /// </summary>
    internal abstract class TcpDevice : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        protected TcpDevice()
        {
            _listener.Start();
            Task.Run(Accept);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() =>
                {
                    using (client)
                    {
                        try
                        {
                            Serve(client.GetStream());
                        }
                        catch (IOException)
                        {
                        }
                    }
                });
            }
        }

        protected abstract void Serve(NetworkStream stream);

        protected static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("closed");
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    /// <summary>
    /// A Modbus TCP device: reads of holding (3) and input (4) registers answer the registers' values (0 for the others).
    /// </summary>
    internal sealed class ModbusDevice : TcpDevice
    {
        public Dictionary<int, ushort> Registers { get; } = new Dictionary<int, ushort>();

        /// <summary>A float in two registers, high word first.</summary>
        public void SetFloat(int address, float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Registers[address] = (ushort)((bytes[3] << 8) | bytes[2]);
            Registers[address + 1] = (ushort)((bytes[1] << 8) | bytes[0]);
        }

        protected override void Serve(NetworkStream stream)
        {
            while (true)
            {
                byte[] header = Read(stream, 7);
                byte[] pdu = Read(stream, ((header[4] << 8) | header[5]) - 1);
                int start = (pdu[1] << 8) | pdu[2];
                int count = (pdu[3] << 8) | pdu[4];
                byte[] reply = new byte[9 + 2 * count];
                Array.Copy(header, reply, 4);
                reply[4] = (byte)((3 + 2 * count) >> 8);
                reply[5] = (byte)(3 + 2 * count);
                reply[6] = header[6];
                reply[7] = pdu[0];
                reply[8] = (byte)(2 * count);
                for (int i = 0; i < count; i++)
                {
                    Registers.TryGetValue(start + i, out ushort value);
                    reply[9 + 2 * i] = (byte)(value >> 8);
                    reply[10 + 2 * i] = (byte)value;
                }
                stream.Write(reply, 0, reply.Length);
            }
        }
    }

    /// <summary>
    /// An HTTP device on 127.0.0.1: each GET is answered with the page its path (and query) gives.
    /// </summary>
    internal sealed class HttpDevice : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public HttpDevice(Func<string, string> page)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Requests.Add(context.Request.Url.PathAndQuery);
                    string content = page(context.Request.Url.PathAndQuery);
                    context.Response.StatusCode = content == null ? 404 : 200;
                    byte[] body = Encoding.UTF8.GetBytes(content ?? string.Empty);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public int Port { get; }

        public string Address => "127.0.0.1:" + Port;

        public ConcurrentBag<string> Requests { get; } = new ConcurrentBag<string>();

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
