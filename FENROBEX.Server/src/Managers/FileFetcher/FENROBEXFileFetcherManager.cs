/*
 * A process-wide singleton service fetches files from field units and checks whether a unit can be
 * reached under its configured fetching method. Init registers two periodic worker operations: a
 * scan every 2 seconds and a download every 10 seconds. ValidateConnection works out the method
 * string, unit type and gateway code from the supplied configurations or from the unit type's
 * defaults. It parses the method into a FetchTypeEnum and hands everything to GetConnectionStatus.
 * GetConnectionStatus then dispatches to the FTP or SFTP client, a local folder check, an add-on
 * gateway, or the Modbus, PQZ or PMU gateway validators.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.PQZBinary;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;

namespace FENROBEX.Server.Managers.FileFetcher
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    // Ignore Spelling: ftp Ini dat hdr dll cfg xml txt Fetcher

    /// <summary>
    /// The FENROBEX file fetcher manager.
    /// </summary>
    public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
    {
        /// <summary>
        /// The ftp prefix.
        /// </summary>
        private const string FTP_PREFIX = "ftp://";

        /// <summary>
        /// The maximum number of files to download
        /// </summary>
        private const int MAX_NUMBER_OF_FILES_TO_DOWNLOAD = 200;

        /// <summary>
        /// Download time cap of 960 minutes, which is 16 hours.
        /// </summary>
        private readonly PQZTimeSpan MAX_DOWNLOADING_DURATION = PQZTimeSpan.FromMinutes(960);

        /// <summary>
        /// Period of the scan operation registered in Init.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_SCANNING = PQZTimeSpan.FromSeconds(2);

        /// <summary>
        /// Period of the download operation registered in Init.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_DOWNLOAD = PQZTimeSpan.FromSeconds(10);

        /// <summary>
        /// Suffix text for items that are still downloading.
        /// </summary>
        private const string DOWNLOADING_SUFFIX = "_Downloading";
        /// <summary>
        /// Per-request file counts for HTTP fetching: six for G5 and one for the pure case.
        /// </summary>
        private const int MAX_NUM_OF_FILES_IN_REQUEST_HTTP_G5 = 6;
        private const int MAX_NUM_OF_FILES_IN_REQUEST_HTTP_PURE = 1;
        /// <summary>
        /// Mapping status parameter named "Directories", created in the constructor.
        /// </summary>
        private MappingStatusParameter _DirectoryParam;
        /// <summary>
        /// Mapping status parameter named "Files", created in the constructor.
        /// </summary>
        private MappingStatusParameter _FileParam;

        /// <summary>
        /// The maximum number of attamptsـtoـdownloadـfiles
        /// </summary>
        private const int MAX_NUM_OF_ATTAMPTS_TO_DOWNLOAD_FILES = 4;

        /// <summary>
        /// Whether a scan is currently running
        /// </summary>
        private bool _CurrentlyScanning;

        /// <summary>
        /// Download-side counterpart of _CurrentlyScanning.
        /// </summary>
        private bool _CurrentlyDownloading;

        /// <summary>
        /// Set by Init once the two operations are registered, so later Init calls register
        /// nothing.
        /// </summary>
        private bool _isInitiate;

        private int taskCounter;

        /// <summary>
        /// FTP keep-alive is off for the fetcher's transfers, as it is by default for a component.
        /// </summary>
        private readonly bool _FTPKeepAlive = false;

        /// <summary>
        /// Operation ids for AddOperation, cast to int in Init: ScanFilesToDownload is 0 and
        /// DownloadFiles is 1.
        /// </summary>
        private enum FENROBEXFileFetcherManagerWorkerEnum
        {
            ScanFilesToDownload,
            DownloadFiles
        }

        #region Singelton

        /// <summary>
        /// Declared volatile so that a thread passing the first null check in Instance sees a fully
        /// assigned reference without taking the lock.
        /// </summary>
        private static volatile FENROBEXFileFetcherManager instance;

        /// <summary>
        /// Lock that serializes the first creation of the singleton.
        /// </summary>
        private static readonly object _Lock = new object();

        /// <summary>
        /// Prevents a default instance of the <see cref="FENROBEXFileFetcherManager"/> class from being created.
        /// </summary>
        private FENROBEXFileFetcherManager()
            : base(FENROBEXServiceType.FileFetcherManager.ToString())
        {
            // Both parameters are created once per instance and live as long as the singleton.
            _DirectoryParam = new MappingStatusParameter("Directories");
            _FileParam = new MappingStatusParameter("Files");
            _CurrentlyScanning = false;
            _isInitiate = false;
        }

        /// <summary>
        /// Gets singelton instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static FENROBEXFileFetcherManager Instance
        {
            get
            {
                // Fast path: once the instance exists, no lock is taken.
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        // Second check inside the lock, so two threads racing past the first check
                        // create only one instance.
                        if (instance == null)
                        {
                            instance = new FENROBEXFileFetcherManager();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Registers the periodic scanning and downloading operations.
        /// </summary>
        public override void Init()
        {
            // Repeated calls after the first return without adding duplicate operations.
            if (_isInitiate == false)
            {
                // Request job
                AddOperation((int)FENROBEXFileFetcherManagerWorkerEnum.ScanFilesToDownload, ScanFilesToDownloadOpp, PERIODIC_TIME_FOR_SCANNING, false);
                // This operation and the scan registered above are keyed by the worker enum ids
                // and run on their own periods (10 s here, 2 s for the scan).
                AddOperation((int)FENROBEXFileFetcherManagerWorkerEnum.DownloadFiles, DownloadFilesOpp, PERIODIC_TIME_FOR_DOWNLOAD, false);

                _isInitiate = true;
            }
        }

        /// <summary>
        /// Nothing is done at start; the periodic work comes from the operations that Init
        /// registers.
        /// </summary>
        protected override void OnStart()
        {
        }

        public override bool IsManagerCanRunWithoutLicense
        {
            // Returning false means this manager requires a license to run.
            get { return false; }
        }

        /// <summary>
        /// The time window files are fetched in: the component's time filter start and end. A bound
        /// that is not configured stays open (MinValue, MaxValue).
        /// </summary>
        private static void FindStartAndEndTimeLimit(FENROBEXPhysicalComponent localComponent, out PQZDateTime startTime, out PQZDateTime endTime)
        {
            if (!localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.TimeFilterStartTime, out startTime))
            {
                startTime = PQZDateTime.MinValue;
            }

            if (!localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.TimeFilterEndTime, out endTime))
            {
                endTime = PQZDateTime.MaxValue;
            }
        }

        #endregion

        #region SmartTask

        /// <summary>
        /// Validate Connection
        /// </summary>
        /// <param name="operConfigurations">operConfigurations</param>
        /// <returns>return PQZStatus</returns>
        public PQZStatus ValidateConnection(ConfigurationParameterAndValueContainer operConfigurations)
        {
            // These starting values are overwritten by the out parameters of the
            // TryGetConfigurationValue calls below.
            string unitType = string.Empty;
            string ip = string.Empty;
            string password = string.Empty;
            string userName = string.Empty;
            string rootFolder = string.Empty;
            string ftpUserName = string.Empty;
            string ftpPassword = string.Empty;
            string fetchingMethodStr = string.Empty;
            string gatewayCode = string.Empty;      
            bool validateCertificate = false;
            bool usePassive = true;
            string port;
            bool validateCetificate;

            // The results of these lookups are not checked; each variable takes whatever the call
            // writes to its out parameter.
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IP_UNIT, out ip);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_PASSWORD, out password);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_USER_NAME, out userName);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.RootFolder, out rootFolder);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.FTP_USERNAME, out ftpUserName);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.FTPPassword, out ftpPassword);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.Port, out port);
            operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_UNIT_TYPE, out unitType);

            // If DefaultFetchingMethod is present, its value becomes the method string and this
            // block is skipped. Otherwise FetchingMethod is tried, and when it is found the
            // non-secure mapping file name for the unit type is looked up as the gateway code.
            if (!operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.DefaultFetchingMethod, out fetchingMethodStr)
                && operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.FetchingMethod, out fetchingMethodStr))
            {
                try
                {
                    gatewayCode = (FENROBEXConfigurationManager.Instance.
                        GetConfigurationDefaultValueOfUnit(
                            new CustomConfiguration(CustomConfigurationEnum.MappingConfigFileName, FENROBEXType.STRING),
                            unitType)
                            .ConfigurationValue as FENROBEXValue<string>).Value;
                }
                catch (Exception)
                {
                    // Any failure of the default lookup, such as a missing default or a non-string
                    // value, leaves the gateway code empty instead of failing validation.
                    gatewayCode = string.Empty;
                }
            }

            // Passive FTP mode is on unless the configurations say otherwise.
            if (!operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.UsePassive, out usePassive))
            {
                usePassive = true;
            }

            // The certificate flag handed to GetConnectionStatus is true on every path. The unit
            // default read later goes into the separate validateCertificate variable.
            validateCetificate = true;

            FetchTypeEnum fetchingType;


            // No method string was supplied, so both the method and the gateway code come from the
            // unit type's configured defaults.
            if (string.IsNullOrEmpty(fetchingMethodStr))
            {
                if (string.IsNullOrEmpty(unitType))
                {
                    // The defaults are keyed by unit type, so without one there is nothing to look
                    // up.
                    throw new ErrorException(PQZStatus.FailedInValidation, "failed to get unit type");
                }

                // The unit's Default_ValidateFetchingMethod default decides between the secure and
                // the plain method; when there is no such default, the plain one is used.
                ConfigurationParameterAndValue validatedByDefault = FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Default_ValidateFetchingMethod), unitType);

                if (validatedByDefault != null)
                {
                    validateCertificate = (validatedByDefault.ConfigurationValue as FENROBEXValue<bool>).Value;
                }

                ConfigurationParameterAndValue defaultFetchMethod = FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.FetchingMethod), unitType);

                ConfigurationParameterAndValue fetchMethodConfig = FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DefaultFetchingMethod), unitType);

                // The FetchingMethod default is the plain method. The DefaultFetchingMethod
                // default, read just above, is the secure alternative and may be absent.
                string defaultFetchMethodValue = (defaultFetchMethod.ConfigurationValue as FENROBEXValue<string>).Value;

                string defaultValueFetchMethodValue = string.Empty;

                if (fetchMethodConfig != null)
                {
                    defaultValueFetchMethodValue = (fetchMethodConfig.ConfigurationValue as FENROBEXValue<string>).Value;
                }

                // Example: the unit default validates and its DefaultFetchingMethod default is
                // non-empty, so that value becomes the method and the secure mapping file name
                // becomes the gateway code. If either condition fails, the plain FetchingMethod
                // default and the ordinary mapping file name are used.
                if (validateCertificate && !string.IsNullOrEmpty(defaultValueFetchMethodValue))
                {
                    fetchingMethodStr = defaultValueFetchMethodValue;

                    gatewayCode = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                        new CustomConfiguration(CustomConfigurationEnum.MappingConfigFileNameSecure, FENROBEXType.STRING),
                            unitType).ConfigurationValue as FENROBEXValue<string>).Value;
                }
                else
                {
                    // use default
                    fetchingMethodStr = defaultFetchMethodValue;

                    gatewayCode = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                        new CustomConfiguration(CustomConfigurationEnum.MappingConfigFileName, FENROBEXType.STRING),
                            unitType).ConfigurationValue as FENROBEXValue<string>).Value;
                }
            }
            else
            {
                // A method string was supplied. The gateway code is resolved here only when the
                // unit type is missing but a unit guid is configured.
                string unitGuidStr;

                if (string.IsNullOrEmpty(unitType) && operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.UnitGuid, out unitGuidStr))
                {
                    SolsaVel unit;
                    // The Guid constructor throws FormatException on a malformed guid string, and
                    // that exception is not caught here.
                    Guid unitGuid = new Guid(unitGuidStr);

                    // When the unit is not found, unitType stays empty and the gateway code keeps
                    // the value set earlier.
                    if (SolsaVelsManager.Instance.TryGetComponent(unitGuid, true, true, out unit))
                    {
                        unitType = unit.GetLastConfiguration<string>(StandardConfigurationEnum.STD_UNIT_TYPE);

                        string fetchingMethodNormal;
                        // A configured DefaultFetchingMethod selects the secure mapping file name;
                        // otherwise the ordinary one is used.
                        if (operConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.DefaultFetchingMethod, out fetchingMethodNormal))
                        {
                            gatewayCode = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                                new CustomConfiguration(CustomConfigurationEnum.MappingConfigFileNameSecure, FENROBEXType.STRING),
                                    unitType).ConfigurationValue as FENROBEXValue<string>).Value;
                        }
                        else
                        {
                            gatewayCode = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(
                                new CustomConfiguration(CustomConfigurationEnum.MappingConfigFileName, FENROBEXType.STRING),
                                    unitType).ConfigurationValue as FENROBEXValue<string>).Value;
                        }
                    }
                }
            }

            // Enum.TryParse here is case-sensitive, so the method string must match a
            // FetchTypeEnum name exactly, for example "SFTP". Any other text fails validation.
            if (!Enum.TryParse(fetchingMethodStr, out fetchingType))
            {
                throw new ErrorException(PQZStatus.FailedInValidation, "failed to get fetching type");
            }

            // ip is passed by reference, so the FTP branch's host-with-port form is written back
            // into this local.
            return GetConnectionStatus(operConfigurations, unitType, ref ip, password, userName, rootFolder, ftpUserName, ftpPassword, fetchingMethodStr, gatewayCode, validateCetificate, port, usePassive, fetchingType);
        }


        /// <summary>
        /// Validates the connection.
        /// </summary>
        /// <param name="operConfigurations">The operation configurations.</param>
        /// <param name="unitType">The unit type</param>
        /// <param name="ip">The ip</param>
        /// <param name="rootFolder">The projects root folder.</param>
        /// <param name="fetchingMethodStr">The fetching method value</param>
        /// <param name="gatewayCode">The gateway code</param>
        /// <param name="validateCetificate">The validate cetificate</param>
        /// <param name="port">The port</param>
        /// <param name="usePasive">The use passive</param>
        /// <param name="fetchingType">The fetching type</param>
        /// <returns>
        /// The connection status.
        /// </returns>
        public PQZStatus GetConnectionStatus(ConfigurationParameterAndValueContainer operConfigurations, string unitType, ref string ip, string password, string userName, string rootFolder, string ftpUserName, string ftpPassword, string fetchingMethodStr, string gatewayCode, bool validateCetificate, string port, bool usePasive, FetchTypeEnum fetchingType)
        {
            // Each fetch type has its own check. Types with no case end in the default branch,
            // which throws FailedInValidation.
            switch (fetchingType)
            {
                case FetchTypeEnum.FTP:
                case FetchTypeEnum.FTPES:
                    if (!string.IsNullOrEmpty(port))
                    {
                        ip = ip + ":" + port;
                    }

                    // FTP-specific credentials take precedence; the general user name and password
                    // fill in only when they are empty.
                    string userNameFinal = ftpUserName;

                    if (string.IsNullOrEmpty(userNameFinal))
                    {
                        userNameFinal = userName;
                    }

                    string passwordFinal = ftpPassword;

                    if (string.IsNullOrEmpty(passwordFinal))
                    {
                        passwordFinal = password;
                    }

                    // The encrypted-transfer argument is true only for FTPES, and the certificate
                    // flag comes from the caller.
                    return FTPClient.ValidateConnection(userNameFinal, passwordFinal, usePasive, FTP_PREFIX + ip, rootFolder, false, fetchingType == FetchTypeEnum.FTPES, validateCetificate);

                case FetchTypeEnum.SFTP:
                    int portNum;

                    // A port that is empty or not numeric leaves portNum at 0; "22" gives 22.
                    int.TryParse(port, out portNum);

                    // The known SSH fingerprints from the security manager are passed to the SFTP
                    // client along with the credentials.
                    string sshKeys = FENROBEXSecurityManager.Instance.GetListOfSHHFingerPrints();

                    string exMessage;

                    // Only the FTP-specific credentials are used here, with no fallback to the
                    // general ones.
                    PQZStatus status = SFTPClient.ValidateConnection(ftpUserName, ftpPassword, ip, portNum, rootFolder, sshKeys, out exMessage, false);

                    // A failed check that carries an exception message raises and stores a
                    // FetchingError system event, with the host placed in front of the message. A
                    // failure without a message only returns its status.
                    if (status != PQZStatus.OK && !string.IsNullOrEmpty(exMessage))
                    {
                        exMessage = ip + " ex : " + exMessage;
                        SystemEvent sysEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.FetchingError, PQZDateTime.UtcNowTelroLor, new List<string>() { exMessage }, 120, string.Empty, GeneratedByEnum.Server.ToString(), "", "", EventStatusEnum.Reported);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEvent);
                    }

                    return status;

                case FetchTypeEnum.LOCAL:
                    // Local fetching only needs the root folder to exist on this machine.
                    if (Directory.Exists(rootFolder))
                    {
                        return PQZStatus.OK;
                    }

                    return PQZStatus.Local_RootFolderIsNotExisted;

                case FetchTypeEnum.IEC61850:
                    // The IEC61850 check is delegated to the add-on gateway of that name. The
                    // operation configurations go out as a single VALIDATE_CONNECTION record in a
                    // binary request.
                    WriteMessageLog("Start validate connection for IEC61850 device - File Fetcher", EventLogEntryType.Error);
                    GatewayWrapper iec61850GW = FENROBEXAddOnManager.Instance.GetGatewayByName("IEC61850");
                    FENROBEXRecordsContainer request = new FENROBEXRequest();
                    OperationRequestRecord operReq = new OperationRequestRecord(null, OperationType.VALIDATE_CONNECTION, operConfigurations);
                    request.AddRecord(operReq);

                    byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
                    byte[] respBytes = iec61850GW.Request(reqBytes);

                    // An empty reply from the gateway is logged here.
                    if (respBytes == null)
                    {
                        WriteMessageLog("Try to validate connection but addon of gateway " + iec61850GW.GetName() + " == null", EventLogEntryType.Error);
                    }
                    FENROBEXRecordsContainer resp = (FENROBEXRecordsContainer)(PQZBinaryReader.ReadMessage(respBytes) as FENROBEXResponse);
                    // The first record of the reply must be an OperationResponseRecord; any other
                    // record type returns NokBRecord.
                    OperationResponseRecord response = resp.GetRecord(0) as OperationResponseRecord;

                    if (response == null)
                    {
                        return PQZStatus.NokBRecord;
                    }

                    WriteMessageLog("End validate connection for IEC61850 device - File Fetcher", EventLogEntryType.Error);
                    return response.Status;

                case FetchTypeEnum.Http:
                    // HTTP fetching is validated as a Modbus gateway under the unit's own type.
                    return ValidateModbusGateway(operConfigurations, unitType);

                case FetchTypeEnum.NetworkShare:
                    // For a Siemens PAC5200, Modbus reachability is checked first. The SiemensPAC
                    // add-on gateway is asked only when that check returns OK.
                    if (unitType == "Siemens PAC5200")
                    {
                        // "Modbus" overrides the unit type so the generic Modbus validation
                        // applies.
                        PQZStatus modbusResult = ValidateModbusGateway(operConfigurations, "Modbus");
                        if (modbusResult != PQZStatus.OK)
                        {
                            return modbusResult;
                        }
                        GatewayWrapper siemensPAC5200GW = FENROBEXAddOnManager.Instance.GetGatewayByName("SiemensPAC");
                        FENROBEXRecordsContainer request1 = new FENROBEXRequest();
                        OperationRequestRecord operReq1 = new OperationRequestRecord(null, OperationType.VALIDATE_CONNECTION, operConfigurations);
                        request1.AddRecord(operReq1);

                        byte[] reqBytes1 = PQZBinaryWriter.WriteMessage(request1);
                        byte[] respBytes1 = siemensPAC5200GW.Request(reqBytes1);

                        FENROBEXRecordsContainer resp1 = (FENROBEXRecordsContainer)(PQZBinaryReader.ReadMessage(respBytes1) as FENROBEXResponse);
                        OperationResponseRecord response1 = resp1.GetRecord(0) as OperationResponseRecord;

                        if (response1 == null)
                        {
                            return PQZStatus.NokBRecord;
                        }

                        return response1.Status;
                    }
                    // Other network-share units are validated through Modbus only, with the unit
                    // type overridden to "Modbus".
                    return ValidateModbusGateway(operConfigurations, "Modbus"); // check with modbus override

                case FetchTypeEnum.ModbusTcp:
                case FetchTypeEnum.Insite:

                    // try alarms
                    ComponentUnitTypeEnum unit;
                    // unit receives the parsed unit type; when parsing fails it holds the enum
                    // default, and that value is also used by the Schneider check below.
                    if (Enum.TryParse(unitType, out unit)
                        && (unit == ComponentUnitTypeEnum.SequoiaAlarmsUnit || unit == ComponentUnitTypeEnum.SequoiaSymAlarmUnit))
                    {
                        // here only handled the case of alarms on sequoia

                        ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();
                        // A fresh configuration set is built for the PQZ gateway: host, method
                        // string, certificate flag, password and user name. Anything else in
                        // operConfigurations is not passed on.
                        ConfigurationParameterAndValue ipConfig = new ConfigurationParameterAndValue(StandardConfigurationEnum.IP_UNIT,
                                                                                                     new FENROBEXValue<string>(ip, FENROBEXType.STRING));
                        ConfigurationParameterAndValue fetchingConfig = new ConfigurationParameterAndValue(StandardConfigurationEnum.FetchingMethod,
                                                                                                          new FENROBEXValue<string>(fetchingMethodStr, FENROBEXType.STRING));
                        ConfigurationParameterAndValue validateConfig = new ConfigurationParameterAndValue(StandardConfigurationEnum.ValidateCertificate,
                                                                                                           new FENROBEXValue<bool>(validateCetificate, FENROBEXType.BOOL));

                        config.Add(ipConfig);
                        config.Add(fetchingConfig);
                        config.Add(validateConfig);

                        config.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);
                        config.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);

                        return ValidatePQZGateway(config);
                    }

                    // Same two-step Modbus-then-SiemensPAC check as in the NetworkShare branch.
                    if (unitType == "Siemens PAC5200")
                    {
                        PQZStatus modbusResult = ValidateModbusGateway(operConfigurations, "Modbus");
                        if (modbusResult != PQZStatus.OK)
                        {
                            return modbusResult;
                        }
                        GatewayWrapper siemensPAC5200GW = FENROBEXAddOnManager.Instance.GetGatewayByName("SiemensPAC");
                        FENROBEXRecordsContainer request1 = new FENROBEXRequest();

                        OperationRequestRecord operReq1 = new OperationRequestRecord(null, OperationType.VALIDATE_CONNECTION, operConfigurations);
                        request1.AddRecord(operReq1);

                        byte[] reqBytes1 = PQZBinaryWriter.WriteMessage(request1);
                        byte[] respBytes1 = siemensPAC5200GW.Request(reqBytes1);

                        FENROBEXRecordsContainer resp1 = (FENROBEXRecordsContainer)(PQZBinaryReader.ReadMessage(respBytes1) as FENROBEXResponse);
                        OperationResponseRecord response1 = resp1.GetRecord(0) as OperationResponseRecord;

                        // A first record that is not an OperationResponseRecord gives NokBRecord.
                        if (response1 == null)
                        {
                            return PQZStatus.NokBRecord;
                        }

                        return response1.Status;
                    }
                    else if (unit == ComponentUnitTypeEnum.SchneiderCM4000Unit || unit == ComponentUnitTypeEnum.SchneiderPM800Unit)
                    {
                        // Schneider CM4000 and PM800 units pass the full operation configurations
                        // to the two-argument ValidateConnection overload, together with the
                        // resolved gateway code.
                        return ValidateConnection(gatewayCode, operConfigurations);
                    }
                    else
                    {
                        // A null user name is replaced with an empty string before it goes into
                        // the minimal configuration set.
                        if (userName == null)
                        {
                            userName = string.Empty;
                        }

                        // Other ModbusTcp and Insite units get only the host, user name and
                        // password, checked with the gateway code.
                        ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();
                        config.AddParamWithValue(StandardConfigurationEnum.IP_UNIT, ip);
                        config.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);
                        config.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);

                        return ValidateConnection(gatewayCode, config);
                    }
                case FetchTypeEnum.PMU:
                    // PMU units are checked by the PMU gateway validator with the unchanged
                    // configurations.
                    return ValidatePMUGateway(operConfigurations);
                default:
                    // Any other fetch type has no connection check and fails validation.
                    throw new ErrorException(PQZStatus.FailedInValidation, "Not support fetching type");
            }
        }

        #endregion
    }
}
