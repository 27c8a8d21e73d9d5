/*
 * Answers a node's get, set and real-time requests by mapping each requested NodeParameter or
 * RealTimeDataParameterCode onto properties of the node, its FTP auto file fetcher, its data
 * coordinator, its DAL and its configuration. GetParameters reads the values one at a time and
 * swallows any exception, so a parameter that fails is simply left out of the response.
 * SetParameters applies each type-checked value and records an error for each parameter that
 * fails. After every entry it also applies the download time range, and it ends by calling
 * GetParameters with the same keys to echo back the current values. GetRealTimeData forwards each
 * code to the node and keeps whatever succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.Node.RealTimeData;

namespace FENROBEX.Node.DataComposers
{
    /// <summary>
    /// A static class with no fields: every call works only on the request and node passed in, so
    /// calls share no state here.
    /// </summary>
    public static class ParametersRequestHandler
    {
        /// <summary>
        /// Builds a response with one value per requested parameter that could be read. A parameter
        /// is absent from the response if the switch doesn't list it, if its case breaks without
        /// setting a value, if its reading is NaN or null, or if its read throws. Callers must
        /// therefore treat a missing key as "no value", not as an error. SetParameters reuses this
        /// method to report values after an update.
        /// </summary>
        public static NodeGetParametersResponse GetParameters(NodeGetParametersRequest request, FENROBEXNode node)

        {
            // Starts empty; only parameters that are read successfully are added.
            NodeGetParametersResponse ret = new NodeGetParametersResponse();

            // The try is the whole loop body. An exception from one parameter, such as a null DAL
            // or a null component, skips only that parameter, and the loop carries on with the
            // next one.
            foreach (NodeParameter p in request.Parameters)

                try
                {

                    // There is no default branch, so a parameter not listed below adds nothing to
                    // the response.
                    switch (p)
                    {

                        // The friendly name comes from the node's PhysicalName, not from
                        // configuration.
                        case NodeParameter.NodeInfo_FriendlyName:
                            ret.SetParameter(p, node.PhysicalName);
                            break;


                        // VirtualName is a node property, and SetParameters writes it directly on
                        // the node.
                        case NodeParameter.Gen_VirtualName:
                            ret.SetParameter(p, node.VirtualName);
                            break;

                        case NodeParameter.Gen_Description:
                            // Read from the node's configuration under NODE_DESCRIPTION;
                            // SetParameters writes the same key, so the two stay in step.
                            string nodeDescription = node.GetConfiguration<string>(ConfigParams.NODE_DESCRIPTION);
                            ret.SetParameter(p, nodeDescription);
                            break;

                        case NodeParameter.Gen_Version:
                            // The version is read through the FENROBEXGlobal type rather than from
                            // the node instance.
                            ret.SetParameter(p, FENROBEXGlobal.Version);
                            break;

                        // Node status is read-only here; SetParameters has no case for it, so
                        // writing it returns the default error.
                        case NodeParameter.Gen_Status:
                            ret.SetParameter(p, node.Status);
                            break;


                        // Gen_Type is answered with the node's SolsaVelType property.
                        case NodeParameter.Gen_Type:
                            ret.SetParameter(p, node.SolsaVelType);
                            break;

                        case NodeParameter.NodeInfo_MaxConnections:
                            // Read as a long. SetParameters accepts this parameter only when the
                            // new value is boxed as a long, so both directions use the same type.
                            long maxCon = node.GetConfiguration<long>(ConfigParams.Node_MaxDataClients);
                            ret.SetParameter(p, maxCon);
                            break;


                    #region FTP Fetcher

                        // Every FileFetcher case reads node._Comp_FTPAutoFileFetcher directly; if
                        // that component is null, each case throws and the catch drops the
                        // parameter.
                        case NodeParameter.FileFetcher_ServiceStatus:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.ServiceStatus);
                            break;

                        // Connection and status values are passed through unchanged; their types
                        // come from the fetcher.
                        case NodeParameter.FileFetcher_LastConnectionResult:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.LastConnectionResult);
                            break;


                        // The current operational status of the fetcher, sent as the fetcher holds
                        // it.
                        case NodeParameter.FileFetcher_FileFetcherCurrentStatus:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FileFetcherCurrentStatus);
                            break;

                        case NodeParameter.FileFetcher_DeviceIP:
                            string deviceIP = node._Comp_FTPAutoFileFetcher.DeviceIP;
                            ret.SetParameter(p, deviceIP);
                            break;

                        case NodeParameter.FileFetcher_DeviceUserName:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DeviceUserName);
                            break;

                        // Returns the stored device password as held by the fetcher; SetParameters
                        // writes the same property.
                        case NodeParameter.FileFetcher_DeviceFTPPassword:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DevicePassword);
                            break;


                        case NodeParameter.FileFetcher_FTPAdminUserName:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FTPAdminUserName);
                            break;

                        case NodeParameter.FileFetcher_FTPAdminPassword:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FTPAdminPassword);
                            break;


                        // The last downloaded file, the file in progress and its completion
                        // percentage are sent as the fetcher reports them, without a null check.
                        case NodeParameter.FileFetcher_LastDownloadedFile:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.LastDownloadedFile);
                            break;


                        // This parameter is answered from the fetcher's
                        // AvailableSpaceOnIncomingFolder.
                        case NodeParameter.FileFetcher_AvailableSpaceOnLocalPQZIPFolder:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.AvailableSpaceOnIncomingFolder);
                            break;

                        // Two parameter codes report this same fetcher property: this one and
                        // FileFetcher_IncomingDirectorySizeLimitInMB further down. Only the latter
                        // has a case in SetParameters.
                        case NodeParameter.NodeInfo_FTPFetcher_IncomingDirectorySizeLimitInMB:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.IncomingDirectorySizeLimitInMB);
                            break;

                        case NodeParameter.FileFetcher_FileBeingDownloaded:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FileBeingDownloaded);
                            break;


                        case NodeParameter.FileFetcher_FileBeingDownloadedComplitionPercentage:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FileBeingDownloadedComplitionPercentage);
                            break;

                        // A NaN download performance leaves the parameter out of the response
                        // instead of sending NaN.
                        case NodeParameter.FileFetcher_AverageDownloadSpeed:
                            if (!double.IsNaN(node._Comp_FTPAutoFileFetcher.DownloadPerformance))
                            {
                                ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DownloadPerformance);
                            }
                            break;


                        case NodeParameter.FileFetcher_EstimatedTimeForNextNewFileCheck:
                            // A null estimate leaves the parameter out of the response.
                            TimeSpan? estimatedTime = node._Comp_FTPAutoFileFetcher.EstimatedTimeForNextNewFileCheck;
                            if (estimatedTime.HasValue)
                            {
                                ret.SetParameter(p, estimatedTime.Value);
                            }
                            break;


                        // Sent without a null check, unlike the estimated-time cases around it.
                        case NodeParameter.FileFetcher_DurationFromLastSuccessfulConnection:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DurationFromLastSuccessfulConnection);
                            break;


                        // The Active parameter is mapped onto the fetcher's
                        // DownloadTimeRange_IsLimited flag.
                        case NodeParameter.FileFetcher_DownloadTimeRange_Active:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DownloadTimeRange_IsLimited);
                            break;


                        // The enum value is sent as it is. SetParameters accepts it back as an
                        // enum value, as its name or as its number.
                        case NodeParameter.FileFetcher_FileDownloadMode:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FileDownloadMode);
                            break;


                        case NodeParameter.FileFetcher_DevicePQZIPDirectoryPath:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DevicePQZIPDirectoryPath);
                            break;


                        // Start and end of the download time range are read separately, but
                        // SetParameters applies them together through SetDownloadTimeRange.
                        case NodeParameter.FileFetcher_DownloadTimeRange_Start:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DownloadTimeRange_Start);
                            break;

                        case NodeParameter.FileFetcher_DownloadTimeRange_End:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DownloadTimeRange_End);
                            break;

                        // Encodes the day flags as a seven-character string of '1' and '0' in
                        // array order; for example {true,false,false,false,false,false,true} gives
                        // "1000001". SetParameters decodes the same format. An array shorter than
                        // seven throws, and the parameter is dropped; entries past index 6 are
                        // ignored.
                        case NodeParameter.FileFetcher_ActivateDownload_Days:
                            bool[] activateDownload_Days = node._Comp_FTPAutoFileFetcher.ActivateDownload_Days;
                            StringBuilder activeDays = new StringBuilder();
                            for (int i = 0; i < 7; i++)
                            {
                                if (activateDownload_Days[i])
                                {
                                    activeDays.Append("1");
                                }
                                else
                                {
                                    activeDays.Append("0");
                                }
                            }

                            ret.SetParameter(p, activeDays.ToString());
                            break;

                        // These activation times are TimeSpans when read and must be boxed
                        // TimeSpans when written.
                        case NodeParameter.FileFetcher_ActivateDownload_TimeStart:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.ActivateDownload_TimeStart);
                            break;

                        case NodeParameter.FileFetcher_ActivateDownload_TimeEnd:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.ActivateDownload_TimeEnd);
                            break;

                        case NodeParameter.FileFetcher_DownloadDirection:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.DownloadDirection);
                            break;

                        case NodeParameter.FileFetcher_PeriodicTimeGetFile:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.PeriodicTimeGetFile);
                            break;

                        case NodeParameter.FileFetcher_IncomingDirectorySizeLimitInMB:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.IncomingDirectorySizeLimitInMB);
                            break;

                        // Protocol and keep-alive are also writable through SetParameters.
                        case NodeParameter.FileFetcher_FTPProtocol:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FTPProtocol);
                            break;

                        case NodeParameter.FileFetcher_FTPKeepAlive:
                            ret.SetParameter(p, node._Comp_FTPAutoFileFetcher.FTPKeepAlive);
                            break;

                        // Both this code and IncomingFolderFullPath below return the fetcher's
                        // IncomingDirectory.
                        case NodeParameter.NodeInfo_IncomingDirectoryPath:
                            string incomingDevicePath = node._Comp_FTPAutoFileFetcher.IncomingDirectory;
                            ret.SetParameter(p, incomingDevicePath);
                            break;

                        case NodeParameter.IncomingFolderFullPath:
                            string incomingDevicePath2 = node._Comp_FTPAutoFileFetcher.IncomingDirectory;
                            ret.SetParameter(p, incomingDevicePath2);
                            break;


                        // Truncates the time left to its largest non-zero unit and drops the rest.
                        // For example, 1 day 5 h becomes 1 day, 3 h 20 min becomes 3 h, and 45 s
                        // stays 45 s.
                        case NodeParameter.FileFetcher_EstimatedTimeLeftForNextDownloadSchedule:
                            TimeSpan? estimatedTimeLeftForNextDownloadSchedule = node._Comp_FTPAutoFileFetcher.EstimatedTimeLeftForNextDownloadSchedule;
                            if (estimatedTimeLeftForNextDownloadSchedule.HasValue)
                            {

                                // Stays null when days, hours, minutes and seconds are all zero or
                                // negative, for example 300 ms or a schedule already in the past.
                                TimeSpan? estimatedTimeLeftForNextDownloadScheduleDurationTS = null;

                                // Each branch keeps only the one component it tests (Days, Hours,
                                // Minutes or Seconds) and discards the smaller ones, so the client
                                // receives a coarse figure.
                                if (estimatedTimeLeftForNextDownloadSchedule.Value.Days > 0)
                                {
                                    estimatedTimeLeftForNextDownloadScheduleDurationTS = TimeSpan.FromDays(estimatedTimeLeftForNextDownloadSchedule.Value.Days);
                                }
                                else if (estimatedTimeLeftForNextDownloadSchedule.Value.Hours > 0)
                                {
                                    estimatedTimeLeftForNextDownloadScheduleDurationTS = TimeSpan.FromHours(estimatedTimeLeftForNextDownloadSchedule.Value.Hours);
                                }
                                else if (estimatedTimeLeftForNextDownloadSchedule.Value.Minutes > 0)
                                {
                                    estimatedTimeLeftForNextDownloadScheduleDurationTS = TimeSpan.FromMinutes(estimatedTimeLeftForNextDownloadSchedule.Value.Minutes);
                                }
                                else if (estimatedTimeLeftForNextDownloadSchedule.Value.Seconds > 0)
                                {
                                    estimatedTimeLeftForNextDownloadScheduleDurationTS = TimeSpan.FromSeconds(estimatedTimeLeftForNextDownloadSchedule.Value.Seconds);
                                }
                                // Unlike the other nullable cases, this case sets the parameter
                                // even when the result is null.
                                ret.SetParameter(p, estimatedTimeLeftForNextDownloadScheduleDurationTS);
                            }
                            break;


                    #endregion FTP Fetcher

                    #region DataCoordinator
                        // DataCoordinator cases read node._Comp_DataCoordinator. OperationStatus
                        // maps to CurrentStatus, and LastSuccessfullyParsedFile maps to
                        // LastSuccessfullyProcessedFile.
                        case NodeParameter.DataCoordinator_ServiceStatus:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ServiceStatus);
                            break;

                        case NodeParameter.DataCoordinator_OperationStatus:
                            ret.SetParameter(p, node._Comp_DataCoordinator.CurrentStatus);
                            break;

                        // File names are sent as the coordinator holds them.
                        case NodeParameter.DataCoordinator_LastSuccessfullyParsedFile:
                            ret.SetParameter(p, node._Comp_DataCoordinator.LastSuccessfullyProcessedFile);
                            break;

                        case NodeParameter.DataCoordinator_FileBeingProsecced:
                            ret.SetParameter(p, node._Comp_DataCoordinator.FileBeingProcessed);
                            break;

                        case NodeParameter.DataCoordinator_LastBadFile:
                            ret.SetParameter(p, node._Comp_DataCoordinator.LastBadFile);
                            break;

                        case NodeParameter.DataCoordinator_PendingTotalBytesForProcessing:
                            // Set only when the coordinator has a pending byte count; null leaves
                            // the parameter out.
                            if (node._Comp_DataCoordinator.PendingTotalBytesForProcessing.HasValue)
                            {
                                ret.SetParameter(p, node._Comp_DataCoordinator.PendingTotalBytesForProcessing.Value);
                            }
                            break;

                        // Directory paths come from the coordinator's Full* properties.
                        case NodeParameter.DataCoordinator_PQZIPDirectory:
                            ret.SetParameter(p, node._Comp_DataCoordinator.FullPQZIPDirectory);
                            break;

                        case NodeParameter.DataCoordinator_PQZIPBadFilesDirectory:
                            ret.SetParameter(p, node._Comp_DataCoordinator.FullBadPQZIPDirectory);
                            break;

                        // Reported here, but SetParameters has no case for it.
                        case NodeParameter.DataCoordinator_IsPQZIPBadFilesDirectoryFull:
                            ret.SetParameter(p, node._Comp_DataCoordinator.IsBadPQZIPDirectoryFull);
                            break;

                        case NodeParameter.DataCoordinator_PQZIPBackupDirectory:
                            ret.SetParameter(p, node._Comp_DataCoordinator.FullPQZIPBackupDirectory);
                            break;

                        // Free space is nullable; a null value leaves the parameter out.
                        case NodeParameter.DataCoordinator_BadFilesFolderFreeDiskSpace:
                            if (node._Comp_DataCoordinator.AvailableSpaceOnBadPQZipDirectory.HasValue)
                            {
                                ret.SetParameter(p, node._Comp_DataCoordinator.AvailableSpaceOnBadPQZipDirectory.Value);
                            }
                            break;

                        // Reported as the coordinator holds it; SetParameters needs a boxed int to
                        // change it.
                        case NodeParameter.DataCoordinator_BadFilesFolderFileSizeLimit:
                            ret.SetParameter(p, node._Comp_DataCoordinator.BadPQZIPsDirectoryFileSizeLimitInMB);
                            break;

                        case NodeParameter.DataCoordinator_ParsingPerformance:
                            // Performance ratios come from the coordinator's _Performance object
                            // and are sent without a NaN check.
                            ret.SetParameter(p, node._Comp_DataCoordinator._Performance.FileProcessPerformanceRatio);
                            break;

                        // FileProcessingPercentage is read from the coordinator itself, not from
                        // _Performance.
                        case NodeParameter.DataCoordinator_ParsingPercentage:
                            ret.SetParameter(p, node._Comp_DataCoordinator.FileProcessingPercentage);
                            break;

                        case NodeParameter.DataCoordinator_ParsingPerformanceBySize:
                            ret.SetParameter(p, node._Comp_DataCoordinator._Performance.FileProcessPerformanceRatioBySize);
                            break;


                        case NodeParameter.DataCoordinator_RecalculatePerformance:
                            // RecalculatePerformance reports only the Summary1 ratio, the same
                            // value the estimate below uses for Summary1.
                            ret.SetParameter(p, node._Comp_DataCoordinator._Performance.RecalculatePerformanceRatioSummary1);
                            break;


                        // Estimates the time left to recalculate summary records. For each of the
                        // three summary levels, seconds = pending records × seconds per period ÷
                        // ratio, with periods of 60 s, 1800 s and 86400 s. Example: Summary1 has
                        // 1200 records at ratio 600, giving 120 s. Summary2 has 10 records with a
                        // NaN ratio, giving 10 × 1800 / 30 = 600 s. Summary3 has 2 records with a
                        // NaN ratio, giving 2 × 86400 / 1440 = 120 s. The total is 840 s.
                        case NodeParameter.DataCoordinator_EstimatedRemeiningTime:
                            {
                                // Starts at zero. It is also the value sent when Summary1's ratio
                                // is NaN while Summary1 still has pending records, because then
                                // neither branch below runs.
                                TimeSpan estimatedDuration = TimeSpan.Zero;

                                double avgDurationForRecord;
                                int sumRecordsCount = 0;
                                int sum2RecordsCount = 0;
                                int sum3RecordsCount = 0;

                                // A null count is treated as zero records. DAL is dereferenced
                                // without a null check here, so a missing DAL makes this parameter
                                // throw and be left out.
                                if (node.DAL.Summary1Statistics.RecalcRecordsCount != null)
                                {
                                    sumRecordsCount = node.DAL.Summary1Statistics.RecalcRecordsCount.Value;
                                }
                                if (node.DAL.Summary2Statistics.RecalcRecordsCount != null)
                                {
                                    sum2RecordsCount = node.DAL.Summary2Statistics.RecalcRecordsCount.Value;
                                }
                                if (node.DAL.Summary3Statistics.RecalcRecordsCount != null)
                                {
                                    sum3RecordsCount = node.DAL.Summary3Statistics.RecalcRecordsCount.Value;
                                }

                                // Each ratio is a divisor. A zero ratio gives infinity, or NaN
                                // when there are zero records, and TimeSpan.FromSeconds rejects
                                // both by throwing, so the catch drops the parameter.
                                double recordsProcessingPerformanceSummary1 = node._Comp_DataCoordinator._Performance.RecalculatePerformanceRatioSummary1;
                                double recordsProcessingPerformanceSummary2 = node._Comp_DataCoordinator._Performance.RecalculatePerformanceRatioSummary2;
                                double recordsProcessingPerformanceSummary3 = node._Comp_DataCoordinator._Performance.RecalculatePerformanceRatioSummary3;

                                // Summary2 and Summary3 are added only when Summary1 has a usable
                                // ratio or has nothing pending.
                                if (!(double.IsNaN(recordsProcessingPerformanceSummary1)))
                                {
                                    avgDurationForRecord = sumRecordsCount * 60d / recordsProcessingPerformanceSummary1;
                                    estimatedDuration += TimeSpan.FromSeconds(avgDurationForRecord);

                                    // A NaN Summary2 ratio is replaced by 30, the minute count of
                                    // 30 minutes, so each pending Summary2 record costs 1800 / 30
                                    // = 60 s.
                                    if (double.IsNaN(recordsProcessingPerformanceSummary2))
                                        recordsProcessingPerformanceSummary2 = TimeSpan.FromMinutes(30).TotalMinutes;
                                    avgDurationForRecord = sum2RecordsCount * TimeSpan.FromMinutes(30).TotalSeconds / recordsProcessingPerformanceSummary2;
                                    estimatedDuration += TimeSpan.FromSeconds(avgDurationForRecord);

                                    // A NaN Summary3 ratio is replaced by 1440, the minute count
                                    // of a day, so each pending record again costs 86400 / 1440 =
                                    // 60 s.
                                    if (double.IsNaN(recordsProcessingPerformanceSummary3))
                                        recordsProcessingPerformanceSummary3 = TimeSpan.FromDays(1).TotalMinutes;
                                    avgDurationForRecord = sum3RecordsCount * TimeSpan.FromDays(1).TotalSeconds / recordsProcessingPerformanceSummary3;
                                    estimatedDuration += TimeSpan.FromSeconds(avgDurationForRecord);
                                }
                                else if (sumRecordsCount == 0)
                                {
                                    if (double.IsNaN(recordsProcessingPerformanceSummary2))
                                        recordsProcessingPerformanceSummary2 = TimeSpan.FromMinutes(30).TotalMinutes;
                                    avgDurationForRecord = sum2RecordsCount * TimeSpan.FromMinutes(30).TotalSeconds / recordsProcessingPerformanceSummary2;
                                    estimatedDuration += TimeSpan.FromSeconds(avgDurationForRecord);

                                    if (double.IsNaN(recordsProcessingPerformanceSummary3))
                                        recordsProcessingPerformanceSummary3 = TimeSpan.FromDays(1).TotalMinutes;
                                    avgDurationForRecord = sum3RecordsCount * TimeSpan.FromDays(1).TotalSeconds / recordsProcessingPerformanceSummary3;
                                    estimatedDuration += TimeSpan.FromSeconds(avgDurationForRecord);
                                }

                                ret.SetParameter(p, estimatedDuration);
                            }
                            break;

                        // The total number of records still to recalculate across the three
                        // summary levels; null counts add nothing, so 100, null and 50 give 150.
                        // With a null DAL the parameter is left out.
                        case NodeParameter.DataCoordinator_RecalcRemaining:
                            int summaryRecords = 0;
                            if (node.DAL != null)
                            {
                                if (node.DAL.Summary1Statistics.RecalcRecordsCount != null)
                                {
                                    summaryRecords += node.DAL.Summary1Statistics.RecalcRecordsCount.Value;
                                }
                                if (node.DAL.Summary2Statistics.RecalcRecordsCount != null)
                                {
                                    summaryRecords += node.DAL.Summary2Statistics.RecalcRecordsCount.Value;
                                }
                                if (node.DAL.Summary3Statistics.RecalcRecordsCount != null)
                                {
                                    summaryRecords += node.DAL.Summary3Statistics.RecalcRecordsCount.Value;
                                }

                                ret.SetParameter(p, summaryRecords);
                            }
                            break;


                        // These two limitation-status codes are accepted but never produce a
                        // value.
                        case NodeParameter.NodeInfo_DataCoordinator_LimitationStatus_InFile:
                        case NodeParameter.NodeInfo_DataCoordinator_LimitationStatus_InDatabase:
                            break;

                        // The backup, truncation and database-limit settings from here on all have
                        // matching cases in SetParameters.
                        case NodeParameter.DataCoordinator_IsBackupPQZIPsEnabled:
                            ret.SetParameter(p, node._Comp_DataCoordinator.IsBackupPQZIPsEnabled);
                            break;


                        case NodeParameter.DataCoordinator_BackupPQZIPsDirectoryMaxSize:
                            ret.SetParameter(p, node._Comp_DataCoordinator.BackupPQZIPsDirectoryMaxSize);
                            break;

                        case NodeParameter.DataCoordinator_TruncateDataAutomaticaly:
                            ret.SetParameter(p, node._Comp_DataCoordinator.IsTruncateDataAutomatically);
                            break;


                        case NodeParameter.DataCoordinator_DataMaxSizeInDatabase:
                            ret.SetParameter(p, node._Comp_DataCoordinator.MaxDataSizeInDatabase);
                            break;

                        case NodeParameter.DataCoordinator_DataMaxTimeInDatabase:
                            ret.SetParameter(p, node._Comp_DataCoordinator.MaxDataTimeInDatabase);
                            break;

                        case NodeParameter.DataCoordinator_LimitDataSizeInDatabase:
                            ret.SetParameter(p, node._Comp_DataCoordinator.LimitDataSizeInDatabase);
                            break;

                        case NodeParameter.DataCoordinator_LimitDataTimeInDatabase:
                            ret.SetParameter(p, node._Comp_DataCoordinator.LimitDataTimeInDatabase);
                            break;

                        // The compute flags from here down are bools on the coordinator, and each
                        // can be written through the SetParameters case of the same name.
                        case NodeParameter.DataCoordinator_ComputeCycleByCycle:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCycle);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleWaveform:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCycleWaveform);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleFrequency:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCycleFrequency);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleHarmonicsRMS:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCycleHarmonicsRMS);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCyclePower:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCyclePower);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleHarmonicsPower:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCycleHarmonicsPower);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCyclePowerFundamental:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCyclePowerFundamental);
                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCyclePowerHarmonics:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeCycleByCyclePowerHarmonics);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassA:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassA);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassANoneStandardParameters:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassANoneStandardParameters);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassACurrent:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassACurrent);
                            break;

                        // The ComputeClassAInterHarmonics code maps to the Amplitude property; the
                        // angle has its own code just below.
                        case NodeParameter.DataCoordinator_ComputeClassAInterHarmonics:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassAInterHarmonicsAmplitude);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAInterHarmonicsAngle:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassAInterHarmonicsAngle);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAHarmonics:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassAHarmonics);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAPower:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassAPower);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAPowerFundamental:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassAPowerFundamental);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAPowerHarmonics:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassAPowerHarmonics);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassA3SecondsAggregation:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassA3SecondsAggregation);
                            break;

                        case NodeParameter.DataCoordinator_ComputeClassA10MinutesAggregation:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeClassA10MinutesAggregation);
                            break;

                        // Statistics flags are read from the coordinator the same way as the
                        // compute flags.
                        case NodeParameter.DataCoordinator_EnableStatistics:
                            ret.SetParameter(p, node._Comp_DataCoordinator.EnableStatistics);
                            break;

                        case NodeParameter.DataCoordinator_ComputeFrequencyCycleByCycleStatistics:
                            ret.SetParameter(p, node._Comp_DataCoordinator.ComputeFrequencyCycleByCycleStatistics);
                            break;

                        #endregion DataCoordinator

                        #region DataBase

                        // With a null DAL this parameter is left out of the response.
                        case NodeParameter.DATABASE_LastDatabaseStatus:
                            if (node.DAL != null)
                            {
                                ret.SetParameter(p, node.DAL.LastDatabaseStatus);
                            }
                            break;
  
                        #region General

                        // Name, version, data source and size come from the DAL. SetParameters has
                        // no case for them, so writing them returns the default error.
                        case NodeParameter.DAL_DatabaseName:
                            if (node.DAL != null)
                            {
                                ret.SetParameter(p, node.DAL.DatabaseName);
                            }
                            break;

                        case NodeParameter.DAL_DatabaseVersion:
                            if (node.DAL != null)
                            {
                                ret.SetParameter(p, node.DAL.DatabaseVersion);
                            }
                            break;

                        case NodeParameter.DAL_DataSourceName:
                            if (node.DAL != null)
                            {
                                ret.SetParameter(p, node.DAL.DataSourceName);
                            }
                            break;

                        case NodeParameter.DAL_DataSizeInDatabase:
                            if (node.DAL != null)
                            {
                                ret.SetParameter(p, node.DAL.DataSizeInDatabase);
                            }
                            break;

                        // DiskFreeSpace and the binary minimum and maximum times are nullable; a
                        // null reading leaves the parameter out.
                        case NodeParameter.DAL_AvailableDiskSpace:
                            if (node.DAL != null)
                            {
                                if (node.DAL.DiskFreeSpace != null)
                                {
                                    ret.SetParameter(p, node.DAL.DiskFreeSpace.Value);
                                }
                            }
                            break;

                        case NodeParameter.DAL_FirstBinaryDateTime:
                            if (node.DAL != null)
                            {
                                if (node.DAL.BinaryStatistics.MinTime != null)
                                {
                                    ret.SetParameter(p, node.DAL.BinaryStatistics.MinTime.Value);
                                }
                            }
                            break;

                        case NodeParameter.DAL_LastBinaryDateTime:
                            if (node.DAL != null)
                            {
                                if (node.DAL.BinaryStatistics.MaxTime != null)
                                {
                                    ret.SetParameter(p, node.DAL.BinaryStatistics.MaxTime.Value);
                                }
                            }
                            break;

                        // Answered with LastDatabaseStatusImproved, a different property from the
                        // one behind DATABASE_LastDatabaseStatus. This case and the next two
                        // dereference DAL directly, so a null DAL throws and the catch drops the
                        // parameter.
                        case NodeParameter.DAL_LastDatabaseStatus:
                                ret.SetParameter(p, node.DAL.LastDatabaseStatusImproved);
                            break;

                        // The time of the last connection error and the time of the last good
                        // connection are sent as the DAL holds them.
                        case NodeParameter.DATABASE_TimeOfLastDatabaseConnectionError:
                                ret.SetParameter(p, node.DAL.TimeOfLastDatabaseConnectionError);
                            break;

                        case NodeParameter.DATABASE_TimeOfLastGoodDatabaseConnection:
                                ret.SetParameter(p, node.DAL.TimeOfLastGoodDatabaseConnection);
                            break;

                        #endregion General
                    #endregion DataBase


                    #region ParameterTree

                        // The parameter tree id and the tree itself come straight from the node.
                        case NodeParameter.ParameterTreeID:
                            ret.SetParameter(p, node.ParameterTreeID);
                            break;

                        // The whole tree object is put in the response, not just its id.
                        case NodeParameter.ParameterTree:
                            ret.SetParameter(p, node.ParameterTree);
                            break;

                    #endregion ParameterTree


                        // Alarm settings are read through the DAL's configuration object rather
                        // than the node's own GetConfiguration; SetParameters writes
                        // Detection_IsEnabled through that same object.
                        case NodeParameter.Configuration_Alarms_AreAlarmsEnabled:
                            ret.SetParameter(p, node.DAL.Configuration.GetConfiguration<bool>(ConfigParams.Detection_IsEnabled));
                            break;

                    #region

                        // The main and output driver names can only be read: SetParameters has no
                        // case for them and answers them with the default error.
                        case NodeParameter.Configuration_AlarmSource_MainDriver:
                            ret.SetParameter(p, node.DAL.Configuration.GetConfiguration<string>(ConfigParams.NODE_MAIN_DRIVER));
                            break;

                        case NodeParameter.Configuration_AlarmSource_OutputDriver:
                            ret.SetParameter(p, node.DAL.Configuration.GetConfiguration<string>(ConfigParams.Detection_OutputDriverForAlarmsEx));
                            break;


                    #endregion

                    }

                }
                catch (Exception)
                {
                }


            // Returned even when every parameter failed; in that case it is simply empty.
            return ret;
        }


        /// <summary>
        /// Applies each requested value and records an error per parameter, then reads back every
        /// requested key through GetParameters to echo the current state. A value of the wrong
        /// runtime type is ignored without any error, so the read-back shows the old value.
        /// Parameters without a case get "Parameter cannot be changed", and an exception records
        /// its message as that parameter's error.
        /// </summary>
        public static NodeSetParametersResponse SetParameters(NodeSetParametersRequest request, FENROBEXNode node)
        {
            NodeSetParametersResponse response = new NodeSetParametersResponse();

            // request.Parameters is a keyed collection, so each parameter appears once; entries
            // are handled in its enumeration order.
            foreach (KeyValuePair<NodeParameter, object> keyValuePair in request.Parameters)
            {
                NodeParameter p = keyValuePair.Key;

                object newValue = keyValuePair.Value;

                // The try covers both the switch and the time-range update after it, so an
                // exception from either is reported against the current entry's parameter.
                try
                {
                    switch (p)
                    {
                        #region General
                        // Each case checks the boxed type with "is" before casting. A value of
                        // another type, or null, falls through to break and is neither applied nor
                        // reported as an error.
                        case NodeParameter.Gen_VirtualName:
                            if (newValue is string)
                            {
                                // Assigned straight to the node rather than through configuration.
                                node.VirtualName = (string)newValue;
                            }
                            break;

                        case NodeParameter.Gen_Description:
                            if (newValue is string)
                            {
                                node.SetConfiguration<string>(ConfigParams.NODE_DESCRIPTION, (string)newValue);
                            }
                            break;

                        // Needs exactly a boxed long; an int value such as 5 does not match and is
                        // ignored.
                        case NodeParameter.NodeInfo_MaxConnections:
                            if (newValue is long)
                            {
                                node.SetConfiguration<long>(ConfigParams.Node_MaxDataClients, (long)newValue);
                            }
                            break;

                        #endregion

                        #region DataCoordinator

                        // The size limits here need a boxed int; a long or double value is
                        // ignored.
                        case NodeParameter.DataCoordinator_BadFilesFolderFileSizeLimit:
                            if (newValue is int)
                            {
                                int bpd = (int)newValue;

                                node._Comp_DataCoordinator.BadPQZIPsDirectoryFileSizeLimitInMB = bpd;
                            }
                            break;


                        // The boolean coordinator switches from here on follow one pattern: the
                        // value is applied only when the boxed value is a bool.
                        case NodeParameter.DataCoordinator_IsBackupPQZIPsEnabled:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.IsBackupPQZIPsEnabled = isB;
                            }
                            break;


                        case NodeParameter.DataCoordinator_BackupPQZIPsDirectoryMaxSize:
                            if (newValue is int)
                            {
                                int maxSize = (int)newValue;

                                node._Comp_DataCoordinator.BackupPQZIPsDirectoryMaxSize = maxSize;
                            }
                            break;

                        case NodeParameter.DataCoordinator_TruncateDataAutomaticaly:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.IsTruncateDataAutomatically = isB;
                            }

                            break;


                        case NodeParameter.DataCoordinator_ComputeCycleByCycle:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCycle = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleWaveform:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCycleWaveform = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleFrequency:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCycleFrequency = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleHarmonicsRMS:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCycleHarmonicsRMS = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCycleHarmonicsPower:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCycleHarmonicsPower = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCyclePower:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCyclePower = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCyclePowerHarmonics:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCyclePowerHarmonics = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeCycleByCyclePowerFundamental:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeCycleByCyclePowerFundamental = isB;
                            }

                            break;


                        case NodeParameter.DataCoordinator_ComputeClassA:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassA = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassACurrent:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassACurrent = isB;
                            }

                            break;


                        case NodeParameter.DataCoordinator_ComputeClassAPower:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassAPower = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAPowerHarmonics:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassAPowerHarmonics = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAPowerFundamental:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassAPowerFundamental = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassANoneStandardParameters:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassANoneStandardParameters = isB;
                            }

                            break;

                        // Mirrors GetParameters: this code sets the inter-harmonics amplitude
                        // flag.
                        case NodeParameter.DataCoordinator_ComputeClassAInterHarmonics:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassAInterHarmonicsAmplitude = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAInterHarmonicsAngle:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassAInterHarmonicsAngle = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassAHarmonics:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassAHarmonics = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassA3SecondsAggregation:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassA3SecondsAggregation = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeClassA10MinutesAggregation:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeClassA10MinutesAggregation = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_EnableStatistics:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.EnableStatistics = isB;
                            }

                            break;

                        case NodeParameter.DataCoordinator_ComputeFrequencyCycleByCycleStatistics:
                            if (newValue is bool)
                            {
                                bool isB = (bool)newValue;

                                node._Comp_DataCoordinator.ComputeFrequencyCycleByCycleStatistics = isB;
                            }

                            break;

                        // Accepted without effect and without an error, unlike parameters that
                        // reach the default branch.
                        case NodeParameter.NodeInfo_DataCoordinator_LimitationStatus_InFile:
                            break;

                        #endregion DataCoordinator

                        #region NodeFileFetcher

                        // Sets the same fetcher property that GetParameters reports under both
                        // IncomingDirectorySizeLimitInMB codes.
                        case NodeParameter.FileFetcher_IncomingDirectorySizeLimitInMB:
                            if (newValue is int)
                            {
                                int incomingFilesDirMaximumSize = (int)newValue;
                                node._Comp_FTPAutoFileFetcher.IncomingDirectorySizeLimitInMB = incomingFilesDirMaximumSize;
                            }
                            break;

                        // Written into DAL configuration under Node_FileFetcherKeepAliveMins
                        // rather than to a fetcher property; the read-back reports the fetcher's
                        // PeriodicTimeGetFile.
                        case NodeParameter.FileFetcher_PeriodicTimeGetFile:
                            if (newValue is int)
                            {
                                int newKeepAlive = (int)newValue;

                                node.DAL.Configuration.SetConfiguration<int>(ConfigParams.Node_FileFetcherKeepAliveMins, newKeepAlive);
                            }
                            break;

                        // The device IP is written to node configuration under Detection_DeviceIP,
                        // while GetParameters reads DeviceIP from the fetcher.
                        case NodeParameter.FileFetcher_DeviceIP:
                            if (newValue is string)
                            {
                                string newDeviceIP = (string)newValue;

                                node.SetConfiguration<string>(ConfigParams.Detection_DeviceIP, newDeviceIP);
                            }
                            break;


                        // GetParameters has no case for this code, so the read-back adds no value
                        // for this key.
                        case NodeParameter.Configuration_FTPFetcher_IncomingDirectoryPath:
                            if (newValue is string)
                            {
                                string newFilesIncomingPath = (string)newValue;
                                node.SetConfiguration<string>(ConfigParams.Detection_IncomingPath, newFilesIncomingPath);
                            }
                            break;

                        // Enum.Parse works on newValue.ToString(), so an enum value, its member
                        // name or its numeric text are all accepted. Unknown text throws
                        // ArgumentException, and a null value throws on ToString; either message
                        // is recorded as this parameter's error.
                        case NodeParameter.FileFetcher_FileDownloadMode:
                            if (Enum.Parse(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode), newValue.ToString()) is FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode)
                            {
                                FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode fileDownloadModeValue = (FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode)Enum.Parse(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadMode), newValue.ToString());
                                node._Comp_FTPAutoFileFetcher.FileDownloadMode = fileDownloadModeValue;
                            }
                            break;

                        // Parsed the same way as the download mode, with the same error handling.
                        case NodeParameter.FileFetcher_FTPProtocol:
                            if (Enum.Parse(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode), newValue.ToString()) is FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode)
                            {
                                FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode fTPProtocolValue = (FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode)Enum.Parse(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.FTPProtocolMode), newValue.ToString());
                                node._Comp_FTPAutoFileFetcher.FTPProtocol = fTPProtocolValue;
                            }
                            break;


                        // Unboxed without a type check: a non-bool value throws
                        // InvalidCastException and null throws NullReferenceException, and the
                        // catch records either message as this parameter's error.
                        case NodeParameter.FileFetcher_FTPKeepAlive:
                            bool fTPKeepAliveValue = (bool)newValue;
                            node._Comp_FTPAutoFileFetcher.FTPKeepAlive = fTPKeepAliveValue;
                            break;
                        // Paths, user names and passwords are stored on the fetcher as given, once
                        // the string type check passes.
                        case NodeParameter.FileFetcher_DevicePQZIPDirectoryPath:
                            if (newValue is string)
                            {
                                string deviceFullPQZIPDirectoryPath = (string)newValue;
                                node._Comp_FTPAutoFileFetcher.DevicePQZIPDirectoryPath = deviceFullPQZIPDirectoryPath;
                            }
                            break;
                        case NodeParameter.FileFetcher_DeviceUserName:
                            if (newValue is string)
                            {
                                string deviceUserName = (string)newValue;
                                node._Comp_FTPAutoFileFetcher.DeviceUserName = deviceUserName;
                            }
                            break;


                        case NodeParameter.FileFetcher_DeviceFTPPassword:
                            if (newValue is string)
                            {
                                string devicePassword = (string)newValue;
                                node._Comp_FTPAutoFileFetcher.DevicePassword = devicePassword;
                            }
                            break;

                        case NodeParameter.FileFetcher_FTPAdminUserName:
                            if (newValue is string)
                            {
                                string FTPAdminUserName = (string)newValue;
                                node._Comp_FTPAutoFileFetcher.FTPAdminUserName = FTPAdminUserName;
                            }
                            break;


                        case NodeParameter.FileFetcher_FTPAdminPassword:
                            if (newValue is string)
                            {
                                string FTPAdminPassword = (string)newValue;
                                node._Comp_FTPAutoFileFetcher.FTPAdminPassword = FTPAdminPassword;
                            }
                            break;

                        // Parsed the same way as the other fetcher enums.
                        case NodeParameter.FileFetcher_DownloadDirection:
                            if (Enum.Parse(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType), newValue.ToString()) is FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType)
                            {
                                FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType downloadDirectionValue = (FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType)Enum.Parse(typeof(FENROBEX.Server.Common.Node.FTPAutoFileFetcher.DownloadDirectionType), newValue.ToString());
                                node._Comp_FTPAutoFileFetcher.DownloadDirection = downloadDirectionValue;
                            }
                            break;

                    #region   Download TimeRange (From-To & Days).
                        // Turns the download time-range limitation on or off; the range itself is
                        // applied after the switch.
                        case NodeParameter.FileFetcher_DownloadTimeRange_Active:
                            if (newValue is bool)
                            {
                                bool downloadTimeRange_IsLimited = (bool)newValue;
                                node._Comp_FTPAutoFileFetcher.DownloadTimeRange_IsLimited = downloadTimeRange_IsLimited;
                            }
                            break;

                        // Start and End are not applied in the switch. The range update after the
                        // switch picks them up from the request.
                        case NodeParameter.FileFetcher_DownloadTimeRange_Start:
                            break;

                        case NodeParameter.FileFetcher_DownloadTimeRange_End:
                            break;

                        // Decodes the seven-character format that GetParameters produces:
                        // character i equal to '1' enables day i, and any other character disables
                        // it, so "0111110" enables indexes 1 to 5. A string shorter than seven
                        // throws IndexOutOfRangeException, which is recorded as this parameter's
                        // error; extra characters are ignored.
                        case NodeParameter.FileFetcher_ActivateDownload_Days:
                            if (newValue is string)
                            {
                                string workingDays = (string)newValue;
                                bool[] activateDownload_Days = new bool[7];
                                for (int i = 0; i < 7; i++)
                                {
                                    activateDownload_Days[i] = workingDays[i] == '1' ? true : false;
                                }

                                // Assigned only after all seven flags are decoded, so a string
                                // that throws leaves the fetcher's current days unchanged.
                                node._Comp_FTPAutoFileFetcher.ActivateDownload_Days = activateDownload_Days;
                            }

                            break;

                        // Both activation times need a boxed TimeSpan.
                        case NodeParameter.FileFetcher_ActivateDownload_TimeStart:
                            if (newValue is TimeSpan)
                            {
                                TimeSpan activateDownload_TimeStart = (TimeSpan)newValue;
                                node._Comp_FTPAutoFileFetcher.ActivateDownload_TimeStart = activateDownload_TimeStart;
                            }
                            break;

                        case NodeParameter.FileFetcher_ActivateDownload_TimeEnd:
                            if (newValue is TimeSpan)
                            {
                                TimeSpan activateDownload_TimeEnd = (TimeSpan)newValue;
                                node._Comp_FTPAutoFileFetcher.ActivateDownload_TimeEnd = activateDownload_TimeEnd;
                            }
                            break;


                    #endregion Download TimeRange (From-To & Days).
                        #endregion NodeFileFetcher

                        #region DataBase
                    #region GENERAL
                        // Needs a boxed double; an integer value is ignored.
                        case NodeParameter.DataCoordinator_DataMaxSizeInDatabase:
                            if (newValue is double)
                            {
                                double maxDataSize = (double)newValue;

                                node._Comp_DataCoordinator.MaxDataSizeInDatabase = maxDataSize;
                            }
                            break;

                        // Needs a boxed TimeSpan.
                        case NodeParameter.DataCoordinator_DataMaxTimeInDatabase:
                            if (newValue is TimeSpan)
                            {
                                TimeSpan maxDataTime = (TimeSpan)newValue;

                                node._Comp_DataCoordinator.MaxDataTimeInDatabase = maxDataTime;
                            }
                            break;

                        case NodeParameter.DataCoordinator_LimitDataSizeInDatabase:
                            if (newValue is bool)
                            {
                                bool limitDataSize = (bool)newValue;

                                node._Comp_DataCoordinator.LimitDataSizeInDatabase = limitDataSize;
                            }
                            break;

                        case NodeParameter.DataCoordinator_LimitDataTimeInDatabase:
                            if (newValue is bool)
                            {
                                bool limitDataTime = (bool)newValue;

                                node._Comp_DataCoordinator.LimitDataTimeInDatabase = limitDataTime;
                            }
                            break;

                    #endregion GENERAL
                        #endregion DataBase

                        #region

                        // The bool returned by SetConfiguration is stored as this parameter's
                        // value; the read-back at the end of the method calls SetParameter again
                        // for the same key.
                        case NodeParameter.Configuration_Alarms_AreAlarmsEnabled:
                            if (newValue is bool)
                            {
                                bool areAlarmsEnabled = (bool)newValue;

                                response.SetParameter(p, node.DAL.Configuration.SetConfiguration<bool>(ConfigParams.Detection_IsEnabled, areAlarmsEnabled));
                            }
                            break;

                        #endregion SCADA


                        // Every parameter without a case gets this error, including read-only ones
                        // such as Gen_Status. The read-back may still attach its current value.
                        default:
                            response.SetError(p, "Parameter cannot be changed");
                            break;
                    }

                    // Runs after each entry's switch rather than once per request, so
                    // SetDownloadTimeRange is called once per entry even when the request has no
                    // range keys. Each pass reads the range keys from the whole request, which is
                    // how the Start and End cases take effect; a key that is missing keeps the
                    // fetcher's current value.
                    object startDateObject;
                    DateTime startDateValue;
                    if (request.Parameters.TryGetValue(NodeParameter.FileFetcher_DownloadTimeRange_Start, out startDateObject))
                    {
                            // Unboxed without a check. A Start value that is not a DateTime throws
                            // on every pass, so each parameter in the request gets that cast error
                            // and the range is not applied.
                            startDateValue = (DateTime)startDateObject;
                    }
                    else
                    {
                            startDateValue = node._Comp_FTPAutoFileFetcher.DownloadTimeRange_Start;
                    }

                    object endDateObject;
                    DateTime endDateValue;
                    // Same lookup for End; the two ends fall back to the fetcher's values
                    // independently.
                    if (request.Parameters.TryGetValue(NodeParameter.FileFetcher_DownloadTimeRange_End, out endDateObject))
                    {
                            endDateValue = (DateTime)endDateObject;
                    }
                    else
                    {
                            endDateValue = node._Comp_FTPAutoFileFetcher.DownloadTimeRange_End;
                    }

                    // Called with both ends even if only one changed, so the fetcher always
                    // receives a complete pair.
                    node._Comp_FTPAutoFileFetcher.SetDownloadTimeRange(startDateValue, endDateValue);

                }
                catch (Exception ex)
                {
                    // Only the exception message is kept; changes already made earlier for the
                    // same entry stay in place.
                    response.SetError(p, ex.Message);
                }
            }

            // Put new values
            NodeGetParametersRequest reqGet = new NodeGetParametersRequest(Guid.Empty);

            // Re-reads every requested key, including the ones that failed, so the response
            // carries current values alongside the errors.
            foreach (NodeParameter param in request.Parameters.Keys)
            {
                reqGet.AddParameter(param);
            }

            // Reads from the same node, so the values reflect the sets above; keys GetParameters
            // cannot read get no value.
            NodeGetParametersResponse respGet = ParametersRequestHandler.GetParameters(reqGet, node);

            // Every value GetParameters produced is copied into the set response.
            foreach (KeyValuePair<NodeParameter, object> pair in respGet.Parameters)
            {
                response.SetParameter(pair.Key, pair.Value);
            }

            // Callers read both the errors and the echoed values from this one response.
            return response;
        }


        /// <summary>
        /// Fetches each requested real-time code from the node as a value-and-time object. Codes
        /// whose read throws are skipped silently, so the response holds only the successful ones,
        /// possibly none.
        /// </summary>
        public static NodeGetRealTimeParametersResponse GetRealTimeData(NodeGetRealTimeParametersRequest request, FENROBEXNode node)
        {
            NodeGetRealTimeParametersResponse response = new NodeGetRealTimeParametersResponse();

            foreach (RealTimeDataParameterCode p in request.Parameters)

                try
                {
                    // The try is the loop body, so one failing code does not stop the remaining
                    // ones.
                    ValueAndTimeObject deviceParameterValue = node.GetRealTimeData(p);

                    // The value is stored together with its timestamp, as returned by the node.
                    response.SetParameter(p, deviceParameterValue);

                }
                catch (Exception)
                {
                }

            return response;
        }
    }
}
