/*
 * Connects FENROBEX records containers to an in-process PQZ gateway addon. Requests go out as PQZ
 * XML text, as UTF-8 bytes of that XML, or as PQZ binary, and replies are read back into
 * containers. Each connection ID gets the ProtocolMapping chosen from its component's PQZ protocol
 * version. OpenConnection stores that mapping under a reader-writer lock, every writer and reader
 * looks it up by connection ID, and CloseConnection removes it, so a connection must be opened
 * before it is used. RequestDevice also answers supported-parameter and real-time start/stop
 * requests itself, keeping one RealTimePQZDevice per connection. Asynchronous replies and bursts
 * come in through the overridden callbacks, which parse them and forward them to LinkMessage or
 * LinkBirstMessage.
 */
using FENROBEX.AddOn.HostView;
using FENROBEX.Compression;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Server.EmbededGateway;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers.RealTimePQZ;
using FENROBEX.Server.Managers.Components;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace FENROBEX.Server.Managers.AddOn.AddOnWrappers
{
    /// <summary>
    /// Wrapper for the embedded PQZ gateway addon (runs on the local computer)
    /// </summary>
    public class PQZGatewayWrapper : GatewayWrapper
    {
        /// <summary>
        /// Protocol mapping per connection ID. Every access in this class goes through
        /// _protocolLock: writes in OpenConnection and CloseConnection, reads in GetMapping and
        /// BinaryBurst.
        /// </summary>
        private Dictionary<Guid, ProtocolMapping> _protocolMap = new Dictionary<Guid, ProtocolMapping>();
        ReaderWriterLockSlim _protocolLock = new ReaderWriterLockSlim();
      
        private bool _isGetRealTimeData;
        /// <summary>
        /// One real-time device per connection ID. RequestDevice creates an entry the first time a
        /// real-time or supported-parameters request needs one, and reuses it afterwards.
        /// </summary>
        private Dictionary<Guid, RealTimePQZDevice> _realTimePerDeviceCollection = new Dictionary<Guid, RealTimePQZDevice>();

        /// <summary>
        /// StartAddon is always called with both flags true, whatever values are passed here, so
        /// this wrapper is always set up as embedded and licence-free.
        /// </summary>
        internal PQZGatewayWrapper(bool isLicenceValid, bool isEmbedded)
        {
            _isGetRealTimeData = false;
            StartAddon(true, true);
        }

        /// <summary>
        /// Sets a fixed identity: no licence required, embedded, code "PQZ", protocol version 1,
        /// run locally. Each call creates a new PQZGateway instance as the Addon.
        /// </summary>
        protected override void StartAddon(bool isLicenceValid, bool isEmbedded)
        {
            this.IsLicenseRequired = false;
            this._isEmbedded = true;
            this._Code = "PQZ";
            this.Addon = new PQZGateway();
            this._PQZVersion = 1;
            this.IsRunOnLocal = true;
            // The details report the licence as valid whatever isLicenceValid holds. Only
            // isEmbedded is passed through from the caller.
            this.AddOnDetails = new FENROBEX.Data.Common.AddOns.AddOnDetails(
                                                    code: "PQZ gateway",
                                                    version: new Version(1, 0, 0, 0),
                                                    releaseNotes: "",
                                                    isLicenseValid: true,
                                                    isEmbedded: isEmbedded,
                    addOnType: GetAddOnType());
            this.AddOnDetails.DisplayName = "PQZ gateway";

        }    

        /// <summary>
        /// When isEnableOpenConnection is false, no base connection is opened and the out ID is
        /// Guid.Empty. The mapping is then stored under Guid.Empty, so every such call shares, and
        /// overwrites, that one slot.
        /// </summary>
        public override IOperationStatus OpenConnection(Guid componentID, Action<Guid, Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> callback, Action<Guid, FENROBEXRecordsContainer, IOperationStatus, Exception> burstCallback, out Guid connectionID, bool isEnableOpenConnection = true)
        {
            IOperationStatus ost;
            if (isEnableOpenConnection)
                ost = base.OpenConnection(componentID, callback, burstCallback, out connectionID, true);
            else
            {
                // Gives the disabled path a success status, so the mapping lookup below still runs
                // for it.
                ost = new PQZGatewayOperationStatus(StatusCode.Success, "");
                connectionID = Guid.Empty;
            }
          
            if (ost.StatusCode == StatusCode.Success)
            {
                // The version string comes from the component's last stored PQZProtocolVersion
                // configuration. The add-on manager turns that string into the mapping used by
                // every later writer and reader on this connection.
                string ver = SolsaVelsManager.Instance.GetPhysicalComponent(componentID)
                                                    .GetLastConfiguration<string>(StandardConfigurationEnum.PQZProtocolVersion);

                ProtocolMapping protocolMap = FENROBEXAddOnManager.Instance.GetPQZProtocolMapping(ver);
                // Takes the write lock because readers may be using the map at the same time.
                // Indexer assignment replaces an existing entry for the same ID, where Add would
                // throw.
                _protocolLock.EnterWriteLock();
                try
                {
                    _protocolMap[connectionID] = protocolMap;
                }
                finally
                {
                    _protocolLock.ExitWriteLock();
                }
            }

            return ost;
        }
        /// <summary>
        /// Drops the mapping before the base close. Remove on an unknown ID does nothing, and later
        /// lookups for this ID return a null mapping.
        /// </summary>
        public override IOperationStatus CloseConnection(Guid connectionID)
        {
            _protocolLock.EnterWriteLock();
            try
            {
                _protocolMap.Remove(connectionID);
            }
            finally
            {
                _protocolLock.ExitWriteLock();
            }

            return base.CloseConnection(connectionID);
        }

        /// <summary>
        /// Picks the encoding by connection type. Any other type returns a null status, so callers
        /// must handle null.
        /// </summary>
        public override IOperationStatus RequestDeviceAsync(Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request, GatewayConnectionTypeEnum gatewayConnectionType)
        {
            switch (gatewayConnectionType)
            {
                case GatewayConnectionTypeEnum.BinaryAsXML:
                    return RequestDeviceAsyncBinaryAsXML(ConnectionID, requestID, request);
                case GatewayConnectionTypeEnum.Binary:
                    return RequestDeviceAsyncBinary(ConnectionID, requestID, request);
                case GatewayConnectionTypeEnum.XML:
                    return RequestDeviceAsyncXML(ConnectionID, requestID, request);
                default:
                    return null;

            }
        }

        /// <summary>
        /// The XML is written with the connection's mapping and sent through the string overload of
        /// the addon.
        /// </summary>
        public IOperationStatus RequestDeviceAsyncXML(Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request)
        {
            ProtocolMapping protocolMapping = GetMapping(ConnectionID);

            //convert request to xml
            string xmlMessage = PQZxmlWriter.WriteMessage(request, true, protocolMapping);
            //send request to client
            return Addon.RequestDeviceAsync(ConnectionID, requestID, xmlMessage);
        }

        /// <summary>
        /// there are cases that gateway request is BinaryAsXML, but driver is older than that version
        /// so old driver does not support binaryAsXML, in this case we need to change request to xml and reulst to binary
        /// </summary>
        /// <returns></returns>
        public IOperationStatus RequestDeviceAsyncBinaryAsXML(Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request)
        {

            ProtocolMapping protocolMapping = GetMapping(ConnectionID);

            //convert request to xml
            string xmlMessage = PQZxmlWriter.WriteMessage(request, true, protocolMapping);
            // Sends the same XML text as bytes through the byte[] overload, so XML travels over
            // the binary channel.
            byte[] msgBinary = Encoding.UTF8.GetBytes(xmlMessage);
            //send request to client
            return Addon.RequestDeviceAsync(ConnectionID, requestID, msgBinary);

        }

        /// <summary>
        /// Encodes with the connection's mapping. If the connection was never opened, the mapping
        /// passed on is null.
        /// </summary>
        public IOperationStatus RequestDeviceAsyncBinary(Guid ConnectionID, Guid requestID, FENROBEXRecordsContainer request)
        {
            ProtocolMapping protocolMapping = GetMapping(ConnectionID);
            byte[] message = PQZBinaryWriter.WriteMessage(request, protocolMapping);

            IOperationStatus ost = Addon.RequestDeviceAsync(ConnectionID, requestID, message);
            return ost;
        }

        /// <summary>
        /// Old implemetation, send request to gateway and recieve result the return xml message for each request
        /// </summary>
        public FENROBEXResponse RequestXML(FENROBEXRequest req)
        {
            // Synchronous string round trip with no protocol mapping on either side. The `as` cast
            // gives null when the reply is not a FENROBEXResponse.
            string reqToSend = PQZxmlWriter.WriteMessage(req, true, null);
            string res = Addon.Request(reqToSend);
            FENROBEXResponse resultContainer = PQZxmlReader.ReadMessage(res, null) as FENROBEXResponse;
            return resultContainer;
        }

        /// <summary>
        /// Synchronous binary round trip. A null Addon gives a null response and a null status, not
        /// an error status.
        /// </summary>
        public override IOperationStatus RequestBinary(Guid componentID, Guid connectionID, Guid requestID, FENROBEXRecordsContainer request, out FENROBEXRecordsContainer response)
        {
            if (Addon == null)
            {
                response = null;
                return null;
            }
            ProtocolMapping protocolMapping = GetMapping(connectionID);

            response = null;
            byte[] message = null;


            //send request to client
            byte[] requestBinary = PQZBinaryWriter.WriteMessage(request, protocolMapping);
            // The reply bytes are decoded only on success. On any other status the caller gets the
            // addon's status with a null response.
            IOperationStatus ost = Addon.RequestDevice(connectionID, requestID, requestBinary, out message);
            if (ost.StatusCode == StatusCode.Success)
            {
                //convert binary to container
                response = PQZBinaryReader.ReadMessage(message, protocolMapping);

            }
            return ost;
        }
        /// <summary>
        /// Four paths: supported-parameters queries and real-time start/stop are answered locally,
        /// get-instant requests have their parameters rewritten and restored, and everything else
        /// is sent as UTF-8 XML with a binary reply. Any path that does not assign response leaves
        /// it null.
        /// </summary>
        public override IOperationStatus RequestDevice(Guid componentID,
                                                        Guid connectionID,
                                                        Guid requestID,
                                                        FENROBEXRecordsContainer request,
                                                        out FENROBEXRecordsContainer response,
                                                        bool isRealTimeOperationRequest = false)
        {
            response = null;
            byte[] requestBinaryResult = null;
            ProtocolMapping protocolMapping = GetMapping(connectionID);

            // First() throws on an empty container. Each cast yields null when the first record is
            // not of that type.
            OperationRequestRecord operationRecord = (request.GetRecords().First() as OperationRequestRecord);
            GetInstantDataRecord getInstantRecord = (request.GetRecords().First() as GetInstantDataRecord);
            // Replaced by the out argument on the paths that call
            // CheckSupportedParametersForRealTime.
            Dictionary<MeasurementParameterBase, MeasurementParameterBase> realTimeRequestedParameterToBestParameter = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();

            // Answered from the protocol mapping alone; nothing is sent to the device on this
            // path.
            if (operationRecord != null &&  operationRecord.OperationType == FENROBEX.Data.RecordsContainer.OperationType.GetSupportedParameters)
            {



                IOperationStatus operationresult =CheckSupportedParametersForRealTime(requestID, protocolMapping, operationRecord, isRealTimeOperationRequest, out response, out realTimeRequestedParameterToBestParameter);
                // For real-time callers, the chosen requested-to-best parameter map is also handed
                // to the connection's real-time device, which is created here if needed.
                if (isRealTimeOperationRequest)
                {

                    RealTimePQZDevice realTimeDevice;
                    if (!_realTimePerDeviceCollection.TryGetValue(connectionID, out realTimeDevice))
                    {
                        realTimeDevice = new RealTimePQZDevice(Addon, componentID);
                        _realTimePerDeviceCollection[connectionID] = realTimeDevice;
                    }
                    // Gives the device the latest requested-to-best pairs from this check.
                    realTimeDevice.UpdateRequestParametersToBestParameters(realTimeRequestedParameterToBestParameter);
                }
                return operationresult;
            }
            else
            {
                //deal with realtime parameters==============================================
                if (isRealTimeOperationRequest)
                {
                    RealTimePQZDevice realTimeDevice;
                    //if not exist real time device - create new 
                    if (!_realTimePerDeviceCollection.TryGetValue(connectionID, out realTimeDevice))
                    {
                        // A real-time request must carry an OperationRequestRecord first, because
                        // operationRecord is dereferenced without a null check here and in the
                        // switch.
                        realTimeDevice = new RealTimePQZDevice(Addon, componentID);
                        _realTimePerDeviceCollection[connectionID] = realTimeDevice;

                        // Only on the first StartRealTime for a connection is the device seeded
                        // with best parameters. The response from this check is overwritten by
                        // InitRealTimeData.
                        if (operationRecord.OperationType == FENROBEX.Data.RecordsContainer.OperationType.StartRealTime)
                        {
                            //Trigger that you need to init the real time device
                            CheckSupportedParametersForRealTime(requestID, protocolMapping, operationRecord, isRealTimeOperationRequest, out response, out realTimeRequestedParameterToBestParameter);
                            realTimeDevice.UpdateRequestParametersToBestParameters(realTimeRequestedParameterToBestParameter);
                        }
                    }
                    // Only start and stop are handled. Any other operation type returns UNCNOWN
                    // with a null response.
                    switch (operationRecord.OperationType)
                    {
                        case FENROBEX.Data.RecordsContainer.OperationType.StartRealTime:
                           // Returns a success reply built locally; the selected parameters are
                           // handed to the device.
                           return  InitRealTimeData(connectionID, requestID, realTimeDevice, operationRecord, protocolMapping, out response);
                           
                          

                        case FENROBEX.Data.RecordsContainer.OperationType.StopRealTime:
                            return StopRealTime(realTimeDevice, requestID, out response);

                        default:
                            return new PQZGatewayOperationStatus(StatusCode.UNCNOWN,"");

                    }
                }
                else if (getInstantRecord != null)
                {
                    // Keys are the substitute parameters actually sent; values are the caller's
                    // originals. The reply is relabelled through this map.
                    Dictionary<MeasurementParameterBase, MeasurementParameterBase> getInstantRequestedParameterToBestParameter = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
                    List<MeasurementParameterBase> paramerers = new List<MeasurementParameterBase>();


                    foreach (var param in getInstantRecord.Parameters)
                    {
                        NetworkFeederMeasurementParameter param_networkFeeder = param as NetworkFeederMeasurementParameter; //Ion v3
                        if (param_networkFeeder != null && param_networkFeeder.Group == FENROBEX.Data.Measurements.Enums.Group.NetworkFeeder)
                        {
                            // A network-feeder parameter is sent as a channel parameter with
                            // channel 209u, copying its sync interval, calculation base, quantity
                            // and averaging type.
                            ChannelMeasurementParameter param_Channel = new ChannelMeasurementParameter(209u, FENROBEX.Data.Measurements.Enums.Group.NetworkFeeder, param_networkFeeder.SyncInterval, param_networkFeeder.CalcultionBase, param_networkFeeder.Quantity, param_networkFeeder.AvgType);
                            // Dictionary.Add throws ArgumentException if an equal substitute is
                            // already a key, which aborts the whole request.
                            getInstantRequestedParameterToBestParameter.Add(param_Channel, param_networkFeeder);    //For response - example: channel 5 get's network feeder 0
                            paramerers.Add(param_Channel);
                        }
                        else if (param.GetGroupName() == FENROBEX.Data.Measurements.Enums.Group.GlobalPerTest.ToString())
                        {
                            // Cloned so the caller's parameter keeps its own sync interval. Only
                            // the copy sent to the device is set to Global.
                            MeasurementParameterBase param_clone = param.Clone() as MeasurementParameterBase;
                            param_clone.SyncInterval = new FENROBEX.Data.Measurements.SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.Global);
                            getInstantRequestedParameterToBestParameter.Add(param_clone, param);    //For response - Ex. var => Global_value, var => 43_value
                            paramerers.Add(param_clone);
                        }
                        else
                        {
                            // Parameters needing no substitute are sent unchanged and come back
                            // without relabelling.
                            paramerers.Add(param);
                        }
                    }
                    // The record object is the same one already in the container. It is removed
                    // and added again so the container holds it with the rewritten parameter list.
                    getInstantRecord.Parameters = paramerers;
                    request.RemoveRecord(0);
                    request.AddRecord(getInstantRecord);                    
                    // Same encoding as the generic path: XML text with the connection mapping,
                    // sent as UTF-8 bytes, with the reply read as binary.
                    string reqToSend = PQZxmlWriter.WriteMessage(request, true, protocolMapping);
                    byte[] msgBinary = Encoding.UTF8.GetBytes(reqToSend);
                    IOperationStatus ost = Addon.RequestDevice(connectionID, requestID, msgBinary, out requestBinaryResult);
                    if (ost.StatusCode == StatusCode.Success)
                    {
                        response = PQZBinaryReader.ReadMessage(requestBinaryResult, GetMapping(connectionID));
                        // Only an InstantDataRecord at index 0 is relabelled; any other reply is
                        // returned as parsed.
                        InstantDataRecord instant_response = (response.GetRecord(0) as InstantDataRecord);
                        if (instant_response != null)
                        {
                            MeasurementParameterAndValueContainer responseContainer = new MeasurementParameterAndValueContainer();
                            foreach (var mparam in instant_response.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                            {
                                MeasurementParameterBase param;
                                // A returned parameter that equals a substitute key is reported
                                // under the original requested parameter, with status forced to
                                // OK. For example, a value for the Global clone of a GlobalPerTest
                                // parameter comes back under the caller's original sync interval.
                                if (getInstantRequestedParameterToBestParameter.TryGetValue(mparam.MeasurementParameter, out param))
                                {
                                    responseContainer.Add(new MeasurementParameterAndValue(param, mparam.MeasurementValue, FENROBEX.Data.Common.PQZStatus.OK));
                                }
                                else
                                {
                                    responseContainer.Add(mparam);
                                }
                            }

                            // Swaps in the rebuilt container so the caller sees only the
                            // parameters it asked for.
                            instant_response.MeasurementContainer = responseContainer;
                        }
                    }
                    return ost;
                }
                else
                {
                    //convert request to xml
                    string reqToSend = PQZxmlWriter.WriteMessage(request, true, protocolMapping);
                    // Generic path: the XML is sent as UTF-8 bytes and the binary reply is decoded
                    // with the connection mapping.
                    byte[] msgBinary = Encoding.UTF8.GetBytes(reqToSend);

                    //send request to client
                    IOperationStatus ost = Addon.RequestDevice(connectionID, requestID, msgBinary, out requestBinaryResult);
                    if (ost.StatusCode == StatusCode.Success)
                    {
                        response = PQZBinaryReader.ReadMessage(requestBinaryResult, GetMapping(connectionID));

                    }
                    return ost;
                }
            }
        }

        /// <summary>
        /// Stops the device and answers locally. The reply record has an empty object ID, operation
        /// type cast from 99999 and no configuration, and the status is always success.
        /// </summary>
        private IOperationStatus StopRealTime(RealTimePQZDevice realTimePQZDevice, Guid requestID, out FENROBEXRecordsContainer response)
        {
            realTimePQZDevice.StopRealTime();

            OperationResponseRecord oResponse = new OperationResponseRecord(
                new Guid?(Guid.Empty),
                (FENROBEX.Data.RecordsContainer.OperationType)99999,
                null);

            response = new FENROBEXResponse(requestID);
            response.AddRecord(oResponse);
            return new PQZGatewayOperationStatus(StatusCode.Success, "");

        }

        /// <summary>
        /// Collects the parameters from every SelectRealTimeParameters entry and starts the device
        /// with them. With no configuration, the device is not started, but the same success reply
        /// is still returned.
        /// </summary>
        private IOperationStatus InitRealTimeData(Guid connectionID, Guid requestID, RealTimePQZDevice realTimePQzDevice, OperationRequestRecord operationRecord, ProtocolMapping protocolMapping, out FENROBEXRecordsContainer response)
        {
            OperationResponseRecord oResponse;

            if (operationRecord.OperationConfiguration != null && operationRecord.OperationConfiguration.Count > 0)
            {
                List<MeasurementParameterBase> realTimeParameters = new List<MeasurementParameterBase>();

                //list of user selected parameters
                foreach (var config in operationRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues())
                {
                    if (config.ConfigurationParameter is StandardConfiguration standradConfig && standradConfig.ParameterEnum == StandardConfigurationEnum.SelectRealTimeParameters)
                    {
                        // The value must be a FENROBEXValue of a string list; any other value type
                        // makes the `as` cast null and the .Value access throw.
                        var requestedParameter = (config.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>).Value.ToList();

                        foreach (var parameter in requestedParameter)
                        {
                            var newMsrParam = FENROBEX.Data.Measurements.MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameter, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING);
                            // Both the group code string and the runtime type must match before a
                            // feeder is swapped for channel 209, as in the get-instant path.
                            if (newMsrParam.GroupCode == FENROBEX.Data.Measurements.Enums.Group.NetworkFeeder.ToString() && newMsrParam as NetworkFeederMeasurementParameter != null)
                            {
                                newMsrParam = new ChannelMeasurementParameter(209, FENROBEX.Data.Measurements.Enums.Group.NetworkFeeder, newMsrParam.SyncInterval, newMsrParam.CalcultionBase, newMsrParam.Quantity, newMsrParam.AvgType);
                            }
                            realTimeParameters.Add(newMsrParam);
                        }
                    }

                }

                // The protocol mapping is passed along so the device can encode its own requests.
                realTimePQzDevice.InitRealTimeProccess(connectionID, requestID, realTimeParameters, protocolMapping);
            }

            oResponse = new OperationResponseRecord(
                new Guid?(Guid.Empty),
                (FENROBEX.Data.RecordsContainer.OperationType)99999,
                null);

            response = new FENROBEXResponse(requestID);
            response.AddRecord(oResponse);

            return new PQZGatewayOperationStatus(StatusCode.Success, "");

        }

        /// <summary>
        /// Reports, for each parameter name in the first configuration entry, whether the protocol
        /// mapping supports it. The result is a flat list: name then "True"/"False", plus a
        /// calculation base when real-time. For example, names A and B give [A, True, B, False], or
        /// [A, True, ms12, B, True, ms12] when real-time. Supported parameters are also added to
        /// the out map, which pairs requested parameters with the parameters to use.
        /// </summary>
        private IOperationStatus CheckSupportedParametersForRealTime(Guid requestID, ProtocolMapping protocolMapping, OperationRequestRecord operationRecord, bool isRealTimeOperationRequest, out FENROBEXRecordsContainer response, out Dictionary<MeasurementParameterBase, MeasurementParameterBase> realTimeRequestedParameterToBestParameter)
        {
            realTimeRequestedParameterToBestParameter = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            //Set Create New Recirds Container
            ConfigurationParameterAndValue config = operationRecord.OperationConfiguration.GetAllConfigurationsParameterAndValues().First();

            var recordsContainer = new ConfigurationParameterAndValueContainer();
            //Set Create list (with parameters from dispatcher)
            List<string> parametersFromDispatcherRequest = (config.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>).Value.ToList();
            //Set rebult parameters statuse
            List<string> paramterAndStatus = new List<string>();

            //default calculation base
            FENROBEX.Data.Measurements.Enums.CalculationBase calcBase = FENROBEX.Data.Measurements.Enums.CalculationBase.ms12;
            // Any exception while parsing or checking one name marks only that name unsupported;
            // the loop continues with the next one.
            foreach (var ab in parametersFromDispatcherRequest)
            {
                bool isSuppotedParameterForRealTime;
                try
                {
                    //check if parameter is supported
                    StandardMeasurementParameter measurementFromDB = FENROBEX.Data.Measurements.MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(ab, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING) as StandardMeasurementParameter;
                    NetworkFeederMeasurementParameter networkFeederMeasurement = measurementFromDB as NetworkFeederMeasurementParameter;
                    // Network-feeder names are checked as channel 209 parameters, the same form
                    // used when they are actually requested.
                    if (networkFeederMeasurement != null && networkFeederMeasurement.Group == FENROBEX.Data.Measurements.Enums.Group.NetworkFeeder)
                    {
                        measurementFromDB = new ChannelMeasurementParameter(209, FENROBEX.Data.Measurements.Enums.Group.NetworkFeeder, measurementFromDB.SyncInterval, measurementFromDB.CalcultionBase, measurementFromDB.Quantity, measurementFromDB.AvgType);
                    }
                    // The mapping lists supported (sync interval, calculation base, quantity)
                    // tuples per group. A group missing from the mapping makes the parameter
                    // unsupported.
                    if (protocolMapping.TryGetSupportedCalcBase(measurementFromDB.Group, out HashSet<Tuple<FENROBEX.Data.Measurements.Enums.IntervalSynchronized, FENROBEX.Data.Measurements.Enums.CalculationBase, FENROBEX.Data.Measurements.Enums.QuantityEnum>> defaultSupportedIntSyncAndCalcBase))
                    {
                        HashSet<FENROBEX.Data.Measurements.Enums.CalculationBase> defaultsupportedsCalculationBaseWithAutoQuantity = new HashSet<FENROBEX.Data.Measurements.Enums.CalculationBase>();
                        // Starts true and turns false once an exact match is found, so after the
                        // loop true means no exact match.
                        bool isExactSupported = true;
                        foreach (var pram in defaultSupportedIntSyncAndCalcBase)
                        {
                            // Exact matching applies only to non-real-time requests: quantity,
                            // sync interval and calculation base must all equal one tuple. The
                            // pair added maps the parameter to an identical copy.
                            if (!(isRealTimeOperationRequest) && pram.Item3 == measurementFromDB.Quantity && pram.Item1 == measurementFromDB.SyncInterval.SyncIntervalEnum && measurementFromDB.CalcultionBase == pram.Item2)
                            {
                                calcBase = pram.Item2;
                                isExactSupported = false;
                                var clone = (measurementFromDB.Clone() as MeasurementParameterBase);
                                clone.CalcultionBase = calcBase;


                                MeasurementParameterBase cloneExectCSBase = clone.Clone() as MeasurementParameterBase;
                               
                                realTimeRequestedParameterToBestParameter[clone] = cloneExectCSBase;
                                // Stops the scan at the first exact match, so Auto tuples after it
                                // are not collected.
                                break;
                            }
                            // Calculation bases from Auto-quantity tuples are the candidates for
                            // the real-time best choice.
                            if (pram.Item3 == FENROBEX.Data.Measurements.Enums.QuantityEnum.Auto)
                            {
                                defaultsupportedsCalculationBaseWithAutoQuantity.Add(pram.Item2);
                            }
                        }

                        // A non-real-time request without an exact tuple match is unsupported. In
                        // a real-time request the exact branch never runs, so any parameter whose
                        // group is mapped counts as supported.
                        if (!(isRealTimeOperationRequest) && isExactSupported)
                        {
                            isSuppotedParameterForRealTime = false;
                        }
                        else
                        { 
                            //Set best CalculationBase for REAL TIME
                            if (isExactSupported)
                            {
                                // Picks the best calculation base among the Auto candidates for
                                // this parameter's sync interval and quantity.
                                calcBase = FENROBEX.Data.Measurements.Utils.GetBestCalcBaseInAutoCase.GetBestCalcBaseForRealTimeParameter(measurementFromDB.SyncInterval, defaultsupportedsCalculationBaseWithAutoQuantity, measurementFromDB.Quantity);
                                var clone = (measurementFromDB.Clone() as MeasurementParameterBase);

                                clone.CalcultionBase = calcBase;

                                MeasurementParameterBase cloneExectCalcBase = clone.Clone() as MeasurementParameterBase;
                                // The best parameter is requested with Auto quantity.
                                // GlobalPerTest parameters get a Global sync interval; all others
                                // get the sync interval that matches the chosen calculation base.
                                cloneExectCalcBase.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.Auto;
                                if (cloneExectCalcBase.GroupCode == FENROBEX.Data.Measurements.Enums.Group.GlobalPerTest.ToString())
                                {
                                    cloneExectCalcBase.SyncInterval = new FENROBEX.Data.Measurements.SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.Global);
                                }
                                else
                                {
                                    cloneExectCalcBase.SyncInterval = FENROBEX.Data.Measurements.Utils.GetEqualSyncAndCalcBase.GetSync(cloneExectCalcBase.CalcultionBase);
                                }
                               
                                realTimeRequestedParameterToBestParameter[clone] = cloneExectCalcBase;
                            }
                            isSuppotedParameterForRealTime = true;

                        }
                    }
                    else
                    {
                        isSuppotedParameterForRealTime = false;
                    }

                }
                catch
                {
                    isSuppotedParameterForRealTime = false;
                }


                // Name first, then status, then the calculation base for real-time. Readers of
                // this list rely on that fixed stride of two or three entries.
                paramterAndStatus.Add(ab); //Parameter
                paramterAndStatus.Add(isSuppotedParameterForRealTime.ToString());  //Status
                if (isRealTimeOperationRequest)
                {
                    paramterAndStatus.Add(calcBase.ToString());    //CalculationBase
                }
            }

            ListValuesContainer<string> listValues = new ListValuesContainer<string>(paramterAndStatus);
            // The whole list is returned under SupportedParametersForRealTime. The response record
            // echoes the request's object ID and operation type.
            recordsContainer.AddParamWithValue(StandardConfigurationEnum.SupportedParametersForRealTime, listValues);
            //Create new operation response
            var operationResponse = new OperationResponseRecord(operationRecord.ObjectID, operationRecord.OperationType, recordsContainer);
            //Create new PQZ response
            response = new FENROBEXResponse(requestID);
            //Add new request to response
            response.AddRecord(operationResponse);

            // Always success; per-parameter failures appear only as "False" in the list.
            return new PQZGatewayOperationStatus(StatusCode.Success, "");

        }

        /// <summary>
        /// An empty message forwards a null response with the original status. A parse failure
        /// replaces the status with FAIL_TO_RESPONSE and passes the exception on. Either way,
        /// finally makes exactly one LinkMessage call per callback.
        /// </summary>
        protected override void XMLCallBack(Guid connection, Guid requestID, string message, IOperationStatus status, Exception ex)
        {
            FENROBEXRecordsContainer response = null;
            try
            {
                if (!string.IsNullOrEmpty(message))
                {
                    ProtocolMapping protocolMapping = GetMapping(connection);

                    response = PQZxmlReader.ReadMessage(message, protocolMapping);
                }
            }
            catch (Exception exx)
            {
                status = new PQZGatewayOperationStatus(StatusCode.FAIL_TO_RESPONSE, "Fail_To_Parse_Response");
                ex = exx;
            }
            finally
            {
                LinkMessage(_callbackMap, connection, requestID, response, status, ex);
            }
        }
        /// <summary>
        /// Bursts are parsed without a protocol mapping.
        /// </summary>
        protected override void XMLBurst(Guid connection, string message, IOperationStatus status, Exception ex)
        {
            FENROBEXRecordsContainer response = null;
            try
            {

                response = PQZxmlReader.ReadMessage(message, null);
            }
            catch (Exception)
            {
                // Returning from catch still runs finally, so a burst that fails to parse is
                // forwarded with a null response and the original status and exception.
                return;
            }
            finally
            {
                LinkBirstMessage(_burstkMap, connection, response, status, ex);
            }
        }

        /// <summary>
        /// The message is parsed only when the status is success. A parse failure is swallowed, and
        /// finally forwards a null response with the unchanged status, unlike XMLCallBack, which
        /// replaces it.
        /// </summary>
        protected override void BinaryCallBack(Guid connection, Guid requestID, byte[] message, IOperationStatus status, Exception ex)
        {
            ProtocolMapping protocolMapping;
            FENROBEXRecordsContainer response = null;
            try
            {
                if (status.StatusCode == StatusCode.Success)
                {
                    protocolMapping = GetMapping(connection);
                   
                    response = PQZBinaryReader.ReadMessage(message, protocolMapping);
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                LinkMessage(_callbackMap, connection, requestID, response, status, ex);
            }
        }
        
        /// <summary>
        /// Takes the same read lock as GetMapping and parses without checking the status. A parse
        /// exception is rethrown, but finally first forwards a null response.
        /// </summary>
        protected override void BinaryBurst(Guid connection, byte[] message, IOperationStatus status, Exception ex)
        {
            ProtocolMapping protocolMapping;
            FENROBEXRecordsContainer response = null;
            try
            {

                _protocolLock.EnterReadLock();
                try
                {
                    // TryGetValue leaves the mapping null for an unknown connection, and the
                    // reader is then given null.
                    _protocolMap.TryGetValue(connection, out protocolMapping);
                }
                finally
                {
                    _protocolLock.ExitReadLock();
                }

                response = PQZBinaryReader.ReadMessage(message, protocolMapping);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
            finally
            {
                LinkBirstMessage(_burstkMap, connection, response, status, ex);
            }
        }




        /// <summary>
        /// Returns null for a connection that is not open or already closed. Many readers can hold
        /// the read lock together, but none while OpenConnection or CloseConnection holds the write
        /// lock.
        /// </summary>
        private ProtocolMapping GetMapping(Guid connection)
        {
            ProtocolMapping protocolMapping;
            _protocolLock.EnterReadLock();
            try
            {
                _protocolMap.TryGetValue(connection, out protocolMapping);
            }
            finally
            {
                _protocolLock.ExitReadLock();
            }

            return protocolMapping;
        }

       
        
    }
}
