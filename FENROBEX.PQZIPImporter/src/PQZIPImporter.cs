/*
 * Reads a PQZIP measurement file through a PQZIPStreamReader and converts the parsed records into
 * the storage-side record types, returning them in Package batches. A caller constructs the
 * importer, which creates an error log in the application's startup folder, then calls an
 * OpenStream overload, calls Import once or repeatedly, and finally calls CloseStream. Import puts
 * the file header in the first package, reads up to the requested number of records, converts each
 * through ConvertStreamRecordToStorageRecord, appends the reader's last info record once, and can
 * drop overlapping binary records. Errors are written to the log and turned into ErrorRecord
 * entries, and are then rethrown or suppressed depending on the flag given to OpenStream; progress
 * and completion are reported through three events.
 */
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.PQZIP.Exceptions;
using FENROBEX.PQZIP;
using FENROBEX.PQZIP.Records;
using FENROBEX.PQZIP.Records.EventRecords;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DataRecord = FENROBEX.Server.Common.Data.DataRecord;
using FileHeaderRecord = FENROBEX.PQZIP.Records.FileHeaderRecord;
using EventRecord = FENROBEX.PQZIP.Records.EventRecord;

namespace FENROBEX.PQZIPImporter
{
    public class PQZIPImporter
    {
        /// <summary>
        /// Receives the stream length in bytes; Import raises it only when it runs with no batch
        /// limit.
        /// </summary>
        public delegate void NotifyFileSize(long size);
        /// <summary>
        /// Receives the 1-based count of read attempts within the current Import call; the count
        /// restarts at 1 on every call.
        /// </summary>
        public delegate void NotifyNumOfRecordsRead(long size);
        /// <summary>
        /// isError is true when the error log holds any text, including text written by earlier
        /// Import calls on the same importer.
        /// </summary>
        public delegate void NotifyFinishedReading(bool isError);


        //Fields
        string _ImportedFileName;
        /// <summary>
        /// Null until an OpenStream overload runs; Import and every property that reads from it
        /// need it set first, otherwise they throw NullReferenceException.
        /// </summary>
        PQZIPStreamReader _PQZIPReader;
        /// <summary>
        /// Set only through the two-argument constructor; when true, Import filters each returned
        /// package through RemoveOverlappingData.
        /// </summary>
        bool _RemoveOverlapBinaryData;
        /// <summary>
        /// Elapsed time of the most recent Import call, written in its finally block even when the
        /// call throws.
        /// </summary>
        TimeSpan _LastParsingDuration;
        long _FileSize;
        /// <summary>
        /// Loop condition of Import. Import clears it when the reader signals the end and never
        /// sets it back, so later calls skip the read loop unless a caller sets it again through
        /// ContinueReadingData.
        /// </summary>
        bool _ContinueReadingData;
        /// <summary>
        /// When true, read and format errors become logged ErrorRecord entries instead of
        /// exceptions leaving Import; only the two-argument OpenStream sets it.
        /// </summary>
        bool _DisableFormatExceptions;
        /// <summary>
        /// Makes the file header appear in the first package only, across repeated batch calls on
        /// the same importer.
        /// </summary>
        bool _IsFileHeaderRead;
        bool _FastReadEnabled;

        /// <summary>
        /// FileInfo caches file metadata, so Refresh is called before each Length check.
        /// </summary>
        FileInfo _ErrorLogFile;
        /// <summary>
        /// Opened in the constructor and closed in CloseStream; all error text goes here, and its
        /// length decides the isError flag of eNotifyFinishedReading.
        /// </summary>
        TextWriter _LogWriter;

        //Properties
        public string FileName { get { return _ImportedFileName; } }
        /// <summary>
        /// Stays 0 until OpenStream has run.
        /// </summary>
        public long FileSize { get { return _FileSize; } }
        /// <summary>
        /// Needs an opened stream; subtracts the reader's start time from its end time.
        /// </summary>
        public TimeSpan FileDuration { get { return _PQZIPReader.FileEndTime - _PQZIPReader.FileStartTime; } }
        public DateTime FileStartTime { get { return _PQZIPReader.FileStartTime; } }
        public DateTime FileStartTimeWithOffset { get { return _PQZIPReader.FileStartTimeWithOffset; } }
        public TimeSpan FileStartTimeOffset { get { return _PQZIPReader.FileStartTimeOffset; } }
        public DateTime FileEndTime { get { return _PQZIPReader.FileEndTime; } }
        public DateTime FileEndTimeWithOffset { get { return _PQZIPReader.FileEndTimeWithOffset; } }
        public TimeSpan FileEndTimeOffset { get { return _PQZIPReader.FileEndTimeOffset; } }
        /// <summary>
        /// A caller can set this to false, for example from a progress handler, to make Import stop
        /// before its next read.
        /// </summary>
        public bool ContinueReadingData { get { return _ContinueReadingData; } set { _ContinueReadingData = value; } }
        /// <summary>
        /// Progress as reported by the reader; needs OpenStream first.
        /// </summary>
        public double PercentageOfStreamRead { get { return _PQZIPReader.PercentRead; } }
        public bool FastReadEnabled { get { return _FastReadEnabled; } set { _FastReadEnabled = value; } }
        /// <summary>
        /// Forwards to the reader, so it can be set only after OpenStream; in this mode Import ends
        /// its loop on the first null read.
        /// </summary>
        public bool ReadHeaderAndInfoRecordsOnly
        {
            get => _PQZIPReader.ReadHeaderAndInfoRecordsOnly;
            set => _PQZIPReader.ReadHeaderAndInfoRecordsOnly = value;
        }

        public List<PQZIPEnumerations.PQZIPRecordType> AvailableRecordTypes
        { get { return _PQZIPReader.AvailableRecordTypes; } }
        //Constructors
        public PQZIPImporter(string fileName)
        {
            _ImportedFileName = fileName;
            _RemoveOverlapBinaryData = false;
            _LastParsingDuration = TimeSpan.Zero;
            _ContinueReadingData = true;
            _DisableFormatExceptions = false;
            _IsFileHeaderRead = false;
            _FastReadEnabled = false;

            // The log name uses the file name without folders and without anything from its first
            // dot on: "data/site.day1.pqz" splits to "site.day1.pqz", then to "site", giving
            // ErrorLog_site.log in the startup folder.
            var arr = fileName.Split(new char[] { '\\', '/' });
            var last = arr[arr.Length - 1];
            var arr2 = last.Split(new char[] { '.' });
            var logFileName = Application.StartupPath + "\\ErrorLog_" + arr2[0] + ".log";
            _ErrorLogFile = new FileInfo(logFileName);
            // append is false, so an existing log of the same name is overwritten, and files whose
            // names share the part before the first dot map to the same log; the file exists from
            // here on and CloseStream deletes it when empty.
            _LogWriter = new StreamWriter(logFileName, false);
        }
        public PQZIPImporter(string fileName, bool removeOverlappingData)
            : this(fileName)
        {
            _RemoveOverlapBinaryData = removeOverlappingData;
        }
        //Methods
        /// <summary>
        /// Open a new stream, the data in the stream is NOT ALLOWED to be fragmented
        /// </summary>
        public void OpenStream()
        {
            try
            {
                // Opened read-only with FileShare.Read, so other readers may open the file at the
                // same time but writers may not.
                var fileStream = new FileStream(_ImportedFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // This overload always disallows fragmentation and passes true as the third reader
                // argument, while the other overload passes false there; _DisableFormatExceptions
                // keeps its current value, false by default.
                _PQZIPReader = new PQZIPStreamReader(fileStream, false, true);
                // Captured for the FileSize property and the file size event.
                _FileSize = fileStream.Length;
                // Open runs after the reader is assigned, so if it throws, _PQZIPReader is already
                // set.
                _PQZIPReader.Open();
            }
            catch (Exception ex)
            {
                // Any exception, not only I/O ones, is logged and rethrown unchanged; this path
                // ignores the disable flag.
                _LogWriter.WriteLine("Cannot open PQZIP stream due to an I/O error:");
                _LogWriter.WriteLine(ex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Open a new stream, you can decide if fragmentation of the data is allowed
        /// </summary>
        public void OpenStream(bool allowFragmantation, bool disableFormatExceptions)
        {
            try
            {
                var fileStream = new FileStream(_ImportedFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Stored before the reader is created, yet a failure while opening is still
                // rethrown whatever its value.
                _DisableFormatExceptions = disableFormatExceptions;
                _PQZIPReader = new PQZIPStreamReader(fileStream, allowFragmantation, false);
                _FileSize = fileStream.Length;
                _PQZIPReader.Open();
            }
            catch (Exception ex)
            {
                _LogWriter.WriteLine("Cannot open PQZIP stream due to an I/O error:");
                _LogWriter.WriteLine(ex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Close the stream and release all unmanaged resources
        /// </summary>
        public void CloseStream()
        {
            // The writer is closed first so its buffered text reaches disk before the length is
            // read.
            _LogWriter.Close();
            _ErrorLogFile.Refresh();

            // A log that received nothing is removed, so log files remain only for imports that
            // logged an error.
            if (_ErrorLogFile.Length == 0)
            {
                _ErrorLogFile.Delete();
            }

            // Runs after the log is closed; if OpenStream never ran, _PQZIPReader is null and this
            // line throws NullReferenceException.
            _PQZIPReader.Close();
        }

        /// <summary>
        /// Import the PQZIP file, and returns a package of data records
        /// in the format used by the storage.
        /// </summary>
        public Package Import(int numOfRecordsToReturnEachIteration)
        {
            // Checked on every call, even when the stream is already open.
            if (!File.Exists(_ImportedFileName))
                throw new FileNotFoundException("File not found", _ImportedFileName);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // A new package per call; records are never carried from one call to the next.
            Package returnPackage = new Package();
            // Counts read attempts in this call only, so each batch's limit and progress count
            // start fresh.
            int numOfRecordsRead = 0;

            try
            {
                // A limit of 0 means reading to the end in one call; only that mode reports the
                // file size.
                if (numOfRecordsToReturnEachIteration == 0)
                    OnNotifyFileSize(_FileSize);
                if (!_IsFileHeaderRead)
                {
                    // The header comes from the reader's already parsed Header rather than from
                    // Read, and goes first in the package.
                    var fileHeader = ConvertStreamRecordToStorageRecord(_PQZIPReader.Header);
                    returnPackage.Add(fileHeader);
                    _IsFileHeaderRead = true;
                }
                // With numOfRecordsToReturnEachIteration = 3, passes 1 to 3 each read a record and
                // pass 4 raises the count to 4 and breaks, so a call reads at most three records;
                // with 0 the break never triggers.
                while (_ContinueReadingData)
                {
                    numOfRecordsRead++;
                    if (numOfRecordsRead > numOfRecordsToReturnEachIteration && numOfRecordsToReturnEachIteration > 0)
                        break;
                    // Fired before the read, so the count includes reads that then fail.
                    OnNotifyNumOfRecordsRead(numOfRecordsRead);
                    try
                    {
                        var currentRecord = _PQZIPReader.Read();
                        // In header-and-info-only mode a null read ends the loop after this pass.
                        // The null converts to null and is not added.
                        if (currentRecord == null && _PQZIPReader.ReadHeaderAndInfoRecordsOnly)
                            _ContinueReadingData = false;
                        else if (currentRecord == null || !currentRecord.GetType().IsSubclassOf(typeof(PQZIP.Records.Record)))//If it's null or unknown type
                        {
                            // Null or a type not derived from Record ends the loop; IsSubclassOf
                            // is false for the base Record type itself. The continue returns to
                            // the loop test, which now fails.
                            _ContinueReadingData = false;
                            continue;
                        }
                        // A null from the converter, returned for event subtypes it does not map,
                        // is skipped rather than added.
                        var ToStorageRecord = ConvertStreamRecordToStorageRecord(currentRecord);

                        if (ToStorageRecord != null)
                            returnPackage.Add(ToStorageRecord);
                    }
                    catch (PQZIPStreamReaderException ex)
                    {
                        // A bare Record matches none of the converter's typed branches, so it
                        // comes back as an ErrorRecord, which makes the cast hold and marks where
                        // in the package the failure happened.
                        var dataRecord = new PQZIP.Records.Record();
                        var storageRecord = (ErrorRecord)ConvertStreamRecordToStorageRecord(dataRecord);
                        returnPackage.Add(storageRecord);
                        _LogWriter.WriteLine("Cannot import data because the PQZIP file's format is invalid:");
                        _LogWriter.WriteLine(ex.ToString());

                        // The wrapped exception is thrown inside the outer try, so the outer catch
                        // clauses also receive it and log it once more before an exception leaves
                        // Import.
                        if (_DisableFormatExceptions == false)
                        {
                            throw new InvalidPQZIPFormatException("Format Exception", ex);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, including an InvalidCastException from the combined
                        // flicker and temperature conversion, is logged with an ErrorRecord and
                        // the loop moves on to the next read.
                        var dataRecord = new PQZIP.Records.Record();
                        var storageRecord = (ErrorRecord)ConvertStreamRecordToStorageRecord(dataRecord);
                        returnPackage.Add(storageRecord);
                        _LogWriter.WriteLine("Cannot import data because the PQZIP file's format is invalid:");
                        _LogWriter.WriteLine(ex.ToString());
                    }
                }//while! till the end of the file
                // The reader's last info record is appended once per importer, after this batch's
                // records; setting IsInfoRecordReturned keeps later batches from repeating it.
                if (!_PQZIPReader.IsInfoRecordReturned)
                {
                    var infoRecord = ConvertStreamRecordToStorageRecord(_PQZIPReader.LastInfoRecord);
                    _PQZIPReader.IsInfoRecordReturned = true;
                    returnPackage.Add(infoRecord);
                }
                // Runs per package, so overlap is judged only among the binary records of this
                // batch.
                RemoveOverlappingData(returnPackage);

            }
            catch (InvalidOperationException ex)
            {
                // No ErrorRecord is added on this path; with exceptions disabled the package built
                // so far is returned.
                _LogWriter.WriteLine("Cannot import data because the stream is closed:");
                _LogWriter.WriteLine(ex.ToString());

                if (_DisableFormatExceptions == false)
                {
                    throw;
                }

            }
            catch (Exception ex)
            {
                // Unlike the inner handlers, the result is not cast, but the bare Record still
                // converts to an ErrorRecord.
                var dataRecord = new PQZIP.Records.Record();
                var storageRecord = ConvertStreamRecordToStorageRecord(dataRecord);
                returnPackage.Add(storageRecord);

                _LogWriter.WriteLine("An unexpected error occurred:");
                _LogWriter.WriteLine(ex.ToString());

                if (_DisableFormatExceptions == false)
                {
                    throw new InvalidPQZIPFormatException("Format Exception", ex);
                }

            }
            finally
            {
                // Runs on every exit, including a throw, so eNotifyFinishedReading handlers hear
                // about the end of each Import call.
                _LastParsingDuration = stopwatch.Elapsed;
                OnNotifyFinishedReading();
            }
            // With exceptions disabled, partial results and their ErrorRecord markers are still
            // returned.
            return returnPackage;
        }
        /// <summary>
        /// When flicker event is detected, the device saves binary data in variable memory
        /// until the event, if there is also another event - most of the binary data after
        /// the event is deleted. This function removes the overlapping binary records
        /// created by the device.
        /// </summary>
        private void RemoveOverlappingData(Package NewPackage)
        {
            int removedRecords = NewPackage.Items.Count;
            // Without the constructor flag the package is left untouched.
            if (_RemoveOverlapBinaryData == true)
            {
                List<object> RemovedOverlapBinary = new List<object>(NewPackage.Items.Count);
                int NumberOfBinaryRemoved = 0;
                // End tick of the last binary record kept; starting at 0, the first binary record
                // is kept unless its start tick is negative.
                long LatestBinaryTickTime = 0;

                foreach (var record in NewPackage.Items)
                {
                    if (record is PQBinaryRecord)
                    {
                        var BinaryRecord = (PQBinaryRecord)record;
                        // A binary record that starts before the end of the last kept one is
                        // dropped and does not move LatestBinaryTickTime. Example: kept 100 to
                        // 200, next starts at 150 and is dropped, next starts at 200 and is kept,
                        // since equal ticks are not overlap, and its end tick becomes the new
                        // limit.
                        if (LatestBinaryTickTime > BinaryRecord.StartTimeTicks)
                        {
                            NumberOfBinaryRemoved++;
                            removedRecords--;
                            continue;
                        }
                        else
                            LatestBinaryTickTime = BinaryRecord.EndTimeTicks;
                    }
                    // Non-binary records always pass through in their original order.
                    RemovedOverlapBinary.Add(record);
                }

                // The package is refilled from the filtered list in one Add call.
                NewPackage.ClearRecords();
                NewPackage.Add(RemovedOverlapBinary);

            }
        }
        /// <summary>
        /// Converts a record which was read from the stream during the parsing
        /// to the desired format the record will take in the storage.
        /// </summary>
        /// <param name="record">The record which was read from the stream.</param>
        private static DataRecord ConvertStreamRecordToStorageRecord(PQZIP.Records.Record record)
        {
            // Null input, such as a null read or a missing info record, yields null.
            if (record == null)
                return null;
            DataRecord returnRecord = null;

            // Header fields are copied one to one, and the source's InvalidData entries are
            // appended to the new record's list.
            if (record is FileHeaderRecord)
            {
                var fileRecord = new FENROBEX.Node.Common.Data.ToStorage.FileHeaderRecord();
                fileRecord.ClosingString = ((FileHeaderRecord)record).ClosingString;
                fileRecord.Endian = ((FileHeaderRecord)record).Endian;
                fileRecord.FileFormatVersion = ((FileHeaderRecord)record).FileFormatVersion;
                fileRecord.FileSequence = ((FileHeaderRecord)record).FileSequence;
                fileRecord.FileType = ((FileHeaderRecord)record).FileType;
                fileRecord.ReasonForClosingFile = ((FileHeaderRecord)record).ReasonForClosingFile;
                fileRecord.RTCEnd = ((FileHeaderRecord)record).RTCEnd;
                fileRecord.RTCEndOffset = ((FileHeaderRecord)record).RTCEndOffset;
                fileRecord.RTCStart = ((FileHeaderRecord)record).RTCStart;
                fileRecord.RTCStartOffset = ((FileHeaderRecord)record).RTCStartOffset;
                fileRecord.SessionSequence = ((FileHeaderRecord)record).SessionSequence;

                fileRecord.InvalidData.AddRange(record.InvalidData);

                returnRecord = fileRecord;
            }

            else if (record is InfoRecord)
            {
                // Info records become a DeviceInfo wrapped in a DeviceInfoRecord; unlike the
                // header branch, InvalidData is not carried over.
                var infoRecord = record as InfoRecord;
                DeviceInfo deviceInfo = new DeviceInfo();
                deviceInfo.Technology = infoRecord.Technology;
                deviceInfo.NetworkTopology = infoRecord.Topology;
                deviceInfo.SiteName = infoRecord.SiteName;
                deviceInfo.ConnectionPoint = infoRecord.ConnectionPoint;
                deviceInfo.AnalyzerProductName = infoRecord.AnalyzerProductName;
                deviceInfo.AnalyzerHardwareVersion = infoRecord.AnalyzerHWVersion;
                deviceInfo.AnalyzerSoftwareVersion = infoRecord.AnalyzerSWVersion;
                deviceInfo.AnalyzerDeviceSerialNumber = infoRecord.AnalyzerDeviceSerialNumber;
                deviceInfo.UserName = infoRecord.UserName;
                deviceInfo.CompanyName = infoRecord.CompanyName;
                // A fixed value, not taken from the file.
                deviceInfo.InfoVersion = 3;
                deviceInfo.NetworkNominal = infoRecord.NetworkNominal;
                deviceInfo.AnalogInputChannels = infoRecord.AnalogInputChannels;
                deviceInfo.AnalogOutputChannels = infoRecord.AnalogOutputChannels;
                deviceInfo.DigitalInputChannels = infoRecord.DigitalInputChannels;
                deviceInfo.DigitalOutputChannels = infoRecord.DigitalOutputChannels;
                deviceInfo.RelayChannels = infoRecord.RelayChannels;

                var deviceInfoItem = new DeviceInfoRecord(deviceInfo);
                returnRecord = deviceInfoItem;
            }

            else
            {
                // Binary data keeps its start and end ticks, cycle count and time quality; each
                // BinaryData entry becomes one signal under the same key.
                if (record is PQZIP.Records.DataRecord)
                {
                    var dataRecord = new FENROBEX.Node.Common.Data.PQBinaryRecord(((PQZIP.Records.DataRecord)record).StartTimeTicks,
                            ((PQZIP.Records.DataRecord)record).EndTimeTicks, ((PQZIP.Records.DataRecord)record).NumberOfCycles);

                    dataRecord.TimeQuality = ((PQZIP.Records.DataRecord)record).TimeQuality;

                    foreach (var item in ((PQZIP.Records.DataRecord)record).BinaryData)
                    {
                        dataRecord.AddBinarySignal(item.Key, item.Value);
                    }

                    returnRecord = dataRecord;

                }

                else if (record is EventRecord)
                {
                    // An event subtype matched by none of the branches below leaves returnRecord
                    // null, which Import then skips.
                    var eventRecord = (EventRecord)record;

                    // System and power-quality events hold their times as ticks, turned into
                    // DateTime values here; the source's DeviceSerialNumber is written into the
                    // DeviceMACAdress property.
                    if (eventRecord is SystemEventRecord)
                    {
                        SystemEvent sysEvent = new SystemEvent();
                        sysEvent.Code = ((SystemEventRecord)record).EventCode;
                        sysEvent.StartTime = new DateTime(((SystemEventRecord)record).StartTime);
                        sysEvent.EndTime = new DateTime(((SystemEventRecord)record).EndTime);
                        sysEvent.AditionalBinaryData = ((SystemEventRecord)record).AditionalBinaryData;
                        sysEvent.DeviceMACAdress = ((SystemEventRecord)record).DeviceSerialNumber;
                        FENROBEX.Server.Common.Data.ToStorage.EventRecord returnEventRecord = new FENROBEX.Server.Common.Data.ToStorage.EventRecord();
                        returnEventRecord.EventItem = sysEvent;
                        returnRecord = returnEventRecord;
                    }
                    else if (eventRecord is PQEventRecord)
                    {
                        PQEvent pqEvent = new PQEvent();
                        pqEvent.Code = ((PQEventRecord)record).EventCode;
                        pqEvent.StartTime = new DateTime(((PQEventRecord)record).StartTime);
                        pqEvent.EndTime = new DateTime(((PQEventRecord)record).EndTime);
                        pqEvent.DeviceMACAdress = ((PQEventRecord)record).DeviceSerialNumber;
                        pqEvent.Severity = ((PQEventRecord)record).Severity;
                        pqEvent.Value = ((PQEventRecord)record).Value;
                        pqEvent.Deviation = ((PQEventRecord)record).Deviation;
                        pqEvent.Phases = ((PQEventRecord)record).Phase;
                        FENROBEX.Server.Common.Data.ToStorage.EventRecord returnEventRecord = new FENROBEX.Server.Common.Data.ToStorage.EventRecord();
                        returnEventRecord.EventItem = pqEvent;
                        returnRecord = returnEventRecord;
                    }
                    else if (eventRecord is EnergyEventRecord)
                    {
                        // Energy, flicker and compliance values are copied as they are, time
                        // fields included, with InvalidData appended.
                        var energyRecord = new FENROBEX.Node.Common.Data.ToStorage.EnergyRecord();

                        energyRecord.StartTime = ((EnergyEventRecord)eventRecord).StartTime;
                        energyRecord.EndTime = ((EnergyEventRecord)eventRecord).EndTime;
                        energyRecord.KVA = ((EnergyEventRecord)eventRecord).KVA;
                        energyRecord.KVAr_in = ((EnergyEventRecord)eventRecord).KVAr_in;
                        energyRecord.KVAr_out = ((EnergyEventRecord)eventRecord).KVAr_out;
                        energyRecord.Kw_in = ((EnergyEventRecord)eventRecord).Kw_in;
                        energyRecord.Kw_out = ((EnergyEventRecord)eventRecord).Kw_out;

                        energyRecord.InvalidData.AddRange(record.InvalidData);

                        returnRecord = energyRecord;
                    }

                    else if (record is FlickeringEventRecord)
                    {
                        var flickeringRecord = new FENROBEX.Node.Common.Data.ToStorage.FlickeringRecord();

                        flickeringRecord.EndTime = ((FlickeringEventRecord)record).EndTime;
                        flickeringRecord.Type = ((FlickeringEventRecord)record).Type;

                        flickeringRecord.Flickering_V12 = ((FlickeringEventRecord)record).V12;
                        flickeringRecord.Flickering_V23 = ((FlickeringEventRecord)record).V23;
                        flickeringRecord.Flickering_V31 = ((FlickeringEventRecord)record).V31;
                        flickeringRecord.Flickering_V1 = ((FlickeringEventRecord)record).V1;
                        flickeringRecord.Flickering_V2 = ((FlickeringEventRecord)record).V2;
                        flickeringRecord.Flickering_V3 = ((FlickeringEventRecord)record).V3;

                        flickeringRecord.InvalidData.AddRange(record.InvalidData);
                        returnRecord = flickeringRecord;
                    }

                    else if (record is TemperatureEventRecord)
                    {
                        var tempRecord = new FENROBEX.Node.Common.Data.ToStorage.TemperatureRecord();

                        // Temperature records keep only the end time, as EventTime.
                        tempRecord.EventTime = ((TemperatureEventRecord)record).EndTime;
                        tempRecord.InternalTempratureDSP = ((TemperatureEventRecord)record).DSP;
                        tempRecord.InternalTempraturePSU = ((TemperatureEventRecord)record).PSU;
                        tempRecord.ExternalTemprature = ((TemperatureEventRecord)record).ExternalTemperature;

                        tempRecord.InvalidData.AddRange(record.InvalidData);
                        returnRecord = tempRecord;
                    }

                    else if (record is FlickerTempEventRecord) //Flickering and temperature has to be put in a
                    { //RecordsOfRecords object, only in case where they are in the same PQZIP record.
                        var flickeringRecord = new FENROBEX.Node.Common.Data.ToStorage.FlickeringRecord();

                        flickeringRecord.EndTime = ((FlickerTempEventRecord)record).EndTime;
                        // The combined record carries no flicker type of its own, so the type is
                        // fixed to PST (EN50160 in an older enum), the 10-minute flicker of PQZIP files.
                        flickeringRecord.Type = FlickeringType.PST;

                        var tempRecord = new FENROBEX.Node.Common.Data.ToStorage.TemperatureRecord();

                        tempRecord.EventTime = ((FlickerTempEventRecord)record).EndTime;

                        // Sub-records other than flicker are cast to TemperatureEventRecord, so
                        // any other type throws InvalidCastException; if a kind appears twice the
                        // last values win, a missing kind leaves default values, and InvalidData
                        // is not copied.
                        foreach (var subRecord in ((FlickerTempEventRecord)record).Records)
                        {
                            if (subRecord is FlickeringEventRecord)
                            {
                                flickeringRecord.Flickering_V12 = ((FlickeringEventRecord)subRecord).V12;
                                flickeringRecord.Flickering_V23 = ((FlickeringEventRecord)subRecord).V23;
                                flickeringRecord.Flickering_V31 = ((FlickeringEventRecord)subRecord).V31;
                                flickeringRecord.Flickering_V1 = ((FlickeringEventRecord)subRecord).V1;
                                flickeringRecord.Flickering_V2 = ((FlickeringEventRecord)subRecord).V2;
                                flickeringRecord.Flickering_V3 = ((FlickeringEventRecord)subRecord).V3;
                            }
                            else
                            {
                                tempRecord.InternalTempratureDSP = ((TemperatureEventRecord)subRecord).DSP;
                                tempRecord.InternalTempraturePSU = ((TemperatureEventRecord)subRecord).PSU;
                                tempRecord.ExternalTemprature = ((TemperatureEventRecord)subRecord).ExternalTemperature;
                            }
                        }

                        // Both results travel as one RecordOfRecords, flicker first, so Import
                        // adds them as a single package item.
                        var returnRecordsOfRecords = new RecordOfRecords();
                        returnRecordsOfRecords.Records.Add(flickeringRecord);
                        returnRecordsOfRecords.Records.Add(tempRecord);
                        returnRecord = returnRecordsOfRecords;
                    }
                    else if (record is ComplianceEventRecord)
                    {
                        var complianceRecord = new FENROBEX.Node.Common.Data.ToStorage.ComplianceRecord();
                        // EndTime is stored into EndTimeTicks without conversion.
                        complianceRecord.EndTimeTicks = ((ComplianceEventRecord)record).EndTime;
                        complianceRecord.ComplianceCodes = ((ComplianceEventRecord)record).ComplianceCodes;
                        complianceRecord.Version = ((ComplianceEventRecord)record).Version;
                        complianceRecord.DurationInSeconds = ((ComplianceEventRecord)record).DurationInSeconds;
                        for (int i = 0; i < ((ComplianceEventRecord)record).ComplianceCodes.Length; i++)
                        {
                            complianceRecord.ComplianceCodes[i] = ((ComplianceEventRecord)record).ComplianceCodes[i];
                        }
                        complianceRecord.InvalidData.AddRange(record.InvalidData);
                        returnRecord = complianceRecord;
                    }
                }
                else
                {
                    // Reached by any record that is neither header, info, data nor event,
                    // including the bare Record instances that Import's error handlers pass in.
                    var emptyRecord = new FENROBEX.Node.Common.Data.ToStorage.ErrorRecord();
                    returnRecord = emptyRecord;
                }
            }
            return returnRecord;
        }

        /// <summary>
        /// Backing delegate for eNotifyFileSize; the custom accessors just combine and remove
        /// handlers on it, and the same pattern serves the other two events.
        /// </summary>
        event NotifyFileSize _FileSizeHandlers;
        /// <summary>
        /// Notify the user for the size of the file 
        /// </summary>
        public event NotifyFileSize eNotifyFileSize
        {
            add { _FileSizeHandlers += value; }
            remove { _FileSizeHandlers -= value; }
        }
        /// <summary>
        /// Handlers run synchronously on the thread calling Import, before any record is read.
        /// </summary>
        private void OnNotifyFileSize(long size)
        {
            if (_FileSizeHandlers != null)
            {
                _FileSizeHandlers(size);
            }
        }

        event NotifyNumOfRecordsRead _RecordsReadHandlers;
        /// <summary>
        /// Notify the user of the number of records we read so far 
        /// </summary>
        public event NotifyNumOfRecordsRead eNotifyNumOfRecordsRead
        {
            add { _RecordsReadHandlers += value; }
            remove { _RecordsReadHandlers -= value; }
        }
        private void OnNotifyNumOfRecordsRead(long size)
        {
            if (_RecordsReadHandlers != null)
            {
                _RecordsReadHandlers(size);
            }
        }

        event NotifyFinishedReading _FinishedReadingHandlers;
        /// <summary>
        /// Notifies the user that the reading has been finished.
        /// Returns true if the reading process has ended with an error.
        /// Returns false if no errors occurred during the reading process
        /// </summary>
        public event NotifyFinishedReading eNotifyFinishedReading
        {
            add { _FinishedReadingHandlers += value; }
            remove { _FinishedReadingHandlers -= value; }
        }
        private void OnNotifyFinishedReading()
        {
            // The writer is flushed before the length is read so that buffered text reaches the
            // file. The error flag is then simply whether anything was logged.
            _LogWriter.Flush();
            _ErrorLogFile.Refresh();

            // The log is never truncated between calls, so once anything is logged every later
            // Import call on this importer reports true.
            bool isError = _ErrorLogFile.Length > 0;

            if (_FinishedReadingHandlers != null)
            {
                _FinishedReadingHandlers(isError);
            }
        }
    }
}
