/*
 * Pulls files from a device component onto the local server, in two ways. The batch path joins
 * file paths into '$'-separated groups and sends one multi-file request per group, retrying a
 * failed group. It passes the response to FENROBEXDataManager and can also back it up. The
 * one-by-one path asks for a single file in chunks, resuming from a per-file offset kept in the
 * component's CurrentDownloadFilesOffset until the reported length is reached. Each public method
 * drives its private SendRequestAndGetData overload and writes progress, counts and per-file
 * status back onto the component. Both stop early when the component leaves Started or its fetcher
 * turns WAITING.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FENROBEX.Service;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common.Values;
using System.IO;
using FENROBEX.Data.File;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using System.Diagnostics;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Data.Component;

namespace FENROBEX.Server.Managers.FileFetcher
{
    public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
    {
        private enum SolsaVelsManagerOperation
        {
            ScanForFiles,
            DownloadFiles,
        }

        /// <summary>
        /// הורדת הקבצים בקבוצות
        /// </summary>
        /// <param name="localComponent">רכיב מקומי</param>
        /// <param name="filesToDownload">קבצים להורדה</param>
        /// <param name="unitType">סוג הרכיב</param>
        /// <returns></returns>
        public async Task DownloadFilesFromSrouceToLocalServer(FENROBEXPhysicalComponent localComponent, List<FileRecord> filesToDownload, ComponentUnitTypeEnum unitType)
        {
            // Prefixed to every file name when the group string is built, so each entry sent to
            // the device is directory plus FullName.
            string filebaseDirectory = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.STD_RESULT_EXPORT_DEFAULT_DIR_PATH);

            StringBuilder concatFilesToDownload = new StringBuilder();
            int countOfFilesToDownload = 0;
            List<FileRecord> groupFiles = new List<FileRecord>();
            // Kept as doubles so the progress ratio fileCounter / numberOfFiles divides in
            // floating point rather than truncating to 0.
            double fileCounter = 0;
            double numberOfFiles = filesToDownload.Count;

            localComponent.FilesProcessProgress = 0;
            localComponent.NumberOfFilesToProcess = filesToDownload.Count;

            // Largest number of counted files a group may hold before it is sent: 6 for
            // IxdeliaMiniPQSCPhysicalServerUnit, 1 for PQSUSBPhysicalUnit, and 0 for any other
            // unit type.
            int articlesDivies = 0;

            if (unitType == ComponentUnitTypeEnum.IxdeliaMiniPQSCPhysicalServerUnit)
                articlesDivies = 6;
            else if (unitType == ComponentUnitTypeEnum.PQSUSBPhysicalUnit)
                articlesDivies = 1;

            foreach (FileRecord fileToDownload in filesToDownload)
            {
                // An exception escaping one file's step is swallowed by the empty catch below, and
                // the loop goes on to the next file.
                try
                {
                    localComponent.ProcessingFileName = fileToDownload.FullName;

                    // Counted before the stop checks, so a file that triggers a break still counts
                    // toward the progress ratio.
                    fileCounter++;

                    // Breaking leaves the current group unsent inside the loop, but the code after
                    // the loop still sends whatever groupFiles holds.
                    if (localComponent.CompStatus != ComponentStatus.Started)
                        break;

                    if (localComponent.FileFetcherStatus == FileFetcherStatusEnum.WAITING)
                        break;

                    // Takes the last '/' segment of the path and splits it on '_'. For example,
                    // "dir/a_b_c_d_e_12_g" gives seven parts with "12" at index 5.
                    string[] ss = fileToDownload.FullName.Split('/').Last().Split('_');
                    int fileCheckNum = 0;

                    // Only names with exactly seven parts and a numeric sixth part raise the
                    // count. Other files are still appended to the current group without using up
                    // a slot.
                    if (ss.Length == 7 && int.TryParse(ss[5], out fileCheckNum))
                        countOfFilesToDownload++;

                    // The group is sent when the current file would exceed the limit. With a limit
                    // of 6, the seventh counted file sends files one to six and then starts a new
                    // group. With a limit of 1, every counted file after the first sends the
                    // previous one alone.
                    if (countOfFilesToDownload > articlesDivies)
                    {
                        bool isDownloadSuccess = false;
                        int counter = 0;
                        string msg = String.Empty;
                        // Every failure, a timeout included, uses up an attempt, and four failures
                        // end the loop.
                        do
                        {
                            try
                            {
                                // The USB unit type asks the device for all records. On failure
                                // the whole group string is sent again.
                                await SendRequestAndGetData(groupFiles, localComponent, concatFilesToDownload.ToString(), unitType == ComponentUnitTypeEnum.PQSUSBPhysicalUnit);
                                isDownloadSuccess = true;
                            }
                            catch (Exception ex)
                            {
                                counter++;

                                msg = ex.ToString();
                            }
                        } while (!isDownloadSuccess && counter < 4);

                        // After four failed attempts, each file in the group gets a copy-failed
                        // event carrying the last exception text, and an Error status on the
                        // component.
                        if (!isDownloadSuccess)
                        {
                            foreach (FileRecord fileRecord in groupFiles)
                            {
                                SystemEvent ev = new SystemEvent(localComponent.CompGuid, EventClass.PQZIP_FILE_COPY_FAILED, PQZDateTime.UtcNowTelroLor, new List<string> { fileRecord.FullName, msg });
                                FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);

                                string filePath = fileRecord.FullName;
                                FileRecord file = new FileRecord(filePath, false);
                                var fileItemStatus = FileFetcherUtility.FromFileRecordToStatusItem(fileRecord, FileItemStatus.Error.ToString());
                                localComponent.UpdateItemStatus(fileItemStatus, _FileParam);
                            }
                        }

                        // Uses the count of files seen so far, including the one that starts the
                        // next group. For example, with 13 files in groups of 6, sending the first
                        // group at file 7 reports 7 / 13 * 100 ≈ 53.8.
                        var estimationProgress = fileCounter / numberOfFiles * 100;
                        localComponent.FilesProcessProgress = estimationProgress;
                        localComponent.DownloadFileProgress = estimationProgress;
                        // Subtracts the group just handled, whether it succeeded or failed.
                        localComponent.NumberOfFilesToProcess = localComponent.NumberOfFilesToProcess - groupFiles.Count;
                        groupFiles.Clear();
                        // The current file opens the new group, so the count restarts at 1 and the
                        // builder restarts with that file's entry and its '$' separator.
                        countOfFilesToDownload = 1;
                        concatFilesToDownload = new StringBuilder(filebaseDirectory + fileToDownload.FullName + "$");
                        groupFiles.Add(fileToDownload);
                    }
                    else
                    {
                        // Every entry ends with '$'. The sender strips the final one before
                        // building the request.
                        concatFilesToDownload.Append(filebaseDirectory).Append(fileToDownload.FullName).Append("$");

                        groupFiles.Add(fileToDownload);
                    }
                }
                catch
                {
                }
            }

            // Sends the last partial group, or the group left over after a break. It is tried only
            // once, unlike the groups sent inside the loop.
            if (groupFiles.Count > 0)
            {
                try
                {
                    await SendRequestAndGetData(groupFiles, localComponent, concatFilesToDownload.ToString(), unitType == ComponentUnitTypeEnum.PQSUSBPhysicalUnit);
                }
                catch (Exception ex)
                {
                    foreach (FileRecord fileRecord in groupFiles)
                    {
                        SystemEvent ev = new SystemEvent(localComponent.CompGuid, EventClass.PQZIP_FILE_COPY_FAILED, PQZDateTime.UtcNowTelroLor, new List<string> { fileRecord.FullName, ex.ToString() });
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);

                        string filePath = fileRecord.FullName;
                        FileRecord file = new FileRecord(filePath, false);
                        var fileItemStatus = FileFetcherUtility.FromFileRecordToStatusItem(fileRecord, FileItemStatus.Error.ToString());
                        localComponent.UpdateItemStatus(fileItemStatus, _FileParam);
                    }
                }

                var estimationProgress = fileCounter / numberOfFiles * 100;
                localComponent.FilesProcessProgress = estimationProgress;
                localComponent.DownloadFileProgress = estimationProgress;
                localComponent.NumberOfFilesToProcess = localComponent.NumberOfFilesToProcess - groupFiles.Count;
            }

            // Both counters are cleared once the run ends, whatever the earlier progress values
            // were.
            localComponent.FilesProcessProgress = 0;
            localComponent.NumberOfFilesToProcess = 0;
        }

        /// <summary>
        /// שליחת בקשה להורדת קבצים והעברת הנתונים לעיבוד
        /// </summary>
        /// <param name="filesToDownload">קבצים להורדה</param>
        /// <param name="localComponent">רכיב מקומי</param>
        /// <param name="filesListSTR">מחרוזת המכילה את נתיבי הקבצים להורדה</param>
        /// <param name="isGetAllRecords">האם להביא את כל הרשומות</param>
        /// <returns></returns>
        private async Task SendRequestAndGetData(List<FileRecord> filesToDownload, FENROBEXPhysicalComponent localComponent, string filesListSTR, bool isGetAllRecords)
        {
            // Drops the trailing '$' left by the builder, so "p1$p2$" becomes "p1$p2".
            filesListSTR = filesListSTR.Remove(filesListSTR.Length - 1);

            ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();
            operationConfigurationContainer.AddParamWithValue(
                new StandardConfiguration(StandardConfigurationEnum.STD_PQZ_FILE_FULL_PATH_LIST, FENROBEXType.STRING), filesListSTR);

            // The flag is added only when true. Otherwise the request carries just the path list.
            if (isGetAllRecords)
                operationConfigurationContainer.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_GET_ALL_RECORDS, FENROBEXType.BOOL), true);

            OperationRequestRecord operationRequestRecordTimeSpan =
                new OperationRequestRecord(null, OperationType.STD_MULTI_PQZ_FILES_DOWNLOAD_REQ_RECORD, operationConfigurationContainer);

            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(operationRequestRecordTimeSpan);

            byte protocolType = 0;
            // The stored gateway connection type is cast to GatewayConnectionTypeEnum and selects
            // how the gateway talks to the device.
            localComponent.TryGetLastConfiguration<byte>(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, out protocolType);

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // The request is synchronous. The stopwatch measures the full round trip that feeds
            // the average download time.
            FENROBEXResponse response = localComponent.DeviceGateway.RequestDevice(request, true, false, (GatewayConnectionTypeEnum)protocolType, DeviceGatewayRequestAproach.RequestDevice);
            // An empty response is treated like a null one. The throw returns control to the
            // caller's retry loop.
            if (response == null || response.RecordsCount == 0)
            {
                throw new Exception("respons null for STD_PQZ_FILES_LIST request from device - morgan");
            }
            stopwatch.Stop();
            localComponent.AverageDownloadTimeCalc((long)response.GetSizeInBytes(), stopwatch.Elapsed.TotalSeconds);

            // A device error comes back as the first record. Its status goes into the exception
            // message, which the caller stores in the copy-failed event.
            if (response.RecordsCount > 0 &&
                response.GetRecord(0) is ErrorRecord)
                throw new Exception("error record: " + (response.GetRecord(0) as ErrorRecord).Status);

            // Wraps the whole response under the component's GUID and the response ID. It is
            // handed to FENROBEXDataManager only when file processing is enabled on the component.
            FENROBEXDataManager.DataManagerTask dataManagerTask = new FENROBEXDataManager.RecordsDataManagerTask(response, localComponent.CompGuid, response.ID, null, false, false);

            if (localComponent.IsComponentFileProcessEnable)
                await FENROBEXDataManager.Instance.HandleComponentData((dataManagerTask));

            // Every file in the group is marked Downloaded once the response is accepted, whether
            // or not processing ran.
            var listItems = filesToDownload.ToList();
            foreach (var item in listItems)
            {
                StatusItem fileStatus = FileFetcherUtility.FromFileRecordToStatusItem(item, FileItemStatus.Downloaded.ToString());
                localComponent.UpdateItemStatus(fileStatus, _FileParam);
            }
            // An exception thrown here or in the status updates above also reaches the caller,
            // which counts it as a failed attempt and resends the group.
            if (localComponent.DoBackupFiles == true)
            {
                // A single raw-data record is saved as one base record. Any other response shape
                // is saved whole, named after the group's first file.
                if (response.RecordsCount == 1 && response.GetRecord(0).RecordType == RecordType.STD_RAW_DATA_RECORD)
                {
                    BasePQZRecord basePQZRecord = response.GetRecord(0) as BasePQZRecord;
                    if (basePQZRecord != null)
                        this.SavePQZBaseRecordToBackupFolder(localComponent, basePQZRecord);
                }
                else
                {
                    this.SavePQZRecordsToBackupFolder(localComponent, response, filesToDownload.First().FullName);
                }
            }
        }

        /// <summary>
        /// הורדת הקבצים אחד אחד
        /// </summary>
        /// <param name="localComponent">רכיב מקומי</param>
        /// <param name="filesToDownload">קבצים להורדה</param>
        /// <param name="unitType">סוג הרכיב</param>
        /// <returns></returns>
        public async Task DownloadFilesOneByOneFromSrouceToLocalServer(FENROBEXPhysicalComponent localComponent, List<FileRecord> filesToDownload, ComponentUnitTypeEnum unitType)
        {
            double fileCounter = 0;

            localComponent.FilesProcessProgress = 0;
            localComponent.NumberOfFilesToProcess = filesToDownload.Count;

            // Stays empty for unit types not matched below, so the request path is the file's
            // FullName unchanged.
            string filebaseDirectory = string.Empty;

            if (unitType == ComponentUnitTypeEnum.IxdeliaMiniPQSCPhysicalServerUnit || unitType == ComponentUnitTypeEnum.MiniPQSCPhysicalServerUnitV2)
            {
                // Any configured directory that lacks "/mnt" anywhere in it gets "/mnt" prepended,
                // so "/data/" becomes "/mnt/data/".
                filebaseDirectory = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.STD_RESULT_EXPORT_DEFAULT_DIR_PATH);
                if (!filebaseDirectory.Contains("/mnt"))
                    filebaseDirectory = "/mnt" + filebaseDirectory;
            }
            else if (unitType == ComponentUnitTypeEnum.PQSUSBPhysicalUnit && filesToDownload.Count > 0 && !filesToDownload.First().FullName.Contains("/mnt"))
            {
                // Decided once from the first file only. If that path already contains "/mnt", no
                // prefix is added for any file in the list.
                filebaseDirectory = "/mnt";
            }

            foreach (FileRecord fileToDownload in filesToDownload)
            {
                try
                {
                    localComponent.ProcessingFileName = fileToDownload.FullName;

                    fileCounter++;

                    // Stops the whole run, not just this file. No status is written for the file
                    // that triggered the stop.
                    if (localComponent.CompStatus != ComponentStatus.Started || localComponent.FileFetcherStatus == FileFetcherStatusEnum.WAITING)
                        break;

                    bool isDownloadSuccess = false;
                    int counter = 0;
                    string msg = String.Empty;
                    bool isFileMissing = false;

                    // A chunk that arrives but leaves the file incomplete returns success false
                    // without raising counter. The loop keeps requesting the next chunk until the
                    // file completes, is reported missing, four exceptions occur, or the fetcher
                    // turns WAITING.
                    while (!isDownloadSuccess && !isFileMissing && counter < 4 && localComponent.FileFetcherStatus != FileFetcherStatusEnum.WAITING)
                    {
                        try
                        {
                            Tuple<bool, bool> result = await SendRequestAndGetData(fileToDownload, localComponent, filebaseDirectory);
                            isDownloadSuccess = result.Item1;
                            isFileMissing = result.Item2;
                        }
                        catch (Exception ex)
                        {
                            // A case-insensitive match on these two messages ends the method at
                            // once. Later files are not touched, the final counter reset is
                            // skipped, and any stored offset stays on the component for a later
                            // run.
                            if (ex.Message.ToLower().Contains("timed out") || ex.Message.ToLower().Contains("device is not responding"))
                            {
                                localComponent.LastDownloadingTime = PQZDateTime.UtcNowTelroLor;
                                return;
                            }

                            counter++;
                            msg = ex.ToString();
                        }
                    }

                    // A file reported missing also lands here, since isDownloadSuccess is false.
                    // It is logged and marked Error, with an empty message if no exception
                    // occurred before.
                    if (!isDownloadSuccess && localComponent.FileFetcherStatus != FileFetcherStatusEnum.WAITING)
                    {
                        SystemEvent ev = new SystemEvent(localComponent.CompGuid, EventClass.PQZIP_FILE_COPY_FAILED, PQZDateTime.UtcNowTelroLor, new List<string> { fileToDownload.FullName, msg });
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);

                        FileRecord file = new FileRecord(fileToDownload.FullName, false);
                        var fileItemStatus = FileFetcherUtility.FromFileRecordToStatusItem(fileToDownload, FileItemStatus.Error.ToString());
                        localComponent.UpdateItemStatus(fileItemStatus, _FileParam);
                    }
                    else if (isDownloadSuccess)
                    {
                        // A finished file is marked Transferred, while the batch path uses
                        // Downloaded.
                        StatusItem fileStatus = new StatusItem(fileToDownload.FullName, FileItemStatus.Transferred.ToString(), null);
                        localComponent.UpdateItemStatus(fileStatus, _FileParam);
                    }

                    // Recorded for every file that gets this far, including failed ones. The
                    // per-file chunk progress is reset before the next file.
                    localComponent.LastDownloadedFileName = fileToDownload.FullName;
                    localComponent.DownloadFileProgress = 0;
                    localComponent.NumberOfFilesToProcess--;
                }
                catch
                {
                }
            }

            // Reached after the loop ends or breaks, but not after the early return on a timeout.
            localComponent.FilesProcessProgress = 0;
            localComponent.NumberOfFilesToProcess = 0;
        }

        /// <summary>
        /// הורדת קובץ בודד לפי שליחת בקשה
        /// </summary>
        /// <param name="fileToDownload">קובץ להורדה</param>
        /// <param name="localComponent">רכיב מקומי</param>
        /// <param name="filebaseDirectory">מיקום בסיסי של הקובץ</param>
        /// <returns></returns>
        private async Task<Tuple<bool, bool>> SendRequestAndGetData(FileRecord fileToDownload, FENROBEXPhysicalComponent localComponent, string filebaseDirectory)
        {
            ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();
            operationConfigurationContainer.AddParamWithValue(
                new StandardConfiguration(StandardConfigurationEnum.STD_PQZ_FILE_FULL_PATH, FENROBEXType.STRING), filebaseDirectory + fileToDownload.FullName);

            // Offsets are keyed by the file's FullName, not the prefixed path. A file with no
            // entry starts at byte 0.
            long offset = 0;
            if (!localComponent.CurrentDownloadFilesOffset.TryGetValue(fileToDownload.FullName, out offset))
                offset = 0;

            operationConfigurationContainer.AddParamWithValue(
                new StandardConfiguration(StandardConfigurationEnum.STD_PQZ_FILE_DOWNLOAD_OFFSET, FENROBEXType.INT8), offset);

            OperationRequestRecord operationRequestRecordTimeSpan =
                new OperationRequestRecord(null, OperationType.STD_PQZ_FILE_DOWNLOAD_REQ_RECORD, operationConfigurationContainer);

            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(operationRequestRecordTimeSpan);

            byte protocolType = 0;
            localComponent.TryGetLastConfiguration<byte>(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, out protocolType);

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // One request returns one chunk starting at the offset sent, along with the file's
            // total length.
            FENROBEXResponse response = localComponent.DeviceGateway.RequestDevice(request, true, false, (GatewayConnectionTypeEnum)protocolType, DeviceGatewayRequestAproach.RequestDevice);
            if (response == null || response.RecordsCount == 0)
                throw new Exception("respons null for DOWNLOAD_PQZ_FILE request from device");

            stopwatch.Stop();

            if (response.RecordsCount > 0)
            {
                if (response.GetRecord(0) is ErrorRecord)
                {
                    ErrorRecord record = response.GetRecord(0) as ErrorRecord;

                    // These two statuses mean the file cannot be read. They are reported as
                    // missing (false, true) so the caller stops retrying without counting an
                    // exception, and any other error status throws.
                    if (record.Status == PQZStatus.FILE_NOT_EXIST || record.Status == PQZStatus.FILE_CANT_OPEN)
                        return new Tuple<bool, bool>(false, true);

                    throw new Exception("error record: " + (response.GetRecord(0) as ErrorRecord).Status);
                }

                // The chunk fields come from the operation response's configuration values. The
                // device's modification time is read alongside them.
                OperationResponseRecord responseRecord = response.GetRecord(0) as OperationResponseRecord;

                string copiedFilePath = responseRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PQZ_FILE_FULL_PATH);
                long readOffset = responseRecord.OperationConfigurationResult.GetConfigurationValue<long>(StandardConfigurationEnum.STD_PQZ_FILE_DOWNLOAD_OFFSET);
                long totalFileLength = responseRecord.OperationConfigurationResult.GetConfigurationValue<long>(StandardConfigurationEnum.STD_PQZ_FILE_LENGTH);
                ListValuesContainer<byte> fileBytes = responseRecord.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.STD_RESPONSE_BYTE_LIST_CONTAINER);
                string lastModifiedTime = responseRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PQZ_FILE_LAST_MODIFIED_TIME);

                // FileInfo is used only to take the bare file name, so the chunk lands in the
                // incoming folder under that name without the device directory.
                FileInfo copiedfile = new FileInfo(copiedFilePath);

                // The device-reported read offset and total length tell the component where in the
                // local file the chunk goes.
                int bytesCopied = localComponent.TransferFileToIncomingFolder(copiedfile.Name, fileBytes.ToArray(), readOffset, totalFileLength, null, false, false);

                localComponent.AverageDownloadTimeCalc(fileBytes.Count, stopwatch.Elapsed.TotalSeconds);

                // Completion is judged from the offset sent plus the bytes written, not from
                // readOffset. For example, with a total of 1000, offset 700 and 300 bytes copied,
                // 1000 >= 1000 finishes the file and removes its offset entry.
                if (offset + bytesCopied >= totalFileLength)
                {
                    localComponent.CurrentDownloadFilesOffset.TryRemove(fileToDownload.FullName, out offset);
                    localComponent.DownloadFileProgress = 100;
                    return new Tuple<bool, bool>(true, false);
                }
                else
                {
                    // For a partial chunk, offset 400 and 300 bytes copied of 1000 gives 70
                    // percent. The value 700 is stored as the next request's offset, and (false,
                    // false) sends the caller round again.
                    localComponent.DownloadFileProgress = ((float)offset + bytesCopied) / totalFileLength * 100;
                    localComponent.CurrentDownloadFilesOffset[fileToDownload.FullName] = offset + bytesCopied;
                    return new Tuple<bool, bool>(false, false);
                }

            }

            throw new Exception("Fail to get response for download file");
        }
    }
}
