using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Common.Logging;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.PQZBinary;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using FENROBEX.Server.DataBase.Data;
using TelroLor;
using FENROBEX.Security;

namespace FENROBEX.Server.Managers.FileFetcher
{
    /// <summary>
    /// Manager which responsible for fetching file from local components.
    /// </summary>
    public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
    {
        //The return values can be:
        //0 - Success
        //151 - Not connected
        //152 - Wrong connection parameters
        //153 - Files not exist on local network

        /// <summary>
        /// Validate connection to local component.
        /// </summary>
        /// <param name="localComp">The physical local component.</param>
        /// <param name="fetchMethodEnum">The type of connection</param>
        /// <returns>Indicate if the connection is OK or not</returns>
        public PQZStatus ValidateConnection(FENROBEXPhysicalComponent localComp, FetchMethodEnum fetchMethodEnum)
        {
            string compTypeStr = string.Empty;
            string remoteHostIP = string.Empty;
            string password = string.Empty;
            string userName = string.Empty;
            string rootFolder = string.Empty;
            string ftpUserName = string.Empty;
            string ftpPassword = string.Empty;

            string port = string.Empty;
            bool usePasive = false;
            string dataFetchTypeString = String.Empty;
            string gatewayCode = String.Empty;
            // The raw unit-type string is kept for the add-on request payload and for the PQZ
            // gateway and Siemens PAC5200 checks further down.
            compTypeStr = localComp.UnitType;

            FetchTypeEnum dataFetchType;

            /*
             * **************************************************************************
             * Each component's unit type MUST match for a specific task ∴ the FetchMethod.
             * For mapping unit types to their relevant fetch method, please follow that 
             * documentation: OptionalUnitType_To_FetchMethod_Mapping.docx
             * **************************************************************************
             */
            if (fetchMethodEnum == FetchMethodEnum.Auto)
            {
                // Auto mode reads both fetch-type settings and ignores whether each read
                // succeeded. A missing setting is only caught when Enum.TryParse fails below.
                localComp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR411x5x, out string dataFetchTypeString5x);
                localComp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR45xx6x, out string dataFetchTypeString6x);

                bool isCR45xx6xSelected;
                localComp.TryGetLastConfiguration(StandardConfigurationEnum.IsCR45XX6XSelected, out isCR45xx6xSelected);

                // The 6x setting wins only when the selection flag is true and its fetch-type
                // string is non-empty. For example, the flag true with an empty 6x string falls
                // back to the 5x string and the 5x gateway code.
                if (isCR45xx6xSelected && !string.IsNullOrEmpty(dataFetchTypeString6x))
                {
                    dataFetchTypeString = dataFetchTypeString6x;
                    localComp.TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.GatewayCodeCR45xx6x, FENROBEXType.STRING), out gatewayCode);
                }
                else
                {
                    dataFetchTypeString = dataFetchTypeString5x;
                    localComp.TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.GatewayCodeCR411x5x, FENROBEXType.STRING), out gatewayCode);
                }

                // A null, empty or unrecognised string fails to parse, so the method returns
                // before any address or credential is read.
                if (!Enum.TryParse(dataFetchTypeString, out dataFetchType))
                {
                    return PQZStatus.DataFetchTypeConfParamNotExist;
                }
            }
            else
            {
                // File mode prefers the 6x fetch type and falls back to 5x only when the 6x read
                // returns false. The gateway code always comes from the same family as the fetch
                // type that was used.
                if (fetchMethodEnum == FetchMethodEnum.File)
                {
                    if (!localComp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR45xx6x,
                        out dataFetchTypeString))
                    {
                        localComp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR411x5x,
                        out dataFetchTypeString);
                        localComp.TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.GatewayCodeCR411x5x, FENROBEXType.STRING),
                        out gatewayCode);
                    }
                    else
                    {
                        localComp.TryGetLastConfiguration(new CustomConfiguration(
                            CustomConfigurationEnum.GatewayCodeCR45xx6x, FENROBEXType.STRING),
                            out gatewayCode);
                    }
                }
                else if (fetchMethodEnum == FetchMethodEnum.SSHShell)
                {
                    // SSHShell mode reverses the preference: 5x first, with 6x as the fallback,
                    // and the gateway code again follows the chosen family.
                    if (!localComp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR411x5x,
                        out dataFetchTypeString))
                    {
                        localComp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR45xx6x,
                        out dataFetchTypeString);
                        localComp.TryGetLastConfiguration(new CustomConfiguration(CustomConfigurationEnum.GatewayCodeCR45xx6x, FENROBEXType.STRING),
                        out gatewayCode);
                    }
                    else
                    {
                        localComp.TryGetLastConfiguration(new CustomConfiguration(
                            CustomConfigurationEnum.GatewayCodeCR411x5x, FENROBEXType.STRING),
                            out gatewayCode);
                    }
                }

                // For a fetch method other than Auto, File or SSHShell, neither branch assigns
                // dataFetchTypeString, so it stays String.Empty, fails to parse, and the method
                // returns DataFetchTypeConfParamNotExist.
                if (!Enum.TryParse(dataFetchTypeString, out dataFetchType))
                {
                    return PQZStatus.DataFetchTypeConfParamNotExist;
                }
            }

            // The address is required for every fetch type, including Folder. A failed read or an
            // empty value stops validation with MissingConfParam.
            if (!localComp.TryGetLastConfiguration(StandardConfigurationEnum.Address, out remoteHostIP) || string.IsNullOrEmpty(remoteHostIP))
            {
                return PQZStatus.MissingConfParam;
            }

            // The keep-alive setting is optional and defaults to false. It is passed to the FTP
            // client and to the PQZ gateway request.
            if (!localComp.TryGetLastConfiguration(StandardConfigurationEnum.UseFTP_KeepAliveProperty, out bool useFTPKeepAlive))
            {
                useFTPKeepAlive = false;
            }

            // This reads the credentials, root folder, port and passive flag in one call. The
            // passive flag defaults to true inside the helper when it is not configured.
            GetConfForValidateConnection(localComp, out password, out userName, out rootFolder, out ftpUserName, out ftpPassword, out port, out usePasive);

            switch (dataFetchType)
            {
                case FetchTypeEnum.FTP:
                case FetchTypeEnum.FTPS:
                    // A configured port is appended to the host. For example, host "gw" with port
                    // "2121" becomes "gw:2121", and FTP_PREFIX is then put in front. With no port
                    // the host is used alone.
                    if (!string.IsNullOrEmpty(port))
                    {
                        remoteHostIP = remoteHostIP + ':' + port;
                    }

                    // The FTP-specific user name and password each fall back to the standard
                    // credential separately when empty. A component can therefore mix an FTP user
                    // name with the standard password.
                    var ipUserName = ftpUserName;
                    if (string.IsNullOrEmpty(ipUserName))
                    {
                        ipUserName = userName;
                    }
                    var ftpPw = ftpPassword;
                    if (string.IsNullOrEmpty(ftpPw))
                    {
                        ftpPw = password;
                    }
                    // FTP and FTPS share this call. The FTPS flag argument is true only when the
                    // parsed fetch type is FTPS.
                    return FTPClient.ValidateConnection(ipUserName, ftpPw, usePasive, FTP_PREFIX + remoteHostIP, rootFolder, false, dataFetchType == FetchTypeEnum.FTPS, useFTPKeepAlive);
                case FetchTypeEnum.SFTP:
                    // If the port is empty or not numeric, int.TryParse leaves portNo at 0. Unlike
                    // the FTP path, the host here has no port appended and no FTP_PREFIX.
                    int portNo;
                    int.TryParse(port, out portNo);
                    // The stored SSH fingerprint list is passed to SFTPClient together with the
                    // FTP-specific credentials, with no fallback to the standard ones.
                    var fingerPrintList = FENROBEXSecurityManager.Instance.GetListOfSHHFingerPrints();
                    string ex;
                    PQZStatus result = SFTPClient.ValidateConnection(ftpUserName, ftpPassword, remoteHostIP, portNo, rootFolder, fingerPrintList, out ex, false);
                    // A failure that comes with exception text raises and stores an
                    // ExceptionOccurred system event, with the host prefixed to the text. A
                    // failure with no text just returns its status.
                    if (result != PQZStatus.OK && !string.IsNullOrEmpty(ex))
                    {
                        ex = String.Format("{0} ex : {1}", remoteHostIP, ex);
                        SystemEvent systemEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.ExceptionOccurred, PQZDateTime.UtcNowTelroLor, new List<string> { ex },
                            (byte)120, string.Empty, GeneratedByEnum.System.ToString(), "", "", EventStatusEnum.New);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
                    }
                    return result;
                // For Folder, the only check is whether rootFolder exists as a directory reachable
                // from the server. The address is not used beyond the earlier required-value
                // check.
                case FetchTypeEnum.Folder:
                    if (Directory.Exists(rootFolder))
                    {
                        return PQZStatus.OK;
                    }
                    return PQZStatus.RootFolderNotExist;
                // AddonAdvaPMU goes to the gateway named "IEC61850" with just the unit type and
                // address. It does not use the shared helpers, but performs the same round trip
                // inline.
                case FetchTypeEnum.AddonAdvaPMU:
                    GatewayWrapper gatewayWrapper = FENROBEXAddOnManager.Instance.GetGatewayByName("IEC61850");
                    FENROBEXRecordsContainer requestContainerForPackets = new FENROBEXRequest();
                    ConfigurationParameterAndValueContainer addPInParametersContainer = new ConfigurationParameterAndValueContainer();
                    addPInParametersContainer.AddParamWithValue(StandardConfigurationEnum.CompType, compTypeStr);
                    addPInParametersContainer.AddParamWithValue(StandardConfigurationEnum.Address, remoteHostIP);
                    var requestRecordForPackets = new OperationRequestRecord(null, OperationType.RunPosCommand, addPInParametersContainer);
                    requestContainerForPackets.AddRecord(requestRecordForPackets);
                    // The serialized buffer is exactly what the gateway wrapper receives. The
                    // reply buffer is deserialized with the same binary protocol.
                    var requestBufferForPackets = PQZBinaryWriter.WriteMessage(requestContainerForPackets, null);
                    // The reply is parsed as a FENROBEXResponse, and its first record must be an
                    // OperationResponseRecord. Any other record type counts as a failed
                    // validation.
                    var responseContainer = PQZBinaryReader.ReadMessage(gatewayWrapper.Request(requestBufferForPackets), null, false) as FENROBEXResponse;
                    var requestResponseRecord = ((FENROBEXRecordsContainer)responseContainer).GetRecord(0) as OperationResponseRecord;
                    if (requestResponseRecord == null)
                    {
                        return PQZStatus.FailedValidateConnection;
                    }
                    return requestResponseRecord.Status;
                // Both fetch types send the full credential set. ValidateModbusGateway picks the
                // gateway by the fetch type's enum name, so each type reaches its own gateway.
                case FetchTypeEnum.ModbusWiresharkTCP:
                case FetchTypeEnum.AddonPacAcustream:
                    var parametersContainerForModbusTCP = new ConfigurationParameterAndValueContainer();
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.Address, remoteHostIP);
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.RootFolder, rootFolder);
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.PortNo, port);
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.FTP_USERNAME, ftpUserName);
                    parametersContainerForModbusTCP.AddParamWithValue(StandardConfigurationEnum.FTPPassword, ftpPassword);
                    return ValidateModbusGateway(dataFetchType, parametersContainerForModbusTCP);
                // These two fetch types choose a target by unit type: the PQZ gateway for the two
                // PQZ unit types, a two-step check for Siemens PAC5200, and otherwise the gateway
                // named by the configured gateway code.
                case FetchTypeEnum.AddonPqzIp:
                case FetchTypeEnum.AddonChromatHttp:
                    ComponentUnitTypeEnum unitType;
                    // The unit-type string must parse to ComponentUnitTypeEnum and be PQZGateway
                    // or PQZGatewayOEM. Anything else falls through to the checks below.
                    if (Enum.TryParse(compTypeStr, out unitType) &&
                        (unitType == ComponentUnitTypeEnum.PQZGateway || unitType == ComponentUnitTypeEnum.PQZGatewayOEM))
                    {
                        var parametersContainerPQZ = new ConfigurationParameterAndValueContainer();
                        var addressParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.Address, new FENROBEXValue<string>(remoteHostIP, FENROBEXType.STRING), null);
                        // The fetch type is sent under the DataFetchTypeCR411x5x key, as the raw
                        // configured string, whichever setting it was read from. The keep-alive
                        // flag travels as a typed bool value.
                        var fetchTypeParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.DataFetchTypeCR411x5x, new FENROBEXValue<string>(dataFetchTypeString, FENROBEXType.STRING), null);
                        var keepAliveParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.UseFTP_KeepAliveProperty, new FENROBEXValue<bool>(useFTPKeepAlive, FENROBEXType.Bool), null);
                        parametersContainerPQZ.Add(addressParam);
                        parametersContainerPQZ.Add(fetchTypeParam);
                        parametersContainerPQZ.Add(keepAliveParam);
                        parametersContainerPQZ.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);
                        parametersContainerPQZ.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);
                        return ValidatePQZGateway(parametersContainerPQZ);
                    }

                    // This is an exact, case-sensitive comparison of the raw unit-type string.
                    if (compTypeStr == "Siemens PAC5200")
                    {
                        var parametersContainerForPac = new ConfigurationParameterAndValueContainer();
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.Address, remoteHostIP);
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.RootFolder, rootFolder);
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.PortNo, port);
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.FTP_USERNAME, ftpUserName);
                        parametersContainerForPac.AddParamWithValue(StandardConfigurationEnum.FTPPassword, ftpPassword);
                        // The Siemens check passes through the ModbusWiresharkTCP gateway first.
                        // Only an OK result goes on to the "SiemensPAC" gateway, which receives
                        // the same container.
                        PQZStatus modbusStatus = ValidateModbusGateway(FetchTypeEnum.ModbusWiresharkTCP, parametersContainerForPac);
                        if (modbusStatus != PQZStatus.OK)
                        {
                            return modbusStatus;
                        }
                        return ValidateConnection("SiemensPAC", parametersContainerForPac);
                    }

                    // For any other unit type, the credentials are read again into the same
                    // locals. Only the address and standard password are sent, to the gateway
                    // named by the gateway code chosen at the top of the method.
                    var parametersContainerForGateway = new ConfigurationParameterAndValueContainer();
                    GetConfForValidateConnection(localComp, out password, out userName, out rootFolder, out ftpUserName, out ftpPassword, out port, out usePasive);
                    parametersContainerForGateway.AddParamWithValue(StandardConfigurationEnum.Address, remoteHostIP);
                    parametersContainerForGateway.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);
                    return ValidateConnection(gatewayCode, parametersContainerForGateway);
                case FetchTypeEnum.IoTOperation:
                    // IoTOperation sends the component's entire configuration to the PMU gateway
                    // rather than a selected set of parameters.
                    var parametersContainerPMU = GetConfForValidatePMUConnection(localComp);
                    return ValidatePMUGateway(parametersContainerPMU);

                default:
                    // Unhandled fetch types throw instead of returning a status, so callers must
                    // be ready for an ErrorException carrying NotSupportFetchingType.
                    throw new ErrorException(PQZStatus.NotSupportFetchingType, "Not support fetching type");
            }
        }

        /// <summary>
        /// Sends a round trip to a gateway chosen by name. Only record 0 of the reply is inspected.
        /// If it is not an OperationResponseRecord, the result is FailedValidateConnection;
        /// otherwise the gateway's own status is returned unchanged.
        /// </summary>
        private PQZStatus ValidateConnection(string gatewayCode, ConfigurationParameterAndValueContainer operConfigurations)
        {
            GatewayWrapper gatewayWrapper = FENROBEXAddOnManager.Instance.GetGatewayByName(gatewayCode);
            FENROBEXRecordsContainer requestContainer = new FENROBEXRequest();
            OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.RunPosCommand, operConfigurations);
            requestContainer.AddRecord(requestRecord);
            var requestBuffer = PQZBinaryWriter.WriteMessage(requestContainer, null);
            var response = PQZBinaryReader.ReadMessage(gatewayWrapper.Request(requestBuffer), null, false) as FENROBEXResponse;
            var operationRecord = ((FENROBEXRecordsContainer)response).GetRecord(0) as OperationResponseRecord;
            if (operationRecord == null)
            {
                return PQZStatus.FailedValidateConnection;
            }
            return operationRecord.Status;
        }

        /// <summary>
        /// The gateway name is the fetch type's enum name. For example,
        /// FetchTypeEnum.ModbusWiresharkTCP looks up the gateway "ModbusWiresharkTCP". The reply is
        /// mapped the same way as in the named-gateway helper.
        /// </summary>
        private PQZStatus ValidateModbusGateway(FetchTypeEnum fetchType, ConfigurationParameterAndValueContainer operConfigurations)
        {
            GatewayWrapper gatewayWrapper = FENROBEXAddOnManager.Instance.GetGatewayByName(fetchType.ToString());
            FENROBEXRecordsContainer requestContainer = new FENROBEXRequest();
            OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.RunPosCommand, operConfigurations);
            requestContainer.AddRecord(requestRecord);
            var requestBuffer = PQZBinaryWriter.WriteMessage(requestContainer, null);
            var response = PQZBinaryReader.ReadMessage(gatewayWrapper.Request(requestBuffer), null, false) as FENROBEXResponse;
            var operationRecord = ((FENROBEXRecordsContainer)response).GetRecord(0) as OperationResponseRecord;
            if (operationRecord == null)
            {
                return PQZStatus.FailedValidateConnection;
            }
            return operationRecord.Status;
        }

        /// <summary>
        /// This overload takes the container first and an optional gateway name that defaults to
        /// "Modbus". Apart from how the name is supplied, it performs the same round trip and
        /// status mapping.
        /// </summary>
        private PQZStatus ValidateModbusGateway(ConfigurationParameterAndValueContainer operConfigurations, string gatewayType = "Modbus")
        {
            GatewayWrapper gatewayWrapper = FENROBEXAddOnManager.Instance.GetGatewayByName(gatewayType);
            FENROBEXRecordsContainer requestContainer = new FENROBEXRequest();
            OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.RunPosCommand, operConfigurations);
            requestContainer.AddRecord(requestRecord);
            var requestBuffer = PQZBinaryWriter.WriteMessage(requestContainer, null);
            var response = PQZBinaryReader.ReadMessage(gatewayWrapper.Request(requestBuffer), null, false) as FENROBEXResponse;
            var operationRecord = ((FENROBEXRecordsContainer)response).GetRecord(0) as OperationResponseRecord;
            if (operationRecord == null)
            {
                return PQZStatus.FailedValidateConnection;
            }
            return operationRecord.Status;
        }

        /// <summary>
        /// Always targets the gateway named "PQZ". A reply whose first record is not an
        /// OperationResponseRecord yields FailedValidateConnection.
        /// </summary>
        private PQZStatus ValidatePQZGateway(ConfigurationParameterAndValueContainer operConfigurations)
        {
            GatewayWrapper gatewayWrapper = FENROBEXAddOnManager.Instance.GetGatewayByName("PQZ");
            FENROBEXRecordsContainer requestContainer = new FENROBEXRequest();
            OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.RunPosCommand, operConfigurations);
            requestContainer.AddRecord(requestRecord);
            var requestBuffer = PQZBinaryWriter.WriteMessage(requestContainer, null);
            var response = PQZBinaryReader.ReadMessage(gatewayWrapper.Request(requestBuffer), null, false) as FENROBEXResponse;
            var operationRecord = ((FENROBEXRecordsContainer)response).GetRecord(0) as OperationResponseRecord;
            if (operationRecord == null)
            {
                return PQZStatus.FailedValidateConnection;
            }
            return operationRecord.Status;
        }

        /// <summary>
        /// Always targets the gateway named "PMU". The mapping matches the other helpers, written
        /// with the null test inverted.
        /// </summary>
        private PQZStatus ValidatePMUGateway(ConfigurationParameterAndValueContainer container)
        {
            GatewayWrapper gatewayWrapper = FENROBEXAddOnManager.Instance.GetGatewayByName("PMU");
            FENROBEXRecordsContainer requestContainer = new FENROBEXRequest();
            OperationRequestRecord requestRecord = new OperationRequestRecord(null, OperationType.RunPosCommand, container);
            requestContainer.AddRecord(requestRecord);
            var requestBuffer = PQZBinaryWriter.WriteMessage(requestContainer, null);
            var response = PQZBinaryReader.ReadMessage(gatewayWrapper.Request(requestBuffer), null, false) as FENROBEXResponse;
            var operationRecord = ((FENROBEXRecordsContainer)response).GetRecord(0) as OperationResponseRecord;

            if (operationRecord != null)
            {
                return operationRecord.Status;
            }
            else
            {
                return PQZStatus.FailedValidateConnection;
            }
        }

        private ConfigurationParameterAndValueContainer GetConfForValidatePMUConnection(FENROBEXPhysicalComponent localcomp)
        {
            // The whole configuration container is returned unfiltered, so every setting the
            // component holds is sent to the PMU gateway.
            return localcomp.GetAllConfiguration();
        }

        /// <summary>
        /// Reads seven settings in a fixed order and ignores whether each read succeeded, except
        /// the passive-mode flag. What a missing setting leaves in the other outputs depends on
        /// TryGetLastConfiguration.
        /// </summary>
        private static void GetConfForValidateConnection(FENROBEXPhysicalComponent localComp,
            out string password,
            out string userName,
            out string rootFolder,
            out string ftpUserName,
            out string ftpPassword,
            out string port,
            out bool usePasive)
        {
            localComp.TryGetLastConfiguration(StandardConfigurationEnum.STD_PASSWORD, out password);//Use the Password associated to the FTP
            localComp.TryGetLastConfiguration(StandardConfigurationEnum.STD_USER_NAME, out userName);//Use the User name associated to the FTP
            localComp.TryGetLastConfiguration(StandardConfigurationEnum.RootFolder, out rootFolder);//Use the Root folder associated to the FTP
            if (!localComp.TryGetLastConfiguration(StandardConfigurationEnum.PasiveModeFTP, out usePasive))//Use the Passive mode associated to the FTP
            {
                // Passive mode is assumed when the setting is absent. The configured value is used
                // only when the read succeeds.
                usePasive = true;
            }
            // The port stays a string here. The FTP path appends it as-is, while the SFTP path
            // parses it into an int.
            localComp.TryGetLastConfiguration(StandardConfigurationEnum.PortNo, out port);
            localComp.TryGetLastConfiguration(StandardConfigurationEnum.FTP_USERNAME, out ftpUserName);//Use the Other User name associated to the FTP
            localComp.TryGetLastConfiguration(StandardConfigurationEnum.FTPPassword, out ftpPassword);//Use the Other User pass associated to the FTP
        }

        /// <summary>
        /// Download and upload files to server.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="ftpURL"></param>
        /// <param name="ftpUserName"></param>
        /// <param name="ftpPassword"></param>
        /// <param name="dataFetchMethod"></param>
        public void DownloadAndUploadFilesToComponent(FENROBEXPhysicalComponent component, string ftpURL, string ftpUserName, string ftpPassword, string dataFetchMethod = "")
        {
            // Both folders are resolved per component. Files land in the temporary folder first
            // and are moved into the incoming folder only after a successful download.
            string targetFolderPath = SolsaVelsManager.Instance.GetIncomingFolderPath(component);
            string temporaryFileFolder = SolsaVelsManager.Instance.GetTempFolderPath(component);
            // The loop runs over a copy of the collection's values rather than the live
            // collection.
            var files = new List<UploadDownloadFileProgress>(component.DownloadFilesProgressCollection.Values);
            foreach (var fileProgress in files)
            {
                // Each file starts as Downloading. It ends as Downloaded or MissingConfData, or
                // stays Downloading if the final move throws.
                fileProgress.Status = FileProcessStatus.Downloading;

                // Every file uses the same server URL; the per-file relative path is passed to the
                // client separately.
                string sourceFile = FTP_PREFIX + ftpURL;
                try
                {
                    string relativeFilePathAndName = fileProgress.FilePath;
                    bool isActiveModeFTP = false;
                    // The flag becomes true only when dataFetchMethod exactly matches the FTPS
                    // enum name, compared case-sensitively. An empty or different value leaves it
                    // false.
                    if (!string.IsNullOrEmpty(dataFetchMethod))
                    {
                        if (dataFetchMethod.Equals(FetchTypeEnum.FTPS.ToString()))
                        {
                            isActiveModeFTP = true;
                        }
                    }

                    // The download goes to the temporary folder using the manager's shared
                    // _FTPKeepAlive setting. A positive result counts as success.
                    int downloadResult = FTPClient.Download(ftpUserName, ftpPassword, sourceFile, relativeFilePathAndName, _FTPKeepAlive, temporaryFileFolder, true, isActiveModeFTP, false, 1);
                    // The downloaded file is expected in the temporary folder under its name plus
                    // DOWNLOADING_SUFFIX. The move below renames it to the plain name in the
                    // incoming folder.
                    string tempFileName = (fileProgress.FileName + DOWNLOADING_SUFFIX);
                    string downloadingFileName = string.Empty;

                    if (downloadResult > 0)
                    {

                        try
                        {
                            string downloadedFileName = fileProgress.FileName;
                            downloadingFileName = Path.Combine(temporaryFileFolder, tempFileName);
                            string destFilePath = Path.Combine(targetFolderPath, downloadedFileName);
                            // File.Move throws if the source is missing or the destination already
                            // exists. The empty catch then leaves the status at Downloading.
                            File.Move(downloadingFileName, destFilePath);
                            fileProgress.Status = FileProcessStatus.Downloaded;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // A zero or negative result, and any exception from the download, mark the
                        // file MissingConfData.
                        fileProgress.Status = FileProcessStatus.MissingConfData;
                    }
                }
                catch
                {
                    fileProgress.Status = FileProcessStatus.MissingConfData;
                }

            }
        }

        /// <summary>
        /// Download files.
        /// </summary>
        /// <param name="localComponent">The physical local component</param>
        /// <param name="filePath">The file path.</param>
        /// <returns>Task</returns>
        public async Task DownloadFileFromPushEvent(FENROBEXPhysicalComponent localComponent, string filePath)
        {
            // Looks up any stored status items for this exact path under the file parameter
            // _FileParam.
            List<StatusItem> itemList = localComponent.GetStatusItemsByName(new List<string>
            {
                filePath
            }, _FileParam);

            // The new item starts as Downloading. It is both inserted for unseen paths and handed
            // to Execute.
            StatusItem item = new StatusItem(filePath, FileItemStatus.Downloading.ToString(), null);
            //Check files in data base
            if (itemList.Count > 0)
            {
                // If any stored entry for the path has a status other than Downloading, the event
                // is ignored. For example, one Downloading row plus one Downloaded row returns
                // without fetching.
                foreach (StatusItem i in itemList)
                {
                    //In case the file is already in the database and the status is not 'Downloading' than
                    //exit and do not do anything
                    if (i.Status != FileItemStatus.Downloading.ToString())
                    {
                        return;
                    }
                }
            }
            else
            {
                // An unseen path is inserted as Downloading before Execute runs, so a later push
                // for the same path passes the check above.
                localComponent.InsertItems(new List<StatusItem>
                {
                    item
                }, _FileParam);
            }

            var fileList = new List<StatusItem>
            {
                item
            };

            // Execute receives the freshly built item, not the stored entries found above.
            await Execute(localComponent, fileList);
        }

        /// <summary>
        /// Insert files to DB
        /// </summary>
        /// <param name="localComponent">The physical local component</param>
        /// <param name="fileRecList">The list of file record</param>
        /// <param name="status">The file status</param>
        public void InsertFilesToDB(FENROBEXPhysicalComponent localComponent, List<FileRecord> fileRecList, FileItemStatus status)
        {
            // Every record is converted with the same status string before the batch insert.
            List<StatusItem> itemList = FileFetcherUtility.FromFileRecordToStatusItem(fileRecList, status.ToString());
            localComponent.InsertItems(itemList, _FileParam);
        }

        /// <summary>
        /// Get files not in DB
        /// </summary>
        /// <param name="localComponent">The physical local component</param>
        /// <param name="fileRecList">The file records list</param>
        /// <returns>List of file record</returns>
        public List<FileRecord> GetFilesNotInDB(FENROBEXPhysicalComponent localComponent, List<FileRecord> fileRecList)
        {
            // Records are converted with a null status for the lookup. The items the store does
            // not already hold are converted back with the false flag.
            List<StatusItem> itemList = FileFetcherUtility.FromFileRecordToStatusItem(fileRecList, null);
            return FileFetcherUtility.FromStatusItemToFileRecord(localComponent.GetItemsNotInDB(itemList, _FileParam), false);
        }

        /// <summary>
        /// Returns false while the service is closing or when the component is not eligible for a
        /// forced scan. It returns true after a scan, and also after a caught exception. The
        /// finally block clears IsComponentScanning on every path, including the early returns.
        /// </summary>
        internal bool TryToForceScan(FENROBEXPhysicalComponent comp)
        {
            try
            {
                if (_serviceStatus == FENROBEXServiceStatusEnum.ClosingService)
                {
                    return false;
                }

                // The before and after log lines carry the component GUID and the eligibility
                // result, so a scan that was skipped can be told apart from one that ran.
                WriteMessageLog($"Before try force scan {comp.CompGuid}", EventLogEntryType.Information);
                var isForceScan = IsComponentCanForceScan(comp);
                WriteMessageLog($"After try force scan {comp.CompGuid}. Do Scan {isForceScan}", EventLogEntryType.Information);
                if (isForceScan)
                {
                    ScanComponent(comp);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                comp.IsComponentScanning = false;
            }

            return true;
        }

        /// <summary>
        /// There is no try block here, so exceptions from the eligibility check or the removal
        /// reach the caller.
        /// </summary>
        internal async Task<bool> TryToRemoveFilesAndFolders(FENROBEXPhysicalComponent comp)
        {
            if (_serviceStatus == FENROBEXServiceStatusEnum.ClosingService)
            {
                return false;
            }

            // Item1 allows removal and Item2 requests that the download flag be set. For example,
            // (true, true) removes the items, sets the flag and returns true; (false, true) only
            // sets the flag and returns false; (false, false) does nothing and returns false.
            var removeInfo = await IsFilesAndFoldersCanBeRemoved(comp);
            bool canRemoveFiles = removeInfo.Item1;
            bool dontRemoveFiles = removeInfo.Item2;

            if (canRemoveFiles)
            {
                // Removes every directory and file item recorded for the component.
                comp.RemoveAllDirectoryAndFilesItems();
            }
            else
            {
                if (dontRemoveFiles)
                {
                    SetDownloadFlagConfiguration(comp, true);
                }
                return false;
            }

            if (dontRemoveFiles)
            {
                SetDownloadFlagConfiguration(comp, true);
            }
            return true;
        }
    }
}
