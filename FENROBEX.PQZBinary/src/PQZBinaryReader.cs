/*
 * Parses a binary power-quality protocol into record objects. A message either begins with a "Req"
 * or "Resp" text header followed by <name:value> fields, or begins directly with an eight-byte
 * record start signature; after that comes a run of records, each framed by start and end
 * signatures. ReadMessage dispatches on the message type, and ReadRecord reads each record header
 * before ReadRecordData hands the body to a per-type reader. Those readers share the primitives
 * ReadBaseValue, ReadByteAndUint32IfNeeded, ReadPQZStatus and the parameter readers. Most field
 * reads first save the stream position in _LastValidPosition, so after a failure
 * ScanToNextValidRecord can rewind there and search forward for the next start signature. Zlib
 * chunks are inflated and parsed by a second reader over the inflated bytes.
 */
namespace FENROBEX.PQZBinary
{
    using FENROBEX.Compression.Zlib;
    using FENROBEX.Data.Binary;
    using FENROBEX.Data.Binary.Chunks.Data;
    using FENROBEX.Data.Binary.Chunks.Data.Channels;
    using FENROBEX.Data.Binary.Chunks.Data.Channels.Digital;
    using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
    using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
    using FENROBEX.Data.Binary.Chunks.Preset;
    using FENROBEX.Data.Binary.Enums;
    using FENROBEX.Data.Binary.Exceptions;
    using FENROBEX.Data.BinaryAPI;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Mapping;
    using FENROBEX.Data.Common.Units;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.Utilities;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Events.Filters;
    using FENROBEX.Data.FileProcess;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.CustomParameter;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.Statistics;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;

    public partial class PQZBinaryReader : BinaryReaderAPI
    {
        /// <summary>
        /// Fixed number of channel slots in each configurable event layout: four UInt32 values are
        /// read, and slots holding zero are dropped instead of kept.
        /// </summary>
        private const UInt32 MAX_NUMBER_OF_CHANNELS = 4;
        /// <summary>
        /// Fixed count of network slots read after the phase fields of configurable events; zero
        /// values are dropped.
        /// </summary>
        private const UInt32 MAX_NUMBER_OF_NETWORKS = 3;
        /// <summary>
        /// Fixed count of feeder slots read right after the network slots; zero values are dropped.
        /// </summary>
        private const UInt32 MAX_NUMBER_OF_FEEDERS = 3;
        /// <summary>
        /// Value given to PresetCodes when bit 5 of the fourth preset-code byte is clear, in which
        /// case no UInt16 frequency-channel field follows in the stream.
        /// </summary>
        private const UInt32 DEFAULT_FREQUENCY_CHANNEL = 209;
        /// <summary>
        /// A cycle count of 0xFFFF in a chunk header is an escape, and the real count follows as a
        /// UInt32.
        /// </summary>
        private const UInt16 UINT16_MAX = 0xFFFF;

        /// <summary>
        /// Position the reader rewinds to when a record fails. It is moved forward before most
        /// fields, so ScanToNextValidRecord restarts its signature search just after the last field
        /// that began cleanly instead of at the start of the stream. Each nested reader made for
        /// compressed data keeps its own copy.
        /// </summary>
        private long _LastValidPosition;
        /// <summary>
        /// Read only by ReadMeasurementParameterBase: when true, a measurement ID the protocol
        /// mapping cannot resolve becomes a REAL4 custom parameter named after its hex ID instead
        /// of a null parameter.
        /// </summary>
        private bool _convertNotFoundParamsToCustomParams;

        /// <summary>
        /// init a reader that will get the message and parse it
        /// </summary>
        /// <param name="message"> FENROBEX Message In Bytes </param>
        /// <param name="protocolMapping"> mapping of params ids and configuration names </param>
        public PQZBinaryReader(Byte[] message, ProtocolMapping protocolMapping, bool fragmentDataChunk, bool convertNotFoundParamsToCustomParams = false)
            : base(new MemoryStream(message))
        {
            // The whole message is wrapped in a MemoryStream, so the seeks done by
            // ParseMessageType and ScanToNextValidRecord work on it.
            this.FragmentDataChunk = fragmentDataChunk;
            this._convertNotFoundParamsToCustomParams = convertNotFoundParamsToCustomParams;
            this.ProtocolMapping = protocolMapping;
            // This constructor fixes SkipUpdateQuerySettings to false, while the stream
            // constructor defaults it to true. The flag reaches PresetCodes in chunk header
            // extensions and the nested reader made by UncompressAndReadPQZData.
            SkipUpdateQuerySettings = false;
        }

        /// <summary>
        /// init a reader that will get the message and parse it
        /// </summary>
        /// <param name="message"> FENROBEX Message In Bytes </param>
        /// <param name="protocolMapping"> mapping of params ids and configuration names </param>
        public PQZBinaryReader(Stream message, ProtocolMapping protocolMapping, bool fragmentDataChunk, bool convertNotFoundParamsToCustomParams = false, bool skipUpdateQuerySettings = true)
            : base(message)
        {
            // The stream must support Length and Position, because IsEof, ReadingPercentage and
            // the rewinding helpers use both; a non-seekable stream raises NotSupportedException
            // on the first such use.
            this.FragmentDataChunk = fragmentDataChunk;
            this._convertNotFoundParamsToCustomParams = convertNotFoundParamsToCustomParams;
            this.ProtocolMapping = protocolMapping;
            SkipUpdateQuerySettings = skipUpdateQuerySettings;
        }

        /// <summary>
        /// indicate if the read data chunks should be fragmented
        /// </summary>
        public Boolean FragmentDataChunk { get; set; }

        /// <summary>
        /// mapping of params and configurations
        /// </summary>
        public ProtocolMapping ProtocolMapping { get; set; }

        /// <summary>
        /// indicate if the reading operation of has parsed all the data
        /// </summary>
        public Boolean IsEof { get { return (BaseStream.Length == BaseStream.Position); } }

        /// <summary>
        /// gets the reading percentage
        /// </summary>
        public override double ReadingPercentage { get { return ((double)this.BaseStream.Position / (double)this.BaseStream.Length); } }

        /// <summary>
        /// Indicate the PQZ File reader that update/read query settings should be skipped.
        /// </summary>
        public bool SkipUpdateQuerySettings { get; set; }

        #region public static methods

        /// <summary>
        /// Reads and parse message from bytes
        /// </summary>
        /// <param name="message">message </param>
        /// <param name="protocolMapping">mapping of params ids and configuration names </param>
        /// <param name="fragmentDataChunk">indocate if to fragment PQZ chunk data</param>
        /// <returns>unified  message of the FENROBEX protocol</returns>
        public static FENROBEXRecordsContainer ReadMessage(Stream message, ProtocolMapping protocolMapping = null, bool fragmentDataChunk = false)
        {
            // Builds a one-shot reader that leaves unresolved measurement IDs as null parameters
            // and skips query-settings updates. It reads the whole message and then disposes the
            // reader.
            FENROBEXRecordsContainer retVal = null;
            using (PQZBinaryReader fenrobexBinaryReader = new PQZBinaryReader(message, protocolMapping, fragmentDataChunk, convertNotFoundParamsToCustomParams: false, skipUpdateQuerySettings:true))
            {
                // Parses up to the end of the stream. For a records message, a failing record is
                // skipped inside ReadRecords and does not surface here.
                retVal = fenrobexBinaryReader.ReadMessage();
            }

            return retVal;
        }

        /// <summary>
        /// Reads and parse message from bytes
        /// </summary>
        /// <param name="message"> message </param>
        /// <param name="protocolMapping">mapping of params ids and configuration names </param>
        /// <param name="fragmentDataChunk">indocate if to fragment PQZ chunk data</param>
        /// <returns>unified  message of the FENROBEX protocol</returns>
        public static FENROBEXRecordsContainer ReadMessage(Byte[] message, ProtocolMapping protocolMapping = null, bool fragmentDataChunk = false)
        {
            // Same as the stream overload except that it goes through the byte-array constructor,
            // so SkipUpdateQuerySettings ends up false.
            FENROBEXRecordsContainer retVal = null;
            using (PQZBinaryReader fenrobexBinaryReader = new PQZBinaryReader(message, protocolMapping, fragmentDataChunk, convertNotFoundParamsToCustomParams: false))
            {
                retVal = fenrobexBinaryReader.ReadMessage();
            }

            return retVal;
        }

        /// <summary>
        /// Parse channel message of array bytes
        /// </summary>
        /// <param name="channelByteArray">channel bytes</param>
        /// <returns>channel data base</returns>
        public static ChannelDataBase GetDataChannel(byte[] channelByteArray)
        {
            // Index of the next unread byte in channelByteArray. The extension parser advances it
            // through its ref parameter, so the data copy below starts after every header byte.
            Int32 numOfByte = 0;
            // Byte 0 packs the channel type in its low nibble, the synchronizer flag in bit 4 and
            // the extension-present flag in bit 7, as ParseDataChannelHeader decodes.
            byte dataChannelTypeAndHeaderStatus = channelByteArray[numOfByte];
            ++numOfByte;

            //channel header
            DataChannelHeaderFields header = PQZBinaryReader.ParseDataChannelHeader(dataChannelTypeAndHeaderStatus);
            DataChannelHeaderExtensionFields headerExtentionFiled;
            if (header.IsHeaderExtensionExists)
            {
                // Reads the extension flags byte and one four-byte field per set bit. For example,
                // flags 0x09 consume 1 + 4 + 4 bytes and leave numOfByte at 10.
                headerExtentionFiled = ParseDataChannelHeaderExtensionFields(channelByteArray, ref numOfByte);
            }
            else
            {
                // No extension byte: every optional field stays null and the channel constructors
                // receive nulls.
                headerExtentionFiled = new DataChannelHeaderExtensionFields();
            }

            ChannelDataBase channel = null;
            switch (header.ChannelType)
            {
                // The array-based extension parser steps over bits 6 and 7 without storing them,
                // so this path passes null for the high-range factor and offset, unlike
                // ReadChannelDataToChunk.
                case ChannelPQZTypeEnum.ElectricalHarmonicsXY: channel = new ChannelHarmonicsAverage
                                                                            (
                                                                                header.IsChannelsSyncronizer,
                                                                                headerExtentionFiled.ToleranceAmp,
                                                                                headerExtentionFiled.TolerancePhase,
                                                                                headerExtentionFiled.SyncronizationChannelNummber,
                                                                                headerExtentionFiled.MultFactor,
                                                                                headerExtentionFiled.DcOffset,
                                                                                null,
                                                                                null
                                                                            );
                    break;
                case ChannelPQZTypeEnum.Digital:
                    channel = new ChannelDigital
                    (
                        header.IsChannelsSyncronizer,
                        headerExtentionFiled.ToleranceAmp,
                        headerExtentionFiled.TolerancePhase,
                        headerExtentionFiled.SyncronizationChannelNummber,
                        headerExtentionFiled.MultFactor,
                        headerExtentionFiled.DcOffset
                    );
                    break;
                // Only the two analogue channel types receive MultFactorVI; the digital channel is
                // built without it.
                case ChannelPQZTypeEnum.SimpleAnalogue16:
                    channel = new ChannelSimpleAnalogue16
                    (
                        header.IsChannelsSyncronizer,
                        headerExtentionFiled.ToleranceAmp,
                        headerExtentionFiled.TolerancePhase,
                        headerExtentionFiled.SyncronizationChannelNummber,
                        headerExtentionFiled.MultFactor,
                        headerExtentionFiled.DcOffset,
                        headerExtentionFiled.MultFactorVI
                    );
                    break;
                case ChannelPQZTypeEnum.SimpleAnalogue32:
                    channel = new ChannelSimpleAnalogue32
                    (
                        header.IsChannelsSyncronizer,
                        headerExtentionFiled.ToleranceAmp,
                        headerExtentionFiled.TolerancePhase,
                        headerExtentionFiled.SyncronizationChannelNummber,
                        headerExtentionFiled.MultFactor,
                        headerExtentionFiled.DcOffset,
                        headerExtentionFiled.MultFactorVI
                    );
                    break;
                default:
                    // A type nibble outside the four handled values raises NotSupportedException,
                    // so the caller gets no partial channel.
                    throw new NotSupportedException("Unknown Channel Type");
            }

            // all other bytes are the data
            int dataLength = channelByteArray.Length - numOfByte;
            // When the header used up the whole array, Data is left as the channel constructor set
            // it. For example, a single header byte with no extension yields a channel with no
            // bytes copied.
            if (dataLength != 0)
            {
                channel.Data = new byte[dataLength];
                // The payload is copied, so later changes to channelByteArray do not reach
                // channel.Data.
                Array.Copy(channelByteArray, numOfByte, channel.Data, 0, dataLength);
            }

            return channel;
        }

        #endregion public static methods

        #region BinaryReaderAPI implementation

        /// <summary>
        /// read a PQ record
        /// </summary>
        /// <param name="record">the records that was read</param>
        /// <returns>read status</returns>
        public override ReadRecordStatus GetNextRecord(out FENROBEXRecordBase record)
        {
            //first read the message, for pqz its just one character
            if (this.BaseStream.Position == 0)
            {
                // For a records message, ParseMessageType rewinds to the first byte, so the
                // position is 0 again and ReadRecord below reads the first start signature itself.
                // The check therefore runs on each call until a record has moved the position off
                // 0.
                MessageType msgType = this.ParseMessageType();
                // Recovery point for a failure in the first record.
                _LastValidPosition = this.BaseStream.Position;

                // A "Req" or "Resp" text header cannot be walked record by record here; such
                // messages are parsed only by the static ReadMessage.
                if (msgType != MessageType.Records)
                {
                    throw new ArgumentException("Only PQZ of type Records can use GetNextRecord method");
                }
            }

            // Starts as Success. ReadRecord may lower it to PartlyFail through the ref argument
            // when some configuration parameters fail.
            ReadRecordStatus status = new ReadRecordStatus();
            status.Status = RecordCode.Success;
            record = null;

            // Checked before reading, so a call at the end returns NoMoreRecords with a null
            // record instead of raising on the missing signature.
            if (this.IsEof)
            {
                status.Status = RecordCode.NoMoreRecords;
                return status;
            }

            //read the record
            try
            {
                record = this.ReadRecord(ref status);
            }
            catch (Exception ex)
            {
                // Rewinds to _LastValidPosition and moves to the next start signature, so the
                // following call begins on a record boundary. The failed record is lost and only
                // its exception message is reported.
                this.ScanToNextValidRecord();
                status.Status = RecordCode.Fail;
                status.AddMessage(ex.Message);
                return status;
            }

            //check if finished to read the file
            if (record == null && this.IsEof)
            {
                status.Status = RecordCode.NoMoreRecords;
                return status;
            }

            return status;
        }

        /// <summary>
        /// reads the next record
        /// </summary>
        /// <param name="record">the next record</param>
        /// <returns>status of the read</returns>
        public ReadRecordStatus ReadParametersBin(out FENROBEXRecordBase record)
        {
            //first read the message, for pqz its just one character
            if (this.BaseStream.Position == 0)
            {
                // Same first-call handling as GetNextRecord: only a records message is accepted,
                // and the position returns to 0.
                MessageType msgType = this.ParseMessageType();
                this._LastValidPosition = this.BaseStream.Position;

                if (msgType != MessageType.Records)
                {
                    throw new ArgumentException("Only PQZ of type Records can use GetNextRecord method");
                }
            }

            ReadRecordStatus status = new ReadRecordStatus();
            status.Status = RecordCode.Success;
            record = null;

            if (this.IsEof)
            {
                status.Status = RecordCode.NoMoreRecords;
                return status;
            }

            //read the record
            try
            {
                // Instead of a typed body, the record is read as a flat run of signature, type,
                // length and value entries and returned as an InstantConfigurationRecord.
                // Per-parameter failures only lower status to PartlyFail.
                record = this.ReadParametersBinRecord(status: status);
            }
            catch (Exception ex)
            {
                // Whole-record failures, such as a missing start signature, are resynchronised the
                // same way as in GetNextRecord.
                this.ScanToNextValidRecord();
                status.Status = RecordCode.Fail;
                status.AddMessage(ex.Message);
                return status;
            }

            //check if finished to read the file
            if (record == null && this.IsEof)
            {
                status.Status = RecordCode.NoMoreRecords;
                return status;
            }

            return status;
        }

        /// <summary>
        /// parse per chapters
        /// </summary>
        /// <param name="chapters">chapters</param>
        /// <returns>dictionary of chapter and parameters</returns>
        public Dictionary<String, List<Tuple<UInt32, BaseValue>>> ParseParametersBinWithChapters(Dictionary<UInt32, String> chapters)
        {
            //first read the message, for pqz its just one character
            if (this.BaseStream.Position == 0)
            {
                // Reads a single flat parameter record and groups its entries by chapter name,
                // looking each chapter up through chapters by a masked signature. The stream is
                // left after that record's two trailing bytes.
                MessageType msgType = this.ParseMessageType();
                _LastValidPosition = this.BaseStream.Position;

                if (msgType != MessageType.Records)
                {
                    throw new ArgumentException("Only PQZ of type Records can use GetNextRecord method");
                }
            }

            // Maps chapter name to the (signature, value) pairs found for it, in stream order.
            Dictionary<String, List<Tuple<UInt32, BaseValue>>> retVal = new Dictionary<string, List<Tuple<uint, BaseValue>>>();
            _LastValidPosition = this.BaseStream.Position;
            Int32 counter;
            // Header layout: 8-byte start signature, 1 byte, UInt16, 1 byte, UInt32, UInt32 and a
            // 10-byte timestamp, which is 30 bytes in all before the first parameter entry.
            if (!IsValidStartSignuture(out counter)) { throw new PQZInvalidDataException("Invalid Signature"); }
            _LastValidPosition = this.BaseStream.Position;
            // Read only to step past it.
            byte recordLengthIndicatorTypeAndVersion = this.ReadByte();
            _LastValidPosition = this.BaseStream.Position;
            UInt16 recordTypeBiData = this.ReadUInt16();
            _LastValidPosition = this.BaseStream.Position;
            byte headerIndicator = this.ReadByte();
            // The record length and parameter count are read to move past them. The loop below
            // stops on the end signature or on an empty read, not on either count.
            UInt32 recordLength = this.ReadUInt32();
            UInt32 numOfConfigurationParameters = this.ReadUInt32();

            //timestamp
            for (int i = 0; i < 10; i++) { this.ReadByte(); } 

            // A failure after this point rewinds here, to the first parameter entry.
            _LastValidPosition = this.BaseStream.Position;
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            // READ BigInt, if every 10 bytes its param -> stop
            bool isLastPRM = false;
            // nextLong holds one 8-byte window: bytes 2-5 are the parameter signature, byte 6 its
            // type code and byte 7 the first length byte. Bytes 0 and 1 are not used.
            byte[] nextLong = new byte[8];
            nextLong[0] = 0;
            nextLong[1] = 0;
            // The first entry has no two leading bytes, so only six bytes are read and placed at
            // offsets 2-7. Later rounds fill all eight from the stream.
            byte[] first6Bytes = this.ReadBytes(6);
            // Keeps bits 30-31 and 0-13 of a signature for the chapter lookup; for example,
            // 0x80124005 becomes the key 0x80000005.
            uint MASK = 0xC0003FFF;
            for (int cpys = 0; cpys < 6; cpys++) { nextLong[cpys + 2] = first6Bytes[cpys]; }
            while (!isLastPRM)
            {
                UInt32 paramSig = 0;
                try
                {
                    // Signature bytes 2-5 of the window are read in the host byte order that
                    // BitConverter uses.
                    paramSig = BitConverter.ToUInt32(nextLong, 2);
                    byte[] dataLength = new byte[4];
                    uint expectedLength;
                    uint expectedLengthUint;
                    FENROBEXType paramDataType;
                    BaseValue value;
                    // The type code is the FENROBEXType value itself;
                    // ConvertParamTypeToFENROBEXType casts it.
                    byte paramDataTypeByte = nextLong[6];
                    // The four length bytes are stored in reverse, so BitConverter on a
                    // little-endian host reads them most significant first. Stream bytes 00 00 01
                    // 04 give 0x104, that is 260.
                    dataLength[3] = nextLong[7];
                    dataLength[2] = this.ReadByte();
                    dataLength[1] = this.ReadByte();
                    dataLength[0] = this.ReadByte();
                    expectedLength = BitConverter.ToUInt32(dataLength, 0); // special case the type is 20, need toexpand byte to db/string...

                    // For fixed-size types expectedLengthUint becomes the type's natural size; for
                    // strings and lists it stays the declared length.
                    ConvertParamTypeToFENROBEXType(paramDataTypeByte, expectedLength, out paramDataType, out expectedLengthUint);

                    if (paramDataType == FENROBEXType.VREAL4 || paramDataType == FENROBEXType.STRING)
                    {
                        // A declared length of 0xFF for a string or float list is treated as 0x104
                        // bytes. Both the read size and the padding to skip use the new value.
                        if (expectedLength == 0xFF) { expectedLength = 0x104; expectedLengthUint = 0x104; } // special case for 20 and 11 (but not 21. yes...) we need to expand the string to 104
                    }

                    // A null status means the value is wrapped as an FENROBEXValue without
                    // availability flags.
                    value = this.ReadBaseValue(expectedLengthUint, paramDataType, null);

                    string chapterName;
                    // A signature whose masked key is missing from chapters raises, and the catch
                    // below resumes by reading the next eight bytes.
                    if (!chapters.TryGetValue(paramSig & MASK, out chapterName))
                    {
                        throw new Exception("No Chpater");
                    }

                    List<Tuple<UInt32, BaseValue>> toPutValue;
                    // Each chapter's list is created on first use.
                    if (!retVal.TryGetValue(chapterName, out toPutValue))
                    {
                        toPutValue = new List<Tuple<uint, BaseValue>>();
                        retVal.Add(chapterName, toPutValue);
                    }

                    // Entries with this one signature are read and padded past like any other but
                    // are not returned.
                    if (paramSig != 0x80000402)
                    {
                        toPutValue.Add(new Tuple<uint, BaseValue>(paramSig, value));
                    }

                    // strings are padded up to the declared length
                    if (paramDataType == FENROBEXType.STRING)
                    {
                        // ReadString consumed the text plus its terminator, so this skips the rest
                        // of the declared field. For "abc" in a 260-byte field, 4 bytes were read
                        // and 256 are skipped. The byte count is UTF-8, matching how ReadString
                        // decoded it.
                        uint lengthOfExtraBytes = (uint)Encoding.UTF8.GetByteCount(((FENROBEXValue<String>)value).Value);
                        this.ReadBytes((int)(expectedLength - lengthOfExtraBytes) - 1); // bytes we start to count after 0xff, --> just

                    }
                    else if (expectedLength > expectedLengthUint)
                    {
                        // A fixed-size value in a longer field, such as a UINT4 declared with
                        // length 8, leaves 4 bytes that are skipped here.
                        this.ReadBytes((int)(expectedLength - expectedLengthUint));
                    }

                    // STOP condition: need to read 8 bytes each round
                    nextLong = this.ReadBytes(8);
                    // The eight bytes just read are either the end signature or the next entry's
                    // window.
                    if (IsValidEndSignature(nextLong))
                    {
                        isLastPRM = true;
                    }

                    // an empty expanded string is followed by zero padding: skip the rest of its 256 bytes block
                    if (IsAllZeros(nextLong) && paramDataType == FENROBEXType.STRING && expectedLengthUint == 0x104)
                    {
                        // An all-zero window after an expanded empty string marks a 256-byte zero
                        // block. Eight of its bytes are already read, so 248 more are skipped
                        // before the real next window is read.
                        this.ReadBytes(256 - 8);
                        nextLong = this.ReadBytes(8);
                    }
                }
                catch (Exception)
                {
                    // Any failure abandons the current entry and treats the next eight bytes as a
                    // new window. An empty read ends the loop at the end of the stream.
                    nextLong = this.ReadBytes(8);
                    if (nextLong.Length == 0)
                    {
                        isLastPRM = true;
                    }
                }
            }

            try
            {
                // Two bytes after the end signature are consumed; running out of data here is
                // ignored.
                this.ReadByte();
                this.ReadByte();
            }
            catch { }

            return retVal;
        }

        /// <summary>
        /// convert a string to the structure PQDB
        /// </summary>
        /// <returns>string in a structure of PQDB</returns>
        public override string ReadString()
        {
            // Collects bytes up to a 0x00 terminator and decodes them as UTF-8. The terminator is
            // consumed but not kept, so bytes 41 42 00 give "AB" and advance the stream by 3; a
            // leading 0x00 gives an empty string.
            List<byte> stringList = new List<byte>();
            byte b = this.ReadByte();
            while (!((Char)b).Equals('\0'))//check for 0x00 null character char --> end of string
            {
                stringList.Add(b);
                b = this.ReadByte();
            }

            return Encoding.UTF8.GetString(stringList.ToArray());
        }

        private Byte[] ReadStringBytes()
        {
            // Same scan as ReadString but returns the raw bytes, so VSTRING parsing can subtract
            // their exact count from the remaining length.
            List<byte> stringList = new List<byte>();
            byte b = this.ReadByte();
            while (!((Char)b).Equals('\0'))//check for 0x00 null character char --> end of string
            {
                stringList.Add(b);
                b = this.ReadByte();
            }

            return stringList.ToArray();
        }

        #endregion BinaryReaderAPI implementation

        #region private methods

        /// <summary>
        /// read a PQZ message
        /// </summary>
        /// <returns>the PQZ message</returns>
        private FENROBEXRecordsContainer ReadMessage()
        {
            FENROBEXRecordsContainer retVal = null;

            try
            {
                // Reads the 3- or 4-byte text header, or checks for the start signature, and
                // leaves the stream where the body of that message type begins.
                MessageType msgType = this.ParseMessageType();
                this._LastValidPosition = this.BaseStream.Position;
                switch (msgType)
                {
                    case MessageType.Request:
                        retVal = this.ParseRequest();
                        break;

                    case MessageType.Response:
                        retVal = this.ParseResponse();
                        break;

                    case MessageType.Records:
                        // A records message has no text header, so the container holds only the
                        // records.
                        retVal = new FENROBEXRecordsContainer(this.ReadRecords());
                        break;

                    // Unknown here means neither text header nor start signature was found at the
                    // start.
                    case MessageType.Unknown:
                    default:
                        throw new NotSupportedException("Unknown message type");
                }
            }
            catch
            {
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// parse the message type form the mesage
        /// </summary>
        /// <returns>the parsed message type</returns>
        private MessageType ParseMessageType()
        {
            // The first three bytes decide a request: "Req" leaves the stream at offset 3, right
            // before the optional header fields.
            byte firstChar = this.ReadByte();
            byte secondChar = this.ReadByte();
            byte thirdChar = this.ReadByte();

            if (Convert.ToChar(firstChar) == 'R' && Convert.ToChar(secondChar) == 'e' && Convert.ToChar(thirdChar) == 'q')
            {
                return MessageType.Request;
            }

            // Read only when the first three bytes were not "Req", so a request never consumes a
            // fourth byte here.
            byte forthChar = this.ReadByte();

            if (Convert.ToChar(firstChar) == 'R' && Convert.ToChar(secondChar) == 'e' && Convert.ToChar(thirdChar) == 's' && Convert.ToChar(forthChar) == 'p')
            {
                return MessageType.Response;
            }

            // Neither text header matched: rewind the four bytes and look for a start signature at
            // offset 0.
            this.BaseStream.Position -= 4;

            Int32 counter;
            if (this.IsValidStartSignuture(out counter))
            {
                // Undoing all eight signature bytes puts a records message back at offset 0, so
                // record reading starts on the signature.
                this.BaseStream.Position -= counter;
                return MessageType.Records;
            }

            // On a failed signature check, the bytes the check consumed are not given back.
            return MessageType.Unknown;
        }

        /// <summary>
        /// parse additional optional messages fields
        /// </summary>
        /// <returns>the additional fields</returns>
        private AdditionalOptionalMessageHeaderFields ParseMessageAdditionalOptionalHeaderFields()
        {
            //do not validate the password for now

            AdditionalOptionalMessageHeaderFields retVal = new AdditionalOptionalMessageHeaderFields();

            // The header fields run up to a single ':' byte. Each pass steps back one byte so the
            // field parser sees the '<' that was peeked. For example, "<rid:x><did:y>:" sets
            // RequestID and DeviceID and then stops after the ':'.
            byte firstChar = this.ReadByte();

            while (Convert.ToChar(firstChar) != ':')
            {
                this.BaseStream.Position -= 1;
                this.ParseAdditionalOptionalMessageHeaderField(ref retVal);
                firstChar = this.ReadByte();
            }

            return retVal;
        }

        /// <summary>
        /// parse additional message
        /// </summary>
        /// <param name="additionalFields">the additional fields</param>
        private void ParseAdditionalOptionalMessageHeaderField(ref AdditionalOptionalMessageHeaderFields additionalFields)
        {
            // A field must start with '<', have a name ending in ':' and a value ending in '>';
            // any other start byte raises InvalidDataException.
            byte firstChar = this.ReadByte();
            if (Convert.ToChar(firstChar) != '<')
            {
                throw new System.IO.InvalidDataException("Unknown additional optional header field");
            }

            List<byte> argName = new List<byte>();
            // The ':' is kept in the name, which is why the cases below end with a colon.
            do
            {
                firstChar = this.ReadByte();
                argName.Add(firstChar);
            }
            while (Convert.ToChar(firstChar) != ':');
            // Each byte becomes one char of the same code, so names are compared byte for byte.
            String argNameString = this.ParseByteArrayToString(argName.ToArray());

            List<byte> argValue = new List<byte>();
            // The value may contain ':' but not '>', since the first '>' ends it.
            do
            {
                firstChar = this.ReadByte();

                argValue.Add(firstChar);
            }
            while (Convert.ToChar(firstChar) != '>');
            // Drops the closing '>' so only the value text remains.
            argValue.RemoveAt(argValue.Count - 1);
            String argValueString = this.ParseByteArrayToString(argValue.ToArray());

            // Names are case-sensitive and must be one of the five listed; a repeated name
            // overwrites the earlier value.
            switch (argNameString)
            {
                case "user:":
                    additionalFields.UserName = argValueString;
                    break;

                case "pass:":
                    additionalFields.Password = argValueString;
                    break;

                case "rid:":
                    additionalFields.RequestID = argValueString;
                    break;

                case "sid:":
                    additionalFields.SessionID = argValueString;
                    break;

                case "did:":
                    additionalFields.DeviceID = argValueString;
                    break;

                default:
                    throw new System.NotSupportedException("Unknown additional optional header field");
            }
        }

        /// <summary>
        /// parse the record half of the request message
        /// </summary>
        /// <returns>the requests records</returns>
        private FENROBEXRecordsContainer ParseRequest()
        {
            // Header fields come first, then the records run to the end of the stream.
            FENROBEXRequest rewRequest = new FENROBEXRequest();
            var additionalFields = this.ParseMessageAdditionalOptionalHeaderFields();
            this.SetAdditionalOptionalMessageHeaderFieldsInRequest(rewRequest, additionalFields);
            var records = this.ReadRecords();
            rewRequest.AddRecords(records);

            return rewRequest;
        }

        /// <summary>
        /// set the additional optional filed values in a PQZRequest
        /// </summary>
        /// <param name="fenrobexRequest">the request</param>
        /// <param name="additionalFields">the additional fields</param>
        private void SetAdditionalOptionalMessageHeaderFieldsInRequest(FENROBEXRequest fenrobexRequest, AdditionalOptionalMessageHeaderFields additionalFields)
        {
            // A missing or malformed session ID leaves SessionID as Guid.Empty instead of raising.
            Guid.TryParse(additionalFields.SessionID, out Guid sessionID);
            fenrobexRequest.SessionID = sessionID;
            if (additionalFields.RequestID != null)
            {
                // Unlike the session and device IDs, a request ID that is not valid GUID text
                // makes the Guid constructor raise a FormatException, which fails the whole
                // message.
                fenrobexRequest.ID = new Guid(additionalFields.RequestID);
            }

            Guid deviceID;
            // A device ID is set only when it is present and parseable; otherwise DeviceID keeps
            // its default.
            if (additionalFields.DeviceID != null && Guid.TryParse(additionalFields.DeviceID, out deviceID))
            {
                fenrobexRequest.DeviceID = deviceID;
            }
        }

        /// <summary>
        /// parse the record half of the response message
        /// </summary>
        /// <returns>the response records</returns>
        private FENROBEXRecordsContainer ParseResponse()
        {
            // Response headers go through the same field parser as requests, but only the request
            // ID is copied over.
            FENROBEXResponse rewRequest = new FENROBEXResponse();
            var additionalFields = this.ParseMessageAdditionalOptionalHeaderFields();
            this.SetAdditionalOptionalMessageHeaderFieldsInResponse(rewRequest, additionalFields);
            var records = this.ReadRecords();
            rewRequest.AddRecords(records);

            return rewRequest;
        }

        /// <summary>
        /// set the additional optional filed values in a PQZRequest
        /// </summary>
        /// <param name="fenrobexResponse">the response</param>
        /// <param name="additionalFields">the additional fields</param>
        private void SetAdditionalOptionalMessageHeaderFieldsInResponse(FENROBEXResponse fenrobexResponse, AdditionalOptionalMessageHeaderFields additionalFields)
        {
            // User name, password, session ID and device ID are parsed but not stored for a
            // response.
            if (additionalFields.RequestID != null)
            {
                fenrobexResponse.ID = new Guid(additionalFields.RequestID);
            }
        }

        /// <summary>
        /// read the records in a pqz
        /// </summary>
        /// <returns>all the records in the file</returns>
        private List<FENROBEXRecordBase> ReadRecords()
        {
            // Reads record after record until the stream ends. Each failed record is skipped by
            // resynchronising, so the result can hold fewer records than the stream and carries no
            // error information.
            List<FENROBEXRecordBase> readRecords = new List<FENROBEXRecordBase>();
            while (!this.IsEof)
            {
                try
                {
                    ReadRecordStatus status = null;
                    // No status object is passed, so partial failures inside a record are not
                    // reported.
                    var record = this.ReadRecord(ref status);
                    readRecords.Add(record);
                }
                catch
                {
                    // Moves to the next start signature; if none remains, the stream is at its end
                    // and the loop exits.
                    this.ScanToNextValidRecord();
                }
            }

            return readRecords;
        }

        /// <summary>
        /// read pqz record
        /// </summary>
        /// <param name="status">the read status</param>
        /// <returns>the record</returns>
        private FENROBEXRecordBase ReadRecord(ref ReadRecordStatus status)
        {
            // READ HEADER //
            ////////////////
            this._LastValidPosition = this.BaseStream.Position; //save the last valid position for recovering in case of record failure
            Int32 counter;
            // A record must begin with the eight-byte start signature; otherwise the caller's
            // catch resynchronises from the saved position.
            if (!IsValidStartSignuture(out counter)) { throw new PQZInvalidDataException("Invalid Signature"); }
            this._LastValidPosition = this.BaseStream.Position;
            // Read to step past it; its value is not used.
            byte recordLengthIndicatorTypeAndVersion = this.ReadByte();
            this._LastValidPosition = this.BaseStream.Position;
            // A UInt16 record type; ReadRecordData raises NotSupportedException for any type it
            // has no case for.
            RecordType recordType = this.ReadAndConvertUInt16ToEnum<RecordType>();

            ////////////////
            this._LastValidPosition = this.BaseStream.Position; //save the last valid position for recovering in case of record failure
            // Parsing the indicator byte may also consume up to four UInt32 values for bits 3-6.
            RecordHeaderIndicatorStructure headerIndicator = this.ReadAndParseRecordHeaderIndicatorByte();

            this._LastValidPosition = this.BaseStream.Position;
            // The data length is skipped because each body reader finds its own end from the
            // structure.
            if (headerIndicator.DataLengthIndicator)
            {
                this.ReadUInt32();
            }

            this._LastValidPosition = this.BaseStream.Position;
            Guid? objectID = null;
            // The object ID is null-terminated GUID text; a malformed one raises FormatException
            // and fails the record.
            if (headerIndicator.IsObjectIDBitOn)
            {
                objectID = new Guid(this.ReadString());
            }

            this._LastValidPosition = this.BaseStream.Position;
            string userName = string.Empty;
            if (headerIndicator.IsUserNameOn)
            {
                userName = this.ReadString();
            }

            //read the body of the record
            bool isEndSignatureFound;
            // Reads the type-specific body. isEndSignatureFound is true only when a BasePQZ body
            // has already consumed the end signature.
            var record = this.ReadRecordData(recordType, objectID, out isEndSignatureFound, ref status);
            if (record == null)
            {
                // A null body is returned as is, so the caller can report the end of the stream.
                return record;
            }

            // An empty user name leaves whatever the record constructor set.
            if (!String.IsNullOrEmpty(userName))
            {
                record.UserName = userName;
            }

            // READ DATA //
            ///////////////
            //if it is a base pqz ignore func
            if (!isEndSignatureFound)
            {
                // The UInt32 checksum is read to move past it and is not verified.
                if (headerIndicator.IsCSUMIndicatorOn)
                {
                    //check sum and for now ignore
                    this.ReadUInt32();
                }

                // The end signature must follow directly. Any unread body bytes make this check
                // fail, and the caller then resynchronises past the record.
                if (!IsValidEndSignature())
                {
                    throw new PQZInvalidDataException("Invalid End Signature");
                }
            }

            ///////////////
            //the return value
            return record;
        }

        /// <summary>
        /// read pqz record
        /// </summary>
        /// <param name="status">the read status</param>
        /// <returns>the record</returns>
        private FENROBEXRecordBase ReadParametersBinRecord(ReadRecordStatus status = null)
        {
            // READ HEADER //
            ////////////////
            this._LastValidPosition = this.BaseStream.Position; //save the last valid position for recovering in case of record failure
            Int32 counter;
            // Same 30-byte header as in ParseParametersBinWithChapters, read only to move past it.
            if (!IsValidStartSignuture(out counter)) { throw new PQZInvalidDataException("Invalid Signature"); }
            this._LastValidPosition = this.BaseStream.Position;
            byte recordLengthIndicatorTypeAndVersion = this.ReadByte();
            this._LastValidPosition = this.BaseStream.Position;
            UInt16 recordTypeBiData = this.ReadUInt16();
            this._LastValidPosition = this.BaseStream.Position;
            byte headerIndicator = this.ReadByte();
            UInt32 recordLength = this.ReadUInt32();
            UInt32 numOfConfigurationParameters = this.ReadUInt32();
            //timestamp
            for (int i = 0; i < 10; i++) { this.ReadByte(); } //timestamp

            // Resynchronisation after a failure in this record starts from the first parameter
            // entry.
            this._LastValidPosition = this.BaseStream.Position;
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            // READ BigInt, if every 10 bytes its param -> stop
            bool isLastPRM = false;
            // Window layout as in ParseParametersBinWithChapters: bytes 2-5 signature, byte 6 type
            // code, byte 7 first length byte. The first entry lacks bytes 0 and 1.
            byte[] nextLong = new byte[8];
            nextLong[0] = 0;
            nextLong[1] = 0;
            byte[] first6Bytes = this.ReadBytes(6);
            for (int cpys = 0; cpys < 6; cpys++) { nextLong[cpys + 2] = first6Bytes[cpys]; }
            while (!isLastPRM)
            {
                string parameterName = string.Empty;
                UInt32 paramSig = 0;
                try
                {
                    paramSig = BitConverter.ToUInt32(nextLong, 2);
                    UInt32 expectedLength;
                    uint valueLength;
                    var expectedLengthBytes = new byte[4];
                    FENROBEXType dataType;
                    BaseValue parsedValue;
                    // A signature the mapping knows takes its type from the configuration
                    // definition and ignores the type byte in the stream. Unknown signatures fall
                    // back to that byte.
                    if (this.ProtocolMapping.TryGetConfigurationName(paramSig, out parameterName))
                    {
                        ConfigurationParameterBase parameter = null;
                        try
                        {
                            // A mapped name that is not a known configuration is kept as a REAL4
                            // custom configuration under that name.
                            parameter = ConfigurationParametersUtils.GetConfigurationBase(parameterName);
                        }
                        catch
                        {
                            parameter = new CustomConfiguration(parameterName, FENROBEXType.REAL4);
                        }

                        // Length bytes are assembled most significant first, as in the unmapped
                        // branch; the type byte at window offset 6 is not read here.
                        expectedLengthBytes[3] = nextLong[7];
                        expectedLengthBytes[2] = this.ReadByte();
                        expectedLengthBytes[1] = this.ReadByte();
                        expectedLengthBytes[0] = this.ReadByte();
                        expectedLength = BitConverter.ToUInt32(expectedLengthBytes, 0); // special case the type is 20, need toexpand byte to db/string...

                        // The 0xFF expansion is decided by the configuration's type, so a mapped
                        // string or float list gets 0x104 whatever the type byte says.
                        if (parameter.ParameterType == FENROBEXType.VREAL4 || parameter.ParameterType == FENROBEXType.STRING)
                        {
                            if (expectedLength == 0xFF) { expectedLength = 0x104; } // special case for 20 and 11 (but not 21. yes...) we need to expand the string to 104
                        }

                        // Natural size for fixed types, declared length for strings and lists.
                        valueLength = this.GetExpectedLength(parameter.ParameterType, expectedLength);

                        // Reading at most the declared length means a 2-byte field for a REAL4
                        // parameter goes through the 2-byte branch of ReadBaseValue. An 8-byte
                        // field is read as 4 bytes, and the other 4 are skipped below.
                        parsedValue = this.ReadBaseValue(Math.Min(valueLength, expectedLength), parameter.ParameterType, null); // expectedLength

                        // Values from this path carry status OK and timestamp 0.
                        var parameterAndValue = new ConfigurationParameterAndValue(parameter, parsedValue, PQZStatus.OK, 0L);
                        dataType = parameter.ParameterType;
                        configurationParameterAndValueContainer.Add(parameterAndValue);
                    }
                    else
                    {
                        // Unmapped signature: the stream's own type byte decides how the value is
                        // read.
                        byte paramDataTypeByte = nextLong[6];
                        expectedLengthBytes[3] = nextLong[7];
                        expectedLengthBytes[2] = this.ReadByte();
                        expectedLengthBytes[1] = this.ReadByte();
                        expectedLengthBytes[0] = this.ReadByte();
                        expectedLength = BitConverter.ToUInt32(expectedLengthBytes, 0);
                        ConvertParamTypeToFENROBEXType(paramDataTypeByte, expectedLength, out dataType, out valueLength);

                        if (dataType == FENROBEXType.VREAL4 || dataType == FENROBEXType.STRING)
                        {
                            if (expectedLength == 0xFF)
                            {
                                expectedLength = 0x104;
                                valueLength = 0x104;
                            } // special case for 20 and 11 (but not 21. yes...) we need to expand the string to 104
                        }

                        // Fixed-size types are read at their natural size here.
                        parsedValue = this.ReadBaseValue(valueLength, dataType, null); // expectedLength

                        // The custom configuration is named by the signature in hex without a
                        // prefix; for example, 0x1A2B becomes "1A2B".
                        var parameterAndValue = new ConfigurationParameterAndValue(new CustomConfiguration(paramSig.ToString("X"), dataType), parsedValue, PQZStatus.OK, 0L);
                        configurationParameterAndValueContainer.Add(parameterAndValue);
                    }

                    // String and surplus skipping match ParseParametersBinWithChapters, so each
                    // entry consumes its declared length.
                    if (dataType == FENROBEXType.STRING)
                    {
                        uint lengthOfExtraBytes = (uint)Encoding.UTF8.GetByteCount(((FENROBEXValue<String>)parsedValue).Value);
                        this.ReadBytes((int)(expectedLength - lengthOfExtraBytes) - 1); // bytes we start to count after 0xff, --> just

                    }
                    else if (expectedLength > valueLength)
                    {
                        this.ReadBytes((int)(expectedLength - valueLength));
                    }

                    // STOP condition: need to read 8 bytes each round
                    nextLong = this.ReadBytes(8);
                    // The window just read is either the end signature or the next entry.
                    if (this.IsValidEndSignature(nextLong))
                    {
                        isLastPRM = true;
                    }

                    // an empty expanded string is followed by zero padding: skip the rest of its 256 bytes block
                    if (IsAllZeros(nextLong) && dataType == FENROBEXType.STRING && valueLength == 0x104)
                    {
                        // Skips the zero block after an expanded empty string, as in
                        // ParseParametersBinWithChapters.
                        this.ReadBytes(256 - 8);
                        nextLong = this.ReadBytes(8);
                    }
                }
                catch (Exception ex)
                {
                    // With a status, the failing entry is reported by its mapped name or else its
                    // hex signature. The record is marked PartlyFail instead of being dropped.
                    if (status != null)
                    {
                        string param = paramSig.ToString("X");
                        if (!String.IsNullOrEmpty(parameterName))
                        {
                            param = parameterName;
                        }

                        status.Status = RecordCode.PartlyFail;
                        status.AddMessage(ex.Message + " Parameter : " + param);
                    }

                    // Resumes at the next eight bytes, whatever the failed entry left unread; an
                    // empty read ends the loop.
                    nextLong = this.ReadBytes(8);
                    if (nextLong.Length == 0)
                    {
                        isLastPRM = true;
                    }
                }
            }

            try
            {
                // Two trailing bytes after the end signature are consumed and discarded; a short
                // stream is ignored.
                byte end0 = this.ReadByte();
                byte end1 = this.ReadByte();
            }
            catch { }

            // The entries carry no object ID, so the record is built with null.
            return new InstantConfigurationRecord(null, configurationParameterAndValueContainer);
        }

        /// <summary>
        /// Gives the byte size of fixed-size types and passes valueLength through for every other
        /// type, including types without a case.
        /// </summary>
        private uint GetExpectedLength(FENROBEXType fenrobexType, uint valueLength)
        {
            switch (fenrobexType)
            {
                case FENROBEXType.UINT1: return 1;
                case FENROBEXType.INT1: return 1;
                case FENROBEXType.BOOL: return 1;

                case FENROBEXType.INT2: return 2;
                case FENROBEXType.UINT2: return 2;

                case FENROBEXType.INT4: return 4;
                case FENROBEXType.UINT4: return 4;
                case FENROBEXType.REAL4: return 4;

                case FENROBEXType.INT8: return 8;
                case FENROBEXType.UINT8: return 8;
                case FENROBEXType.REAL8: return 8;

                case FENROBEXType.STRING:
                case FENROBEXType.PQZTIME:
                case FENROBEXType.ASCII:
                case FENROBEXType.VSTRING:
                case FENROBEXType.VREAL4:
                case FENROBEXType.ListByte:
                case FENROBEXType.VREAL8:
                case FENROBEXType.VUINT4:
                case FENROBEXType.VINT4:
                case FENROBEXType.ListUInt64:
                case FENROBEXType.VINT8:
                    return valueLength;

                default: return valueLength;
            }
        }

        /// <summary>
        /// The type byte of a device parameter block is the FENROBEXType value itself (11 a string,
        /// 20 a list of floats); the length to read follows from the type.
        /// </summary>
        private void ConvertParamTypeToFENROBEXType(byte paramDataTypeByte, uint expectedLength, out FENROBEXType paramDataType, out uint valueLength)
        {
            // A plain cast, so a byte with no FENROBEXType member still converts; ReadBaseValue
            // then returns null for it through its default case.
            paramDataType = (FENROBEXType)paramDataTypeByte;
            valueLength = this.GetExpectedLength(paramDataType, expectedLength);
        }

        /// <summary>
        /// parse a compressed record fro pqz record
        /// </summary>
        /// <param name="dataLength">the length of the data parsing</param>
        /// <param name="uncompressedSize">the length of the data after decompression</param>
        /// <returns>the record</returns>
        private FENROBEXRecordBase ReadCompressedRecordData(RecordType recordType, Guid? objectID, UInt32 dataLength, UInt32 uncompressedSize)
        {
            // dataLength compressed bytes are read and inflated in one go. The result must be
            // exactly uncompressedSize bytes or the record fails.
            var uncompressedData = ZLibWrapper.Uncompress(this.ReadBytes((Int32)dataLength));
            if (uncompressedData.Length != uncompressedSize)
            {
                throw new InvalidDataException("Different uncompressed data length");
            }

            FENROBEXRecordBase record = null;
            using (Stream dataMemoryStream = new MemoryStream(uncompressedData))
            {
                // The inner reader has no protocol mapping and does not convert unknown IDs, so
                // ID-coded parameters in the inflated body are not resolved by it.
                using (PQZBinaryReader pqzReader = new PQZBinaryReader(dataMemoryStream, null, false, false, true))
                {
                    bool isEndSignatureFound;
                    ReadRecordStatus status = null;
                    // Only the body is parsed by the inner reader; the signature and header were
                    // already read from the outer stream.
                    record = pqzReader.ReadRecordData(recordType, objectID, out isEndSignatureFound, ref status);
                }
            }

            return record;
        }

        /// <summary>
        /// parse pqz record by record type
        /// </summary>
        /// <param name="recordType">the record type </param>
        /// <param name="isEndSignatureFound">out variable if end signature was written, true if the signature was read, false otherwise</param>
        /// <param name="status">the read status</param>
        /// <returns>the record</returns>
        private FENROBEXRecordBase ReadRecordData(RecordType recordType, Guid? objectID, out Boolean isEndSignatureFound, ref ReadRecordStatus status)
        {
            // Dispatches on the record type. Each reader consumes exactly its body, so ReadRecord
            // finds the checksum or end signature next.
            FENROBEXRecordBase retVal = null;
            Stopwatch stopWatch = new Stopwatch();
            // False unless the BasePQZ reader meets the end signature in place of a chunk.
            isEndSignatureFound = false;
            //read the data
            switch (recordType)
            {
                case RecordType.GetInstantData:
                    retVal = this.ReadGetInstantDataRecord(objectID);
                    break;

                case RecordType.GetBaseData:
                    retVal = this.ReadGetBaseDataRecord(objectID);
                    break;

                case RecordType.SetBaseData:
                    retVal = this.ReadSetBaseDataRecord(objectID);
                    break;

                case RecordType.GetEvents:
                    retVal = this.ReadGetEventsRecord(objectID);
                    break;

                case RecordType.GetStatistics:
                    retVal = this.ReadGetStatisticsRecord(objectID);
                    break;

                case RecordType.GetBasePQZ:
                    retVal = this.ReadGetBasePQZRecord(objectID);
                    break;

                case RecordType.SetInstantConfiguration:
                    retVal = this.ReadSetInstantConfigurationRecord(objectID);
                    break;

                case RecordType.GetInstantConfiguration:
                    retVal = this.ReadGetInstantConfigurationRecord(objectID);
                    break;

                case RecordType.GetBaseConfiguration:
                    retVal = this.ReadGetBaseConfigurationRecord(objectID);
                    break;

                case RecordType.OperationRequest:
                    retVal = this.ReadOperationRequestRecord(objectID);
                    break;

                case RecordType.ObjectsRequest:
                    retVal = this.ReadObjectsRequestRecord(objectID);
                    break;

                case RecordType.InstantConfiguration:
                    // This and the PQZ file record are the two bodies that receive the caller's
                    // status; here it collects per-parameter failures.
                    retVal = this.ReadInstantConfigurationRecord(objectID, status);
                    break;

                case RecordType.BaseConfiguration:
                    retVal = this.ReadBaseConfigurationRecord(objectID);
                    break;

                case RecordType.OperationResponse:
                    retVal = this.ReadOperationResponseRecord(objectID);
                    break;

                case RecordType.ObjectsResponse:
                    retVal = this.ReadObjectsResponseRecord(objectID);
                    break;

                case RecordType.GetPushEvents:
                    retVal = this.ReadGetPushEventsRecord(objectID);
                    break;

                case RecordType.InstantData:
                    retVal = this.ReadInstantDataRecord(objectID);
                    break;

                case RecordType.BaseData:
                    retVal = this.ReadBaseDataRecord(objectID);
                    break;

                case RecordType.Events:
                    retVal = this.ReadEventsRecord(objectID);
                    break;

                case RecordType.Statistics:
                    retVal = ReadStatisticsRecord(objectID);
                    break;

                case RecordType.PQZFileRecord:
                    stopWatch.Start();
                    // The status is handed on to chunk fragmenting.
                    retVal = this.ReadPQZFileRecord(objectID, ref status);
                    break;

                case RecordType.BasePQZ:
                    // This body may consume the end signature itself and reports that through
                    // isEndSignatureFound.
                    retVal = this.ReadBasePQZRecord(objectID, out isEndSignatureFound);
                    break;

                case RecordType.PushEvents:
                    retVal = this.ReadPushEventsRecord(objectID);
                    break;

                case RecordType.ErrorRecord:
                    retVal = this.ReadErrorRecord(objectID);
                    break;
                default:
                    // Unhandled types fail the record, and the caller's catch resynchronises.
                    throw new NotSupportedException("Record Type:" + recordType.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// test if next 4 bytes are a valid bi signature
        /// </summary>
        /// <returns>true of bi signature, false otherwise</returns>
        private bool IsValidStartSignuture(out Int32 Counter)
        {
            // Reads up to eight bytes and stops at the first mismatch. Counter tells the caller
            // how many bytes were consumed: a match leaves 8, and a mismatch on the first byte
            // leaves 1. The expected bytes are 'P', 'Q', 'Z', 'S', 0xAA, 0x99, 0xBB, 0x88.
            Counter = 0;
            try
            {
                byte p = this.ReadByte();
                Counter += 1;
                if (Convert.ToChar(p) != 'P')
                {
                    return false;
                }

                byte q = this.ReadByte();
                Counter += 1;
                if (Convert.ToChar(q) != 'Q')
                {
                    return false;
                }

                byte z = this.ReadByte();
                Counter += 1;
                if (Convert.ToChar(z) != 'Z')
                {
                    return false;
                }

                byte terminator = this.ReadByte();
                Counter += 1;
                if (Convert.ToChar(terminator) != 'S')
                {
                    return false;
                }

                byte star1 = this.ReadByte();
                Counter += 1;
                if (star1 != 0xAA)
                {
                    return false;
                }

                byte star2 = this.ReadByte();
                Counter += 1;
                if (star2 != 0x99)
                {
                    return false;
                }

                byte star3 = this.ReadByte();
                Counter += 1;
                if (star3 != 0xBB)
                {
                    return false;
                }

                byte star4 = this.ReadByte();
                Counter += 1;
                if (star4 != 0x88)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // A read past the end reports no signature instead of raising; Counter holds the
                // bytes actually read.
                return false;//probobly end of file
            }

            return true;
        }

        /// <summary>
        /// test if next 8 bytes are a valid bi signature
        /// </summary>
        /// <returns>true of bi signature, false otherwise</returns>
        private bool IsValidEndSignature()
        {
            // Consumes up to eight bytes, stopping at the first mismatch without rewinding. It
            // expects the four marker bytes of the start signature in reverse order, then 'P',
            // 'Q', 'Z', 'E'.
            byte star4 = this.ReadByte();
            if (star4 != 0x88)
            {
                return false;
            }

            byte star3 = this.ReadByte();
            if (star3 != 0xBB)
            {
                return false;
            }

            byte star2 = this.ReadByte();
            if (star2 != 0x99)
            {
                return false;
            }

            byte star1 = this.ReadByte();
            if (star1 != 0xAA)
            {
                return false;
            }

            byte p = this.ReadByte();
            if (Convert.ToChar(p) != 'P')
            {
                return false;
            }

            byte q = this.ReadByte();
            if (Convert.ToChar(q) != 'Q')
            {
                return false;
            }

            byte z = this.ReadByte();
            if (Convert.ToChar(z) != 'Z')
            {
                return false;
            }

            byte terminator = this.ReadByte();
            if (Convert.ToChar(terminator) != 'E')
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// test if next 8 bytes are a valid bi signature
        /// </summary>
        /// <returns>true of bi signature, false otherwise</returns>
        private bool IsValidEndSignature(Byte[] byteArray)
        {
            // Same check on a buffer already read. Nothing is consumed, and the array must hold at
            // least eight bytes.
            byte star4 = byteArray[0];
            if (star4 != 0x88)
            {
                return false;
            }

            byte star3 = byteArray[1];
            if (star3 != 0xBB)
            {
                return false;
            }

            byte star2 = byteArray[2];
            if (star2 != 0x99)
            {
                return false;
            }

            byte star1 = byteArray[3];
            if (star1 != 0xAA)
            {
                return false;
            }

            byte p = byteArray[4];
            if (Convert.ToChar(p) != 'P')
            {
                return false;
            }

            byte q = byteArray[5];
            if (Convert.ToChar(q) != 'Q')
            {
                return false;
            }

            byte z = byteArray[6];
            if (Convert.ToChar(z) != 'Z')
            {
                return false;
            }

            byte terminator = byteArray[7];
            if (Convert.ToChar(terminator) != 'E')
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True for an empty array as well, since no byte is found to be non-zero.
        /// </summary>
        private bool IsAllZeros(Byte[] byteArray)
        {
            foreach (Byte byteElement in byteArray)
            {
                if (byteElement != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// read bytes until end of record has been found
        /// </summary>
        private void ReadToEndOfRecord()
        {
            // Scans forward for the end signature. Each 0x88 starts a match attempt. A failed
            // attempt that ended on another 0x88 starts over from that byte without reading it
            // again, so overlapping starts such as 88 88 BB are not missed.
            bool signatureFound = false;
            while (!signatureFound && !this.IsEof)
            {
                byte bi = this.ReadByte();
                while (bi != 0x88)
                {
                    bi = this.ReadByte();
                }

                bool isEndSignature = this.IsValidEndSignatureWithoutFirstByte(out bi);
                while (!isEndSignature && bi == 0x88)
                {
                    isEndSignature = this.IsValidEndSignatureWithoutFirstByte(out bi);
                }

                if (isEndSignature)
                {
                    return;
                }
            }
        }

        private bool IsValidEndSignatureWithoutFirstByte(out byte b)
        {
            // Checks the seven bytes after a 0x88 already consumed by the caller, and passes back
            // the last byte read so the caller can restart on a 0x88.
            b = this.ReadByte();
            if (b != 0xBB)
            {
                return false;
            }

            b = this.ReadByte();
            if (b != 0x99)
            {
                return false;
            }

            b = this.ReadByte();
            if (b != 0xAA)
            {
                return false;
            }

            b = this.ReadByte();
            if (Convert.ToChar(b) != 'P')
            {
                return false;
            }

            b = this.ReadByte();
            if (Convert.ToChar(b) != 'Q')
            {
                return false;
            }

            b = this.ReadByte();
            if (Convert.ToChar(b) != 'Z')
            {
                return false;
            }

            b = this.ReadByte();
            if (Convert.ToChar(b) != 'E')
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// scan for next valid record - used in case of a corrupted record
        /// </summary>
        private void ScanToNextValidRecord()
        {
            // Restarts from the last saved position, so the bytes parsed before it are not
            // searched again.
            this.BaseStream.Position = this._LastValidPosition;

            Int32 counter;
            // Each failed check consumed Counter bytes. When more than one was consumed, the last
            // byte is stepped back over, because the byte that broke the match could begin a new
            // signature. A single consumed byte was not 'P' and is simply passed.
            while (!this.IsValidStartSignuture(out counter) && !this.IsEof)
            {
                if (counter > 1)
                {
                    this.BaseStream.Position--;
                }

                counter = 0;
            }

            if (!this.IsEof)
            {
                // The match left the stream after the signature; stepping back eight bytes puts it
                // at the signature so the next ReadRecord can verify it. At the end of the stream
                // the position is left there, and callers see IsEof.
                this.BaseStream.Position -= 8;
            }
        }

        /// <summary>
        /// convert bye to PQZ compression enum
        /// </summary>
        /// <param name="byteToConvert">byte to convert</param>
        /// <returns>compression enum</returns>
        private BinaryCompressionType ConverteByteToCompressionType(byte byteToConvert)
        {
            // Only the low three flag bits arrive here: 0 means stored, 1 means zlib, and 2-7
            // raise InvalidCastException.
            switch (byteToConvert)
            {
                case 0:
                    return BinaryCompressionType.NoCompression;

                case 1:
                    return BinaryCompressionType.Zlib;

                default:
                    throw new InvalidCastException("Compression Type");
            }
        }

        /// <summary>
        /// read a record header indicator
        /// </summary>
        /// <returns>the record header indicator byte structure</returns>
        private RecordHeaderIndicatorStructure ReadAndParseRecordHeaderIndicatorByte()
        {
            // Bit 0 data length, bit 1 object ID, bit 2 user name, bit 7 checksum. Each set bit
            // among 3-6 makes this method consume one UInt32, so flags 0x18 skip 8 bytes.
            RecordHeaderIndicatorStructure pqzRecordHeader = new RecordHeaderIndicatorStructure();
            byte recordHeaderIndicator = this.ReadByte();

            byte temp = recordHeaderIndicator;
            pqzRecordHeader.DataLengthIndicator = PQZBinaryReader.IsBitSet(temp, 0);
            temp = recordHeaderIndicator;
            pqzRecordHeader.IsObjectIDBitOn = PQZBinaryReader.IsBitSet(temp, 1);
            temp = recordHeaderIndicator;
            pqzRecordHeader.IsUserNameOn = PQZBinaryReader.IsBitSet(temp, 2);
            // These UInt32 values are read here, before the optional fields that ReadRecord reads
            // for bits 0-2, and they are not kept.
            for (int i = 3; i <= 6; i++)
            {
                if (PQZBinaryReader.IsBitSet(temp, i))
                {
                    this.ReadUInt32();
                }
            }

            temp = recordHeaderIndicator;
            pqzRecordHeader.IsCSUMIndicatorOn = PQZBinaryReader.IsBitSet(temp, 7);

            return pqzRecordHeader;
        }

        /// <summary>
        /// read set instant configuration record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadSetInstantConfigurationRecord(Guid? objectID)
        {
            // Body: a UInt32 count followed by that many configuration parameter-and-value
            // entries. Entries that fail are dropped without a status.
            UInt32 numOfConfigurations = this.ReadUInt32();
            ConfigurationParameterAndValueContainer confparams = this.ReadConfigurationParameterAndValueContainer(numOfConfigurations);
            return new SetInstantConfigurationRecord(objectID, confparams);
        }

        private FENROBEXRecordBase ReadGetInstantDataRecord(Guid? objectID)
        {
            // Body: a UInt32 count and that many measurement parameter descriptions, without
            // values.
            UInt32 numOfParameter = this.ReadUInt32();

            var _params = new List<MeasurementParameterBase>();
            for (long i = 0; i < numOfParameter; i++)
            {
                // Unresolved IDs give null parameters, which are added to the list as they are.
                var param = this.ReadMeasurementParameterBase();
                _params.Add(param);
            }

            return new GetInstantDataRecord(objectID, _params);
        }

        private GetBasePQZRecord ReadGetBasePQZRecord(Guid? objectID)
        {
            // Body: start and end as Int64 ticks, then one flags byte.
            this._LastValidPosition = this.BaseStream.Position;
            Int64 startTime = this.ReadInt64();
            this._LastValidPosition = this.BaseStream.Position;
            Int64 endTime = this.ReadInt64();
            GetBasePQZRecord record = new GetBasePQZRecord(objectID, startTime, endTime);
            this._LastValidPosition = this.BaseStream.Position;
            this.ReadGetBasePQZFlags(record);

            return record;
        }

        /// <summary>
        /// parse GetBasePqz flags byte
        /// </summary>
        /// <param name="record">the record to set the indicators with flags</param>
        private void ReadGetBasePQZFlags(GetBasePQZRecord record)
        {
            // Only bit 0 is used; the other bits are ignored.
            byte flagsByte = this.ReadByte();
            // 0 - only reset event flag
            // 1-8 - Reserved

            //check if the only Reset event flag is on
            int isOnlyResetEvent = flagsByte & 0x01;
            if (isOnlyResetEvent == 1)
            {
                record.IsEventsOnly = true;
            }
            else
            {
                record.IsEventsOnly = false;
            }
        }

        private SetBaseDataRecord ReadSetBaseDataRecord(Guid? objectID)
        {
            // Body: start, end, a UInt32 count of base time points with one Int64 each, then a
            // UInt32 count of parameters, each carrying one value per time point.
            PQZDateTime startTime = new PQZDateTime(this.ReadInt64());
            PQZDateTime endTime = new PQZDateTime(this.ReadInt64());
            UInt32 numOfBaseTimePoints = this.ReadUInt32();
            List<PQZDateTime> baseTimePoints = new List<PQZDateTime>();
            for (long i = 0; i < numOfBaseTimePoints; i++)
            {
                var timePoint = new PQZDateTime(this.ReadInt64());
                baseTimePoints.Add(timePoint);
            }

            UInt32 numOfParameters = this.ReadUInt32();
            var paramAndValues = new MeasurementParameterAndValuesContainer();
            for (long i = 0; i < numOfParameters; i++)
            {
                // Parameters that come back null are left out, so the container can hold fewer
                // entries than numOfParameters.
                MeasurementParameterAndValues paramAndValue = this.ReadMeasurementParameterAndValue(numOfBaseTimePoints);
                if (paramAndValue != null)
                {
                    paramAndValues.Add(paramAndValue);
                }
            }

            return new SetBaseDataRecord(objectID, startTime, endTime, baseTimePoints, paramAndValues);
        }

        private BasePQZRecord ReadBasePQZRecord(Guid? objectID, out Boolean isEndSignatureFound)
        {
            // Body: status, four Int64 times, a UInt32 chunk count, then the chunks; the end
            // signature may stand in for a chunk.
            var record = new BasePQZRecord(objectID);
            isEndSignatureFound = false;
            // Read to move past it; the record is not given this status.
            PQZStatus status = this.ReadPQZStatus();

            this._LastValidPosition = this.BaseStream.Position;
            Int64 startTime = this.ReadInt64();
            PQZDateTime pqzStartTime = new PQZDateTime(startTime);
            record.StartTime = pqzStartTime;

            this._LastValidPosition = this.BaseStream.Position;
            Int64 endTime = this.ReadInt64();
            PQZDateTime pqzEndTime = new PQZDateTime(endTime);
            record.EndTime = pqzEndTime;

            this._LastValidPosition = this.BaseStream.Position;
            Int64 dbStartTime = this.ReadInt64();
            PQZDateTime pqzDbStartTime = new PQZDateTime(dbStartTime);
            record.DBStartTime = pqzDbStartTime;

            this._LastValidPosition = this.BaseStream.Position;
            Int64 dbEndTime = this.ReadInt64();
            PQZDateTime pqzDbEndTime = new PQZDateTime(dbEndTime);
            record.DBEndTime = pqzDbEndTime;

            this._LastValidPosition = this.BaseStream.Position;
            UInt32 numberOfChunks = this.ReadUInt32();
            for (long i = 0; i < numberOfChunks; i++)
            {
                // Eight bytes are read ahead to test for the end signature. When they are not the
                // end signature, they are the start of the chunk and are handed over, so nothing
                // is read twice.
                byte[] canBeEndSignature = this.ReadBytes(8);
                if (!IsValidEndSignature(canBeEndSignature))
                {
                    ChunkData chunk = this.ReadPQZChunk(canBeEndSignature);
                    if (this.FragmentDataChunk)
                    {
                        ReadRecordStatus chunkFragmentingStatus = null;
                        // Fragmenting gets its own null status, so fragment problems are not
                        // reported to the caller.
                        var fragmentedChunk = chunk.FragmentChunk(ref chunkFragmentingStatus);
                        record.Chunks.AddRange(fragmentedChunk);
                    }
                    else
                    {
                        record.Chunks.Add(chunk);
                    }
                }
                else
                {
                    // The body ended early; ReadRecord then skips the checksum and end signature
                    // checks, since the signature has been consumed.
                    isEndSignatureFound = true;
                    break;
                }
            }

            return record;
        }

        private PQZFileRecord ReadPQZFileRecord(Guid? objectID, ref ReadRecordStatus status)
        {
            PQZFileRecord record = new PQZFileRecord(objectID);

            // Body: exactly one chunk, read without look-ahead bytes.
            ChunkData chunk = this.ReadPQZChunk();
            if (this.FragmentDataChunk)
            {
                var fragmentedChunk = chunk.FragmentChunk(ref status);
                record.Chunks.AddRange(fragmentedChunk);
            }
            else
            {
                record.Chunks.Add(chunk);
            }

            return record;
        }

        private FENROBEXRecordBase ReadOperationRequestRecord(Guid? objectID)
        {
            // The operation type is a number in the one-byte-or-0xFF-escape encoding, then parsed
            // as OperationType.
            UInt32 typeInt = this.ReadByteAndUint32IfNeeded();
            OperationType type;
            // Enum.TryParse on the decimal text; failure raises InvalidDataException.
            if (!Enum.TryParse(typeInt.ToString(), out type))
            {
                throw new InvalidDataException("Invalid operation response type.");
            }

            UInt32 numOfConfigurations = this.ReadUInt32();
            ConfigurationParameterAndValueContainer confparams = this.ReadConfigurationParameterAndValueContainer(numOfConfigurations);
            return new OperationRequestRecord(objectID, type, confparams);
        }

        private FENROBEXRecordBase ReadObjectsRequestRecord(Guid? objectID)
        {
            // Body: object type byte, filter type byte, a configuration container, then a UInt32
            // count of extra configuration parameter descriptions without values.
            ObjectType objectType = this.ReadAndConvertByteToEnum<ObjectType>();

            ObjectFilterType filterType = this.ReadAndConvertByteToEnum<ObjectFilterType>();

            UInt32 numOfConfigurations = this.ReadUInt32();
            ConfigurationParameterAndValueContainer confparams = this.ReadConfigurationParameterAndValueContainer(numOfConfigurations);

            UInt32 numOfAdditionalConfiguration = this.ReadUInt32();
            List<ConfigurationParameterBase> additionalConfigurations = new List<ConfigurationParameterBase>();
            for (int i = 0; i < numOfAdditionalConfiguration; i++)
            {
                // An extra parameter that fails is skipped silently, and reading continues with
                // the next one.
                try
                {
                    var configuration = this.ReadConfigurationParameter();
                    additionalConfigurations.Add(configuration);
                }
                catch
                {
                }
            }

            return new ObjectsRequestRecord(objectID, objectType, filterType, confparams, additionalConfigurations);
        }

        private FENROBEXRecordBase ReadObjectsResponseRecord(Guid? objectID)
        {
            // Body: status, object type byte, filter type byte, then a UInt32 count of objects,
            // each a GUID string, a UInt32 count and its configuration entries.
            PQZStatus status = this.ReadPQZStatus();
            ObjectType objectType = this.ReadAndConvertByteToEnum<ObjectType>();
            ObjectFilterType filterType = this.ReadAndConvertByteToEnum<ObjectFilterType>();

            Dictionary<Guid, ConfigurationParameterAndValueContainer> dicOfConfigsByID = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();
            UInt32 numOfConfigurations = this.ReadUInt32();
            for (int i = 0; i < numOfConfigurations; i++)
            {
                var id = new Guid(this.ReadString());
                UInt32 numOfActuallConfigurations = this.ReadUInt32();
                ConfigurationParameterAndValueContainer confparams = this.ReadConfigurationParameterAndValueContainer(numOfActuallConfigurations);
                // Two objects with the same GUID make Dictionary.Add raise ArgumentException,
                // which fails the whole record.
                dicOfConfigsByID.Add(id, confparams);
            }

            return new ObjectsResponseRecord(objectID, objectType, filterType, dicOfConfigsByID, status);
        }

        private FENROBEXRecordBase ReadOperationResponseRecord(Guid? objectID)
        {
            // Same layout as an operation request, with a leading status.
            PQZStatus status = this.ReadPQZStatus();
            UInt32 typeInt = this.ReadByteAndUint32IfNeeded();
            OperationType type;
            if (!Enum.TryParse(typeInt.ToString(), out type))
            {
                throw new InvalidDataException("Invalid operation response type.");
            }

            UInt32 numOfConfigurations = this.ReadUInt32();
            ConfigurationParameterAndValueContainer confparams = this.ReadConfigurationParameterAndValueContainer(numOfConfigurations);
            return new OperationResponseRecord(objectID, type, status, confparams);
        }

        private GetBaseDataRecord ReadGetBaseDataRecord(Guid? objectID)
        {
            // Body order: start, end, flags byte, optional extension byte, then the optional
            // wished point count, UTC offset and time zone ID, the optional event filter, and
            // finally the parameter list.
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();
            GetBaseDataFlags getBaseDataFlags = this.ReadGetBaseDataFlags();
            GetBaseDataFlagsExtension getBaseDataFlagsExtension;
            // The extension byte is present only when flags bit 7 is set; without it every
            // extension option is false.
            if (getBaseDataFlags.IsGetBaseDataFlagsExtensionExists)
            {
                getBaseDataFlagsExtension = this.ReadGetBaseDataFlagsExtention();
            }
            else
            {
                getBaseDataFlagsExtension = new GetBaseDataFlagsExtension();
            }

            UInt32 wishedNumberOfPoints = 0;
            // Zero when the flag is clear.
            if (getBaseDataFlags.IsWishedNumOfPoints)
            {
                wishedNumberOfPoints = this.ReadUInt32();
            }

            // long.MinValue stands for no UTC offset in the record.
            long utcOffset = long.MinValue;
            if (getBaseDataFlags.IsUTCOffset)
            {
                utcOffset = this.ReadInt64();
            }

            uint? timeZoneID = null;
            if (getBaseDataFlagsExtension.IsTimeZoneID)
            {
                timeZoneID = ReadUInt32();
            }

            FlaggingApproachEnum flaggingApproahc = FlaggingApproachEnum.PolyPhase;
            // Flagging is PolyPhase unless extension bit 3 asks for ByChannel.
            if (getBaseDataFlagsExtension.IsByChannelFlaggingApproach)
            {
                flaggingApproahc = FlaggingApproachEnum.ByChannel;
            }

            FiltersGroup filter = null;
            // Influencing events need flags bit 6. Without extension bit 4 the filter is one class
            // filter of group and subgroup pairs; with it, the filter is a full filter group.
            if (getBaseDataFlags.IsInfluencingEvents)
            {
                filter = new FiltersGroup();
                if (!getBaseDataFlagsExtension.IsSupportGroupFilter)
                {
                    ClassFilter classFilter = this.ReadClassFilter();
                    filter.AddFilter(classFilter);
                }
                else
                {
                    // Replaces the empty FiltersGroup created above.
                    filter = this.ReadGetEventsRecodFilters();
                }
            }

            UInt32 numberOfContainedParameters = this.ReadUInt32();
            var parameters = new List<MeasurementParameterBase>();
            for (int i = 0; i < numberOfContainedParameters; i++)
            {
                var parameter = this.ReadMeasurementParameterBase();
                parameters.Add(parameter);
            }

            return new GetBaseDataRecord(objectID, startTime, endTime, parameters,
                getBaseDataFlags.CalculationType, (int)wishedNumberOfPoints, utcOffset, filter,
                getBaseDataFlags.IsRTA, timeZoneID, getBaseDataFlagsExtension.IsMaxNumOfPoints,
                getBaseDataFlagsExtension.IsMondayStartOfWeek, flaggingApproahc, true);
        }

        /// <summary>
        /// read get base date flags from pqz
        /// </summary>
        /// <returns>falgs</returns>
        private GetBaseDataFlags ReadGetBaseDataFlags()
        {
            // Bits 0-1: 01 forces raw data, 10 forces database data, 00 and 11 mean automatic; bit
            // 2 is not read. For example, 0x52 gives FORCE_DB_DATA with wished points and
            // influencing events set.
            GetBaseDataFlags flags = new GetBaseDataFlags();
            byte baseDataFlagsByte = this.ReadByte();
            if ((baseDataFlagsByte & 0x03) == 0x01)//check if the calculation is relative
            {
                flags.CalculationType = FENROBEX.Data.Configurations.Enums.CalculationTypeEnum.FORCE_RAW_DATA;
            }
            else if ((baseDataFlagsByte & 0x03) == 0x02)//check if the calculation is absolute
            {
                flags.CalculationType = FENROBEX.Data.Configurations.Enums.CalculationTypeEnum.FORCE_DB_DATA;
            }
            else
            {
                flags.CalculationType = FENROBEX.Data.Configurations.Enums.CalculationTypeEnum.AUTOMATIC;
            }

            flags.IsRTA = IsBitSet(baseDataFlagsByte, 3);
            flags.IsWishedNumOfPoints = IsBitSet(baseDataFlagsByte, 4);
            flags.IsUTCOffset = IsBitSet(baseDataFlagsByte, 5);
            flags.IsInfluencingEvents = IsBitSet(baseDataFlagsByte, 6);
            flags.IsGetBaseDataFlagsExtensionExists = IsBitSet(baseDataFlagsByte, 7);
            return flags;
        }

        /// <summary>
        /// read get base date flags from pqz
        /// </summary>
        /// <returns>falgs</returns>
        private GetBaseDataFlagsExtension ReadGetBaseDataFlagsExtention()
        {
            GetBaseDataFlagsExtension getBaseDataFlagsExtension = new GetBaseDataFlagsExtension();
            // Bit 0 max points, bit 1 time zone ID, bit 2 Monday week start, bit 3 by-channel
            // flagging, bit 4 group filter; bits 5-7 are ignored.
            byte baseDataFlagsByte = this.ReadByte();
            getBaseDataFlagsExtension.IsMaxNumOfPoints = IsBitSet(baseDataFlagsByte, 0);
            getBaseDataFlagsExtension.IsTimeZoneID = IsBitSet(baseDataFlagsByte, 1);
            getBaseDataFlagsExtension.IsMondayStartOfWeek = IsBitSet(baseDataFlagsByte, 2);
            getBaseDataFlagsExtension.IsByChannelFlaggingApproach = IsBitSet(baseDataFlagsByte, 3);
            getBaseDataFlagsExtension.IsSupportGroupFilter = IsBitSet(baseDataFlagsByte, 4);
            return getBaseDataFlagsExtension;
        }

        /// <summary>
        /// read get events class filter from pqz
        /// </summary>
        /// <returns>class filter</returns>
        private ClassFilter ReadClassFilter()
        {
            ClassFilter classFilter = new ClassFilter();
            // A UInt32 count of UInt16 pairs; each pair is passed to AddMinMaxValues.
            UInt32 numOfMeasurements = this.ReadUInt32();
            for (long i = 0; i < numOfMeasurements; i++)
            {
                ushort groupId = this.ReadUInt16();
                ushort subGroupId = this.ReadUInt16();
                classFilter.AddMinMaxValues(groupId, subGroupId);
            }

            return classFilter;
        }

        private FENROBEXRecordBase ReadInstantDataRecord(Guid? objectID)
        {
            // Body: a UInt32 count and that many status, parameter and value entries; entries with
            // unresolved parameters are left out.
            UInt32 numberOfContainedParameters = this.ReadUInt32();
            MeasurementParameterAndValueContainer container = this.ReadMeasurementParameterAndValueContainer(numberOfContainedParameters);
            return new InstantDataRecord(objectID, container);
        }

        private BaseDataRecord ReadBaseDataRecord(Guid? objectID)
        {
            // Same layout as SetBaseData, but with a leading status and four times instead of two.
            PQZStatus status = this.ReadPQZStatus();
            var utcStartTime = new PQZDateTime(this.ReadInt64());
            var pqzUctFirst = new PQZDateTime(this.ReadInt64());
            var localStartTime = new PQZDateTime(this.ReadInt64());
            var pqzUctLast = new PQZDateTime(this.ReadInt64());
            UInt32 numOfBaseTimePoints = this.ReadUInt32();
            List<PQZDateTime> baseTimePoints = new List<PQZDateTime>();
            for (long i = 0; i < numOfBaseTimePoints; i++)
            {
                var timePoint = new PQZDateTime(this.ReadInt64());
                baseTimePoints.Add(timePoint);
            }

            UInt32 numOfParameters = this.ReadUInt32();
            var paramAndValues = new MeasurementParameterAndValuesContainer();
            for (long i = 0; i < numOfParameters; i++)
            {
                MeasurementParameterAndValues paramAndValue = this.ReadMeasurementParameterAndValue(numOfBaseTimePoints);
                if (paramAndValue != null)
                {
                    paramAndValues.Add(paramAndValue);
                }
            }

            return new BaseDataRecord(objectID, status, utcStartTime, pqzUctFirst, localStartTime, pqzUctLast, baseTimePoints, paramAndValues);
        }

        /// <summary>
        /// read pqz measurment parameter and values
        /// </summary>
        /// <param name="numOfBaseTimePoints"> num of time points in pqz</param>
        /// <returns>measurement parameter and value</returns>
        private MeasurementParameterAndValues ReadMeasurementParameterAndValue(UInt32 numOfBaseTimePoints)
        {
            // Status comes before the parameter. A value block follows only for OK and
            // REPLACEMENT_OK; other statuses carry no value bytes.
            PQZStatus status = this.ReadPQZStatus();
            try
            {
                var parameter = this.ReadMeasurementParameterBase();
                switch (status)
                {
                    case PQZStatus.OK:
                    case PQZStatus.REPLACEMENT_OK:
                        {
                            FENROBEXType valueType;
                            // The value type comes from the standard group, from a custom
                            // parameter's own type, or is REAL4 when the parameter could not be
                            // resolved.
                            StandardMeasurementParameter standardParam = parameter as StandardMeasurementParameter;
                            if (standardParam != null)
                            {
                                valueType = MeasurementParameterFactory.GetTypeFromGroup(standardParam.Group);
                            }
                            else if (parameter != null)
                            {
                                valueType = ((CustomMeasurementParameter)parameter).Type;
                            }
                            else
                            {
                                valueType = FENROBEXType.REAL4;
                            }

                            // Values are read even for a null parameter so the stream stays
                            // aligned; the result is then discarded.
                            var measurementValues = this.ReadBaseDataValues(numOfBaseTimePoints, valueType);
                            MeasurementParameterAndValues retVal = null;

                            if (parameter != null)
                            {
                                // REPLACEMENT_OK is stored as OK.
                                retVal = new MeasurementParameterAndValues(parameter, measurementValues, PQZStatus.OK);
                            }

                            return retVal;
                        }

                    default:
                        {
                            var retVal = new MeasurementParameterAndValues(parameter, status);
                            return retVal;
                        }
                }
            }
            catch
            {
                // After a failure, a value block is read as REAL4 to step past it, and null makes
                // the caller drop the entry.
                this.ReadBaseDataValues(numOfBaseTimePoints, FENROBEXType.REAL4);
                return null;
            }
        }

        /// <summary>
        /// read avilability and qualtity flags
        /// </summary>
        /// <param name="numOfBaseTimePoints"> num of time points in pqz</param>
        /// <returns>list of flags</returns>
        private List<DataValueStatus> ReadAvilabilityAndQualityFlags(UInt32 numOfBaseTimePoints)
        {
            // One flags byte per time point, parsed as DataValueStatus.
            List<DataValueStatus> dataFlags = new List<DataValueStatus>();
            for (long i = 0; i < numOfBaseTimePoints; i++)
            {
                var currentDataFlags = this.ReadAndConvertByteToEnum<DataValueStatus>();
                dataFlags.Add(currentDataFlags);
            }

            return dataFlags;
        }

        /// <summary>
        /// read base data values
        /// </summary>
        /// <param name="numOfBaseTimePoints">number of expected base data values</param>
        /// <param name="type">type of data</param>
        /// <returns>values</returns>
        private List<BaseValue> ReadBaseDataValues(UInt32 numOfBaseTimePoints, FENROBEXType type)
        {
            // Value block: a length byte, one status byte per point, then the values. Below 0xFF
            // the byte is the common length of every value; 0xFF means each value carries its own
            // UInt32 length.
            UInt32 valuesLength = Convert.ToUInt32(this.ReadByte());
            List<DataValueStatus> dataFlags = this.ReadAvilabilityAndQualityFlags(numOfBaseTimePoints);
            List<BaseValue> ret = new List<BaseValue>();

            // For 3 REAL4 points with length 4, the block is 1 + 3 + 12 = 16 bytes.
            if (valuesLength < 0xFF)//value contains the value length
            {
                for (long i = 0; i < numOfBaseTimePoints; i++)
                {
                    var value = this.ReadBaseValue(valuesLength, type, dataFlags[(int)i]);
                    ret.Add(value);
                }
            }
            else//have to read the length of the value
            {
                for (long i = 0; i < numOfBaseTimePoints; i++)
                {
                    UInt32 currentValueLength = this.ReadUInt32();
                    var value = this.ReadBaseValue(currentValueLength, type, dataFlags[(int)i]);
                    ret.Add(value);
                }
            }

            return ret;
        }

        /// <summary>
        /// read get push events record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadGetPushEventsRecord(Guid? objectID)
        {
            // Body: command byte, UInt32 subscription ID, then a complete get-events body.
            PushEventCommand command = (PushEventCommand)this.ReadByte();
            UInt32 subscribeID = this.ReadUInt32();
            return new GetPushEventsRecord((GetEventsRecord)this.ReadGetEventsRecord(objectID), subscribeID, command);
        }

        /// <summary>
        /// read push events record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadPushEventsRecord(Guid? objectID)
        {
            // Body: command byte and UInt32 subscription ID; only Session_Request_OK is followed
            // by an events body.
            this._LastValidPosition = this.BaseStream.Position;
            PushEventCommand command = (PushEventCommand)this.ReadByte();
            UInt32 subscribeID = this.ReadUInt32();
            switch (command)
            {
                case PushEventCommand.Session_Initiation_OK:
                case PushEventCommand.Session_Termination_OK:
                case PushEventCommand.Time_Out:
                case PushEventCommand.Unknown_Session_ID:
                case PushEventCommand.Unable_To_Allocate_Session:
                case PushEventCommand.No_ObjectID_Defined:
                    // These commands carry no events and are recorded with status OK.
                    return new PushEventsRecord(objectID,
                                PQZStatus.OK, subscribeID, command);

                case PushEventCommand.Session_Request_OK:
                    // The events body is parsed as an EventsRecord, and its times, type, count and
                    // events are copied into the push record.
                    EventsRecord eventsRecord = (EventsRecord)this.ReadEventsRecord(objectID);
                    return new PushEventsRecord(objectID, PQZStatus.OK,
                               eventsRecord.StartTime, eventsRecord.EndTime,
                               eventsRecord.EventRequestType, eventsRecord.NumberOfEntireEvents,
                               eventsRecord.GetEventsContainer(), subscribeID, command);

                default:
                    // Other commands fail the record.
                    throw new NotSupportedException(command.ToString());
            }
        }

        /// <summary>
        /// read get events record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadGetEventsRecord(Guid? objectID)
        {
            // Body: request type byte, start, end, filter group container, a UInt32 event limit,
            // then a limit/segmentation byte.
            EventRequestTypeEnum eventRequestTypeEnum = this.ReadAndConvertByteToEnum<EventRequestTypeEnum>();
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();

            // Groups come before the limit, so a misread filter shifts every later field.
            FiltersGroupContainer filtersGroupContainer = ReadGetEventsRecodFiltersGroupsContainer();

            UInt32 numOfEvents = this.ReadUInt32();

            // A limit of 0 is replaced by 1000.
            if (numOfEvents == 0)
            {
                numOfEvents = 1000;
            }

            // Bit 0 is the limit type, and bits 1-2 go to the segmentation enum unshifted, so a
            // byte 0x05 gives limit type 1 and segmentation value 4.
            byte limitAndSegmentation = ReadByte();
            LimitTypeEnum limitType = (LimitTypeEnum)(limitAndSegmentation & 0x01);
            SegmentationTypeEnum segmentationAggregationType = (SegmentationTypeEnum)(limitAndSegmentation & 0x06);

            return new GetEventsRecord(objectID, startTime, endTime, eventRequestTypeEnum, numOfEvents, limitType, segmentationAggregationType, filtersGroupContainer);
        }

        private FiltersGroupContainer ReadGetEventsRecodFiltersGroupsContainer()
        {
            FiltersGroupContainer filtersGroupContainer = new FiltersGroupContainer();
            // The group count uses the one-byte-or-escape encoding; each group is a list of
            // filters.
            UInt32 numOfGroups = ReadByteAndUint32IfNeeded();
            for (long i = 0; i < numOfGroups; i++)
            {
                FiltersGroup currentFilterGroup = ReadGetEventsRecodFilters();
                filtersGroupContainer.AddFilterGroup(currentFilterGroup);
            }

            return filtersGroupContainer;
        }

        private FiltersGroup ReadGetEventsRecodFilters()
        {
            FiltersGroup filters = new FiltersGroup();
            UInt32 numOfFilters = ReadByteAndUint32IfNeeded();
            for (long i = 0; i < numOfFilters; i++)
            {
                FilterBase filter = this.ReadFilter();
                filters.AddFilter(filter);
            }

            return filters;
        }

        private FilterBase ReadFilter()
        {
            // Each filter is a type byte, one escaped number that is read and discarded, then an
            // escaped entry count used by the per-type readers.
            FilterTypeEnum filterType = this.ReadAndConvertByteToEnum<FilterTypeEnum>();

            ReadByteAndUint32IfNeeded();

            UInt32 filtersNumber = ReadByteAndUint32IfNeeded();

            FilterBase filter = null;

            switch (filterType)
            {
                case FilterTypeEnum.CONFIG_ID:
                    filter = ReadFilterFieldValueByConfigID(filtersNumber);
                    break;

                case FilterTypeEnum.START_EVENT:
                    // A start-event filter ignores the entry count and reads one byte, which is
                    // true only when it equals 1.
                    filter = ReadFilterFieldValueByStartEvent();
                    break;

                case FilterTypeEnum.DEVICE_INDEX:
                    filter = ReadFilterFieldValueByDeviceIndex(filtersNumber);
                    break;

                case FilterTypeEnum.DURATION:
                    filter = ReadFilterFieldValueByDuration(filtersNumber);
                    break;

                case FilterTypeEnum.CLASS:
                    filter = ReadFilterFieldValueByClass(filtersNumber);
                    break;

                case FilterTypeEnum.USER_TAG:
                    filter = ReadFilterFieldValueByUserTag(filtersNumber);
                    break;

                case FilterTypeEnum.SEVERITY:
                    filter = ReadFilterFieldValueBySeverity(filtersNumber);
                    break;

                case FilterTypeEnum.DEVIATION:
                    filter = ReadFilterFieldValueByDeviation(filtersNumber);
                    break;

                case FilterTypeEnum.CHANNELS:
                    filter = ReadFieldValueByChannelsFilter(filtersNumber);
                    break;

                case FilterTypeEnum.PHASES:
                    filter = ReadFilterFieldValueByChannelByPhases(filtersNumber);
                    break;

                case FilterTypeEnum.SYSTEM_INDEX:
                    filter = ReadFilterFieldValueBySystemIndex(filtersNumber);
                    break;

                case FilterTypeEnum.OBJECT_ID:
                    filter = ReadFilterFieldValueByObjectID(filtersNumber);
                    break;

                case FilterTypeEnum.NETWORKS:
                    filter = ReadFilterFieldValueByNetwork(filtersNumber);
                    break;

                case FilterTypeEnum.FEEDERS:
                    filter = ReadFilterFieldValueByFeeder(filtersNumber);
                    break;

                case FilterTypeEnum.EVENT_STATUS:
                    filter = ReadFilterFieldValueByEventStatus(filtersNumber);
                    break;

                case FilterTypeEnum.GENERATED_BY:
                    filter = ReadFilterFieldValueByGeneratedBy(filtersNumber);
                    break;

                case FilterTypeEnum.IS_AGGREGATED:
                    filter = ReadFilterFieldValueByIsAggregated(filtersNumber);
                    break;
                default:
                    // An unknown filter type fails the whole record.
                    throw new InvalidDataException("Invalid Filter Type" + filterType.ToString());
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByStartEvent()
        {
            return new StartEventFilter(ReadByte() == 1 ? true : false);
        }

        private FilterBase ReadFilterFieldValueByConfigID(UInt32 filtersNumber)
        {
            ConfigIDFilter filter = new ConfigIDFilter();

            // Each entry starts with a flag byte: 0 means one UInt32 value, anything else a UInt32
            // min and max. Both are cast to int.
            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                if (ReadByte() == 0)
                {
                    UInt32 singleValue = ReadUInt32();
                    filter.AddSingleValue((int)singleValue);
                }
                else
                {
                    UInt32 minValue = ReadUInt32();
                    UInt32 maxValue = ReadUInt32();
                    filter.AddMinMaxValues((int)minValue, (int)maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByDeviceIndex(UInt32 filtersNumber)
        {
            DeviceIndexFilter filter = new DeviceIndexFilter();

            // Entries are UInt64 single values or min/max pairs, cast to long.
            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                if (ReadByte() == 0)
                {
                    UInt64 singleValue = ReadUInt64();
                    filter.AddSingleValue((long)singleValue);
                }
                else
                {
                    UInt64 minValue = ReadUInt64();
                    UInt64 maxValue = ReadUInt64();
                    filter.AddMinMaxValues((long)minValue, (long)maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByDuration(UInt32 filtersNumber)
        {
            DurationFilter filter = new DurationFilter();

            // Entries are Int64 durations wrapped in PQZTimeSpan.
            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                if (ReadByte() == 0)
                {
                    Int64 singleValue = ReadInt64();
                    filter.AddSingleValue(new PQZTimeSpan(singleValue));
                }
                else
                {
                    Int64 minValue = ReadInt64();
                    Int64 maxValue = ReadInt64();
                    filter.AddMinMaxValues(new PQZTimeSpan(minValue), new PQZTimeSpan(maxValue));
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByClass(UInt32 filtersNumber)
        {
            ClassFilter filter = new ClassFilter();

            // Entries are UInt16 class values or ranges.
            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                if (ReadByte() == 0)
                {
                    UInt16 singleValue = ReadUInt16();
                    filter.AddSingleValue(singleValue);
                }
                else
                {
                    UInt16 minValue = ReadUInt16();
                    UInt16 maxValue = ReadUInt16();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByUserTag(UInt32 filtersNumber)
        {
            UserTagFilter filter = new UserTagFilter();

            // Entries are single bytes or byte ranges.
            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                if (ReadByte() == 0)
                {
                    byte singleValue = ReadByte();
                    filter.AddSingleValue(singleValue);
                }
                else
                {
                    byte minValue = ReadByte();
                    byte maxValue = ReadByte();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueBySeverity(UInt32 filtersNumber)
        {
            SeverityFilter filter = new SeverityFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Severity entries are one byte each, single or min/max.
                if (ReadByte() == 0)//check if this a single values of min max values
                {
                    byte singleValue = ReadByte();
                    filter.AddSingleValue(singleValue);
                }
                else
                {
                    byte minValue = ReadByte();
                    byte maxValue = ReadByte();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByDeviation(UInt32 filtersNumber)
        {
            DeviationFilter filter = new DeviationFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Deviation entries are floats.
                if (ReadByte() == 0)//check if this a single values of min max values
                {
                    float singleValue = ReadSingle();
                    filter.AddSingleValue(singleValue);
                }
                else
                {
                    float minValue = ReadSingle();
                    float maxValue = ReadSingle();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }

        private ChannelsFilter ReadFieldValueByChannelsFilter(UInt32 filtersNumber)
        {
            ChannelsFilter filter = new ChannelsFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Only entries flagged 0 carry data; an entry with any other flag reads no value
                // here.
                if (ReadByte() == 0)//the only valid flag value for this filter is single value
                {
                    UInt32 singleValue = ReadUInt32();
                    filter.AddChannel((Int32)singleValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByChannelByPhases(UInt32 filtersNumber)
        {
            PhasesFilter filter = null;

            // Each entry flagged 0 replaces the filter, so the result reflects the last one. With
            // no such entry the method returns null.
            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                if (ReadByte() == 0)//if filter is empty leave the filter null
                {
                    filter = new PhasesFilter(new EventPhases(this.ReadByte()));
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueBySystemIndex(UInt32 filtersNumber)
        {
            SystemIndexFilter filter = new SystemIndexFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // System index entries use the same UInt64 layout as device index entries.
                if (ReadByte() == 0)
                {
                    UInt64 singleValue = ReadUInt64();
                    filter.AddSingleValue((long)singleValue);
                }
                else
                {
                    UInt64 minValue = ReadUInt64();
                    UInt64 maxValue = ReadUInt64();
                    filter.AddMinMaxValues((long)minValue, (long)maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByObjectID(UInt32 filtersNumber)
        {
            ObjectIDFilter filter = new ObjectIDFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Object IDs are GUID strings; only entries flagged 0 carry one.
                if (ReadByte() == 0)
                {
                    Guid singleValue = new Guid(ReadString());
                    filter.AddSingleValue(singleValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByNetwork(UInt32 filtersNumber)
        {
            NetworkFilter filter = new NetworkFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Single networks and network ranges are UInt32 values.
                if (ReadByte() == 0)
                {
                    UInt32 singleValue = ReadUInt32();
                    filter.AddNetwork(singleValue);
                }
                else
                {
                    UInt32 minValue = ReadUInt32();
                    UInt32 maxValue = ReadUInt32();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }
        private FilterBase ReadFilterFieldValueByFeeder(UInt32 filtersNumber)
        {
            FeederFilter filter = new FeederFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Feeder entries use the same UInt32 layout as networks.
                if (ReadByte() == 0)
                {
                    UInt32 singleValue = ReadUInt32();
                    filter.AddFeeder(singleValue);
                }
                else
                {
                    UInt32 minValue = ReadUInt32();
                    UInt32 maxValue = ReadUInt32();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByEventStatus(UInt32 filtersNumber)
        {
            EventStatusFilter filter = new EventStatusFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Event status entries are bytes, single or min/max.
                if (ReadByte() == 0)//check if this a single values of min max values
                {
                    byte singleValue = ReadByte();
                    filter.AddSingleValue(singleValue);
                }
                else
                {
                    byte minValue = ReadByte();
                    byte maxValue = ReadByte();
                    filter.AddMinMaxValues(minValue, maxValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByGeneratedBy(UInt32 filtersNumber)
        {
            GeneratedByFilter filter = new GeneratedByFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Generated-by entries are null-terminated strings; only entries flagged 0 carry
                // one.
                if (ReadByte() == 0)
                {
                    string singleValue = ReadString();
                    filter.AddSingleValue(singleValue);
                }
            }

            return filter;
        }

        private FilterBase ReadFilterFieldValueByIsAggregated(UInt32 filtersNumber)
        {
            IsAggregatedFilter filter = new IsAggregatedFilter();

            for (UInt32 i = 0; i < filtersNumber; i++)
            {
                // Each entry flagged 0 overwrites isAggregated, so the last one wins.
                if (ReadByte() == 0)
                {
                    bool value = ReadBoolean();
                    filter.isAggregated = value;
                }
            }

            return filter;
        }

        /// <summary>
        /// read events record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadEventsRecord(Guid? objectID)
        {
            // Body: a status; a non-OK status ends the body there. Otherwise: request type byte,
            // start, end, a UInt32 total, then the events list.
            this._LastValidPosition = this.BaseStream.Position;
            var status = this.ReadPQZStatus();
            if (status != PQZStatus.OK)
            {
                return new EventsRecord(objectID, status);
            }
            EventRequestTypeEnum eventRequestTypeEnum = this.ReadAndConvertByteToEnum<EventRequestTypeEnum>();
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();
            // This count is kept on the record; the list that follows has its own count, read by
            // ReadEvents.
            UInt32 numOfEvents = this.ReadUInt32();
            EventsContainer container = this.ReadEvents(eventRequestTypeEnum);
            return new EventsRecord(objectID, status, startTime, endTime, eventRequestTypeEnum, numOfEvents, container);
        }

        private EventsContainer ReadEvents(EventRequestTypeEnum eventRequestTypeEnum)
        {
            var container = new EventsContainer();
            // The list count decides how many events are parsed.
            UInt32 numOfEvents = this.ReadUInt32();
            for (uint i = 0; i < numOfEvents; i++)
            {
                var currentEvent = this.ReadEvent(eventRequestTypeEnum);
                container.AddEvent(currentEvent);
            }

            return container;
        }

        private EventBase ReadEvent(EventRequestTypeEnum eventRequestTypeEnum)
        {
            // An escaped number at the start of each event is read and discarded.
            ReadByteAndUint32IfNeeded();
            Guid eventGuid = new Guid();
            EventStatusEnum eventStatus = EventStatusEnum.New;
            String generatedBy = String.Empty;
            String note = String.Empty;
            String attachment = String.Empty;
            bool isMask = false;
            bool isUserFlaged = false;
            // The request type decides the event prefix. Detailed types carry a GUID, a status and
            // three strings; the obsolete device type carries nothing and marks the event as
            // generated by PQServer; other types carry nothing.
            switch (eventRequestTypeEnum)
            {
                case EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE:
                case EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION:
                case EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE:
                    {
                        String eventGuidString = ReadString();
                        eventGuid = new Guid(eventGuidString);

                        if (eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION || eventRequestTypeEnum == EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE)
                        {
                            byte eventStatusByte = this.ReadByte();
                            // For mask-aggregation types, bits 0-1 are the status, bit 2 the mask
                            // flag and bit 3 the user flag; a byte 0x0D gives status 1 with both
                            // flags set.
                            byte EventStatusByteMask = (byte)(eventStatusByte & 0x03);

                            if (!Enum.TryParse<EventStatusEnum>(EventStatusByteMask.ToString(), out eventStatus))
                            {
                                throw new InvalidCastException(typeof(EventStatusEnum).ToString() + " - " + EventStatusByteMask.ToString());
                            }

                            isMask = (eventStatusByte & 0x04) > 0;
                            isUserFlaged = (eventStatusByte & 0x08) > 0;
                        }
                        else
                        {
                            // The plain detailed type uses the whole byte as the status.
                            eventStatus = this.ReadAndConvertByteToEnum<EventStatusEnum>();

                        }
                        // Generated-by, note and attachment follow as null-terminated strings.
                        generatedBy = ReadString();
                        note = ReadString();
                        attachment = ReadString();
                    }

                    break;

                case EventRequestTypeEnum.DEVICE_EVENT_STRUCTURE_OBSOLETE:
                    {
                        generatedBy = GeneratedByEnum.PQServer.ToString();
                    }

                    break;
            }

            // Index control 0 has no indexes, 1 a device index, 2 a system index, and 3 both, with
            // the system index first.
            EventIndexControl eventIndexControlByte = this.ReadAndConvertByteToEnum<EventIndexControl>();
            UInt64 systemID = 0;
            UInt64 deviceID = 0;
            switch (eventIndexControlByte)
            {
                case EventIndexControl.NoneOfDeviceNorSystem:
                    break;

                case EventIndexControl.SystemIndex:
                    systemID = this.ReadUInt64();
                    break;

                case EventIndexControl.DeviceIndex:
                    deviceID = this.ReadUInt64();
                    break;

                case EventIndexControl.SystemAndDeviceIndex:
                    systemID = this.ReadUInt64();
                    deviceID = this.ReadUInt64();
                    break;

                default:
                    throw new InvalidDataException("Even Index Control" + eventIndexControlByte.ToString());
            }

            // Common event fields: start, end and duration as Int64, a UInt16 class, a severity
            // byte, then the structure byte that selects the variant reader.
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();
            Int64 duration = this.ReadInt64();
            EventClass eventClass = this.ReadAndConvertUInt16ToEnum<EventClass>();
            byte severity = this.ReadByte();

            EventInnerStructureType structureByte = this.ReadAndConvertByteToEnum<EventInnerStructureType>();
            EventBase returnValue = null;
            switch (structureByte)
            {
                case EventInnerStructureType.NonConfigurableEvent:
                    returnValue = ReadEventDataAndCreateNonConfigurableEvent(systemID, deviceID, startTime, endTime, duration, eventClass, severity, eventGuid, eventStatus, generatedBy, note, attachment);
                    break;

                case EventInnerStructureType.ConfigurableEvent:
                    // isUserFlaged is passed on as the variant readers' isAggregated argument.
                    returnValue = ReadEventDataAndCreateConfigurableEvent(systemID, deviceID, startTime, endTime, duration, eventClass, severity, eventGuid, eventStatus, generatedBy, note, attachment, isUserFlaged);
                    break;

                case EventInnerStructureType.ConfigurableEventWithActivateThreshold:
                    returnValue = ReadEventDataAndCreateConfigurableEventAndThreshold(systemID, deviceID, startTime, endTime, duration, eventClass, severity, eventGuid, eventStatus, generatedBy, note, attachment, isUserFlaged);
                    break;
                case EventInnerStructureType.ConfigurableEventWithActivateThresholdAndEventSource:
                    returnValue = ReadEventDataAndCreateConfigurableEventAndThresholdAndEventSource(systemID, deviceID, startTime, endTime, duration, eventClass, severity, eventGuid, eventStatus, generatedBy, note, attachment, isUserFlaged);
                    break;
                case EventInnerStructureType.ConfigurableEventWithActivateThresholdAndDescription:
                    returnValue = ReadEventDataAndCreateConfigurableEventAndThresholdAndDescription(systemID, deviceID, startTime, endTime, duration, eventClass, severity, eventGuid, eventStatus, generatedBy, note, attachment, isUserFlaged);
                    break;
                case EventInnerStructureType.ConfigurableEventWithActivateThresholdAndDescriptionAndEventSource:
                    returnValue = ReadEventDataAndCreateConfigurableEventAndThresholdAndDescriptionAndEventSource(systemID, deviceID, startTime, endTime, duration, eventClass, severity, eventGuid, eventStatus, generatedBy, note, attachment, isUserFlaged);
                    break;
                default:
                    throw new InvalidDataException("Invalid Enum Type" + structureByte.ToString());
            }

            // The mask flag is set on every variant after construction.
            returnValue.IsMask = isMask;
            return returnValue;
        }

        private EventBase ReadEventDataAndCreateNonConfigurableEvent(UInt64 systemID, UInt64 deviceID, Int64 startTime, Int64 endTime, Int64 duration, EventClass eventClass, byte severity, Guid objectID, EventStatusEnum status, String generatedBy, String note, String attachment)
        {
            // Non-configurable events carry only an escaped length and that many info bytes,
            // decoded as UTF-8.
            UInt32 nonconfigurableEventAdditionalDataLength = ReadByteAndUint32IfNeeded();
            byte[] values = this.ReadBytes((int)nonconfigurableEventAdditionalDataLength);
            String info = Encoding.UTF8.GetString(values, 0, values.Length);
            // An empty generated-by, as for non-detailed request types, defaults to PQServer.
            if (String.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.PQServer.ToString();
            }

            return new SystemEvent(new PQZDateTime(startTime), new PQZDateTime(endTime), new PQZTimeSpan(duration), eventClass, severity, info, (long)deviceID, (long)systemID, objectID, generatedBy, note, attachment, status, null);
        }
        private EventBase ReadEventDataAndCreateConfigurableEvent(UInt64 systemID, UInt64 deviceID, Int64 startTime, Int64 endTime, Int64 duration, EventClass eventClass, byte severity, Guid objectID, EventStatusEnum status, String generatedBy, String note, String attachment, Boolean isAggregated)
        {
            // Configurable layout: channel byte, UInt32 config ID, amplitude and phase tolerance
            // floats, four channel slots, phase byte, three network slots, three feeder slots,
            // then an escaped length and ASCII info.
            byte channel = ReadByte();
            UInt32 configID = ReadUInt32();
            float ampTol = ReadSingle();
            float phaseTol = ReadSingle();

            List<int> chanels = new List<int>();
            // All four slots are read and zero slots are left out, so slots 5, 0, 7, 0 give
            // channels 5 and 7.
            for (int i = 0; i < MAX_NUMBER_OF_CHANNELS; i++)
            {
                UInt32 currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    chanels.Add((int)currentValue);
                }
            }

            byte phase = ReadByte();
            List<uint> networks = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_NETWORKS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    networks.Add(currentValue);
                }
            }

            List<uint> feeders = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_FEEDERS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    feeders.Add(currentValue);
                }
            }

            uint numOfbytesInInfo = ReadByteAndUint32IfNeeded();
            String info = String.Empty;

            //read the specific info
            if (numOfbytesInInfo > 0)
            {
                byte[] infoinBytes = this.ReadBytes((int)numOfbytesInInfo);
                // Info is decoded as ASCII here, unlike the UTF-8 of non-configurable events.
                info = new ASCIIEncoding().GetString(infoinBytes);
            }

            if (String.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.PQServer.ToString();
            }

            // This layout has no activator phase or threshold, so null and NaN are passed for
            // them.
            return new PQEvent(new PQZDateTime(startTime), new PQZDateTime(endTime), new PQZTimeSpan(duration), eventClass,
                                                severity, channel, (int)configID, ampTol,
                                                phaseTol, chanels, networks, feeders, new EventPhases(phase), info,
                                                (long)deviceID, (long)systemID, objectID, generatedBy, note, attachment, status, null, float.NaN, isAggregated);
        }

        private EventBase ReadEventDataAndCreateConfigurableEventAndThreshold(UInt64 systemID, UInt64 deviceID, Int64 startTime, Int64 endTime, Int64 duration, EventClass eventClass, byte severity, Guid objectID, EventStatusEnum status, String generatedBy, String note, String attachment, Boolean isAggregated)
        {
            // Same as the configurable layout, with an activator phase byte and a threshold float
            // after the phase byte.
            byte channel = ReadByte();
            UInt32 configID = ReadUInt32();
            float ampTol = ReadSingle();
            float phaseTol = ReadSingle();

            List<int> chanels = new List<int>();
            for (int i = 0; i < MAX_NUMBER_OF_CHANNELS; i++)
            {
                UInt32 currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    chanels.Add((int)currentValue);
                }
            }

            byte phase = ReadByte();
            // These two fields sit between the phase byte and the network slots.
            byte activatorPhase = ReadByte();
            float thresholdValue = ReadSingle();

            List<uint> networks = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_NETWORKS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    networks.Add(currentValue);
                }
            }

            List<uint> feeders = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_FEEDERS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    feeders.Add(currentValue);
                }
            }

            uint numOfbytesInInfo = ReadByteAndUint32IfNeeded();
            String info = String.Empty;

            //read the specific info
            if (numOfbytesInInfo > 0)
            {
                byte[] infoinBytes = this.ReadBytes((int)numOfbytesInInfo);
                info = new ASCIIEncoding().GetString(infoinBytes);
            }

            if (String.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.PQServer.ToString();
            }

            return new PQEvent(new PQZDateTime(startTime), new PQZDateTime(endTime), new PQZTimeSpan(duration), eventClass,
                                                severity, channel, (int)configID, ampTol,
                                                phaseTol, chanels, networks, feeders, new EventPhases(phase), info,
                                                (long)deviceID, (long)systemID, objectID, generatedBy, note, attachment, status, new EventPhases(activatorPhase), thresholdValue, isAggregated);
        }

        private EventBase ReadEventDataAndCreateConfigurableEventAndThresholdAndEventSource(UInt64 systemID, UInt64 deviceID, Int64 startTime, Int64 endTime, Int64 duration, EventClass eventClass, byte severity, Guid objectID, EventStatusEnum status, String generatedBy, String note, String attachment, Boolean isAggregated)
        {
            // Threshold layout plus an event source byte after the threshold, cast directly to
            // EventSourceEnum.
            byte channel = ReadByte();
            UInt32 configID = ReadUInt32();
            float ampTol = ReadSingle();
            float phaseTol = ReadSingle();

            List<int> chanels = new List<int>();
            for (int i = 0; i < MAX_NUMBER_OF_CHANNELS; i++)
            {
                UInt32 currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    chanels.Add((int)currentValue);
                }
            }

            byte phase = ReadByte();
            byte activatorPhase = ReadByte();
            float thresholdValue = ReadSingle();
            EventSourceEnum eventSource = (Data.Events.Enums.EventSourceEnum)ReadByte();

            List<uint> networks = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_NETWORKS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    networks.Add(currentValue);
                }
            }

            List<uint> feeders = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_FEEDERS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    feeders.Add(currentValue);
                }
            }

            uint numOfbytesInInfo = ReadByteAndUint32IfNeeded();
            String info = String.Empty;

            //read the specific info
            if (numOfbytesInInfo > 0)
            {
                byte[] infoinBytes = this.ReadBytes((int)numOfbytesInInfo);
                info = new ASCIIEncoding().GetString(infoinBytes);
            }

            if (String.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.PQServer.ToString();
            }

            return new PQEvent(new PQZDateTime(startTime), new PQZDateTime(endTime), new PQZTimeSpan(duration), eventClass,
                                                severity, channel, (int)configID, ampTol,
                                                phaseTol, chanels, networks, feeders, new EventPhases(phase), info,
                                                (long)deviceID, (long)systemID, objectID, generatedBy, note, attachment, status, new EventPhases(activatorPhase), thresholdValue, isAggregated, eventSource);
        }

        private EventBase ReadEventDataAndCreateConfigurableEventAndThresholdAndDescription(UInt64 systemID, UInt64 deviceID, Int64 startTime, Int64 endTime, Int64 duration, EventClass eventClass, byte severity, Guid objectID, EventStatusEnum status, String generatedBy, String note, String attachment, Boolean isAggregated)
        {
            // Threshold layout plus a null-terminated description after the threshold.
            byte channel = ReadByte();
            UInt32 configID = ReadUInt32();
            float ampTol = ReadSingle();
            float phaseTol = ReadSingle();

            List<int> chanels = new List<int>();
            for (int i = 0; i < MAX_NUMBER_OF_CHANNELS; i++)
            {
                UInt32 currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    chanels.Add((int)currentValue);
                }
            }

            byte phase = ReadByte();
            byte activatorPhase = ReadByte();
            float thresholdValue = ReadSingle();
            String description = ReadString();
            
            List<uint> networks = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_NETWORKS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    networks.Add(currentValue);
                }
            }

            List<uint> feeders = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_FEEDERS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    feeders.Add(currentValue);
                }
            }

            uint numOfbytesInInfo = ReadByteAndUint32IfNeeded();
            String info = String.Empty;

            //read the specific info
            if (numOfbytesInInfo > 0)
            {
                byte[] infoinBytes = this.ReadBytes((int)numOfbytesInInfo);
                info = new ASCIIEncoding().GetString(infoinBytes);
            }

            if (String.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.PQServer.ToString();
            }

            // The description is set after construction through the object initializer.
            return new PQEvent(new PQZDateTime(startTime), new PQZDateTime(endTime), new PQZTimeSpan(duration), eventClass,
                                                severity, channel, (int)configID, ampTol,
                                                phaseTol, chanels, networks, feeders, new EventPhases(phase), info,
                                                (long)deviceID, (long)systemID, objectID, generatedBy, note, attachment, status, new EventPhases(activatorPhase), thresholdValue, isAggregated)
            { Description = description };
        }

        private EventBase ReadEventDataAndCreateConfigurableEventAndThresholdAndDescriptionAndEventSource(UInt64 systemID, UInt64 deviceID, Int64 startTime, Int64 endTime, Int64 duration, EventClass eventClass, byte severity, Guid objectID, EventStatusEnum status, String generatedBy, String note, String attachment, Boolean isAggregated)
        {
            // Threshold layout with the event source byte first and then the description.
            byte channel = ReadByte();
            UInt32 configID = ReadUInt32();
            float ampTol = ReadSingle();
            float phaseTol = ReadSingle();

            List<int> chanels = new List<int>();
            for (int i = 0; i < MAX_NUMBER_OF_CHANNELS; i++)
            {
                UInt32 currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    chanels.Add((int)currentValue);
                }
            }

            byte phase = ReadByte();
            byte activatorPhase = ReadByte();
            float thresholdValue = ReadSingle();
            EventSourceEnum eventSource = (Data.Events.Enums.EventSourceEnum)ReadByte();
            String description = ReadString();

            List<uint> networks = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_NETWORKS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    networks.Add(currentValue);
                }
            }

            List<uint> feeders = new List<uint>();
            for (int i = 0; i < MAX_NUMBER_OF_FEEDERS; i++)
            {
                uint currentValue = ReadUInt32();
                if (currentValue != 0)
                {
                    feeders.Add(currentValue);
                }
            }

            uint numOfbytesInInfo = ReadByteAndUint32IfNeeded();
            String info = String.Empty;

            //read the specific info
            if (numOfbytesInInfo > 0)
            {
                byte[] infoinBytes = this.ReadBytes((int)numOfbytesInInfo);
                info = new ASCIIEncoding().GetString(infoinBytes);
            }

            if (String.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.PQServer.ToString();
            }

            return new PQEvent(new PQZDateTime(startTime), new PQZDateTime(endTime), new PQZTimeSpan(duration), eventClass,
                                                severity, channel, (int)configID, ampTol,
                                                phaseTol, chanels, networks, feeders, new EventPhases(phase), info,
                                                (long)deviceID, (long)systemID, objectID, generatedBy, note, attachment, status, new EventPhases(activatorPhase), thresholdValue, isAggregated, eventSource)
            { Description = description };
        }

        /// <summary>
        /// read get statistics record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadGetStatisticsRecord(Guid? objectID)
        {
            // Body: start, end, flags byte, UInt32 range count, min and max floats, then a UInt32
            // count of measurements, each followed by its own min and max.
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();
            CalculationTypeEnum calcType;
            GetStatisticModeEnum statsResolution;
            bool autoDetectRange, autoRoundRange, includeFlaggedData;
            this.ReadStatisticsFlags(out calcType, out statsResolution, out autoDetectRange, out autoRoundRange, out includeFlaggedData);
            UInt32 numOfRanges = this.ReadUInt32();
            float minRange = this.ReadSingle();
            float maxRange = this.ReadSingle();
            UInt32 numOfStatsMeasurments = this.ReadUInt32();
            var statsMeasurements = new List<StatisticsMeasurementParameter>();
            for (long i = 0; i < numOfStatsMeasurments; i++)
            {
                var measurmentParam = this.ReadMeasurementParameterBase();
                float measurmentMinRange = this.ReadSingle();
                float measurmentMaxRange = this.ReadSingle();
                var statsMeasurment = new StatisticsMeasurementParameter(measurmentParam, measurmentMinRange, measurmentMaxRange);
                statsMeasurements.Add(statsMeasurment);
            }

            PQZDateTime pqzStartTime = new PQZDateTime(startTime);
            PQZDateTime pqzEndTime = new PQZDateTime(endTime);

            return new GetStatisticsRecord(objectID, pqzStartTime, pqzEndTime, statsMeasurements, numOfRanges, minRange, maxRange, calcType, statsResolution,
                autoDetectRange, autoRoundRange, includeFlaggedData);
        }

        /// <summary>
        /// read statistics record
        /// </summary>
        /// <returns>the record</returns>
        private FENROBEXRecordBase ReadStatisticsRecord(Guid? objectID)
        {
            // Body: start, end, flags byte, UInt32 range count, then a UInt32 count of parameter
            // values; regular values hold one count per range.
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();
            CalculationTypeEnum calcType;
            GetStatisticModeEnum statsResolution;
            bool autoDetectRange, autoRoundRange, includeFlaggedData;
            this.ReadStatisticsFlags(out calcType, out statsResolution, out autoDetectRange, out autoRoundRange, out includeFlaggedData);
            UInt32 numOfRanges = this.ReadUInt32();
            UInt32 numOfStatsValues = this.ReadUInt32();
            var statsValues = new List<StatisticsParameterValue>();
            for (long i = 0; i < numOfStatsValues; i++)
            {
                // The shared range count sizes every regular value's range list.
                StatisticsParameterValue statsValue = this.ReadStatisticParameterValue(numOfRanges);
                statsValues.Add(statsValue);
            }

            PQZDateTime pqzStartTime = new PQZDateTime(startTime);
            PQZDateTime pqzEndTime = new PQZDateTime(endTime);

            return new StatisticsRecord(objectID, pqzStartTime, pqzEndTime, calcType,
              statsResolution, autoDetectRange, autoRoundRange, includeFlaggedData, numOfRanges, statsValues);
        }

        /// <summary>
        /// read statistics flags for get statistics or statistics record
        /// </summary>
        /// <param name="calculationTypeEnum">out param for calculation type</param>
        /// <param name="getStatisticModeEnum">out param for GetStatistics record type</param>
        /// <param name="autoDetectRange">out param for autoDetect flag</param>
        /// <param name="autoRoundRange">out param for autoRoundRange flag</param>
        /// <param name="includeFlaggedData">out param for includeFlaggedData flag</param>
        private void ReadStatisticsFlags(out CalculationTypeEnum calculationTypeEnum, out GetStatisticModeEnum getStatisticModeEnum,
            out bool autoDetectRange, out bool autoRoundRange, out bool includeFlaggedData)
        {
            // Bits 0-1 calculation type, bits 2-3 statistic mode unshifted, bit 4 auto-detect, bit
            // 5 auto-round, bit 6 include flagged. A byte 0x35 gives calculation 1, mode 4, with
            // auto-detect and auto-round set.
            byte StatsMode = this.ReadByte();
            calculationTypeEnum = (CalculationTypeEnum)(StatsMode & 0x03);
            getStatisticModeEnum = (GetStatisticModeEnum)(StatsMode & 0x0C);
            autoDetectRange = (StatsMode & 0x10) == 0x10 ? true : false;
            autoRoundRange = (StatsMode & 0x20) == 0x20 ? true : false;
            includeFlaggedData = (StatsMode & 0x40) == 0x40 ? true : false;
        }

        /// <summary>
        /// read the statistics parameters values
        /// </summary>
        /// <param name="numberOfRanges">number of ranges</param>
        /// <returns>a statistics parameter value</returns>
        private StatisticsParameterValue ReadStatisticParameterValue(UInt32 numberOfRanges)
        {
            StatisticsParameterValue ret = null;
            // Status and parameter are read first; a non-OK status ends the entry there.
            PQZStatus status = this.ReadPQZStatus();

            var parameter = this.ReadMeasurementParameterBase();
            if (status != PQZStatus.OK)
            {
                return new StatisticsParameterValue(parameter, status);
            }

            // Any format other than Regular is read as wave-cycle data.
            StatisticsDataFormat formatType = this.ReadAndConvertByteToEnum<StatisticsDataFormat>();
            if (formatType == StatisticsDataFormat.Regular)
            {
                ret = this.ReadRegularStatisticsParameter(numberOfRanges, status, parameter);
            }
            else
            {
                ret = this.ReadWaveCycleStatisticParameterValue(status, parameter);
            }

            return ret;
        }

        /// <summary>
        /// read a regular statistic parameter value
        /// </summary>
        /// <param name="numberOfRanges">number of expected resulting ranges</param>
        /// <param name="status">pqzStatus</param>
        /// <param name="measurementParameter">measurement param</param>
        /// <returns>statistic parameter value</returns>
        private StatisticsParameterValue ReadRegularStatisticsParameter(UInt32 numberOfRanges, PQZStatus status, MeasurementParameterBase measurementParameter)
        {
            // Two info blocks (whole shot, then OK data), then the min and max range and one
            // UInt32 count per range.
            var wholeShotInfo = this.ReadStatisticMeasurementInfo();
            var okDataInfo = this.ReadStatisticMeasurementInfo();
            float minRange = this.ReadSingle();
            float maxRange = this.ReadSingle();
            List<UInt32> ranges = new List<uint>();
            for (int i = 0; i < numberOfRanges; i++)
            {
                ranges.Add(this.ReadUInt32());
            }

            return new RegularStatisticParameterValue(measurementParameter, status, ranges, minRange, maxRange, wholeShotInfo, okDataInfo);
        }

        /// <summary>
        /// read statistic measurements info
        /// </summary>
        /// <returns>statistic measurements info</returns>
        private StatisticsMeasurementInfo ReadStatisticMeasurementInfo()
        {
            StatisticsMeasurementInfo measurementInfo = new StatisticsMeasurementInfo();
            // An escaped number at the start of each info block is read and discarded.
            this.ReadByteAndUint32IfNeeded();
            // Fixed tail: a UInt32 count, six floats, then two UInt32 counts, 36 bytes in all.
            measurementInfo.Count = ReadUInt32();
            measurementInfo.AvgValue = ReadSingle();
            measurementInfo.MinValue = ReadSingle();
            measurementInfo.MaxValue = ReadSingle();
            measurementInfo.StdDeviation = ReadSingle();
            measurementInfo.PercentageLowValue = ReadSingle();
            measurementInfo.PercentageHighValue = ReadSingle();
            measurementInfo.CountFlagged = ReadUInt32();
            measurementInfo.CountPreviousValues = ReadUInt32();
            return measurementInfo;
        }

        /// <summary>
        /// read waveCycleStatParam from pqz
        /// </summary>
        /// <param name="status">parameter status</param>
        /// <param name="measurementParameter">statistics measurement parameter</param>
        /// <returns>statisitc parameter value</returns>
        private StatisticsParameterValue ReadWaveCycleStatisticParameterValue(PQZStatus status, MeasurementParameterBase measurementParameter)
        {
            var measurementInfo = this.ReadWaveCycleStatisticMeasurmentInfo();
            // every wave sample takes at least one byte of the remaining data
            if (measurementInfo.NumOfWaveSamples > this.BaseStream.Length - this.BaseStream.Position)
            {
                // Guards the array allocation: a sample count larger than the bytes left cannot be
                // valid.
                throw new InvalidDataException("Number of wave samples exceeds the remaining data");
            }

            Data.Measurements.Statistics.WaveCycStatValueSampleData[] waveSamples = new Data.Measurements.Statistics.WaveCycStatValueSampleData[measurementInfo.NumOfWaveSamples];
            for (int i = 0; i < measurementInfo.NumOfWaveSamples; i++)
            {
                waveSamples[i] = this.ReadWaveCycStatValueSampleData();
            }

            return new WaveCycleStatisticParameterValue(measurementParameter, status, measurementInfo, waveSamples);
        }

        /// <summary>
        /// read waveCycStatValueSampleData from pqz
        /// </summary>
        /// <returns>wave sample data</returns>
        private Data.Measurements.Statistics.WaveCycStatValueSampleData ReadWaveCycStatValueSampleData()
        {
            // Each sample is an escaped entry count followed by pairs of a UInt32 bucket index and
            // a UInt32 count.
            UInt32 countOfEntries = ReadByteAndUint32IfNeeded();
            Dictionary<UInt32, UInt32> bucketIndexToCount = new Dictionary<uint, uint>();
            for (long i = 0; i < countOfEntries; i++)
            {
                UInt32 bucketIndex = ReadUInt32();
                UInt32 count = ReadUInt32();
                // A bucket index repeated within one sample makes Dictionary.Add raise
                // ArgumentException.
                bucketIndexToCount.Add(bucketIndex, count);
            }
            return new Data.Measurements.Statistics.WaveCycStatValueSampleData(bucketIndexToCount);
        }

        /// <summary>
        /// read waveCycleStatMeasurementInfo from pqz
        /// </summary>
        /// <returns>WaveCycleStatisticMeasurmentInfo</returns>
        private Data.Measurements.Statistics.WaveCycleStatisticMeasurmentInfo ReadWaveCycleStatisticMeasurmentInfo()
        {
            var measurmentInfo = new Data.Measurements.Statistics.WaveCycleStatisticMeasurmentInfo();
            // Format byte, a discarded escaped number, nominal, max bucket index, min and max
            // range, then the sample count.
            measurmentInfo.Format = ReadAndConvertByteToEnum<WaveCycStatFormat>();
            ReadByteAndUint32IfNeeded();
            measurmentInfo.Nominal = ReadSingle();
            measurmentInfo.MaxPossibleBucketIndex = ReadUInt32();
            measurmentInfo.MinRange = ReadSingle();
            measurmentInfo.MaxRange = ReadSingle();
            measurmentInfo.NumOfWaveSamples = ReadUInt32();
            return measurmentInfo;
        }

        /// <summary>
        /// read get instant configuration record
        /// </summary>
        /// <returns>record</returns>
        private FENROBEXRecordBase ReadGetInstantConfigurationRecord(Guid? objectID)
        {
            // Body: a UInt32 count of configuration parameter descriptions without values; ones
            // that fail are skipped silently.
            UInt32 numOfConfigurations = this.ReadUInt32();

            var configurations = new List<ConfigurationParameterBase>();
            for (long i = 0; i < numOfConfigurations; i++)
            {
                try
                {
                    var prameter = this.ReadConfigurationParameter();
                    configurations.Add(prameter);
                }
                catch
                {
                }
            }

            return new GetInstantConfigurationRecord(objectID, configurations);
        }

        private FENROBEXRecordBase ReadGetBaseConfigurationRecord(Guid? objectID)
        {
            // Body: start, end, a flags byte, then a UInt32 count of configuration parameter
            // descriptions.
            Int64 startTime = this.ReadInt64();
            Int64 endTime = this.ReadInt64();
            GetBaseConfigurationFlags getBaseConfigurationFlags = this.ReadGetBaseConfigurationFlags();
            UInt32 numberOfContainedParameters = this.ReadUInt32();

            var parameters = new List<ConfigurationParameterBase>();
            for (long i = 0; i < numberOfContainedParameters; i++)
            {
                try
                {
                    var prameter = this.ReadConfigurationParameter();
                    parameters.Add(prameter);
                }
                catch
                {
                }
            }

            // The end time is passed as the excluded end of the range.
            var pqzStartTime = new PQZDateTime(startTime);
            var pqzExcludedEndTime = new PQZDateTime(endTime);
            return new GetBaseConfigurationRecord(objectID, pqzStartTime, pqzExcludedEndTime, parameters,
                getBaseConfigurationFlags.AllConf, getBaseConfigurationFlags.IsOnlyChangesNeeded);
        }

        /// <summary>
        /// read get base configuration flags from pqz
        /// </summary>
        /// <returns>the flags</returns>
        private GetBaseConfigurationFlags ReadGetBaseConfigurationFlags()
        {
            // Bit 2 asks for all configurations and bit 3 for changes only; other bits are
            // ignored.
            GetBaseConfigurationFlags flags = new GetBaseConfigurationFlags();
            flags.AllConf = false;
            flags.IsOnlyChangesNeeded = false;
            byte flagsByte = this.ReadByte();
            if ((flagsByte & 0x04) > 0)
            {
                flags.AllConf = true;
            }

            if ((flagsByte & 0x08) > 0)
            {
                flags.IsOnlyChangesNeeded = true;
            }

            return flags;
        }

        private FENROBEXRecordBase ReadBaseConfigurationRecord(Guid? objectID)
        {
            // Body: start, end, a UInt32 count, then per entry an Int64 time key, a UInt32 count
            // and that many configuration entries.
            Int64 startTimeTicks = ReadInt64();
            PQZDateTime startTime = new PQZDateTime(startTimeTicks);
            Int64 endTimeTicks = ReadInt64();
            PQZDateTime endTime = new PQZDateTime(endTimeTicks);
            UInt32 numberOfConfigurationsInDictionary = ReadUInt32();

            BaseConfigurationRecord baseConfigurationRecord = new BaseConfigurationRecord(objectID, startTime, endTime);
            for (long i = 0; i < numberOfConfigurationsInDictionary; i++)
            {
                Int64 key = ReadInt64();
                PQZDateTime keyTimeTicks = new PQZDateTime(key);

                UInt32 numberOfConfigurationsInContainer = ReadUInt32();
                ConfigurationParameterAndValueContainer container = ReadConfigurationParameterAndValueContainer(numberOfConfigurationsInContainer);
                baseConfigurationRecord.TimeToConfigurationContainerDictionary.Add(keyTimeTicks, container);
            }

            // The returned record is built from the dictionary filled in the first one.
            return new BaseConfigurationRecord(objectID, startTime, endTime, baseConfigurationRecord.TimeToConfigurationContainerDictionary);
        }

        private FENROBEXRecordBase ReadInstantConfigurationRecord(Guid? objectID, ReadRecordStatus status)
        {
            // Parameter failures are recorded in status as PartlyFail when a status was given.
            UInt32 numOfConfigurations = this.ReadUInt32();
            ConfigurationParameterAndValueContainer confparams = this.ReadConfigurationParameterAndValueContainer(numOfConfigurations, status);
            return new InstantConfigurationRecord(objectID, confparams);
        }

        /// <summary>
        /// read pqz error from pqz
        /// </summary>
        /// <returns>error record</returns>
        private ErrorRecord ReadErrorRecord(Guid? objectID)
        {
            // An error record holds only a status.
            PQZStatus status = this.ReadPQZStatus();

            return new ErrorRecord(objectID, status);
        }

        #endregion private methods

        #region binary reading methods

        /// <summary>
        /// read a ChunkData from bi file pqz
        /// </summary>
        /// <returns> a ChunkData object </returns>
        private ChunkData ReadPQZChunk(Byte[] readBytes = null)
        {
            // A chunk begins with a flags byte and an escaped length. When readBytes holds eight
            // look-ahead bytes, the flags and length are taken from them and the rest is carried
            // into the data reader.
            ChunkData retVal = new ChunkData();
            PQZChunkFlags chunkFlagsInBinary = this.ReadPQZChunkFlags(readBytes);
            retVal.IsSummaryExistsInFile = chunkFlagsInBinary.IsSummaryExistsInFile;
            this._LastValidPosition = this.BaseStream.Position;
            UInt32 chunkLength;
            Byte[] additionalReadBytes = null;
            // No look-ahead: the flags came from the stream and the length is read normally.
            if (readBytes == null)
            {
                chunkLength = ReadByteAndUint32IfNeeded();
            }
            else
            {
                // Look-ahead byte 1 is the length or the 0xFF escape.
                chunkLength = Convert.ToUInt32(readBytes[1]);
                if (chunkLength == 0xff)
                {
                    // Escaped form: bytes 2-5 hold the length, and bytes 6-7 belong to the chunk
                    // data and are carried over, so 2 fewer bytes remain in the stream. A length
                    // of 100 leaves 98 to read.
                    chunkLength = BitConverter.ToUInt32(readBytes, 2);
                    chunkLength = chunkLength - 2;
                    additionalReadBytes = new byte[2];
                    Array.Copy(readBytes, 6, additionalReadBytes, 0, 2);
                }
                else
                {
                    // Short form: bytes 2-7 are already chunk data, so a length byte of 32 leaves
                    // 26 bytes in the stream.
                    chunkLength = chunkLength - 6;
                    additionalReadBytes = new byte[6];
                    Array.Copy(readBytes, 2, additionalReadBytes, 0, 6);
                }
                
            }
            
            switch (chunkFlagsInBinary.Compression)
            {
                case BinaryCompressionType.NoCompression:
                    {
                        // Stored chunks are parsed in place from their structure; chunkLength is
                        // not used on this path.
                        this.ReadPQZData(retVal, additionalReadBytes);
                        break;
                    }

                case BinaryCompressionType.Zlib:
                    {
                        // Compressed chunks need the length to know how many bytes to inflate.
                        UncompressAndReadPQZData(chunkLength, retVal, additionalReadBytes);
                        break;
                    }

                default:
                    {
                        throw new NotSupportedException(chunkFlagsInBinary.Compression.ToString());
                    }
            }

            return retVal;
        }

        /// <summary>
        /// read an uncompressed DataChunk from pqz bi file
        /// </summary>
        /// <param name="dataLength">the length of the data</param>
        /// <returns> a ChunkData object filled with the data</returns>
        private void UncompressAndReadPQZData(UInt32 dataLength, ChunkData chunk, Byte[] readBytes = null)  
        {
            // Reads the rest of the compressed chunk and prepends any carried look-ahead bytes, so
            // zlib sees the data from its first byte.
            var chunkData = this.ReadBytes((Int32)dataLength); 
            byte[] combinedBytes;
          
            if(readBytes != null)

            {
                combinedBytes = new byte[readBytes.Length + chunkData.Length];
                Array.Copy(readBytes, combinedBytes, readBytes.Length);
                Array.Copy(chunkData, 0, combinedBytes, readBytes.Length, chunkData.Length);

                
            } else {
                combinedBytes = chunkData;
            }

            // The inflated bytes are parsed by a separate reader that fills the same chunk object.
            var uncompressedData = ZLibWrapper.Uncompress(combinedBytes);
            using (Stream dataMemoryStream = new MemoryStream(uncompressedData))
            {
                using (PQZBinaryReader pqzReader = new PQZBinaryReader(dataMemoryStream, null, false, false, SkipUpdateQuerySettings))
                {
                    pqzReader.ReadPQZData(chunk);
                }
            }
        }

        /// <summary>
        /// read a chunk header
        /// </summary>
        /// <returns> the chunk header</returns>
        private void ReadPQZData(ChunkData chunk, Byte[] readBytes = null)
        {
            // Chunk data: start and end ticks, cycle count, header byte with optional extension,
            // then the channels.
            this._LastValidPosition = this.BaseStream.Position;
            Int64 ChunkStartTimeTicks;
            if (readBytes == null)
            {
                ChunkStartTimeTicks = this.ReadInt64();
            }
            else
            {
                // Carried bytes are the first bytes of the start time, and only the rest come from
                // the stream; for example, 6 carried bytes plus 2 read.
                var ChunkStartTimeTicksBytes = this.ReadBytes(8-readBytes.Length);
                byte[] timeBytes = new byte[8];
                Array.Copy(readBytes, timeBytes, readBytes.Length);
                Array.Copy(ChunkStartTimeTicksBytes, 0, timeBytes, readBytes.Length, ChunkStartTimeTicksBytes.Length);
                ChunkStartTimeTicks = BitConverter.ToInt64(timeBytes, 0);
                
            }
            chunk.StartTime = new PQZDateTime(ChunkStartTimeTicks);


            this._LastValidPosition = this.BaseStream.Position;
            Int64 ChunkEndTimeTicks = this.ReadInt64();
            chunk.EndTime = new PQZDateTime(ChunkEndTimeTicks);

            this._LastValidPosition = this.BaseStream.Position;
            UInt16 numOfCycles = this.ReadUInt16();
            // 0xFFFF escapes to a UInt32 count.
            if (numOfCycles == UINT16_MAX)// -1 as UInt16
            {
                chunk.NumOfCycles = this.ReadUInt32();
            }
            else
            {
                chunk.NumOfCycles = numOfCycles;
            }

            this._LastValidPosition = this.BaseStream.Position;
            // The low nibble, bit 4 and bit 7 of one byte are decoded here.
            ChunkDataHeaderFields chunkDataHeader = this.ReadChunkDataHeaderFields();
            chunk.SyncQuality = chunkDataHeader.SyncQuality;
            chunk.IsGeneratedByServer = chunkDataHeader.IsGeneratedByServer;
            if (chunkDataHeader.IsHeaderExtensionExists)
            {
                ChunkDataHeaderExtensionFields chunkDataHeaderExtenstion = this.ReadChunkDataHeaderExtensionFields();
                chunk.ConfigurationID = chunkDataHeaderExtenstion.ConfigurationID;
                chunk.PresetCodes = chunkDataHeaderExtenstion.PresetCodes;
                chunk.A2DNormalizationFactor = chunkDataHeaderExtenstion.A2DNormalizationFactor;
            }

            // READ DATA  //
            ////////////////
            this._LastValidPosition = this.BaseStream.Position;
            // The channel count uses the escaped encoding; each channel is added to the chunk as
            // it is read.
            UInt32 numOfChannels = ReadByteAndUint32IfNeeded();
            this._LastValidPosition = this.BaseStream.Position;
            for (uint i = 0; i < numOfChannels; i++)
            {
                this.ReadChannelDataToChunk(chunk);
            }
        }

        /// <summary>
        /// read data chunk flags from binary
        /// </summary>
        /// <returns> a DataChunkHeader object</returns>
        private PQZChunkFlags ReadPQZChunkFlags(Byte[] readBytes)
        {
            PQZChunkFlags retVal = new PQZChunkFlags();

            Byte dataChunkFlags;
            if (readBytes == null)
            { dataChunkFlags = this.ReadByte(); }
            else
            { dataChunkFlags = readBytes[0]; }

            byte temp = dataChunkFlags;
            // The low three bits select compression, bit 3 marks a summary, and other bits are
            // ignored.
            temp &= 0x7;
            retVal.Compression = this.ConverteByteToCompressionType(temp);
            temp = dataChunkFlags;
            retVal.IsSummaryExistsInFile = IsBitSet(temp, 3);
            //bit 4 reserved so ignore for now

            return retVal;
        }

        /// <summary>
        /// read base chunk header fields
        /// </summary>
        /// <returns> a ChunkDataHeaderFields object</returns>
        private ChunkDataHeaderFields ReadChunkDataHeaderFields()
        {
            ChunkDataHeaderFields retVal = new ChunkDataHeaderFields();

            // Low nibble sync quality, bit 4 generated by server, bit 7 extension present.
            Byte chunkHeaderFields = this.ReadByte();
            Byte temp;
            temp = chunkHeaderFields;
            temp &= 0xF;
            retVal.SyncQuality = this.ConvertByteToSyncQuality(temp);

            temp = chunkHeaderFields;
            retVal.IsGeneratedByServer = IsBitSet(temp, 4);

            temp = chunkHeaderFields;
            retVal.IsHeaderExtensionExists = IsBitSet(temp, 7);

            return retVal;
        }

        /// <summary>
        /// read chunk header extension fields
        /// </summary>
        /// <returns> a ChunkDataHeaderExtensionFields object</returns>
        private ChunkDataHeaderExtensionFields ReadChunkDataHeaderExtensionFields()
        {
            ChunkDataHeaderExtensionFields retVal = new ChunkDataHeaderExtensionFields();
            // Each set bit adds a field, in this order: bit 0 a UInt32 configuration ID, bit 1
            // preset codes, bit 2 a UInt32 normalization factor, bits 3-7 one skipped UInt32 each.
            Byte headerExtesnionFields = this.ReadByte();
            Byte temp = headerExtesnionFields;
            if (IsBitSet(temp, 0))
            {
                retVal.ConfigurationID = this.ReadUInt32();
            }

            temp = headerExtesnionFields;
            if (IsBitSet(temp, 1))
            {
                // Preset codes are four bytes, plus a UInt16 when bit 5 of the fourth byte is set.
                byte sysCode = this.ReadByte();
                byte sig_50_60Code = this.ReadByte();
                byte nominalFrequencyForChannel = this.ReadByte();
                byte aq_or_fs_700_Code = this.ReadByte();

                // Fourth byte: low nibble measurement interval code, bit 4 LLNF flag, bit 5
                // frequency channel present.
                byte measurementIntervalCode = (byte)(aq_or_fs_700_Code & 0x0F);
                bool systemType_LLNF_Code = (byte)(aq_or_fs_700_Code & 0x10) > 0;
                bool hasFrequencyChannelValue = (byte)(aq_or_fs_700_Code & 0x20) > 0;
                UInt32 a2DSamplingFrequency_or_frequenceChannel = DEFAULT_FREQUENCY_CHANNEL;
                if (hasFrequencyChannelValue)
                {
                    a2DSamplingFrequency_or_frequenceChannel = this.ReadUInt16();
                }

                retVal.PresetCodes = new PresetCodes(sysCode, sig_50_60Code, nominalFrequencyForChannel, measurementIntervalCode, 
                    a2DSamplingFrequency_or_frequenceChannel, systemType_LLNF_Code, SkipUpdateQuerySettings);
            }

            temp = headerExtesnionFields;
            if (IsBitSet(temp, 2))
            {
                retVal.A2DNormalizationFactor = this.ReadUInt32();
            }

            // Unused flags still consume four bytes each, so the data stays aligned.
            for (int i = 3; i < 8; i++)
            {
                if (IsBitSet(temp, i))
                {
                    this.ReadUInt32(); //read byte that is not valid                 
                }
            }

            return retVal;
        }

        /// <summary>
        /// convert byte to DataChunkSyncQuality
        /// </summary>
        /// <param name="ByteToConvert"> a byte to convert </param>
        /// <returns> a DataChunkSyncQuality enum</returns>
        private DataChunkSyncQuality ConvertByteToSyncQuality(byte ByteToConvert)
        {
            try
            {
                // A cast to an enum does not check the value, so this conversion accepts any
                // nibble.
                return (DataChunkSyncQuality)ByteToConvert;
            }
            catch
            {
                throw new InvalidCastException("Sync Quality " + ByteToConvert.ToString());
            }
        }

        #region channel data

        /// <summary>
        /// read and parse channel data + turn it into an array of shorts
        /// </summary>
        /// <returns> array of shorts from the channel data</returns>
        private void ReadChannelDataToChunk(ChunkData chunk)
        {
            // Channel layout: escaped channel number, header byte, optional extension, escaped
            // data length, data.
            this._LastValidPosition = this.BaseStream.Position;
            UInt32 channelNumber = ReadByteAndUint32IfNeeded();

            this._LastValidPosition = this.BaseStream.Position;
            DataChannelHeaderFields headerFields = ParseDataChannelHeader(this.ReadByte());
            DataChannelHeaderExtensionFields headerExtesnianFields;
            if (headerFields.IsHeaderExtensionExists)
            {
                headerExtesnianFields = this.ReadDataChannelHeaderExtensionFields();
            }
            else
            {
                headerExtesnianFields = new DataChannelHeaderExtensionFields();
            }

            this._LastValidPosition = this.BaseStream.Position;
            UInt32 channelLength = ReadByteAndUint32IfNeeded();

            ChannelDataBase channel = null;
            // Unlike GetDataChannel, this path passes the high-range factor and offset to
            // harmonics channels.
            switch (headerFields.ChannelType)
            {
                case ChannelPQZTypeEnum.ElectricalHarmonicsXY:
                    channel = new ChannelHarmonicsAverage
                        (
                            headerFields.IsChannelsSyncronizer,
                            headerExtesnianFields.ToleranceAmp,
                            headerExtesnianFields.TolerancePhase,
                            headerExtesnianFields.SyncronizationChannelNummber,
                            headerExtesnianFields.MultFactor,
                            headerExtesnianFields.DcOffset,
                            headerExtesnianFields.MultFactorHighRange,
                            headerExtesnianFields.DcOffsetHighRang
                       );
                    break;

                case ChannelPQZTypeEnum.Digital:
                    channel = new ChannelDigital
                    (
                        headerFields.IsChannelsSyncronizer,
                        headerExtesnianFields.ToleranceAmp,
                        headerExtesnianFields.TolerancePhase,
                        headerExtesnianFields.SyncronizationChannelNummber,
                        headerExtesnianFields.MultFactor,
                        headerExtesnianFields.DcOffset
                    );
                    break;

                case ChannelPQZTypeEnum.SimpleAnalogue16:
                    channel = new ChannelSimpleAnalogue16
                    (
                        headerFields.IsChannelsSyncronizer,
                        headerExtesnianFields.ToleranceAmp,
                        headerExtesnianFields.TolerancePhase,
                        headerExtesnianFields.SyncronizationChannelNummber,
                        headerExtesnianFields.MultFactor,
                        headerExtesnianFields.DcOffset,
                        headerExtesnianFields.MultFactorVI
                    );
                    break;

                case ChannelPQZTypeEnum.SimpleAnalogue32:
                    channel = new ChannelSimpleAnalogue32(headerFields.IsChannelsSyncronizer,
                    headerExtesnianFields.ToleranceAmp,
                        headerExtesnianFields.TolerancePhase,
                        headerExtesnianFields.SyncronizationChannelNummber,
                        headerExtesnianFields.MultFactor,
                        headerExtesnianFields.DcOffset,
                        headerExtesnianFields.MultFactorVI
                    );
                    break;

                default:
                    throw new NotSupportedException("Unknown Channel Type");
            }

            // A zero length leaves the channel without data and skips the cycle check.
            if (channelLength != 0)
            {
                channel.Data = this.ReadBytes((Int32)channelLength);
                // The channel's own cycle count must equal the chunk header's, or the chunk fails.
                this.ValidateNumberOfCycles(channel, chunk.NumOfCycles);
            }

            // Channels are keyed by channel number and Guid.Empty in both containers.
            chunk.ChannelBaseDataContainer.AddChannel(channelNumber, Guid.Empty, channel);
            chunk.ChannelFormatedDataContainer.AddChannel(new Tuple<uint, Guid>(channelNumber, Guid.Empty), channel.GetFormatedData());
        }

        /// <summary>
        /// read data channel header from data chunk byte
        /// </summary>
        /// <returns> a DataChannelHeaderFields object</returns>
        private static DataChannelHeaderFields ParseDataChannelHeader(byte byteData)
        {
            // Static so that GetDataChannel can use it on a byte array.
            DataChannelHeaderFields retVal = new DataChannelHeaderFields();

            byte temp = byteData;
            temp &= 0xf;  //data channel flag - the type of the channel data
            retVal.ChannelType = ConvertByteToChannelDataType(temp);

            temp = byteData;
            retVal.IsChannelsSyncronizer = IsBitSet(temp, 4);

            temp = byteData;
            retVal.IsHeaderExtensionExists = IsBitSet(temp, 7);

            return retVal;
        }

        /// <summary>
        /// read data channel header extension fields
        /// </summary>
        /// <returns> a DataChannelHeaderExtensionFields object</returns>
        private DataChannelHeaderExtensionFields ReadDataChannelHeaderExtensionFields()
        {
            // Each set bit adds four bytes, in bit order: amplitude tolerance, phase tolerance,
            // sync channel number, multiplier, DC offset, VI multiplier, high-range multiplier,
            // high-range DC offset.
            DataChannelHeaderExtensionFields retVal = new DataChannelHeaderExtensionFields();

            byte headerExtesnionFields = this.ReadByte();

            byte temp = headerExtesnionFields;
            if (IsBitSet(temp, 0))
            {
                retVal.ToleranceAmp = this.ReadSingle();
            }

            if (IsBitSet(temp, 1))
            {
                retVal.TolerancePhase = this.ReadSingle();
            }

            if (IsBitSet(temp, 2))
            {
                retVal.SyncronizationChannelNummber = this.ReadUInt32();
            }

            if (IsBitSet(temp, 3))
            {
                retVal.MultFactor = this.ReadSingle();
            }

            if (IsBitSet(temp, 4))
            {
                retVal.DcOffset = this.ReadSingle();
            }

            if (IsBitSet(temp, 5))
            {
                retVal.MultFactorVI = this.ReadSingle();
            }

            if (IsBitSet(temp, 6))
            {
                retVal.MultFactorHighRange = this.ReadSingle();
            }

            if (IsBitSet(temp, 7))
            {
                retVal.DcOffsetHighRang = this.ReadSingle();
            }

            return retVal;
        }

        /// <summary>
        /// Array form of the extension parser: index is advanced past every field, and bits 6 and 7
        /// are stepped over without being stored.
        /// </summary>
        private static DataChannelHeaderExtensionFields ParseDataChannelHeaderExtensionFields(Byte[] data, ref Int32 index)
        {
            DataChannelHeaderExtensionFields retVal = new DataChannelHeaderExtensionFields();

            byte headerExtesnionFields = data[index++];

            byte temp = headerExtesnionFields;
            if (IsBitSet(temp, 0))
            {
                retVal.ToleranceAmp = BitConverter.ToSingle(data, index);
                index += 4;
            }

            if (IsBitSet(temp, 1))
            {
                retVal.TolerancePhase = BitConverter.ToSingle(data, index);
                index += 4;
            }

            if (IsBitSet(temp, 2))
            {
                retVal.SyncronizationChannelNummber = BitConverter.ToUInt32(data, index);
                index += 4;
            }

            if (IsBitSet(temp, 3))
            {
                retVal.MultFactor = BitConverter.ToSingle(data, index);
                index += 4;
            }

            if (IsBitSet(temp, 4))
            {
                retVal.DcOffset = BitConverter.ToSingle(data, index);
                index += 4;
            }

            if (IsBitSet(temp, 5))
            {
                retVal.MultFactorVI = BitConverter.ToSingle(data, index);
                index += 4;
            }

            for (int i = 6; i < 8; i++)
            {
                if (IsBitSet(temp, i))
                {
                    index += 4;
                }
            }

            return retVal;
        }

        /// <summary>
        /// convert a byte to a data channel type
        /// </summary>
        /// <param name="ByteToConvert"> a byte to convert </param>
        /// <returns> DataChannelTypeEnum</returns>
        private static ChannelPQZTypeEnum ConvertByteToChannelDataType(byte ByteToConvert)
        {
            try
            {
                return (ChannelPQZTypeEnum)ByteToConvert;
            }
            catch
            {
                throw new InvalidCastException("Channel Data Type " + ByteToConvert.ToString());
            }
        }

        /// <summary>
        /// verify if a certin bit is set
        /// </summary>
        /// <param name="b">the byte to veriy</param>
        /// <param name="position">the position to veriy</param>
        /// <returns>true if on, false if off</returns>
        private static bool IsBitSet(byte b, int position)
        {
            // Bit 0 is the least significant; IsBitSet(0x90, 4) and IsBitSet(0x90, 7) are true,
            // and IsBitSet(0x90, 0) is false.
            return (b & (1 << position)) != 0;
        }

        /// <summary>
        /// validate that the number of cycles in the chunk and the channel match
        /// </summary>
        /// <param name="channel">the read channel data</param>
        /// <param name="numOfCycles">the read number of cycles</param>
        private void ValidateNumberOfCycles(ChannelDataBase channel, UInt32 numOfCycles)
        {
            Int32 retNumOfCycles;
            // A channel that cannot work out its own cycle count also fails the check.
            if (!channel.TryGetNumberOfCycles(out retNumOfCycles) || retNumOfCycles != numOfCycles)
            {
                throw new InvalidDataException(String.Format("channel {0} has a different number of cycles {1} from the number of cycles written in Chunk header {2}", channel.GetChannelDataType().ToString(), retNumOfCycles, numOfCycles));
            }
        }

        #endregion channel data

        /// <summary>
        /// read configuration parameter and value container
        /// </summary>
        /// <param name="numOfParams">number of params expected</param>
        /// <returns>a measurement prameter container</returns>
        private ConfigurationParameterAndValueContainer ReadConfigurationParameterAndValueContainer(UInt32 numOfParams, ReadRecordStatus status = null)
        {
            // Failed entries are dropped. With a status they also mark PartlyFail and add the
            // message; reading goes on with the next entry.
            var container = new ConfigurationParameterAndValueContainer();
            for (long i = 0; i < numOfParams; i++)
            {
                try
                {
                    var paramAndValue = this.ReadConfigurationParameterAndValue();
                    container.Add(paramAndValue);
                }
                catch (Exception ex)
                {
                    if (status != null)
                    {
                        status.Status = RecordCode.PartlyFail;
                        status.AddMessage(ex.Message);
                    }
                }
            }

            return container;
        }

        /// <summary>
        /// read configuration param and value from pqz
        /// </summary>
        /// <returns>configuration param and value</returns>
        private ConfigurationParameterAndValue ReadConfigurationParameterAndValue()
        {
            // Entry layout: status, parameter description, then an escaped length and a value, for
            // OK and OK_REPEAT_LAST only.
            PQZStatus status = this.ReadPQZStatus();
            ConfigurationParameterBase parameter = null;
            UInt32 valueLength;
            try
            {
                parameter = this.ReadConfigurationParameter();
            }
            catch (Exception ex)
            {
                // If the description cannot be read, the value block is skipped so the next entry
                // starts aligned, and the error is raised again for the container to record.
                valueLength = ReadByteAndUint32IfNeeded();
                for (int i = 0; i < valueLength; i++)
                {
                    this.ReadByte();
                }

                throw ex;
            }

            switch (status)
            {
                case PQZStatus.OK:
                case PQZStatus.OK_REPEAT_LAST:
                    {
                        valueLength = ReadByteAndUint32IfNeeded();
                        // A type that ReadBaseValue does not handle gives null and becomes a FAIL
                        // entry.
                        BaseValue parsedValue = this.ReadBaseValue(valueLength, parameter.ParameterType, null);
                        if (parsedValue == null)
                        {
                            return new ConfigurationParameterAndValue(parameter, PQZStatus.FAIL, parameter.TimeStamp);
                        }

                        return new ConfigurationParameterAndValue(parameter, parsedValue, status, parameter.TimeStamp);
                    }

                default:
                    {
                        // Other statuses carry no value bytes.
                        return new ConfigurationParameterAndValue(parameter, status, parameter.TimeStamp);
                    }
            }
        }

        /// <summary>
        /// read configuration parameter from pqz
        /// </summary>
        /// <returns>configuration parameter</returns>
        private ConfigurationParameterBase ReadConfigurationParameter()
        {
            bool isTimeFlagOn;
            bool isNominalFlagOn;
            PRMIDStructureType structureType;
            // The first byte gives the timestamp flag, the nominal flag and the ID structure.
            this.GetTimeStampFlagAndParamStructType(out isTimeFlagOn, out isNominalFlagOn, out structureType);

            ConfigurationParameterBase parameter = null;
            switch (structureType)
            {
                case PRMIDStructureType.ID:
                    {
                        UInt32 relatedMasterID = this.ReadUInt32();
                        String configurationName = null;
                        // ID-coded parameters need a protocol mapping; with no mapping or no
                        // match, the entry fails with the hex ID.
                        if (this.ProtocolMapping != null && this.ProtocolMapping.TryGetConfigurationName(relatedMasterID, out configurationName))
                        {
                            parameter = ConfigurationParametersUtils.GetConfigurationBase(configurationName);
                        }
                        else
                        {
                            string masterIDString = relatedMasterID.ToString("X");
                            throw new Exception("Parameter was not found : 0x" + masterIDString);
                        }
                    }

                    break;
                case PRMIDStructureType.Name:
                    {
                        // Name-coded parameters are resolved from the configuration name alone.
                        var configurationName = this.ReadString();
                        parameter = ConfigurationParametersUtils.GetConfigurationBase(configurationName);
                    }

                    break;
                case PRMIDStructureType.NameAndTypeStr:
                    {
                        var configurationName = this.ReadString();
                        var unitName = this.ReadString();
                        // Name and unit are followed by an optional details block.
                        parameter = ConfigurationParametersUtils.GetConfigurationBase(configurationName, unitName);
                        parameter.Details = this.ReadConfigurationParameterDetails();
                    }

                    break;
            }

            // The nominal float comes before the timestamp when both flags are set.
            if (isNominalFlagOn)
            {
                parameter.Nominal = this.ReadSingle();
            }

            if (isTimeFlagOn)
            {
                parameter.TimeStamp = this.ReadInt64();
            }

            return parameter;
        }

        /// <summary>
        /// read configuration parameter details from pqz
        /// </summary>
        /// <returns>configuration parameter details</returns>
        private ConfigurationParameterDetails ReadConfigurationParameterDetails()
        {
            // Null when the leading boolean is false; otherwise a fixed sequence of fields
            // follows.
            ConfigurationParameterDetails details = null;
            if (!this.ReadBoolean())
            {
                return details;
            }

            details = new ConfigurationParameterDetails();
            details.Values = new List<BaseValue>();
            // A UInt32 count of allowed values, each with a type byte, an escaped length and a
            // value.
            UInt32 valueLength = this.ReadUInt32();
            for (long i = 0; i < valueLength; i++)
            {
                FENROBEXType type = this.ReadAndConvertByteToEnum<FENROBEXType>();

                uint secondValueLength = this.ReadByteAndUint32IfNeeded();
                var value = this.ReadBaseValue(secondValueLength, type, null);
                details.Values.Add(value);
            }

            details.IsValuesExtendable = this.ReadBoolean();
            // An empty range string leaves Range null.
            string rangeString = this.ReadString();
            if (!String.IsNullOrEmpty(rangeString))
            {
                details.Range = new ConfigurationRange(rangeString);
            }
            else
            {
                details.Range = null;
            }

            string unitString = this.ReadString();
            UnitBase unitObject = null;
            if (!String.IsNullOrEmpty(unitString))
            {
                UnitsEnum standartUnit;
                // A unit that names a UnitsEnum member becomes a standard unit; any other
                // non-empty text becomes a custom unit; an empty string leaves Units null.
                if (Enum.TryParse(unitString, out standartUnit))
                {
                    unitObject = new StandartUnits(standartUnit);
                }
                else
                {
                    unitObject = new CustomUnit(unitString);
                }
            }

            details.Units = unitObject;
            details.Description = this.ReadString();
            details.IsDeviceParameter = this.ReadBoolean();
            details.IsAdminCanEdit = this.ReadBoolean();
            details.Group = this.ReadString();
            // Min and max are typed values with their own type byte and length; UNKNOWN or an
            // empty value leaves them unset.
            FENROBEXType minValueType = this.ReadAndConvertByteToEnum<FENROBEXType>();
            UInt32 minValueLength = this.ReadByteAndUint32IfNeeded();
            var minvalue = this.ReadBaseValue(minValueLength, minValueType, null);
            if (minValueType != FENROBEXType.UNKNOWN && !(minvalue is NoValue))
            {
                details.MinValue = minvalue;
            }

            FENROBEXType maxValueType = this.ReadAndConvertByteToEnum<FENROBEXType>();
            UInt32 maxValueLength = this.ReadByteAndUint32IfNeeded();
            var maxValue = this.ReadBaseValue(maxValueLength, maxValueType, null);
            if (maxValueType != FENROBEXType.UNKNOWN && !(maxValue is NoValue))
            {
                details.MaxValue = maxValue;
            }

            return details;
        }

        /// <summary>
        /// read base value from pqz
        /// </summary>
        /// <param name="valueLength">the value length</param>
        /// <param name="type">the value type</param>
        /// <param name="status">the value status</param>
        /// <returns></returns>
        private BaseValue ReadBaseValue(UInt32 valueLength, FENROBEXType type, DataValueStatus? status)
        {
            // Length 0 gives NoValue for scalar types and an empty list for list types. With a
            // status the value is a BaseDataValue carrying it, otherwise an FENROBEXValue.
            // Fixed-size types raise InvalidDataException when the length does not match their
            // size.
            BaseValue retVal = null;

            switch (type)
            {
                case FENROBEXType.BOOL:

                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 1)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<bool>(this.ReadBoolean(), FENROBEXType.BOOL, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<bool>(this.ReadBoolean(), FENROBEXType.BOOL);
                    }

                    break;

                case FENROBEXType.REAL4:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }

                    // REAL4 accepts 4 bytes as a float or 2 bytes as a UInt16 whose number becomes
                    // the float, so a stored 16 becomes 16.0.
                    if (valueLength == 4)
                    {
                        if (status.HasValue)
                        {
                            retVal = new BaseDataValue<float>(this.ReadSingle(), FENROBEXType.REAL4, status.Value);
                        }
                        else
                        {
                            retVal = new FENROBEXValue<float>(this.ReadSingle(), FENROBEXType.REAL4);
                        }
                    }
                    else if (valueLength == 2)
                    {
                        if (status.HasValue)
                        {
                            retVal = new BaseDataValue<float>(this.ReadUInt16(), FENROBEXType.REAL4, status.Value);
                        }
                        else
                        {
                            retVal = new FENROBEXValue<float>(this.ReadUInt16(), FENROBEXType.REAL4);
                        }
                    }
                    else
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    break;

                case FENROBEXType.REAL8:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 8)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<double>(this.ReadDouble(), FENROBEXType.REAL8, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<double>(this.ReadDouble(), FENROBEXType.REAL8);
                    }

                    break;

                case FENROBEXType.UINT1:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 1)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<byte>(this.ReadByte(), FENROBEXType.UINT1, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<byte>(this.ReadByte(), FENROBEXType.UINT1);
                    }

                    break;

                // INT1 is read as an unsigned byte, so 0xFF stays 255.
                case FENROBEXType.INT1:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 1)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<byte>(this.ReadByte(), FENROBEXType.INT1, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<byte>(this.ReadByte(), FENROBEXType.INT1);
                    }

                    break;

                case FENROBEXType.INT2:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 2)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<Int16>(this.ReadInt16(), FENROBEXType.INT2, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<Int16>(this.ReadInt16(), FENROBEXType.INT2);
                    }

                    break;

                case FENROBEXType.UINT2:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 2)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<UInt16>(this.ReadUInt16(), FENROBEXType.UINT2, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<UInt16>(this.ReadUInt16(), FENROBEXType.UINT2);
                    }

                    break;

                case FENROBEXType.INT4:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 4)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<Int32>(this.ReadInt32(), FENROBEXType.INT4, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<Int32>(this.ReadInt32(), FENROBEXType.INT4);
                    }

                    break;

                case FENROBEXType.UINT4:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 4)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<UInt32>(this.ReadUInt32(), FENROBEXType.UINT4, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<UInt32>(this.ReadUInt32(), FENROBEXType.UINT4);
                    }

                    break;

                case FENROBEXType.INT8:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 8)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<Int64>(this.ReadInt64(), FENROBEXType.INT8, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<Int64>(this.ReadInt64(), FENROBEXType.INT8);
                    }

                    break;

                case FENROBEXType.UINT8:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 8)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<UInt64>(this.ReadUInt64(), FENROBEXType.UINT8, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<UInt64>(this.ReadUInt64(), FENROBEXType.UINT8);
                    }
                    break;

                // PQZTIME is an Int64 tick value wrapped in PQZDateTime.
                case FENROBEXType.PQZTIME:
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (valueLength != 8)
                    {
                        throw new InvalidDataException("Wrong type length");
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<PQZDateTime>(new PQZDateTime(this.ReadInt64()), FENROBEXType.PQZTIME, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<PQZDateTime>(new PQZDateTime(this.ReadInt64()), FENROBEXType.PQZTIME);
                    }
                    break;

                case FENROBEXType.STRING:

                    // A non-zero length only says a string is present; the text itself runs to its
                    // terminator.
                    if (valueLength == 0)
                    {
                        return new NoValue(type);
                    }
                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<String>(this.ReadString(), FENROBEXType.STRING, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<String>(this.ReadString(), FENROBEXType.STRING);
                    }

                    break;

                case FENROBEXType.VSTRING:
                    // VSTRING is a run of null-terminated strings filling valueLength bytes.
                    ListValuesContainer<string> listStringRetValue = new ListValuesContainer<string>(new List<String>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<string>>(listStringRetValue, FENROBEXType.VSTRING);
                    }

                    while (valueLength > 0) 
                    {
                        var stringBytes = this.ReadStringBytes();

                        string mString = System.Text.Encoding.UTF8.GetString(stringBytes);

                        listStringRetValue.Add(mString);
                        // Each string uses its bytes plus the terminator: a length of 5 holding
                        // "ab", 0, "c", 0 yields two strings and reaches 0.
                        valueLength -= (uint)(stringBytes.Length + 1);
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<string>>(listStringRetValue, FENROBEXType.VSTRING, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<string>>(listStringRetValue, FENROBEXType.VSTRING);
                    }
                    break;

                case FENROBEXType.VREAL4:
                    ListValuesContainer<float> listFloatRetValue = new ListValuesContainer<float>(new List<float>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<float>>(listFloatRetValue, FENROBEXType.VREAL4);
                    }

                    // The element count is the length divided by four, and a remainder is not read
                    // here, so a length of 10 reads two floats.
                    UInt32 numOfElements = valueLength / 4;
                    for (long i = 0; i < numOfElements; i++)
                    {
                        listFloatRetValue.Add(this.ReadSingle());
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<float>>(listFloatRetValue, FENROBEXType.VREAL4, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<float>>(listFloatRetValue, FENROBEXType.VREAL4);
                    }

                    break;

                case FENROBEXType.ListByte:
                    ListValuesContainer<byte> listByteRetValue = new ListValuesContainer<Byte>(new List<Byte>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<Byte>>(listByteRetValue, FENROBEXType.ListByte);
                    }

                    UInt32 numOfElements2 = valueLength / 1;
                    for (long i = 0; i < numOfElements2; i++)
                    {
                        listByteRetValue.Add(this.ReadByte());
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<Byte>>(listByteRetValue, FENROBEXType.ListByte, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<Byte>>(listByteRetValue, FENROBEXType.ListByte);
                    }

                    break;

                case FENROBEXType.VREAL8:
                    ListValuesContainer<Double> listDoubleRetValue = new ListValuesContainer<Double>(new List<Double>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<Double>>(listDoubleRetValue, FENROBEXType.VREAL8);
                    }

                    // Same division rule with eight-byte elements.
                    UInt32 numOfElements3 = valueLength / 8;
                    for (long i = 0; i < numOfElements3; i++)
                    {
                        listDoubleRetValue.Add(this.ReadDouble());
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<Double>>(listDoubleRetValue, FENROBEXType.VREAL8, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<Double>>(listDoubleRetValue, FENROBEXType.VREAL8);
                    }

                    break;

                case FENROBEXType.VUINT4:
                    ListValuesContainer<UInt32> listUIntRetValue = new ListValuesContainer<UInt32>(new List<UInt32>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<UInt32>>(listUIntRetValue, FENROBEXType.VUINT4);
                    }

                    UInt32 numOfElements4 = valueLength / 4;
                    for (long i = 0; i < numOfElements4; i++)
                    {
                        listUIntRetValue.Add(this.ReadUInt32());
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<UInt32>>(listUIntRetValue, FENROBEXType.VUINT4, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<UInt32>>(listUIntRetValue, FENROBEXType.VUINT4);
                    }

                    break;

                case FENROBEXType.VINT4:
                    ListValuesContainer<Int32> listIntRetValue = new ListValuesContainer<Int32>(new List<Int32>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<Int32>>(listIntRetValue, FENROBEXType.VINT4);
                    }

                    UInt32 numOfElements5 = valueLength / 4;
                    for (long i = 0; i < numOfElements5; i++)
                    {
                        listIntRetValue.Add(this.ReadInt32());
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<Int32>>(listIntRetValue, FENROBEXType.VINT4, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<Int32>>(listIntRetValue, FENROBEXType.VINT4);
                    }

                    break;

                case FENROBEXType.VINT8:
                    ListValuesContainer<Int64> listInt64RetValue = new ListValuesContainer<Int64>(new List<Int64>());

                    if (valueLength == 0)
                    {
                        return new FENROBEXValue<ListValuesContainer<Int64>>(listInt64RetValue, FENROBEXType.VINT8);
                    }

                    UInt32 numOfElements6 = valueLength / 8;
                    for (long i = 0; i < numOfElements6; i++)
                    {
                        listInt64RetValue.Add(this.ReadInt64());
                    }

                    if (status.HasValue)
                    {
                        retVal = new BaseDataValue<ListValuesContainer<Int64>>(listInt64RetValue, FENROBEXType.VINT8, status.Value);
                    }
                    else
                    {
                        retVal = new FENROBEXValue<ListValuesContainer<Int64>>(listInt64RetValue, FENROBEXType.VINT8);
                    }

                    break;

                case FENROBEXType.UNKNOWN:

                default:
                    // UNKNOWN and unhandled types give null without reading the value; the
                    // configuration and measurement readers turn that into FAIL.
                    return null;
            }

            return retVal;
        }

        /// <summary>
        /// read measurement parameter and value from pz
        /// </summary>
        /// <param name="numOfParams">the expected number of measurements</param>
        /// <returns>measurment and value container</returns>
        private MeasurementParameterAndValueContainer ReadMeasurementParameterAndValueContainer(UInt32 numOfParams)
        {
            // Entries with a null parameter are left out, so the container can be shorter than
            // numOfParams.
            var container = new MeasurementParameterAndValueContainer();
            for (long i = 0; i < numOfParams; i++)
            {
                var paramAndValue = this.ReadMeasurementParameterAndValue();
                // A parameter that could not be resolved is left out, as in base data records.
                if (paramAndValue.MeasurementParameter != null)
                {
                    container.Add(paramAndValue);
                }
            }

            return container;
        }

        /// <summary>
        /// read measurement parameter and value from pqz
        /// </summary>
        /// <returns>measurement parameter and value</returns>
        private MeasurementParameterAndValue ReadMeasurementParameterAndValue()
        {
            // Status comes first; a non-OK status ends the entry without a value block.
            PQZStatus status = this.ReadPQZStatus();
            var parameter = this.ReadMeasurementParameterBase();
            if (status != PQZStatus.OK)
            {
                return new MeasurementParameterAndValue(parameter, status);
            }

            UInt32 valueLength = ReadByteAndUint32IfNeeded();
            FENROBEXType valueType;
            StandardMeasurementParameter standardParam = parameter as StandardMeasurementParameter;
            if (standardParam != null)
            {
                valueType = MeasurementParameterFactory.GetTypeFromGroup(standardParam.Group);
            }
            else if (parameter != null)
            {
                valueType = ((CustomMeasurementParameter)parameter).Type;
            }
            else
            {
                // An unresolved parameter still has its value bytes skipped, so the next entry
                // stays aligned, and it comes back as ProcessingError.
                this.ReadBytes((int)valueLength);
                return new MeasurementParameterAndValue(parameter, PQZStatus.ProcessingError);
            }

            var paramValue = this.ReadBaseValue(valueLength, valueType, null);
            // A type that ReadBaseValue cannot handle yields a FAIL entry.
            if (paramValue == null)
            {
                return new MeasurementParameterAndValue(parameter, PQZStatus.FAIL);
            }
            return new MeasurementParameterAndValue(parameter, paramValue, PQZStatus.OK);
        }

        /// <summary>
        /// read measurement parameter base from pqz
        /// </summary>
        /// <returns>measurement parameter</returns>
        private MeasurementParameterBase ReadMeasurementParameterBase()
        {
            bool isTimeFlagOn;
            bool isNominalFlagOn;
            PRMIDStructureType structureType;
            // The first byte gives the timestamp flag, the nominal flag and the ID structure, as
            // for configuration parameters.
            this.GetTimeStampFlagAndParamStructType(out isTimeFlagOn, out isNominalFlagOn, out structureType);

            MeasurementParameterBase parameter = null;
            string parameterName;

            switch (structureType)
            {
                // ID structure: the UInt32 ID is looked up first as a mapped parameter, then as a
                // name from which a REAL4 parameter is generated.
                case PRMIDStructureType.ID:
                    {
                        var relatedMasterID = 0u;
                        try
                        {

                            relatedMasterID = this.ReadUInt32();
                            parameterName = null;

                            if (this.ProtocolMapping != null)
                            {
                                if (this.ProtocolMapping.TryGetParameter(relatedMasterID, out parameter))
                                {
                                    break;
                                }

                                if (this.ProtocolMapping.TryGetParameterAndName(relatedMasterID, out parameterName, out parameter))
                                {
                                    if (parameter == null)
                                    {
                                        parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName, FENROBEXType.REAL4, null, true, "");
                                    }

                                    break;
                                }
                            }

                            // Raised only to reach the catch below; it does not leave this method.
                            throw new Exception("Parameter was not found : " + relatedMasterID.ToString());
                        }
                     
                        catch
                        {
                            // Without the conversion flag the parameter stays null, and the caller
                            // decides what to do with it.
                            if (this._convertNotFoundParamsToCustomParams)
                            {
                                // The custom parameter is named "0X" plus the hex ID; for example,
                                // ID 26 becomes "0X1A".
                                parameter = new CustomMeasurementParameter("0X" + relatedMasterID.ToString("X"), FENROBEXType.REAL4, new SyncInterval(IntervalSynchronized.IS200MS), CalculationBase.BU, QuantityEnum.QAVG,
                                    AvgCalculationType.Arithmetic, null, null, null);
                                parameter.Details = new MeasurmentsParameterDetails(new CustomUnit(""), relatedMasterID.ToString("X"), "");
                            }
                        }
                    }
                    break;

                case PRMIDStructureType.Name:
                    parameterName = this.ReadString();

                    // A parameter given only by name is treated as REAL4.
                    parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName, FENROBEXType.REAL4, null, true, "");
                    break;

                case PRMIDStructureType.NameAndTypeStr:
                    parameterName = this.ReadString();
                    FENROBEXType type;
                    // The type is given as text naming a FENROBEXType member; anything else raises
                    // NotSupportedException.
                    if (Enum.TryParse(this.ReadString(), out type))
                    {
                        parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName, type, null, true, "");
                    }
                    else
                    {
                        throw new NotSupportedException("not support type");
                    }

                    // Unit text naming a UnitsEnum member becomes a standard unit; any other text
                    // becomes a custom unit.
                    string unit = this.ReadString();
                    UnitsEnum standartUnit;
                    UnitBase unitObject;
                    if (Enum.TryParse(unit, out standartUnit))
                    {
                        unitObject = new StandartUnits(standartUnit);
                    }
                    else
                    {
                        unitObject = new CustomUnit(unit);
                    }

                    // The last string is stored as the details' configuration name.
                    string cpnfigurationName = this.ReadString();

                    MeasurmentsParameterDetails measurmentsParameterDetails = new MeasurmentsParameterDetails(unitObject, cpnfigurationName, "");
                    parameter.Details = measurmentsParameterDetails;

                    break;

                // Same as the previous structure, with an alias string at the end.
                case PRMIDStructureType.NameAndTypeStrAndName:
                    parameterName = this.ReadString();
                    if (Enum.TryParse(this.ReadString(), out type))
                    {
                        parameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameterName, type, null, true, "");
                    }
                    else
                    {
                        throw new NotSupportedException("not support type");
                    }

                    string unit2 = this.ReadString();
                    if (Enum.TryParse(unit2, out standartUnit))
                    {
                        unitObject = new StandartUnits(standartUnit);
                    }
                    else
                    {
                        unitObject = new CustomUnit(unit2);
                    }

                    string cpnfigurationName2 = this.ReadString();

                    string alias = this.ReadString();

                    measurmentsParameterDetails = new MeasurmentsParameterDetails(unitObject, cpnfigurationName2, alias);
                    parameter.Details = measurmentsParameterDetails;

                    break;
                default:
                    throw new NotSupportedException();
            }

            // Nominal comes before timestamp, as for configuration parameters.
            if (isNominalFlagOn)
            {
                parameter.Nominal = this.ReadSingle();
            }

            if (isTimeFlagOn)
            {
                parameter.TimeStamp = this.ReadInt64();
            }

            return parameter;
        }

        /// <summary>
        /// the tiem stamp falf and param struc type
        /// </summary>
        /// <param name="isTimeFlagOn">out indicator if there is a time stamp on parameter</param>
        /// <param name="isNominalFlagOn">normalized on confog param</param>
        /// <param name="prmIDStructure">param id on the </param>
        private void GetTimeStampFlagAndParamStructType(out bool isTimeFlagOn, out bool isNominalFlagOn, out PRMIDStructureType prmIDStructure)
        {
            byte dataType = this.ReadByte();

            // Bit 7 timestamp, bit 6 nominal, low six bits structure type; a byte 0xC1 sets both
            // flags with structure 1.
            isTimeFlagOn = ((dataType & 0x80) == 0x80);
            isNominalFlagOn = ((dataType & 0x40) == 0x40);
            int structureType = dataType & 0x3F;

            if (!Enum.TryParse(structureType.ToString(), out prmIDStructure))
            {
                throw new InvalidCastException(typeof(PRMIDStructureType).ToString() + " - " + structureType.ToString());
            }
        }

        private UInt32 ReadByteAndUint32IfNeeded()
        {
            // One byte, or 0xFF followed by a UInt32: 0x10 gives 16 in one byte, while FF and a
            // UInt32 of 300 take five bytes.
            UInt32 valueLength = Convert.ToUInt32(this.ReadByte());
            if (valueLength == 0xFF)
            {
                valueLength = this.ReadUInt32();
            }

            return valueLength;
        }

        private T ReadAndConvertByteToEnum<T>() where T : struct
        {
            // The byte's decimal text is parsed with Enum.TryParse, so the enum value is the
            // byte's number.
            byte byteData = this.ReadByte();
            T retVal;
            if (!Enum.TryParse(byteData.ToString(), out retVal))
            {
                throw new InvalidCastException(typeof(T).ToString() + " - " + byteData.ToString());
            }

            return retVal;
        }

        private T ReadAndConvertUInt16ToEnum<T>() where T : struct
        {
            // Same with a UInt16, as used for record types and event classes.
            ushort byteData = this.ReadUInt16();
            T retVal;
            if (!Enum.TryParse(byteData.ToString(), out retVal))
            {
                throw new InvalidCastException(typeof(T).ToString() + " - " + byteData.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// read pqz status from pqz
        /// </summary>
        /// <returns>a pqz status</returns>
        private PQZStatus ReadPQZStatus()
        {
            // Uses the same one-byte-or-0xFF-escape encoding as ReadByteAndUint32IfNeeded.
            UInt32 pqzStatus = Convert.ToUInt32(this.ReadByte());
            if (pqzStatus == 0xff)
            {
                pqzStatus = this.ReadUInt32();
            }

            PQZStatus retVal;
            if (!Enum.TryParse(pqzStatus.ToString(), out retVal))
            {
                throw new InvalidCastException(typeof(PQZStatus).ToString() + " - " + pqzStatus.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// convert a byte array to a string, one character per byte
        /// </summary>
        /// <param name="values">the bytes to convert</param>
        /// <returns>the string</returns>
        private string ParseByteArrayToString(byte[] values)
        {
            // Each byte maps to the char with the same code, with no text decoding.
            StringBuilder builder = new StringBuilder();
            foreach (byte value in values)
            {
                char character = Convert.ToChar(value);
                builder.Append(character);
            }

            return builder.ToString();
        }

        #endregion //private methods

        #region private struct

        /// <summary>
        /// Values of the &lt;name:value&gt; fields of a request or response header; fields not
        /// present stay null.
        /// </summary>
        private struct AdditionalOptionalMessageHeaderFields
        {
            public string UserName;
            public string Password;
            public string RequestID;
            public string SessionID;
            public string DeviceID;
        }

        /// <summary>
        /// Optional chunk header extension values; null when their flag bit is clear.
        /// </summary>
        private struct ChunkDataHeaderExtensionFields
        {
            public UInt32? ConfigurationID;
            public PresetCodes PresetCodes;
            public UInt32? A2DNormalizationFactor;
        }

        /// <summary>
        /// Decoded chunk header byte.
        /// </summary>
        private struct ChunkDataHeaderFields
        {
            public DataChunkSyncQuality SyncQuality;
            public Boolean IsGeneratedByServer;
            public Boolean IsHeaderExtensionExists;
        }

        /// <summary>
        /// Optional channel header extension values, one per flag bit; null when the bit is clear.
        /// </summary>
        private struct DataChannelHeaderExtensionFields
        {
            public float? ToleranceAmp;
            public float? TolerancePhase;
            public UInt32? SyncronizationChannelNummber;
            public float? MultFactor;
            public float? DcOffset;
            public float? MultFactorHighRange;
            public float? DcOffsetHighRang;
            public float? MultFactorVI;
        }

        /// <summary>
        /// Decoded channel header byte.
        /// </summary>
        private struct DataChannelHeaderFields
        {
            public ChannelPQZTypeEnum ChannelType;
            public Boolean IsChannelsSyncronizer;
            public Boolean IsHeaderExtensionExists;
        }

        /// <summary>
        /// Values of the event index control byte; 3 means both indexes, system first.
        /// </summary>
        private enum EventIndexControl
        {
            NoneOfDeviceNorSystem = 0, DeviceIndex = 1, SystemIndex = 2, SystemAndDeviceIndex = 3
        }

        /// <summary>
        /// Values of the event structure byte that select the variant reader.
        /// </summary>
        private enum EventInnerStructureType
        {
            NonConfigurableEvent = 0,
            ConfigurableEvent = 1,
            ConfigurableEventWithActivateThreshold = 2,
            ConfigurableEventWithActivateThresholdAndDescription = 3,
            ConfigurableEventWithActivateThresholdAndEventSource = 4,
            ConfigurableEventWithActivateThresholdAndDescriptionAndEventSource = 5
        }

        /// <summary>
        /// get base configration flags from pqz
        /// </summary>
        private struct GetBaseConfigurationFlags
        {
            /// <summary>
            /// Flags from bits 2 and 3 of the get-base-configuration flags byte.
            /// </summary>
            public Boolean AllConf;
            public Boolean IsOnlyChangesNeeded;
        }

        /// <summary>
        /// Decoded get-base-data flags byte.
        /// </summary>
        private struct GetBaseDataFlags
        {
            public CalculationTypeEnum CalculationType;

            public Boolean IsRTA;

            public Boolean IsWishedNumOfPoints;

            public Boolean IsUTCOffset;

            public Boolean IsInfluencingEvents;

            public Boolean IsGetBaseDataFlagsExtensionExists;
        }

        /// <summary>
        /// Decoded get-base-data extension byte.
        /// </summary>
        private struct GetBaseDataFlagsExtension
        {
            public Boolean IsMaxNumOfPoints;

            public Boolean IsTimeZoneID;

            public Boolean IsMondayStartOfWeek;

            public Boolean IsByChannelFlaggingApproach;

            public Boolean IsSupportGroupFilter;
        }

        /// <summary>
        /// Result of ParseMessageType.
        /// </summary>
        private enum MessageType
        {
            Request,
            Response,
            Records,
            Unknown
        }

        /// <summary>
        /// Decoded chunk flags byte.
        /// </summary>
        private struct PQZChunkFlags
        {
            public BinaryCompressionType Compression;

            public Boolean IsSummaryExistsInFile;
        }

        /// <summary>
        /// Decoded record header indicator byte.
        /// </summary>
        private struct RecordHeaderIndicatorStructure
        {
            public Boolean DataLengthIndicator;

            public Boolean IsObjectIDBitOn;

            public Boolean IsCSUMIndicatorOn;

            public Boolean IsUserNameOn;
        }

        #endregion private struct
    }
}
