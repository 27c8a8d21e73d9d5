/*
 * Routes one operation request to the handler for its OperationType and returns the record that
 * handler builds. HandleOperationRequest first checks whether the server data access layer exists.
 * If it does not and the operation needs the server database, the method answers at once with a
 * server-does-not-exist record and calls no handler. Otherwise one switch picks a single handler
 * and passes it what it uses: the operation's configuration container, usually the operation type
 * and the target object's Guid, and in many cases the session ID or the whole session. Three
 * handlers are awaited, the others return their record directly, and any type without a case ends
 * in NotSupportedException.
 */
using System;
using Common.Logging;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Server.Managers.Components;
using System.IO.Compression;
using FENROBEX.Service;
using TelroLor;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Members

        /// <summary>
        /// Static, so one value is shared by every FENROBEXRequestManager object. Volatile makes
        /// each read see the latest write from any thread instead of a value cached by one thread.
        /// </summary>
        private static volatile FENROBEXRequestManager _Instance;
        private FENROBEXManager _manager;
        private int _requestCounter;

        #endregion

        #region Constants

        private const string INVESTIGATION_COMPONENT_NAME = "Investigation";
        private const string UPLOADING_FORMAT = ".Uploading_";

        #endregion

        #region Constants

        /// <summary>
        /// Both limits are counts of requests. NUMBER_OF_REQUESTS_TO_PRINT (100) is one tenth of
        /// MAX_NUMBER_OF_HANDLED_REQUESTS (1000). Being private const values, they are fixed at
        /// compile time for this class.
        /// </summary>
        private const int MAX_NUMBER_OF_HANDLED_REQUESTS = 1000;
        private const int NUMBER_OF_REQUESTS_TO_PRINT = 100;

        #endregion

        #region Properties

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the reply record in two steps: the database guard, then a switch that forwards to
        /// exactly one handler. Because the method is async, an exception from a handler, from the
        /// default branch, or from reading session.SessionID on a null session is stored in the
        /// returned Task and surfaces only when the caller awaits it. It is not thrown at the call
        /// itself. A null session fails only in cases that read it. Cases such as GetSecretCode
        /// never touch the session.
        /// </summary>
        private async Task<FENROBEXRecordBase> HandleOperationRequest(OperationType operationType, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer operationConfiguration, Session session, Guid? objectGuid)
        {
            // The && short-circuits, so IsOperationNeedServerDataBase is asked only when ServerDAL
            // is null. When the layer exists, every operation goes straight to the switch. When it
            // is missing, operations that do not need the server database still reach their
            // handlers.
            if (SolsaVelsManager.Instance.ServerDAL == null && IsOperationNeedServerDataBase(operationType))
            {
                // Example: with ServerDAL null and an operation that needs the database, the
                // caller gets this record for objectGuid and no handler runs. Because the guard
                // comes before the switch, this also applies to types that have no case below, so
                // the caller sees this record rather than the NotSupportedException.
                return CreateServerDoesNotExistRecord(objectGuid);
            }

            // Each section ends in return, and C# allows no fall-through between sections with
            // statements, so no break is needed. Several types share a handler only by stacking
            // empty labels. The enum name and the handler name often differ, so find a handler by
            // its OperationType label.
            switch (operationType)
            {
                // The secret code, license and service setup handlers here take the configuration,
                // the type and objectGuid only. DeactivateServerLicense and
                // CheckIfServerCanEditLicense also receive the session ID, placed after
                // objectGuid.
                case OperationType.GetSecretCode:
                    return GetServerSecretCode(operationConfiguration, operationType, objectGuid);

                case OperationType.SetG5License:
                    return SetServerLicense(operationConfiguration, operationType, objectGuid);

                case OperationType.GetG5License:
                    return GetServerLicense(operationConfiguration, operationType, objectGuid);

                case OperationType.RunServiceSetup:
                    return RunServiceSetup(operationConfiguration, operationType, objectGuid);

                case OperationType.DeactivateServerLicense:
                    // The session ID is the last argument here, after objectGuid. Other handlers
                    // take it before objectGuid, so a new case must follow the order of its own
                    // handler's parameters.
                    return DeactivateServerLicense(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UpdateLicenseIfNeeded:
                    return UpdateLicenseIfNeeded(operationConfiguration, operationType, objectGuid);

                case OperationType.CheckIfServerCanEditLicense:
                    return CheckIfServerCanEditLicense(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UPDATE_BLACK_LIST:
                    return UpdateBlackList(operationConfiguration, operationType, objectGuid);

                case OperationType.INSTALL_ADD_ON:
                    // Both add-on handlers take the session ID before objectGuid, which is the
                    // reverse of the license handlers above.
                    return InstallAddOn(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.UNINSTALL_ADD_ON:
                    return UninstallAddon(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.LogoutWithoutClosingSession:
                    // LogoutWithoutClosingSession goes to CloseSession without any session value.
                    // The admin variant below passes the session ID to CloseSessionByAdmin ahead
                    // of objectGuid.
                    return CloseSession(operationConfiguration, operationType, objectGuid);

                case OperationType.LogoutWithoutClosingSessionByAdmin:
                    return CloseSessionByAdmin(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddServer:
                    // AddServer, ADD_EXISTING_SERVER and DeleteServer all take the session ID
                    // after objectGuid. UpgradeServer gets no session value.
                    return AddServer(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.ADD_EXISTING_SERVER:
                    return AddExistingServer(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.DeleteServer:
                    return DeleteServer(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UpgradeServer:
                    return UpgradeServer(operationConfiguration, operationType, objectGuid);

                case OperationType.UPDATE_CUSTOM_CONFIGURATIONS:
                    // UPDATE_CUSTOM_CONFIGURATIONS goes to UpdateCustomConfigurations with the
                    // session ID appended after objectGuid.
                    return UpdateCustomConfigurations(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.GET_DB_SERVICES:
                    // GET_DB_SERVICES, RESET_SERVER, STOP_SERVER and GetServerStatus receive no
                    // session value. GetServerStatus is served by GetRemoteServerStatus.
                    return GetDBServices(operationConfiguration, operationType, objectGuid);

                case OperationType.RESET_SERVER:
                    return ResetServer(operationConfiguration, operationType, objectGuid);

                case OperationType.STOP_SERVER:
                    return StopServer(operationConfiguration, operationType, objectGuid);

                case OperationType.GetServerStatus:
                    return GetRemoteServerStatus(operationConfiguration, operationType, objectGuid);

                case OperationType.AddComponent:
                    // Every component add, lookup and cancel handler from here through
                    // GetExisitingServers takes the session ID before objectGuid.
                    // CancelComponentInstallation is served by CancelComponentFromDB, and
                    // GetExisitingICDs by GetExistingComponent.
                    return AddComponent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddExisitingComponent:
                    return AddExistingComponent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddComponentFromDB:
                    return AddComponentFromDB(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.CancelComponentInstallation:
                    return CancelComponentFromDB(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetExisitingICDs:
                    return GetExistingComponent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetExisitingComponentsNotConnectedToServer:
                    return GetExistingComponentNotConnectedToServer(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetExisitingServers:
                    return GetExistingServers(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.DELETE_COMPONENT:
                    // From DELETE_COMPONENT through GET_G5_DEVICE_NAME the order turns around:
                    // objectGuid comes first, then the session ID.
                    return DeleteComponent(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.RemoveAllComponents:
                    return RemoveAllComponents(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.DeleteComponentFromVirtualComp:
                    return DeleteComponentFromVirtualComp(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.AddComponentToVirtualComp:
                    return AddComponentToVirtualComp(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.GET_G4_DEVICE_NAME:
                    // This is the first of only three awaited handlers; the other two are
                    // GET_G5_DEVICE_NAME and CREATE_INVESTIGATION_PROCESS. In every other case the
                    // method reaches no await, so it runs to completion on the caller's thread and
                    // hands back an already completed Task.
                    return await GetG4DeviceName(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.GET_G5_DEVICE_NAME:
                    return await GetG5DeviceName(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UpdateComponentsConfigurations:
                    // UpdateComponentsConfigurations is served by
                    // GetConfigurationsComponentsValues. This case and the next two get no session
                    // value.
                    return GetConfigurationsComponentsValues(operationConfiguration, operationType, objectGuid);

                case OperationType.SCAN_NETWORK_FOR_DEVICES:
                    return ScanNetworkForDevices(operationConfiguration, operationType, objectGuid);

                case OperationType.UpdateUnitConfigurationFromComponent:
                    return UpdateUnitConfigurationFromComponent(operationConfiguration, operationType, objectGuid);

                case OperationType.GetDeviceNetworkConfiguration:
                    // The network configuration, reboot and device configuration handlers get no
                    // operation type, only configuration, objectGuid and session ID. Each is
                    // reached by one label, so it cannot branch on the type. GET_DEVICE_VERSION,
                    // between them, does pass the type.
                    return GetDeviceNetworkConfiguration(operationConfiguration, objectGuid, session.SessionID);

                case OperationType.SetDeviceNetworkConfiguration:
                    return SetDeviceNetworkConfiguration(operationConfiguration, objectGuid, session.SessionID);

                case OperationType.GET_DEVICE_VERSION:
                    return GetDeviceVersion(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.REBOOT_DEVICE:
                    return RebootDevice(operationConfiguration, objectGuid, session.SessionID);

                case OperationType.UpdateDeviceConfigurations:
                    return UpdateDeviceConfigurations(operationConfiguration, objectGuid, session.SessionID);

                case OperationType.GET_CONFIGURATIONS_DEFAULT_VALUES_BY_UNIT_TYPE:
                    // The unit and component configuration lookups from here through
                    // GET_COMPONENT_CONFIGURATIONS_AND_CONDITIONAL_CONFIGURATIONS_BY_GROUP all
                    // take configuration, type and objectGuid, with no session value.
                    return GetConfigurationsDefaultValuesByUnitType(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_UNIT_GROUPS:
                    return GetUnitGroups(operationConfiguration, operationType, objectGuid);

                case OperationType.GetUnitMandatoryOnCreationGroups:
                    return GetUnitMandatoryOnCreationGroups(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_UNIT_CONFIGURATIONS_BY_GROUP:
                    return GetUnitConfigurationsByGroup(operationConfiguration, operationType, objectGuid);

                case OperationType.GetUnitHeaderByGroup:
                    return GetUnitHeaderByGroup(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_COMPONENT_CONFIGURATIONS_BY_GROUP_AND_HEADER:
                    return GetComponentConfigurationsByGroupAndHeader(operationConfiguration, operationType, objectGuid);

                case OperationType.GetUnitMandatoryOnConfigurationConfigurationsByGroup:
                    return GetUnitMandatoryOnConfigurationConfigurationsByGroup(operationConfiguration, operationType, objectGuid);

                case OperationType.GetIconPerComponent:
                    // GetIconPerComponent is served by GetIconPerUnitType, and
                    // GetMapIconPerComponent by GetMapIconPerUnitType.
                    return GetIconPerUnitType(operationConfiguration, operationType, objectGuid);

                case OperationType.GetMapIconPerComponent:
                    return GetMapIconPerUnitType(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_COMPONENT_CONFIGURATIONS_PARAMETERS_BY_GROUP_AND_HEADER:
                    return GetComponentConfigurationsParametersByGroupAndHeader(operationConfiguration, operationType, objectGuid);

                case OperationType.GetComponentGroups:
                    return GetComponentGroups(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_COMPONENT_CONFIGURATIONS_BY_GROUP:
                    return GetComponentConfigurationsByGroup(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_COMPONENT_CONFIGURATIONS_AND_CONDITIONAL_CONFIGURATIONS_BY_GROUP:
                    return GetComponentConfigurationsAndConditionalConfigurationsByGroup(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_CONFIGURATION_DETAILS:
                    // Only the configuration container is forwarded here. The type and objectGuid
                    // are dropped, so anything GetConfigurationDetails needs must travel inside
                    // the container.
                    return GetConfigurationDetails(operationConfiguration);

                case OperationType.AddRemoteServer:
                    // The remote server handlers take the session ID after objectGuid.
                    // AddRemotePublicKey is served by AddRemoteServerCertificate, and
                    // RemoveRemotePublicKeys by DeleteRemoteServerCertificates.
                    return AddRemoteServer(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.DELETE_REMOTE_SERVERS:
                    return DeleteRemoteServers(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.AddRemotePublicKey:
                    return AddRemoteServerCertificate(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.RemoveRemotePublicKeys:
                    return DeleteRemoteServerCertificates(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UPDATE_EVENT_PARAMS:
                    // The event update, subscribe and mask handlers take no session value.
                    // MaskUnmaskEventFromUnit is served by MaskUnmaskEventromComponent.
                    return UpdateEventParams(operationConfiguration, operationType, objectGuid);

                case OperationType.UPDATE_EVENT_STATUS:
                    return UpdateEventStatus(operationConfiguration, operationType, objectGuid);

                case OperationType.UPDATE_EVENT_ATTACHMENT:
                    return UpdateEventAttachment(operationConfiguration, operationType, objectGuid);

                case OperationType.UPDATE_EVENT_ADDITIONALDATA:
                    return UpdateEventAddionalData(operationConfiguration, operationType, objectGuid);

                case OperationType.SUBSCRIBE_ON_EVENTS:
                    return SubscribeOnEvents(operationConfiguration, operationType, objectGuid);

                case OperationType.UNSUBSCRIBE_ON_EVENTS:
                    return UnsubscribeOnEvents(operationConfiguration, operationType, objectGuid);

                case OperationType.GetEventNameAndConfigIDFromUnit:
                    return GetEventNameAndConfigIDFromComponent(operationConfiguration, operationType, objectGuid);

                case OperationType.MaskUnmaskEventFromUnit:
                    return MaskUnmaskEventromComponent(operationConfiguration, operationType, objectGuid);

                case OperationType.INSERT_EVENT:
                    // This is the only case that hands over the whole Session object rather than
                    // session.SessionID, so InsertEvent can read more than the ID. A null session
                    // reaches the handler as null here instead of failing on a property read.
                    return InsertEvent(operationConfiguration, operationType, objectGuid, session);

                case OperationType.ADD_TAGS:
                    // ADD_TAGS and REMOVE_TAGS put the session ID after objectGuid. The two tag
                    // configuration cases that follow take none.
                    return AddTags(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.REMOVE_TAGS:
                    return RemoveTags(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.CreateTagConfigurations:
                    return CreateTagConfigurations(operationConfiguration, operationType, objectGuid);

                case OperationType.RemoveCustomTagConfigurations:
                    return RemoveCustomTagCofigurtation(operationConfiguration, operationType, objectGuid);

                case OperationType.GetWorkOrderCompliances:
                    // The work order and report operations are served by handlers named for tasks,
                    // for example AddNewReport by AddTask. GetTaskCompliances and AddTask take the
                    // session ID before objectGuid, while DeleteTask takes it after.
                    return GetTaskCompliances(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddNewReport:
                    return AddTask(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.UpdateReport:
                    return UpdateTask(operationConfiguration, operationType, objectGuid);

                case OperationType.DeleteReport:
                    return DeleteTask(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.DeleteReportResult:
                    return DeleteTaskResult(operationConfiguration, operationType, objectGuid);

                case OperationType.RunReport:
                    return RunTask(operationConfiguration, operationType, objectGuid);

                case OperationType.StopRunningReport:
                    return StopTask(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportConfigurations:
                    return GetTaskConfigurations(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportsGroups:
                    return GetTasksByGroup(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportUI:
                    return GetTaskUI(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportNextExecuteTime:
                    return GetNextExecutionTime(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportsLogDataByTime:
                    // GetReportsLogDataByTime, GetReportsList and GetReportLogData pass the
                    // session ID before objectGuid. GetReport, between them, is served by
                    // GetTaskList and gets no session value.
                    return GetTasksLogDataByTime(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetReportsList:
                    return GetTasksList(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetReport:
                    return GetTaskList(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportLogData:
                    return GetTaskLogData(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetReportAttachmentSizeInBytes:
                    return GetAttachmentSizeInBytes(operationConfiguration, operationType, objectGuid);

                case OperationType.DownloadReportAttachment:
                    return DownloadAttachment(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportAvailableDataInPercents:
                    return GetTaskAvailableDataInPercents(operationConfiguration, operationType, objectGuid);

                case OperationType.TestReportFTP:
                    return TestTaskFTP(operationConfiguration, operationType, objectGuid);

                case OperationType.GetReportRequiredNotifications:
                    return GetTaskRequiredNotifications(operationConfiguration, operationType, objectGuid);

                case OperationType.GetGatewayParameters:
                    // The gateway and real time handlers from here through GetRemoteSession
                    // receive no session value.
                    return GetGatewayParameters(operationConfiguration, operationType, objectGuid);

                case OperationType.UpdateConnectionStatus:
                    return UpdateConnectionStatus(operationConfiguration, operationType, objectGuid);

                case OperationType.SetKeybordButton:
                    return SetKeybordButton(operationConfiguration, operationType, objectGuid);

                // Starting real time data is a plain gateway operation: the gateway gets the request
                // and its output configuration is the answer, as for the gateway reads below.
                case OperationType.InitGatewayRealTimeData:
                    return GetGatwayAllDeviceConfigurations(operationConfiguration, operationType, objectGuid);

                case OperationType.StopOperationInGateway:
                    return StopOperationInGateway(operationConfiguration, operationType, objectGuid);

                case OperationType.GetRealTimeParameters:
                    return GetRealTimeParameters(operationConfiguration, operationType, objectGuid);

                case OperationType.StopRealTimeSession:
                    return StopRealTimeSession(operationConfiguration, operationType, objectGuid);
                // These seven stacked labels and InitGatewayRealTimeData above make eight
                // operation types that reach GetGatwayAllDeviceConfigurations. That handler can
                // tell them apart only through the operationType argument.
                case OperationType.ReplaceNewParameters:
                case OperationType.GetAllSelectedParameters:
                case OperationType.GetGatewayMobileConfigurationParamters:
                case OperationType.GetGatewayMobilePasswordParamters:
                case OperationType.GetGatewayMobileTagsParamters:
                case OperationType.GetGatewayMobileGatewayInformationParamters:
                case OperationType.GetEbistormMobileDAQParamters:
                    return GetGatwayAllDeviceConfigurations(operationConfiguration, operationType, objectGuid);
                // Starting and stopping the waveform share one handler. The passed operationType
                // is what selects start or stop.
                case OperationType.GetRealtimeWaveformToDevice:
                case OperationType.StopGetRealtimeWaveformToDevice:
                    return GetRealtimeWaveformToDevice(operationConfiguration, operationType, objectGuid);
                                
                case OperationType.GetData:
                    // GetData is served by SetGatewayParametersOfUnit, a handler whose name does
                    // not match the label.
                    return SetGatewayParametersOfUnit(operationConfiguration, operationType, objectGuid);

                case OperationType.SendFileInfo:
                    // SendFileInfo is served by AddFilesPathToDB, and GetSavedFilesPath by
                    // GetNotDownloadedFiles.
                    return AddFilesPathToDB(operationConfiguration, operationType, objectGuid);

                case OperationType.GetSavedFilesPath:
                    return GetNotDownloadedFiles(operationConfiguration, operationType, objectGuid);

                case OperationType.GetRemoteSession:
                    // GetRemoteSession is served by GetSessionFromDevice, which is not given the
                    // requesting session.
                    return GetSessionFromDevice(operationConfiguration, operationType, objectGuid);

                case OperationType.GetUserPermission:
                    // The permission, user and group handlers pass the session ID after
                    // objectGuid. CHECK_MASTER_ADMIN_PASSWORD is the exception and gets no session
                    // value.
                    return GetUserPermission(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.GET_USER_EXTERNAL_PQSCADA_GROUPS:
                    return GetUserExternalPqscadaGroups(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.GET_GROUP_EXTERNAL_PQSCADA_USERS:
                    return GetGroupExternalPqscadaUsers(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.ADD_NEW_USER:
                    return AddUser(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UPDATE_USER:
                    return UpdateUser(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.ADD_NEW_GROUP:
                    return AddGroup(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UPDATE_GROUP:
                    return UpdateGroup(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.REMOVE_USERS:
                    return RemoveUsers(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.REMOVE_GROUPS:
                    return RemoveGroups(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.CHECK_MASTER_ADMIN_PASSWORD:
                    return CheckMasterAdminPassword(operationConfiguration, operationType, objectGuid);

                case OperationType.UpdateUserPassword:
                    return UpdateUserPassword(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.ADD_MAP_PROVIDER:
                    // The four map provider handlers take configuration, type and objectGuid only.
                    return AddMapProvider(operationConfiguration, operationType, objectGuid);

                case OperationType.REMOVE_MAP_PROVIDER:
                    return RemoveMapProvider(operationConfiguration, operationType, objectGuid);

                case OperationType.UPDATE_MAP_PROVIDER:
                    return UpdateMapProvider(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_MAP_PROVIDER_LICENSE:
                    return GetMapProviderLicense(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_ALL_SUPPORTED_PARAMETERS:
                    return GetAllSupportedParameters(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_ALL_INSTANT_SUPPORTED_PARAMETERS:
                    // Two labels share GetAllInstantSupportedParameters and differ only in the
                    // last argument. GET_ALL_INSTANT_SUPPORTED_PARAMETERS passes false, and
                    // GetInstantaneousMetersParameters below passes true.
                    return GetAllInstantSupportedParameters(operationConfiguration, operationType, objectGuid, false);

                case OperationType.GetInstantaneousMetersParameters:
                    return GetAllInstantSupportedParameters(operationConfiguration, operationType, objectGuid, true);

                case OperationType.GetCustomParameters:
                    // GetCustomParameters is served by GetAllCustomParameters, and
                    // GetAllSelectedAndUnitsPercentageParameters by GetAlldParametersThatHaveData.
                    return GetAllCustomParameters(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_ALL_REPORT_PARAMETERS:
                    return GetAllReportParameters(operationConfiguration, operationType, objectGuid);

                case OperationType.GET_ALL_AUTO_FETCH_PARAMETERS:
                    return GetAllAutoFetchParameters(operationConfiguration, operationType, objectGuid);

                case OperationType.GetAllSelectedAndUnitsPercentageParameters:
                    return GetAlldParametersThatHaveData(operationConfiguration, operationType, objectGuid);

                case OperationType.UPDATE_COMPONENT_PARAMETERS:
                    // UPDATE_COMPONENT_PARAMETERS takes the session ID after objectGuid. The
                    // auto-fetch variant on the next case takes none.
                    return UpdateComponentParameters(operationConfiguration, operationType, objectGuid, session.SessionID);

                case OperationType.UPDATE_COMPONENT_PARAMETERS_THAT_CALCULATE_TO_PARAMETER_THAT_AUTO_FETCH:
                    return UpdateComponentParametersThatCalculateToParameterThatAutoFetch(operationConfiguration, operationType, objectGuid);
                case OperationType.TransferFilesToIncoming:
                    // TransferFilesToIncoming gets no session value. TransferFileToIncoming and
                    // TRANSFER_FILE_TO_SERVER_TEMP_FOLDER take the session ID before objectGuid.
                    return TransferFilesToIncoming(operationConfiguration, operationType, objectGuid);

                case OperationType.TransferFileToIncoming:
                    return TransferFileToIncoming(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.TRANSFER_FILE_TO_SERVER_TEMP_FOLDER:
                    return TransferFileToServerTempFolder(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.CANCEL_FILE_TRANSFER:
                    return CancelFileTransfer(operationConfiguration, operationType, objectGuid);

                case OperationType.GetUploadedFileProcessingStatus:
                    return GetUploadedFileProcessingStatus(operationConfiguration, operationType, objectGuid);

                case OperationType.GetUploadedFilesProcessingStatus:
                    return GetUploadedFilesProcessingStatus(operationConfiguration, operationType, objectGuid);

                case OperationType.VALIDATE_CONNECTION:
                    // VALIDATE_CONNECTION passes the session ID. ValidateUpgradableConnection is
                    // served by ValidateUpgradeConnection without it.
                    return ValidateConnection(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.ValidateUpgradableConnection:
                    return ValidateUpgradeConnection(operationConfiguration, operationType, objectGuid);

                case OperationType.FILE_FETCHER_FORCE_SCAN:
                    // Both file fetcher handlers get no configuration container; their argument
                    // lists start with the type. The remove variant adds the session ID last.
                    return FileFetcherForceScan(operationType, objectGuid);

                case OperationType.FileFetcherRemoveDirectoriesAndFiles:
                    return FileFetcherRemoveDirectoriesAndFiles(operationType, objectGuid, session.SessionID);

                case OperationType.GetFileSizeFromEvent:
                    return GetFileSizeFromEvent(operationConfiguration, operationType, objectGuid);

                case OperationType.DownloadFileFromEvent:
                    return DownloadFileFromEvent(operationConfiguration, operationType, objectGuid);

                case OperationType.CREATE_INVESTIGATION_PROCESS:
                    // This is the third and last awaited handler. The session ID precedes
                    // objectGuid.
                    return await CreateInvestigationProcess(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.DownloadAndUploadFTPFiles:
                    return DownloadAndUploadFTPFiles(operationConfiguration, operationType, objectGuid);

                case OperationType.RunComplianceOnUnitMeasurments:
                    // The compliance handlers take the session ID before objectGuid.
                    // RunComplianceOnUnitMeasurments is served by RunComplianceOnComponent, and
                    // RecalcAndSaveComplianceToDB by RecalcComplianceAndSaveToDB.
                    return RunComplianceOnComponent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetComplianceEvaluationPeriod:
                    return GetComplianceEvaluationPeriod(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetComplianceSummary:
                    return GetComplianceSummary(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetComplianceFullSummary:
                    return GetComplianceFullSummary(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.RecalcAndSaveComplianceToDB:
                    return RecalcComplianceAndSaveToDB(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetComplianceDefinition:
                    return GetComplianceDefinition(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetCompliancePrmDescMap:
                    // GetCompliancePrmDescMap is the one compliance case without objectGuid:
                    // configuration, type and session ID only.
                    return GetCompliancePrmDescMap(operationConfiguration, operationType, session.SessionID);

                case OperationType.GetComplianceConfigurationsAndEventsID:
                    return GetComplianceConfigurationsAndEventsID(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetComplianceChaptersCode:
                    return GetComplianceChaptersCode(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetPriredorComplianceFullSummary:
                    return GetPriredorComplianceFullSummary(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GET_TOPOLOGY_OF_FEEDER:
                    // The feeder topology, nominal network and current handlers pass the session
                    // ID before objectGuid.
                    return GetTopologyOfFeeder(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetNominalNetworkOfFeeder:
                    return GetNominalNetworkOfFeeder(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetCurrentByFeederNominal:
                    return GetCurrentByFeederNominal(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.AddNewEvent:
                    // The event configuration handlers pass the session ID before objectGuid.
                    // AddNewAggregationLogicEvent is served by AddNewAggEvent, and
                    // AddMultipleEvents by AddEventConfigurationsFromFile.
                    return AddNewEvent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddNewAggregationLogicEvent:
                    return AddNewAggEvent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.EditEvent:
                    return EditEvent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.DeleteEvent:
                    return DeleteEvent(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddMultipleEvents:
                    return AddEventConfigurationsFromFile(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetEventConfigurations:
                    return GetEventConfigurations(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.RECALCULATE_DATA:
                    // From here through GetHistoricalDataOfSyncInterval, every handler takes
                    // configuration, type, session ID and objectGuid, in that order.
                    return RecalculateData(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.ClearRecalculateData:
                    return ClearRecalculateData(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.CreateDBTest:
                    return CreateDBTest(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.UPGRADE_COMPONENT_DB:
                    return UpgradeComponentDB(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.UPGRADE_ALL_OUTDATED_COMPONENT_DB:
                    return UpgradeAllOutdatedComponentDB(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.DeleteDataFromDBInTimeRange:
                    return DeleteDataFromDBInTimeRange(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.GET_DATA_AVAILABILITY:
                    return GetDataAvailability(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetDataAvailabilityAcoordingToTimeInDB:
                    return GetDataAvailabilityAcoordingToTimeInDB(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetLastSavedDataForDataAvailability:
                    return GetLastSavedDataForDataAvailability(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetTagsAndValuesFromCompDB:
                    // GetTagsAndValuesFromCompDB is served by GetTagsAndValuesFromPermission.
                    return GetTagsAndValuesFromPermission(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.VALIDATE_WRITE_PERMISSION_PATH:
                    return ValidateWritePermissionPath(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.GetCompUTCOffset:
                    return GetCompUTCOffset(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.GetHistoricalDataOfSyncInterval:
                    return GetHistoricalDataOfSyncInterval(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.TestUnit:
                    // TestUnit is served by TestComponent, and DebugBinaryDataUnit by
                    // DebugBinaryDataComponent. Neither gets a session value.
                    return TestComponent(operationConfiguration, operationType, objectGuid);

                case OperationType.DebugBinaryDataUnit:
                    return DebugBinaryDataComponent(operationConfiguration, operationType, objectGuid);

                case OperationType.GetExternalDeviceFeederMap:
                    return GetExternalDeviceFeederMap(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.GetExternalDBNames:
                    return GetExternalDBNames(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.TestMail:
                    // TestMail and TEST_SMS take configuration, type and objectGuid only.
                    return TestMail(operationConfiguration, operationType, objectGuid);

                case OperationType.TEST_SMS:
                    return TestSMS(operationConfiguration, operationType, objectGuid);
                
                case OperationType.UploadLineDiagram:
                    // The line diagram handlers take the session ID before objectGuid.
                    return UploadLineDiagram(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.DownloadLineDiagram:
                    return DownloadLineDiagram(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.DownloadLineDiagrams:
                    return DownloadLineDiagrams(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.DeleteLineDiagram:
                    return DeleteLineDiagram(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.UploadElectricDiagramData:
                    // The electric diagram labels map unevenly to handlers.
                    // UploadElectricDiagramData goes to UploadElectricDiagram,
                    // DownloadElectricDiagram to DownloadElectricDiagram,
                    // DownloadElectricDiagramData to the plural DownloadElectricDiagrams, and
                    // DeleteElectricDiagramData to DeleteElectricDiagram.
                    return UploadElectricDiagram(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.DownloadElectricDiagram:
                    return DownloadElectricDiagram(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.DownloadElectricDiagramData:
                    return DownloadElectricDiagrams(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.DeleteElectricDiagramData:
                    return DeleteElectricDiagram(operationConfiguration, operationType, session.SessionID, objectGuid);
                case OperationType.ParseComtrade:
                    return ParseComtrade(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.IsFrequencyExists:
                    return IsFrequencyExists(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.ReloadConfigurationFile:
                    // ReloadConfigurationFile is served by ReloadConfFile. This case and the TOU
                    // cases pass the session ID before objectGuid.
                    return ReloadConfFile(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.AddTOUConfig:
                    return AddTOUConfig(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.RemoveTOUConfig:
                    return RemoveTOUConfig(operationConfiguration, operationType, session.SessionID, objectGuid);

                case OperationType.NOP:
                    // NOP still passes the database guard at the top first. With ServerDAL null it
                    // can therefore get the server-does-not-exist record, if
                    // IsOperationNeedServerDataBase reports that it needs the database.
                    return NopOperation(operationConfiguration, operationType, objectGuid);

                default:
                    // Any OperationType value without a case ends here, including a new enum
                    // member that was given no label. Inside this async method the exception is
                    // placed in the returned Task. The message ends with the type's name, for
                    // example "Not supported operation : " followed by that name.
                    throw new NotSupportedException("Not supported operation : " + operationType.ToString());
            }
        }


        #endregion
    }
}
