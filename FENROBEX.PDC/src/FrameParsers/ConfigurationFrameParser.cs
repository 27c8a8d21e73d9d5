/*
 * Wraps a GSF MultiProtocolFrameParser so that callers work through the IConfigurationFrameParser
 * contract instead of the library type. Settings, status and commands pass straight through to the
 * one parser instance created in the constructor, and the transport protocol and connection time
 * are converted to FENROBEX types on the way. Initialize maps a connection string onto the parser
 * and attaches handlers that re-raise the parser's events as this class's events, so nothing is
 * relayed until it has run. Each received configuration frame is also split into its cells, and
 * each cell that yields a PdcDevice raises ReceivedDevice.
 */
using GSF;
using GSF.PhasorProtocols;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PDC.Contracts;
using FENROBEX.PDC.Extensions;
using FENROBEX.PDC.Models;
using System;
using System.Collections.Generic;
using TelroLor;

namespace FENROBEX.PDC.FrameParsers
{
    public class ConfigurationFrameParser : IConfigurationFrameParser
    {
        /// <summary>
        /// Created in the constructor and owned by this wrapper; every pass-through property and
        /// command below reads or writes it directly, and Dispose disposes it.
        /// </summary>
        readonly MultiProtocolFrameParser _frameParser;

        #region [ Events ]

        /// <summary>
        /// Relayed events carry the sender and arguments supplied by the inner parser, not this
        /// wrapper; ReceivedDevice is the exception and is raised with this instance as sender.
        /// </summary>
        public event EventHandler<EventArgs<ICommandFrame>> ReceivedCommandFrame;
        public event EventHandler<EventArgs<IConfigurationFrame>> ReceivedConfigurationFrame;
        public event EventHandler<EventArgs<PdcDevice>> ReceivedDevice;
        public event EventHandler<EventArgs<IHeaderFrame>> ReceivedHeaderFrame;
        public event EventHandler<EventArgs<IChannelFrame>> ReceivedUndeterminedFrame;
        public event EventHandler<EventArgs<FundamentalFrameType, int>> ReceivedFrameImage;
        public event EventHandler<EventArgs<FundamentalFrameType, byte[], int, int>> ReceivedFrameBufferImage;
        public event EventHandler ConfigurationChanged;
        public event EventHandler<EventArgs<Exception>> ParsingException;
        public event EventHandler BufferParsed;
        public event EventHandler ConnectionAttempt;
        public event EventHandler<EventArgs<Exception, int>> ConnectionException;
        public event EventHandler ConnectionEstablished;
        public event EventHandler ConnectionTerminated;
        public event EventHandler ServerStarted;
        public event EventHandler ServerStopped;

        #endregion

        #region [ Properties ]
        public int QueuedBuffers => _frameParser.QueuedBuffers;
        public int QueuedOutputs => _frameParser.QueuedOutputs;
        public int RedundantFramesPerPacket => _frameParser.RedundantFramesPerPacket;
        public IConfigurationFrame ConfigurationFrame
        {
            get => _frameParser.ConfigurationFrame;
            set => _frameParser.ConfigurationFrame = value;
        }

        public IConnectionParameters ConnectionParameters
        {
            get => _frameParser.ConnectionParameters;
            set => _frameParser.ConnectionParameters = value;
        }

        public CheckSumValidationFrameTypes CheckSumValidationFrameTypes
        {
            get => _frameParser.CheckSumValidationFrameTypes;
            set => _frameParser.CheckSumValidationFrameTypes = value;
        }

        public bool TrustHeaderLength
        {
            get => _frameParser.TrustHeaderLength;
            set => _frameParser.TrustHeaderLength = value;
        }
        public bool Enabled
        {
            get => _frameParser.Enabled;
            set => _frameParser.Enabled = value;
        }
        public string Name => _frameParser.Name;
        public string Status => _frameParser.Status;
        /// <summary>
        /// Converted with the ToPQZDateTime extension on every read rather than stored, so it
        /// always reflects the inner parser's current value.
        /// </summary>
        public PQZDateTime ConnectionTime => _frameParser.ConnectionTime.ToPQZDateTime();
        public bool ConnectionIsListener => _frameParser.ConnectionIsListener;
        public bool ConnectionIsMulticast => _frameParser.ConnectionIsMulticast;
        public bool IsConnected => _frameParser.IsConnected;
        public string ConnectionInfo => _frameParser.ConnectionInfo;

        #endregion

        #region [ Constructors ]
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConfigurationFrameParser" /> class.
        /// </summary>
        public ConfigurationFrameParser()
        {
            _frameParser = new MultiProtocolFrameParser();
            // Stays false until Initialize has mapped the connection string and attached the
            // relaying handlers.
            IsInitialized = false;
        }
        #endregion

        #region [ Properties ]
        public bool IsInitialized { get; private set; }
        public string ConnectionString { get; set; }
        public CommunicationProtocol CommunicationProtocol
        {
            // Extension methods translate between the GSF transport protocol and FENROBEX's
            // CommunicationProtocol in both directions, so setting this changes the inner parser's
            // transport.
            get => _frameParser.TransportProtocol.ToFenrobexCommunicationProtocol();
            set => _frameParser.TransportProtocol = value.ToGsfTransportProtocol();
        }
        public ushort DeviceId
        {
            get => _frameParser.DeviceID;
            set => _frameParser.DeviceID = value;
        }

        #endregion

        /// <summary>
        /// Start does not check IsInitialized, so starting before Initialize runs the parser
        /// without the mapped connection string and with no events relayed to subscribers.
        /// </summary>
        public void Start()
        {
            _frameParser.Start();
        }

        public void Stop()
        {
            _frameParser.Stop();
        }

        public void SendDeviceCommand(DeviceCommand command)
        {
            _frameParser.SendDeviceCommand(command);
        }

        public void SendRawDeviceCommand(ushort command)
        {
            _frameParser.SendRawDeviceCommand(command);
        }

        /// <summary>
        /// These helpers only pick a DeviceCommand and route it through SendDeviceCommand; any
        /// reply is reported through the events, not returned.
        /// </summary>
        public void StopRealTimeData()
        {
            SendDeviceCommand(DeviceCommand.DisableRealTimeData);
        }

        public void StartRealTimeData()
        {
            SendDeviceCommand(DeviceCommand.EnableRealTimeData);
        }
        
        public void RequestConfigFrame()
        {
            SendDeviceCommand(DeviceCommand.SendConfigurationFrame2);
        }

        /// <summary>
        /// Pushes externally received bytes into the inner parser; only the count bytes starting at
        /// offset are handed over, and the results surface through the same events as data from the
        /// parser's own connection.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            _frameParser.Write(buffer, offset, count);
        }

        /// <summary>
        /// The connection string is mapped before any handler is attached, and IsInitialized is set
        /// last; each call attaches another full set of handlers, so call it once per instance.
        /// </summary>
        public void Initialize(string connectionString)
        {
            _frameParser.MapConfigurationString(connectionString);
            ConnectionString = connectionString;

            // Each relaying handler uses a null-conditional invoke, so an event with no
            // subscribers is skipped without error.
            _frameParser.ConnectionAttempt += (o, e) =>
            {
                ConnectionAttempt?.Invoke(o, e);
            };

            _frameParser.ConnectionEstablished += (o, e) =>
            {
                ConnectionEstablished?.Invoke(o, e);
            };

            _frameParser.ConnectionException += (o, e) =>
            {
                ConnectionException?.Invoke(o, e);
            };

            _frameParser.ReceivedHeaderFrame += (o, e) =>
            {
                ReceivedHeaderFrame?.Invoke(o, e);
            };

            _frameParser.ReceivedCommandFrame += (o, e) =>
            {
                ReceivedCommandFrame?.Invoke(o, e);
            };

            _frameParser.ReceivedConfigurationFrame += (o, e) =>
            {
                ReceivedConfigurationFrame?.Invoke(o, e);
            };

            // A second handler on the same event, registered after the forwarding one, so
            // ReceivedConfigurationFrame subscribers run before ReceivedDevice fires for that
            // frame's cells.
            _frameParser.ReceivedConfigurationFrame += (o, e) =>
            {
                OnReceivedDevice(e.Argument.Cells);
            };

            _frameParser.ReceivedFrameBufferImage += (o, e) =>
            {
                ReceivedFrameBufferImage?.Invoke(o, e);
            };

            _frameParser.ReceivedFrameImage += (o, e) =>
            {
                ReceivedFrameImage?.Invoke(o, e);
            };

            _frameParser.ReceivedUndeterminedFrame += (o, e) =>
            {
                ReceivedUndeterminedFrame?.Invoke(o, e);
            };

            _frameParser.BufferParsed += (o, e) =>
            {
                BufferParsed?.Invoke(o, e);
            };

            _frameParser.ParsingException += (o, e) =>
            {
                ParsingException?.Invoke(o, e);
            };

            _frameParser.ConnectionTerminated += (o, e) =>
            {
                ConnectionTerminated?.Invoke(o, e);
            };

            IsInitialized = true;
        }

        /// <summary>
        /// Converts each configuration cell into a PdcDevice and raises ReceivedDevice once per
        /// accepted cell. Example: a frame with three cells, one of them with ID code 0, produces
        /// two ReceivedDevice events.
        /// </summary>
        private void OnReceivedDevice(ICollection<IConfigurationCell> configCells)
        {
            // Checked once up front so no devices are built when nobody listens.
            if (ReceivedDevice != null)
            {
                foreach (var configCell in configCells)
                {
                    PdcDevice device = PdcDevice.CreateFromConfigCell(configCell);
                    // CreateFromConfigCell returns null for cells it rejects, and those cells are
                    // skipped without raising anything.
                    if (device != null)
                    {
                        ReceivedDevice.Invoke(this, new EventArgs<PdcDevice>(device));
                    }
                }
            }
        }

        #region [ IDisposable Support ]

        /// <summary>
        /// Makes the Dispose body run at most once; later calls return without touching the already
        /// disposed parser.
        /// </summary>
        bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only the disposing path touches the inner parser; with disposing false, only the
                // flag is set.
                if (disposing)
                {
                    _frameParser.ConnectionAttempt -= (o, e) =>
                    {
                        ConnectionAttempt?.Invoke(o, e);
                    };

                    _frameParser.ConnectionEstablished -= (o, e) =>
                    {
                        ConnectionEstablished?.Invoke(o, e);
                    };

                    _frameParser.ConnectionException -= (o, e) =>
                    {
                        ConnectionException?.Invoke(o, e);
                    };

                    _frameParser.ReceivedHeaderFrame -= (o, e) =>
                    {
                        ReceivedHeaderFrame?.Invoke(o, e);
                    };

                    _frameParser.ReceivedCommandFrame -= (o, e) =>
                    {
                        ReceivedCommandFrame?.Invoke(o, e);
                    };

                    _frameParser.ReceivedConfigurationFrame -= (o, e) =>
                    {
                        ReceivedConfigurationFrame?.Invoke(o, e);
                    };

                    _frameParser.ReceivedFrameBufferImage -= (o, e) =>
                    {
                        ReceivedFrameBufferImage?.Invoke(o, e);
                    };

                    _frameParser.ParsingException -= (o, e) =>
                    {
                        ParsingException?.Invoke(o, e);
                    };

                    _frameParser.ConnectionTerminated -= (o, e) =>
                    {
                        ConnectionTerminated?.Invoke(o, e);
                    };

                    // Releases the inner parser, which this class created and owns.
                    _frameParser.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
