using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.DataFetcher;
using FENROBEX.Data.DataFetcher.Utilities;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using TelroLor;
using File = System.IO.File;

namespace FENROBEX.Server.Managers.FileFetcher
{
    /// <summary>
    /// When a component's file fetcher may scan and download: state, enable flag and download
    /// schedule of the component.
    /// </summary>
    public sealed partial class FENROBEXFileFetcherManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>How long a removal of the stored file lists waits for a running scan or download to end.</summary>
        private readonly TimeSpan MAX_WAIT_FOR_FETCH_TO_STOP = TimeSpan.FromSeconds(30);

        /// <summary>
        /// A started, non-investigation component whose file fetcher is enabled and not already
        /// scanning.
        /// </summary>
        private bool IsComponentNeedToScan(FENROBEXPhysicalComponent comp)
        {
            if (comp.CompStatus != ComponentStatus.Started)
            {
                return false;
            }
            if (comp.IsInvestigation)
            {
                return false;
            }
            if (comp.IsComponentScanning)
            {
                return false;
            }
            if (comp.FileFetcherStatus == FileFetcherStatusEnum.Disable)
            {
                return false;
            }
            return IsFileFetcherEnabled(comp);
        }

        /// <summary>
        /// Same conditions as the periodic scan; on true the component is marked as scanning, and
        /// TryToForceScan clears the mark when it is done.
        /// </summary>
        private bool IsComponentCanForceScan(FENROBEXPhysicalComponent comp)
        {
            if (!IsComponentNeedToScan(comp))
            {
                return false;
            }
            comp.IsComponentScanning = true;
            return true;
        }

        /// <summary>
        /// A started component whose file fetcher is enabled, not downloading already and has
        /// entries marked SELECTED; those entries are returned for DownloadFiles.
        /// </summary>
        private bool IsComponentNeedToDownload(FENROBEXPhysicalComponent comp, out List<StatusItem> downloadingRequired)
        {
            downloadingRequired = null;
            if (comp.CompStatus != ComponentStatus.Started)
            {
                return false;
            }
            if (comp.IsComponentDownloading)
            {
                return false;
            }
            if (comp.FileFetcherStatus == FileFetcherStatusEnum.Disable)
            {
                return false;
            }
            if (!IsFileFetcherEnabled(comp))
            {
                return false;
            }

            downloadingRequired = comp.GetItemsWithSpecificStatus(FileItemStatus.SELECTED.ToString(), _FileParam);
            return downloadingRequired != null && downloadingRequired.Count > 0;
        }

        /// <summary>
        /// True when the download schedule is off (ENABLE_DOWNLOAD_SCHEDULE), or when the current
        /// UTC day is one of the schedule's days and the time of day lies in its window; a window
        /// whose end is before its start runs past midnight (22:00-06:00). A schedule that cannot
        /// be read does not hold the fetcher back.
        /// </summary>
        private bool IsComponentInScheduleTime(FENROBEXPhysicalComponent comp)
        {
            bool isScheduleEnabled;
            if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.ENABLE_DOWNLOAD_SCHEDULE, out isScheduleEnabled) || !isScheduleEnabled)
            {
                return true;
            }

            string scheduleXml;
            if (!comp.TryGetLastConfiguration<string>(StandardConfigurationEnum.DOWNLOAD_SCHEDULE, out scheduleXml) || string.IsNullOrEmpty(scheduleXml))
            {
                return true;
            }

            DataFetcherSchdeule schedule;
            try
            {
                schedule = DataFetcherSchdeuleXMLUtility.XMLToDataFetcherSchdeule(scheduleXml);
            }
            catch (Exception ex)
            {
                WriteMessageLog($"File fetcher: unreadable download schedule of {comp.CompGuid}: {ex.Message}", EventLogEntryType.Warning);
                return true;
            }
            if (schedule == null)
            {
                return true;
            }

            DateTime now = DateTime.UtcNow;
            if (!schedule.DownloadDays.Contains(now.DayOfWeek))
            {
                return false;
            }

            TimeSpan timeOfDay = now.TimeOfDay;
            if (schedule.StartTime <= schedule.EndTime)
            {
                return schedule.StartTime <= timeOfDay && timeOfDay <= schedule.EndTime;
            }
            return schedule.StartTime <= timeOfDay || timeOfDay <= schedule.EndTime;
        }

        /// <summary>
        /// The transport the component's files are fetched with: the CR45xx6x fetch type, or the
        /// CR411x5x one when that is not set (the same order ValidateConnection uses for files).
        /// </summary>
        private FetchTypeEnum GetComponentScanningType(FENROBEXPhysicalComponent comp)
        {
            string fetchTypeString;
            if (!comp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR45xx6x, out fetchTypeString))
            {
                comp.TryGetLastConfiguration(StandardConfigurationEnum.DataFetchTypeCR411x5x, out fetchTypeString);
            }

            FetchTypeEnum fetchType;
            if (!Enum.TryParse(fetchTypeString, out fetchType))
            {
                throw new Exception($"Not valid fetch type : {fetchTypeString}");
            }
            return fetchType;
        }

        /// <summary>
        /// Deletes the files of earlier fetches (written before the last download ended) from the
        /// component's incoming folder, for a component whose files nobody takes over.
        /// </summary>
        private void DeleteOldFiles(FENROBEXPhysicalComponent comp)
        {
            string incomingFolderPath = SolsaVelsManager.Instance.GetIncomingFolderPath(comp);
            if (string.IsNullOrEmpty(incomingFolderPath) || !Directory.Exists(incomingFolderPath))
            {
                return;
            }

            DateTime lastDownloadingTime = comp.LastDownloadingTime.DateTimeUTC;
            foreach (string filePath in Directory.GetFiles(incomingFolderPath))
            {
                try
                {
                    if (File.GetLastWriteTimeUtc(filePath) < lastDownloadingTime)
                    {
                        File.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    WriteMessageLog($"File fetcher: failed to delete old file {filePath} of {comp.CompGuid}: {ex.Message}", EventLogEntryType.Warning);
                }
            }
        }

        /// <summary>
        /// The stored directory and file lists may be cleared once the component neither scans nor
        /// downloads. A running download is stopped by clearing the download flag (DownloadFiles
        /// reads it before every file); Item2 tells the caller to set the flag back.
        /// </summary>
        private async Task<Tuple<bool, bool>> IsFilesAndFoldersCanBeRemoved(FENROBEXPhysicalComponent comp)
        {
            bool isDownloadFlagCleared = false;
            if (comp.IsComponentDownloading && IsFileFetcherEnabled(comp))
            {
                SetDownloadFlagConfiguration(comp, false);
                isDownloadFlagCleared = true;
            }

            Stopwatch waitTime = Stopwatch.StartNew();
            while ((comp.IsComponentScanning || comp.IsComponentDownloading) && waitTime.Elapsed < MAX_WAIT_FOR_FETCH_TO_STOP)
            {
                await Task.Delay(500);
            }

            bool isIdle = !comp.IsComponentScanning && !comp.IsComponentDownloading;
            return new Tuple<bool, bool>(isIdle, isDownloadFlagCleared);
        }

        private void SetDownloadFlagConfiguration(FENROBEXPhysicalComponent comp, bool isEnabled)
        {
            comp.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.FILE_FETCHER_ENABLED, new FENROBEXValue<bool>(isEnabled, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor);
        }

        private static bool IsFileFetcherEnabled(FENROBEXPhysicalComponent comp)
        {
            bool isEnabled;
            return comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.FILE_FETCHER_ENABLED, out isEnabled) && isEnabled;
        }
    }
}
