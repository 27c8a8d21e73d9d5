using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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

    /// <summary>
    /// A Telbetec G3 controller on a serial line: the master of a pseudo-terminal, whose slave (PortName) the gateway
    /// opens as its port. Each read frame (box code, address count - 1, 0x10, the addresses, CRC) is answered with the
    /// box code, count - 1, status 0, a word per address from Registers (0 for the others) and the CRC. Each write frame
    /// (box code, a length byte, 0x40, the address, the data words, CRC; it ends where its CRC checks) puts its words in
    /// Registers from that address on and is answered with the box code, the length byte, status 0 and the CRC.
    /// </summary>
    internal sealed class TelbetecDevice : IDisposable
    {
        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("__Internal")] private static extern void mono_dllmap_insert(IntPtr image, string dll, string func, string targetDll, string targetFunc);

        static TelbetecDevice()
        {
            // Mono's SerialPort.Open sets DTR and RTS (set_signal), which a pseudo-terminal lacks: Mono lets that pass
            // on the EINVAL of older kernels but fails on the ENOTTY of kernels since 4.13. In this process set_signal
            // answers as on those kernels (libc's abs of the descriptor, never -1); the port is Mono's otherwise.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "abs");
        }

        private readonly int _master = posix_openpt(0x902); // O_RDWR | O_NOCTTY | O_NONBLOCK
        private readonly ushort _boxCode;
        private readonly Thread _thread;
        private volatile bool _stopped;

        public TelbetecDevice(ushort boxCode)
        {
            _boxCode = boxCode;
            grantpt(_master);
            unlockpt(_master);
            PortName = Marshal.PtrToStringAnsi(ptsname(_master));
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public string PortName { get; }

        public ConcurrentDictionary<int, ushort> Registers { get; } = new ConcurrentDictionary<int, ushort>();

        private void Serve()
        {
            List<byte> frame = new List<byte>();
            byte[] buffer = new byte[512];
            while (!_stopped)
            {
                // Nothing to read, or the port closed (the gateway closes it after each exchange).
                int n = read(_master, buffer, (IntPtr)buffer.Length);
                if (n <= 0)
                {
                    Thread.Sleep(5);
                    continue;
                }
                for (int i = 0; i < n; i++)
                    frame.Add(buffer[i]);
                while (frame.Count > 3 && frame[3] == 0x40)
                {
                    int end = 10;
                    while (end <= frame.Count && Crc(frame.GetRange(0, end)) != 0)
                        end += 2;
                    if (end > frame.Count)
                        break;
                    int address = (frame[4] << 8) | frame[5];
                    for (int i = 6; i < end - 2; i += 2)
                        Registers[address + (i - 6) / 2] = (ushort)((frame[i] << 8) | frame[i + 1]);
                    List<byte> reply = new List<byte> { (byte)(_boxCode >> 8), (byte)_boxCode, frame[2], 0 };
                    ushort crc = Crc(reply);
                    reply.Add((byte)(crc >> 8));
                    reply.Add((byte)crc);
                    write(_master, reply.ToArray(), (IntPtr)reply.Count);
                    frame.RemoveRange(0, end);
                }
                while (frame.Count > 3 && frame[3] != 0x40 && frame.Count >= 6 + 2 * (frame[2] + 1))
                {
                    int count = frame[2] + 1;
                    List<byte> reply = new List<byte> { (byte)(_boxCode >> 8), (byte)_boxCode, frame[2], 0 };
                    for (int i = 0; i < count; i++)
                    {
                        Registers.TryGetValue((frame[4 + 2 * i] << 8) | frame[5 + 2 * i], out ushort value);
                        reply.Add((byte)(value >> 8));
                        reply.Add((byte)value);
                    }
                    ushort crc = Crc(reply);
                    reply.Add((byte)(crc >> 8));
                    reply.Add((byte)crc);
                    write(_master, reply.ToArray(), (IntPtr)reply.Count);
                    frame.RemoveRange(0, 6 + 2 * count);
                }
            }
        }

        /// <summary>The line's CRC: 16 bits, polynomial 0x8005, over the frame's words and a zero word, top bit first.</summary>
        private static ushort Crc(List<byte> bytes)
        {
            ushort crc = 0;
            for (int i = 0; i < bytes.Count + 2; i += 2)
            {
                int word = i < bytes.Count ? (bytes[i] << 8) | bytes[i + 1] : 0;
                for (int bit = 15; bit >= 0; bit--)
                {
                    bool top = (crc & 0x8000) != 0;
                    crc = (ushort)((crc << 1) | ((word >> bit) & 1));
                    if (top)
                        crc ^= 0x8005;
                }
            }
            return crc;
        }

        public void Dispose()
        {
            _stopped = true;
            _thread.Join();
            close(_master);
        }
    }
}
