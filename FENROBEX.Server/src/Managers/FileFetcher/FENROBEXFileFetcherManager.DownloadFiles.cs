/*
 * Downloads one batch of a component's remote files into its incoming folder and keeps each file's
 * status in the component's status store. The requested status items can first be pruned of names
 * already Downloaded, CONVERTED or Processed. The rest become FileRecord objects, which are
 * filtered to a time window, sorted by the scan order and capped by a count or duration limit.
 * Each file is then fetched by FTP or FTPS, SFTP, a gateway operation request or a local copy,
 * usually staged in the temp folder under a downloading name and then copied into the incoming
 * folder before its status is written. The component's fetcher status, progress, last error and
 * last downloading time change along the way, and one SFTP session variable is carried across
 * files and disposed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.File;
using FENROBEX.Data.Component.Enum;
using System.IO;
using FENROBEX.Data.Component;
using FENROBEX.Service;
using FENROBEX.FTP;
using FENROBEX.FTP.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.AddOn.HostView;
using FENROBEX.Server.Common.GlobalConfigurations;
using System.ServiceProcess;
using FENROBEX.Data.Configurations;
using WinSCP;
using System.Diagnostics;
using System.Net;
using System.Runtime.Remoting.Channels;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.PQZIP;
using System.Net.Sockets;
using System.Net.Http;
using Common.Logging;
using System.Collections.Concurrent;
using FENROBEX.Server.Components;
using System.Security.Authentication;
using FENROBEX.Data.Common;
using FENROBEX.PQZIP;
using System.Resources;
using System.Threading.Tasks.Dataflow;
using FENROBEX.Data.Device;
using System.Data;
using FENROBEX.Security;
using Npgsql;
using NpgsqlTypes;
using FENROBEX.Server.Managers;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.FileFetcher
{
    /// <summary>
    /// Assistant in collecting files from a remote point (or FTP)
    /// </summary>
    public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
    {

        /// <summary>
        /// Fetches one batch of files for a component. It first drops entries already handled, then
        /// orders and limits the rest, then fetches each one with the configured transport and
        /// records a status per file. Failures are logged and turned into component status and
        /// events inside the method.
        /// </summary>
        private async Task DownloadFiles(FENROBEXPhysicalComponent localComponent, ScanOrder scanOrder, FetchTypeEnum FetchType, List<StatusItem> downloadingRequired = null)
        {
            // Declared outside the try so the finally block can dispose it. It is passed by ref to
            // every SFTPClient.Download call in the loop, so whatever session it holds carries
            // from one file to the next and is disposed once at the end of the call.
            Session sftpSession = null;

            // Written before any filtering, so every call leaves a start entry even when nothing
            // is fetched; the early returns below skip the matching end entry.
            WriteMessageLog($"Start DownloadFiles, {localComponent.CompGuid}, scanOrder: {scanOrder}, FetchType: {FetchType}", EventLogEntryType.SuccessAudit);
            // Only on a LogSys server, and only when the component cannot receive data remotely or
            // its file processing is off, DeleteOldFiles runs first. The call sits before the try,
            // so an exception from it leaves the method without the error handling, fetcher status
            // change or finally block below.
            if ((FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.LogSys))
            {
                if (!localComponent.IsRemoteComponentCanRecieveData() || !localComponent.IsComponentFileProcessEnable)
                {
                    DeleteOldFiles(localComponent);
                }
            }

            try
            {

                // True only for the CsvOrderWithCFG scan order on the four listed unit types. When
                // true, RemoteFilesPath is not read for the FTP address, and each local file name
                // is built from the whole remote path with '/' turned into '.', so same-named
                // files from different remote folders get different local names.
                bool isCsavWithCFG = false;
                if (scanOrder == ScanOrder.CsvOrderWithCFG
                    && (localComponent.UnitType == ComponentUnitTypeEnum.powersight_db_pi1.ToString()
                    || localComponent.UnitType == ComponentUnitTypeEnum.PQBOXDB_PI1.ToString()
                    || localComponent.UnitType == ComponentUnitTypeEnum.powersight_sx.ToString()
                    || localComponent.UnitType == ComponentUnitTypeEnum.ecoreports.ToString()))
                {
                    isCsavWithCFG = true;
                }


                // A caller may pass its own list; otherwise every item currently marked SELECTED
                // for this component is fetched. A passed list is changed in place by the pruning
                // below, so the caller sees the removals.
                if (downloadingRequired == null)
                {
                    downloadingRequired = localComponent.GetItemsWithSpecificStatus(FileItemStatus.SELECTED.ToString(), this._FileParam);
                }

                // When DELETE_OLD_FILES_FROM_START_IN_DOWNLOADING_REQUIRED is set, requested items
                // whose names already appear as Downloaded, CONVERTED or Processed are dropped and
                // their status rows deleted, so such files are not fetched again. The same flag
                // later chooses how the Downloaded status is written and is handed to
                // FTPClient.Download.
                bool removeFromStartDate = localComponent.GetLastConfiguration<bool>(StandardConfigurationEnum.DELETE_OLD_FILES_FROM_START_IN_DOWNLOADING_REQUIRED);
                if (removeFromStartDate && (downloadingRequired.Count > 0))
                {
                    List<StatusItem> downloadItemsToDeletedList = new List<StatusItem>();
                    // The three lists are read once, before the loop, so the matching below
                    // compares against a snapshot of the store taken at this point.
                    List<StatusItem> downloadedItems = localComponent.GetItemsWithSpecificStatus(FileItemStatus.Downloaded.ToString(), this._FileParam);
                    List<StatusItem> convertedItems = localComponent.GetItemsWithSpecificStatus(FileItemStatus.CONVERTED.ToString(), this._FileParam);
                    List<StatusItem> processedItems = localComponent.GetItemsWithSpecificStatus(FileItemStatus.Processed.ToString(), this._FileParam);


                    foreach (StatusItem dItem in downloadingRequired)
                    {

                        // The match key is the last two path segments joined with '.', or the last
                        // segment alone for shallow paths. For "/dir/sub/file.csv" the split gives
                        // four parts and the key is "sub.file.csv"; for "a/file.csv" it gives two
                        // parts and the key is "file.csv". This matches the names written at the
                        // end of the loop, where the local dotted name replaces the remote base
                        // name.
                        string[] splittedArray = dItem.ItemName.Split('/');
                        string fileName = String.Empty;
                        if (splittedArray.Length > 2)
                        {
                            fileName = splittedArray[splittedArray.Length - 2] + "." + splittedArray[splittedArray.Length - 1];
                        }
                        else
                        {
                            fileName = splittedArray[splittedArray.Length - 1];
                        }

                        // String.EndsWith here is case-sensitive and uses the current culture. A
                        // stored name such as "/dir/sub/dir.sub.file.csv" ends with the key
                        // "sub.file.csv" and counts as already handled.
                        if (downloadedItems.Exists(p => p.ItemName.EndsWith(fileName)))
                        {
                            downloadItemsToDeletedList.Add(dItem);
                        }

                        if (convertedItems.Exists(p => p.ItemName.EndsWith(fileName)))
                        {
                            downloadItemsToDeletedList.Add(dItem);
                        }

                        if (processedItems.Exists(p => p.ItemName.EndsWith(fileName)))
                        {
                            downloadItemsToDeletedList.Add(dItem);
                        }
                    }

                    // Removal runs after the scan because changing downloadingRequired while the
                    // foreach above enumerates it would throw InvalidOperationException. Each
                    // removed item also has its status row deleted from the store.
                    foreach (StatusItem sItem in downloadItemsToDeletedList)
                    {
                        downloadingRequired.Remove(sItem);

                        localComponent.DeleteItemStatus(sItem, this._FileParam);
                    }
                }


                // From here on the method works only on filesToDownload; downloadingRequired is
                // not read again.
                List<FileRecord> filesToDownload = FileFetcherUtility.FromStatusItemToFileRecord(downloadingRequired, false);

                // An empty batch returns through the finally block, which still stamps
                // LastDownloadingTime, but the closing log line is not written.
                if (filesToDownload.Count == 0)
                {
                    WriteMessageLog("filesToDownload.Count == 0, " + localComponent.CompGuid, EventLogEntryType.SuccessAudit);
                    return;
                }

                // A fetcher that is disabled or already in error keeps that state here; only a
                // transfer that succeeds later in the loop moves WORKING_WITH_ERROR back to
                // WORKING.
                if ((localComponent.FileFetcherStatus != FileFetcherStatusEnum.IS_DISABLE) && (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WORKING_WITH_ERROR))
                {
                    localComponent.DownloadFileProgress = 0;
                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.WORKING;
                }

                // Reused for every status write at the end of each file's handling.
                StatusItem statusItem=null;

                bool autoFileFetcherDisable = false;
                // A component without FILE_FETCH_TURN_DISABLE_ON_LIMIT counts as false.
                if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.FILE_FETCH_TURN_DISABLE_ON_LIMIT, out autoFileFetcherDisable))
                {
                    autoFileFetcherDisable = false;
                }

                // The out value is used as TryGetLastConfiguration returns it, whether or not the
                // setting exists.
                bool useTimeLimitForFetch;
                localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.USING_TIME_LIMIT_FETCHING, out useTimeLimitForFetch);

                // With time-limited fetching on, FindStartAndEndTimeLimit supplies the window and
                // the list is replaced by GetAllFilesInTimeRange's result for it. WindowsOrdered
                // skips this filter, so its whole list goes on to sorting and the count limit.
                if (useTimeLimitForFetch)
                {
                    PQZDateTime startLimitDate;
                    PQZDateTime endLimitDate;

                    FindStartAndEndTimeLimit(localComponent, out startLimitDate, out endLimitDate);

                    if (scanOrder != ScanOrder.WindowsOrdered)
                    {
                        filesToDownload = FileFetcherUtility.GetAllFilesInTimeRange(filesToDownload, startLimitDate, endLimitDate, scanOrder);
                    }
                }

                // Sorting failures are only logged; the method goes on with filesToDownload as it
                // stands after the failed sort.
                try
                {
                    // Scan orders not listed here keep the order the records arrived in.
                    // OldestFilesFirst reuses the CsvOrderWithCFG comparison and DictionaryOrder
                    // reuses the NewestFilesFirst comparer through goto case, so changing one of
                    // the target cases changes both orders.
                    switch (scanOrder)
                    {
                        case ScanOrder.OldestFilesFirst:
                            {
                                goto case ScanOrder.CsvOrderWithCFG;
                            }
                        case ScanOrder.CsvOrderWithCFG:
                            {
                                filesToDownload.Sort(FileRecordCollection.CompareFileRecordPQZ);
                                break;
                            }
                        case ScanOrder.WindowsOrdered:
                        {
                            // The count check guards the read of index 0. The first record's
                            // IsSortByCreationDateField decides for the whole list:
                            // CompareFileRecordTime when false, CreationTime ascending when true.
                            if (filesToDownload.Count > 0)
                            {
                                if (!filesToDownload[0].IsSortByCreationDateField)
                                {
                                    filesToDownload.Sort(FileRecordCollection.CompareFileRecordTime);
                                }
                                else
                                {
                                    // OrderBy builds a new list and is a stable sort, so records
                                    // with equal CreationTime keep their prior relative order,
                                    // which List.Sort does not promise.
                                    filesToDownload = filesToDownload.OrderBy(w => w.CreationTime).ToList();
                                }
                            }
                            break;
                        }
                        case ScanOrder.Taies:
                        {
                            filesToDownload.Sort(FileRecordCollection.CompareFileRecordTime);
                            break;
                        }
                        case ScanOrder.DictionaryOrder:
                            {
                                goto case ScanOrder.NewestFilesFirst;
                            }
                        case ScanOrder.NewestFilesFirst:
                            {
                                FileRecordCollection.DictionaryOrderComparer dict = new FileRecordCollection.DictionaryOrderComparer();
                                filesToDownload.Sort(dict);
                                break;
                            }
                        case ScanOrder.Siemens:
                            {
                                // ParseDateFromSiemensFilePath is applied to the records before
                                // they are ordered by CreationTime, so the ordering uses the
                                // values the records hold after that call.
                                FileRecordCollection.ParseDateFromSiemensFilePath(filesToDownload);
                                filesToDownload = filesToDownload.OrderBy(w => w.CreationTime).ToList();
                                break;
                            }
                    }
                }
                catch (Exception exp)
                {
                    WriteMessageLog($"Exception in DownloadFiles while {localComponent.CompGuid} sorting files: {exp}", EventLogEntryType.Error);
                }

                // A component without MAX_NUMBER_OF_FILES_TO_DOWNLOAD_CONFIG uses the class
                // default MAX_NUMBER_OF_FILES_TO_DOWNLOAD.
                int maxNumberOfFilesToDownload;
                if (!localComponent.TryGetLastConfiguration<int>(StandardConfigurationEnum.MAX_NUMBER_OF_FILES_TO_DOWNLOAD_CONFIG, out maxNumberOfFilesToDownload))
                {
                    maxNumberOfFilesToDownload = MAX_NUMBER_OF_FILES_TO_DOWNLOAD;
                }

                // The configured value is in minutes and may be fractional: 2.5 gives a span of
                // two minutes thirty seconds. Without the setting, MAX_DOWNLOADING_DURATION
                // applies.
                PQZTimeSpan maxDownloadingDuration = MAX_DOWNLOADING_DURATION;
                double maxDurationMins;
                if (localComponent.TryGetLastConfiguration<double>(StandardConfigurationEnum.MAX_DOWNLOADING_DURATION_CONFIG, out maxDurationMins))
                {
                    maxDownloadingDuration = PQZTimeSpan.FromMinutes(maxDurationMins);
                }


                List<FileRecord> filesWithRepeatedCreationDatesLimitByLimitByComponent;

                // GetFilesAccordingToNumberOrDuration returns the capped list to fetch now and,
                // through the out parameter, a second list that is marked IN_PROCESS below before
                // any transfer starts. The scan order is passed along to it.
                filesToDownload = FileFetcherUtility.GetFilesAccordingToNumberOrDuration(filesToDownload, maxNumberOfFilesToDownload, maxDownloadingDuration, scanOrder, out filesWithRepeatedCreationDatesLimitByLimitByComponent);

                // Progress is reset again because the list may now be shorter; an empty result
                // returns through the finally block.
                localComponent.DownloadFileProgress = 0;
                if (filesToDownload.Count == 0)
                {
                    return;
                }

                // Each file that reaches the end of the loop body adds this share, so four files
                // give 25.0 each. Iterations that leave through continue skip the increment, so
                // the total reaches 100 only when every file gets that far.
                double increasePercentage = 100.0 / filesToDownload.Count;

                ComponentUnitTypeEnum unitTypeEnum;
                // If UnitType is not an exact, case-sensitive member name, TryParse returns false
                // and leaves unitTypeEnum at default(ComponentUnitTypeEnum); the return value is
                // not checked.
                Enum.TryParse(localComponent.UnitType, out unitTypeEnum);

                // These unit types over HTTP or HTTPS fetch their files through the component's
                // file-fetch gateway (or device gateway), as the gateway-inherited case does.
                if ((FetchType == FetchTypeEnum.Https || FetchType == FetchTypeEnum.Http)
                    && (unitTypeEnum == ComponentUnitTypeEnum.PQBOXDB_PI1 || unitTypeEnum == ComponentUnitTypeEnum.powersight_db_pi1 || unitTypeEnum == ComponentUnitTypeEnum.ecoreports))
                {
                    // FetchType is a parameter, so after this change the switch inside the loop
                    // takes the INHERITED_FROM_GATEWAY branch for every file of this call.
                    FetchType = FetchTypeEnum.INHERITED_FROM_GATEWAY;
                }




                // Set by the FTP, FTPS and SFTP branches to the staged file name and read by their
                // copy steps. It lives outside the loop, so its value carries from one file to the
                // next until it is set again.
                string downloadingFileName = string.Empty;
                // hostString gets ":port" appended for FTP use, for example host "unit1" and port
                // "2121" give "unit1:2121". hostStringToSave keeps the bare host for SFTP, which
                // receives the port as a separate number.
                string hostString = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.Host);
                string hostStringToSave = hostString;
                string port;
                localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.Port, out port);
                if (!string.IsNullOrEmpty(port))
                    hostString += ":" + port;
                string remoteFilesPath = string.Empty;
                string username = string.Empty;
                string password = string.Empty;

                // In the CSV-with-CFG case remoteFilesPath stays empty, so the FTP address built
                // in the loop has no path part after the host.
                if (!isCsavWithCFG)
                {
                    localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.RemoteFilesPath, out remoteFilesPath);
                }
                localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.STD_USER_NAME, out username);
                localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.STD_PASSWORD, out password);
                bool deleteTheOriginalFile;
                // A missing DELETE_ORIGINAL_FILE setting means true. Only FTPClient.Download
                // receives this flag; the other transports ignore it.
                if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.DELETE_ORIGINAL_FILE, out deleteTheOriginalFile))
                {
                    deleteTheOriginalFile = true;
                }


                // Both folders are resolved once here, and again inside the loop only when a
                // folder is found missing; the refreshed value then stays for the following files.
                string incomingFilesPath = SolsaVelsManager.Instance.GetIncomingFolderPath(localComponent);
                string tempFilesPath = SolsaVelsManager.Instance.GetTempFolderPath(localComponent);

                // Each record in the second list from the limiter is marked IN_PROCESS here. The
                // transfer loop below walks only filesToDownload.
                foreach (FileRecord fileToDownload in filesWithRepeatedCreationDatesLimitByLimitByComponent)
                {
                    FileItemStatus tempStatus = FileItemStatus.IN_PROCESS;
                    StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(fileToDownload, tempStatus.ToString());
                    localComponent.UpdateItemStatus(tempStatusItem, this._FileParam);
                }

                // When true, FTP and FTPS files are requested through a gateway operation instead
                // of FTPClient.Download. A missing setting counts as false.
                bool x_OW_LEVEL_REMOTE_FILE_IMPROVE = false;
                if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.X_OW_LEVEL_REMOTE_FILE_IMPROVE, out x_OW_LEVEL_REMOTE_FILE_IMPROVE))
                {
                    x_OW_LEVEL_REMOTE_FILE_IMPROVE = false;
                }


                // Each file is handled inside its own try, so most failures mark that file and
                // move on; only the connection-class FTP and SFTP errors and the stop conditions
                // end the batch early.
                foreach (FileRecord fileToDownload in filesToDownload) // To every file in the collection of filenames 
                {
                    try
                    {
                        // Checked before each file, so turning the fetcher off, uninstalling the
                        // service or stopping the component ends the batch at the next file. This
                        // break leaves the foreach, and the files after it keep whatever status
                        // they already had.
                        if (!localComponent.GetLastConfiguration<bool>(StandardConfigurationEnum.FILE_FETCHER_ENABLED) || this._serviceStatus == FENROBEXServiceStatusEnum.Uninstalling || localComponent.CompStatus != ComponentStatus.Started)
                        {
                            break;
                        }
                        // tempFullFileName is the remote full name as stored; downloadFilePath
                        // becomes the local name in the incoming folder, and tempFile keeps the
                        // plain base name that the status writes below swap for the local name.
                        string tempFullFileName = fileToDownload.FullName;

                        // Path.GetFileName drops the folders, so "/dir/sub/file.csv" gives
                        // "file.csv".
                        string downloadFilePath = Path.GetFileName(fileToDownload.FullName);
                        if (downloadFilePath[0] == '/')
                        {
                            downloadFilePath = downloadFilePath.Substring(1);
                        }
                        string tempFile = downloadFilePath;
                        if (isCsavWithCFG == true)
                        {
                            // Example: "/dir/sub/file.csv" becomes ".dir.sub.file.csv", the ".."
                            // fold changes nothing, and cutting the leading '.' gives
                            // "dir.sub.file.csv". A doubled slash such as "//dir/file.csv" first
                            // gives "..dir.file.csv", folds to ".dir.file.csv" and ends as
                            // "dir.file.csv".
                            downloadFilePath = fileToDownload.FullName.Replace('/', '.');
                            downloadFilePath = downloadFilePath.Replace("..", ".");
                            if (downloadFilePath[0] == '.')
                            {
                                downloadFilePath = downloadFilePath.Substring(1);
                            }
                        }

                        //Check if both directories exists, if not check again ,if its not exist throw exception to not delete the files from remote device

                        if (!Directory.Exists(incomingFilesPath))
                        {
                            // A second lookup may return a different path than the cached one. If
                            // the folder is still missing, the exception is caught by the per-file
                            // handler, which marks this file IN_PROCESS without any transfer
                            // having started.
                            incomingFilesPath = SolsaVelsManager.Instance.GetIncomingFolderPath(localComponent);
                            if (!Directory.Exists(incomingFilesPath))
                            {
                                throw new Exception("Incoming directory does not exists");
                            }
                        }
                        if (!Directory.Exists(tempFilesPath))
                        {
                            // Same recheck for the temp folder, which every staging transport
                            // writes into before the copy to the incoming folder.
                            tempFilesPath = SolsaVelsManager.Instance.GetTempFolderPath(localComponent);

                            if (!Directory.Exists(tempFilesPath))
                            {
                                throw new Exception("Temp directory does not exists");
                            }

                        }
                        if (incomingFilesPath == null || downloadFilePath == null)
                        {
                            continue;
                        }


                        // If the local name already exists in the incoming folder, no transfer is
                        // made; the else branch near the end only clears a leftover staged file
                        // and records Downloaded.
                        string incomingFilePath = Path.Combine(incomingFilesPath, downloadFilePath);
                        if (!File.Exists(incomingFilePath))
                        {
                            // FetchType is fixed for the whole call. Each branch ends either with
                            // break, which leads to the Downloaded status write below, or with
                            // continue, which skips the status write and the progress step for
                            // this file.
                            switch (FetchType)
                            {
                                case FetchTypeEnum.FTP:
                                    {
                                        goto case FetchTypeEnum.FTPS;
                                    }
                                case FetchTypeEnum.FTPS:
                                    {
                                        string overrideFileName = ("ftp://") + hostString + remoteFilesPath;

                                        try
                                        {
                                            Stopwatch timer = new Stopwatch();
                                            int numOfBytesInAll = 0;
                                            if (x_OW_LEVEL_REMOTE_FILE_IMPROVE)
                                            {

                                                // The file-fetch gateway is preferred and the device
                                                // gateway is the fallback. With neither, no request
                                                // is made and downloadingFileName is not set for
                                                // this file.
                                                FENROBEXDeviceGateway gateway = localComponent.FileFetchGateway;

                                                if (gateway == null)
                                                    gateway = localComponent.DeviceGateway;

                                                if (gateway != null)
                                                {
                                                    // The gateway receives the FTP address, the remote
                                                    // name, the credentials and a target path inside the
                                                    // temp folder.
                                                    ConfigurationParameterAndValueContainer fireAndTransferParameters = new ConfigurationParameterAndValueContainer();
                                                    fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.FTP_MACRO_HEADER, overrideFileName);
                                                    fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.GIVEN_FILE_NAME, tempFullFileName);
                                                    fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.USERNAME_CONFIG, username);
                                                    fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.PASSWORD_CONFIG, password);
                                                    fireAndTransferParameters.AddParamWithValue(StandardConfigurationEnum.TARGET_FILE_NAME, Path.Combine(tempFilesPath, downloadFilePath));
                                                    timer.Start();

                                                    // The byte count comes back in the result container
                                                    // under NUMBER_OF_BYTES_IN_MACRO. A null result
                                                    // leaves numOfBytesInAll at 0, which skips the speed
                                                    // update below.
                                                    ConfigurationParameterAndValueContainer reqResult = gateway.OperationRequest(OperationType.REQUEST_MACRO_OVERRIDE_TYPE, fireAndTransferParameters, true, false);
                                                    timer.Stop();
                                                    if (reqResult != null)
                                                        reqResult.TryGetConfigurationValue<int>(StandardConfigurationEnum.NUMBER_OF_BYTES_IN_MACRO, out numOfBytesInAll);
                                                    // The staged name is the remote base name plus
                                                    // DOWNLOADING_SUFFIX; the copy step below looks for
                                                    // exactly this file in the temp folder.
                                                    downloadingFileName = Path.GetFileName(tempFullFileName) + DOWNLOADING_SUFFIX;

                                                }
                                            }
                                            else
                                            {
                                                timer.Start();
                                                // FTPClient.Download gets the credentials, address,
                                                // remote name, keep-alive setting, temp folder,
                                                // delete-original flag, true for FTPS and the
                                                // removeFromStartDate flag; its return value is the
                                                // byte count used for the speed figure.
                                                numOfBytesInAll = FTPClient.Download(username, password, overrideFileName, tempFullFileName, _FTPKeepAlive, tempFilesPath, deleteTheOriginalFile, FetchType == FetchTypeEnum.FTPS, removeFromStartDate, 1);
                                                downloadingFileName = Path.GetFileName(tempFullFileName) + DOWNLOADING_SUFFIX;
                                                timer.Stop();
                                            }


                                            // A zero-byte result does not feed
                                            // AverageDownloadTimeCalc, so only real transfers
                                            // shape the component's average speed.
                                            if (numOfBytesInAll > 0)
                                            {
                                                localComponent.AverageDownloadTimeCalc(numOfBytesInAll, timer.Elapsed.TotalSeconds);
                                            }

                                            // If the fetcher was disabled while this file
                                            // transferred, the staged file stays in the temp
                                            // folder, no status is written and the loop moves to
                                            // the next file.
                                            if (localComponent.FileFetcherStatus == FileFetcherStatusEnum.IS_DISABLE)
                                            {
                                                continue;
                                            }
                                            // Any successful transfer, including one after
                                            // WORKING_WITH_ERROR, puts the fetcher back to
                                            // WORKING.
                                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WORKING)
                                            {
                                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.WORKING;
                                            }
                                        }
                                        catch (FTPClientException exp)
                                        {
                                            // The event carries the remote name and the full
                                            // exception text; FTPError keeps the latest error kind
                                            // on the component.
                                            SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.NetworkError, PQZDateTime.UtcNowTelroLor, new List<string>() { fileToDownload.FullName, exp.ToString() }, (byte)120);
                                            e.SetTemplateKeyAndCaption("File_Fetching_Fetch_Failed");
                                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);
                                            localComponent.FTPError = exp.ErrorStatus;

                                            switch (exp.ErrorStatus)//In case of connection error, do not delete the device's files. No connection will lead to unexistance of the wanted files.
                                            {
                                                case FTPErrorEnum.FILE_NOT_EXIST:
                                                    {
                                                        goto case FTPErrorEnum.FILE_LOCKED;
                                                    }

                                                case FTPErrorEnum.FILE_LOCKED:
                                                    {
                                                        // A missing or locked remote file is set to PENDING
                                                        // and skipped for now; the batch continues with the
                                                        // next file.
                                                        FileRecord temp = new FileRecord(fileToDownload.FullName, false);
                                                        FileItemStatus fais = FileItemStatus.PENDING;
                                                        StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(temp, fais.ToString());
                                                        localComponent.UpdateItemStatus(tempStatusItem, this._FileParam); //Temporary status change
                                                        continue;
                                                    }

                                                // All of these cases jump to the login-failure case,
                                                // which stamps LastDownloadingTime and returns,
                                                // ending the whole batch; the finally block still
                                                // runs.
                                                case FTPErrorEnum.SERVER_CONNECTION_ERROR:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.TRANSFER_TIME_OUT:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.TimeOut:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.IO_ERROR:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.PROGRAM_ERROR:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.CREDENTIALS_FAILED_TO_CONNECT_REMOTE_FILE_FETCHER:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED:
                                                    {
                                                        localComponent.LastDownloadingTime = PQZDateTime.UtcNowTelroLor;
                                                        return;
                                                    }
                                                // Any other error kind leaves this switch and goes
                                                // on to the copy step with whatever
                                                // downloadingFileName holds.
                                                default:
                                                    {
                                                        break;
                                                    }
                                            }
                                        }

                                        // The staged file is copied into the incoming folder only
                                        // while the component is still Started. File.Copy without
                                        // an overwrite flag throws when the target exists, and the
                                        // catch then deletes the staged file and skips the status
                                        // write.
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(downloadingFileName))
                                            {
                                                string pathToCopyFileFrom = Path.Combine(tempFilesPath, downloadingFileName);
                                                if (pathToCopyFileFrom == null) continue;
                                                if (File.Exists(pathToCopyFileFrom) && localComponent.CompStatus == ComponentStatus.Started)
                                                {
                                                    File.Copy(pathToCopyFileFrom, incomingFilePath);
                                                }
                                            }
                                        }

                                        catch (Exception exp)
                                        {
                                            //'Object reference not set to an instance' - if the file was not fetched
                                            if (tempFilesPath == null) continue;
                                            // The staged file is deleted before skipping, so a
                                            // failed copy does not leave it for the next pass.
                                            File.Delete(Path.Combine(tempFilesPath, downloadingFileName));
                                            continue;
                                        }
                                        // With no staged name nothing was copied, so the file gets
                                        // no status write this pass.
                                        if (tempFilesPath == null) continue;
                                        if (string.IsNullOrEmpty(downloadingFileName)) continue;
                                        // After a good copy the staged file is removed and the
                                        // break leads to the Downloaded status write.
                                        File.Delete(Path.Combine(tempFilesPath, downloadingFileName));
                                        break;
                                    }
                                case FetchTypeEnum.SFTP:
                                    {
                                        string sftpRemoteFilesPath = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.RemoteFilesPath);
                                        string overrideSecureFileName = hostStringToSave;
                                        try
                                        {
                                            int portNumber;
                                            // A missing or non-numeric Port leaves portNumber at 0
                                            // from int.TryParse.
                                            int.TryParse(port, out portNumber);
                                            Stopwatch timer = new Stopwatch();
                                            timer.Start();
                                            // The fingerprint list from GetListOfSHHFingerPrints
                                            // is read for every file and handed to
                                            // SFTPClient.Download with the credentials, bare host,
                                            // port and remote name; the staged file name comes
                                            // back through the out parameter.
                                            string fingerPrints = FENROBEXSecurityManager.Instance.GetListOfSHHFingerPrints();
                                            int numOfBytesInAll = SFTPClient.Download(username, password, overrideSecureFileName, portNumber, tempFullFileName, tempFilesPath, out downloadingFileName, fingerPrints, ref sftpSession, true);

                                            timer.Stop();

                                            if (numOfBytesInAll > 0)
                                            {
                                                localComponent.AverageDownloadTimeCalc(numOfBytesInAll, timer.Elapsed.TotalSeconds);
                                            }

                                            if (localComponent.FileFetcherStatus == FileFetcherStatusEnum.IS_DISABLE)
                                            {
                                                continue;
                                            }
                                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WORKING)
                                            {
                                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.WORKING;
                                            }
                                        }
                                        catch (FTPClientException exp)
                                        {
                                            // Same event and error-kind handling as the FTP
                                            // branch, except for the missing or locked file case
                                            // below.
                                            SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.NetworkError, PQZDateTime.UtcNowTelroLor, new List<string>() { fileToDownload.FullName, exp.ToString() }, (byte)120);
                                            e.SetTemplateKeyAndCaption("File_Fetching_Fetch_Failed");
                                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);
                                            localComponent.FTPError = exp.ErrorStatus;

                                            switch (exp.ErrorStatus)//In case of connection error, do not delete the device's files. No connection will lead to unexistance of the wanted files.
                                            {
                                                case FTPErrorEnum.FILE_NOT_EXIST:
                                                    {
                                                        goto case FTPErrorEnum.FILE_LOCKED;
                                                    }

                                                case FTPErrorEnum.FILE_LOCKED:
                                                    {
                                                        // Unlike the FTP branch, a missing or locked SFTP
                                                        // file is set to DELETE rather than PENDING, then
                                                        // skipped.
                                                        FileRecord temp = new FileRecord(fileToDownload.FullName, false);
                                                        FileItemStatus fais = FileItemStatus.DELETE;
                                                        StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(temp, fais.ToString());

                                                        localComponent.UpdateItemStatus(tempStatusItem, this._FileParam);
                                                        continue;
                                                    }

                                                case FTPErrorEnum.SERVER_CONNECTION_ERROR:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.TRANSFER_TIME_OUT:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.TimeOut:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.IO_ERROR:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.PROGRAM_ERROR:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.CREDENTIALS_FAILED_TO_CONNECT_REMOTE_FILE_FETCHER:
                                                    {
                                                        goto case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED;
                                                    }

                                                case FTPErrorEnum.LOGIN_WITH_DEFAULT_CREDENTIALS_FAILED:
                                                    {
                                                        localComponent.LastDownloadingTime = PQZDateTime.UtcNowTelroLor;
                                                        return;
                                                    }
                                                default:
                                                    {
                                                        break;
                                                    }
                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            // Any other SFTP failure raises an event without a
                                            // template key and skips the file with no status
                                            // change, so it never reaches the per-file handler
                                            // that would set IN_PROCESS.
                                            SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.NetworkError, PQZDateTime.UtcNowTelroLor, new List<string>() { fileToDownload.FullName, exp.ToString() }, (byte)120);
                                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);
                                            continue;
                                        }

                                        try
                                        {
                                            //'Object reference not set to an instance' - if the file was not fetched
                                            if (!string.IsNullOrEmpty(downloadingFileName))
                                            {
                                                // The copy into the incoming folder works as in the
                                                // FTP branch but without the check that the
                                                // component is still Started.
                                                string pathToCopyFileFrom = Path.Combine(tempFilesPath, downloadingFileName);
                                                if (pathToCopyFileFrom == null) continue;
                                                if (File.Exists(pathToCopyFileFrom))
                                                {
                                                    File.Copy(pathToCopyFileFrom, incomingFilePath);
                                                }
                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            if (tempFilesPath == null) continue;
                                            File.Delete(Path.Combine(tempFilesPath, downloadingFileName));
                                            continue;
                                        }
                                        // After the copy the staged file is removed and the break
                                        // leads to the Downloaded status write.
                                        if (tempFilesPath == null) continue;
                                        File.Delete(Path.Combine(tempFilesPath, downloadingFileName));
                                        break;
                                    }

                                case FetchTypeEnum.GATEWAY:
                                    {
                                        // A null RemoteFilesPath becomes "", so Path.Combine
                                        // yields the remote name alone.
                                        if (remoteFilesPath == null)
                                        {
                                            remoteFilesPath = "";
                                        }
                                        if (remoteFilesPath == null || tempFullFileName == null) continue;
                                        // Example: remote path "logs" and name "a.csv" give
                                        // "logs\a.csv" on Windows, and the staged name is "a" +
                                        // DOWNLOADING_SUFFIX + ".csv". A rooted name such as
                                        // "/a.csv" makes Path.Combine return it unchanged.
                                        string remoteFileWithPath = Path.Combine(remoteFilesPath, tempFullFileName);
                                        string temporaryFileName = Path.GetFileNameWithoutExtension(tempFullFileName) + DOWNLOADING_SUFFIX + Path.GetExtension(tempFullFileName);
                                        if (tempFilesPath == null || temporaryFileName == null) continue;
                                        string temporaryFileWithPath = Path.Combine(tempFilesPath, temporaryFileName);

                                        try
                                        {
                                            ConfigurationParameterAndValueContainer downloadParameters = new ConfigurationParameterAndValueContainer();
                                            downloadParameters.AddParamWithValue<string>(StandardConfigurationEnum.RemoteFilesPath, remoteFileWithPath);
                                            downloadParameters.AddParamWithValue<string>(StandardConfigurationEnum.GIVEN_FILE_NAME, temporaryFileWithPath);

                                            Stopwatch timer = new Stopwatch();
                                            timer.Start();
                                            WriteMessageLog("Before gateway download files request - File Fetcher", EventLogEntryType.SuccessAudit);
                                            // This branch always uses DeviceGateway, not
                                            // FileFetchGateway, and ignores the returned
                                            // container; the outcome is judged from the staged
                                            // file on disk.
                                            localComponent.DeviceGateway.OperationRequest(OperationType.REQUEST_MACRO_OVERRIDE_TYPE, downloadParameters, true, false);
                                            WriteMessageLog("After gateway download files request - File Fetcher", EventLogEntryType.SuccessAudit);

                                            // FileInfo.Length throws FileNotFoundException when
                                            // nothing was staged, so a missing file is handled by
                                            // the catch below like a failed request. The timer
                                            // covers this check as well.
                                            FileInfo fi = new FileInfo(temporaryFileWithPath);
                                            long fileLength = fi.Length;
                                            timer.Stop();
                                            if (fileLength > 0)
                                            {
                                                localComponent.AverageDownloadTimeCalc(fileLength, timer.Elapsed.TotalSeconds);
                                            }

                                            if (localComponent.FileFetcherStatus == FileFetcherStatusEnum.IS_DISABLE)
                                            {
                                                continue;
                                            }
                                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WORKING)
                                            {
                                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.WORKING;
                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            // The failure is logged and raised as an event, then
                                            // rethrown to the per-file handler, which marks the
                                            // file IN_PROCESS and moves on.
                                            WriteMessageLog($"File Fetcher - error download request from gateway GUID: {localComponent.CompGuid}, IP: {hostString} {exp}", EventLogEntryType.Error);
                                            SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.NetworkError, PQZDateTime.UtcNowTelroLor, new List<string>() { fileToDownload.FullName, exp.ToString() }, (byte)120);
                                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);
                                            throw;
                                        }

                                        try
                                        {
                                            // File.Copy throws when the incoming file already
                                            // exists; the catch then deletes the staged file and
                                            // skips the status write.
                                            if (File.Exists(temporaryFileWithPath))
                                            {
                                                File.Copy(temporaryFileWithPath, incomingFilePath);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            File.Delete(temporaryFileWithPath);
                                            continue;
                                        }

                                        // After a good copy the staged file is removed and the
                                        // break leads to the Downloaded status write.
                                        File.Delete(temporaryFileWithPath);
                                        break;
                                    }

                                case FetchTypeEnum.INHERITED_FROM_GATEWAY:
                                    {
                                        // The file-fetch gateway is preferred and the device
                                        // gateway is the fallback; with neither, no request is
                                        // made for this file.
                                        FENROBEXDeviceGateway fileFetchGateway = localComponent.FileFetchGateway;
                                        if (fileFetchGateway == null)
                                            fileFetchGateway = localComponent.DeviceGateway;

                                        if (fileFetchGateway != null)
                                        {
                                            // Example: "/d/A.DAT" gives the extension ".DAT" and
                                            // the staged name "A" + DOWNLOADING_SUFFIX + ".DAT" in
                                            // the temp folder.
                                            string getFile = Path.GetExtension(fileToDownload.FullName);

                                            string temporaryFullFileName = Path.GetFileNameWithoutExtension(fileToDownload.FullName) + DOWNLOADING_SUFFIX + getFile;
                                            if (tempFilesPath == null || temporaryFullFileName == null) continue;
                                            string fileWithPath = Path.Combine(tempFilesPath, temporaryFullFileName);

                                            string return_cfgFile = null;
                                            string fileWithPath_cfg = null;

                                            // Contains is case-sensitive and looks at the whole
                                            // staged path. For such a file a companion path is
                                            // built by swapping the extension text for ".CFG";
                                            // String.Replace swaps every occurrence of that text
                                            // in the path.
                                            if (fileWithPath.Contains(".DAT"))
                                            {
                                                return_cfgFile = ".CFG";
                                                fileWithPath_cfg = fileWithPath.Replace(getFile, return_cfgFile);
                                            }

                                            try
                                            {
                                                PQZDateTime startDate;
                                                PQZDateTime endDate;

                                                string username_local = string.Empty;
                                                string password_local = string.Empty;
                                                // Credentials, the time-limit flag, the window dates
                                                // and the remote path are read again for every file.
                                                // remoteFilesPath and useTimeLimitForFetch are the
                                                // method-level variables, so the values read here
                                                // stay for the rest of the call.
                                                remoteFilesPath = string.Empty;

                                                localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.STD_USER_NAME, out username_local);
                                                localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.STD_PASSWORD, out password_local);
                                                localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.USING_TIME_LIMIT_FETCHING, out useTimeLimitForFetch);

                                                localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.START_TIME_LIMIT_FETCHING, out startDate);
                                                localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.END_TIME_LIMIT_FETCHING, out endDate);

                                                localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.RemoteFilesPath, out remoteFilesPath);

                                                ConfigurationParameterAndValueContainer fireAndTransferParameters = new ConfigurationParameterAndValueContainer();

                                                // Username and password are added only when
                                                // non-empty, so a blank setting sends no credential
                                                // entry to the gateway.
                                                if (!string.IsNullOrEmpty(username_local))
                                                {
                                                    fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.USERNAME_CONFIG, username_local);
                                                }

                                                if (!string.IsNullOrEmpty(password_local))
                                                {
                                                    fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.PASSWORD_CONFIG, password_local);
                                                }

                                                fireAndTransferParameters.AddParamWithValue<bool>(StandardConfigurationEnum.USING_TIME_LIMIT_FETCHING, useTimeLimitForFetch);
                                                fireAndTransferParameters.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.START_TIME_LIMIT_FETCHING, startDate);
                                                fireAndTransferParameters.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.END_TIME_LIMIT_FETCHING, endDate);
                                                fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.RemoteFilesPath, remoteFilesPath);
                                                // The gateway stages to the temp path in
                                                // GIVEN_FILE_NAME, TARGET_FILE_NAME points at the
                                                // incoming folder, and FTP_MACRO_HEADER carries the
                                                // remote full name.
                                                fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.GIVEN_FILE_NAME, fileWithPath);
                                                fireAndTransferParameters.AddParamWithValue(StandardConfigurationEnum.TARGET_FILE_NAME, Path.Combine(incomingFilesPath, downloadFilePath));
                                                fireAndTransferParameters.AddParamWithValue<string>(StandardConfigurationEnum.FTP_MACRO_HEADER, fileToDownload.FullName);

                                                // For ".pqz" in any letter case, once this component
                                                // has more than 100 status items with that
                                                // extension, the ones in Downloaded or CONVERTED
                                                // status are removed first: 100 items cause no
                                                // removal, 101 do.
                                                if (getFile.ToUpper().Equals(".PQZ") && localComponent.GetStatusItemsNumberWithSpecificExtension(getFile, this._FileParam) > 100)
                                                {
                                                    localComponent.RemoveFileItemByStatusAndExtension(getFile, null, false, new string[2] { FileItemStatus.Downloaded.ToString(), FileItemStatus.CONVERTED.ToString() });
                                                }



                                                Stopwatch timer = new Stopwatch();

                                                timer.Start();
                                                ConfigurationParameterAndValueContainer reqResult = fileFetchGateway.OperationRequest(OperationType.REQUEST_MACRO_OVERRIDE_TYPE, fireAndTransferParameters, true, false);

                                                // With no staged file after the request, the status
                                                // row is deleted using a PENDING item built from the
                                                // remote name, and the file is skipped with no
                                                // further handling.
                                                if (!File.Exists(fileWithPath))
                                                {
                                                    FileRecord temp = new FileRecord(fileToDownload.FullName, false);
                                                    FileItemStatus fais = FileItemStatus.PENDING;
                                                    StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(temp, fais.ToString());
                                                    localComponent.DeleteItemStatus(tempStatusItem, this._FileParam);
                                                    continue;
                                                }

                                                // The size fed to the speed figure is the staged
                                                // file plus its .CFG companion when one is expected;
                                                // a missing companion makes FileInfo.Length throw
                                                // into the catch below.
                                                FileInfo fi = new FileInfo(fileWithPath);
                                                long allfiles_len = fi.Length;

                                                if (fileWithPath_cfg != null)
                                                {
                                                    fi = new FileInfo(fileWithPath_cfg);
                                                    allfiles_len += fi.Length;
                                                }

                                                timer.Stop();
                                                if (allfiles_len > 0)
                                                {
                                                    localComponent.AverageDownloadTimeCalc(allfiles_len, timer.Elapsed.TotalSeconds);
                                                }

                                                if (localComponent.FileFetcherStatus == FileFetcherStatusEnum.IS_DISABLE)
                                                {
                                                    continue;
                                                }
                                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.WORKING)
                                                {
                                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.WORKING;
                                                }

                                            }
                                            catch (Exception exp)
                                            {
                                                // If the component stopped meanwhile, the failure is
                                                // dropped with no event and no status change.
                                                if (localComponent.CompStatus != ComponentStatus.Started) continue;

                                                SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.NetworkError,
                                                    PQZDateTime.UtcNowTelroLor, new List<string>() { fileToDownload.FullName, exp.ToString() }, (byte)120);
                                                e.SetTemplateKeyAndCaption("File_Fetching_Fetch_Failed");
                                                FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);

                                                // The gateway error is recognised by the status code
                                                // name inside the exception message. DEVICE_BUSY
                                                // skips the file with its status unchanged,
                                                // DEVICE_CONFLICT sets it to PENDING, and anything
                                                // else is rethrown to the per-file handler, which
                                                // sets IN_PROCESS.
                                                if (exp.Message.Contains(StatusCode.DEVICE_BUSY.ToString()))
                                                {
                                                    continue;
                                                }
                                                if (exp.Message.Contains(StatusCode.DEVICE_CONFLICT.ToString()))
                                                {
                                                    FileRecord temp = new FileRecord(fileToDownload.FullName, false);
                                                    FileItemStatus fais = FileItemStatus.PENDING;
                                                    StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(temp, fais.ToString());
                                                    localComponent.UpdateItemStatus(tempStatusItem, this._FileParam); //Temporary status update
                                                    continue;
                                                }
                                                throw exp;
                                            }
                                            try
                                            {
                                                // The .DAT file and its .CFG companion are copied
                                                // with the same extension swap on the incoming path,
                                                // so incoming "x.DAT" gets "x.CFG" beside it.
                                                if (File.Exists(fileWithPath))
                                                {
                                                    File.Copy(fileWithPath, incomingFilePath);

                                                    if (return_cfgFile != null)
                                                    {
                                                        string incomingFilePathCfg = incomingFilePath.Replace(getFile, return_cfgFile);
                                                        File.Copy(fileWithPath_cfg, incomingFilePathCfg);
                                                    }
                                                }

                                            }
                                            catch (Exception exp)
                                            {
                                                // On a copy failure both staged files are removed
                                                // and the file gets no status write this pass.
                                                File.Delete(fileWithPath);
                                                if (fileWithPath_cfg != null)
                                                {
                                                    File.Delete(fileWithPath_cfg);
                                                }

                                                continue;
                                            }

                                            // Path.Combine with one argument returns it unchanged;
                                            // both staged files are removed after a good copy.
                                            File.Delete(Path.Combine(fileWithPath));

                                            if (fileWithPath_cfg != null)
                                            {
                                                File.Delete(Path.Combine(fileWithPath_cfg));
                                            }
                                        }



                                        break;
                                    }
                                case FetchTypeEnum.POWERFLASH:
                                    {
                                        // RemoteFilesPath and the remote name are joined by plain
                                        // concatenation, so "share" and "/a.csv" give
                                        // "share/a.csv", while a separator missing on both sides
                                        // runs the two parts together.
                                        string fileAtLocalStation = remoteFilesPath + fileToDownload.FullName;
                                        if (File.Exists(fileAtLocalStation))
                                        {
                                            File.Copy(fileAtLocalStation, incomingFilePath);
                                        }
                                        else
                                        {
                                            // A file that is not at the local path yet is set to
                                            // PENDING and skipped.
                                            FileItemStatus status = FileItemStatus.PENDING;
                                            StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(fileToDownload, status.ToString());

                                            localComponent.UpdateItemStatus(tempStatusItem, this._FileParam); //Temporary status change
                                            continue;
                                        }

                                        break;
                                    }
                            }

                            // With removeFromStartDate the PENDING row for the remote name is
                            // deleted and a new Downloaded row is inserted under the remote path
                            // with its base name swapped for the local name, so
                            // "/dir/sub/file.csv" becomes "/dir/sub/dir.sub.file.csv" in the
                            // CSV-with-CFG case. The pruning step at the top of the method matches
                            // on this name.
                            if (removeFromStartDate)
                            {
                                string tempFull = fileToDownload.FullName;
                                statusItem = new StatusItem(tempFull, FileItemStatus.PENDING.ToString(), null);
                                localComponent.DeleteItemStatus(statusItem, this._FileParam);

                                string incomingFile = fileToDownload.FullName.Replace(tempFile, downloadFilePath);
                                statusItem = new StatusItem(incomingFile, FileItemStatus.Downloaded.ToString(), null);
                                localComponent.InsertItems(new List<StatusItem>() { statusItem }, this._FileParam);
                            }
                            else
                            {
                                // Otherwise the existing row for the remote name is switched to
                                // Downloaded.
                                string tempFull = fileToDownload.FullName;
                                statusItem = new StatusItem(tempFull, FileItemStatus.Downloaded.ToString(), null);
                                localComponent.UpdateItemStatus(statusItem, this._FileParam);
                            }

                            // Holds the local name of the last finished file, whether it was
                            // fetched now or was already present.
                            localComponent.LastDownloadedFileName = downloadFilePath;
                        }
                        else
                        {
                            // The file is already in the incoming folder, so any staged copy left
                            // in the temp folder is deleted and errors from that delete are
                            // ignored.
                            string tempDownloadingFile = Path.GetFileNameWithoutExtension(fileToDownload.FullName) + DOWNLOADING_SUFFIX + Path.GetExtension(fileToDownload.FullName);
                            if (tempFilesPath == null || tempDownloadingFile == null) continue;
                            string tempDownFilesWithPath = Path.Combine(tempFilesPath, tempDownloadingFile);
                            try
                            {
                                File.Delete(tempDownFilesWithPath);
                            }
                            catch
                            {

                            }
                            // The file is then recorded as Downloaded; with removeFromStartDate
                            // the row for the remote name is deleted and the update goes to the
                            // row under the local name instead.
                            string tempFull = fileToDownload.FullName;
                            statusItem = new StatusItem(tempFull, FileItemStatus.Downloaded.ToString(), null);
                            if (removeFromStartDate)
                            {
                                localComponent.DeleteItemStatus(statusItem, this._FileParam);

                                string fileInIncoming = fileToDownload.FullName.Replace(tempFile, downloadFilePath);
                                statusItem = new StatusItem(fileInIncoming, FileItemStatus.Downloaded.ToString(), null);
                            }
                            localComponent.UpdateItemStatus(statusItem, this._FileParam);

                            localComponent.LastDownloadedFileName = downloadFilePath;
                        }
                    }
                    catch (Exception exp)
                    {
                        // Handles anything not dealt with inside the branches, including the
                        // missing-folder exceptions and rethrown gateway errors; an event is
                        // raised first in every case.
                        SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.NetworkError, PQZDateTime.UtcNowTelroLor, new List<string>() { fileToDownload.FullName, exp.ToString() }, (byte)120);
                        e.SetTemplateKeyAndCaption("File_Fetching_Fetch_Failed");
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);
                        if (exp is WebException)
                        {
                            // A WebException with one of these message markers stamps
                            // LastDownloadingTime and skips the file with its status unchanged.
                            if (exp.Message.Contains(@"Entering Passive Mode") ||
                                exp.Message.Contains(@"connection was closed") ||
                                exp.Message.Contains(@"150") ||   //Opening ASCII mode data connection for file list
                                exp.Message.Contains(@"226"))     //Closing data connection. Requested file action successful (for example, file transfer or file abort).
                            {
                                localComponent.LastDownloadingTime = PQZDateTime.UtcNowTelroLor;
                                continue;
                            }
                        }

                        // Every other failure leaves the file IN_PROCESS, and the loop goes on to
                        // the next file.
                        FileRecord temp = new FileRecord(fileToDownload.FullName, false);
                        FileItemStatus fais = FileItemStatus.IN_PROCESS;
                        StatusItem tempStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(temp, fais.ToString());
                        localComponent.UpdateItemStatus(tempStatusItem, this._FileParam); //Temporary status change
                    }
                    // Reached after a finished file or after the handler above sets IN_PROCESS.
                    localComponent.DownloadFileProgress += increasePercentage;
                }

            }
            catch (Exception exp)
            {
                // Reached only for failures outside the per-file try, such as a failing
                // configuration read, the count limit or an exception raised inside the per-file
                // handler itself.
                WriteMessageLog($"Exception in DownloadFiles while {localComponent.CompGuid} downloading files: {exp}", EventLogEntryType.Error);
                //Unknown error occured - aborting file_fetcher
                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.IS_DISABLE)
                {
                    // IS_DISABLE is never overwritten here; any other state becomes
                    // WORKING_WITH_ERROR, which a successful transfer in a later call turns back
                    // into WORKING.
                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.WORKING_WITH_ERROR;
                    SystemEvent e = new SystemEvent(localComponent.CompGuid, EventClass.ErrorDuringProcessingFiles, PQZDateTime.UtcNowTelroLor, new List<string>() { exp.Message }, (byte)120);
                    e.SetTemplateKeyAndCaption("File_Fetching_Unknown_Error");
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(e);
                }
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the SFTP
                // session carried across files is disposed once and LastDownloadingTime is always
                // stamped.
                if (sftpSession != null)
                {
                    sftpSession.Dispose();
                }
                localComponent.LastDownloadingTime = PQZDateTime.UtcNowTelroLor;

            }

            // Reached when the try completes normally or after the outer catch; the early returns
            // and an exception from DeleteOldFiles skip this line.
            WriteMessageLog($"End Download Files files {localComponent.CompGuid}", EventLogEntryType.SuccessAudit);
        }
    }
}
