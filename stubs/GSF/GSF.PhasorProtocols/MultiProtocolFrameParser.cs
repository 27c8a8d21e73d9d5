// Stand-in for GSF.PhasorProtocols' MultiProtocolFrameParser (Grid Solutions Framework; no registry serves it):
// a client of one IEEE C37.118 device over TCP. Start connects to the connection string's "server=host:port" and
// reads the frames the device sends, raising one event per frame; with AutoStartDataParsingSequence it asks for
// configuration frame 2 when it has none and then turns real-time data on. UDP, serial and file transports are not
// rebuilt: starting on one of them raises ConnectionException with a NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GSF.Communication;

namespace GSF.PhasorProtocols
{
    public class MultiProtocolFrameParser : IDisposable
    {
        private readonly object _connectionLock = new object();
        private string _connectionString;
        private TcpClient _client;
        private NetworkStream _stream;
        private Thread _receiver;
        private bool _awaitingConfigurationFrame;

        public MultiProtocolFrameParser()
        {
            TransportProtocol = TransportProtocol.Tcp;
            CheckSumValidationFrameTypes = CheckSumValidationFrameTypes.AllFrames;
            TrustHeaderLength = true;
            Name = "C37.118";
        }

        #region [ Events ]

        public event EventHandler<EventArgs<IConfigurationFrame>> ReceivedConfigurationFrame;
        public event EventHandler<EventArgs<IDataFrame>> ReceivedDataFrame;
        public event EventHandler<EventArgs<IHeaderFrame>> ReceivedHeaderFrame;
        public event EventHandler<EventArgs<ICommandFrame>> ReceivedCommandFrame;
        public event EventHandler<EventArgs<IChannelFrame>> ReceivedUndeterminedFrame;
        public event EventHandler<EventArgs<FundamentalFrameType, byte[], int, int>> ReceivedFrameBufferImage;
        // Declared for the PDC wrappers that forward them; this stand-in never raises them.
        public event EventHandler<EventArgs<FundamentalFrameType, int>> ReceivedFrameImage;
        public event EventHandler BufferParsed;
        public event EventHandler<EventArgs<Exception>> ParsingException;
        public event EventHandler ConnectionAttempt;
        public event EventHandler<EventArgs<Exception, int>> ConnectionException;
        public event EventHandler ConnectionEstablished;
        public event EventHandler ConnectionTerminated;
        public event EventHandler ServerStarted;
        public event EventHandler ServerStopped;

        #endregion

        #region [ Properties ]

        /// <summary>
        /// "key=value; ..." settings: server (host:port), transportProtocol, accessID (the device's IDCODE), phasorProtocol.
        /// </summary>
        public string ConnectionString
        {
            get => _connectionString;
            set
            {
                _connectionString = value;
                Dictionary<string, string> settings = value.ParseKeyValuePairs();
                if (settings.TryGetValue("transportProtocol", out string protocol) && Enum.TryParse(protocol, true, out TransportProtocol transport))
                    TransportProtocol = transport;
                if (settings.TryGetValue("accessID", out string accessID) && ushort.TryParse(accessID, out ushort deviceID))
                    DeviceID = deviceID;
                if (settings.TryGetValue("isListener", out string isListener))
                    ConnectionIsListener = isListener.ParseBoolean();
            }
        }

        public TransportProtocol TransportProtocol { get; set; }

        public ushort DeviceID { get; set; }

        public double DefinedFrameRate { get; set; }

        public bool SkipDisableRealTimeData { get; set; }

        public bool AutoRepeatCapturedPlayback { get; set; }

        public bool AutoStartDataParsingSequence { get; set; }

        public int QueuedBuffers => 0;

        public int QueuedOutputs => 0;

        public int RedundantFramesPerPacket => 0;

        public IConfigurationFrame ConfigurationFrame { get; set; }

        public IConnectionParameters ConnectionParameters { get; set; }

        public CheckSumValidationFrameTypes CheckSumValidationFrameTypes { get; set; }

        public bool TrustHeaderLength { get; set; }

        public bool Enabled { get; set; }

        public string Name { get; }

        public string Status => IsConnected ? "Connected to " + ConnectionInfo : "Not connected";

        public Ticks ConnectionTime { get; private set; }

        public bool ConnectionIsListener { get; private set; }

        public bool ConnectionIsMulticast => false;

        public bool IsConnected { get; private set; }

        public string ConnectionInfo => Server;

        private string Server
        {
            get
            {
                string server = null;
                _connectionString?.ParseKeyValuePairs().TryGetValue("server", out server);
                return server;
            }
        }

        #endregion

        #region [ Methods ]

        public void Start()
        {
            Stop();
            Enabled = true;
            _awaitingConfigurationFrame = ConfigurationFrame == null;
            _receiver = new Thread(Connect) { IsBackground = true, Name = "C37.118 " + Server };
            _receiver.Start();
        }

        public void Stop()
        {
            bool wasConnected;
            lock (_connectionLock)
            {
                Enabled = false;
                wasConnected = IsConnected;
                IsConnected = false;
                _stream?.Dispose();
                _client?.Close();
                _stream = null;
                _client = null;
            }
            if (wasConnected)
                ConnectionTerminated?.Invoke(this, EventArgs.Empty);
        }

        public void SendDeviceCommand(DeviceCommand command)
        {
            SendRawDeviceCommand((ushort)command);
        }

        public void SendRawDeviceCommand(ushort command)
        {
            byte[] frame = IEEEC37_118.BuildCommandFrame(DeviceID, command);
            Write(frame, 0, frame.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            lock (_connectionLock)
            {
                _stream?.Write(buffer, offset, count);
            }
        }

        private void Connect()
        {
            try
            {
                if (TransportProtocol != TransportProtocol.Tcp)
                    throw new NotSupportedException(TransportProtocol + " transport is not available here; only TCP is.");
                string server = Server ?? throw new ArgumentException("The connection string names no server.");
                int separator = server.LastIndexOf(':');
                string host = server.Substring(0, separator);
                int port = int.Parse(server.Substring(separator + 1));
                ConnectionAttempt?.Invoke(this, EventArgs.Empty);
                TcpClient client = new TcpClient();
                client.Connect(host, port);
                lock (_connectionLock)
                {
                    if (!Enabled)
                    {
                        client.Close();
                        return;
                    }
                    _client = client;
                    _stream = client.GetStream();
                    IsConnected = true;
                    ConnectionTime = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                Enabled = false;
                ConnectionException?.Invoke(this, new EventArgs<Exception, int>(ex, 1));
                return;
            }
            ConnectionEstablished?.Invoke(this, EventArgs.Empty);
            if (AutoStartDataParsingSequence)
            {
                if (!SkipDisableRealTimeData)
                    SendDeviceCommand(DeviceCommand.DisableRealTimeData);
                SendDeviceCommand(_awaitingConfigurationFrame ? DeviceCommand.SendConfigurationFrame2 : DeviceCommand.EnableRealTimeData);
            }
            Receive();
        }

        private void Receive()
        {
            byte[] buffer = new byte[65536];
            int length = 0;
            NetworkStream stream = _stream;
            try
            {
                while (Enabled && stream != null)
                {
                    int read = stream.Read(buffer, length, buffer.Length - length);
                    if (read == 0)
                        break;
                    length += read;
                    int parsed = ParseFrames(buffer, length);
                    Buffer.BlockCopy(buffer, parsed, buffer, 0, length - parsed);
                    length -= parsed;
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            // Only the connection that ended is stopped: after a Stop and Start the parser's new connection is not this one.
            if (Enabled && _stream == stream)
                Stop();
        }

        /// <summary>
        /// Reads the whole frames at the start of the buffer and tells how many bytes they took; bytes before a sync
        /// byte are skipped.
        /// </summary>
        private int ParseFrames(byte[] buffer, int length)
        {
            int offset = 0;
            while (true)
            {
                while (offset < length && buffer[offset] != IEEEC37_118.SYNC_BYTE)
                    offset++;
                if (length - offset < IEEEC37_118.HEADER_LENGTH)
                    return offset;
                int frameSize = IEEEC37_118.ReadUInt16(buffer, offset + 2);
                if (frameSize < IEEEC37_118.HEADER_LENGTH + IEEEC37_118.CRC_LENGTH)
                {
                    offset++;
                    continue;
                }
                if (length - offset < frameSize)
                    return offset;
                ParseFrame(buffer, offset, frameSize);
                offset += frameSize;
            }
        }

        private void ParseFrame(byte[] buffer, int offset, int frameSize)
        {
            FundamentalFrameType frameType = IEEEC37_118.FrameTypeOf(buffer[offset + 1]);
            ReceivedFrameBufferImage?.Invoke(this, new EventArgs<FundamentalFrameType, byte[], int, int>(frameType, buffer, offset, frameSize));
            try
            {
                if ((CheckSumValidationFrameTypes & ValidationFlag(frameType)) != 0)
                {
                    ushort crc = IEEEC37_118.ReadUInt16(buffer, offset + frameSize - IEEEC37_118.CRC_LENGTH);
                    if (crc != IEEEC37_118.Crc(buffer, offset, frameSize - IEEEC37_118.CRC_LENGTH))
                        throw new InvalidDataException("Invalid " + frameType + " checksum");
                }
                switch (frameType)
                {
                    case FundamentalFrameType.ConfigurationFrame:
                        ConfigurationFrame = IEEEC37_118.ParseConfigurationFrame(buffer, offset, frameSize);
                        ReceivedConfigurationFrame?.Invoke(this, new EventArgs<IConfigurationFrame>(ConfigurationFrame));
                        if (_awaitingConfigurationFrame && AutoStartDataParsingSequence)
                        {
                            _awaitingConfigurationFrame = false;
                            SendDeviceCommand(DeviceCommand.EnableRealTimeData);
                        }
                        break;
                    case FundamentalFrameType.DataFrame:
                        if (ConfigurationFrame == null)
                            throw new InvalidOperationException("A data frame came before any configuration frame");
                        ReceivedDataFrame?.Invoke(this, new EventArgs<IDataFrame>(IEEEC37_118.ParseDataFrame(buffer, offset, frameSize, ConfigurationFrame)));
                        break;
                    case FundamentalFrameType.HeaderFrame:
                        ReceivedHeaderFrame?.Invoke(this, new EventArgs<IHeaderFrame>(IEEEC37_118.ParseHeaderFrame(buffer, offset, frameSize)));
                        break;
                    case FundamentalFrameType.CommandFrame:
                        ReceivedCommandFrame?.Invoke(this, new EventArgs<ICommandFrame>(IEEEC37_118.ParseCommandFrame(buffer, offset)));
                        break;
                    default:
                        ReceivedUndeterminedFrame?.Invoke(this, new EventArgs<IChannelFrame>(null));
                        break;
                }
            }
            catch (Exception ex)
            {
                ParsingException?.Invoke(this, new EventArgs<Exception>(ex));
            }
        }

        private static CheckSumValidationFrameTypes ValidationFlag(FundamentalFrameType frameType)
        {
            switch (frameType)
            {
                case FundamentalFrameType.DataFrame:
                    return CheckSumValidationFrameTypes.DataFrame;
                case FundamentalFrameType.ConfigurationFrame:
                    return CheckSumValidationFrameTypes.ConfigurationFrame;
                case FundamentalFrameType.HeaderFrame:
                    return CheckSumValidationFrameTypes.HeaderFrame;
                case FundamentalFrameType.CommandFrame:
                    return CheckSumValidationFrameTypes.CommandFrame;
                default:
                    return CheckSumValidationFrameTypes.UndeterminedFrame;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        #endregion
    }
}
