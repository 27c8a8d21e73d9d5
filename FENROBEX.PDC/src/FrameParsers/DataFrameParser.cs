using GSF;
using GSF.PhasorProtocols;
using GSF.TimeSeries;
using GSF.Units;
using GSF.Units.EE;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PDC.Contracts;
using FENROBEX.PDC.Enums;
using FENROBEX.PDC.Extensions;
using FENROBEX.PDC.Models;
using FENROBEX.PDC.Utilities;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace FENROBEX.PDC.FrameParsers
{
    /// <summary>
    /// Simplifies the parsing of the C37.118 protocol by combining a command channel, data channel,
    /// as well as a server for configuration distribution into one common interface. This class also
    /// handles all negotiations and mappings between the command channel, data channel, server and
    /// available configuration frames and handles all the peculiarities in the protocol standards -
    /// like connectionless UDP implementations that usually require configuration to be loaded - in
    /// a single place for all implementations.
    /// </summary>
    public class DataFrameParser : IDataFrameParser
    {
        /// <summary>
        /// Wrapped GSF parser; every connection, configuration and parsing property below passes
        /// straight through to it.
        /// </summary>
        private readonly MultiProtocolFrameParser _frameParser;
        /// <summary>
        /// Devices are cached by ID code, so each station's name is read once, from the first data
        /// cell that carries that code.
        /// </summary>
        private readonly ConcurrentDictionary<ushort, PdcDevice> _definedDevices;
        /// <summary>
        /// Maps a full signal reference such as "STATION.Frequency" to its metadata, so repeated
        /// frames reuse the same measurement key instead of creating a new one.
        /// </summary>
        private readonly ConcurrentDictionary<string, MeasurementMetadata> _definedMeasurements;
        /// <summary>
        /// Running counter passed to MeasurementKey.LookUpOrCreate as the runtime ID. It is
        /// incremented only when a new signal reference is first seen.
        /// </summary>
        private ushort measurementCount;
        private bool disposedValue;

        /// <summary>
        /// Creates a new instance of the <see cref="DataFrameParser"/> class.
        /// </summary> 
        public DataFrameParser()
        {
            _frameParser = new MultiProtocolFrameParser();

            _definedDevices = new ConcurrentDictionary<ushort, PdcDevice>();
            _definedMeasurements = new ConcurrentDictionary<string, MeasurementMetadata>();

            // Stays false until Initialize has mapped the connection string and attached the event
            // forwarding.
            IsInitialized = false;
        }

        /// <summary>
        /// Occurs when a complete data frame image was received.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         This event is expected to be raised on a regular basis.
        ///     </para>
        ///     <para>
        ///         This event will not propagate exceptions; you must add your own handler to catch and handle any exceptions
        ///         that may occur in your implementation.
        ///     </para>
        /// </remarks>
        public event EventHandler<EventArgs<IDataFrame>> ReceivedDataFrame;

        /// <summary>
        /// Raised once per data frame with every measurement mapped from all of that frame's cells,
        /// after ReceivedDataFrame has been forwarded.
        /// </summary>
        public event EventHandler<EventArgs<IEnumerable<IMeasurement>>> NewMeasurements;

        /// <summary>
        /// Occurs when a complete frame image was received by the <see cref="IChannelFrameParser"/> protocol, but not recognized by the parser.
        /// </summary>
        /// <remarks>
        /// Event handlers are responsible for proper exception management. Add code to handle the <see cref="ParsingException"/> event
        /// if the event handler can throw an exception.
        /// </remarks>
        public event EventHandler<EventArgs<IChannelFrame>> ReceivedUndeterminedFrame;

        /// <summary>
        /// Occurs when the complete image of a frame type, i.e., a Configuration Frame, Header Frame, or Command Frame, was received.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///     For example, you would subscribe to this event to receive a notification indicating that a complete
        ///     header frame image was just received.  This depends on your parsing implementation, for it may not always
        ///     store a copy of the last parsed binary frame.
        ///     </para>
        ///     <para>
        ///     Event handlers are responsible for proper exception management. Add code to handle the <see cref="ParsingException"/> event
        ///         if the event handler can throw an exception.
        ///     </para>
        /// </remarks>
        public event EventHandler<EventArgs<FundamentalFrameType, int>> ReceivedFrameImage;

        /// <summary>
        /// Occurs when the complete binary image of a frame type, i.e., a Configuration Frame, Header Frame, or Command Frame, was received and loaded.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///     For example: You would subscribe to this event to get the buffer for a received configuration frame so you can
        ///     later load it into the <see cref="IFrameParser.ConfigurationFrame"/>.
        ///     </para>
        ///     <para>
        ///     Event handlers are responsible for proper exception management. Add code to handle the <see cref="ParsingException"/> event
        ///     if the event handler can throw an exception.
        ///     </para>
        /// </remarks>
        public event EventHandler<EventArgs<FundamentalFrameType, byte[], int, int>> ReceivedFrameBufferImage;

        /// <summary>
        /// Declared but never raised by the code shown.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Occurs when there is an exception in any one of the reader, analyzer or output threads.
        /// </summary>
        public event EventHandler<EventArgs<System.Exception>> ParsingException;

        /// <summary>
        /// Occurs when an incoming byte buffer has been fully parsed.
        /// </summary>
        public event EventHandler BufferParsed;

        /// <summary>
        /// Occurs when the client is attempting to connect to the server.
        /// </summary>
        public event EventHandler ConnectionAttempt;

        /// <summary>
        /// Occurs when an exception for a connection attempt against the server.
        /// </summary>
        public event EventHandler<EventArgs<Exception, int>> ConnectionException;

        /// <summary>
        /// Occurs when a connection is established to the server.
        /// </summary>
        public event EventHandler ConnectionEstablished;

        /// <summary>
        /// Occurs when the client connection is terminated.
        /// </summary>
        public event EventHandler ConnectionTerminated;

        /// <summary>
        /// Occurs when the server is started.
        /// </summary>
        public event EventHandler ServerStarted;

        /// <summary>
        /// Occurs when the server is stopped.
        /// </summary>
        public event EventHandler ServerStopped;

        /// <summary>
        /// Occurs when <see cref="MultiProtocolFrameParser"/> will be disposed.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Gets the number of buffers that are queued up for parsing.
        /// </summary>
        public int QueuedBuffers => _frameParser.QueuedBuffers;

        /// <summary>
        /// Gets the number of parsed data or header frame outputs that are queued up for processing.
        /// </summary>
        public int QueuedOutputs => _frameParser.QueuedOutputs;

        /// <summary>
        /// Gets number of redundant frames per packet received by the data channel, if any.
        /// </summary>
        public int RedundantFramesPerPacket => _frameParser.RedundantFramesPerPacket;

        /// <summary>
        /// Gets or sets the <see cref="IConfigurationFrame"/> used for parsing.
        /// </summary>
        public IConfigurationFrame ConfigurationFrame
        {
            get => _frameParser.ConfigurationFrame;
            set => _frameParser.ConfigurationFrame = value;
        }

        /// <summary>
        /// Gets or sets the connection parameters that are being used to initialize a <see cref="TcpClient"/> or <see cref="UdpClient"/>.
        /// </summary>
        public IConnectionParameters ConnectionParameters
        {
            get => _frameParser.ConnectionParameters;
            set => _frameParser.ConnectionParameters = value;
        }

        /// <summary>
        /// Gets or sets the frame types to validate check sum against.
        /// </summary>
        public CheckSumValidationFrameTypes CheckSumValidationFrameTypes
        {
            get => _frameParser.CheckSumValidationFrameTypes;
            set => _frameParser.CheckSumValidationFrameTypes = value;
        }

        /// <summary>
        /// Gets or sets flag that determines whether the frame length specified in the frame image should be trusted.
        /// </summary>
        /// <remarks>
        /// The phasor protocols used here contain enough information to extract exact frame images from a data stream,
        /// however checking the stream for known headers is more efficient. Setting this flag to <c>false</c> will
        /// cause the frame parser to search for known headers as a means for validating the received frame.
        /// </remarks>
        public bool TrustHeaderLength
        {
            get => _frameParser.TrustHeaderLength;
            set => _frameParser.TrustHeaderLength = value;
        }

        /// <summary>
        /// Gets or sets flag that determines whether the underlying <see cref="MultiProtocolFrameParser"/> is enabled.
        /// </summary>
        public bool Enabled { get => _frameParser.Enabled; set => _frameParser.Enabled = value; }

        /// <summary>
        /// Gets name of current transport protocol.
        /// </summary>
        public string Name => _frameParser.Name;

        /// <summary>
        /// Gets status of current concentrator implementation.
        /// </summary>
        public string Status => _frameParser.Status;

        /// <summary>
        /// Gets the <see cref="PQZDateTime"/> time when any socket connection was established.
        /// </summary>
        public PQZDateTime ConnectionTime => _frameParser.ConnectionTime.ToPQZDateTime();

        /// <summary>
        /// Gets flag indicating if the connection of this <see cref="IFrameParser"/> implementation is a listener.
        /// </summary>
        public bool ConnectionIsListener => _frameParser.ConnectionIsListener;

        /// <summary>
        /// Gets flag indicating if this <see cref="IFrameParser"/> implementation represents a connection-less communications interface - i.e., it does not guarantee routable connections.
        /// </summary>
        public bool ConnectionIsMulticast => _frameParser.ConnectionIsMulticast;

        /// <summary>
        /// Gets a status message for the established data channel connection.
        /// </summary>
        public string ConnectionInfo => _frameParser.ConnectionInfo;

        /// <summary>
        /// Gets the a boolean value that indicates whether the <see cref="IFrameParser"/> implementation is connected.
        /// </summary>
        public bool IsConnected => _frameParser.IsConnected;

        /// <summary>
        /// Set only by Initialize. Nothing here stops Initialize from running twice, and a second
        /// call would attach every handler again.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Stored by Initialize, so the IFrameParser extensions can rewrite it.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets current <see cref="CommunicationProtocol"/> being used by the <see cref="MultiProtocolFrameParser"/>.
        /// </summary>
        public CommunicationProtocol CommunicationProtocol
        {
            // Throws NotSupportedException for any GSF transport other than TCP, serial, file or
            // UDP.
            get => _frameParser.TransportProtocol.ToFenrobexCommunicationProtocol();
            set => _frameParser.TransportProtocol = value.ToGsfTransportProtocol();
        }

        /// <summary>
        /// Device ID code passed to the wrapped parser, which uses it for commands sent to the
        /// device.
        /// </summary>
        public ushort DeviceId
        {
            get => _frameParser.DeviceID;
            set => _frameParser.DeviceID = value;
        }

        /// <summary>
        /// Starts <see cref="DataFrameParser"/> object.
        /// </summary>
        public void Start()
        {
            // A configuration frame must be assigned before starting, because data frames cannot
            // be split into cells without one.
            if (_frameParser.ConfigurationFrame is not null)
            {
                _frameParser.Start();
                return;
            }
            throw new InvalidOperationException("Cannot start frame parser since no configuration frame provided.");
        }

        /// <summary>
        /// Stops <see cref="DataFrameParser"/> object.
        /// </summary>
        public void Stop() => _frameParser.Stop();

        /// <summary>
        /// Writes byte image directly into <see cref="DataFrameParser"/> object.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void Write(byte[] buffer, int offset, int count) => _frameParser.Write(buffer, offset, count);

        /// <summary>
        /// Initializes <see cref="DataFrameParser"/> object.
        /// </summary>
        /// <param name="connectionString"></param>
        public void Initialize(string connectionString)
        {
            // Must run before Start so the wrapped parser knows its transport, protocol and
            // connection settings.
            _frameParser.MapConfigurationString(connectionString);
            ConnectionString = connectionString;
            #region [ Attach to events ]
            // Each lambda re-raises the wrapped parser's event with the original sender, so
            // subscribers see the GSF parser as the source, not this wrapper.
            _frameParser.ConnectionAttempt += (object o, EventArgs e) => ConnectionAttempt?.Invoke(o, e);
            _frameParser.ConnectionEstablished += (object o, EventArgs e) => ConnectionEstablished?.Invoke(o, e);
            _frameParser.ConnectionException += (object o, EventArgs<Exception, int> e) => ConnectionException?.Invoke(o, e);
            // Subscribers to ReceivedDataFrame receive the raw frame before the measurement
            // mapping below runs, because handlers run in the order they were added.
            _frameParser.ReceivedDataFrame += (object o, EventArgs<IDataFrame> e) => ReceivedDataFrame?.Invoke(o, e);
            // Turns each data frame into named measurements and raises NewMeasurements.
            _frameParser.ReceivedDataFrame += MapAndPostMeasurements;
            _frameParser.ReceivedFrameBufferImage += (object o, EventArgs<FundamentalFrameType, byte[], int, int> e) => ReceivedFrameBufferImage?.Invoke(o, e);
            _frameParser.ReceivedFrameImage += (object o, EventArgs<FundamentalFrameType, int> e) => ReceivedFrameImage?.Invoke(o, e);
            _frameParser.ReceivedUndeterminedFrame += (object o, EventArgs<IChannelFrame> e) => ReceivedUndeterminedFrame?.Invoke(o, e);
            _frameParser.BufferParsed += (object o, EventArgs e) => BufferParsed?.Invoke(o, e);
            _frameParser.ParsingException += (object o, EventArgs<Exception> e) => ParsingException?.Invoke(o, e);

            _frameParser.ConnectionTerminated += (object o, EventArgs e) => ConnectionTerminated?.Invoke(o, e);
            _frameParser.ServerStarted += (object o, EventArgs e) => ServerStarted?.Invoke(o, e);
            _frameParser.ServerStopped += (object o, EventArgs e) => ServerStopped?.Invoke(o, e);
            #endregion

            // This flag is set only after all handlers are attached, so a true value means events
            // are already being forwarded.
            IsInitialized = true;
        }

        /// <summary>
        /// Builds signal references of the form Station.Type[.PhasorType.Label].Part. One frame
        /// yields 2 + 4×phasors + digitals + analogs measurements per cell. For example, a cell
        /// with 3 phasors, 1 digital and 2 analogs yields 17.
        /// </summary>
        private void MapAndPostMeasurements(object sender, EventArgs<IDataFrame> e)
        {
            IDataFrame dataFrame = e.Argument;
            List<IMeasurement> newMeasurements = new();

            // Each cell is handled in its own try block. If one cell fails, it adds only what it
            // produced before the exception, and the remaining cells are still mapped.
            foreach (IDataCell device in dataFrame.Cells)
                try
                {
                    // The factory runs only for an ID code that is not yet cached. Its
                    // configuration and station name are taken from this first cell.
                    string signalReferenceRoot = _definedDevices.GetOrAdd(device.IDCode, id =>
                    {
                        PdcDevice parserDevice = new();
                        parserDevice.MapDataCell(device);
                        return parserDevice;
                    }).StationName.CleanName();

                    // Every measurement from this frame shares the frame's timestamp, not a
                    // per-cell time.
                    Ticks timestamp = dataFrame.Timestamp;

                    // Load frequency and delta frequency
                    MapMeasurementAttributes(newMeasurements, $"{signalReferenceRoot}{'.'}{ParamTypeEnum.Frequency}", new Measurement() { Value = device.FrequencyValue.Measurements[0].Value, Timestamp = timestamp });
                    // Index 0 of the frequency value is the frequency and index 1 is its rate of
                    // change, in the order GSF exposes them.
                    MapMeasurementAttributes(newMeasurements, $"{signalReferenceRoot}{'.'}{ParamTypeEnum.ROCOF}", new Measurement() { Value = device.FrequencyValue.Measurements[1].Value, Timestamp = timestamp });

                    int count;
                    int x;

                    // Load phasor values
                    PhasorValueCollection phasors = device.PhasorValues;
                    count = phasors.Count;

                    IMeasurement[] measurements;
                    string prefix;

                    for (x = 0; x < count; x++)
                    {
                        // In GSF phasor measurements, index 0 is the angle and index 1 is the
                        // magnitude. Real and imaginary parts are read from the phasor value
                        // itself.
                        measurements = phasors[x].Measurements;
                        // The whole prefix is cleaned, so labels with characters that CleanName
                        // alters still give stable keys across frames.
                        prefix = $"{signalReferenceRoot}{'.'}{ParamTypeEnum.Phasor}{'.'}{phasors[x].Definition.PhasorType}{'.'}{phasors[x].Definition.Label}".CleanName();
                        MapMeasurementAttributes(newMeasurements, $"{prefix}{'.'}{PhasorValueType.Angle}", new Measurement() {
                            Value = measurements[0].Value,
                            Timestamp = timestamp
                        } );
                        MapMeasurementAttributes(newMeasurements, $"{prefix}{'.'}{PhasorValueType.Magnitude}", new Measurement()
                        {
                            Value = measurements[1].Value,
                            Timestamp = timestamp
                        } );
                        MapMeasurementAttributes(newMeasurements, $"{prefix}{'.'}{PhasorValueType.Real}", new Measurement()
                        {
                            Value = phasors[x].Real,
                            Timestamp = timestamp
                        } );
                        MapMeasurementAttributes(newMeasurements, $"{prefix}{'.'}{PhasorValueType.Imaginary}", new Measurement()
                        {
                            Value = phasors[x].Imaginary,
                            Timestamp = timestamp
                        } );
                    }

                    // Load digital values
                    DigitalValueCollection digitals = device.DigitalValues;
                    count = digitals.Count;

                    for (x = 0; x < count; x++)
                    {
                        // Only the first measurement of each digital value is mapped.
                        MapMeasurementAttributes(newMeasurements, $"{signalReferenceRoot}{'.'}{ParamTypeEnum.Digital}{'.'}{digitals[x].Definition.Label}".CleanName(), new Measurement()
                        {
                            Value = digitals[x].Measurements[0].Value,
                            Timestamp = timestamp
                        } );
                    }

                    // Load analog values
                    AnalogValueCollection analogs = device.AnalogValues;
                    count = analogs.Count;

                    for (x = 0; x < count; x++)
                    {
                        MapMeasurementAttributes(newMeasurements, $"{signalReferenceRoot}{'.'}{ParamTypeEnum.Analog}{'.'}{analogs[x].Definition.Label}".CleanName(), new Measurement()
                        {
                            Value = analogs[x].Measurements[0].Value,
                            Timestamp = timestamp,
                        } );
                    }
                }
                catch
                {
                }
            // Raised even when the frame produced no measurements, for example when every cell
            // failed. In that case subscribers get an empty sequence.
            OnNewMeasurements(newMeasurements);
        }

        private void OnNewMeasurements(IEnumerable<IMeasurement> measurements) => NewMeasurements?.Invoke(this, new EventArgs<IEnumerable<IMeasurement>>(measurements));

        private void MapMeasurementAttributes(ICollection<IMeasurement> mappedMeasurements, string signalRef, IMeasurement parsedMeasurement)
        {
            // Metadata is created once per signal reference and then reused. A new random Guid is
            // generated only on the first sighting, so IDs differ between runs of the process.
            MeasurementMetadata key = _definedMeasurements.GetOrAdd(signalRef, s => MeasurementKey.LookUpOrCreate(Guid.NewGuid(), s, ++measurementCount).Metadata);

            // The new measurement is tagged with the cached metadata before it is collected.
            parsedMeasurement.Metadata = key;
            mappedMeasurements.Add(parsedMeasurement);
        }

        /// <summary>
        /// Runs only once. Later calls do nothing because disposedValue is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if(disposing)
                {
                    // Each line here removes a newly created lambda rather than the instance added
                    // in Initialize.
                    _frameParser.ConnectionAttempt -= (object o, EventArgs e) => ConnectionAttempt?.Invoke(o, e);
                    _frameParser.ConnectionEstablished -= (object o, EventArgs e) => ConnectionEstablished?.Invoke(o, e);
                    _frameParser.ConnectionException -= (object o, EventArgs<Exception, int> e) => ConnectionException?.Invoke(o, e);
                    _frameParser.ReceivedDataFrame -= (object o, EventArgs<IDataFrame> e) => ReceivedDataFrame?.Invoke(o, e);
                    // This line passes the same method group that Initialize added, so it detaches
                    // the mapping handler.
                    _frameParser.ReceivedDataFrame -= MapAndPostMeasurements;
                    _frameParser.ReceivedFrameBufferImage -= (object o, EventArgs<FundamentalFrameType, byte[], int, int> e) => ReceivedFrameBufferImage?.Invoke(o, e);
                    _frameParser.ParsingException -= (object o, EventArgs<Exception> e) => ParsingException?.Invoke(o, e);

                    _frameParser.ConnectionTerminated -= (object o, EventArgs e) => ConnectionTerminated?.Invoke(o, e);
                    _frameParser.ServerStarted -= (object o, EventArgs e) => ServerStarted?.Invoke(o, e);
                    _frameParser.ServerStopped -= (object o, EventArgs e) => ServerStopped?.Invoke(o, e);

                    // Disposes the wrapped parser, which closes its connections.
                    _frameParser.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Call this method to shutdown the PDC connection and clean up resources allocated during parser usage.
        /// </summary>
        public void Dispose() => Dispose(true);
    }
}
