/*
 * Turns a PQZIP binary stream into FENROBEX records that callers pull one at a time through
 * GetNextRecord, and also exposes file-level facts such as start and end times with their offsets,
 * sequence numbers, close reason and reading progress. GetNextRecord hands out results from the
 * shared _records queue. When it needs more, it calls Read for the next PQZIP record, converts
 * event records as they appear, and calls BuildBasePQZAndConfigurationRecords at the end of input
 * or when _doFlush is set. The stream constructor assigns the reader's defaults and then calls
 * Open, so the properties and GetNextRecord are used on an already opened reader. Two mapping
 * helpers translate a BinaryParameter into a physical or a virtual channel number, and a topology
 * table decides which tags get a single virtual channel.
 */
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.PQZIP.Records;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using static FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using FENROBEX.Server.Common.Node.PQZIP;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.PQZIP
{
    /// <summary>
    /// The main reader for the PQZIP Reader 
    /// </summary>
    public partial class PQZIPReader : BinaryReaderAPI
    {
        /// <summary>
        /// Max files that will in a buffer before converting. 
        /// After every 100 recordes the pqz will try to be processed
        /// The reason for this action is that that the next data could also be injected to the Base records
        /// So we we build the records together and after we convert it.
        /// </summary>
        private const int NUMBER_OF_RECORDS_TO_PROCESS_AT_ONCE = 100;

        private const int BITS_IN_USHORT = 16;

        /// <summary>
        /// Equals PQZ_DIGITAL_DATA_LENGTH_IN_USHORTS times BITS_IN_USHORT (8 × 16) and also
        /// PQZ_DIGITAL_DATA_LENGTH_IN_BYTES times NUM_OF_BITS_IN_BYTE (16 × 8), so these related
        /// constants have to change together.
        /// </summary>
        private const int BITS_ALLOWED_IN_PQZ_DIGITAL_DATA = 128;

        private const int PQZ_DIGITAL_DATA_LENGTH_IN_USHORTS = 8;

        /// <summary>
        /// The same digital block counted in bytes: 8 ushorts × 2 bytes = 16.
        /// </summary>
        private const int PQZ_DIGITAL_DATA_LENGTH_IN_BYTES = 16;

        private const int NUM_OF_BITS_IN_BYTE = 8;

        /// <summary>
        /// Physical channel number that ConvertBinaryParameterToPhysicalChannelNumber returns for
        /// BinaryParameter.VN, placed between V3 (35) and I1 (37) in that numbering.
        /// </summary>
        private const uint VOLTAGE_NOMINAL_CHANNELS_NUMBER = 36;

        private const byte ZEROBYTE = 0x00;

        private const byte ALLONESBYTE = 0xff;

        /// <summary>
        /// User name for channels
        /// </summary>
        private const string CHANNEL_NAME = "User";

        private const string DIGITAL_INPUT = "Digital input ";

        private const string DIGITAL_OUTPUT = "Digital output ";

        private const string RELAY = "Relay ";

        private const string ANALOG_INPUT = "Analog Input ";

        private const string ANALOG_OUTPUT = "Analog output ";

        /// <summary>
        /// Technology of G4500
        /// </summary>
        private const int PORTABLE_TECHNOLOGY_G4500 = 4500;

        /// <summary>
        /// G3500 Technology
        /// </summary>
        private const int PORTABLE_TECHNOLOGY_G3500 = 4300;

        /// <summary>
        /// Physical channel number returned for BinaryParameter.Frequency, lying between the
        /// digital output base 150 and the relay base 210 used by the same mapping.
        /// </summary>
        private const uint FREQUENCY_CHANNEL = 194;

        private const uint A2DFACTOR = 24;

        private const string TEMP_DSP = "TEMPDSP";

        private const string TEMP_PSU = "TEMPPSU";

        private const string TEMP_EXTERNAL = "TEMPEXTERNAL";

        private const int MAX_PQZIP_VERSION = 3;

        private const int PQZIP_UNIQUE_ID = 38692;

        private const double MAXIMUM_AVARAGE_FREQUENCY = 80;

        private const double MINIMUM_AVARAGE_FREQUENCY = 30;

        private const long MAX_RECORD_TIME_GAP = 300000;

        /// <summary>
        /// A public const, so assemblies that read it compile its value into their own code;
        /// changing it also means rebuilding those callers.
        /// </summary>
        public const double MAX_DATARECORD_TIMEDRIFT_RATIO = 0.1;

        private const int MAX_NUMBER_OF_RECORDS_TO_DO_FLUSH = 100;

        private const long MAX_DIF_FOR_FRAGMENTED_CHUNKS = 10;

        private const double MAX_FREQUENCY = 100;

        private const int ANALOG_32_FACTOR = 32;

        private const int ANALOG_16_FACTOR = 16;

        private const float MIN_VALUE = 0.004f;

        private const float MAX_VALUE = 0.02f;

        /// <summary>
        /// Holds the enum member name of GeneratedByEnum.DEVICE as text and is computed once per
        /// reader instance.
        /// </summary>
        private readonly string DEVICE_GENERATOR_NAME = GeneratedByEnum.DEVICE.ToString();

        /// <summary>
        /// This list and the next four each hold channel numbers for one topology; readonly fixes
        /// only the list reference, so the contents can still be changed through it.
        /// </summary>
        private readonly List<uint> DISABLE_CHANNELS_WYE = new List<uint>()
        {
            10,
            15,
            16,
            17
        };

        private readonly List<uint> DISABLE_CHANNELS_DELTA = new List<uint>()
        {
            4,
            8,
            10
        };

        private readonly List<uint> DISABLE_CHANNELS_LN = new List<uint>()
        {
            2,
            3,
            6,
            7,
            10,
            12,
            13,
            14,
            15,
            16,
            17,
        };

        private readonly List<uint> DISABLE_CHANNELS_LL = new List<uint>()
        {
            3,
            4,
            7,
            8,
            10,
            13,
            14,
            16,
            17,
        };

        private readonly List<uint> DISABLE_CHANNELS_2PHASETR = new List<uint>()
        {
            3,
            7,
            10,
            12,
            13,
            14,
            15,
            16,
            17
        };

        private readonly TimeSpan MAX_ENERGY_RECORD_DURATION = TimeSpan.FromHours(10);

        /// <summary>
        /// The warning threshold of 150 ms is far below the 10 s MAX_ERROR_DRIFT, so a drift can
        /// pass the first limit without reaching the second.
        /// </summary>
        private readonly TimeSpan MAX_WARNING_DRIFT = TimeSpan.FromMilliseconds(150);

        private readonly TimeSpan MAX_ERROR_DRIFT = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Queue of converted output records; every return path in GetNextRecord takes and removes
        /// index 0, so records leave in the order they were added.
        /// </summary>
        private FENROBEXRecordsContainer _records = new FENROBEXRecordsContainer();

        /// <summary>
        /// Base data record is the 
        /// 1) the first device record
        /// 2) all configurations 
        /// 3) digital configs 
        /// 4) zero configurationss that are base record like dsp,psu,bsp...
        /// </summary>
        private BaseDataRecord _baseDataRec;

        /// <summary>
        /// Backs the public IsInfoRecordReturned property, which callers can both read and set.
        /// </summary>
        private bool _IsInfoRecordReturned = false;

        /// <summary>
        /// Used to know if the reader is still open
        /// </summary>
        private bool _IsStreamReaderOpen = false;

        /// <summary>
        /// Info record holds all config. shabat,lastconfig retiving,record time drift over 4 hours and over 300 seconds
        /// config change in the acquisition record and so on
        /// 
        /// </summary>
        private InfoRecord _LastInfoRecord = null;

        /// <summary>
        /// Starts as "###" in the stream constructor until the FileName setter replaces it.
        /// </summary>
        private string _FileName;

        private bool _AllowFragmantation;

        /// <summary>
        /// This flag disable error message
        /// </summary>
        private bool _DisableFormatException;

        private bool _ReadG4KInitEvents = false;

        private bool _ReadG4KDebugEvents = false;

        private byte _FileVersion;

        private int _SessionSequence;

        private int _FileSequence;

        /// <summary>
        /// _RTCStart, _RTCEnd and their offsets are tick counts: the time properties pass them
        /// straight to new DateTime(long) and new TimeSpan(long).
        /// </summary>
        private long _RTCStart;

        private long _RTCStartOffset;

        private long _RTCEnd;

        private long _RTCEndOffset;

        private PQZIPFileCloseReason _CloseReason;

        private Endian _Endian;

        private CompressionType _Compression;

        private int _MaximimBlockLengthInSeconds;

        private DataRecord _LastRawDataRecord = null;

        /// <summary>
        /// Created in the stream constructor only; a reader built with the parameterless
        /// constructor leaves this and _RecordTypes null.
        /// </summary>
        private List<Record> _RecordBuffer;

        private FileHeaderRecord _Header;

        private int _CurrentBufferIndex = 0;

        private int _RecordCount = 0;

        private bool _ReadHeaderAndInfoRecordsOnly = false;

        private List<PQZIPRecordType> _RecordTypes;

        private bool _HasErrors = false;

        private uint _lastVoltageChannel;

        private uint _lastCurrentChannel;

        private int _infoRecordCounter = 0;

        /// <summary>
        /// Maps an int key to a set of DataRecord objects; the HashSet keeps any one record at most
        /// once per key.
        /// </summary>
        private Dictionary<int, HashSet<DataRecord>> _infroRecordToDataRecord;

        private int _lastTechnology = 0;

        /// <summary>
        /// When true, the next GetNextRecord call runs the base-record build with the flush flag
        /// even if Read returned a record; GetNextRecord clears it after each build.
        /// </summary>
        private bool _doFlush = false;

        /// <summary>
        /// Sets up the reader for the given stream: an empty base record, fragmentation allowed,
        /// format exceptions disabled, empty buffers and maps, a placeholder file name, then Open.
        /// </summary>
        public PQZIPReader(Stream stream)
            : base(stream)
        {
            _baseDataRec = new BaseDataRecord(null, PQZStatus.OK, PQZDateTime.MaxValue, PQZDateTime.MinValue);
            _AllowFragmantation = true;
            _RecordBuffer = new List<Record>();
            _DisableFormatException = true;
            _RecordTypes = new List<PQZIPRecordType>();
            _FileName = "###";
            _infroRecordToDataRecord = new Dictionary<int, HashSet<DataRecord>>();
            // Runs after all defaults above are assigned, so any of them it touches already hold
            // their starting values.
            Open();
        }

        /// <summary>
        /// Wraps an empty MemoryStream and skips the other constructor's setup: Open is not called
        /// and _baseDataRec, _RecordBuffer, _RecordTypes and _infroRecordToDataRecord stay null,
        /// while fields with initializers such as _records are still created.
        /// </summary>
        public PQZIPReader()
            : base(new MemoryStream())
        {

        }

        public FileHeaderRecord Header
        {
            get { return _Header; }
        }

        public bool IsInfoRecordReturned
        {
            get { return _IsInfoRecordReturned; }
            set { _IsInfoRecordReturned = value; }
        }
        /// <summary>
        /// The file start time
        /// </summary>
        public DateTime FileStartTime
        {
            // Reads _RTCStart as ticks; a negative value or one beyond DateTime.MaxValue.Ticks
            // makes the constructor throw ArgumentOutOfRangeException.
            get { return new DateTime(_RTCStart); }
        }

        /// <summary>
        /// The file start time with offset
        /// </summary>
        public DateTime FileStartTimeWithOffset
        {
            get
            {
                // Only a combined value of exactly -1 is reported as DateTime.MinValue instead of
                // throwing; for example start 0 with offset -1 gives MinValue, while a sum of -2
                // still reaches new DateTime and throws.
                if (RTCStartWithOffset == -1)
                {
                    return DateTime.MinValue;
                }
                return new DateTime(RTCStartWithOffset);
            }
        }

        /// <summary>
        /// File start time offset
        /// </summary>
        public TimeSpan FileStartTimeOffset
        {
            get { return new TimeSpan(_RTCStartOffset); }
        }

        /// <summary>
        /// File end date
        /// </summary>
        public DateTime FileEndTime
        {
            get { return new DateTime(_RTCEnd); }
        }

        /// <summary>
        /// File end time with offset
        /// </summary>
        public DateTime FileEndTimeWithOffset
        {
            get
            {
                // Same -1 check as FileStartTimeWithOffset, applied to _RTCEnd plus _RTCEndOffset.
                if (RTCEndWithOffset == -1)
                {
                    return DateTime.MinValue;
                }
                return new DateTime(RTCEndWithOffset);
            }
        }

        /// <summary>
        /// Time offset for the file end
        /// </summary>
        public TimeSpan FileEndTimeOffset
        {
            get { return new TimeSpan(_RTCEndOffset); }
        }

        public int FileSequence
        {
            get { return _FileSequence; }
        }

        public int SessionSequence
        {
            get { return _SessionSequence; }
        }


        private long RTCStartWithOffset
        {
            // Both terms are ticks, so the sum is the offset-adjusted start in ticks; for example
            // 1,000 + 500 = 1,500.
            get { return _RTCStart + _RTCStartOffset; }
        }

        private long RTCEndWithOffset
        {
            get { return _RTCEnd + _RTCEndOffset; }
        }

        /// <summary>
        /// Close reason
        /// </summary>
        public PQZIPFileCloseReason CloseReason
        {
            get { return _CloseReason; }
        }

        /// <summary>
        /// is the reader in eof
        /// </summary>
        public bool IsEof
        {
            // Relies on a seekable stream, since Stream.Length and Position throw
            // NotSupportedException otherwise; true only when the position is exactly at the end.
            get { return BaseStream.Length == BaseStream.Position; }
        }

        public override double ReadingPercentage
        {
            get
            {
                // Gives a fraction rather than a percentage: position 250 of a 1,000-byte stream
                // yields 0.25. For an empty stream this is 0.0 / 0.0, which in double arithmetic
                // is NaN.
                return (double)BaseStream.Position / (double)BaseStream.Length;
            }
        }

        /// <summary>
        /// The last info record in the file
        /// </summary>
        public InfoRecord LastInfoRecord
        {
            get
            {
                return _LastInfoRecord;
            }
        }

        /// <summary>
        /// For pqzip purpose
        /// </summary>
        public bool ReadHeaderAndInfoRecordsOnly
        { get { return _ReadHeaderAndInfoRecordsOnly; } set { _ReadHeaderAndInfoRecordsOnly = value; } }

        /// <summary>
        /// Contains all file records
        /// </summary>
        public List<PQZIPRecordType> AvailableRecordTypes
        {
            // Returns the reader's own list instance, so callers see later changes to it and can
            // alter it.
            get { return _RecordTypes; }
            private set { _RecordTypes = value; }
        }

        public string FileName
        {
            get { return _FileName; }

            set { _FileName = value; }
        }

        /// <summary>
        /// If there were errors while converting the PQZIP to PQZ
        /// </summary>
        public bool HasErrors
        {
            get { return _HasErrors; }
        }

        /// <summary>
        /// Returns Success with one record, Fail with collected messages, or EndOfStream when
        /// nothing is left. Queued records come first; otherwise it reads ahead, converts event
        /// records, and falls back to building base and configuration records.
        /// </summary>
        public override ReadRecordStatus GetNextRecord(out FENROBEXRecordBase record)
        {
            record = null;
            ReadRecordStatus readRecordStatus = new ReadRecordStatus();
            readRecordStatus.Status = RecordCode.Success;
            // Serves straight from the queue only when more than one record waits; with exactly
            // one queued, the call reads further before returning it, so a lone queued record
            // waits for the next read or build step.
            if (_records.RecordsCount > 1)
            {
                record = _records.GetRecord(0);
                _records.RemoveRecord(0);
                return readRecordStatus;
            }
            try
            {
                #region Read/Convert records
                Record mediumRecord = null;
                mediumRecord = Read();//Read the next PQZIP record
                // A null from Read is treated here as end of input; either that or a pending flush
                // request sends the call into the base-record build.
                if (mediumRecord == null || _doFlush)// if the record is empty than it is the end of the file, so we take the base records and convert them
                {
                    #region Read file ebd records (convert base records,close base records,add last init event record)

                    List<String> errors;
                    // The build fills errors; any entry turns the whole call into Fail with every
                    // message attached and no record returned.
                    BuildBasePQZAndConfigurationRecords(_doFlush, out errors);//Convert all known records
                    // Cleared right after the build, so one flush request triggers one flushed
                    // build only.
                    _doFlush = false;

                    if (errors.Count > 0)//if there are errors
                    {
                        readRecordStatus.Status = RecordCode.Fail;
                        foreach (var error in errors)
                        {
                            readRecordStatus.AddMessage(error);
                        }
                        return readRecordStatus;
                    }
                    else if (_records.RecordsCount > 0)//if no errors and there are records woth returning
                    {
                        record = _records.GetRecord(0);
                        _records.RemoveRecord(0);
                        return readRecordStatus;
                    }
                    else//if no ereor and no recoders
                    {
                        readRecordStatus.Status = RecordCode.EndOfStream;
                        return readRecordStatus;
                    }
                    #endregion
                }
                // Data records produce no output here; reading continues past them until a
                // non-data record or null comes back, and a null then falls through to the queue
                // check below.
                while (mediumRecord != null && mediumRecord is DataRecord)
                {
                    mediumRecord = Read();
                }
                // Only event records are converted at this point; any other record type ends this
                // step without adding output.
                if (mediumRecord != null && mediumRecord is EventRecord)
                {
                    var eventRec = mediumRecord as EventRecord;
                    ConvertEventRecords(eventRec);// Convert event records if found.
                }
                #endregion
            }
            catch (Exception e)
            {
                // An exception from reading or converting becomes a Fail status carrying only its
                // message; anything already queued in _records stays there for later calls.
                readRecordStatus.Status = RecordCode.Fail;
                readRecordStatus.AddMessage(e.Message);
                return readRecordStatus;
            }

            // The queue may now hold records from the event conversion or the single record
            // skipped at the top, and the first one is returned.
            if (_records.RecordsCount > 0)
            {
                record = _records.GetRecord(0);
                _records.RemoveRecord(0);
                return readRecordStatus;
            }

            List<string> immediateErrors;
            // Nothing is queued yet, so a non-flushing build runs and the call returns its errors,
            // its first record, or EndOfStream if it produced nothing.
            BuildBasePQZAndConfigurationRecords(false, out immediateErrors);
            _doFlush = false;

            if (immediateErrors.Count > 0)
            {
                readRecordStatus.Status = RecordCode.Fail;
                foreach (var error in immediateErrors)
                {
                    readRecordStatus.AddMessage(error);
                }
                return readRecordStatus;
            }
            else if (_records.RecordsCount > 0)
            {
                record = _records.GetRecord(0);
                _records.RemoveRecord(0);
                return readRecordStatus;
            }
            else
            {
                readRecordStatus.Status = RecordCode.EndOfStream;
                return readRecordStatus;
            }

        }

        /// <summary>
        /// Converts binary parmeter meaning device channel to physical channel number
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private uint ConvertBinaryParameterToPhysicalChannelNumber(BinaryParameter param)
        {
            // Fixed mapping: V1–V3 give 33–35, VN 36, I1–IN 37–40, I5 41, V5 42, Vdc 43 and
            // V12–V31 44–46, while the IO groups get bases 100, 150, 210, 260 and 300, user values
            // 350 and frequency 194. For example I2 maps to 38, and any other parameter throws
            // NotSupportedException.
            switch (param)
            {
                case BinaryParameter.V1: return 33;
                case BinaryParameter.V2: return 34;
                case BinaryParameter.V3: return 35;
                case BinaryParameter.VN: return VOLTAGE_NOMINAL_CHANNELS_NUMBER;
                case BinaryParameter.I1: return 37;
                case BinaryParameter.I2: return 38;
                case BinaryParameter.I3: return 39;
                case BinaryParameter.IN: return 40;
                case BinaryParameter.I5: return 41;
                case BinaryParameter.V5: return 42;
                case BinaryParameter.Vdc: return 43;
                case BinaryParameter.V12: return 44;
                case BinaryParameter.V23: return 45;
                case BinaryParameter.V31: return 46;
                case BinaryParameter.IODigitalInput: return 100;
                case BinaryParameter.IODigitalOutput: return 150;
                case BinaryParameter.IORelay: return 210;
                case BinaryParameter.IOAnalogInput: return 260;
                case BinaryParameter.IOAnalogOutput: return 300;
                case BinaryParameter.UserValues: return 350;
                case BinaryParameter.Frequency: return FREQUENCY_CHANNEL;
                default:
                    throw new NotSupportedException("Not suppoerted parameter : " + param.ToString());
            }
        }

        /// <summary>
        /// Converts binary parmeter meaning device channel to virtual channel number
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private uint ConvertBinaryParameterToVirtualChannelNumber(BinaryParameter param)
        {
            // Only V1 through Vdc have virtual numbers, 1–11 in the same order as physical 33–43,
            // so here virtual equals physical minus 32 (IN: 40 − 32 = 8). Line-to-line voltages,
            // IO groups, user values and frequency throw NotSupportedException.
            switch (param)
            {
                case BinaryParameter.V1: return 1;
                case BinaryParameter.V2: return 2;
                case BinaryParameter.V3: return 3;
                case BinaryParameter.VN: return 4;
                case BinaryParameter.I1: return 5;
                case BinaryParameter.I2: return 6;
                case BinaryParameter.I3: return 7;
                case BinaryParameter.IN: return 8;
                case BinaryParameter.I5: return 9;
                case BinaryParameter.V5: return 10;
                case BinaryParameter.Vdc: return 11;

                default:
                    throw new NotSupportedException("Not suppoerted parameter : " + param.ToString());
            }
        }

        /// <summary>
        /// True if the given parameter needs to be converted as a single virtual channel.
        /// This is PQView legacy.
        /// </summary>
        /// <returns></returns>
        private bool IsSingleVirtualChannelNeeded(NetworkTopology topology, TagConfigEnum tag)
        {
            // Each listed topology returns true only for its own tag set; for example Delta with
            // V2N gives true but Delta with I1 gives false. A topology with no case of its own
            // returns true for every tag.
            switch (topology)
            {
                case NetworkTopology.SingleLN:
                    if (tag == TagConfigEnum.I1 || 
                        tag == TagConfigEnum.IN || 
                        tag == TagConfigEnum.V1N || 
                        tag == TagConfigEnum.Vab || 
                        tag == TagConfigEnum.Iab || 
                        tag == TagConfigEnum.VN || 
                        tag == TagConfigEnum.VDC)
                    {
                        return true;
                    }
                    return false;
                // The SingleLL set is Iab, VN, VDC, V1N and V2N; the Delta case below adds only
                // V3N to it.
                case NetworkTopology.SingleLL:
                    if (tag == TagConfigEnum.Iab || 
                        tag == TagConfigEnum.VN || 
                        tag == TagConfigEnum.VDC || 
                        tag == TagConfigEnum.V1N ||  
                        tag == TagConfigEnum.V2N)
                    {
                        return true;
                    }
                    return false;
                case NetworkTopology.Delta:
                    if (tag == TagConfigEnum.Iab || 
                        tag == TagConfigEnum.VN || 
                        tag == TagConfigEnum.VDC || 
                        tag == TagConfigEnum.V1N || 
                        tag == TagConfigEnum.V2N || 
                        tag == TagConfigEnum.V3N)
                    {
                        return true;
                    }
                    return false;
                // Two_Phase_TR takes every SingleLN tag plus I2 and V2N.
                case NetworkTopology.Two_Phase_TR:
                    if (tag == TagConfigEnum.I1 || 
                        tag == TagConfigEnum.I2 || 
                        tag == TagConfigEnum.IN || 
                        tag == TagConfigEnum.V1N || 
                        tag == TagConfigEnum.V2N || 
                        tag == TagConfigEnum.Vab || 
                        tag == TagConfigEnum.Iab || 
                        tag == TagConfigEnum.VN || 
                        tag == TagConfigEnum.VDC)
                    {
                        return true;
                    }
                    return false;
                default:
                    return true;
            }

        }

    }
}
