/*
 * Connects to a PMU through two frame parsers: one for commands and configuration, one for data.
 * Both are set up from connection strings built in Initialize. Initialize must succeed before
 * Connect or Start. Connect starts the configuration parser and blocks until a connection or a
 * configuration frame signals it, and Start then starts the data parser. Parser events run the
 * private handlers, which fill ConnectedDevices from configuration frames, cache each incoming
 * measurement and pass it on to MeasurementProcessor. They also set three ManualResetEvents that
 * the public request methods wait on, with a 60-second limit, and reset after each wait.
 */
using GSF.PhasorProtocols;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common.PositioningType;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PDC.Concentrators;
using FENROBEX.PDC.Extensions;
using FENROBEX.PDC.Gateway.Contracts;
using FENROBEX.PDC.Models;
using FENROBEX.PDC.Utilities;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GlobalCommon = FENROBEX.Data.Common;
using PdcContracts = FENROBEX.PDC.Contracts;

namespace FENROBEX.PDC.Gateway.Connection
{
    /// <summary>
    /// Public methods here block on wait handles while the event handlers below, raised by the
    /// parsers, set them, so most requests are answered only after a frame comes back from the
    /// device.
    /// </summary>
    public class PdcConnection : IConnection
    {
        #region [ Fields ]

        /// <summary>
        /// Milliseconds, so each wait below lasts at most 60 seconds before the caller gets a
        /// failure status.
        /// </summary>
        private const int WAIT_HANDLE_TIMEOUT = 60000;
        private readonly PdcContracts.ILogger _logger;
        private readonly PdcContracts.IConfigurationFrameParser _configFrameParser;
        private readonly PdcContracts.IDataFrameParser _dataFrameParser;
        /// <summary>
        /// Set by the configuration parser's ConnectionEstablished event and by every configuration
        /// frame; Connect and ChangeDataAcquisitionState wait on it and reset it afterwards.
        /// </summary>
        private readonly ManualResetEvent _connectionHandle;
        /// <summary>
        /// Set at the end of each configuration frame handler; every wait on it is followed by a
        /// Reset, timed out or not, so the next request needs a fresh frame.
        /// </summary>
        private readonly ManualResetEvent _configRequestHandle;
        /// <summary>
        /// Set only after _headerFrame has been stored, so a caller woken by it reads the new
        /// header.
        /// </summary>
        private readonly ManualResetEvent _headerRequestHandle;
        private IHeaderFrame _headerFrame;
        // The last value of each PMU channel, by its parameter's name ("station.VA.Magnitude", "station.label", "station.Frequency").
        private readonly ConcurrentDictionary<string, GSF.TimeSeries.IMeasurement> _lastMeasurements = new ConcurrentDictionary<string, GSF.TimeSeries.IMeasurement>();

        #endregion [ Fields ]

        #region [ Constructors ]

        /// <summary>
        /// All three events start unsignalled. The Lazy collections are not built until their Value
        /// is read, and several methods use IsValueCreated to tell "never touched" apart from
        /// "empty".
        /// </summary>
        public PdcConnection(MeasurementProcessor measurementProcessor,
            PdcContracts.IConfigurationFrameParser configFrameParser,
            PdcContracts.IDataFrameParser dataFrameParser,
            PdcContracts.ILogger logger)
        {
            MeasurementProcessor = measurementProcessor;
            _configFrameParser = configFrameParser;
            _dataFrameParser = dataFrameParser;
            _logger = logger;

            _connectionHandle = new ManualResetEvent(false);
            _configRequestHandle = new ManualResetEvent(false);
            _headerRequestHandle = new ManualResetEvent(false);

            ConnectedDevices = new Lazy<ConcurrentDictionary<ushort, PdcDevice>>();
            CustomMappings = new Lazy<HashSet<CustomParameterMapping>>();
            RealTimeParameters = new Lazy<HashSet<MeasurementParameterBase>>();
        }


        #endregion [ Constructors ]

        #region [ Properties ]

        /// <summary>
        /// The id of the current connection
        /// </summary>
        public Guid ConnectionId { get; set; }

        /// <summary>
        /// The id of the parent component
        /// </summary>
        public Guid ComponentId { get; set; }

        /// <summary>
        /// Written only by Initialize, and only when both an IP and a device id are configured.
        /// </summary>
        public string IpAddress { get; private set; }
        /// <summary>
        /// Starts as the configured or default rate from Initialize, then is replaced by the rate
        /// in each configuration frame; both concentrators are started with it.
        /// </summary>
        public int FrameRate { get; set; }
        public MeasurementProcessor MeasurementProcessor { get; }
        public Action<Guid, Guid, string, IOperationStatus, Exception> XmlCallback { get ; set ; }
        public Action<Guid, string, IOperationStatus, Exception> XmlBurstCallback { get; set; }
        public Action<Guid, byte[], IOperationStatus, Exception> BinaryBurstCallback { get; set; }
        /// <summary>
        /// The callback this class invokes itself: it receives the serialized parameters-of-unit
        /// request when a device changes, and is handed to both concentrators on start.
        /// </summary>
        public Func<byte[], byte[]> HostBinaryCallback { get; set ; }
        public Action<Guid, Guid, byte[], IOperationStatus, Exception> BinaryCallback { get; set; }
        /// <summary>
        /// Parameter set given to the real-time concentrator when it is started; reading Value with
        /// nothing assigned yields an empty set.
        /// </summary>
        public Lazy<HashSet<MeasurementParameterBase>> RealTimeParameters { get; set; }
        public bool IsConnected { get; private set; }
        public Lazy<ConcurrentDictionary<ushort, PdcDevice>> ConnectedDevices { get; }
        public Lazy<HashSet<CustomParameterMapping>> CustomMappings { get; set; }
        /// <summary>
        /// Latest configuration frame received; handed to the data parser so it can decode data
        /// frames.
        /// </summary>
        public IConfigurationFrame ConfigurationFrame { get; private set; }

        #endregion [ Properties ]

        #region [ Methods ]

        /// <summary>
        /// Builds two "key=value; " connection strings, one per parser, then initializes both
        /// parsers and registers the event handlers. Returns false, leaving the parsers untouched,
        /// when the IP, device id, command protocol or data protocol is missing. Example with no
        /// protocol type or frame rate, device id 3 and no ServerPort: the config string gets
        /// protocol type IEEEC37_118v2, id 3, the IP with port 4712, the command-protocol pair, 50
        /// frames per second, then interface and isListener; key names come from
        /// ToGsfConnectionString.
        /// </summary>
        public bool Initialize(ConfigurationParameterAndValueContainer configs)
        {
            StringBuilder configConnStr = new StringBuilder();
            StringBuilder dataConnStr = new StringBuilder();

            string frameConnStr;
            if (configs.TryGetConfigurationValue(StandardConfigurationEnum.ProtocolType, out string protocolType))
            {
                frameConnStr = $"{StandardConfigurationEnum.ProtocolType.ToGsfConnectionString()}={protocolType}; ";
            }
            else
            {
                frameConnStr = $"{StandardConfigurationEnum.ProtocolType.ToGsfConnectionString()}=IEEEC37_118v2; ";
            }

            // The same protocol-type prefix starts both strings.
            configConnStr.Append(frameConnStr);
            dataConnStr.Append(frameConnStr);

            // Both values are required together; with either one absent nothing else is read and
            // IpAddress keeps its old value.
            if (configs.TryGetConfigurationValue(StandardConfigurationEnum.STD_DEVICE_IP, out string ipAdd) &&
                configs.TryGetConfigurationValue(StandardConfigurationEnum.DeviceId, out ushort deviceId))
            {
                IpAddress = ipAdd;

                configConnStr.Append($"{StandardConfigurationEnum.DeviceId.ToGsfConnectionString()}={deviceId}; ");
                dataConnStr.Append($"{StandardConfigurationEnum.DeviceId.ToGsfConnectionString()}={deviceId}; ");

                // ServerPort is the port the configuration parser connects to; 4712 is used when
                // it is not configured.
                if (configs.TryGetConfigurationValue(StandardConfigurationEnum.ServerPort, out ushort portN))
                {
                    configConnStr.Append($"{StandardConfigurationEnum.STD_DEVICE_IP.ToGsfConnectionString()}={ipAdd}:{portN}; ");
                }
                else
                {
                    portN = 4712;
                    configConnStr.Append($"{StandardConfigurationEnum.STD_DEVICE_IP.ToGsfConnectionString()}={ipAdd}:{portN}; ");
                }

                // ConnectionPort also defaults to 4712 and is used by the data string and by both
                // protocol pairs built with it.
                if (!configs.TryGetConfigurationValue(StandardConfigurationEnum.ConnectionPort, out ushort connPort))
                {
                    connPort = 4712;
                }

                if (configs.TryGetConfigurationValue(StandardConfigurationEnum.CommandProtocol, out byte commandProtocol))
                {
                    // The byte is cast to CommunicationProtocol; ProtocolKeyValuePair gives the
                    // Tcp pair, the Udp pair with the server port, or an empty string for any
                    // other value.
                    configConnStr.Append(ProtocolKeyValuePair((CommunicationProtocol)commandProtocol, portN));
                }
                else
                {
                    return false;
                }

                if (configs.TryGetConfigurationValue(StandardConfigurationEnum.DataProtocol, out byte dataProtocol))
                {
                    // When both protocol bytes equal 1 the data parser targets the same server
                    // port as the configuration parser; in every other case it targets
                    // ConnectionPort.
                    if (dataProtocol == 1 && commandProtocol == 1)
                    {
                        dataConnStr.Append($"{StandardConfigurationEnum.STD_DEVICE_IP.ToGsfConnectionString()}={ipAdd}:{portN}; ");
                    }
                    else
                    {
                        dataConnStr.Append($"{StandardConfigurationEnum.STD_DEVICE_IP.ToGsfConnectionString()}={ipAdd}:{connPort}; ");
                    }

                    dataConnStr.Append(ProtocolKeyValuePair((CommunicationProtocol)dataProtocol, connPort));
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // frame rate
            if (configs.TryGetConfigurationValue(StandardConfigurationEnum.FramesPerSecond, out ushort frameRate))
            {
                frameConnStr = $"{StandardConfigurationEnum.FramesPerSecond.ToGsfConnectionString()}={frameRate};";
                FrameRate = frameRate;
            }
            else
            {
                frameConnStr = $"{StandardConfigurationEnum.FramesPerSecond.ToGsfConnectionString()}=50; ";
                FrameRate = 50;
            }

            configConnStr.Append(frameConnStr);
            dataConnStr.Append(frameConnStr);

            // other data frame parser conn string values to appply
            dataConnStr.Append("skipDisableRealTimeData=true; ");

            // Both parsers end with the same interface and isListener values, so both connect out
            // to the device rather than wait for it.
            frameConnStr = "interface=0.0.0.0; isListener=false;";
            configConnStr.Append(frameConnStr);
            dataConnStr.Append(frameConnStr);

            // Cleared before the parsers are initialized, so a signal left from an earlier frame
            // cannot satisfy the next configuration request.
            _configRequestHandle.Reset();
            _configFrameParser.Initialize(configConnStr.ToString());
            _dataFrameParser.Initialize(dataConnStr.ToString());

            // Done after both parsers are initialized and before anything is started, so the first
            // connection and frame events reach the handlers.
            RegisterEventHandlers();

            return true;
        }

        /// <summary>
        /// When not connected, starts the configuration parser and waits up to 60 seconds for
        /// _connectionHandle, set by ConnectionEstablished or by a configuration frame. When
        /// already connected it returns OK without waiting. The handle is reset on both paths, so
        /// the next wait needs a new signal. A timeout stops the configuration parser again and
        /// returns FAILED_TO_CONNECT.
        /// </summary>
        public GlobalCommon.PQZStatus Connect()
        {
            if (!IsConnected)
            {
                _configFrameParser.Start();
            }

            if (IsConnected || _connectionHandle.WaitOne(WAIT_HANDLE_TIMEOUT))
            {
                _connectionHandle.Reset();
                IsConnected = true;

                _logger.LogInfo("Successfully connected to a PMU device.");

                return GlobalCommon.PQZStatus.OK;
            }
            else
            {
                _connectionHandle.Reset();

                IsConnected = false;
                _configFrameParser.Stop();

                _logger.LogError("Failed to connect to PMU device.");

                return GlobalCommon.PQZStatus.FAILED_TO_CONNECT;
            }
        }

        /// <summary>
        /// Runs Stop first (real-time data off, data parser and both concentrators stopped), then
        /// stops the configuration parser; IsConnected is cleared even when Stop reported a
        /// failure, and Stop's status is returned.
        /// </summary>
        public GlobalCommon.PQZStatus Disconnect()
        {
            var stopStatus = Stop();

            _configFrameParser.Stop();

            IsConnected = false;

            return stopStatus;
        }

        /// <summary>
        /// Starts only the data parser; the configuration parser is expected to be running already
        /// from Connect. Both parsers must be initialized, which holds once Initialize has returned
        /// true.
        /// </summary>
        public GlobalCommon.PQZStatus Start()
        {
            if (!_configFrameParser.IsInitialized || !_dataFrameParser.IsInitialized)
            {
                _logger.LogError("Unable to start config frame parser since it is not initialized.");

                return GlobalCommon.PQZStatus.GatewayCommandsFailed;
            }

            // Only InvalidOperationException is turned into GatewayCommandsFailed; any other
            // exception from Start reaches the caller.
            try
            {
                if (!_dataFrameParser.Enabled)
                {
                    _dataFrameParser.Start();
                }
            }
            catch (InvalidOperationException e)
            {
                _logger.LogError(e.Message);

                return GlobalCommon.PQZStatus.GatewayCommandsFailed;
            }

            _logger.LogInfo("Successfully started frame parsers.");

            return GlobalCommon.PQZStatus.OK;
        }

        /// <summary>
        /// Asks the device to stop sending real-time data before the data parser is stopped.
        /// </summary>
        public GlobalCommon.PQZStatus Stop()
        {
            _configFrameParser.StopRealTimeData();
            _dataFrameParser.Stop();

            // The || short-circuits: when the real-time concentrator does not stop with OK, the
            // database concentrator is not asked to stop, and the call returns
            // GatewayCommandsFailed.
            if (TryStopRealTimeConcentrator() != GlobalCommon.PQZStatus.OK ||
                TryStopDatabaseConcentrator() != GlobalCommon.PQZStatus.OK)
            {
                return GlobalCommon.PQZStatus.GatewayCommandsFailed;
            }

            return GlobalCommon.PQZStatus.OK; 
        }

        /// <summary>
        /// Each requested parameter is cast to StandardConfiguration by the foreach, so a parameter
        /// of another type throws. The IP and parameter 947 are answered locally. Every other
        /// parameter sends its own configuration-frame request and waits for it, so n such
        /// parameters cost n round trips of up to 60 seconds each. A timeout adds no value for that
        /// parameter.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetConfigurationsValues(IEnumerable<ConfigurationParameterBase> configurations)
        {
            ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();

            foreach (StandardConfiguration param in configurations)
            {
                if (param.ParameterEnum == StandardConfigurationEnum.STD_DEVICE_IP)
                {
                    retVal.AddParamWithValue(param, IpAddress);
                }
                else if ((int)param.ParameterEnum == 947) // GatewayConnectState (used as a flag for gatway connected state)
                {
                    retVal.AddParamWithValue(param, (byte)1);
                }
                else
                {
                    _configFrameParser.RequestConfigFrame();

                    if (_configRequestHandle.WaitOne(WAIT_HANDLE_TIMEOUT))
                    {
                        // Only the first stored device is used. With no devices FirstOrDefault
                        // gives a default pair whose Value is null, and the values collected so
                        // far are returned at once.
                        var connectedDevices = ConnectedDevices.Value.FirstOrDefault();

                        var pdcDevice = connectedDevices.Value;

                        if (pdcDevice == null)
                        {
                            return retVal;
                        }

                        // Parameters not listed here get no value, though a frame was still
                        // requested for them.
                        switch (param.ParameterEnum)
                        {
                            case StandardConfigurationEnum.StationName:
                                retVal.AddParamWithValue(param, pdcDevice.StationName);
                                break;
                            case StandardConfigurationEnum.DeviceId:
                                retVal.AddParamWithValue(param, pdcDevice.IdCode);
                                break;
                            case StandardConfigurationEnum.STD_PMU_ID_LABEL:
                                retVal.AddParamWithValue(param, pdcDevice.IdLabel);
                                break;
                            case StandardConfigurationEnum.BaseFrequency:
                                retVal.AddParamWithValue(param, pdcDevice.NominalFrequency);
                                break;
                            case StandardConfigurationEnum.PhasorDefinitions:
                                retVal.AddParamWithValue(param, new ListValuesContainer<string>(pdcDevice.PhasorDefinitions.Select(d => d.ToString())));
                                break;
                            case StandardConfigurationEnum.AnalogDefinitions:
                                retVal.AddParamWithValue(param, new ListValuesContainer<string>(pdcDevice.AnalogDefinitions.Select(d => d.ToString())));
                                break;
                            case StandardConfigurationEnum.DigitalDefinitions:
                                retVal.AddParamWithValue(param, new ListValuesContainer<string>(pdcDevice.DigitalDefinitions.Select(d => d.ToString())));
                                break;
                        }
                    }

                    // Reset whether the wait succeeded or not, so the next parameter waits for its
                    // own frame.
                    _configRequestHandle.Reset();
                }
                
            }

            return retVal;
        }

        /// <summary>
        /// Records which parsers were connected before anything changes. IP and port updates are
        /// applied in place, while protocol and device id changes stop the affected parsers. At the
        /// end only the parsers that were connected before are started again. Returns the same
        /// container it was given.
        /// </summary>
        public ConfigurationParameterAndValueContainer SetConfigurationsValues(ConfigurationParameterAndValueContainer configurations)
        {
            bool configRunning = _configFrameParser.IsConnected;
            bool dataRunning = _dataFrameParser.IsConnected;

            foreach (StandardConfiguration param in configurations.GetAllConfigurationsParameter())
            {
                switch (param.ParameterEnum)
                {
                    case StandardConfigurationEnum.STD_DEVICE_IP:
                        string ip = configurations.GetConfigurationValue<string>(param);

                        _configFrameParser.UpdateIp(ip);
                        _dataFrameParser.UpdateIp(ip);
                        break;
                    case StandardConfigurationEnum.ServerPort:
                        ushort serverPort = configurations.GetConfigurationValue<ushort>(param);

                        _configFrameParser.UpdateServerPort(serverPort);

                        // The data parser takes the server port too only when its own protocol is
                        // Udp.
                        if (_dataFrameParser.CommunicationProtocol == CommunicationProtocol.Udp)
                        {
                            _dataFrameParser.UpdateServerPort(serverPort);
                        }
                        break;
                    case StandardConfigurationEnum.ConnectionPort:
                        ushort connPort = configurations.GetConfigurationValue<ushort>(param);

                        _dataFrameParser.UpdateConnectionPort(connPort);

                        // When both parsers use Udp, the new connection port also becomes the data
                        // parser's server port.
                        if (_configFrameParser.CommunicationProtocol == _dataFrameParser.CommunicationProtocol &&
                            _dataFrameParser.CommunicationProtocol == CommunicationProtocol.Udp)
                        {
                            _dataFrameParser.UpdateServerPort(connPort);
                        }
                        break;
                    case StandardConfigurationEnum.CommandProtocol:
                        CommunicationProtocol commandProtocol = (CommunicationProtocol)configurations.GetConfigurationValue<byte>(param);

                        _configFrameParser.Stop();
                        _configFrameParser.CommunicationProtocol = commandProtocol;
                        break;
                    case StandardConfigurationEnum.DataProtocol:
                        CommunicationProtocol dataProtocol = (CommunicationProtocol)configurations.GetConfigurationValue<byte>(param);
                        _dataFrameParser.Stop();
                        _dataFrameParser.CommunicationProtocol = dataProtocol;
                        break;
                    case StandardConfigurationEnum.DeviceId:
                        ushort deviceId = configurations.GetConfigurationValue<ushort>(param);

                        _configFrameParser.Stop();
                        _configFrameParser.DeviceId = deviceId;

                        _dataFrameParser.Stop();
                        _dataFrameParser.DeviceId = deviceId;
                        break;
                    // Station name, PMU label and the connect-state flag are accepted but change
                    // nothing.
                    case StandardConfigurationEnum.StationName:
                        break;
                    case StandardConfigurationEnum.STD_PMU_ID_LABEL:
                        break;
                    case StandardConfigurationEnum.GatewayConnectState:
                        break;
                }
            }

            // A parser stopped above that was not connected beforehand stays stopped.
            if (configRunning)
            {
                _configFrameParser.Start();
            }
            
            if (dataRunning)
            {
                _dataFrameParser.Start();
            }

            return configurations;
        }

        /// <summary>
        /// Returns a status and a container; commands outside the switch return GatewayUnknownError
        /// with an empty container.
        /// </summary>
        public Tuple<GlobalCommon.PQZStatus, ConfigurationParameterAndValueContainer> SendPMUCommand(PMUCommandTypeEnum command)
        {
            ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();
            GlobalCommon.PQZStatus status = GlobalCommon.PQZStatus.GatewayUnknownError;

            switch (command)
            {
                // Both parser checks must hold; a parser that is initialized but not connected
                // also gets the error status.
                case PMUCommandTypeEnum.EnableRealTimeData:
                    // EnableRealTimeData and DisableRealTimeData send the device command of the
                    // same name. Both require an initialized and connected config parser,
                    // otherwise they return GatewayErrorHandlingWithChannelsAndPmu without
                    // sending.
                    if (_configFrameParser.IsInitialized && _configFrameParser.IsConnected)
                    {
                        _configFrameParser.SendDeviceCommand(DeviceCommand.EnableRealTimeData);
                        status = GlobalCommon.PQZStatus.OK;
                    }
                    else
                    {
                        status = GlobalCommon.PQZStatus.GatewayErrorHandlingWithChannelsAndPmu;
                    }

                    break;
                case PMUCommandTypeEnum.DisableRealTimeData:
                    if (_configFrameParser.IsInitialized && _configFrameParser.IsConnected)
                    {
                        _configFrameParser.SendDeviceCommand(DeviceCommand.DisableRealTimeData);
                        status = GlobalCommon.PQZStatus.OK;
                    }
                    else
                    {
                        status = GlobalCommon.PQZStatus.GatewayErrorHandlingWithChannelsAndPmu;
                    }

                    break;
                // Unlike the real-time commands, this sends without checking the parser. It then
                // waits for ConfigFrameParser_ReceivedHeaderFrame, and on success copies
                // HeaderData into SetupInformation.
                case PMUCommandTypeEnum.SendHeaderFrame:
                    _configFrameParser.SendDeviceCommand(DeviceCommand.SendHeaderFrame);

                    if (_headerRequestHandle.WaitOne(WAIT_HANDLE_TIMEOUT))
                    {
                        retVal.AddParamWithValue(StandardConfigurationEnum.SetupInformation, _headerFrame.HeaderData);
                        status = GlobalCommon.PQZStatus.OK;
                    }
                    else
                    {
                        retVal.AddParamWithValue(StandardConfigurationEnum.SetupInformation, "Failed to receive header frame.");

                        status = GlobalCommon.PQZStatus.GatewayErrorHandlingWithChannelsAndPmu;
                    }

                    _headerRequestHandle.Reset();
                    break;
                // The wait is on the configuration handle, which any received configuration frame
                // sets. The container gets only a message; the frame itself is stored by the
                // handler in ConfigurationFrame and ConnectedDevices.
                case PMUCommandTypeEnum.SendConfigurationFrame1:
                    _configFrameParser.SendDeviceCommand(DeviceCommand.SendConfigurationFrame1);

                    if (_configRequestHandle.WaitOne(WAIT_HANDLE_TIMEOUT))
                    {
                        retVal.AddParamWithValue(StandardConfigurationEnum.SetupInformation, "Successfully received configuration frame 1.");
                        status = GlobalCommon.PQZStatus.OK;
                    }
                    else
                    {
                        retVal.AddParamWithValue(StandardConfigurationEnum.SetupInformation, "Failed to receive configuration frame 1.");

                        status = GlobalCommon.PQZStatus.GatewayErrorHandlingWithChannelsAndPmu;
                    }
                    _configRequestHandle.Reset();
                    break;
                case PMUCommandTypeEnum.SendConfigurationFrame2:
                    _configFrameParser.SendDeviceCommand(DeviceCommand.SendConfigurationFrame2);

                    if (_configRequestHandle.WaitOne(WAIT_HANDLE_TIMEOUT))
                    {
                        retVal.AddParamWithValue(StandardConfigurationEnum.SetupInformation, "Successfully received configuration frame 2.");

                        status = GlobalCommon.PQZStatus.OK;
                    }
                    else
                    {
                        retVal.AddParamWithValue(StandardConfigurationEnum.SetupInformation, "Failed to receive configuration frame 2.");

                        status = GlobalCommon.PQZStatus.GatewayErrorHandlingWithChannelsAndPmu;
                    }

                    _configRequestHandle.Reset();

                    break;
            }

            return new Tuple<GlobalCommon.PQZStatus, ConfigurationParameterAndValueContainer>(status, retVal);
        }

        /// <summary>
        /// Empty when no device has been stored yet; otherwise the parameters of each device, built
        /// the same way as for the concentrators.
        /// </summary>
        public IEnumerable<MeasurementParameterBase> GetSupportedParameters()
        {
            var retVal = new List<MeasurementParameterBase>();

            if (ConnectedDevices.IsValueCreated)
            {
                foreach (var device in ConnectedDevices.Value.Values)
                {
                    retVal.AddRange(GetDeviceParameters(device));
                }
            }            

            return retVal;
        }

        /// <summary>
        /// Returns null, not an empty list, when the device dictionary was never created; once
        /// created but empty it returns an empty list.
        /// </summary>
        public IEnumerable<ParameterOfUnit> GetParametersOfUnit()
        {
            var retVal = new List<ParameterOfUnit>();

            if (!ConnectedDevices.IsValueCreated)
            {
                return null;
            }
            
            foreach (var device in ConnectedDevices.Value)
            {
                retVal.AddRange(GetParametersOfUnitForDevice(device.Value));
            }

            return retVal;
        }

        /// <summary>
        /// Per device, in order: phasors keep their own averaging type, analogs use Inst, digitals
        /// NoCalc, then one entry each for frequency and ROCOF.
        /// </summary>
        private IEnumerable<ParameterOfUnit> GetParametersOfUnitForDevice(PdcDevice device)
        {
            var parameterOfUnits = new List<ParameterOfUnit>();
            parameterOfUnits.AddRange(
               device.PhasorDefinitions.Select(
                   p => GetParameterOfUnit(p, device.StationName, p.AvgCalculation, FENROBEXType.Event)
                    )
                );

            parameterOfUnits.AddRange(
                device.AnalogDefinitions.Select(
                    p => GetParameterOfUnit(p, device.StationName, AvgCalculationType.Inst, FENROBEXType.Event)
                    )
                );

            parameterOfUnits.AddRange(
                device.DigitalDefinitions.Select(
                    p => GetParameterOfUnit(p, device.StationName, AvgCalculationType.NoCalc, FENROBEXType.Event)
                    )
                );
            parameterOfUnits.Add(GetParameterOfUnit(device.Frequency, device.StationName, AvgCalculationType.NoCalc, FENROBEXType.Event));
            parameterOfUnits.Add(GetParameterOfUnit(device.ROCOF, device.StationName, AvgCalculationType.NoCalc, FENROBEXType.Event));

            return parameterOfUnits;
        }

        /// <summary>
        /// Returns an empty string when mappings were never set or serialization throws.
        /// </summary>
        public string GetCustomMapping()
        {
            try
            {
                if (CustomMappings.IsValueCreated)
                {
                    return CustomMappings.Value.SerializeCustomMappingToXml();
                }
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// Reading Value creates the set if needed. The XML is loaded into it and the set is handed
        /// to the processor. Parameters built earlier are not rebuilt; the mapping applies from the
        /// next GenerateParameter or GetParameterOfUnit call.
        /// </summary>
        public GlobalCommon.PQZStatus SetCustomMapping(string serializedXml)
        {
            try
            {
                CustomMappings.Value.DeserializeCustomMappingFromXml(serializedXml);

                MeasurementProcessor.SetCustomMappings(CustomMappings.Value);

                return GlobalCommon.PQZStatus.OK;
            }
            catch
            {
                return GlobalCommon.PQZStatus.GatewayCommandsFailed;
            }
        }

        /// <summary>
        /// With isPublishData true, starts the configuration parser and waits up to 60 seconds for
        /// the connection signal. On a signal it gives the data parser the latest configuration
        /// frame, if any, and starts it; on a timeout the data parser is not started. With false,
        /// both parsers are stopped, data first. Any exception becomes GatewayCommandsFailed.
        /// </summary>
        public GlobalCommon.PQZStatus ChangeDataAcquisitionState(bool isPublishData)
        {
            try
            {
                GlobalCommon.PQZStatus configFrameStatus = GlobalCommon.PQZStatus.GatewayUnknownError;
                GlobalCommon.PQZStatus dataFrameStatus = GlobalCommon.PQZStatus.GatewayUnknownError;

                if (isPublishData)
                {
                    _configFrameParser.Start();

                    if (_connectionHandle.WaitOne(WAIT_HANDLE_TIMEOUT))
                    {
                        if (ConfigurationFrame != null)
                        {
                            _dataFrameParser.ConfigurationFrame = ConfigurationFrame;
                        }

                        _dataFrameParser.Start();
                    }

                    // Reset after the wait on either outcome, so a later wait needs a new signal.
                    _connectionHandle?.Reset();
                }
                else
                {
                    _dataFrameParser.Stop();
                    _configFrameParser.Stop();
                }

                if (configFrameStatus == dataFrameStatus && dataFrameStatus == GlobalCommon.PQZStatus.OK)
                {
                    return GlobalCommon.PQZStatus.OK;
                }
                else
                {
                    return GlobalCommon.PQZStatus.GatewayErrorHandlingWithChannelsAndPmu;
                }
            }
            catch
            {
                // error while publishing data,
                return GlobalCommon.PQZStatus.GatewayCommandsFailed;
            }
        }

        /// <summary>
        /// Only sends the device command through the configuration parser; unlike
        /// FrameParser_ReceivedCommandFrame it leaves the concentrators alone.
        /// </summary>
        public void DisableRealTimeCommand()
        {
            _configFrameParser.StopRealTimeData();
        }

        public void EnableRealTimeCommand()
        {
            _configFrameParser.StartRealTimeData();
        }

        /// <summary>
        /// The processor gets the current device parameters and both ids before the concentrator is
        /// started, so it starts with them in place.
        /// </summary>
        public GlobalCommon.PQZStatus TryStartDatabaseConcentrator(Guid componentId)
        {
            MeasurementProcessor.SetParametersToProcess<DatabaseConcentrator>(GetSupportedParameters());
            MeasurementProcessor.SetComponentId(componentId);
            MeasurementProcessor.SetConnectionId(ConnectionId);
            return MeasurementProcessor.StartDatabaseConcentrator(HostBinaryCallback, FrameRate);
        }

        public GlobalCommon.PQZStatus TryStopDatabaseConcentrator()
        {
            return MeasurementProcessor.StopConcentrator<DatabaseConcentrator>();
        }

        /// <summary>
        /// Uses RealTimeParameters as callers have filled it; an unfilled set starts the
        /// concentrator with no parameters.
        /// </summary>
        public GlobalCommon.PQZStatus TryStartRealTimeConcentrator(Guid componentId)
        {
            MeasurementProcessor.SetParametersToProcess<RealTimeConcentrator>(RealTimeParameters.Value);
            MeasurementProcessor.SetComponentId(componentId);
            MeasurementProcessor.SetConnectionId(ConnectionId);
            return MeasurementProcessor.StartRealtimeConcentrator(HostBinaryCallback, FrameRate);
        }

        public GlobalCommon.PQZStatus TryStopRealTimeConcentrator()
        {
            return MeasurementProcessor.StopConcentrator<RealTimeConcentrator>();
        }

        /// <summary>
        /// Tcp yields only the command-protocol key and ignores port. Udp yields the data-protocol
        /// key plus the connection-port key with port, for example Udp and 4712 give "&lt;data
        /// key&gt;=Udp; &lt;port key&gt;=4712;". Any other value adds nothing to the string.
        /// </summary>
        private string ProtocolKeyValuePair(CommunicationProtocol protocol, uint port)
        {
            switch (protocol)
            {
                case CommunicationProtocol.Tcp:
                    return $"{StandardConfigurationEnum.CommandProtocol.ToGsfConnectionString()}=Tcp;";
                case CommunicationProtocol.Udp:
                    return $"{StandardConfigurationEnum.DataProtocol.ToGsfConnectionString()}=Udp; {StandardConfigurationEnum.ConnectionPort.ToGsfConnectionString()}={port};";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The data parser's connection events go to the same two handlers, which act only when the
        /// sender is a configuration parser.
        /// </summary>
        private void RegisterEventHandlers()
        {
            // register config frame parser event handlers

            _configFrameParser.ReceivedConfigurationFrame += FrameParser_ReceivedConfigurationFrame;
            _configFrameParser.ReceivedCommandFrame += FrameParser_ReceivedCommandFrame;
            _configFrameParser.ConnectionEstablished += FrameParser_ConnectionEstablished;
            _configFrameParser.ConnectionTerminated += FrameParser_ConnectionTerminated;
            _configFrameParser.ReceivedDevice += ConfigFrameParser_ReceivedDevice;
            _configFrameParser.ReceivedHeaderFrame += ConfigFrameParser_ReceivedHeaderFrame;

            // register data frame parser event handlers

            _dataFrameParser.ConnectionEstablished += FrameParser_ConnectionEstablished;
            _dataFrameParser.ConnectionTerminated += FrameParser_ConnectionTerminated;
            _dataFrameParser.NewMeasurements += DataFrameParser_NewMeasurements;
        }

        /// <summary>
        /// The header is stored before the handle is set, because SendPMUCommand reads _headerFrame
        /// right after its wait returns.
        /// </summary>
        private void ConfigFrameParser_ReceivedHeaderFrame(object sender, GSF.EventArgs<IHeaderFrame> e)
        {
            _headerFrame = e.Argument;
            _headerRequestHandle.Set();
        }

        /// <summary>
        /// A null device is ignored, and a new id is added with no further work. For a known id,
        /// when the stored instance and the new one differ by !=, both concentrators get this
        /// device's parameters. An InsertParametersOfUnits request for the component is then
        /// serialized and passed to HostBinaryCallback. In every case the new device replaces the
        /// stored one.
        /// </summary>
        private void ConfigFrameParser_ReceivedDevice(object sender, GSF.EventArgs<PdcDevice> e)
        {
            var device = e.Argument;

            if (device == null)
            {
                return;
            }

            ConnectedDevices.Value.AddOrUpdate(device.IdCode, device, (k, d) =>
            {
                if (d != device)
                {
                    MeasurementProcessor.SetParametersToProcess<DatabaseConcentrator>(GetDeviceParameters(device));
                    MeasurementProcessor.SetParametersToProcess<RealTimeConcentrator>(GetDeviceParameters(device));
                    string output = ParameterOfUnitUtils.WriteParammeterOfUnits(GetParametersOfUnitForDevice(device));

                    var param = new ConfigurationParameterAndValueContainer();
                    param.AddParamWithValue(StandardConfigurationEnum.ParametersOfUnits, output);
                    var recordInsert = new OperationRequestRecord(ComponentId, OperationType.InsertParametersOfUnits, param);

                    var request = new FENROBEXRequest();
                    request.AddRecord(recordInsert);

                    byte[] binMsg = PQZBinaryWriter.WriteMessage(request);
                    HostBinaryCallback?.Invoke(binMsg);
                }

                return device;
            });
        }

        #region [ PDC Event Handlers ]

        /// <summary>
        /// Each measurement is cached under its channel name, a later one in the same batch
        /// overwriting an earlier one, and then the whole batch goes to the processor.
        /// </summary>
        private void DataFrameParser_NewMeasurements(object sender, GSF.EventArgs<IEnumerable<GSF.TimeSeries.IMeasurement>> e)
        {
            foreach (GSF.TimeSeries.IMeasurement measurement in e.Argument)
            {
                _lastMeasurements[ChannelParameterName(measurement.Key.Source)] = measurement;
            }
            MeasurementProcessor.SortMeasurements(e.Argument);
        }

        /// <summary>
        /// The parameter name of a measurement's source, as the concentrators name them: a phasor
        /// "station.Phasor.type.label.value" is "station.label.value", an analog or digital "station.type.label" is
        /// "station.label", frequency and ROCOF keep their source.
        /// </summary>
        private static string ChannelParameterName(string source)
        {
            // Example: five parts S1, Phasor, V, VA, Magnitude give S1, VA and Magnitude joined by
            // the separator. Three parts S1, Analog, A1 give S1 and A1. Any other shape, such as
            // four parts, is returned unchanged.
            string[] values = source.Split(Constants.NAME_SEPARATOR);
            if (values.Length == 5 && values[1] == FENROBEX.PDC.Enums.ParamTypeEnum.Phasor.ToString())
            {
                return $"{values[0]}{Constants.NAME_SEPARATOR}{values[3]}{Constants.NAME_SEPARATOR}{values[4]}";
            }
            if (values.Length == 3 && (values[1] == FENROBEX.PDC.Enums.ParamTypeEnum.Analog.ToString() || values[1] == FENROBEX.PDC.Enums.ParamTypeEnum.Digital.ToString()))
            {
                return $"{values[0]}{Constants.NAME_SEPARATOR}{values[2]}";
            }
            return source;
        }

        /// <summary>
        /// The last value the device sent for each requested parameter; parameters it has not sent are left out.
        /// </summary>
        public Tuple<GlobalCommon.PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>> GetParametersValues(IEnumerable<MeasurementParameterBase> parameters)
        {
            // Looks each parameter up by GroupCode in the cache and converts the value to a float
            // marked Good. The status reflects only IsConnected; nothing here clears the cache, so
            // values from before a disconnect are still returned.
            Dictionary<MeasurementParameterBase, BaseValue> values = new Dictionary<MeasurementParameterBase, BaseValue>();
            foreach (MeasurementParameterBase parameter in parameters)
            {
                if (_lastMeasurements.TryGetValue(parameter.GroupCode, out GSF.TimeSeries.IMeasurement measurement))
                {
                    values[parameter] = new BaseDataValue<float>((float)measurement.Value, FENROBEXType.REAL4, DataValueStatus.Good);
                }
            }
            return Tuple.Create(IsConnected ? GlobalCommon.PQZStatus.OK : GlobalCommon.PQZStatus.FAILED_TO_CONNECT, values);
        }

        /// <summary>
        /// Only the configuration parser's termination clears IsConnected; the data parser's is
        /// ignored by the sender check.
        /// </summary>
        private void FrameParser_ConnectionTerminated(object sender, EventArgs e)
        {
            if (sender is PdcContracts.IConfigurationFrameParser pdcConfigFrameParser)
            {
                IsConnected = false;
                _logger.LogInfo($"The following connection has terminated: {pdcConfigFrameParser.ConnectionInfo}");
            }
        }

        /// <summary>
        /// Only the configuration parser's connection signals Connect and
        /// ChangeDataAcquisitionState.
        /// </summary>
        private void FrameParser_ConnectionEstablished(object sender, EventArgs e)
        {
            if (sender is PdcContracts.IConfigurationFrameParser pdcConfigFrameParser)
            {
                _connectionHandle.Set();
                _logger.LogInfo($"Connection with the following parameters has been established: {pdcConfigFrameParser.ConnectionInfo}");
            }
        }

        /// <summary>
        /// Commands sent by the device: Disable stops real-time data and the real-time
        /// concentrator, Enable starts both, the concentrator with Guid.Empty as component id. The
        /// concentrator statuses are dropped, and other commands are ignored.
        /// </summary>
        private void FrameParser_ReceivedCommandFrame(object sender, GSF.EventArgs<ICommandFrame> e)
        {
            switch (e.Argument.Command)
            {
                case DeviceCommand.DisableRealTimeData:
                    _configFrameParser.StopRealTimeData();
                    TryStopRealTimeConcentrator();
                    return;
                case DeviceCommand.EnableRealTimeData:
                    _configFrameParser.StartRealTimeData();
                    TryStartRealTimeConcentrator(Guid.Empty);
                    return;
            }
        }

        /// <summary>
        /// Stores the frame, pauses the data parser to apply it, adds new devices, takes the frame
        /// rate, restarts the data parser if it was running, and signals both handles. Signalling
        /// comes last so that anyone woken sees the devices and the rate already updated.
        /// </summary>
        private void FrameParser_ReceivedConfigurationFrame(object sender, GSF.EventArgs<IConfigurationFrame> e)
        {
            // store latest config frame (when change is detected, most likely new will be passed as an argument)
            ConfigurationFrame = e.Argument;

            bool dataProcessingActive = false;

            // if the data frame parser is started stop and set configuration and restart it 
            // (this is by the pdc Gateway implementation - in case PMU does not send config at the start)
            if (_dataFrameParser.IsInitialized)
            {
                // The data parser is stopped so the new configuration frame can be applied. It
                // restarts only if it was started before, connected yet or not.
                dataProcessingActive = _dataFrameParser.Enabled;
                _dataFrameParser.Stop();
                _dataFrameParser.ConfigurationFrame = ConfigurationFrame;
            }

            // parse devices from configuration frame and their measurement which is currently not being processed.

            foreach (var device in ConfigurationFrame.Cells)
            {
                // GetOrAdd keeps the stored device for an id already present, so a changed cell
                // for a known id does not update it here; ConfigFrameParser_ReceivedDevice is what
                // replaces devices.
                ParseDeviceFromConfigCell(device);
            }

            // Replaces the rate from Initialize; concentrators started after this use the device's
            // rate.
            FrameRate = ConfigurationFrame.FrameRate;

            if (dataProcessingActive)
            {
                _dataFrameParser.Start();
            }

            // set the connection wait handle
            _connectionHandle?.Set();
            _configRequestHandle?.Set();
        }

        /// <summary>
        /// MapConfigurationCell runs only when the id is absent; the stored or newly added device
        /// is returned.
        /// </summary>
        private PdcDevice ParseDeviceFromConfigCell(IConfigurationCell device)
        {
            return ConnectedDevices.Value.GetOrAdd(device.IDCode, (id) =>
            {
                PdcDevice newDevice = new PdcDevice();
                // update fields from the config cell
                newDevice.MapConfigurationCell(device);
                return newDevice;
            });
        }

        #endregion

        /// <summary>
        /// Names each channel "&lt;cleaned station&gt;.&lt;definition&gt;", using ToString for
        /// phasor, analog and digital definitions and Name for frequency and ROCOF. Phasors keep
        /// their own averaging type, analogs use Inst, and digitals, frequency and ROCOF use
        /// NoCalc.
        /// </summary>
        private List<MeasurementParameterBase> GetDeviceParameters(PdcDevice device)
        {
            var retVal = new List<MeasurementParameterBase>();
            var stationName = device.StationName.CleanName();

            retVal.AddRange(device.PhasorDefinitions.Select(p =>
            GenerateParameter($"{stationName}.{p}", p.AvgCalculation)
            ));

            retVal.AddRange(device.AnalogDefinitions.Select(p => 
            GenerateParameter($"{stationName}.{p}", AvgCalculationType.Inst)
            ));

            retVal.AddRange(device.DigitalDefinitions.Select(p => 
            GenerateParameter($"{stationName}.{p}", AvgCalculationType.NoCalc)
            ));

            retVal.Add(GenerateParameter($"{stationName}.{device.Frequency.Name}", AvgCalculationType.NoCalc));
            retVal.Add(GenerateParameter($"{stationName}.{device.ROCOF.Name}", AvgCalculationType.NoCalc));

            return retVal;
        }

        /// <summary>
        /// Checks if parameter exists in dictionary, and call appropriate method to generate parameter
        /// </summary>
        /// <param name="paramStr">Parameter string to check and generate</param>
        /// <param name="avgType">Calculation type, used if its custom parameter</param>
        /// <param name="paramType">Parameter type</param>
        /// <returns>Newly generated parameter</returns>
        private MeasurementParameterBase GenerateParameter(string paramStr, AvgCalculationType avgType, FENROBEXType paramType = FENROBEXType.Event)
        {
            CustomParameterMapping info;
            // A mapping match turns the custom name into the mapping's standard parameter, and
            // avgType is not used in that branch; otherwise a custom parameter is built under the
            // same name.
            if ((info = CheckCustomMapping(paramStr)) != null)
            {
                return MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(info.StandardName, paramType,
                    null, true);
            }
            else
            {
                return GenerateCustomParameter(paramStr, avgType, paramType);
            }
        }

        /// <summary>
        /// Every custom parameter gets the same fixed ISN interval, no calculation base,
        /// time-domain quantity and fixed unit, and differs only by name, averaging type and type.
        /// </summary>
        private MeasurementParameterBase GenerateCustomParameter(string paramName, AvgCalculationType avgCalculationType, FENROBEXType paramType = FENROBEXType.Event)
        {
            return new Data.Measurements.CustomParameter.CustomMeasurementParameter(paramName,
                paramType, new SyncInterval(IntervalSynchronized.ISN), CalculationBase.None,
                QuantityEnum.TimeDomain, avgCalculationType, details: new MeasurmentsParameterDetails(new StandartUnits((UnitsEnum)41), ""));
        }

        /// <summary>
        /// Builds the same "&lt;cleaned station&gt;.&lt;channel&gt;" name as GetDeviceParameters,
        /// then either a standard parameter from a matching mapping or a custom one. It wraps the
        /// result in a ParameterOfUnit with local positioning, ISN interval, fixed fetch settings,
        /// the channel's type and the parameter details written as XML.
        /// </summary>
        private ParameterOfUnit GetParameterOfUnit(ChannelDefinition channelDefinition, string stationName, AvgCalculationType avgType, FENROBEXType paramType = FENROBEXType.Event)
        {
            stationName = stationName.CleanName();
            MeasurementParameterBase param;
            CustomParameterMapping info;
            if ((info = CheckCustomMapping($"{stationName}.{channelDefinition.Name}")) != null)
            {
                param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(info.StandardName, paramType,
                    null, true) as Data.Measurements.StandardParameter.StandardMeasurementParameter;

                // For a mapped parameter the units and description come from the mapping,
                // replacing whatever the factory gave.
                param.IsHarmonicParameter = false;
                param.Details = new MeasurmentsParameterDetails(new StandartUnits(info.Units), info.Description);
            }
            else
            {
                param = GenerateCustomParameter($"{stationName}.{channelDefinition.Name}", avgType, paramType);
            }

            return new ParameterOfUnit(param.ToString(), (byte)PositioningTypeEnum.Local,
                IntervalSynchronized.ISN.ToString(), SupportInstantParameterEnum.CannotSupportInstantParameter,
                SupportFetchingMethodEnum.FetchingOnlyWithAvgCalculationType, FetchingMethodEnum.ApplyingAvgCalculationType,
                0, true, true, channelDefinition.ChannelType, paramType, PQZxmlWriter.WriteMeasurementsParameterDetails(param.Details, true));
        }

        /// <summary>
        /// Matches the exact string "&lt;cleaned station&gt;.&lt;custom name&gt;" against prmStr,
        /// whose station part callers clean the same way; the first match wins. Returns null when
        /// no mapping was ever loaded.
        /// </summary>
        private CustomParameterMapping CheckCustomMapping(string prmStr)
        {
            if (CustomMappings.IsValueCreated)
            {
                return CustomMappings.Value.FirstOrDefault(c => $"{c.StationName.CleanName()}{'.'}{c.CustomName}".Equals(prmStr));
            }
            return null;
        }
        
        /// <summary>
        /// Passes the interval straight to the processor; this class keeps no copy of it.
        /// </summary>
        internal void SetRealTimeSyncInterval(SyncInterval sync)
        {
            MeasurementProcessor.SetRealTimeSyncInterval(sync);
        }

        #endregion [ Methods ]
    }
}
