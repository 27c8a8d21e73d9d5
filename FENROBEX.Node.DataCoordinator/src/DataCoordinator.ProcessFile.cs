/*
 * Takes the next PQZIP file waiting in the input directory, reads it in batches of up to 100
 * records, computes first-stage summaries for each PQ binary record through the math processor,
 * and writes both the raw data and the summaries to the database. Before touching any file it
 * checks the database connection, free disk space, the configured size and time limits, and
 * whether the bad-files directory is full, and it stops early when any of these fails. Each file's
 * outcome is recorded through _DAL.PQZipFiles. A failed file is either retried, with a per-file
 * attempt count kept in _PQZIPParsingAttempts, or moved to the bad-files directory. After most
 * outcomes the method calls Run with ProcessFile so work continues with the next file, and on
 * success it also requests summary calculation and stores timing figures in _Performance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.DAL;
using FENROBEX.Node.MathTools;
using FENROBEX.PQZIP;
using FENROBEX.PQZIP.Exceptions;
using FENROBEX.PQZIP.Records;
using DataRecord = FENROBEX.PQZIP.Records.DataRecord;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Node.DataCoordinator;
using FENROBEX.Server.Common.Node.PQZIP;
using FENROBEX.Server.Common.Threading;
using InsertDataArgs = FENROBEX.Node.DAL.InsertDataArgs;

namespace FENROBEX.Node.DataCoordinator {
    public partial class DataCoordinator : BackgroundServiceHandler {
        /// <summary>
        /// Handles at most one file per call. Moving on to the next file depends on the
        /// Run(ProcessFile) calls made near each exit point, not on a loop here.
        /// </summary>
        private void DoProcessFile() {
            // The three stopwatches are started and stopped around each batch and never reset.
            // Their Elapsed values therefore add up parsing, math and database time over the whole
            // file, and they feed the performance record at the end.
            Stopwatch parsingStopwatch = new Stopwatch();
            Stopwatch mpStopwatch = new Stopwatch();
            Stopwatch databaseStopwatch = new Stopwatch();
            // Filled only on the success path, after every batch of the file has been inserted.
            SingleFileProcessingPerformance singleFileFailurePerformance = new SingleFileProcessingPerformance();

            // These lists collect each new Summary2 and Summary3 bin met while processing. A bin
            // is added only when the per-batch dictionaries below first see it, so the same bin
            // can be appended again in a later batch.
            List<SummaryBin> summary1Bins = new List<SummaryBin>();
            List<SummaryBin> summary2Bins = new List<SummaryBin>();

            try {
                // Without a database connection nothing is read or moved. The file stays in the
                // input directory and no further ProcessFile run is requested here.
                if (!_DAL.CheckDatabaseConnection()) {
                    _Logger.Report(LogType.Warning, "DAL is not online. Files will not be processed", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                    return;
                }
                // Only NoProblemo goes on to file processing. NotEnoughDiskSpace records the error
                // and leaves the switch, which ends the call.
                switch (_DAL.CheckCanInsert()) {
                    case CanInsertStatus.NotEnoughDiskSpace:
                        _Logger.Report(LogType.Debug, "Not enough disk space on SQL machine", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                        _LastError = LastError.NotEnoughDatabseFreeDiskSpace;
                        break;

                    default:
                        throw new NotSupportedException("Cant insert status not supported");

                    case CanInsertStatus.NoProblemo:
                        if (LimitDataSizeInDatabase) {
                            // When stored data exceeds the configured maximum, truncation is
                            // requested and this pass returns without taking a file. Parsing
                            // resumes on a later pass.
                            if (_DAL.DataSizeInDatabase > MaxDataSizeInDatabase) {
                                Run(DataCoordinatorOperation.TruncateData);

                                _Logger.Report(LogType.Debug, "Can't parse file as database is full (Size)", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                _LastError = LastError.Databasefull;
                                return;
                            }
                        }

                        if (LimitDataTimeInDatabase) {
                            // The time check adds DATA_TIME_THRESHOLD_TO_TRUNCATE to the
                            // configured maximum. Truncation and postponement therefore happen
                            // only once the stored time span passes the limit by more than that
                            // margin, not as soon as it crosses the limit.
                            if (_DAL.DataTimeInDatabase > (MaxDataTimeInDatabase + DATA_TIME_THRESHOLD_TO_TRUNCATE)) {
                                Run(DataCoordinatorOperation.TruncateData);
                                _Logger.Report(LogType.Debug, "Can't parse file as database is full (Time)", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                _LastError = LastError.Databasefull;
                                return;
                            }
                        }

                        // Failing files are moved to the bad-files directory, so parsing waits
                        // while that directory is full.
                        if (IsBadPQZIPDirectoryFull) {
                            _Logger.Report(LogType.Debug, "Bad PQZip File Directory is full, parsing is posponed.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                            _LastError = LastError.BadFilesFolderIsFull;
                            return;
                        }

                        // The error state is cleared only after every pre-check has passed.
                        _LastError = LastError.NoError;

                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.ProcessFile_ParsingFile;

                        string fileToProcessFullPath = FullPQZIPDirectory;
                        string fileName = null;

                        // The input directory goes in. The call returns both the chosen file name
                        // and the directory that actually holds the file, overwriting
                        // fileToProcessFullPath.
                        GetNextFileToBeParsed(fileToProcessFullPath, out fileName, out fileToProcessFullPath);

                        // A null or empty name means no file is waiting, and the switch is left
                        // without requesting another run.
                        if (string.IsNullOrEmpty(fileName)) {
                            break;
                        }

                        string fullFilePath = Path.Combine(fileToProcessFullPath, fileName);

                        // The stored status from earlier attempts decides what happens next. Every
                        // status except InternalIgnore leads on to parsing.
                        PQZIPFileInfo oldInfo = _DAL.PQZipFiles.GetFileInfo(fileName);
                        switch (oldInfo.Status) {
                            // Files with a past bad-format status, or with no stored record, are
                            // parsed without any extra log entry.
                            case PQZIPFileStatus.PasringFailed_BadFileFormat:
                            case PQZIPFileStatus.FileNotExists:
                                break;
                            case PQZIPFileStatus.FileInsertedSuccessfully:
                                _Logger.Report(LogType.Warning, "File: " + fileName + " was already parsed with success. ReProcessing it...", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                break;
                            // Files marked InternalIgnore are deleted unread, and the next file is
                            // requested at once.
                            case PQZIPFileStatus.InternalIgnore:
                                _Logger.Report(LogType.Info, "File: " + fileName + " is marks with ignore. Deleting...", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                DeletePQZipFile(fullFilePath);
                                Run(DataCoordinatorOperation.ProcessFile);
                                return;
                            default:
                                _Logger.Report(LogType.Info, "File: " + fileName + " was parsed in the past with an error: " + oldInfo.Status.ToString() + ", reattempting.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                break;
                        }

                        // Checked before the file is opened, so a stop or pause leaves the file
                        // untouched in the input directory.
                        if (ServiceStatus != BackgroundServiceStatus.Running) {
                            _Logger.Report(LogType.Debug, "Canceling File parsing due to service stop\\pasue.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                            break;
                        }

                        // Set only after all checks pass, so it names the file actually being read
                        // and inserted.
                        FileBeingProcessed = fileName;

                        // This status is set once before reading begins and stays for every batch
                        // of the file, covering parsing, math and inserts alike.
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.ProcessFile_WriteDataToDatabase;

                        // Declared outside the try so the catch and finally blocks can close the
                        // reader, and the code after them can read HasErrors and fileInfo.
                        PQZIPStreamReader readerStream = null;
                        long pqzipFileSize = 0;
                        TimeSpan fileDuration = TimeSpan.Zero;
                        bool closedEventOccured = false;
                        PQZIPFileInfo fileInfo = null;
                        try {
                            // FileMode.Open throws FileNotFoundException, which is an IOException,
                            // when the file has gone. The IOException handler below catches it.
                            FileStream fileStream = new FileStream(fullFilePath, System.IO.FileMode.Open);
                            readerStream = new PQZIPStreamReader(fileStream);
                            readerStream.FileName = fileName;
                            readerStream.Logger = _Logger;
                            // The file size in bytes is kept for the performance record and its
                            // by-size ratio.
                            pqzipFileSize = fileStream.Length;
                            readerStream.Open();

                            // fileInfo collects the close reason, the sequences and the binary
                            // time range of this file. It is written with a success status only
                            // after all batches are inserted.
                            fileInfo = new PQZIPFileInfo(fileName);
                            fileInfo.CloseReason = readerStream.CloseReason;

                            fileInfo.FileSequence = readerStream.Header.FileSequence;
                            fileInfo.SessionSequence = readerStream.Header.SessionSequence;

                            FileProcessingPercentage = 0d;
                            // Each pass reads one batch, translates it, runs the math processor
                            // over its binaries, and inserts the batch and its summaries. Memory
                            // use is bounded by the batch size, not the file size.
                            while (!closedEventOccured) {
                                // Statistics steps are fetched again for each batch and passed to
                                // every math processor request in that batch.
                                StatisticsSteps statisticsSteps = _DAL.GetStatisticsSteps();

                                List<Record> records = new List<Record>();

                                try {
                                    parsingStopwatch.Start();

                                    Record record = null;
                                    // The count check runs first, so once 100 records are held
                                    // Read is not called and record keeps its last non-null value.
                                    // The batch then ends without setting the closed flag. For a
                                    // file with exactly 100 records, the next pass reads null
                                    // straight away and carries an empty list forward.
                                    while ((records.Count < 100) && (record = (Record)readerStream.Read()) != null) {
                                        records.Add(record);

                                        if (record is DataRecord) {
                                            DataRecord dataRecord = (DataRecord)record;
                                            dataRecord.Compress(false);

                                            // Keeps the earliest start and the latest end across
                                            // all data records of the file. For example, records
                                            // spanning ticks 500 to 800 and 200 to 500 give a
                                            // range of 200 to 800, in either arrival order.
                                            if (fileInfo.StartBinaryTime == null || fileInfo.StartBinaryTime > dataRecord.StartTime) {
                                                fileInfo.StartBinaryTime = dataRecord.StartTime;
                                            }

                                            if (fileInfo.EndBinaryTime == null || fileInfo.EndBinaryTime < dataRecord.EndTime) {
                                                fileInfo.EndBinaryTime = dataRecord.EndTime;
                                            }

                                            // The file duration is the sum of each data record's
                                            // own duration, not the end minus the start. Gaps
                                            // between records add nothing, and overlapping records
                                            // are counted twice.
                                            fileDuration += TimeSpan.FromTicks(dataRecord.DurationTicks);
                                        }

                                        // Progress is updated after each record, so status readers
                                        // see the current position within the file.
                                        FileProcessingPercentage = readerStream.PercentRead;
                                    }

                                    // A null read marks the end of the stream. The current batch
                                    // is still translated and inserted before the loop stops.
                                    if (record == null) {
                                        closedEventOccured = true;
                                    }
                                }
                                finally {
                                    parsingStopwatch.Stop();
                                }

                                Package intermediatePackage = new Package();
                                // Converts this batch's records into the internal package form,
                                // which both the math step and the first database insert use.
                                intermediatePackage = TranslatePQZIP2Internal.DoTranslate(records);
                                // Returning here skips the catch blocks, but the finally below
                                // still closes the reader. The file stays in place with no status
                                // written and no further run requested.
                                if (ServiceStatus != BackgroundServiceStatus.Running) {
                                    _Logger.Report(LogType.Debug, "Canceling File parsing due to service stop\\pasue.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                    return;
                                }

                                // A batch that translates to an empty package is skipped, with no
                                // math or database work.
                                if (intermediatePackage.Count > 0) {
                                    // Groups per-binary summary values by parameter code, for this
                                    // batch only.
                                    Dictionary<ParameterCode, SummaryRecord> summaryRecords = new Dictionary<ParameterCode, SummaryRecord>();

                                    Package summaryCompleteIntervalsCalculatedPackage = new Package();

                                    /*
                                     * Mathy processing
                                     */
                                    InitializeMathProcessor();
                                    mpStopwatch.Start();
                                    try {
                                        Stopwatch mathProcessorStopwatch = new Stopwatch();

                                        Package computedSignalsPackage = new Package();

                                        // Keyed by bin start ticks, so a bin spanned by several
                                        // binaries of the batch gets a single calculation record.
                                        Dictionary<long, SummaryCalcRecord> summary1Records = new Dictionary<long, SummaryCalcRecord>();
                                        Dictionary<long, SummaryCalcRecord> summary2Records = new Dictionary<long, SummaryCalcRecord>();

                                        _Logger.Report(LogType.Debug, "Computing stage 1 summaries", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing, LogTag.MathProcessor));

                                        // Only the PQ binary records of the package go forward, in
                                        // the order returned here. That order sets the order of
                                        // the summary values and tick lists below.
                                        List<PQBinaryRecord> binaries = SortRecordsAndOnlyPQBinaries(intermediatePackage.Items);

                                        List<long> processedBinariesStartTicks = new List<long>();
                                        List<long> processedBinariesEndTicks = new List<long>();

                                        foreach (PQBinaryRecord currentBinaryRecord in binaries) {
                                            // Checked before each binary, so a stop or pause takes
                                            // effect after the current binary rather than at the
                                            // end of the batch.
                                            if (ServiceStatus != BackgroundServiceStatus.Running) {
                                                _Logger.Report(LogType.Debug, "Canceling File parsing due to service stop\\pasue.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                                                return;
                                            }

                                            // The first-stage parameter set is fetched for each
                                            // binary and also stored in every new bin calculation
                                            // record.
                                            HashSet<ParameterCode> parameterToCalc = DataCoordinatorParameterCollection.GetFirstStageParametersCode(CodesAttribute.Base);
                                            Dictionary<ParameterCode, IComputedSignal> computedSignals = null;
                                            try {
                                                try {

                                                    mathProcessorStopwatch.Start();

                                                    bool isSampleClassAGroupNeeded = false;
                                                    bool forceToCalculateParametersThatAreTurnedOff = false;

                                                    MathProcessorDataObject mpDataObject = new MathProcessorDataObject(
                                                        parameterToCalc,
                                                        currentBinaryRecord,
                                                        forceToCalculateParametersThatAreTurnedOff,
                                                        isSampleClassAGroupNeeded,
                                                        statisticsSteps);

                                                    mpDataObject.IsTenMinutesSyncTimeNeeded = false;
                                                    mpDataObject.IsSampleClassAGroupNeeded = false;

                                                    // The write is followed by a read before the next
                                                    // binary, so only one request is outstanding at a
                                                    // time. The object read back carries the computed
                                                    // signals.
                                                    _MPFileBinaryProcess.Write(mpDataObject);

                                                    mpDataObject = _MPFileBinaryProcess.Read(true);

                                                    computedSignals = mpDataObject.ComputedSignals;

                                                    mathProcessorStopwatch.Stop();
                                                }
                                                catch (Exception ex) {
                                                    // A failure on one binary drops and reinitialises
                                                    // the math processor and leaves computedSignals
                                                    // null. That binary is left out of the summaries but
                                                    // is still part of the package inserted below.
                                                    _Logger.Report(
                                                        LogType.Error,
                                                        "Exception while computing " + parameterToCalc + ". Skipping Record.",
                                                        SolsaVelLog.TagList(
                                                            LogTag.DataCoordinator,
                                                            LogTag.FileParsing),
                                                        ex);
                                                    _MPFileBinaryProcess = null;
                                                    InitializeMathProcessor();
                                                }
                                            }
                                            finally {
                                                // mathProcessorStopwatch is reset after every
                                                // binary, so its time is not carried into the file
                                                // totals; mpStopwatch covers the whole math step.
                                                mathProcessorStopwatch.Reset();
                                            }
                                            // Only binaries that produced signals add ticks and
                                            // summary values, so the tick lists hold exactly the
                                            // processed binaries.
                                            if (computedSignals != null) {
                                                processedBinariesStartTicks.Add(currentBinaryRecord.StartTimeTicks);
                                                processedBinariesEndTicks.Add(currentBinaryRecord.EndTimeTicks);

                                                // For each parameter, a Summary1 SummaryRecord is
                                                // created on first sight. It then receives one value
                                                // per processed binary, in processing order.
                                                foreach (KeyValuePair<ParameterCode, IComputedSignal> currentComputedSummary1Value in computedSignals) {
                                                    SummaryComputedSignal currentComputedSummaryValue1 = currentComputedSummary1Value.Value as SummaryComputedSignal;

                                                    if (!summaryRecords.ContainsKey(currentComputedSummary1Value.Key)) {
                                                        SummaryRecord currentSummaryRecord = new SummaryRecord(SummaryResolution.Summary1, currentComputedSummary1Value.Key);
                                                        summaryRecords.Add(currentComputedSummary1Value.Key, currentSummaryRecord);
                                                    }

                                                    summaryRecords[currentComputedSummary1Value.Key].AddSummaryValue(currentComputedSummaryValue1.Value);
                                                }

                                                List<SummaryBin> binsBins = null;
                                                // Lists the Summary2 bins covering the range from
                                                // the binary's start to end ticks. Each bin not yet
                                                // seen in this batch gets a calculation record.
                                                binsBins = SummaryRecordCollectionHelper.GetSummaryBins(
                                                    currentBinaryRecord.StartTimeTicks,
                                                    currentBinaryRecord.EndTimeTicks,
                                                    SummaryResolution.Summary2);

                                                foreach (SummaryBin summaryBin in binsBins) {
                                                    if (!summary1Records.ContainsKey(summaryBin.StartTime)) {
                                                        summary1Records.Add(summaryBin.StartTime, new SummaryCalcRecord(summaryBin.StartTime, summaryBin.EndTime, SummaryResolution.Summary2, parameterToCalc, false));
                                                        summary1Bins.Add(summaryBin);
                                                    }
                                                }

                                                // Same as above at Summary3 resolution, kept in
                                                // summary2Records and summary2Bins.
                                                binsBins = SummaryRecordCollectionHelper.GetSummaryBins(
                                                    currentBinaryRecord.StartTimeTicks,
                                                    currentBinaryRecord.EndTimeTicks,
                                                    SummaryResolution.Summary3);

                                                foreach (SummaryBin summaryBin in binsBins) {
                                                    if (!summary2Records.ContainsKey(summaryBin.StartTime)) {
                                                        summary2Records.Add(summaryBin.StartTime, new SummaryCalcRecord(summaryBin.StartTime, summaryBin.EndTime, SummaryResolution.Summary3, parameterToCalc, false));
                                                        summary2Bins.Add(summaryBin);
                                                    }
                                                }
                                            }
                                        }

                                        // Every SummaryRecord gets references to the same two tick
                                        // lists. Those lists describe the processed binaries in
                                        // the order their values were appended.
                                        foreach (KeyValuePair<ParameterCode, SummaryRecord> currentSummaryValue in summaryRecords) {
                                            currentSummaryValue.Value.StartTime = processedBinariesStartTicks;
                                            currentSummaryValue.Value.EndTime = processedBinariesEndTicks;
                                        }

                                        // The whole dictionary is added as a single item. One
                                        // calculation record per bin follows it, and together they
                                        // make up the second insert.
                                        computedSignalsPackage.Items.Add(summaryRecords);

                                        summaryCompleteIntervalsCalculatedPackage.Add(computedSignalsPackage);

                                        foreach (SummaryCalcRecord summary1Record in summary1Records.Values) {
                                            summaryCompleteIntervalsCalculatedPackage.Add(summary1Record);
                                        }

                                        foreach (SummaryCalcRecord summary2Record in summary2Records.Values) {
                                            summaryCompleteIntervalsCalculatedPackage.Add(summary2Record);
                                        }
                                    }
                                    finally {
                                        mpStopwatch.Stop();
                                    }

                                    try {
                                        databaseStopwatch.Start();

                                        // The raw batch is inserted first, with overlapping
                                        // binaries ignored and Summary1 recalculation records
                                        // requested for the binaries.
                                        InsertDataArgs insertDataArgs = new InsertDataArgs();
                                        
                                        insertDataArgs.IgnoreOverlappedBinaries = true;
                                        insertDataArgs.AddExistingRecordsToErrorsList = false;
                                        insertDataArgs.AddRecalcSummary1RecordsForBinaries = true;

                                        DALErrors errors;
                                        
                                        // An InsertDataException from either insert is caught
                                        // below and counted as a retry attempt.
                                        _DAL.InsertData(intermediatePackage, insertDataArgs, out errors);
                                    }
                                    finally {
                                        databaseStopwatch.Stop();
                                    }

                                    // The summary insert ignores records that already exist and
                                    // overlapping summaries, rather than inserting them again.
                                    databaseStopwatch.Start();
                                    try {
                                        InsertDataArgs insertSummaryDataArgs = new InsertDataArgs();
                                        insertSummaryDataArgs.IgnoreExistsingRecords = true;
                                        insertSummaryDataArgs.AddExistingRecordsToErrorsList = true;
                                        insertSummaryDataArgs.IgnoreOverlappedSummaries = true;

                                        DALErrors errors;

                                        _DAL.InsertData(summaryCompleteIntervalsCalculatedPackage, insertSummaryDataArgs, out errors);
                                    }
                                    finally {
                                        databaseStopwatch.Stop();
                                    }
                                }
                            }
                        }
                        catch (TimeOffsetDriftTooBigException ex) {
                            // A time drift beyond the allowed offset is final. The file is marked,
                            // moved to the bad-files directory, its attempt count is dropped, and
                            // the next file is requested.
                            _Logger.Report(
                                LogType.Error,
                                "Failed to parse the file " + fileName + " as of big time drift",
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);

                            if (readerStream != null) {
                                readerStream.Close();
                            }

                            PQZIPFileInfo badFileInfo = new PQZIPFileInfo(fileName);
                            badFileInfo.Status = PQZIPFileStatus.PasringFailed_DriftTooBig;
                            badFileInfo.Message = ex.Message;
                            _DAL.PQZipFiles.UpdateFileInfo(badFileInfo);

                            MovePQZipFileToBadFilesDirectory(fullFilePath);

                            if (_PQZIPParsingAttempts.ContainsKey(fileName)) {
                                _PQZIPParsingAttempts.Remove(fileName);
                            }

                            LastBadFile = fileName;

                            Run(DataCoordinatorOperation.ProcessFile);
                            return;
                        }
                        catch (UnauthorizedAccessException ex) {
                            // Access errors leave the file in the input directory, with no status
                            // recorded and no attempt counted. A five-second pause comes before
                            // the next file is requested.
                            if (readerStream != null) {
                                readerStream.Close();
                            }
                            _Logger.Report(
                                LogType.Error,
                                "Failed to read the file " + fileName + " as of unauthorized access",
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);
                            Thread.Sleep(5000);

                            LastBadFile = fileName;

                            Run(DataCoordinatorOperation.ProcessFile);
                            return;
                        }
                        catch (InvalidPQZIPFormatException ex) {
                            // A bad format is also final. It is recorded as
                            // PasringFailed_BadFileFormat, the status that lets the file be parsed
                            // again quietly if it returns to the input directory.
                            _Logger.Report(
                                LogType.Error,
                                "Failed to parse the file " + fileName + " as of invalid format",
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);

                            if (readerStream != null) {
                                readerStream.Close();
                            }

                            PQZIPFileInfo badFileInfo = new PQZIPFileInfo(fileName);
                            badFileInfo.Status = PQZIPFileStatus.PasringFailed_BadFileFormat;
                            badFileInfo.Message = ex.Message;
                            _DAL.PQZipFiles.UpdateFileInfo(badFileInfo);

                            MovePQZipFileToBadFilesDirectory(fullFilePath);

                            if (_PQZIPParsingAttempts.ContainsKey(fileName)) {
                                _PQZIPParsingAttempts.Remove(fileName);
                            }

                            LastBadFile = fileName;

                            Run(DataCoordinatorOperation.ProcessFile);
                            return;
                        }
                        catch (PQZIPStreamReaderException ex) {
                            // Reader errors are retried. The first failure stores 1, the next two
                            // raise the count to 2 and 3, and the fourth finds 3 and moves the
                            // file to the bad-files directory with PasringFailed_Unknown.
                            _Logger.Report(
                                LogType.Error,
                                "Failed to parse the file " + fileName,
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);

                            if (readerStream != null) {
                                readerStream.Close();
                            }
                            if (!_PQZIPParsingAttempts.ContainsKey(fileName)) {
                                _PQZIPParsingAttempts.Add(fileName, 1);
                            }
                            else {
                                if (_PQZIPParsingAttempts[fileName] >= 3) {
                                    PQZIPFileInfo badFileInfo = new PQZIPFileInfo(fileName);
                                    badFileInfo.Status = PQZIPFileStatus.PasringFailed_Unknown;
                                    badFileInfo.Message = ex.Message;
                                    _DAL.PQZipFiles.UpdateFileInfo(badFileInfo);

                                    MovePQZipFileToBadFilesDirectory(fullFilePath);

                                    _PQZIPParsingAttempts.Remove(fileName);

                                    LastBadFile = fileName;
                                }
                                else {
                                    _PQZIPParsingAttempts[fileName]++;
                                }
                            }

                            Run(DataCoordinatorOperation.ProcessFile);
                            return;
                        }
                        catch (IOException ex) {
                            // IO errors, including a missing file, keep the file in place and end
                            // the call without requesting another ProcessFile run.
                            _Logger.Report(
                                LogType.Error,
                                "Parser threw IO exception on file " + fileName,
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);
                            if (readerStream != null) {
                                readerStream.Close();
                            }

                            LastBadFile = fileName;

                            return;
                        }
                        catch (FENROBEX.Node.DAL.Database.DbNodeDAL.InsertDataException ex) {
                            // Database insert failures follow the same four-attempt count as
                            // reader errors but end with InsertFailed_DBError.
                            _Logger.Report(
                                LogType.Error,
                                "Inserting part of the file " + fileName + " to the DB failed",
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);
                            if (readerStream != null) {
                                readerStream.Close();
                            }
                            
                            // The count is shared with reader errors under the same file name, so
                            // a mix of both kinds of failure also reaches the limit.
                            if (!_PQZIPParsingAttempts.ContainsKey(fileName)) {
                                _PQZIPParsingAttempts.Add(fileName, 1);
                            }
                            else {
                                if (_PQZIPParsingAttempts[fileName] >= 3) {
                                    PQZIPFileInfo badFileInfo = new PQZIPFileInfo(fileName);
                                    badFileInfo.Status = PQZIPFileStatus.InsertFailed_DBError;
                                    badFileInfo.Message = ex.Message;
                                    _DAL.PQZipFiles.UpdateFileInfo(badFileInfo);

                                    MovePQZipFileToBadFilesDirectory(fullFilePath);

                                    _PQZIPParsingAttempts.Remove(fileName);

                                    LastBadFile = fileName;
                                }
                                else {
                                    _PQZIPParsingAttempts[fileName]++;
                                }
                            }

                            Run(DataCoordinatorOperation.ProcessFile);
                            return;
                        }
                        catch (Exception ex) {
                            // Any other failure is final on the first attempt.
                            _Logger.Report(
                                LogType.Error,
                                "Parser throw general exception on file " + fileName,
                                SolsaVelLog.TagList(
                                    LogTag.DataCoordinator,
                                    LogTag.FileParsing),
                                ex);
                            if (readerStream != null) {
                                readerStream.Close();
                            }

                            PQZIPFileInfo badFileInfo = new PQZIPFileInfo(fileName);
                            badFileInfo.Status = PQZIPFileStatus.PasringFailed_Unknown;
                            badFileInfo.Message = ex.Message;
                            _DAL.PQZipFiles.UpdateFileInfo(badFileInfo);

                            MovePQZipFileToBadFilesDirectory(fullFilePath);

                            if (_PQZIPParsingAttempts.ContainsKey(fileName)) {
                                _PQZIPParsingAttempts.Remove(fileName);
                            }

                            LastBadFile = fileName;
                            Run(DataCoordinatorOperation.ProcessFile);
                            return;
                        }
                        finally {
                            // The finally runs after every catch and every early return inside the
                            // try, so the reader may already be closed here. A reader that
                            // reported errors while reading gets the file marked bad-format and
                            // moved, even when no exception escaped.
                            if (readerStream != null) {
                                readerStream.Close();
                                if (readerStream.HasErrors) {
                                    PQZIPFileInfo badFileInfo = new PQZIPFileInfo(fileName);
                                    badFileInfo.Status = PQZIPFileStatus.PasringFailed_BadFileFormat;
                                    badFileInfo.Message = "Format Exception";
                                    _DAL.PQZipFiles.UpdateFileInfo(badFileInfo);

                                    MovePQZipFileToBadFilesDirectory(fullFilePath);

                                    LastBadFile = fileName;
                                }
                            }
                        }

                        /*
                         * copy the file to backup directory if needed
                         */
                        if (IsBackupPQZIPsEnabled && BackupPQZIPsDirectoryMaxSize != 0) {
                            // The file goes to backup only when backups are enabled and a non-zero
                            // maximum size is set. Old backups are pruned straight after.
                            MovePQZipFileToBackupDirectory(fullFilePath);
                            DoDeleteOldFilesFromBackupDirectory();
                        }

                        // The success status is written after the finally block, so it is written
                        // even when the reader had errors and the file was moved there.
                        fileInfo.Status = PQZIPFileStatus.FileInsertedSuccessfully;
                        fileInfo.InsertDate = DateTime.UtcNow;
                        _DAL.PQZipFiles.UpdateFileInfo(fileInfo);

                        // The existence check covers files already moved to the backup or
                        // bad-files directory.
                        if (File.Exists(fullFilePath)) {
                            DeletePQZipFile(fullFilePath);
                        }

                        LastSuccessfullyProcessedFile = fileName;

                        // HasErrors only picks the log level and wording here. The data read
                        // before the errors has already been inserted.
                        if (!readerStream.HasErrors) {
                            _Logger.Report(LogType.Info, "The file " + fileName + " was inserted in to the database.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                        }
                        else {
                            _Logger.Report(LogType.Warning, "The file " + fileName + " was partly inserted in to the database.", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.FileParsing));
                        }

                        //Fill performance container
                        singleFileFailurePerformance.Name = fileName;
                        // The mpStopwatch and databaseStopwatch figures are totals over all
                        // batches of the file.
                        singleFileFailurePerformance.Size = pqzipFileSize;
                        singleFileFailurePerformance.Duration = fileDuration;
                        singleFileFailurePerformance.FirstPhaseCalculationsDuration = mpStopwatch.Elapsed;
                        singleFileFailurePerformance.ParsingDuration = parsingStopwatch.Elapsed;
                        singleFileFailurePerformance.DatabaseDuration = databaseStopwatch.Elapsed;

                        _Performance.AddFile(singleFileFailurePerformance);

                        // Ratio of data time covered to processing time spent. For example, 600
                        // seconds of data handled in 2 s of parsing, 3 s of math and 1 s of
                        // database work gives 100. When all three times are zero, the double
                        // division gives infinity, or NaN for a zero duration.
                        _Performance.AddFileProcessPerformanceRatioData(singleFileFailurePerformance.Duration.TotalSeconds / (singleFileFailurePerformance.ParsingDuration.TotalSeconds + singleFileFailurePerformance.FirstPhaseCalculationsDuration.TotalSeconds + singleFileFailurePerformance.DatabaseDuration.TotalSeconds));
                        // The by-size figure pairs the total processing time with the file size in
                        // bytes.
                        _Performance.AddFileProcessPerformanceRatioDataBySize(singleFileFailurePerformance.ParsingDuration + singleFileFailurePerformance.FirstPhaseCalculationsDuration + singleFileFailurePerformance.DatabaseDuration, singleFileFailurePerformance.Size);

                        // Another ProcessFile run is requested for the next file, followed by
                        // summary calculation.
                        Run(DataCoordinatorOperation.ProcessFile);
                        Run(DataCoordinatorOperation.CalculateSummaries);
                        break;
                }
            }
            finally {
                // Cleared on every exit, including the early returns and breaks made before a file
                // was chosen.
                FileBeingProcessed = string.Empty;
            }
        }
    }
}
