/*
 * Turns PQDIF input into FENROBEX record containers and writes FENROBEX record containers out as
 * PQDIF records. For streamed reading, InitiateEngine opens a reader, then GetNextRecord or
 * GetRecords is called until it returns null. When the reader runs out, GetNextRecord first
 * returns a single configuration record carrying the collected record info, then null on every
 * later call. For writing, SetWritterForComponent registers a stream and writer per component
 * point before the Create methods build and write records. StopTask sets a flag that those Create
 * methods check. _recordsInfo and _syncForTimeInterval carry state from one read call to the next,
 * while the per-record maps are rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks;
using System.IO;
using FENROBEX.PQDif;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using MathNet.Numerics.IntegralTransforms;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using MathNet.Numerics;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQZxml;
using ComponentMeasurementPoint = FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        #region Constants
        private const double MIN_DEVIATION_FOR_NEW_SYNC_INTERVAL_IN_SECONDS = 0.01;
        private const string PQDIF_APPLICATION = "Sapphire";
        private const string PQDIF_FILE_NAME = "PQSCADAGeneratedData";
        private const string DEFAULT_COMPONENT_VIRTUAL_NAME = "FENROBEX Component";
        private const double DEFAULT_NOMINAL_FREQUENCY = 50;
        private const string PQUBE_NAME = "PQube";
        private const string QUALITROL_NAME = "Qualitrol";

        /// <summary>
        /// The four IDs are distinct powers of two (1, 2, 4, 8), so each takes its own bit and any
        /// combination of them sums to a unique value, e.g. AN plus CN gives 5.
        /// </summary>
        private const int ID_PHASE_AN = 1;
        private const int ID_PHASE_BN = 2;
        private const int ID_PHASE_CN = 4;
        private const int ID_DUAL_MODE = 8;

        private const int MIN_CHANNEL_INSTANCE_VECTORS = 2;

        private const AvgCalculationType AVG_CALC_TYPE = AvgCalculationType.Arithmetic;

        private const double THRESHOLD_SIZE = 0.04;

        private const double MAX_DURATION_FOR_SHORT_INTERAPTION_IN_SECONDES = 60;

        private const int MIN_NUMBER_FOR_SAMPLE_WAVEFORM = 50;
        private const int MIN_NUM_OF_SAMPLES_IN_CYCLE = 10;
        private const double MAX_RMS_VALUE_IN_PERECNTAGE = 0.3;
        private const double FREQ_MULTIPLY_FACTOR = 100;
        private const uint FREQUENCY_CHANNEL = 192;
        private const string CHANNEL_NAME = "Channel ";

        private const int MINIMUM_NUMBER_OF_DIFFERENCE_IN_TIME_STMPS = 20;

        /// <summary>
        /// These constants are in seconds: one day is 86400, two hours 7200, one hour 3600, ten
        /// minutes 600 and one minute 60.
        /// </summary>
        private const double ONE_DAY_IN_SECS = 24 * 60 * 60;
        private const double TWO_HOURS_IN_SECS = 2 * 60 * 60;
        private const double ONE_HOUR_IN_SECS = 60 * 60;
        private const double TEN_MINUTES_IN_SECS = 10 * 60;
        private const double ONE_MINUTE_IN_SECS = 60;
        private const double MIN_DURATION_FOR_TIME_VECTOR_CHANGE_IN_PERCENTAGE = 0.01;

        private const double DEFAULT_NOMINAL_VOLTAGE = 230;
        private const double DEFAULT_NOMINAL_CURRENT = 5;

        #endregion

        #region Members
        private double _progress;
        /// <summary>
        /// This map and _syncIntervals are replaced with empty ones at the start of each
        /// GetNextRecord and GetRecords call, so they only hold state for the record or batch being
        /// converted.
        /// </summary>
        private Dictionary<int, List<double>> _baseDataRecIDToTimeStamps;
        private Dictionary<int, SyncInterval> _syncIntervals;
        private Dictionary<SyncInterval, SyncTimes> _syncIntervalTimes;
        /// <summary>
        /// Created by InitiateEngine and passed by ref to every conversion, so it carries values
        /// from one record to the next for the whole input stream.
        /// </summary>
        private List<double> _syncForTimeInterval;

        private FENROBEXRecordsContainer _recordsContainer;
        private InstantConfigurationRecord _configurationRecord;
        private SystemElectricalMappingByTime _electricalMapping;
        private Dictionary<PhaseMeasurementEnum, uint> _phaseToChannelNumber;
        private int _customParamsCounter;
        /// <summary>
        /// Created once in the constructor and never cleared, so info from every record read by
        /// this instance accumulates here, across InitiateEngine calls too.
        /// </summary>
        private PQDifRecordIfoContainer _recordsInfo;
        private bool _stopTask;
        private bool _writePQDIFInfoToRecord;

        /// <summary>
        /// Keeps each component point's output stream next to its writer, and the entry stays for
        /// the engine's lifetime.
        /// </summary>
        private Dictionary<ComponentMeasurementPoint, Tuple<FileStream, PQDIFWriter>> _pqdifWriterPerComponent;

        private PQDIFReader _pqdifReader;
        private int _recordCounter;
        private Guid _taskID;

        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;
        #endregion

        #region Contructor(s)
        /// <summary>
        /// Stores the four request callbacks as given and prepares an empty writer map. No reader
        /// exists yet, so reading calls made before InitiateEngine return null with a "no more
        /// records" log entry.
        /// </summary>
        public PQSPQDIFEngine(
            Action<byte[], Action<byte[]>> binaryAsyncRequest,
            Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest,
            Func<string, string> xmlRequest,
            Guid taskID)
        {
            _recordsInfo = new PQDifRecordIfoContainer();

            _taskID = taskID;

            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            _stopTask = false;
            _writePQDIFInfoToRecord = true;
            _pqdifWriterPerComponent = new Dictionary<ComponentMeasurementPoint, Tuple<FileStream, PQDIFWriter>>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Wraps the stream in a new reader and resets the record counter and sync state for a
        /// fresh read. _recordsInfo is left as it is.
        /// </summary>
        public void InitiateEngine(Stream pqdifInputStream, bool writePQDIFInfoToRecord)
        {
            _pqdifReader = new PQDIFReader(new StreamReader(pqdifInputStream), false);
            _writePQDIFInfoToRecord = writePQDIFInfoToRecord;
            _recordCounter = 0;
            _syncForTimeInterval = new List<double>();
            _syncIntervalTimes = new Dictionary<SyncInterval, SyncTimes>();
        }

        /// <summary>
        /// A point that is already registered keeps its first stream and writer, and a second call
        /// for it is ignored.
        /// </summary>
        public void SetWritterForComponent(ComponentMeasurementPoint compPoint, ref FileStream pqdifOutputStream)
        {
            if (!_pqdifWriterPerComponent.ContainsKey(compPoint))
            {
                var pqdifWriter = new PQDIFWriter(pqdifOutputStream, true);
                _pqdifWriterPerComponent.Add(compPoint, new Tuple<FileStream, PQDIFWriter>(pqdifOutputStream, pqdifWriter));
            }
        }


        /// <summary>
        /// Converts one PQDIF record per call. A read exception is logged and leaves record null,
        /// so a read error ends the stream just as reaching the end does.
        /// </summary>
        public FENROBEXRecordsContainer GetNextRecord(out List<string> log)
        {
            if (_pqdifReader == null)
            {
                log = new List<string>();
                log.Add("no more records");
                return null;
            }
            _baseDataRecIDToTimeStamps = new Dictionary<int, List<double>>();
            _syncIntervals = new Dictionary<int, SyncInterval>();

            _recordsContainer = new FENROBEXRecordsContainer();
            log = new List<string>();

            PQDIFRecord record = null;

            PQDifRecordInfo infoRecord;
            
            try
            {
                record = _pqdifReader.GetNextRecord();
            }
            catch (Exception ex)
            {
                log.Add(ex.Message);
            }

            // End of input disposes the reader and drops it, so the call after this one takes the
            // null-reader branch above.
            if (record == null)
            {
                _pqdifReader.Dispose();
                _pqdifReader = null;

                
    
                // The XML describes every record info gathered so far, and it is only stored in
                // the configuration when the InitiateEngine flag asked for it.
                string xmlContent = PQZxmlWriter.PQDIFRecordsToXML(_recordsInfo);


                ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();
                if (_writePQDIFInfoToRecord)
                    config.AddParamWithValue<string>(StandardConfigurationEnum.PQDIFInfoKey, xmlContent);
                config.AddParamWithValue<bool>(StandardConfigurationEnum.IsFromPqdif, true);

                InstantConfigurationRecord configrec = new InstantConfigurationRecord(null, config);


                FENROBEXRecordsContainer containerConfigRecord = new FENROBEXRecordsContainer();
                containerConfigRecord.AddRecord(configrec);
                return containerConfigRecord;
            }


            // The out parameter replaces log with the conversion's own list. The engine's record
            // counter is passed as the record's position.
            FENROBEXRecordsContainer newContainer = ConvertPQDIFRecordToPQZReord(record, _recordCounter, ref _syncForTimeInterval, out infoRecord, out log);
            // Record info and the PQDIF name are kept only when the conversion produced records,
            // but the counter below still advances for empty results.
            if (newContainer.RecordsCount != 0)
            {
                _recordsInfo.Add(infoRecord);
                _recordsInfo.PQDIFName = record.DataSourceRecords.First().NameDS;
            }

            _recordCounter++;

            return newContainer;
        }


        /// <summary>
        /// Reads records in batches. The loop checks the batch size before each conversion, and
        /// converted records reach the caller only through the _recordsContainer field, because
        /// nothing the conversion call returns is used.
        /// </summary>
        public FENROBEXRecordsContainer GetRecords(out List<string> log)
        {
            if (_pqdifReader == null)
            {
                log = new List<string>();
                log.Add("no more records");
                return null;
            }


            _baseDataRecIDToTimeStamps = new Dictionary<int, List<double>>();
            _syncIntervals = new Dictionary<int, SyncInterval>();
            // Unlike GetNextRecord, this call also clears the sync-interval times on each batch.
            _syncIntervalTimes = new Dictionary<SyncInterval, SyncTimes>();
            _recordsContainer = new FENROBEXRecordsContainer();


            PQDIFRecord record = null;
            log = new List<string>();
            try
            {
                record = _pqdifReader.GetNextRecord();
            }
            catch (Exception ex)
            {
                log.Add(ex.Message);
            }

            while (record != null && _recordsContainer.RecordsCount < 100)
            {
                PQDifRecordInfo infoRecord;

                // A record that starts a new set of data source records restarts the position
                // counter at 0.
                if (record.IsNewDataSourceRecords)
                    _recordCounter = 0;
                // Each conversion replaces log through its out parameter, so the returned log
                // holds only the last conversion's messages plus any read error logged after it.
                ConvertPQDIFRecordToOnePQZReord(record, _recordCounter, ref _syncForTimeInterval, out infoRecord, out log);
                _recordsInfo.Add(infoRecord);
                _recordsInfo.PQDIFName = record.DataSourceRecords.First().NameDS;
                _recordCounter++;
                try
                {
                    record = _pqdifReader.GetNextRecord();
                }
                catch (Exception ex)
                {
                    // A read failure ends the batch. The reader is not disposed here, so the next
                    // call reads from the same reader again.
                    record = null;
                    log.Add(ex.Message);
                }
            }

            // An empty batch returns null and not an empty container.
            if (_recordsContainer.RecordsCount == 0)
                return null;
            return _recordsContainer;
        }

        /// <summary>
        /// Reads the whole stream and then converts it, so a read error partway keeps the records
        /// read before it, and both logs are merged in order.
        /// </summary>
        public FENROBEXRecordsContainer CreateRecordsFromPQDIFDataFile(Stream pqdifInputStream, out List<string> log)
        {
            List<string> log1 = null;
            List<PQDIFRecord> records = ReadPQDIFRecordFromStream(pqdifInputStream, out log1);

            List<string> log2 = null;
            FENROBEXRecordsContainer container = CreateFENROBEXRecordsContainerFromPQDIFRecord(records, out log2);

            log = new List<string>();
            if (log1 != null)
                log.AddRange(log1);
            if (log2 != null)
                log.AddRange(log2);
            return container;
        }

        /// <summary>
        /// The stop flag is checked before the record is built and again before it is written. A
        /// null record is not written.
        /// </summary>
        public void CreatePQDIFFileFromPQZ(ComponentMeasurementPoint componentPoint, string pqdifConfiguration, FENROBEXRecordsContainer PQZrecords, out List<string> log, EventBase eventBase = null)
        {
            log = new List<string>();
            if (_stopTask) return;

            List<string> log1 = null;
            PQDIFRecord pqdifRecord = CreatePQDIFRecordFromPQZRecordsContainer(componentPoint.SelectedCompID, pqdifConfiguration, PQZrecords, out log1, eventBase);

            List<string> log2 = null;
            if (_stopTask) return;
            if (pqdifRecord != null)
                WritePqdifRecordToStream(componentPoint, pqdifRecord, out log2);

            // log is replaced with a fresh list here, so the result holds only the build and write
            // messages.
            log = new List<string>();
            if (log1 != null)
                log.AddRange(log1);
            if (log2 != null)
                log.AddRange(log2);

        }
        /// <summary>
        /// Follows the same stop checks, null handling and log merging as CreatePQDIFFileFromPQZ,
        /// but builds the record from the event and the two optional event sets.
        /// </summary>
        public void CreatePQDIFFileFromPQZForEventSummary(ComponentMeasurementPoint componentPoint, string pqdifConfiguration, FENROBEXRecordsContainer PQZrecords, out List<string> log, PQEvent eventBase = null, HashSet<EventBase> eventsToWrite = null, HashSet<EventClass> eventsToExport = null)
        {
            log = new List<string>();
            if (_stopTask) return;

            List<string> log1 = null;
            PQDIFRecord pqdifRecord = CreatePQDIFRecordForEventSummaryFromPQEvent(componentPoint.SelectedCompID, pqdifConfiguration, PQZrecords, out log1, eventBase, eventsToWrite, eventsToExport);

            List<string> log2 = null;
            if (_stopTask) return;
            if (pqdifRecord != null)
                WritePqdifRecordToStream(componentPoint, pqdifRecord, out log2);

            log = new List<string>();
            if (log1 != null)
                log.AddRange(log1);
            if (log2 != null)
                log.AddRange(log2);

        }

        /// <summary>
        /// Guid.Empty is passed as the component ID, and the record goes straight to the caller's
        /// stream without using the per-component writers.
        /// </summary>
        public void CreatePQDIFFileFromPQZWithoutComponent(string pqdifConfiguration, FENROBEXRecordsContainer PQZrecords, Stream outputStream, out List<string> log)
        {
            log = new List<string>();
            if (_stopTask) return;
            List<string> log1 = null;
            PQDIFRecord pqdifRecord = CreatePQDIFRecordFromPQZRecordsContainer(Guid.Empty, pqdifConfiguration, PQZrecords, out log1);

            if (_stopTask) return;
            List<string> log2 = null;
            if (_stopTask) return;
            if (pqdifRecord != null)
                WritePqdifRecordToStreamWithoutComponent(pqdifRecord, outputStream, out log2);

            log = new List<string>();
            if (log1 != null)
                log.AddRange(log1);
            if (log2 != null)
                log.AddRange(log2);
        }

        public List<PQDifRecordInfo> GetRecordNameAndParametersFromFile(Stream pqdifInputStream)
        {
            List<PQDifRecordInfo> records = new List<PQDifRecordInfo>();

            List<string> log = null;
            List<PQDIFRecord> pqdifRecords = ReadPQDIFRecordFromStream(pqdifInputStream, out log);

            // Each record's index in the file is passed as its position. Read errors are gathered
            // in log but not returned.
            for (int i = 0; i < pqdifRecords.Count; i++)
            {
                var rec = pqdifRecords[i];
                PQDifRecordInfo info = GetRecordNameAndParameters(rec, i);
                records.Add(info);
            }

            return records;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unregistered point. The entry
        /// stays in the map after its writer is disposed.
        /// </summary>
        public void DisposeComponentWriter(ComponentMeasurementPoint compPoint)
        {
            if (_pqdifWriterPerComponent[compPoint].Item2 != null)
                _pqdifWriterPerComponent[compPoint].Item2.Dispose();
        }

        /// <summary>
        /// Nothing in this class clears the flag, and it only affects the Create methods, not
        /// reading.
        /// </summary>
        public void StopTask()
        {
            _stopTask = true;
        }

        public double PercentRead
        {
            get
            {
                // Reports 1 when no reader exists, which is both before InitiateEngine and after
                // GetNextRecord has reached the end.
                if (_pqdifReader != null)
                    return _pqdifReader.PercentRead;
                else
                    return 1;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each call opens its own reader, independent of _pqdifReader, and reads until
        /// GetNextRecord returns null or throws.
        /// </summary>
        private List<PQDIFRecord> ReadPQDIFRecordFromStream(Stream pqdifInputStream, out List<string> log)
        {
            List<string> log1 = new List<string>();
            PQDIFReader pqdifReader = new PQDIFReader(new StreamReader(pqdifInputStream), false);

            List<PQDIFRecord> records = null;
            try
            {
                records = new List<PQDIFRecord>();
                PQDIFRecord rec = pqdifReader.GetNextRecord();
                while (rec != null)
                {
                    records.Add(rec);
                    rec = pqdifReader.GetNextRecord();
                }
            }
            catch (Exception ex1)
            {
                log1.Add(ex1.Message);
            }
            log = log1;
            return records;
        }

        /// <summary>
        /// Uses a local sync list, so converting a whole file leaves the streaming
        /// _syncForTimeInterval untouched. Each record's list index becomes its position.
        /// </summary>
        public FENROBEXRecordsContainer CreateFENROBEXRecordsContainerFromPQDIFRecord(List<PQDIFRecord> pqdifRecords, out List<string> log)
        {
            log = new List<string>();

            FENROBEXRecordsContainer container = new FENROBEXRecordsContainer();
            List<double> _syncForTimeInterval2 = new List<double>();

            for (int i = 0; i < pqdifRecords.Count; i++)
            {
                PQDIFRecord pqdifRecord = pqdifRecords[i];
                List<string> log1 = null;
                PQDifRecordInfo info;
                FENROBEXRecordsContainer cont = ConvertPQDIFRecordToPQZReord(pqdifRecord,i, ref _syncForTimeInterval2, out info, out log1);
                container.AddRecords(cont);
                // Unlike GetNextRecord, info is added for every record, even when the conversion
                // produced no records.
                _recordsInfo.Add(info);
                log.AddRange(log1);
            }
            return container;
        }
        #endregion
    }
}
