/*
 * Lists the folders and files in one directory of a monitored device, and drives the periodic
 * download pass over all started components. GetFilesAndFolders picks a transport from the fetch
 * type: a gateway HTTP request, the local disk, a paged or single gateway transfer, FTP (direct or
 * through a gateway), or SFTP. It parses the listing into file records, splits them into folders
 * and files, and updates the component's FileFetcherStatus, raising events on failure.
 * DownloadFilesOpp skips components that are not started, need nothing or are outside their
 * schedule, and hands the rest to Execute without waiting. UpdateStatusOrDeleteFile keeps or
 * removes a file's status entry depending on the component's highest-index file list.
 */
using Microsoft.VisualBasic.Devices;
using FENROBEX.Data;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.FTP.Common;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using FENROBEX.Server.Common.Scheduler;

namespace FENROBEX.Server.Managers.FileFetcher
{
    public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
    {
        /// <summary>
        /// Returns (halt, directory path used, folders, files). Item1 true tells the caller to
        /// stop, and then folders and files are always null. It comes after a failed HTTP or
        /// transfer gateway request, after some FTP error codes, and after any caught failure on a
        /// component whose status is NotConfigured. Item1 false usually carries the lists from a
        /// successful listing. Some handled errors, and a missing gateway, also reach the final
        /// return with false and null lists. SFTPSession is passed by ref, so the SFTP listing can
        /// open or replace the session and the caller keeps it.
        /// </summary>
        private Tuple<bool, string, List<FileRecord>, List<FileRecord>> GetFilesAndFolders(FENROBEXPhysicalComponent localComponent, FetchTypeEnum type, FileRecord CurrentlyUsedDirectory, List<string> fileExtensionList, string deviceIP, string deviceDirectoryPath, bool useGatewayForFetchingFTP, string ftpUserName, string ftpPassword, bool usePassive, bool addSlahAtEndOfPath, string devicePort, string originalDevice, ScanOrder scanOrder, ref WinSCP.Session SFTPSession)
        {
            string directoryPath = null;
            List<FileRecord> folders = null;
            List<FileRecord> files = null;

            // Each case sets directoryPath and, on success, folders and files. A break in any case
            // falls to the final return with halt false.
            switch (type)
            {
                case FetchTypeEnum.GatewayHTTPFileFetcher:
                    {
                        // The gateway HTTP fetch sends the current folder's FullName as it is,
                        // without joining it to the device root.
                        if (CurrentlyUsedDirectory != null)
                            directoryPath = CurrentlyUsedDirectory.FullName;
                        else
                            directoryPath = deviceDirectoryPath;
                        // With no current folder and no configured root, the path is sent as an
                        // empty string rather than null.
                        if (directoryPath == null)
                            directoryPath = "";
                        // The request carries the directory to list and the accepted file
                        // extensions. The gateway's reply replaces this container and holds the
                        // listing under UnitFileFetcher_ListOfFiles.
                        ConfigurationParameterAndValueContainer getStructure = new ConfigurationParameterAndValueContainer();
                        getStructure.AddParamWithValue<string>(StandardConfigurationEnum.DeviceFileStorageLocation, directoryPath);
                        getStructure.AddParamWithValue(StandardConfigurationEnum.DeviceFileListAccept, new ListValuesContainer<string>(fileExtensionList));
                        try
                        {
                            WriteMessageLog($"Before gateway scan files request {localComponent.CompGuid}, IP: {deviceIP} - File Fetcher", EventLogEntryType.SuccessAudit);
                            // The two SuccessAudit log lines bracket the gateway call, so a call
                            // that never returns leaves only the first entry in the log.
                            getStructure = localComponent.DeviceGateway.OperationRequest(OperationType.FileFetcher, getStructure, true, false);
                            WriteMessageLog($"After gateway scan files request - File Fetcher", EventLogEntryType.SuccessAudit);

                            // Scan progress is shown only when the component is neither waiting
                            // for its schedule nor unconfigured, so a scan does not overwrite
                            // those two states.
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WaitingForSchedule && localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.HTTPScanForNewFiles;
                        }
                        catch (Exception ex)
                        {
                            WriteMessageLog($"File Fetcher - error scan request from gateway, GUID: {localComponent.CompGuid}, IP: {deviceIP} {ex}", EventLogEntryType.Error);
                            // Both branches return the same halt tuple. The check only decides
                            // whether the status becomes Error; a NotConfigured status is left as
                            // it is.
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.Error;
                            else
                                return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here
                            return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // here we jump to bottom and exit
                        }
                        string listOfFiles = getStructure.GetConfigurationValue<string>(StandardConfigurationEnum.UnitFileFetcher_ListOfFiles);

                        // A missing list is thrown to the caller as a connection problem, unlike
                        // the request failure above, which returns a halt.
                        if (listOfFiles == null)
                            throw new Exception("There are no files to download! (maby error in connection)");

                        // The listing string is parsed into one record list, then split into
                        // folder records and file records.
                        List<FileRecord> lst = FileRecordUtility.ParseFilesRecordsString(listOfFiles);
                        folders = FileFetcherUtility.GetAllFolderType(lst);
                        files = FileFetcherUtility.GetAllFileType(lst);
                        break;
                    }
                case FetchTypeEnum.LocalFileFetcher:
                    {
                        // For local disk, the folder's FullName is appended to the root. For
                        // example, root "C:\Data" and FullName "\logs" give "C:\Data\logs".
                        if (CurrentlyUsedDirectory != null)
                            directoryPath = deviceDirectoryPath + CurrentlyUsedDirectory.FullName;
                        else
                            directoryPath = deviceDirectoryPath;

                        // The directory is read directly, and nothing in this case catches errors.
                        // A missing folder makes GetDirectories throw DirectoryNotFoundException
                        // to the caller.
                        DirectoryInfo dir = new DirectoryInfo(directoryPath);
                        DirectoryInfo[] fileList = dir.GetDirectories();

                        FileInfo[] filesInDir = dir.GetFiles();

                        // Both conversions receive the root path, the same one the current
                        // folder's FullName is appended to above.
                        folders = FileFetcherUtility.ConvertFromDirectoryInfoToFileRecord(fileList, deviceDirectoryPath);
                        files = FileFetcherUtility.ConvertFromFileInfoToFileRecord(filesInDir, deviceDirectoryPath);
                        break;
                    }
                case FetchTypeEnum.GatewayHTTPTransferFileFetcher:
                case FetchTypeEnum.GatewayHTTPTransferFileFetcherPlcCore:
                    {
                        FENROBEXDeviceGateway gateway;
                        {
                            // UnitType is a string. If it fails to parse, unitTypeEnum keeps the
                            // enum's default value.
                            var unitTypeEnum = default(ComponentUnitTypeEnum);
                            Enum.TryParse(localComponent.UnitType, out unitTypeEnum);
                            // GatewayPQA units are listed page by page with direct device
                            // requests. Other units go on to the single gateway FileFetcher
                            // request below.
                            if (unitTypeEnum == ComponentUnitTypeEnum.GatewayPQA)
                            {
                                // The path is put under /mnt: a configured "/data" becomes
                                // "/mnt/data". "/MNT/data" is left alone, because the check
                                // lowercases the path first.
                                if (!deviceDirectoryPath.ToLower().StartsWith("/mnt"))
                                {
                                    deviceDirectoryPath = "/mnt" + deviceDirectoryPath;
                                }
                                if (CurrentlyUsedDirectory != null)
                                {
                                    directoryPath = deviceDirectoryPath + CurrentlyUsedDirectory.FullName;
                                }
                                else
                                {
                                    directoryPath = deviceDirectoryPath;
                                }
                                // loadingOffset starts at 0 and is fed back on each request.
                                // ParseHTTPResponse sets it from every reply, together with
                                // hasEnded, which ends the loop.
                                var hasEnded = false;
                                var loadingOffset = 0u;
                                while (!hasEnded)
                                {
                                    // Each page request is a DeviceConfigurationSetting operation
                                    // carrying the path and the current offset. It is wrapped in a
                                    // new request with a fresh Guid.
                                    var rp1 = new ConfigurationParameterAndValueContainer();
                                    rp1.AddParamWithValue(
                                        new StandardConfiguration(StandardConfigurationEnum.UDO_ListOfFiles_Path,
                                            FENROBEXType.STRING), directoryPath);
                                    rp1.AddParamWithValue(
                                        new StandardConfiguration(
                                            StandardConfigurationEnum.RequestForBinaryFiles_LoadingOffset, FENROBEXType.UINT4),
                                        loadingOffset);
                                    var ror = new OperationRequestRecord(null, OperationType.DeviceConfigurationSetting,
                                        rp1);
                                    var pqsr = new FENROBEXRequest(Guid.NewGuid(), System.Guid.Empty);
                                    pqsr.AddRecord(ror);
                                    // If no connection type is stored, v stays 0, and that value
                                    // is cast to GatewayConnectionTypeEnum for the request.
                                    byte v = 0;
                                    if (localComponent.TryGetLastConfiguration<byte>(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE,
                                        out v) == false)
                                    {
                                    }
                                    try
                                    {
                                        var resp = localComponent.DeviceGateway.RequestDevice(pqsr, true, false, (GatewayConnectionTypeEnum)v,
                                            DeviceGatewayRequestAproach.RequestDevice);
                                        if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WaitingForSchedule &&
                                            localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                            localComponent.FileFetcherStatus =
                                                FileFetcherStatusEnum.HTTPScanForNewFiles;

                                        // ParseHTTPResponse assigns folders, files, hasEnded and
                                        // loadingOffset from the reply. Because they are out
                                        // arguments, all four are reassigned on every page.
                                        ParseHTTPResponse(resp, directoryPath, fileExtensionList, out folders, out files,
                                            out hasEnded, out loadingOffset);
                                    }
                                    catch (Exception ex2)
                                    {
                                        // An event is raised only when the status is not already
                                        // HTTPTransferError, so a run of failures produces one
                                        // event until the status changes.
                                        if (localComponent.FileFetcherStatus !=
                                            FileFetcherStatusEnum.HTTPTransferError)
                                        {
                                            var z =
                                                new SystemEvent(localComponent.CompGuid, EventClass.FileFetcher,
                                                    PQZDateTime.UtcNowTelroLor,
                                                    new List<string>() { ex2.Message }, 120, string.Empty);
                                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(z);
                                        }
                                        // For a component that is not NotConfigured, the error is
                                        // recorded and the loop continues. A NotConfigured
                                        // component ends the scan with a halt.
                                        if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                            localComponent.FileFetcherStatus =
                                                FileFetcherStatusEnum.HTTPTransferError;
                                        else
                                            return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true,
                                                directoryPath,
                                                null, null); // we will return halt here
                                    }
                                }
                                // Leaves the switch once the paged listing has ended, skipping the
                                // single gateway request that follows.
                                break;
                            }
                        }

                        // The dedicated file-fetch gateway is used first, with the device gateway
                        // as fallback. With neither, the switch is left while directoryPath is
                        // still null and there are no lists, so the method returns halt false with
                        // nulls.
                        gateway = localComponent.FileFetchGateway;
                        if (gateway == null)
                            gateway = localComponent.DeviceGateway;
                        if (gateway == null)
                            break;
                        // As in the plain HTTP case, the current folder's FullName is used as it
                        // is, not appended to the root.
                        if (CurrentlyUsedDirectory != null)
                            directoryPath = CurrentlyUsedDirectory.FullName;
                        else
                            directoryPath = deviceDirectoryPath;
                        if (directoryPath == null)
                            directoryPath = "";

                        string deviceGatewayIpAddress = String.Empty;
                        string deviceGatewayIPPort = String.Empty;
                        // The GSM-core flag, the access window and the fetcher password are copied
                        // from the component's last known configuration into the request.
                        localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_UseGSMCore, out bool useGSMCore);
                        localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_AccessStartUTCTime, out PQZDateTime accessStartUTCTime);
                        localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_AccessStopUTCTime, out PQZDateTime accessStopUTCTime);
                        localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_Password, out string unitFileFetcherPassword);

                        ConfigurationParameterAndValueContainer cpvc = new ConfigurationParameterAndValueContainer();
                        if (String.IsNullOrEmpty(deviceGatewayIpAddress) == false)
                            cpvc.AddParamWithValue(StandardConfigurationEnum.NetworkAddress_IP, deviceGatewayIpAddress);
                        if (String.IsNullOrEmpty(deviceGatewayIPPort) == false)
                            cpvc.AddParamWithValue(StandardConfigurationEnum.NetworkAddress_IPPort, deviceGatewayIPPort);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.UnitFileFetcher_UseGSMCore, useGSMCore);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.UnitFileFetcher_AccessStartUTCTime, accessStartUTCTime);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.UnitFileFetcher_AccessStopUTCTime, accessStopUTCTime);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.UnitFileFetcher_Password, unitFileFetcherPassword);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_FileStorageLocation, directoryPath);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_IncludeSubDirectories, useGatewayForFetchingFTP);
                        // The access start and stop times also serve as the file acceptance window
                        // sent to the gateway.
                        cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_FileAcceptanceWindowStart, accessStartUTCTime);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_FileAcceptanceWindowEnd, accessStopUTCTime);
                        cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileListAccept, new ListValuesContainer<string>(fileExtensionList));

                        // Inside a subfolder, the same FullName is also sent as
                        // UDO_ListOfFiles_Path, besides the storage location.
                        if (CurrentlyUsedDirectory != null)
                            cpvc.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.UDO_ListOfFiles_Path, FENROBEXType.STRING), CurrentlyUsedDirectory.FullName);
                        try
                        {
                            cpvc = gateway.OperationRequest(OperationType.FileFetcher, cpvc, true);
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WaitingForSchedule && localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.HTTPScanForNewFiles;
                        }
                        catch (Exception ex)
                        {
                            // The status becomes HTTPTransferError unless the component is
                            // NotConfigured, and both branches return halt with null lists.
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.HTTPTransferError;
                            else
                                return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here
                            return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // here we jump to bottom and exit
                        }
                        // The reply is handled as in the plain HTTP case: a missing list throws,
                        // otherwise the records are split into folders and files.
                        string listOfFiles2 = cpvc.GetConfigurationValue<string>(StandardConfigurationEnum.UnitFileFetcher_ListOfFiles);// table for recorders

                        if (listOfFiles2 == null)
                            throw new Exception("There are no files to download! (maby error in connection)");

                        List<FileRecord> lst2 = FileRecordUtility.ParseFilesRecordsString(listOfFiles2);
                        folders = FileFetcherUtility.GetAllFolderType(lst2);
                        files = FileFetcherUtility.GetAllFileType(lst2);
                        break;
                    }
                case FetchTypeEnum.FTPFileFetcher:
                    {
                        // The FTP path joins FTP_PREFIX, the device IP, the root and the folder's
                        // FullName. For example, FTP_PREFIX + "host" + "/logs" + "/sub".
                        if (CurrentlyUsedDirectory != null)
                            directoryPath = FTP_PREFIX + deviceIP + deviceDirectoryPath + CurrentlyUsedDirectory.FullName;
                        else
                            directoryPath = FTP_PREFIX + deviceIP + deviceDirectoryPath;
                        // When this flag is set, the FTP listing is requested from a gateway.
                        // Otherwise FTPClient lists the folder directly from this server.
                        if (useGatewayForFetchingFTP)
                        {
                            FENROBEXDeviceGateway gateway = localComponent.FileFetchGateway;
                            if (gateway == null)
                                gateway = localComponent.DeviceGateway;
                            if (gateway == null)
                                break;

                            string deviceGatewayIpAddress = String.Empty;
                            string deviceGatewayIPPort = String.Empty;
                            localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_UseGSMCore, out bool useGSMCore);
                            localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_AccessStartUTCTime, out PQZDateTime accessStartUTCTime);
                            localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_AccessStopUTCTime, out PQZDateTime accessStopUTCTime);
                            localComponent.TryGetLastConfiguration(StandardConfigurationEnum.UnitFileFetcher_Password, out string unitFileFetcherPassword);

                            ConfigurationParameterAndValueContainer cpvc = new ConfigurationParameterAndValueContainer();
                            // Unlike the HTTP transfer request, this one gives the gateway the
                            // device IP and the FTP login, along with the full FTP path.
                            cpvc.AddParamWithValue(StandardConfigurationEnum.NetworkAddress_IP, deviceIP);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.UDO_LoginCredentials_Username, ftpUserName);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.UDO_LoginCredentials_Password, ftpPassword);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_FileStorageLocation, directoryPath);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.UnitFileFetcher_UseGSMCore, useGSMCore);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_FileAcceptanceWindowStart, accessStartUTCTime);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileFetcher_FileAcceptanceWindowEnd, accessStopUTCTime);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.UnitFileFetcher_Password, unitFileFetcherPassword);
                            cpvc.AddParamWithValue(StandardConfigurationEnum.DeviceFileListAccept, new ListValuesContainer<string>(fileExtensionList));

                            if (CurrentlyUsedDirectory != null)
                                cpvc.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.UDO_ListOfFiles_Path, FENROBEXType.STRING), CurrentlyUsedDirectory.FullName);

                            try
                            {
                                cpvc = gateway.OperationRequest(OperationType.FileFetcher, cpvc, true, false);
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WaitingForSchedule && localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.FTPScanForNewFiles;
                            }
                            catch (Exception)
                            {
                                // A gateway failure marks the component Error and rethrows to the
                                // caller. Only a NotConfigured component gets a halt return
                                // instead.
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                {
                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.Error;
                                    throw;
                                }
                                else
                                {
                                    return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here
                                }
                            }
                            // The gateway's reply is parsed and split the same way as the HTTP
                            // gateway replies.
                            string listOfFiles2 = cpvc.GetConfigurationValue<string>(StandardConfigurationEnum.UnitFileFetcher_ListOfFiles); // table for recorders
                            List<FileRecord> lst2 = FileRecordUtility.ParseFilesRecordsString(listOfFiles2);
                            folders = FileFetcherUtility.GetAllFolderType(lst2);
                            files = FileFetcherUtility.GetAllFileType(lst2);
                        }
                        else //normal
                        {
                            try
                            {
                                List<string> logId = null;
                                // FTPClient.List gets the full path and the root separately, plus
                                // the keep-alive, passive-mode and trailing-slash options. logId
                                // comes back and is passed to PrintErrors for this component.
                                List<FileRecord> lst = FTPClient.List(ftpUserName, ftpPassword, directoryPath, deviceDirectoryPath, _FTPKeepAlive, usePassive, fileExtensionList, type == FetchTypeEnum.FTPFileFetcher, out logId, addSlahAtEndOfPath);
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WaitingForSchedule && localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.FTPScanForNewFiles;

                                folders = FileFetcherUtility.GetAllFolderType(lst);
                                files = FileFetcherUtility.GetAllFileType(lst);

                                PrintErrors(localComponent, logId);
                                // This break leaves the switch directly from inside the try, so a
                                // successful listing returns halt false with both lists.
                                break;
                            }
                            catch (FTPClientException fce)
                            {
                                // The FTP error code is stored on the component before the event
                                // and status handling.
                                localComponent.FTPError = fce.ErrorStatus;
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                {
                                    // A NotConfigured component gets no event; it only receives
                                    // the halt return below.
                                    var z = new SystemEvent(localComponent.CompGuid, EventClass.FileFetcher, PQZDateTime.UtcNowTelroLor, new List<string>() { fce.Message }, 120, string.Empty);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(z);
                                }
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.Error;
                                else
                                    return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here

                                // Missing servers, a missing folder or an empty folder end the
                                // scan with a halt. Cancellation, configuration and permission
                                // errors are rethrown. Any other code leaves the catch and reaches
                                // the final return with halt false and null lists.
                                switch (fce.ErrorStatus)
                                {
                                    case FTPErrorEnum.CouldntAccessBackupFTPServer:
                                    case FTPErrorEnum.FolderDoesntExist:
                                    case FTPErrorEnum.CouldNotAccessFTPServer:
                                    case FTPErrorEnum.FolderIsEmpty:
                                        return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here
                                    case FTPErrorEnum.OperationCancelled:
                                    case FTPErrorEnum.ConfigurationError:
                                    case FTPErrorEnum.NoPermissionsToListFileDirectory:
                                        // An exception rethrown here is not caught by the general
                                        // catch below, because a catch clause does not handle
                                        // exceptions thrown inside a sibling clause.
                                        throw fce;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Other failures raise an event and set Error but are not
                                // rethrown. Unless the component is NotConfigured, the method then
                                // returns halt false with null lists.
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                {
                                    var z = new SystemEvent(localComponent.CompGuid, EventClass.FileFetcher, PQZDateTime.UtcNowTelroLor, new List<string>() { ex.Message }, 120, string.Empty);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(z);
                                }
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.Error;
                                else
                                    return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here
                            }
                        }
                        break;
                    }
                case FetchTypeEnum.SFTPFileFetcher:
                    {
                        // SFTP uses the folder's FullName as it is, not appended to the root.
                        if (CurrentlyUsedDirectory != null)
                            directoryPath = CurrentlyUsedDirectory.FullName;
                        else
                            directoryPath = deviceDirectoryPath;
                        try
                        {
                            int iDevicePort = 0;
                            // An unparsable port leaves iDevicePort at 0, and that value is passed
                            // to the SFTP listing.
                            int.TryParse(devicePort, out iDevicePort);
                            List<string> logId = null;
                            // The accepted SSH fingerprints are fetched from the security manager
                            // on every scan and handed to SFTPClient together with the scan order.
                            string sshFingerPrint = FENROBEXSecurityManager.Instance.GetListOfSHHFingerPrints();
                            // The host here is originalDevice, not deviceIP. Because SFTPSession
                            // is passed by ref, a session opened or replaced inside the listing
                            // stays with the caller.
                            List<FileRecord> lst = SFTPClient.List(ftpUserName, ftpPassword, originalDevice, iDevicePort, directoryPath, deviceDirectoryPath, fileExtensionList, sshFingerPrint, scanOrder, ref SFTPSession, out logId);
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WaitingForSchedule && localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.FTPScanForNewFiles;
                            folders = FileFetcherUtility.GetAllFolderType(lst);
                            files = FileFetcherUtility.GetAllFileType(lst);
                            PrintErrors(localComponent, logId);
                        }
                        catch (Exception ex)
                        {
                            // Event and status handling match FTP, but afterwards the exception is
                            // rethrown unless the component is NotConfigured.
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                            {
                                var z = new SystemEvent(localComponent.CompGuid, EventClass.FileFetcher, PQZDateTime.UtcNowTelroLor, new List<string>() { ex.Message }, 120, string.Empty);
                                FENROBEXEventManager.Instance.RaiseAndStoreEvent(z);
                            }
                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.NotConfigured)
                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.Error;
                            else
                                return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(true, directoryPath, null, null); // we will return halt here

                            throw ex;
                        }

                        break;
                    }
                default:
                    // An unknown fetch type is thrown rather than returned as a halt.
                    throw new Exception("Not valid scaning type");
            }
            // Reached after every break with halt false. folders and files may still be null when
            // a gateway was missing or an FTP error was handled without a return.
            return new Tuple<bool, string, List<FileRecord>, List<FileRecord>>(false, directoryPath, folders, files);
        }

        private void DownloadFilesOpp()
        {
            // A call made while a pass is still running returns at once. The flag is cleared in
            // finally, which also runs on the return below and after any exception.
            if (_CurrentlyDownloading == false)
            {
                _CurrentlyDownloading = true;
                try
                {
                    var currentComps = SolsaVelsManager.Instance.GetPhysicalComponents(false);
                    foreach (var localComponent in currentComps)
                    {
                        try
                        {
                            // Checking the service status for each component lets a stop request
                            // end the pass between components instead of after all of them.
                            if (_serviceStatus == FENROBEXServiceStatusEnum.Stop)
                            {
                                break;
                            }
                            if (localComponent.CompStatus != ComponentStatus.Started)
                                continue;
                            List<StatusItem> downloadingRequired;
                            // IsComponentNeedToDownload also yields the status items that need
                            // downloading, and these are passed on to Execute.
                            if (IsComponentNeedToDownload(localComponent, out downloadingRequired))
                            {
                                #region FTP Task Manager with Schedule
                                // A component that needs files but is outside its schedule is
                                // marked WaitingForSchedule and skipped. The scan-status updates
                                // in GetFilesAndFolders do not overwrite that status.
                                if (IsComponentInScheduleTime(localComponent) == false)
                                {
                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.WaitingForSchedule;
                                    continue;
                                }
                                #endregion

                                // The returned task is not awaited, so the loop moves on to the
                                // next component while this one's files are still being
                                // downloaded.
                                Execute(localComponent, downloadingRequired);
                            }
                        }
                        catch
                        {
                            // A failure on one component clears its IsComponentDownloading flag,
                            // and the loop goes on with the next component.
                            localComponent.IsComponentDownloading = false;
                        }
                    }
                    // Returning inside the try still runs finally, so _CurrentlyDownloading is
                    // cleared for the next pass.
                    return;
                }
                catch { }
                finally { _CurrentlyDownloading = false; }
            }
        }

        #region Utility functions
        /// <summary>
        /// Keeps or removes a file's status entry based on the component's CurrentHighestIndexFile.
        /// With no entries there, the status is always updated. Otherwise the entry is updated if
        /// the item name contains any value from that collection as a case-sensitive ordinal
        /// substring, and deleted if none match. For example, with the value "rec_0042",
        /// "/d/rec_0042.bin" is updated and "/d/rec_0041.bin" is deleted. Both calls pass
        /// _FileParam.
        /// </summary>
        private void UpdateStatusOrDeleteFile(FENROBEXPhysicalComponent localComponent, StatusItem statusItem)
        {
            if (localComponent.CurrentHighestIndexFile.Count != 0)
            {
                bool existInHigherList = false;
                // The search stops at the first matching value; the matching key itself is not
                // used.
                foreach (var keyValue in localComponent.CurrentHighestIndexFile)
                {
                    if (statusItem.ItemName.Contains(keyValue.Value))
                    {
                        existInHigherList = true;
                        break;
                    }
                }
                if (existInHigherList == true)
                {
                    localComponent.UpdateItemStatus(statusItem, _FileParam);
                }
                else
                {
                    localComponent.DeleteItemStatus(statusItem, _FileParam);
                }
            }
            else
            {
                localComponent.UpdateItemStatus(statusItem, _FileParam);
            }
        }

        #endregion
    }
}
