/*
 * Handlers for real-time session, gateway and connection-status operations that first find the
 * target component and then either serve the request locally or pass it on. A physical component
 * is handled here through the real-time data manager, its DeviceGateway, the add-on manager, the
 * event manager or the file fetcher. A remote component gets the same operation wrapped as a
 * single-record FENROBEXRequest sent to its RemoteServer, and the first record of the reply is
 * returned unchanged. GetGatewayParameters and UpdateConnectionStatus decide this differently:
 * they use IsRunningServer or TryGetPhysicalComponent, and otherwise forward through
 * SendOperationRequestToRemoteServer. Failures come back as ErrorRecord or OperationResponseRecord
 * carrying a PQZStatus, and most handlers also log them through WriteMessageLog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Service;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.RealTimeData;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common.Values;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEXService
    {

        #region STOP REAL TIME SESSION
        /// <summary>
        /// Stops a real-time session on a physical component, or forwards the stop request when the
        /// component is remote. The session to stop is taken from the ModuleGuid entry of the
        /// configuration.
        /// </summary>
        private FENROBEXRecordBase StopRealTimeSession(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            // The cast of objectGuid to Guid throws when objectGuid is null, and this happens
            // outside any try block, so the exception leaves this method. A component that cannot
            // be resolved returns ObjectNotFound without a request being sent.
            if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component) == false)
            {
                return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
            }
            else if (component as FENROBEXPhysicalComponent is FENROBEXPhysicalComponent physicalComponent)
            {
                var parameterList = new List<MeasurementParameterBase>();
                // Stays Guid.Empty when the configuration has no ModuleGuid entry, and in that
                // case Guid.Empty is what reaches the real-time manager.
                Guid realtimeSessionGuid = Guid.Empty;
                // Walks every configuration pair instead of doing a keyed lookup. Only
                // StandardConfiguration entries whose enum is ModuleGuid are used, and if several
                // are present the last one wins.
                foreach (var configPair in operationConfiguration.GetAllConfigurationsParameterAndValues())
                {
                    if (configPair.ConfigurationParameter is StandardConfiguration configuration)
                    {
                        switch (configuration.ParameterEnum)
                        {
                            case StandardConfigurationEnum.ModuleGuid:
                                // The value has to be a FENROBEXValue<string> that holds GUID
                                // text. This parsing runs before the try block below, so a value
                                // that is malformed or of another type escapes as an exception
                                // instead of becoming an ErrorRecord.
                                var configValue = configPair.ConfigurationValue as FENROBEXValue<string>;

                                realtimeSessionGuid = new Guid(configValue.Value);
                                break;

                            default:
                                break;
                        }
                    }
                }

                // This handler maps ErrorException to its own ErrorStatus and any other exception
                // to ExceptionHappenedOnTheServer, but unlike the handlers below it writes nothing
                // to the message log.
                try
                {
                    FENROBEXRealTimeDataManager.Instance.StopRealTimeSession(physicalComponent, realtimeSessionGuid);                    
                    // The response always uses the fixed OperationType.StopRealTimeSession and not
                    // the operationType parameter, with OK status and no output configuration.
                    return new OperationResponseRecord(objectGuid, OperationType.StopRealTimeSession, PQZStatus.OK, null);
                }
                catch (ErrorException ex)
                {
                    return new ErrorRecord(objectGuid, ex.ErrorStatus);
                }
                catch (Exception)
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ExceptionHappenedOnTheServer);
                }
            }
            else if (component is FENROBEXRemoteComponent)
            {
                var remoteComponent = component as FENROBEXRemoteComponent;

                // The forwarded record is addressed by remoteComponent.CompGuid and keeps the
                // original operation type and configuration unchanged, so the remote server runs
                // the same handler on its own side.
                var operationRequestRecord = new OperationRequestRecord(remoteComponent.CompGuid, operationType, operationConfiguration);
                var operationRequest = new FENROBEXRequest();
                operationRequest.AddRecord(operationRequestRecord);

                var response = remoteComponent.RemoteServer.Request(operationRequest);
                // Only the first record of the remote response is returned. Any further records
                // the remote server sends back are dropped.
                return response.GetRecord(0);
            }
            else
            {
                // Reached for a resolved component that is neither physical nor remote.
                return new ErrorRecord(objectGuid, PQZStatus.OperationNotSupported);
            }
        }
        #endregion STOP REAL TIME SESSION

        #region GET REAL TIME PARAMETERS
        /// <summary>
        /// Returns the real time samples the gateway pushed for the session's parameters since its
        /// last poll (ModuleGuid is the session, SelectRealTimeParameters the parameter names,
        /// STD_COMPONENT_IS_SPECTRUM_REAL_TIME asks for the latest values only).
        /// </summary>
        private FENROBEXRecordBase GetRealTimeParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            // The whole body sits inside the try block, including the Guid cast and the ModuleGuid
            // parsing. A null objectGuid or bad GUID text is therefore logged and returned as an
            // ExceptionHappenedOnTheServer response rather than thrown.
            try
            {
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component) == false)
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }
                else if (component as FENROBEXPhysicalComponent is FENROBEXPhysicalComponent physicalComponent)
                {
                    Guid realtimeSessionGuid = Guid.Empty;
                    // If ModuleGuid is missing, the request goes ahead with Guid.Empty as the
                    // session. If it is present but not valid GUID text, the Guid constructor
                    // throws and the generic catch handles it.
                    if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ModuleGuid, out string moduleGuid))
                    {
                        realtimeSessionGuid = new Guid(moduleGuid);
                    }

                    var parameterList = new List<MeasurementParameterBase>();
                    // Each requested name is turned into a STRING-typed measurement parameter
                    // through the factory. When SelectRealTimeParameters is absent, an empty list
                    // is passed on.
                    if (operationConfiguration.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.SelectRealTimeParameters, out ListValuesContainer<string> parameterNames))
                    {
                        foreach (string parameterName in parameterNames)
                        {
                            parameterList.Add(MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName, FENROBEXType.STRING));
                        }
                    }

                    // A missing flag counts as false, so the default request is not the spectrum
                    // variant.
                    if (!operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_COMPONENT_IS_SPECTRUM_REAL_TIME, out bool isSpectrumType))
                    {
                        isSpectrumType = false;
                    }

                    // The manager fills the values container, the list of sample timestamps and
                    // the status through out parameters. Its status is copied straight into the
                    // returned record, so a non-OK status still produces a BaseDataRecord.
                    FENROBEXRealTimeDataManager.Instance.GetComponentRealTimeData(physicalComponent, realtimeSessionGuid, parameterList, isSpectrumType,
                        out MeasurementParameterAndValuesContainer parameterContainer, out List<PQZDateTime> timestampList, out PQZStatus status);

                    // The record's time range comes from the first and last timestamps, so the
                    // list is assumed to be in time order. For timestamps [t1, t2, t3], start is
                    // t1 and end is t3. For an empty list, both are the same
                    // PQZDateTime.UtcNowTelroLor value, which gives a zero-length range.
                    PQZDateTime startTime = timestampList.Count > 0 ? timestampList.First() : PQZDateTime.UtcNowTelroLor;
                    PQZDateTime endTime = timestampList.Count > 0 ? timestampList.Last() : startTime;
                    // The start and end times are passed as two identical pairs of constructor
                    // arguments, together with the full timestamp list and parameter container.
                    return new BaseDataRecord(objectGuid, status, startTime, endTime, startTime, endTime, timestampList, parameterContainer);
                }
                else if (component is FENROBEXRemoteComponent)
                {
                    var remoteComponent = component as FENROBEXRemoteComponent;

                    var operationRequestRecord = new OperationRequestRecord(remoteComponent.CompGuid, operationType, operationConfiguration);
                    var operationRequest = new FENROBEXRequest();
                    operationRequest.AddRecord(operationRequestRecord);

                    var response = remoteComponent.RemoteServer.Request(operationRequest);
                    return response.GetRecord(0);
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.OperationNotSupported);
                }
            }
            catch (ErrorException ex)
            {
                // ErrorException keeps its own status in the response, and the log line includes
                // the exception and that status for diagnosis.
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
            }
            catch (Exception ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
            }
        }
        #endregion GET REAL TIME PARAMETERS

        #region STOP ON GATEWAY
        /// <summary>
        /// Sends the operation straight to the physical component's device gateway and wraps
        /// whatever configuration it returns. Remote components get the usual single-record
        /// forwarding.
        /// </summary>
        private FENROBEXRecordBase StopOperationInGateway(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            try
            {
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component) == false)
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }
                else if (component as FENROBEXPhysicalComponent is FENROBEXPhysicalComponent physicalComponent)
                {
                    // The gateway receives the caller's operation type and configuration as they
                    // are. No parameters are checked here, so any validation depends on the
                    // gateway.
                    var outputConfig = physicalComponent.DeviceGateway.OperationRequest(operationType, operationConfiguration);

                    // The container returned by the gateway becomes the output configuration of
                    // the response.
                    return new OperationResponseRecord(objectGuid, operationType, outputConfig);
                }
                else if (component is FENROBEXRemoteComponent)
                {
                    var remoteComponent = component as FENROBEXRemoteComponent;

                    var operationRequestRecord = new OperationRequestRecord(remoteComponent.CompGuid, operationType, operationConfiguration);
                    var operationRequest = new FENROBEXRequest();
                    operationRequest.AddRecord(operationRequestRecord);

                    var response = remoteComponent.RemoteServer.Request(operationRequest);
                    return response.GetRecord(0);
                }
                else
                {                    
                    return new ErrorRecord(objectGuid, PQZStatus.OperationNotSupported);
                }
            }
            catch (ErrorException ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
            }
            catch (Exception ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
            }
        }
        #endregion STOP ON GATEWAY

        #region SET KEYBOARD BUTTON ON GATEWAY
        /// <summary>
        /// Goes through the same path as StopOperationInGateway: the local gateway for physical
        /// components, and forwarding for remote ones.
        /// </summary>
        private FENROBEXRecordBase SetKeybordButton(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            try
            {
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component) == false)
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }
                else if (component as FENROBEXPhysicalComponent is FENROBEXPhysicalComponent physicalComponent)
                {
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    // The gateway call is timed with the stopwatch started just before it. The
                    // operation type and configuration pass through unchanged.
                    var outputConfig = physicalComponent.DeviceGateway.OperationRequest(operationType, operationConfiguration);
                    stopwatch.Stop();

                    // The gateway's output configuration is wrapped in a response under the
                    // caller's objectGuid and operation type.
                    return new OperationResponseRecord(objectGuid, operationType, outputConfig);
                }
                else if (component is FENROBEXRemoteComponent)
                {
                    var remoteComponent = component as FENROBEXRemoteComponent;

                    var operationRequestRecord = new OperationRequestRecord(remoteComponent.CompGuid, operationType, operationConfiguration);
                    var operationRequest = new FENROBEXRequest();
                    operationRequest.AddRecord(operationRequestRecord);

                    var response = remoteComponent.RemoteServer.Request(operationRequest);
                    return response.GetRecord(0);
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.OperationNotSupported);
                }
            }
            catch (ErrorException ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
            }
            catch (Exception ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
            }
        }
        #endregion SET KEYBOARD BUTTON ON GATEWAY

        #region GET ALL GATWAY DEVICE CONFIGURATIONS
        /// <summary>
        /// Asks the physical component's gateway for its device configurations and returns them as
        /// the output configuration of an OperationResponseRecord. Remote components are forwarded
        /// as usual.
        /// </summary>
        private FENROBEXRecordBase GetGatwayAllDeviceConfigurations(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            try
            {
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component) == false)
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }
                else if (component as FENROBEXPhysicalComponent is FENROBEXPhysicalComponent physicalComponent)
                {
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    // As in SetKeybordButton, this gateway call sits between the stopwatch Start
                    // and Stop calls.
                    var outputConfig = physicalComponent.DeviceGateway.OperationRequest(operationType, operationConfiguration);
                    stopwatch.Stop();

                    return new OperationResponseRecord(objectGuid, operationType, outputConfig);
                }
                else if (component is FENROBEXRemoteComponent)
                {
                    var remoteComponent = component as FENROBEXRemoteComponent;

                    var operationRequestRecord = new OperationRequestRecord(remoteComponent.CompGuid, operationType, operationConfiguration);
                    var operationRequest = new FENROBEXRequest();
                    operationRequest.AddRecord(operationRequestRecord);

                    var response = remoteComponent.RemoteServer.Request(operationRequest);
                    return response.GetRecord(0);
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.OperationNotSupported);
                }
            }
            catch (ErrorException ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
            }
            catch (Exception ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
            }
        }
        #endregion GET ALL GATWAY DEVICE CONFIGURATIONS

        #region GET REALTIME WAVEFORM TO DEVICE
        /// <summary>
        /// Fetches a real-time waveform. A single request container is built once and then sent
        /// either to the device gateway or to the remote server.
        /// </summary>
        private FENROBEXRecordBase GetRealtimeWaveformToDevice(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            try
            {
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component) == false)
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }

                // Unlike the other handlers, the request record is addressed by objectGuid.Value
                // rather than by the component's CompGuid, and it is built before the component
                // type is checked.
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(objectGuid.Value, operationType, operationConfiguration);
                FENROBEXRequest operationRequestContainer = new FENROBEXRequest();
                operationRequestContainer.AddRecord(operationRequestRecord);

                FENROBEXResponse operationResponseContainer = null;

                if (component as FENROBEXPhysicalComponent is FENROBEXPhysicalComponent physicalComponent)
                {
                    // RequestDevice sends the whole request container to the device and returns a
                    // response container, which may be null.
                    operationResponseContainer = physicalComponent.DeviceGateway.RequestDevice(operationRequestContainer);

                    // only handle the first record from container for now
                    if (operationResponseContainer != null && operationResponseContainer.RecordsCount > 0)
                    {
                        // Only a first record of type BaseDataRecord is post-processed and
                        // returned here. Any other first record, such as an error record from the
                        // device, falls through to the shared return at the end.
                        if (operationResponseContainer.GetRecord(0) is BaseDataRecord dataRecord)
                        {
                            MeasurementParameterAndValuesContainer measurementContainer = dataRecord.MeasurementContainer;
                            // The measurement values are adjusted with the component's CT/PT data
                            // before the record is handed back. Remote responses skip this step
                            // because the remote server handles its own component.
                            physicalComponent.UpdateParametersDataWithCTPT(ref measurementContainer);
                            return dataRecord;
                        }
                    }
                }
                else if (component is FENROBEXRemoteComponent)
                {
                    // For a remote component the same container is forwarded without changes, and
                    // its reply goes through the checks below.
                    operationResponseContainer = (component as FENROBEXRemoteComponent).RemoteServer.Request(operationRequestContainer);
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.OperationNotSupported);
                }

                // only handle the first record from container for now
                if (operationResponseContainer == null || operationResponseContainer.RecordsCount == 0)
                {
                    // A null or empty response turns into NoDataReceived, whether it came from the
                    // device or from a remote server.
                    return new ErrorRecord(objectGuid.Value, PQZStatus.NoDataReceived);
                }

                return operationResponseContainer.GetRecord(0);
            }
            catch (ErrorException ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
            }
            catch (Exception ex)
            {
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
            }
        }
        #endregion GET REALTIME WAVEFORM TO DEVICE

        #region GET GATEWAY PARAMETERS
        /// <summary>
        /// Returns gateway parameters from an add-on factory when this server is the one running
        /// the object, and otherwise sends the request to the remote server. No component lookup is
        /// done here.
        /// </summary>
        private FENROBEXRecordBase GetGatewayParameters(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // The add-on factory name is read as a custom STRING configuration entry
                    // rather than a standard one.
                    var addOnFactoryName = operationConfiguration.GetConfigurationValue<string>(new CustomConfiguration(CustomConfigurationEnum.AddOnFactoryName, FENROBEXType.STRING));

                    // With no factory name there is nothing to query, and an empty configuration
                    // response is returned instead of an error.
                    if (string.IsNullOrEmpty(addOnFactoryName) == false)
                    {
                        // The explicit Guid.Empty assignment is needed because TryParse is skipped
                        // when ModuleGuid is missing. Without it, moduleGuidGuid would not be
                        // definitely assigned. Missing or unparseable text both end up as
                        // Guid.Empty.
                        if (operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ModuleGuid, out string moduleGuid) == false || Guid.TryParse(moduleGuid, out Guid moduleGuidGuid) == false)
                            moduleGuidGuid = Guid.Empty;

                        var recContainer = FENROBEXAddOnManager.Instance.GetGatewayParameters(addOnFactoryName, moduleGuidGuid);

                        // A null container from the add-on manager means an empty configuration
                        // response. Otherwise only its first record is returned.
                        if (recContainer != null)
                            return recContainer.GetRecord(0);
                        else
                            return new OperationResponseRecord(objectGuid, operationType, new ConfigurationParameterAndValueContainer());
                    }
                    else
                    {
                        return new OperationResponseRecord(objectGuid, operationType, new ConfigurationParameterAndValueContainer());
                    }
                }
                catch (ErrorException ex)
                {
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                    return new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                }
                catch (Exception ex)
                {
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
                }
            }
            else
            {
                return SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
        }
        #endregion GET GATEWAY PARAMETERS


        #region UPDATE CONNECTION STATUS
        /// <summary>
        /// Applies a connection-status report from the gateway to a locally held physical
        /// component. It either raises a failure event and pushes the status to the fetcher and
        /// real-time managers, or records the new fetch and file-fetcher states.
        /// </summary>
        private FENROBEXRecordBase UpdateConnectionStatus(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecorde = null;
            // Only physical components are handled locally. For any other objectGuid, including
            // one that does not resolve at all, the request is forwarded to the remote server.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent((Guid)objectGuid, out FENROBEXPhysicalComponent physicalComponent))
            {
                try
                {
                    FetchingDataStatusEnum fetchingDataStatus = FetchingDataStatusEnum.Idle;
                    // The byte is cast straight to the enum. Casting does not check the value, so
                    // a byte with no named member is stored as it is. Without the entry, the state
                    // defaults to Idle.
                    if (operationConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.FetchStatus, out Byte fetchStatus))
                    {
                        fetchingDataStatus = (FetchingDataStatusEnum)fetchStatus;
                    }

                    FileFetcherStatusEnum fileFetcherStatus = FileFetcherStatusEnum.NotFound;
                    // The Flags byte is interpreted as a FileFetcherStatusEnum value, and defaults
                    // to NotFound when the entry is missing.
                    if (operationConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.Flags, out Byte Flags))
                    {
                        fileFetcherStatus = (FileFetcherStatusEnum)Flags;
                    }


                    if (operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsFailedStatus, out bool isFailStatus) == false)
                    {
                        isFailStatus = false;
                    }

                    // The failure branch leaves FileFetcherStatus and FetchingDataStatus
                    // unchanged. Only the success branch writes them.
                    if (isFailStatus)
                    {                        
                        operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.CommunicationStatus, out string StatusMessage);
                        // The CommunicationStatus text, which may be null if the entry is absent,
                        // becomes the single argument of the CommunicationStatusChanged event. The
                        // event is both raised and stored.
                        SystemEvent systemEvent = new SystemEvent(physicalComponent.CompGuid, EventClass.CommunicationStatusChanged, PQZDateTime.UtcNowTelroLor, new List<string>() { StatusMessage }, 120);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);

                        // The status text is mapped to a PQZStatus by enum name. For example, the
                        // text "ObjectNotFound" becomes PQZStatus.ObjectNotFound, while free text
                        // or null gives UnspecifiedError.
                        if (Enum.TryParse(StatusMessage, out PQZStatus pqZStatus) == false)
                        {
                            pqZStatus = PQZStatus.UnspecifiedError;
                        }

                        // The data fetcher receives the raw message text, and the real-time
                        // manager receives the parsed PQZStatus.
                        FENROBEXDataFetcherManager.UpdateConnectStatusToFailIfNeeded(physicalComponent, StatusMessage);
                        FENROBEXRealTimeDataManager.Instance.UpdateRealTimeStatus(physicalComponent, pqZStatus);
                    }
                    else                    
                    {
                        // The event is raised only when the component moves into Fetching. It
                        // compares against the stored state before the assignment below overwrites
                        // it. Stored Idle with incoming Fetching raises the event, and stored
                        // Fetching with incoming Fetching raises nothing.
                        if ((fetchingDataStatus == FetchingDataStatusEnum.Fetching) && (physicalComponent.FetchingDataStatus != FetchingDataStatusEnum.Fetching))
                        {
                            operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.CommunicationStatus, out string StatusMessage);
                            SystemEvent systemEvent = new SystemEvent(physicalComponent.CompGuid, EventClass.CommunicationStatusChanged, PQZDateTime.UtcNowTelroLor, new List<string>() { StatusMessage }, 120);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                        }

                        // Both statuses are written only after the transition check above, because
                        // writing them first would hide the transition.
                        physicalComponent.FileFetcherStatus = fileFetcherStatus;
                        physicalComponent.FetchingDataStatus = fetchingDataStatus;
                    }
                    var outputConfig = new ConfigurationParameterAndValueContainer();
                    // On success, the response type is the fixed ExecuteDeviceOperationResponse
                    // with an empty configuration, while the error paths below use the incoming
                    // operationType.
                    responseRecorde = new OperationResponseRecord(objectGuid, OperationType.ExecuteDeviceOperationResponse, outputConfig);
                }
                catch (ErrorException ex)
                {
                    responseRecorde = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
                }

                catch (Exception ex)
                {
                    responseRecorde = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                responseRecorde = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return responseRecorde;
        }             
        #endregion UPDATE CONNECTION STATUS

        #region ADD FILES PATH TO DB
        /// <summary>
        /// Registers a list of file paths for the component in the file fetcher's database, marked
        /// as DownloadRequired, and returns an OperationResponseRecord with no output
        /// configuration.
        /// </summary>
        private FENROBEXRecordBase AddFilesPathToDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase responseRecorde = null;
            try
            {
                // Any resolved component passes this check, but the cast to
                // FENROBEXPhysicalComponent further down throws for other kinds. That exception
                // ends up in the generic catch as ExceptionHappenedOnTheServer.
                if (SolsaVelsManager.Instance.TryGetComponent((Guid)objectGuid, true, true, out SolsaVel component))
                {                    
                    // The result of this lookup is not checked, and the loop below relies on
                    // FilePathList being present.
                    operationConfiguration.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.FilePathList, out ListValuesContainer<string> valuesContainer);

                    List<FENROBEX.Data.File.FileRecord> fileRecorde = new List<FENROBEX.Data.File.FileRecord>();
                    foreach (var file in valuesContainer)
                    {
                        // Each path string becomes one FileRecord, and the list keeps the order of
                        // the configuration list.
                        fileRecorde.Add(new FENROBEX.Data.File.FileRecord((string)file, false));
                    }
                    // The whole list is inserted in one call, with every file given the
                    // DownloadRequired status.
                    FENROBEXFileFetcherManager.Instance.InsertFilesToDB((FENROBEXPhysicalComponent)component, fileRecorde, FENROBEX.Data.File.Common.FileItemStatus.DownloadRequired);

                    ConfigurationParameterAndValueContainer outputConfig = null;
                    // The success response carries a null output configuration and the caller's
                    // operation type.
                    responseRecorde = new OperationResponseRecord(objectGuid, operationType, outputConfig);
                }
                else
                {
                    // This return exits straight from inside the try block. The ErrorRecord
                    // bypasses responseRecorde and is never logged.
                    return new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }
            }
            catch (ErrorException ex)
            {
                responseRecorde = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, EventLogEntryType.Error);
            }

            catch (Exception ex)
            {
                responseRecorde = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ExceptionHappenedOnTheServer, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
            }

            // Returns the success response or whichever error response a catch block assigned.
            return responseRecorde;
        }
        #endregion ADD FILES PATH TO DB

    }
}
