/*
 * Works out the time window and preset configuration for an investigation built from uploaded PQZ
 * files, then creates its data sources. BuildDataSource polls the server every two seconds for the
 * window's start and end, from configuration values or else from component events. It then pads
 * the window, may wait for the server to allow short summaries, and derives a sync interval from
 * the window length. TestandSetPresetConfiguration and UpdateInvestigationType each read up to ten
 * of the uploaded files, downloading them over FTP unless the upload is offline. The first reads
 * preset codes and sends them to the root server as initial configuration; the second sets the
 * cached flags that IsPureComponent and IsServerComponent return.
 */
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Preset;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Globals;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder.DataSourceBuilders
{
    /// <summary>
    /// Specialises the base builder's hooks for PQZ uploads. _isPureComponent here and
    /// _isServerComponent in the base class cache the file classification. Once a scan has set
    /// them, later calls return the cached values without reopening any file.
    /// </summary>
    public class PQZBuilder : PQZPQZipBuilder
    {
        /// <summary>
        /// Caps how many uploaded files the preset and classification scans open. With 25 valid
        /// files only the first 10 are read; with 3 files, all 3 are read.
        /// </summary>
        private const int MAX_NUMBER_OF_FILES_TO_SCAN = 10;
        /// <summary>
        /// Number of polls that must each see a non-server event before that event's times are
        /// taken as the window. The counter must exceed this value, so the times are taken on the
        /// 22nd such poll, at least about 44 seconds in at two seconds per poll.
        /// </summary>
        private const int NUMBER_OF_EVENTS_TO_SCAN_BEFORE_SKIP_TO_CREATIION = 20;
        /// <summary>
        /// Null until UpdateInvestigationType runs, then true only if the deciding chunk carried
        /// preset codes.
        /// </summary>
        private bool? _isPureComponent;

        public PQZBuilder(UploadFilesObject filesToUpload, CancellationToken cancellationToken)
            : base(filesToUpload, cancellationToken)
        {
        }
        /// <summary>
        /// Finds the investigation window in up to three stages under one shared timeout, then
        /// hands the padded window to CreateDataSource. Returns Cancelled or OperationalError with
        /// a null result when it is cancelled, when the base reports an error, when no window is
        /// found, or when data source creation throws.
        /// </summary>
        protected override FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> BuildDataSource(ConfigurationParameterAndValueContainer presetConfigurations)
        {
            // Record times start at MinValue and stream times at MaxValue, so the polling loop can
            // tell whether each value is still unset. The end values start at the opposite
            // extremes.
            PQZDateTime startTimeOfRecords = PQZDateTime.MinValue;
            PQZDateTime endTimeOfRecords = PQZDateTime.MaxValue;
            PQZDateTime startTimeOfStreams = PQZDateTime.MaxValue;
            PQZDateTime endTimeInStreams = PQZDateTime.MinValue;

            int numberOfEvents = 0;
            // One stopwatch serves both waiting loops, so
            // TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING bounds their combined time, not each loop
            // on its own.
            Stopwatch stopWatchForTimeout = new Stopwatch();
            stopWatchForTimeout.Start();
            // Keeps polling while both start times still hold their sentinels, time remains and
            // uploading has not finished. It exits as soon as either start time is set, whether
            // from configuration or from events.
            while ((startTimeOfRecords == PQZDateTime.MinValue) && (startTimeOfStreams == PQZDateTime.MaxValue) && (stopWatchForTimeout.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING) && (!(UploadingFilesIsFinished)))
            {
                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
                }
                if (InErrorState)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.OperationalError);
                }
                // The pause comes before each request, so the first query goes out two seconds
                // after the loop starts.
                Thread.Sleep(2000);
                // The four window parameters, the A and B start and end values, are requested
                // together in one configuration record.
                ConfigurationParameterBase startTimeOfRecordsParameter =
                    StandardConfigurationMapping.Instance.GetParameterBase(
                        StandardConfigurationEnum.InvestigationModuleStartA);
                ConfigurationParameterBase endTimeOfRecordsParameter =
                    StandardConfigurationMapping.Instance.GetParameterBase(
                        StandardConfigurationEnum.InvestigationModuleEndA);
                ConfigurationParameterBase startTimeOfStreamsParameter =
                    StandardConfigurationMapping.Instance.GetParameterBase(
                        StandardConfigurationEnum.InvestigationModuleStartB);
                ConfigurationParameterBase endTimeOfStreamsParameter =
                    StandardConfigurationMapping.Instance.GetParameterBase(
                        StandardConfigurationEnum.InvestigationModuleEndB);

                List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>() {
                    startTimeOfRecordsParameter,
                    endTimeOfRecordsParameter,
                    startTimeOfStreamsParameter,
                    endTimeOfStreamsParameter};
                // _componentID must have a value here, or reading .Value throws.
                GetInstantConfigurationRecord investigationConfigurationsRecord =
                    new GetInstantConfigurationRecord(this._componentID.Value, parameters);
                Guid? componentId = this._componentID;

                // Asks for this component's events across the full time range, for use as a
                // fallback when the configured window is unset.
                GetEventsRecord eventsRecord =
                    new GetEventsRecord(componentId, PQZDateTime.MinValue.TicksTelroLor,
                        PQZDateTime.MaxValue.TicksTelroLor,
                        100000);
                FENROBEXRequest request =
                    new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                // The order of these two records matters. The response is read by position: the
                // first record is the configuration and index 1 holds the events.
                request.AddRecord(investigationConfigurationsRecord);
                request.AddRecord(eventsRecord);

                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
                }

                // The call returns before the next step runs. A non-OK status changes no values,
                // so the loop simply polls again.
                FENROBEXResultStatusPair<FENROBEXResponse> result =
                    this._investigationService.GetCommunicationService()
                        .Request(request, this._server.URL);

                if (result.ResponseStatus == PQZStatus.OK)
                {
                    // The "as" cast leaves all four times untouched when the first record is not a
                    // configuration record.
                    InstantConfigurationRecord record = result.Response.GetRecords().First() as InstantConfigurationRecord;
                    if (record != null)
                    {
                        startTimeOfRecords =
                            record.Configuration.GetConfigurationValue<PQZDateTime>(
                                StandardConfigurationEnum.
                                    InvestigationModuleStartA);
                        endTimeOfRecords =
                            record.Configuration.GetConfigurationValue<PQZDateTime>(
                                StandardConfigurationEnum.
                                    InvestigationModuleEndA);
                        startTimeOfStreams =
                            record.Configuration.GetConfigurationValue<PQZDateTime>(
                                StandardConfigurationEnum.
                                    InvestigationModuleStartB);
                        endTimeInStreams =
                            record.Configuration.GetConfigurationValue<PQZDateTime>(
                                StandardConfigurationEnum.
                                    InvestigationModuleEndB);
                    }

                    // Events are used only while the configuration has supplied neither start
                    // time.
                    if ((startTimeOfRecords == PQZDateTime.MinValue) && (startTimeOfStreams == PQZDateTime.MaxValue))
                    {
                        EventsRecord events = result.Response.GetRecords()[1] as EventsRecord;
                        bool isFoundEventFromRelavantType = false;
                        // Only the first event not generated by the server is examined, because
                        // both branches break. numberOfEvents therefore counts polls that saw such
                        // an event, not the events themselves.
                        foreach (EventBase eventItem in events.GetEventsContainer())
                        {
                            if (eventItem.GeneratedBy != "PQServer")
                            {
                                // With the threshold of 20, polls 1 to 21 only raise the counter
                                // to 21. On poll 22, 21 > 20, so that event seeds all four times.
                                if (numberOfEvents > NUMBER_OF_EVENTS_TO_SCAN_BEFORE_SKIP_TO_CREATIION)
                                {
                                    startTimeOfRecords = eventItem.StartTime;
                                    startTimeOfStreams = eventItem.StartTime;
                                    endTimeOfRecords = eventItem.EndTime;
                                    endTimeInStreams = eventItem.EndTime;
                                    isFoundEventFromRelavantType = true;
                                    break;
                                }
                                numberOfEvents++;
                                break;
                            }
                        }
                        if (isFoundEventFromRelavantType)
                        {
                            // Widens the seeded window to cover every non-server event in the
                            // response. For example, events at 10:00–10:05 and 09:50–09:55 give a
                            // start of 09:50 and an end of 10:05.
                            foreach (EventBase eventItem in events.GetEventsContainer())
                            {
                                if (eventItem.GeneratedBy != "PQServer")
                                {
                                    if (startTimeOfRecords > eventItem.StartTime)
                                    {
                                        startTimeOfRecords = eventItem.StartTime;
                                        startTimeOfStreams = eventItem.StartTime;
                                    }
                                    if (endTimeOfRecords < eventItem.EndTime)
                                    {
                                        endTimeOfRecords = eventItem.EndTime;
                                        endTimeInStreams = eventItem.EndTime;
                                    }
                                }
                            }
                        }
                    }
                }

                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
                }
            }

            PQZDateTime startTime;
            PQZDateTime endTime;

            // The records window takes priority. The streams window is used only when the records
            // start is still unset.
            if (startTimeOfRecords != PQZDateTime.MinValue)
            {
                startTime = startTimeOfRecords;
                endTime = endTimeOfRecords;
            }
            else if (startTimeOfStreams != PQZDateTime.MaxValue)
            {
                startTime = startTimeOfStreams;
                endTime = endTimeInStreams;
            }
            else
            {
                // Reached when polling ended on timeout or on upload completion without either
                // start time being set.
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.OperationalError);
            }

            //Add margins
            PQZDateTime newstartTime;
            PQZDateTime newendTime;
            // AddMargins receives the chosen window and returns the padded window in newstartTime
            // and newendTime. Every later step uses the padded values.
            AddMargins(ref startTime, ref endTime, out newstartTime, out newendTime);

            // The extra wait happens only when startTime equals MaxValue and
            // DoNeedToWaitForSummaryData agrees for the padded window.
            if (startTime == PQZDateTime.MaxValue && DoNeedToWaitForSummaryData(newstartTime, newendTime))
            {
                bool gotSummaryValues = false;
                // Polls the AllowShortSummary flag until it reads true. Because the stopwatch is
                // shared, this loop may get few or no iterations if the first loop used most of
                // the timeout. After a timeout it falls through and builds anyway.
                while (!(gotSummaryValues) && (stopWatchForTimeout.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING))
                {
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
                    }
                    if (InErrorState)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.OperationalError);
                    }
                    Thread.Sleep(2000);
                    ConfigurationParameterBase compilanceStatus =
                        StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.AllowShortSummary);


                    List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>() {
                    compilanceStatus};
                    GetInstantConfigurationRecord investigationConfigurationsRecord =
                        new GetInstantConfigurationRecord(this._componentID.Value, parameters);
                    FENROBEXRequest request =
                        new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                    request.AddRecord(investigationConfigurationsRecord);

                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
                    }

                    FENROBEXResultStatusPair<FENROBEXResponse> result =
                        this._investigationService.GetCommunicationService()
                            .Request(request, this._server.URL);

                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        InstantConfigurationRecord record = result.Response.GetRecords().First() as InstantConfigurationRecord;
                        if (record != null)
                        {
                            gotSummaryValues = record.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.AllowShortSummary);
                        }
                    }
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
                    }
                }
            }

            // Starts as Empty, but every path below either replaces it or returns early.
            FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> investigationDataSource =
                FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>.Empty;

            try
            {
                int numOfPoint = Globals.GetWishedNumOfPoints(null);
                PQZTimeSpan timeSpan = newendTime - newstartTime;
                // The interval is the padded window's length in seconds divided by the wanted
                // point count. For example, a 3600-second window with 1200 points gives a 3-second
                // interval.
                SyncInterval syncInterval = new SyncInterval(timeSpan.TotalSeconds / numOfPoint);
                investigationDataSource = CreateDataSource(syncInterval, newstartTime, newendTime, presetConfigurations);
            }
            catch (System.Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.OperationalError);
            }

            // A cancellation that arrives while CreateDataSource runs discards the result it
            // built.
            if (CancellationToken.IsCancellationRequested)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancelled);
            }

            return investigationDataSource;
        }

        /// <summary>
        /// Always true, so the base class runs the preset check for every PQZ upload.
        /// </summary>
        protected override bool NeedCheckForAPreset()
        {
            return true;
        }

        /// <summary>
        /// Classifies lazily. The first call reads files through UpdateInvestigationType, which
        /// sets both cached flags, so a later IsServerComponent call does not read the files again.
        /// </summary>
        protected override bool IsPureComponent()
        {
            if (_isPureComponent != null)
            {
                return _isPureComponent.Value;
            }
            // If there are no valid files, UpdateInvestigationType never sets the flag, and .Value
            // then throws.
            UpdateInvestigationType();
            return _isPureComponent.Value;
        }

        /// <summary>
        /// Same lazy pattern as IsPureComponent, sharing the same scan.
        /// </summary>
        protected override bool IsServerComponent()
        {
            if (_isServerComponent != null)
            {
                return _isServerComponent.Value;
            }
            UpdateInvestigationType();
            return _isServerComponent.Value;
        }

        /// <summary>
        /// Finds preset configuration in the uploaded files and sends it to the root server as the
        /// component's initial configuration. Returns OK when there is nothing to apply or when it
        /// was applied. Returns Cancelled when the preset dialog returns a status other than OK.
        /// </summary>
        protected override async Task<PQZStatus> TestandSetPresetConfiguration()
        {
            bool isContainSummaries;
            ConfigurationParameterAndValueContainer presetConfigurations = null;
            string filePath = string.Empty;
            DirectoryInfo tempFolderForDownload = null;

            List<string> filesPaths = _filesToUpload.ValidFiles.ToList();
            // Takes the smaller of the file count and MAX_NUMBER_OF_FILES_TO_SCAN.
            int numberOfFilesToScan = filesPaths.Count < MAX_NUMBER_OF_FILES_TO_SCAN ? filesPaths.Count : MAX_NUMBER_OF_FILES_TO_SCAN;
            int currentFile = 0;
            bool isPQZRecordFound = false;
            bool isPresetNeeded = false;
            // Stops at the first file that contains a PQZ record, even if that record has no
            // preset codes. Files without one are skipped in order.
            while (currentFile < numberOfFilesToScan && !isPQZRecordFound)
            {
                filePath = filesPaths[currentFile];
                currentFile++;

                // For any upload method except Offline, the listed path is on the FTP server, so
                // the file is first downloaded to a local folder.
                if (_filesToUpload.UploadMethod != UploadMethodType.Offline)
                {
                    // Each scanned file gets its own uniquely named Temp_ folder under the client
                    // path.
                    string workingFolderPath = Path.Combine(Globals.FENROBEXClientPath, "Temp_" + Guid.NewGuid().ToString());
                    tempFolderForDownload =
                        new DirectoryInfo(workingFolderPath);
                    tempFolderForDownload.Create();

                    string folderInFtp = _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(StandardConfigurationEnum.UploadServerUploadFolder);
                    string ftpIP = _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(StandardConfigurationEnum.UploadServer);
                    string ftpPort = _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(StandardConfigurationEnum.UploadServerPort);
                    // The remote path is the FTP prefix, the configured upload folder and the
                    // listed file path joined as plain strings.
                    string ftpPath = ComponentBasedFileBuilder.FTP_PREFIX + folderInFtp + filePath;
                    bool activeFtpFetch =
                        _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(
                            StandardConfigurationEnum.
                                UploadingMethodType).Equals(FetchTypeEnum.ActiveFetch.ToString());

                    // After the download, the first file found in the temp folder becomes the
                    // local path. If the folder is empty, First throws and the exception leaves
                    // this method.
                    FTPClient.Download(string.Empty, string.Empty, ftpPath, true, workingFolderPath, !activeFtpFetch, false);

                    filePath =
                        tempFolderForDownload.EnumerateFiles().First().FullName;
                }

                // Each call replaces presetConfigurations, so only the last scanned file's presets
                // are kept.
                presetConfigurations = GetPresetConfigurationFromDpropedFiles(filePath, out isContainSummaries, out isPresetNeeded, out isPQZRecordFound);
            }

            PQZStatus batchResult = PQZStatus.OK;

            // Only the folder held in tempFolderForDownload, the one from the last download, is
            // removed, and only for the Online method.
            if (_filesToUpload.UploadMethod == UploadMethodType.Online &&
                tempFolderForDownload != null && tempFolderForDownload.Exists)
            {
                tempFolderForDownload.Delete(true);
            }

            // No presets found means nothing is sent and the result is still OK.
            if (presetConfigurations == null || presetConfigurations.Count == 0)
            {
                return batchResult;
            }

            bool isShowPresetConfigurationAfterUpload;
            // A missing ShowPresetConfigurationAfterUpload value counts as false, so the presets
            // are applied without showing the dialog.
            if (!presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.ShowPresetConfigurationAfterUpload,
                    out isShowPresetConfigurationAfterUpload))
            {
                isShowPresetConfigurationAfterUpload = false;
            }

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> configurationResult =
                new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(
                    presetConfigurations,
                    PQZStatus.OK);

            if (isShowPresetConfigurationAfterUpload)
            {
                // The dialog is given the presets and isPresetNeeded. Its returned status decides
                // whether the presets are sent.
                configurationResult =
                    _investigationDialogController.
                        DisplayPresetConfigurationWindowCommand.
                        Invoke(presetConfigurations, false,
                            isPresetNeeded,
                            SupportedFileFormatType.PQZIP);
            }
            if (configurationResult.ResponseStatus == PQZStatus.OK)
            {
                // Add Preset Configurations GetConfigurationResponse as an initial configuration
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), _server.RootServer.SessionID);
                // The presets are keyed at MinValue, and the record spans MinValue to MaxValue, so
                // they act as the configuration for the whole time range.
                Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> timeToConfigurationContainerDictionary = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
                timeToConfigurationContainerDictionary.Add(PQZDateTime.MinValue, presetConfigurations);
                BaseConfigurationRecord record =
                    new BaseConfigurationRecord(this._componentID.Value, PQZDateTime.MinValue, PQZDateTime.MaxValue, timeToConfigurationContainerDictionary);
                request.AddRecord(record);
                // Sent to the root server's URL under the root session. The response is not
                // inspected.
                this._investigationService.GetCommunicationService().Request(request,
                    _server.RootServer.URL);
            }
            else
            {
                // A status other than OK from the dialog cancels the preset step.
                batchResult = PQZStatus.Cancelled;
            }

            return batchResult;
        }

        /// <summary>
        /// Reads one file's records and merges preset configurations from its first PQZ chunk and
        /// from any instant configuration records. The three out flags tell the caller whether a
        /// PQZ record was seen, whether it carried preset codes, and whether summaries exist.
        /// </summary>
        private ConfigurationParameterAndValueContainer GetPresetConfigurationFromDpropedFiles(string filePath, out bool isContainSummaries, out bool isPresetNeeded, out bool isPQZRecordFound)
        {
            ConfigurationParameterAndValueContainer presetConfigurations = new ConfigurationParameterAndValueContainer();
            isContainSummaries = false;
            isPresetNeeded = false;
            isPQZRecordFound = false;
            bool isInstatntPreset = false;

            // May be null if the mapping file could not be read; it is passed to the reader as is.
            ProtocolMapping mapping =
                ReadCodesToParametersNamesMapping();
            try
            {
                using (FileStream inputStream =
                    new FileStream(filePath,
                        FileMode.Open,
                        FileAccess.Read))
                {
                    using (PQZBinaryReader reader =
                        new PQZBinaryReader(inputStream, mapping, false, false, true))
                    {
                        FENROBEXRecordBase record;
                        ReadRecordStatus status = reader.GetNextRecord(out record);
                        // Reading stops at a FileSignature status, or once both a PQZ record and
                        // an instant configuration have been seen.
                        while (status.Status != RecordCode.FileSignature && (!(isPQZRecordFound) || !(isInstatntPreset)))
                        {
                            // PQZFileRecord and BasePQZRecord are handled the same way. Either one
                            // marks the PQZ record as found, even when it carries no preset codes.
                            PQZFileRecord pqzRecord = record as PQZFileRecord;
                            if (pqzRecord != null)
                            {
                                isPQZRecordFound = true;
                                // Only the first chunk is inspected. An empty chunk list makes
                                // First throw, which the catch below logs.
                                ChunkData chunk =
                                    pqzRecord.Chunks.First();
                                if (chunk.PresetCodes !=
                                    null)
                                {
                                    isPresetNeeded = true;
                                    // The preset factory receives only the channel indexes
                                    // (Item1), not the parameter ids paired with them.
                                    List<Tuple<uint, Guid>> indexAndParameterBaseIdPairs =
                                        chunk.ChannelFormatedDataContainer
                                            .GetChannelIndexes();
                                    List<uint> idxList = new List<uint>();
                                    indexAndParameterBaseIdPairs.ForEach(p => idxList.Add(item: p.Item1));
                                    presetConfigurations
                                        .AddRange(PresetConfigurationsFactory.GetPresetConfigurations(
                                            chunk.PresetCodes, idxList));
                                    // When several matching records carry presets, the summary
                                    // flag of the last one wins.
                                    isContainSummaries = chunk.IsSummaryExistsInFile;
                                }
                            }
                            BasePQZRecord basePQZRecord =
                                record as BasePQZRecord;
                            if (basePQZRecord != null)
                            {
                                isPQZRecordFound = true;
                                ChunkData chunk =
                                    basePQZRecord.Chunks.First();
                                if (chunk.PresetCodes !=
                                    null)
                                {
                                    isPresetNeeded = true;

                                    List<Tuple<uint, Guid>> indexAndParameterBaseIdPairs =
                                        chunk.ChannelFormatedDataContainer
                                            .GetChannelIndexes();
                                    List<uint> idxList = new List<uint>();
                                    indexAndParameterBaseIdPairs.ForEach(p => idxList.Add(item: p.Item1));
                                    presetConfigurations
                                        .AddRange(PresetConfigurationsFactory.GetPresetConfigurations(
                                            chunk.PresetCodes, idxList));
                                    isContainSummaries = chunk.IsSummaryExistsInFile;
                                }
                            }
                            // Instant configuration values are merged into the same container as
                            // the chunk presets.
                            InstantConfigurationRecord instantConfigurationRecord = record as InstantConfigurationRecord;
                            if (instantConfigurationRecord != null)
                            {
                                isInstatntPreset = true;
                                presetConfigurations.AddRange(instantConfigurationRecord.Configuration);
                            }
                            status = reader.GetNextRecord(out record);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are only logged. The presets and flags gathered before the failure are
                // still returned.
                UILoggerUtils.LogException(ex);
            }
            return presetConfigurations;
        }

        /// <summary>
        /// Sets _isPureComponent and _isServerComponent from the first scanned file that contains a
        /// PQZ record. A first chunk with preset codes makes the component pure. A first chunk
        /// generated by the server that holds summaries makes it a server component and stores the
        /// chunk's time range. Without any PQZ record, a configuration record's IsServerComponent
        /// value is used instead.
        /// </summary>
        private void UpdateInvestigationType()
        {
            int currentFile = 0;
            List<string> filesPaths = _filesToUpload.ValidFiles.ToList();
            int numberOfFilesToScan = filesPaths.Count < MAX_NUMBER_OF_FILES_TO_SCAN ? filesPaths.Count : MAX_NUMBER_OF_FILES_TO_SCAN;
            bool isPQZRecordFound = false;
            BaseConfigurationRecord configurationRecord = null;

            while (currentFile < numberOfFilesToScan && !isPQZRecordFound)
            {
                // Resetting here turns the null caches into false, so a scan that finds nothing
                // decisive still leaves definite values.
                _isPureComponent = false;
                _isServerComponent = false;
                string filePath = filesPaths[currentFile];
                currentFile++;

                ProtocolMapping mapping =
                    ReadCodesToParametersNamesMapping();

                // Downloads non-offline files the same way the preset scan does, into a new Temp_
                // folder per file.
                if (_filesToUpload.UploadMethod != UploadMethodType.Offline)
                {
                    string workingFolderPath = Path.Combine(Globals.FENROBEXClientPath, "Temp_" + Guid.NewGuid().ToString());
                    DirectoryInfo tempDirectory =
                        new DirectoryInfo(workingFolderPath);
                    tempDirectory.Create();

                    string folderInFtp = _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(StandardConfigurationEnum.UploadServerUploadFolder);
                    string ftpIP = _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(StandardConfigurationEnum.UploadServer);
                    string ftpPort = _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(StandardConfigurationEnum.UploadServerPort);
                    bool activeFtpFetch =
                            _filesToUpload.FTPConfigurations.GetConfigurationValue<String>(
                            StandardConfigurationEnum.
                                UploadingMethodType).Equals(FetchTypeEnum.ActiveFetch.ToString());

                    string ftpPath = ComponentBasedFileBuilder.FTP_PREFIX + folderInFtp + filePath;

                    FTPClient.Download(string.Empty, string.Empty, ftpPath, true, workingFolderPath, !activeFtpFetch, false);

                    filePath =
                        tempDirectory.EnumerateFiles().First().FullName;
                }
                try
                {
                    using (FileStream inputStream =
                        new FileStream(filePath,
                            FileMode.Open,
                            FileAccess.Read))
                    {
                        using (PQZBinaryReader reader =
                            new PQZBinaryReader(inputStream, mapping, false, false, true))
                        {
                            FENROBEXRecordBase record;
                            ReadRecordStatus status = reader.GetNextRecord(out record);
                            // Reads until a FileSignature status, or until the first PQZ record's
                            // break ends the loop.
                            while (status.Status != RecordCode.FileSignature)
                            {
                                PQZFileRecord pqzRecord = record as PQZFileRecord;
                                if (pqzRecord != null)
                                {
                                    isPQZRecordFound = true;
                                    ChunkData chunk =
                                        pqzRecord.Chunks.First();
                                    if (chunk.PresetCodes !=
                                        null)
                                    {
                                        // Preset codes decide the result at once; the
                                        // server-component flag stays false.
                                        _isPureComponent = true;
                                        break;
                                    }
                                    else
                                    {
                                        // Both conditions are needed. _chunkStartTime and
                                        // _chunkEndTime are set only in that case.
                                        if (chunk.IsGeneratedByServer && chunk.IsSummaryExistsInFile)
                                        {
                                            _isServerComponent = true;
                                            _chunkStartTime = chunk.StartTime;
                                            _chunkEndTime = chunk.EndTime;
                                        }
                                        break;
                                    }
                                }
                                BasePQZRecord basePQZRecord =
                                    record as BasePQZRecord;
                                if (basePQZRecord != null)
                                {
                                    isPQZRecordFound = true;
                                    ChunkData chunk =
                                        basePQZRecord.Chunks.First();
                                    if (chunk.PresetCodes !=
                                        null)
                                    {
                                        // Same rule as for PQZFileRecord above.
                                        _isPureComponent = true;
                                        break;
                                    }
                                    else
                                    {
                                        if (chunk.IsGeneratedByServer && chunk.IsSummaryExistsInFile)
                                        {
                                            _isServerComponent = true;
                                            _chunkStartTime = chunk.StartTime;
                                            _chunkEndTime = chunk.EndTime;
                                        }
                                        break;
                                    }
                                }
                                // Configuration records read before any PQZ record are remembered;
                                // the last one seen is kept.
                                if (record is BaseConfigurationRecord)
                                {
                                    configurationRecord = (record as BaseConfigurationRecord);
                                }

                                status = reader.GetNextRecord(out record);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
            // Fallback used only when no scanned file had a PQZ record.
            if (!isPQZRecordFound  &&  configurationRecord != null)
            {
                bool value = false;
                // Reads the first entry of the record's time-to-configuration map. A missing
                // IsServerComponent value counts as false.
                if (!configurationRecord.TimeToConfigurationContainerDictionary.First().Value.TryGetConfigurationValue(
                   StandardConfigurationEnum.IsServerComponent,
                   out value))
                {
                    value = false;
                }
                _isServerComponent = value;
            }
        }
      
        /// <summary>
        /// Loads the protocol mapping from the first file in the mapping folder. Returns null if
        /// the folder is missing or empty, or if parsing fails, because the exception is swallowed.
        /// </summary>
        private static ProtocolMapping ReadCodesToParametersNamesMapping()
        {
            ProtocolMapping mapping = null;
            string workingDir =
                FENROBEXClientGlobals.ProtocolMappingPath;
            try
            {
                using (FileStream fileStream = new FileStream(Directory.GetFiles(workingDir).First(), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    mapping = PQZxmlReader.BuildProtocolMapping(fileStream);
                }
            }
            catch
            {
                //Do nothing
            }
            return mapping;
        }
    }

}
