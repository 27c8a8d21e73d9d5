using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Compression.Zlib;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.PQZIP.Exceptions;
using FENROBEX.PQZIP.Records;
using FENROBEX.PQZIP.SignalDescriptors;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Node.PQZIP;
using static FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using EventRecord = FENROBEX.PQZIP.Records.EventRecord;
using StorageEventRecord = FENROBEX.Server.Common.Data.FromStorage.EventRecord;

namespace FENROBEX.PQZIP
{
    /// <summary>
    /// Reads back a PQZIP stream in the layout PQZIPStreamWriter writes it: the file header, then
    /// info, data and event records, one record per Read call (null at the end of the stream).
    /// A data record's signals are merged into one block, so a signal can be split out only when its
    /// block carries its own length; a signal block that does not is reported as a faulty record.
    /// </summary>
    public class PQZIPStreamReader : BinaryReader
    {
        private const string PQ_EVENT_CODE_PREFIX = "G4K_PQ_";

        private FileHeaderRecord _Header;
        private InfoRecord _LastInfoRecord;
        private bool _IsInfoRecordReturned;
        private bool _ReadHeaderAndInfoRecordsOnly;
        private bool _AllowFragmantation;
        private bool _ThrowFormatExceptions;
        private bool _IsOpen;
        private List<PQZIPRecordType> _RecordTypes;
        private string _FileName;
        private SolsaVelLog _Logger;

        public PQZIPStreamReader(Stream stream)
            : this(stream, true, true)
        {
        }

        /// <summary>
        /// With ThrowFormatExceptions false, a record that cannot be read ends the reading (Read
        /// returns null) instead of throwing.
        /// </summary>
        public PQZIPStreamReader(Stream stream, bool AllowFragmantation, bool ThrowFormatExceptions)
            : base(stream)
        {
            _AllowFragmantation = AllowFragmantation;
            _ThrowFormatExceptions = ThrowFormatExceptions;
            _RecordTypes = new List<PQZIPRecordType>();
            _FileName = string.Empty;
        }

        #region Properties

        public FileHeaderRecord Header { get { return _Header; } }

        public InfoRecord LastInfoRecord { get { return _LastInfoRecord; } }

        public bool IsInfoRecordReturned
        {
            get { return _IsInfoRecordReturned; }
            set { _IsInfoRecordReturned = value; }
        }

        /// <summary>
        /// When set, Read returns only the info records and skips the others.
        /// </summary>
        public bool ReadHeaderAndInfoRecordsOnly
        {
            get { return _ReadHeaderAndInfoRecordsOnly; }
            set { _ReadHeaderAndInfoRecordsOnly = value; }
        }

        public bool AllowFragmantation { get { return _AllowFragmantation; } }

        /// <summary>
        /// The record types met so far, each once, in the order first met.
        /// </summary>
        public List<PQZIPRecordType> AvailableRecordTypes { get { return _RecordTypes; } }

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        public SolsaVelLog Logger
        {
            get { return _Logger; }
            set { _Logger = value; }
        }

        public PQZIPFileCloseReason CloseReason
        {
            get { return (PQZIPFileCloseReason)_Header.ReasonForClosingFile; }
        }

        public DateTime FileStartTime { get { return new DateTime(_Header.RTCStart); } }

        public TimeSpan FileStartTimeOffset { get { return new TimeSpan(_Header.RTCStartOffset); } }

        public DateTime FileStartTimeWithOffset { get { return new DateTime(_Header.RTCStart + _Header.RTCStartOffset); } }

        public DateTime FileEndTime { get { return new DateTime(_Header.RTCEnd); } }

        public TimeSpan FileEndTimeOffset { get { return new TimeSpan(_Header.RTCEndOffset); } }

        public DateTime FileEndTimeWithOffset { get { return new DateTime(_Header.RTCEnd + _Header.RTCEndOffset); } }

        /// <summary>
        /// Part of the stream read so far, as a fraction from 0 to 1 (as PQDifReader.PercentRead).
        /// </summary>
        public double PercentRead
        {
            get
            {
                if (BaseStream.Length == 0)
                    return 1;
                return (double)BaseStream.Position / BaseStream.Length;
            }
        }

        /// <summary>
        /// Set when a faulty record ended the reading because ThrowFormatExceptions is false.
        /// </summary>
        public bool HasErrors { get; private set; }

        public bool IsEof
        {
            get { return BaseStream.Position >= BaseStream.Length; }
        }

        #endregion

        /// <summary>
        /// Reads the file header. It must be called before Read.
        /// </summary>
        public void Open()
        {
            try
            {
                ReadFileHeader();
            }
            catch (EndOfStreamException exc)
            {
                throw new InvalidPQZIPFormatException("Invalid FileHeader format.", exc);
            }
            _IsOpen = true;
        }

        /// <summary>
        /// Returns the next record, or null at the end of the stream.
        /// </summary>
        public Record Read()
        {
            if (!_IsOpen)
                throw new InvalidOperationException("The PQZIP stream reader is not open.");

            while (!IsEof)
            {
                Record record;
                try
                {
                    record = ReadRecord();
                }
                catch (Exception exc)
                {
                    if (!_ThrowFormatExceptions)
                    {
                        HasErrors = true;
                        if (_Logger != null)
                            _Logger.Report(LogType.Error, "Faulty record in PQZIP file " + _FileName, exc);
                        BaseStream.Seek(0, SeekOrigin.End);
                        return null;
                    }
                    if (exc is PQZIPStreamReaderException)
                        throw;
                    throw new PQZIPStreamReaderException.FaultyRecordException(exc);
                }

                if (record is InfoRecord || !_ReadHeaderAndInfoRecordsOnly)
                    return record;
            }
            return null;
        }

        #region Records

        private void ReadFileHeader()
        {
            _Header = new FileHeaderRecord();
            _Header.FileType = ReadUInt16();
            _Header.Endian = ReadByte();
            _Header.FileFormatVersion = ReadByte();
            _Header.SessionSequence = (int)ReadUInt32();
            _Header.FileSequence = (int)ReadUInt32();
            _Header.RTCStart = ReadFILETIME();
            _Header.RTCStartOffset = ReadInt64();
            _Header.ReasonForClosingFile = ReadByte();
            _Header.RTCEnd = ReadFILETIME();
            _Header.RTCEndOffset = ReadInt64();
            _Header.ClosingString = ReadPQZIPString();
        }

        private Record ReadRecord()
        {
            int recordType = ReadByte();
            uint length = ReadUInt32();

            if (!_RecordTypes.Contains((PQZIPRecordType)recordType))
                _RecordTypes.Add((PQZIPRecordType)recordType);

            switch (recordType)
            {
                case InfoRecord.RECORD_TYPE:
                    _LastInfoRecord = ReadInfoRecord();
                    return _LastInfoRecord;
                case DataRecord.RECORD_TYPE:
                    return ReadDataRecord(length);
                case EventRecord.RECORD_TYPE:
                    return ReadEventRecord(length);
                default:
                    throw new InvalidPQZIPFormatException("Unknown record type number: " + recordType.ToString());
            }
        }

        private InfoRecord ReadInfoRecord()
        {
            InfoRecord info = new InfoRecord(new InfoRecord.InfoArgs());
            info.InfoRecordVersion = ReadByte();
            info.ComporessionType = (FENROBEX.Node.Common.Data.Enums.CompressionType)ReadByte();
            ReadUInt16(); // descriptors layout version
            info.Technology = ReadUInt16();
            ReadUInt16(); // length of the strings
            info.SiteName = ReadPQZIPString();
            info.ConnectionPoint = ReadPQZIPString();
            info.AnalyzerProductName = ReadPQZIPString();
            info.AnalyzerHWVersion = ReadPQZIPString();
            info.AnalyzerSWVersion = ReadPQZIPString();
            info.AnalyzerDeviceSerialNumber = ReadPQZIPString();
            info.UserName = ReadPQZIPString();
            info.CompanyName = ReadPQZIPString();
            info.Topology = (NetworkTopology)ReadByte();
            info.NetworkNominal = ReadByte();
            int numberOfDescriptors = ReadByte();
            info.SignalDesciptorsLength = ReadUInt16();

            List<BinaryParameter> parameters = new List<BinaryParameter>(numberOfDescriptors);
            for (int i = 0; i < numberOfDescriptors; i++)
            {
                SignalDescriptor descriptor = ReadSignalDescriptor();
                info.SignalDescriptorsHeaders.Add(descriptor);
                parameters.Add(descriptor.Paramater);
            }
            info.DescriptorTypes = parameters;
            return info;
        }

        private SignalDescriptor ReadSignalDescriptor()
        {
            DescriptorType descType = (DescriptorType)ReadByte();
            ushort parameterCode = ReadUInt16();
            byte lengthOfRemainder = ReadByte();

            SignalDescriptor descriptor;
            switch (descType)
            {
                case DescriptorType.Harmonics:
                    HarmonicDescriptor harmonic = new HarmonicDescriptor();
                    harmonic.NumberOfHarmonics = ReadByte();
                    harmonic.Nominal = ReadSingle();
                    harmonic.Multiplier = ReadSingle();
                    harmonic.Tolerance = ReadSingle();
                    descriptor = harmonic;
                    break;
                case DescriptorType.Frequency:
                    FrequencyDescriptor frequency = new FrequencyDescriptor();
                    frequency.Nominal = ReadSingle();
                    frequency.Tolerance = ReadSingle();
                    descriptor = frequency;
                    break;
                case DescriptorType.DigitalInput:
                    DigitalIOAndRelayDescriptor digital = new DigitalIOAndRelayDescriptor();
                    digital.NumberOfDigitalInputChannels = ReadByte();
                    descriptor = digital;
                    break;
                case DescriptorType.SimpleParameters:
                    SimpleParameterDescriptor simple = new SimpleParameterDescriptor();
                    simple.NumberOfParameters = ReadUInt16();
                    for (int i = 0; i < simple.NumberOfParameters; i++)
                    {
                        simple.ParameterTypes[i] = ReadSimpleParameterType(ReadByte());
                    }
                    descriptor = simple;
                    break;
                case DescriptorType.Integer16Bit:
                    Integer16BitParameter integer = new Integer16BitParameter();
                    integer.Factor = ReadSingle();
                    integer.Tolerance = ReadSingle();
                    descriptor = integer;
                    break;
                default:
                    throw new InvalidPQZIPFormatException("Unknown descriptor type number: " + ((int)descType).ToString());
            }

            descriptor.DescType = descType;
            descriptor.ParameterCode = parameterCode;
            descriptor.LengthOfRemainderOfDescriptor = lengthOfRemainder;
            descriptor.Paramater = GetBinaryParameter(parameterCode);
            if (descriptor.Paramater == BinaryParameter.TriggerOccurrencesFlags || descriptor.Paramater == BinaryParameter.EventFlags
                || descriptor.Paramater == BinaryParameter.AlarmFlagsFlags || descriptor.Paramater == BinaryParameter.AlarmOccurrencesFlags)
            {
                descriptor.SignalType = SignalBaseType.SimpleParameters;
            }
            return descriptor;
        }

        private DataRecord ReadDataRecord(uint Length)
        {
            if (_LastInfoRecord == null)
                throw new InvalidPQZIPFormatException("Data record before any info record.");
            if (Length < DataRecord.TYPE2_TOTAL_HEADER_LENGTH)
                throw new InvalidPQZIPFormatException("Data record length is smaller than the record header, length: " + Length.ToString());

            ReadUInt16(); // number of cycles
            long startTime = ReadFILETIME();
            long endTime = ReadFILETIME();
            ReadInt64();
            ReadInt64();
            ReadByte();

            byte[] dataWithType = ReadBytes((int)(Length - DataRecord.TYPE2_TOTAL_HEADER_LENGTH));
            byte[] mergedData;
            switch ((FENROBEX.Node.Common.Data.Enums.CompressionType)dataWithType[0])
            {
                case FENROBEX.Node.Common.Data.Enums.CompressionType.Zlib:
                    mergedData = ZLibWrapper.Uncompress(dataWithType, 2);
                    break;
                case FENROBEX.Node.Common.Data.Enums.CompressionType.Uncompressed:
                    mergedData = new byte[dataWithType.Length - 2];
                    Array.Copy(dataWithType, 2, mergedData, 0, mergedData.Length);
                    break;
                default:
                    throw new InvalidPQZIPFormatException("Compression method not supported, number: " + dataWithType[0].ToString());
            }

            DataRecord record = new DataRecord(startTime, endTime, _LastInfoRecord);
            int index = 0;
            foreach (SignalDescriptor descriptor in _LastInfoRecord.SignalDescriptorsHeaders)
            {
                if (descriptor is FrequencyDescriptor)
                {
                    BinaryFrequencySignal frequency = ReadFrequencyBlock(mergedData, ref index);
                    frequency.Nominal = ((FrequencyDescriptor)descriptor).Nominal;
                    record.AddBinarySignal(descriptor.Paramater, frequency);
                }
                else
                {
                    throw new PQZIPStreamReaderException.FaultyRecordException("The data block of signal " + descriptor.Paramater.ToString() + " does not carry its length and cannot be split out of the data record.");
                }
            }
            return record;
        }

        /// <summary>
        /// The block BinaryFrequencySignal.GenerateOriginalData writes: its length in bytes, then a
        /// cycle count (ushort) and a value (double) per run.
        /// </summary>
        private static BinaryFrequencySignal ReadFrequencyBlock(byte[] Data, ref int Index)
        {
            int length = BitConverter.ToInt32(Data, Index);
            Index += sizeof(int);
            int runs = length / 10;
            ushort[] cycles = new ushort[runs];
            double[] values = new double[runs];
            for (int i = 0; i < runs; i++)
            {
                cycles[i] = BitConverter.ToUInt16(Data, Index);
                Index += sizeof(ushort);
                values[i] = BitConverter.ToDouble(Data, Index);
                Index += sizeof(double);
            }
            return new BinaryFrequencySignal(values, cycles);
        }

        private EventRecord ReadEventRecord(uint Length)
        {
            ushort code = ReadUInt16();
            long endTime = ReadFILETIME();

            switch (code)
            {
                case EnergyEventRecord.EVENT_CODE:
                    return ReadEnergyEvent(endTime);
                case FlickeringEventRecord.EVENT_CODE:
                    return ReadFlickeringEvent(endTime);
                case TemperatureEventRecord.EVENT_CODE:
                    return ReadTemperatureEvent(endTime);
                case ComplianceEventRecord.EVENT_CODE:
                    return ReadComplianceEvent(endTime);
            }

            EventCode eventCode = (EventCode)code;
            StorageEventRecord events = new StorageEventRecord();
            if (eventCode.ToString().StartsWith(PQ_EVENT_CODE_PREFIX))
            {
                PQEvent pqEvent = new PQEvent();
                pqEvent.Code = eventCode;
                pqEvent.Severity = ReadByte();
                float durationInSeconds = ReadSingle();
                pqEvent.Value = ReadSingle();
                pqEvent.Deviation = FENROBEXConverters.Convert511ToFloat(ReadUInt16()) * 100.0f;
                pqEvent.Phases = ReadByte();
                pqEvent.EndTime = new DateTime(endTime);
                pqEvent.StartTime = pqEvent.EndTime - TimeSpan.FromSeconds(durationInSeconds);
                ((FENROBEX.Server.Common.Data.FromStorage.IDALEventRecord)events).AddEvent(pqEvent);
                return new PQEventRecord(events, 0);
            }

            SystemEvent systemEvent = new SystemEvent();
            systemEvent.Code = eventCode;
            systemEvent.StartTime = new DateTime(endTime);
            systemEvent.EndTime = new DateTime(endTime);
            int additionalLength = (int)Length - EventRecord.EVENT_HEADER_LENGTH;
            systemEvent.AditionalBinaryData = additionalLength > 0 ? ReadBytes(additionalLength) : new byte[0];
            ((FENROBEX.Server.Common.Data.FromStorage.IDALEventRecord)events).AddEvent(systemEvent);
            return new SystemEventRecord(events, 0);
        }

        private EnergyEventRecord ReadEnergyEvent(long EndTime)
        {
            ReadInt64();
            long startTime = ReadFILETIME();
            ReadInt64();

            EnergyRecord energy = new EnergyRecord();
            IDALEnergyRecord dal = energy;
            dal.SetTimeVector(new List<long> { startTime }, new List<long> { EndTime });
            dal.SetEnergyValues(EnergyType.kw_in, new List<float> { ReadSingle() });
            dal.SetEnergyValues(EnergyType.kw_out, new List<float> { ReadSingle() });
            dal.SetEnergyValues(EnergyType.kVA, new List<float> { ReadSingle() });
            dal.SetEnergyValues(EnergyType.kVAr_in, new List<float> { ReadSingle() });
            dal.SetEnergyValues(EnergyType.kVAr_out, new List<float> { ReadSingle() });
            return new EnergyEventRecord(energy, 0);
        }

        private FlickeringEventRecord ReadFlickeringEvent(long EndTime)
        {
            FlickeringRecord flickering = new FlickeringRecord();
            IDALFlickeringRecord dal = flickering;
            dal.SetTimeVector(new List<long> { EndTime }, new List<FlickeringType> { FlickeringType.PST });
            dal.SetFlickeringValues(CodesPhase.L12, new List<float> { ReadSingle() });
            dal.SetFlickeringValues(CodesPhase.L23, new List<float> { ReadSingle() });
            dal.SetFlickeringValues(CodesPhase.L31, new List<float> { ReadSingle() });
            dal.SetFlickeringValues(CodesPhase.L1, new List<float> { ReadSingle() });
            dal.SetFlickeringValues(CodesPhase.L2, new List<float> { ReadSingle() });
            dal.SetFlickeringValues(CodesPhase.L3, new List<float> { ReadSingle() });
            return new FlickeringEventRecord(flickering, 0);
        }

        /// <summary>
        /// Temperatures are stored divided by 100 in the 511 format.
        /// </summary>
        private TemperatureEventRecord ReadTemperatureEvent(long EndTime)
        {
            TemperatureRecord temperature = new TemperatureRecord();
            IDALTemperatureRecord dal = temperature;
            dal.SetTimeVector(new List<long> { EndTime });
            dal.SetTemperatureValues(TemperatureParameter.InternalDSP, new List<float> { FENROBEXConverters.Convert511ToFloat(ReadUInt16()) * 100 });
            dal.SetTemperatureValues(TemperatureParameter.InternalPSU, new List<float> { FENROBEXConverters.Convert511ToFloat(ReadUInt16()) * 100 });
            dal.SetTemperatureValues(TemperatureParameter.External, new List<float> { FENROBEXConverters.Convert511ToFloat(ReadUInt16()) * 100 });
            return new TemperatureEventRecord(temperature, 0);
        }

        /// <summary>
        /// The writer stores the version, the duration and the compliance codes up to the last
        /// non-zero one; the standard and the running flag are not in the stream.
        /// </summary>
        private ComplianceEventRecord ReadComplianceEvent(long EndTime)
        {
            byte version = ReadByte();
            int durationInSeconds = (int)ReadUInt32();
            int numberOfCodes = ReadByte();
            byte[] codes = ReadBytes(numberOfCodes * sizeof(uint));

            ComplianceRecord compliance = new ComplianceRecord();
            IDALComplianceRecord dal = compliance;
            dal.SetTimeVectors(new List<long> { EndTime }, new List<int> { durationInSeconds });
            dal.SetComplianceVector(new List<byte[]> { codes }, new List<byte> { version }, new List<CodeComplianceStandard> { CodeComplianceStandard.Ignore });
            dal.SetRunning(new List<bool> { false });
            return new ComplianceEventRecord(compliance, 0);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The parameter the writer's descriptor builder gives each parameter code.
        /// </summary>
        private static BinaryParameter GetBinaryParameter(ushort ParameterCode)
        {
            switch (ParameterCode)
            {
                case 9003: return BinaryParameter.Lf1Current;
                case 9004: return BinaryParameter.Lf1Voltage;
                case 9005: return BinaryParameter.Lf1CurrentFundamental;
                case 9009: return BinaryParameter.Lf1VoltageFundamental;
                case 9015: return BinaryParameter.Lf1ResidualCurrent;
                case 9000: return BinaryParameter.Lf1ResidualVoltage;
                case 9001: return BinaryParameter.Lf1PositiveSequenceCurrent;
                case 9002: return BinaryParameter.Lf1PositiveSequenceVoltage;
                case 9012: return BinaryParameter.Lf1ZeroSequenceCurrent;
                case 6000: return BinaryParameter.Frequency;
                case 6001: return BinaryParameter.LfDigitalIO;
                case 6003: return BinaryParameter.LfInputRelays;
                case 6004: return BinaryParameter.TriggerEventFlagsFlags;
                case 6005: return BinaryParameter.TriggerOccurrencesFlags;
                case 6006: return BinaryParameter.EventFlags;
                case 6007: return BinaryParameter.AlarmFlagsFlags;
                case 6008: return BinaryParameter.AlarmOccurrencesFlags;
                default:
                    throw new InvalidPQZIPFormatException("Unknown parameter code: " + ParameterCode.ToString());
            }
        }

        /// <summary>
        /// The inverse of the type bytes PQZIPStreamWriter writes for simple parameters.
        /// </summary>
        private static SimpleParameterType ReadSimpleParameterType(byte Code)
        {
            switch (Code)
            {
                case 1: return SimpleParameterType.unsigned;
                case 2: return SimpleParameterType.voltage;
                case 3: return SimpleParameterType.signed;
                case 4: return SimpleParameterType.tempreture;
                default: return SimpleParameterType.Undefined;
            }
        }

        private long ReadFILETIME()
        {
            return DateTime.FromFileTimeUtc(ReadInt64()).Ticks;
        }

        /// <summary>
        /// A ushort length followed by one byte per character.
        /// </summary>
        private string ReadPQZIPString()
        {
            int length = ReadUInt16();
            byte[] bytes = ReadBytes(length);
            if (bytes.Length != length)
                throw new EndOfStreamException();
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
                chars[i] = (char)bytes[i];
            return new string(chars);
        }

        #endregion
    }
}
