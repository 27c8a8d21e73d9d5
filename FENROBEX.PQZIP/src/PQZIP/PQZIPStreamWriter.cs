/*
 * Serializes PQZIP records to a stream through BinaryWriter. The output is an optional file
 * header, then info records describing a signal configuration, data records whose per-signal
 * payloads are decompressed, merged and recompressed into one block, and event records of several
 * kinds. Write is the entry point: it emits the header on first use, then dispatches by record
 * type, writing a data record's configuration first whenever it differs from the last one written.
 * Running state is kept across calls: the last configuration, header flags, global start and end
 * ticks taken from data records, and compression totals. Close must come last, because it seeks
 * back into the header to patch the global times before closing the stream.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using FENROBEX.PQZIP.Records;
using FENROBEX.PQZIP.SignalDescriptors;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Compression.Zlib;

namespace FENROBEX.PQZIP
{
    /// <summary>
    /// As a BinaryWriter subclass, every primitive goes out in BinaryWriter's fixed little-endian
    /// layout. All record bytes pass through the private WritePQZIP helpers or the inherited Write
    /// overloads.
    /// </summary>
    public class PQZIPStreamWriter : BinaryWriter
    {
        /// <summary>
        /// Written at the end of the file header as a ushort length followed by one byte per char.
        /// </summary>
        private const string FILE_HEADER_CLOSING_STRING = "Dorrator PQZIP File";

        /// <summary>
        /// Configuration most recently written. Write compares incoming info records against it
        /// with InfoRecord.Equals and writes a new one only on a mismatch; it starts as null.
        /// </summary>
        private InfoRecord _LastInfoRecord;
        /// <summary>
        /// Only stored for callers through LastBinaryRecordEndTime; apart from the constructor,
        /// nothing in this class reads or updates it.
        /// </summary>
        private long _LastBinaryRecordEndTime;
        /// <summary>
        /// Set once the header is written; Write, WriteHeader and WriteFileHeader all check it, so
        /// the header appears at most once.
        /// </summary>
        private bool _IsFileHeaderCreated;
        private bool _IsInfoRecordCreated;
        private bool _IsDefaultInfoRecordCreated;
        /// <summary>
        /// Stream offset where the header's time block begins, captured in WriteFileHeader and used
        /// by Close to patch it; stays 0 if no header was written.
        /// </summary>
        private long _HeaderRTCPosition;
        /// <summary>
        /// Minimum start ticks over Data2 records; long.MaxValue is the "nothing written" value
        /// that Close checks before patching.
        /// </summary>
        private long _GlobalStartTime;
        /// <summary>
        /// Maximum end ticks over Data2 records; long.MinValue is the "nothing written" value that
        /// Close checks before patching.
        /// </summary>
        private long _GlobalEndTime;
        /// <summary>
        /// Incremented when a DataRecord brings a configuration that differs from the last one
        /// written, not once per data record.
        /// </summary>
        private int _TotalNumberOfBinaryRecords;
        /// <summary>
        /// Incremented only when an InfoRecord passed straight to Write differs from the last
        /// configuration.
        /// </summary>
        private int  _TotalNumberOfInfoRecords;
        /// <summary>
        /// Percentage of bytes saved, recomputed after each data record from the two totals below,
        /// e.g. 1000 uncompressed and 250 compressed give 75. All three are reset only when an
        /// InfoRecord passed directly to Write starts a new configuration.
        /// </summary>
        private double _CompressionQuality;
        private double _UncompressedTotalLength;
        private double _CompressedTotalLength;
        /// <summary>
        /// Both include flags are fixed at construction and gate the header and default-info writes
        /// for the writer's whole life.
        /// </summary>
        private bool _IncludeFileHeader;
        private bool _IncludeDefaultInfoRecord;
        
        public double CompressionQuality
        {
            get { return _CompressionQuality; }
        }
        
        public long LastBinaryRecordEndTime
        {
            get  { return _LastBinaryRecordEndTime; }
            set  { _LastBinaryRecordEndTime = value; }
        }

        /// <summary>
        /// Only sets flags and start values; the first bytes reach the stream on the first Write,
        /// WriteHeader or WriteDefaultInfoRecord call.
        /// </summary>
        public PQZIPStreamWriter(Stream stream, bool IncludeFileHeader, bool IncludeDefaultInfoRecord)
            : base(stream)
        {
            _IncludeFileHeader = IncludeFileHeader;
            _IncludeDefaultInfoRecord = IncludeDefaultInfoRecord;
            _LastInfoRecord = null;
            _IsFileHeaderCreated = false;
            _IsInfoRecordCreated = false;
            _HeaderRTCPosition = 0;
            _LastBinaryRecordEndTime = 0;
            // These extremes let Math.Min and Math.Max in WriteDataRecord adopt the first record's
            // times directly, e.g. a first start of 500 gives min(long.MaxValue, 500) = 500.
            _GlobalStartTime = long.MaxValue;
            _GlobalEndTime = long.MinValue;
            _UncompressedTotalLength = 0;
            _CompressedTotalLength = 0;
            _CompressionQuality = 0;
            _IsDefaultInfoRecordCreated = false;
        }

        /// <summary>
        /// Defaults to writing a file header and no default info record.
        /// </summary>
        public PQZIPStreamWriter(Stream stream)
            : this(stream, true, false)
        {
        }

        /// <summary>
        /// Records that are not an InfoRecord, DataRecord or EventRecord still trigger the header
        /// check but write nothing else.
        /// </summary>
        public void Write(Record record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("recrod");
            }

            // The header is emitted here, lazily, so that it precedes the first record even if
            // WriteHeader was never called.
            if (!_IsFileHeaderCreated && _IncludeFileHeader)
            {
                WriteFileHeader();
                _IsFileHeaderCreated = true;
            }

            if (record is InfoRecord)
            {
                InfoRecord infoRecord = record as InfoRecord;
                // if configuration of info record is new
                if (!infoRecord.Equals(_LastInfoRecord))
                {
                    // An equal configuration is not written again, so repeated identical info
                    // records add no bytes.
                    WriteInfoRecord(infoRecord);
                    _TotalNumberOfInfoRecords++;
                    _LastInfoRecord = infoRecord;

                    // reset analysis calculations
                    _CompressedTotalLength = 0;
                    _UncompressedTotalLength = 0;
                    _CompressionQuality = 0;

                    _IsInfoRecordCreated = true;
                }
            }
            else if (record is DataRecord)
            {
                DataRecord dataRecord = record as DataRecord;
                // Descriptors are set up before both the comparison and WriteDataRecord, which
                // walks InfoRecord.SignalDescriptorsHeaders to choose the payloads to merge.
                dataRecord.SetSignalDescriptors();

                // if configuration of info record is new
                if (!dataRecord.InfoRecord.Equals(_LastInfoRecord))
                {
                    // The configuration goes ahead of the data that uses it. Unlike the InfoRecord
                    // branch, this path does not reset the compression totals.
                    WriteInfoRecord(dataRecord.InfoRecord);


                    _TotalNumberOfBinaryRecords++;
                    _LastInfoRecord = dataRecord.InfoRecord;

                    _IsInfoRecordCreated = true;
                }

                // Every DataRecord is written after its configuration has been written to the
                // file.
                WriteDataRecord(dataRecord, PQZIPEnumerations.PQZIPRecordType.Data2);
            }
            else if (record is EventRecord)
            {
                EventRecord eventRecord = record as EventRecord;

                // Event records are written as they arrive, with no configuration check.
                WriteEventRecord(eventRecord);
            }
        }

        /// <summary>
        /// Lets callers write the header up front, e.g. before WriteDefaultInfoRecord. Repeat
        /// calls, and calls on a writer built without a header, do nothing.
        /// </summary>
        public void WriteHeader()
        {
            if (!_IsFileHeaderCreated && _IncludeFileHeader)
            {
                WriteFileHeader();
                _IsFileHeaderCreated = true;
            }
        }

        /// <summary>
        /// Writes one placeholder configuration, at most once per writer and only when enabled at
        /// construction. It does not update _LastInfoRecord or the info-record count, and it does
        /// not write the file header, so a caller wanting the header first calls WriteHeader
        /// beforehand.
        /// </summary>
        public void WriteDefaultInfoRecord()
        {
            if (!_IsDefaultInfoRecordCreated && _IncludeDefaultInfoRecord)
            {
                _IsDefaultInfoRecordCreated = true;
            }
            else
            {
                return;
            }

            // Generate default PQINFO
            InfoRecord.InfoArgs Args = new InfoRecord.InfoArgs();
            // Each string value is written with its length prefix, so changing a value changes the
            // record length that WriteInfoRecord computes.
            Args.AnalyzerDeviceSerialNumber = "FF-FF-FF-FF-FF-FF";
            Args.AnalyzerHWVersion = "0x0x0x0";
            Args.AnalyzerProductName = "PC";
            Args.AnalyzerSWVersion = "0.0.0.0";
            Args.CompanyName = "COMPANY NAME";
            Args.ConnectionPoint = "GXXXX Unit";
            Args.SiteName = "SITE NAME";
            Args.Technology = 4;
            Args.Topology = NetworkTopology.LowVoltageRadial;
            Args.UserName = "OPERATOR NAME";
            Args.NetworkNominal = 50;

            InfoRecord infoRecord = new InfoRecord(Args);
            WriteInfoRecord(infoRecord);
        }

        /// <summary>
        /// Patches the header's time block, then closes both the underlying stream and the writer;
        /// no writes are possible afterwards.
        /// </summary>
        public override void Close()
        {
            if (_IncludeFileHeader)
            {
                // Moves to the start of the time block. When the header was written from offset 0,
                // this is offset 12: a 2-byte ushort, two single bytes and two 4-byte uints.
                Seek((int)_HeaderRTCPosition, SeekOrigin.Begin);

                if (BaseStream.Length > 0 && _GlobalStartTime != long.MaxValue && _GlobalEndTime != long.MinValue)
                {
                    // If no signal record was written, _GlobalStartTime is still long.MaxValue and
                    // _GlobalEndTime long.MinValue; new DateTime throws
                    // ArgumentOutOfRangeException for ticks outside DateTime's range, so the
                    // placeholders are left as written in that case.
                    WritePQZIPDateTimetoFILETIME(_GlobalStartTime);
                    // The start time takes 8 bytes and is followed by an 8-byte field and the 0xFF
                    // byte, 17 bytes in all, so the end time lands on the third long of the block;
                    // from offset 12 it is written at 29.
                    _HeaderRTCPosition += 17;   // Skip Filter and Reseverd bytes in RTC fields
                    Seek((int)_HeaderRTCPosition, SeekOrigin.Begin);
                    WritePQZIPDateTimetoFILETIME(_GlobalEndTime);

                    // Restores the position to the end of the stream after patching.
                    Seek(0, SeekOrigin.End);
                }
            }

            BaseStream.Close();
            base.Close();
        }

        /// <summary>
        /// Settable, so a caller can supply the range that Close writes into the header, for
        /// example when no Data2 record was written. Close still skips the patch if either value is
        /// left at its starting extreme.
        /// </summary>
        public long GlobalStartTime
        {
            get { return _GlobalStartTime; }
            set { _GlobalStartTime = value; }
        }

        public long GlobalEndTime
        {
            get { return _GlobalEndTime; }
            set { _GlobalEndTime = value; }
        }
        
         public int TotalNumberOfInfoRecords
        {
            get { return this._TotalNumberOfInfoRecords; }
        }
        public int TotalNumberOfBinaryRecords
        {
            get { return this._TotalNumberOfBinaryRecords; }
        }

        /// <summary>
        /// Public, but guarded by the same flag as Write and WriteHeader, so the header is written
        /// at most once and only when enabled. The layout is a fixed ushort, two version bytes, two
        /// uints, then the time block that Close patches later (two longs, a 0xFF byte, two longs),
        /// then the closing string with its length.
        /// </summary>
        public void WriteFileHeader()
        {
            if (!_IsFileHeaderCreated && _IncludeFileHeader)
            {
                _IsFileHeaderCreated = true;
            }
            else
            {
                return;
            }
            WritePQZIPushort(38692);
            WritePQZIPbyte(1);
            WritePQZIPbyte(3);
            WritePQZIPuint(1);
            WritePQZIPuint(1);
            // Seek(0, Current) returns the position without moving it, which records where the
            // time block starts.
            _HeaderRTCPosition = Seek(0, SeekOrigin.Current);
            WritePQZIPlong(0);
            WritePQZIPlong(0);
            WritePQZIPbyte(0xFF);
            WritePQZIPlong(0);
            WritePQZIPlong(0);
            // The length counts chars, and WritePQZIPString writes one byte per char, so this
            // prefix equals the byte count.
            WritePQZIPushort((ushort)FILE_HEADER_CLOSING_STRING.Length);
            WritePQZIPString(FILE_HEADER_CLOSING_STRING);
        }

        #region "Private methods"

         /// <summary>
         /// These wrappers route each width to the matching BinaryWriter.Write overload, which
         /// fixes the bytes written: byte 1, ushort 2, uint 4, long 8, float 4.
         /// </summary>
         private void WritePQZIPbyte(byte value)
         {
             Write(value);
         }

         private void WritePQZIPbytes(byte[] value)
         {
             Write(value);
         }

         private void WritePQZIPushort(ushort value)
         {
             Write(value);
         }

         private void WritePQZIPuint(uint value)
         {
             Write(value);
         }

         private void WritePQZIPlong(long value)
         {
             Write(value);
         }

         private void WritePQZIPfloat(float value)
         {
             Write(value);
         }

         /// <summary>
         /// Writes 2 bytes: the float goes through FENROBEXConverters.ConvertFloatTo511, and the
         /// ushort it returns is written.
         /// </summary>
         private void WritePQZIPufloat(float value)
         {
             ushort xvalue = FENROBEXConverters.ConvertFloatTo511(value);
             Write(xvalue);
         }

         /// <summary>
         /// Narrows each char to its low byte, so characters above 255 lose their high bits. No
         /// length prefix is written here; callers write it first. An empty string writes nothing.
         /// </summary>
         private void WritePQZIPString(string value)
         {
             byte[] bytes = new byte[value.Length];
             char[] charArray = value.ToCharArray();
             for (int i = 0; i < value.Length; i++)
             {
                 bytes[i] = (byte)charArray[i];
             }
             Write(bytes);
         }


         /// <summary>
         /// The ticks become a DateTime of unspecified kind, which ToFileTimeUtc treats as UTC, and
         /// the 8-byte FILETIME is written. Ticks outside DateTime's range, or dates before the
         /// FILETIME epoch, throw ArgumentOutOfRangeException.
         /// </summary>
         private void WritePQZIPDateTimetoFILETIME(long datetimeTicks)
         {
             DateTime datetime = new DateTime(datetimeTicks);
             long longvalue = datetime.ToFileTimeUtc();
             Write(longvalue);
         }

        /// <summary>
        /// Writes one configuration record: a signature byte, a uint length, format fields, eight
        /// length-prefixed strings, topology, nominal, descriptor count and total descriptor
        /// length, then each descriptor's bytes. The length is computed up front from the same
        /// strings so it can be written ahead of them.
        /// </summary>
        private void WriteInfoRecord(InfoRecord infoRecord)
        {
            ICollection<BinaryParameter> descTypes = infoRecord.DescriptorTypes;
            List<SignalDescriptor> signalHeaderList = infoRecord.SignalDescriptorsHeaders;

            // compute RecordLength (32BIT LONG)
            int stringLengths = 0;
            // Each string written below adds its ushort length prefix and one byte per char;
            // recordLength and the string-length field follow this sum as computed, e.g. site
            // "AB" adds 2 + 2 = 4.
            stringLengths += 2 + infoRecord.SiteName.Length;
            stringLengths += 2 + infoRecord.ConnectionPoint.Length;
            stringLengths += 2 + infoRecord.AnalyzerProductName.Length;
            stringLengths += 2 + infoRecord.AnalyzerHWVersion.Length;
            stringLengths += 2 + infoRecord.AnalyzerSWVersion.Length;
            stringLengths += 2 + infoRecord.AnalyzerDeviceSerialNumber.Length;
            stringLengths += 2 + infoRecord.UserName.Length;
            stringLengths += 2 + infoRecord.CompanyName.Length;

            // These per-field sizes sum to 13, to which the string block and the descriptor block
            // are added below.
            byte compressionTypeLength = 1; // compression Type                
            byte recordSignatureIDLength = 1; // the type of record is '0x01'
            ushort binFormatVersionLength = 2; // the version of the file
            ushort globalDataLengthLength = 2; // the length block should be included
            ushort descriptorsLayoutVersionLength = 2; // the version of the SignalDescriptors.The version currently use: 300.
            byte networkTypeLength = 1; // the length block  networkType (Voltage type)
            byte topologyLength = 1;    // network Topology
            byte nominalLength = 1;
            ushort signalDescriptorsLengthLength = 2;

            // Example: strings totalling 60 bytes and a descriptor block of 40 give 13 + 60 + 40 =
            // 113.
            int recordLength = compressionTypeLength + recordSignatureIDLength + binFormatVersionLength + globalDataLengthLength + descriptorsLayoutVersionLength +
                               stringLengths + networkTypeLength + topologyLength + nominalLength + signalDescriptorsLengthLength + infoRecord.SignalDesciptorsLength;

            WritePQZIPbyte(1); // recordSignatureID
            WritePQZIPuint((uint)recordLength);
            WritePQZIPbyte(3); // binFormatVersion
            WritePQZIPbyte((byte)infoRecord.ComporessionType);
            WritePQZIPushort(300); // descriptorsLayoutVersion
            WritePQZIPushort((ushort)infoRecord.Technology);
            // Total of the string block with each 2-byte prefix, as summed above; the ushort cast
            // wraps totals past 65535.
            WritePQZIPushort((ushort)stringLengths);
            WritePQZIPushort((ushort)infoRecord.SiteName.Length);
            WritePQZIPString(infoRecord.SiteName);
            WritePQZIPushort((ushort)infoRecord.ConnectionPoint.Length);
            WritePQZIPString(infoRecord.ConnectionPoint);
            WritePQZIPushort((ushort)infoRecord.AnalyzerProductName.Length);
            WritePQZIPString(infoRecord.AnalyzerProductName);
            WritePQZIPushort((ushort)infoRecord.AnalyzerHWVersion.Length);
            WritePQZIPString(infoRecord.AnalyzerHWVersion);
            WritePQZIPushort((ushort)infoRecord.AnalyzerSWVersion.Length);
            WritePQZIPString(infoRecord.AnalyzerSWVersion);
            WritePQZIPushort((ushort)infoRecord.AnalyzerDeviceSerialNumber.Length);
            WritePQZIPString(infoRecord.AnalyzerDeviceSerialNumber);
            WritePQZIPushort((ushort)infoRecord.UserName.Length);
            WritePQZIPString(infoRecord.UserName);
            WritePQZIPushort((ushort)infoRecord.CompanyName.Length);
            WritePQZIPString(infoRecord.CompanyName);
            WritePQZIPbyte((byte)infoRecord.Topology);
            WritePQZIPbyte((byte)infoRecord.NetworkNominal);
            // Counts every entry in SignalDescriptorsHeaders, null entries included, narrowed to
            // one byte.
            WritePQZIPbyte((byte)infoRecord.SignalDescriptorsHeaders.Count);
            WritePQZIPushort((ushort)infoRecord.SignalDesciptorsLength);

            // Each non-null descriptor starts with a type byte, a ushort parameter code and a
            // remainder-length byte. The body after that depends on the runtime type, tested in
            // this order; a type matching no branch writes only those 4 bytes.
            foreach (SignalDescriptor descriptor in signalHeaderList)
            {
                if (descriptor == null)
                    continue;

                WritePQZIPbyte((byte)descriptor.DescType);              //DescriptorType
                WritePQZIPushort((ushort)descriptor.ParameterCode);     //ParameterType
                WritePQZIPbyte((byte)descriptor.LengthOfRemainderOfDescriptor);    // lengthOfRemainderOfDescriptor

                if (descriptor is HarmonicDescriptor)
                {
                    // Harmonic body: a count byte, then nominal, multiplier and tolerance as
                    // 4-byte floats, 13 bytes in all.
                    WritePQZIPbyte((byte)((HarmonicDescriptor)descriptor).NumberOfHarmonics);   // numberOfHarmonics
                    WritePQZIPfloat((float)((HarmonicDescriptor)descriptor).Nominal);  // nominalValue
                    WritePQZIPfloat((float)((HarmonicDescriptor)descriptor).Multiplier);     // multiplier
                    WritePQZIPfloat((float)((HarmonicDescriptor)descriptor).Tolerance);    // tolerance
                }
                else if (descriptor is FrequencyDescriptor)
                {
                    // Frequency body: nominal and tolerance as two 4-byte floats, 8 bytes.
                    WritePQZIPfloat((float)((FrequencyDescriptor)descriptor).Nominal);
                    WritePQZIPfloat((float)((FrequencyDescriptor)descriptor).Tolerance);    // tolerance
                }
                else if (descriptor is DigitalIOAndRelayDescriptor)
                {
                    // The channel count is always written, but per-channel entries follow only for
                    // event-type signals; otherwise this byte is the whole body.
                    WritePQZIPbyte((byte)((DigitalIOAndRelayDescriptor)descriptor).NumberOfDigitalInputChannels);

                    int i = ((DigitalIOAndRelayDescriptor)descriptor).NumberOfDigitalInputChannels;
                    if (((DigitalIOAndRelayDescriptor)descriptor).SignalType == PQZIPEnumerations.SignalBaseType.Events) // Events
                    {
                        for (int count = 0; count < i; count++)
                        {
                            // Each channel writes two bytes, a ushort debounce, a float, then unit
                            // and label as length-prefixed strings, 12 bytes plus both string
                            // lengths, e.g. unit "V" and label "In1" give 16.
                            WritePQZIPbyte(((DigitalIOAndRelayDescriptor)descriptor)[count].TypeAndPolarity);       // TypeAndPolarity
                            WritePQZIPbyte(((DigitalIOAndRelayDescriptor)descriptor)[count].DisplayPreference);     // DisplayPreference
                            WritePQZIPushort(((DigitalIOAndRelayDescriptor)descriptor)[count].DebounceDeurationInMS);   // DebounceDeurationInMS
                            WritePQZIPfloat((float)((DigitalIOAndRelayDescriptor)descriptor)[count].IncaseOfCounting);      // IncaseOfCounting
                            WritePQZIPushort((ushort)((DigitalIOAndRelayDescriptor)descriptor)[count].Units.Length);      // Length of unit name
                            WritePQZIPString(((DigitalIOAndRelayDescriptor)descriptor)[count].Units);                      // Digital input unit name
                            WritePQZIPushort((ushort)((DigitalIOAndRelayDescriptor)descriptor)[count].Label.Length);      // Length of label name
                            WritePQZIPString(((DigitalIOAndRelayDescriptor)descriptor)[count].Label);                      // Digital input label name
                        }
                    }
                }
                else if (descriptor is SimpleParameterDescriptor)
                {
                    int numberOfParameters = ((SimpleParameterDescriptor)descriptor).NumberOfParameters;

                    // The parameter count is written as a ushort, followed by one code byte per
                    // parameter.
                    WritePQZIPushort((ushort)numberOfParameters);                                                             // number of channels

                    for (int count = 0; count < numberOfParameters; count++)
                    {
                        PQZIPEnumerations.SimpleParameterType type = ((SimpleParameterDescriptor)descriptor).ParameterTypes[count];
                        // Each of the four known types maps to a one-byte code; any other type
                        // writes no byte, so fewer code bytes than the count can follow.
                        switch (type)
                        {
                            case PQZIPEnumerations.SimpleParameterType.tempreture:
                                WritePQZIPbyte(4);
                                break;
                            case PQZIPEnumerations.SimpleParameterType.signed:
                                WritePQZIPbyte(3);
                                break;
                            case PQZIPEnumerations.SimpleParameterType.unsigned:
                                WritePQZIPbyte(1);
                                break;
                            case PQZIPEnumerations.SimpleParameterType.voltage:
                                WritePQZIPbyte(2);
                                break;
                            default:
                                break;
                        }
                    }
                }
                else if (descriptor is Integer16BitParameter)
                {
                    // Integer descriptor body: factor and tolerance as two 4-byte floats.
                    WritePQZIPfloat((float)((Integer16BitParameter)descriptor).Factor);
                    WritePQZIPfloat((float)((Integer16BitParameter)descriptor).Tolerance);
                }
            }
            return;
        }


        /// <summary>
        /// Builds one data record from all signals of the record's configuration. Each signal's
        /// stored payload is brought back to its uncompressed form and appended in descriptor
        /// order, and the merged bytes are compressed once. recordType selects whether the Data2
        /// header with cycle count and times precedes the payload; Write always passes Data2.
        /// Returns without writing if the record is not a DataRecord.
        /// </summary>
        private void WriteDataRecord(Record record, PQZIPEnumerations.PQZIPRecordType recordType)
        {
            DataRecord dataRecord = record as DataRecord;
            if (dataRecord == null)
            {
                return;
            }

            List<byte> mergedBinaryData = new List<byte>();
            // Starts as zlib; the first byte of each non-null stored payload overrides it, so the
            // last signal with data decides how the merged block is compressed.
            CompressionType compressionType = CompressionType.Zlib;
            for (int count = 0; count < dataRecord.InfoRecord.SignalDescriptorsHeaders.Count; count++)
            {
                SignalDescriptor descriptor = dataRecord.InfoRecord.SignalDescriptorsHeaders[count];
                if (descriptor != null)
                {
                    // Looked up by the descriptor's parameter, so every non-null descriptor needs
                    // an entry in BinaryData. This holds that signal's stored CompressedData,
                    // whose first byte is read as the compression type.
                    byte[] uncompressedData = dataRecord.BinaryData[descriptor.Paramater].CompressedData;
                    byte[] originalData = null;

                    if (uncompressedData != null)
                    {
                        compressionType = (CompressionType)uncompressedData[0];
                    }

                    // Signal kinds with their own encoders rebuild raw bytes from decoded values;
                    // any other parameter is inflated straight from its stored bytes.
                    switch (descriptor.Paramater)
                    {
                        case BinaryParameter.HarmonicsCurrentL1:
                        case BinaryParameter.HarmonicsCurrentL2:
                        case BinaryParameter.HarmonicsCurrentL3:
                        case BinaryParameter.HarmonicsCurrentNeutral:
                        case BinaryParameter.HarmonicsCurrentAverage:
                            if (dataRecord.BinaryData[descriptor.Paramater] is BinaryCurrentSignal)
                            {
                                BinaryCurrentSignal binaryCurrentSignal = dataRecord.BinaryData[descriptor.Paramater] as BinaryCurrentSignal;
                                // UnCompress fills Harmonics, which ConvertHarmonicData serializes
                                // into at least 2 bytes, so originalData is set whenever the
                                // signal has this type.
                                binaryCurrentSignal.UnCompress(false);
                                byte[] harmonicData = ConvertHarmonicData(binaryCurrentSignal.Harmonics);
                                if (harmonicData != null && harmonicData.Length > 0)
                                {
                                    originalData = harmonicData;
                                    _UncompressedTotalLength += harmonicData.Length;
                                }
                            }

                            break;
                        case BinaryParameter.HarmonicsVoltageL1:
                        case BinaryParameter.HarmonicsVoltageL2:
                        case BinaryParameter.HarmonicsVoltageL3:
                        case BinaryParameter.HarmonicsVoltageAverage:
                            if (dataRecord.BinaryData[descriptor.Paramater] is BinaryVoltageSignal)
                            {
                                BinaryVoltageSignal binaryVoltageSignal = dataRecord.BinaryData[descriptor.Paramater] as BinaryVoltageSignal;
                                binaryVoltageSignal.UnCompress(false);
                                byte[] harmonicData = ConvertHarmonicData(binaryVoltageSignal.Harmonics);
                                if (harmonicData != null && harmonicData.Length > 0)
                                {
                                    originalData = harmonicData;
                                    _UncompressedTotalLength += harmonicData.Length;
                                }
                            }

                            break;
                        case BinaryParameter.DigitalIO:
                        case BinaryParameter.DigitalInputCounters:
                        case BinaryParameter.DigitalInputCountersDifference:
                            BinaryIODigitalSignal ioDigitalSignal = dataRecord.BinaryData[descriptor.Paramater] as BinaryIODigitalSignal;
                            if (ioDigitalSignal != null)
                            {
                                int length = 0;
                                // The signal's own GenerateOriginalData supplies the raw bytes;
                                // LINQ ToArray copies them before they are counted and merged.
                                byte[] bytedata = ioDigitalSignal.GenerateOriginalData();
                                originalData = bytedata.ToArray();
                                _UncompressedTotalLength += originalData.Length;
                            }
                            break;
                        case BinaryParameter.PC_3_35:
                        case BinaryParameter.PC_31_34:
                        case BinaryParameter.PC_15_50:
                        case BinaryParameter.PC_40_350:
                            BinarySimpleParameterSignal simpleParameterSignal = dataRecord.BinaryData[descriptor.Paramater] as BinarySimpleParameterSignal;
                            if (simpleParameterSignal != null)
                            {
                                int parameterLength = 0;
                                byte[] parameterData = simpleParameterSignal.GenerateOriginalData(out parameterLength);
                                originalData = parameterData.ToArray();
                                _UncompressedTotalLength += originalData.Length;
                            }
                            break;

                        case BinaryParameter.Frequency:
                            if (dataRecord.BinaryData[descriptor.Paramater] is BinaryFrequencySignal)
                            {
                                BinaryFrequencySignal binaryVoltageSignal = dataRecord.BinaryData[descriptor.Paramater] as BinaryFrequencySignal;
                                binaryVoltageSignal.UnCompress(false);
                                // we need to Convert back to original data (16 bit - per cycle)
                                binaryVoltageSignal.Nominal = dataRecord.Nominal;
                                binaryVoltageSignal.IsValues64Bit = true;
                                originalData = binaryVoltageSignal.GenerateOriginalData();
                                _UncompressedTotalLength += originalData.Length;
                            }
                            break;
                        default:
                            // Inflates the stored bytes with ZLibWrapper and adds the inflated
                            // length to the running uncompressed total.
                            switch (compressionType)
                            {
                                case CompressionType.Zlib:
                                    originalData = ZLibWrapper.Uncompress(uncompressedData, 2);
                                    _UncompressedTotalLength += originalData.Length;
                                    break;
                                default:
                                    break;
                            }
                            break;
                    } // SWITCH end

                    // Payloads are concatenated in descriptor order, with no separator or
                    // per-signal length between them.
                    mergedBinaryData.AddRange(originalData);

                } // if descriptor != null
            } // for  count

            byte[] uncompressedMergedBinaryData = mergedBinaryData.ToArray();

            byte[] compressedMergedBinaryData = null;
            // Recompressed with the type chosen above; the compressed size is added to the running
            // total that feeds CompressionQuality.
            switch (compressionType)
            {
                case CompressionType.Zlib:
                    compressedMergedBinaryData = ZLibWrapper.Compress(uncompressedMergedBinaryData);
                    _CompressedTotalLength += compressedMergedBinaryData.Length;
                    break;
                default:
                    break;
            }

            // Calculate analysis on compression
            _CompressionQuality = (((_UncompressedTotalLength - _CompressedTotalLength) / _UncompressedTotalLength) * 100);

            // Two bytes are reserved in front of the compressed block: the first is set to 1 and
            // the second stays 0.
            byte[] dataWithType = new byte[compressedMergedBinaryData.Length + 2];
            Array.Copy(compressedMergedBinaryData, 0, dataWithType, 2, compressedMergedBinaryData.Length);
            dataWithType[0] = 1;

            // The record type byte comes first, then, for Data2, the header block, then the block
            // built above.
            WritePQZIPbyte((byte)recordType);

            if (recordType == PQZIPEnumerations.PQZIPRecordType.Data2)
            {
                // The length written is 39 plus the block including its two leading bytes, e.g. a
                // 100-byte compressed block gives 39 + 102 = 141.
                WritePQZIPuint((uint)39 + (uint)dataWithType.Length);
                // The cycle count comes from whichever signal BinaryData enumerates first,
                // narrowed to ushort; First throws if BinaryData is empty.
                WritePQZIPushort((ushort)dataRecord.BinaryData.First().Value.NumberOfCycles);                
                WritePQZIPDateTimetoFILETIME(dataRecord.StartTimeTicks);
                WritePQZIPDateTimetoFILETIME(dataRecord.EndTimeTicks);
                WritePQZIPlong(0);
                WritePQZIPlong(0); // Reserved
                WritePQZIPbyte(0); // Reserved
                // The global range widens only from Data2 records, e.g. records spanning 100–200
                // and 50–150 leave 50 and 200 for Close to write.
                _GlobalStartTime = Math.Min(_GlobalStartTime, dataRecord.StartTimeTicks);
                _GlobalEndTime = Math.Max(_GlobalEndTime, dataRecord.EndTimeTicks);
            }

            WriteSignalRecord(dataWithType);            
        }

        /// <summary>
        /// Writes one parameter's stored CompressedData unchanged and returns its byte count;
        /// returns 0 when the record is not a DataRecord.
        /// </summary>
        private int WriteSignalRecord(Record dataRecord, BinaryParameter parameter,
            PQZIPEnumerations.SignalRecordType signalType, int descriptorsLengthInBytes)
        {
            DataRecord tmpRecord = dataRecord as DataRecord;
            if (tmpRecord == null)
            {
                return 0;
            }

            int result = 0;
            result = tmpRecord.BinaryData[parameter].CompressedData.Length;
            base.Write(tmpRecord.BinaryData[parameter].CompressedData, 0, result);
            return result;
        }

        /// <summary>
        /// Writes the whole block and returns its length, or returns 0 for null without writing.
        /// </summary>
        private int WriteSignalRecord(byte[] MergedBinaryData)
        {
            if (MergedBinaryData == null)
            {
                return 0;
            }

            Write(MergedBinaryData, 0, MergedBinaryData.Length);
            
            return (MergedBinaryData.Length);
          
        }

        /// <summary>
        /// First fixes RecordLength from the record's subtype, then writes a type byte, that
        /// length, a ushort event code and the end time as a FILETIME, then the subtype's body.
        /// Subtypes not matched in the first chain keep whatever RecordLength they already had.
        /// </summary>
        private void WriteEventRecord(EventRecord record)
        {
            if (record is PQEventRecord)
            {
                record.RecordLength = 22;                
            }
            else if (record is SystemEventRecord)
            {
                // System events grow by the size of their extra bytes, e.g. 6 extra bytes give 16.
                if (((SystemEventRecord)record).AditionalBinaryData == null)
                {
                    record.RecordLength = 10;
                }
                else
                {
                    record.RecordLength = ((SystemEventRecord)record).AditionalBinaryData.Length + 10;
                }
            }
            else if (record is EnergyEventRecord)
            {
                record.RecordLength = 54;

            }
            else if (record is FlickeringEventRecord)
            {
                record.RecordLength = 34;

            }
            else if (record is TemperatureEventRecord)
            {
                record.RecordLength = 16;
            }
            else if (record is ComplianceEventRecord)
            {
                ComplianceEventRecord compliance = (ComplianceEventRecord)record;
                // Trailing codes that are not greater than zero are dropped, e.g. codes 5, 0, 7, 0
                // give last = 2 and a length of 16 + 3 * 4 = 28. All-zero codes give last = -1 and
                // a length of 16.
                int last = compliance.ComplianceCodes.Length - 1;
                while (last >= 0 && !(compliance.ComplianceCodes[last] > 0))
                {
                    --last;
                }
                record.RecordLength = 16 + (last + 1) * 4;
            }

            WritePQZIPbyte((byte)record.RecordType);
            uint recordLength = (uint)record.RecordLength;
            WritePQZIPuint(recordLength);

            // Metering events write their own MeteringEventCode instead of EventCode; this check
            // stands apart from the body chain below.
            if (record is MeteringEventRecord)
            {
                WritePQZIPushort(((MeteringEventRecord)record).MeteringEventCode);
            }
            else
            {
                WritePQZIPushort((ushort)record.EventCode);
            }
            WritePQZIPDateTimetoFILETIME(record.EndTime);

            if (record is SystemEventRecord)
            {
                SystemEventRecord sysRecord = record as SystemEventRecord;
                // Extra bytes are written one at a time with no count; their number is implied
                // only by RecordLength.
                if (sysRecord.AditionalBinaryData != null)
                {
                    for (int i = 0; i < sysRecord.AditionalBinaryData.Length; i++)
                    {
                        WritePQZIPbyte(sysRecord.AditionalBinaryData[i]);
                    }                    
                }
            }
            else if (record is PQEventRecord)
            {
                PQEventRecord pqEvent = record as PQEventRecord;                
                WritePQZIPbyte((byte)pqEvent.Severity);
                WritePQZIPfloat((float)pqEvent.DurationInSeconds);
                WritePQZIPfloat(pqEvent.Value);
                // Deviation is scaled down by 100 before conversion, e.g. 50 becomes 0.5.
                float tempDev = (float)(pqEvent.Deviation / 100.0f);
                ushort tmpDeviation = FENROBEXConverters.ConvertFloatTo511(tempDev);
                WritePQZIPushort(tmpDeviation); // ~ 0-100%
                WritePQZIPbyte(pqEvent.Phase);
            }
            else if (record is EnergyEventRecord)
            {
                EnergyEventRecord energyRecord = (EnergyEventRecord)record;
                // The start time sits between two zero longs and is followed by five 4-byte
                // floats.
                WritePQZIPlong(0);
                WritePQZIPDateTimetoFILETIME(energyRecord.StartTime);
                WritePQZIPlong(0);

                WritePQZIPfloat(energyRecord.Kw_in);
                WritePQZIPfloat(energyRecord.Kw_out);
                WritePQZIPfloat(energyRecord.KVA);
                WritePQZIPfloat(energyRecord.KVAr_in);
                WritePQZIPfloat(energyRecord.KVAr_out);

            }
            else if (record is FlickeringEventRecord)
            {
                FlickeringEventRecord flickeringRecord = (FlickeringEventRecord)record;
                WritePQZIPfloat(flickeringRecord.V12);
                WritePQZIPfloat(flickeringRecord.V23);
                WritePQZIPfloat(flickeringRecord.V31);
                WritePQZIPfloat(flickeringRecord.V1);
                WritePQZIPfloat(flickeringRecord.V2);
                WritePQZIPfloat(flickeringRecord.V3);

            }
            else if (record is TemperatureEventRecord)
            {
                TemperatureEventRecord temperatureRecord = (TemperatureEventRecord)record;

                // Each temperature is divided by 100 before conversion to a ushort, e.g. 2500
                // reaches the converter as 25.
                ushort paramCoded = ConvertTemperatureParameters(temperatureRecord.DSP);
                WritePQZIPushort(paramCoded);

                paramCoded = ConvertTemperatureParameters(temperatureRecord.PSU);
                WritePQZIPushort(paramCoded);

                paramCoded = ConvertTemperatureParameters(temperatureRecord.ExternalTemperature);
                WritePQZIPushort(paramCoded);
            }
            else if (record is ComplianceEventRecord)
            {
                ComplianceEventRecord complianceRecord = (ComplianceEventRecord)record;
                WritePQZIPbyte(complianceRecord.Version);
                WritePQZIPuint((uint)complianceRecord.DurationInSeconds);

                // Get the index of the last non-zero element
                int index;
                // Same trailing-zero scan as when the length was set, so the count byte written
                // next and RecordLength agree.
                for (index = complianceRecord.ComplianceCodes.Length - 1; index >= 0; --index)
                {
                    if (complianceRecord.ComplianceCodes[index] > 0)
                        break;
                }

                // Write Num of compliance codes 
                WritePQZIPbyte((byte)(index + 1));

                // Write compliance codes
                byte[] tmp = complianceRecord.ComplianceCodeByteArray;
                // Four bytes per code are taken from ComplianceCodeByteArray, which must hold at
                // least that many, e.g. 3 codes write bytes 0 to 11.
                int stop = (index + 1) * 4;
                for (int i = 0; i < stop; ++i)
                {
                    WritePQZIPbyte(tmp[i]);
                }
            }
            return;
        }

        // Convert harmonic containier data structure to harmonic serialize byte array
        private byte[] ConvertHarmonicData(Dictionary<int, Harmonic> harmonics)
        {
            // empty harmonic signal
            if (harmonics.Count == 0)
            {
                // An empty set serializes as a zero ushort count and nothing else.
                byte[] ret = new byte[2];
                ret[0] = 0;
                ret[1] = 0;
                return ret;
            }

            // Output is a ushort entry count, then, for each entry, a gap byte, a 4-byte int data
            // length in bytes and the ushort samples, all via BitConverter in host byte order. The
            // first gap byte is the lowest harmonic number itself; later ones count the numbers
            // skipped. For keys 1 and 3: count 2, gap 1, data of 1, gap 1, data of 3.
            List<byte> resultList = new List<byte>();
            // Sort harmonics according to their number
            List<int> sortedList = harmonics.Keys.ToList();
            sortedList.Sort();

            // compute resut length
            ushort size = (ushort)harmonics.Keys.Count;  // start with number of harmonics

            int sortedIndex = sortedList[0];
            // Cycles of the lowest-numbered harmonic, reused in every filler entry below.
            ushort sortedCycle = (ushort)harmonics[sortedIndex].Cycles;

            int diffrence = sortedList[0];
            for (int i = 0; i < sortedList.Count;i++)
            {
                resultList.Add((byte)diffrence);
                // prepare copy data
                ushort[] data = harmonics[sortedList[i]].Data;

                // The length is in bytes, two per sample, e.g. 3 samples write 6.
                var tmp = BitConverter.GetBytes(data.Length * sizeof(ushort));
                resultList.AddRange(tmp);

                // copy data
                for (int j = 0; j < data.Length; j++)
                {
                    tmp = BitConverter.GetBytes(data[j]);
                    resultList.AddRange(tmp);
                }

                if (i + 1 >= sortedList.Count)
                    break;

                // update diffrence
                diffrence = (sortedList[i + 1] - sortedList[i] - 1);
                // A gap over 255 cannot fit in a byte, so filler entries with gap 255 and a 6-byte
                // body (cycle ushort and four zero bytes) are added until the remainder fits, each
                // raising the count. Keys 2 and 300 give gap 297: one filler, then gap 42 before
                // harmonic 300, count 3.
                while (diffrence > 255)
                {
                    resultList.Add(255);
                    tmp = BitConverter.GetBytes(6);
                    resultList.AddRange(tmp);
                    tmp = BitConverter.GetBytes(sortedCycle);
                    resultList.AddRange(tmp);
                    resultList.Add(0);
                    resultList.Add(0);
                    resultList.Add(0);
                    resultList.Add(0);
                    
                    diffrence = diffrence - 255;
                    size++;
                }
            }

            // insert the size to begin of stream
            var sizeData = System.BitConverter.GetBytes(size);
            // The count goes in front last because the number of fillers is known only after the
            // loop; it takes 2 bytes.
            resultList.InsertRange(0, sizeData);

            byte[] resultData = resultList.ToArray();

            return resultData;


        }

        /// <summary>
        /// Returns a new array of newSize holding the first min(old, new) bytes, e.g. 5 bytes
        /// resized to 8 gain three zeros, and resized to 3 lose the last two. oldArray must not be
        /// null.
        /// </summary>
        private static byte[] ResizeByteArray(byte[] oldArray, int newSize)
        {
            int oldSize = oldArray.Length;
            byte[] newArray = new byte[newSize];
            int itemsToCopy = Math.Min(oldSize, newSize);
            if (itemsToCopy > 0)
            {
                Array.Copy(oldArray, newArray, itemsToCopy);
            }
            return newArray;
        }

        /// <summary>
        /// Scales by 1/100 before the shared float-to-ushort converter; PQ event deviations use the
        /// same scaling inline.
        /// </summary>
        private static ushort ConvertTemperatureParameters(float param)
        {
            float temperature = param / 100;
            return FENROBEXConverters.ConvertFloatTo511(temperature);
        }
        #endregion
    }


}
