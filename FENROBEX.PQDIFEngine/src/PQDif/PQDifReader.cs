/*
 * A BinaryReader that walks PQDIF records by following the absolute link to the next record stored
 * in each header. GetNextRecord reads container, data source and monitor settings records until it
 * reaches an observation, keeping the latest of each type in fields. It then returns them together
 * with that observation. A container record sets the compression style and algorithm that Read
 * applies to the bodies of the records after it, so record order changes how bodies are decoded.
 * Bodies are parsed into element collections of fixed 28-byte entries, and nested collections are
 * handled by recursion with a guard against cycles.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FENROBEX.PQDif.Common;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDif.Reader;
using FENROBEX.Compression.Zlib;
using System.Linq.Expressions;
using Tags = FENROBEX.PQDif.Common.Tags;

#endregion

namespace FENROBEX.PQDif
{
    public class PQDIFReader : BinaryReader
    {
        #region Private members

        /// <summary>
        /// Compression settings taken from the latest container record. Read consults them before
        /// decoding each body, and InitStructure sets both to none.
        /// </summary>
        private CompressionAlgorihtmID _CompressAlgID;
        private CompressionStyleID _CompressStyleID;
        private PQDIFContainerRecord _CurrentContainerDataRecord;
        private PQDIFDataSourceRecord _CurrentDataSourceRecord;
        private PQDIFMonitorRecord _CurrentMonitorRecord;
        /// <summary>
        /// Absolute stream offset of the next record header, copied from the last header read.
        /// Before the first read its zero means the start of the stream; after that, zero means the
        /// chain has ended.
        /// </summary>
        private int _LinkToNextRecord;
        /// <summary>
        /// Tells the starting zero link, which means offset 0, apart from a zero link read from a
        /// header, which ends the chain.
        /// </summary>
        private bool _IsFirstRecordRead = true;
        /// <summary>
        /// Body offsets of collections currently being parsed. ParseDataRecordCollection adds an
        /// offset on entry and removes it in finally, so a nested collection that points back at an
        /// enclosing one is rejected instead of recursing without end.
        /// </summary>
        private readonly HashSet<long> _OpenCollectionOffsets = new HashSet<long>();

        #endregion

        #region Constructor

        /// <summary>
        /// Bytes come from the StreamReader's underlying stream, not through its text decoding. The
        /// Unicode encoding only affects BinaryReader's own char and string reads.
        /// </summary>
        public PQDIFReader(StreamReader StreamReader, bool TryRecover)

            : base(StreamReader.BaseStream, System.Text.Encoding.Unicode)
        {
            // TryRecover goes into PQDifUtils.RECOVER_FAULTS, which is set through the type name
            // and so is shared with every other reader.
            InitStructure(TryRecover);
        }

        #endregion

        #region Record Read

        /// <summary>
        /// Returns the next observation with the most recently seen container, data source and
        /// monitor records. Those may come from earlier calls. It returns null when the chain has
        /// ended or a blank header is met.
        /// </summary>
        public PQDIFRecord GetNextRecord()
        {
            Tags.PQDIFTag nextTagInCollection = Tags.PQDIFTag.tagContainer;

            if (_IsFirstRecordRead == false && _LinkToNextRecord == 0)
            {
                // end of records encountered
                return null;
            }
            _IsFirstRecordRead = false;

            var observationRecord = new PQDIFObservationRecord();

            var isDataSourceRead = false;
            // The starting value tagContainer only forces the first pass. The loop repeats while
            // the record just read was a container, data source or monitor record, and ends after
            // an observation is stored.
            while (nextTagInCollection == Tags.PQDIFTag.tagContainer ||
                   nextTagInCollection == Tags.PQDIFTag.tagRecDataSource ||
                   nextTagInCollection == Tags.PQDIFTag.tagRecMonitorSettings)
            {
                // Seeks to the absolute link offset (0 on the first call) and reads one
                // standard-size header. Headers are never decompressed.
                PQDifBinaryRecordHeader recordHeader =
                    ReadRecordHeader(PQDifUtils.HEADER_SIZE_IN_BYTES,
                                     _LinkToNextRecord);

                if (Tags.PQDIFTag.tagBlank == PQDifUtils.TagsFactory.GetPQDIFTag(recordHeader.TagRecordType))
                {
                    return null;
                }

                // A null index reads the body from where the header read left the stream. It is
                // decoded with the compression settings in effect before this record, so a
                // container's own body uses the previous container's settings.
                PQDifElementCollection record =
                    ReadDataRecordCollection(null, recordHeader.DataSize, 0);

                // A record GUID unknown to the tag factory stops reading with a plain Exception
                // rather than PQDIFException.
                if (PQDifUtils.TagsFactory.ContainsGuid(recordHeader.TagRecordType))
                {
                    nextTagInCollection = PQDifUtils.TagsFactory.GetPQDIFTag(recordHeader.TagRecordType);
                }
                else
                {
                    throw new Exception("Record tag is not valid! Should be DataSource, Container, Monitor ar Observation.");
                }

                switch (nextTagInCollection)
                {
                    case Tags.PQDIFTag.tagRecDataSource:
                        _CurrentDataSourceRecord = new PQDIFDataSourceRecord(null, null);
                        _CurrentDataSourceRecord.SetDataCollection(record);
                        // Lets the result tell whether this call read a fresh data source record
                        // or is reusing one from an earlier call.
                        isDataSourceRead = true;
                        break;
                    case Tags.PQDIFTag.tagRecMonitorSettings:
                        _CurrentMonitorRecord = new PQDIFMonitorRecord();
                        _CurrentMonitorRecord.SetChannelSettingsArray(record);
                        break;
                    // New compression settings apply to the bodies of the records that follow, not
                    // to this container's body, which was already read above.
                    case Tags.PQDIFTag.tagContainer:
                        _CurrentContainerDataRecord = ParseContainerDataRecord(record);
                        _CompressAlgID = _CurrentContainerDataRecord.CompressionAlgorithmID;
                        _CompressStyleID = _CurrentContainerDataRecord.CompressionStyleID;
                        break;
                    case Tags.PQDIFTag.tagRecObservation:
                        observationRecord.SetObservationElements(record);
                        break;
                    default:
                        throw new PQDIFException("Invalid record type - " + nextTagInCollection);
                }

                // The chain is advanced before the loop test, so the next call resumes right after
                // the observation just read.
                _LinkToNextRecord = recordHeader.LinkToNexRecord;
            }

            if (nextTagInCollection != Tags.PQDIFTag.tagRecObservation)
            {
                throw new PQDIFException("Observation record not found!");
            }

            // Each result carries exactly one observation, wrapped in a list.
            var observationRecords = new List<PQDIFObservationRecord>();
            observationRecords.Add(observationRecord);

            var record1 = new PQDIFRecord(_CurrentContainerDataRecord,
                                      _CurrentDataSourceRecord,
                                      _CurrentMonitorRecord,
                                      observationRecords, isDataSourceRead);

            return record1;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Property IsEOF.
        /// </summary>
        public bool IsEOF
        {
            get
            {
                // Based on the stream position left by the last read, not on the link chain. It
                // can therefore disagree with the link-based end that GetNextRecord checks.
                if (this.BaseStream.Length <= this.BaseStream.Position)
                    return true;

                return false;
            }
        }

        /// <summary> 
        ///  Percentage of file read.
        /// </summary>
        public double PercentRead
        {
            get
            {
                // A fraction, not a percentage. For example, position 512 in a 2048-byte stream
                // gives 0.25, and a zero-length stream gives NaN from 0/0.
                return (double)this.BaseStream.Position/(double)this.BaseStream.Length;
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        ///  Return only data source record from the file.
        /// </summary>
        /// <returns></returns>
        public PQDIFDataSourceRecord GetDataSourceRecotd()
           {
               // Walks the chain from the current link and skips other record types until it finds
               // a data source record, reaches the stream end, or meets a zero link. Container
               // records passed on the way do not update the compression settings.
               PQDIFDataSourceRecord dataSourceRecord = null;
               Tags.PQDIFTag nextTagInCollection = Tags.PQDIFTag.tagContainer;
               while (dataSourceRecord == null && IsEOF == false)
               {
                   PQDifBinaryRecordHeader recordHeader =
                       ReadRecordHeader(PQDifUtils.HEADER_SIZE_IN_BYTES,
                                        _LinkToNextRecord);

                   // A blank header ends the search with null, even if a data source record lies
                   // further along the chain.
                   if (Tags.PQDIFTag.tagBlank == PQDifUtils.TagsFactory.GetPQDIFTag(recordHeader.TagRecordType))
                   {
                       return null;
                   }

                   PQDifElementCollection record =
                       ReadDataRecordCollection(null, recordHeader.DataSize, 0);

                   if (PQDifUtils.TagsFactory.ContainsGuid(recordHeader.TagRecordType))
                   {
                       nextTagInCollection = PQDifUtils.TagsFactory.GetPQDIFTag(recordHeader.TagRecordType);
                   }
                   else
                   {
                       throw new Exception(
                           "Record tag is not valid! Should be DataSource, Container, Monitor ar Observation.");
                   }

                   if (nextTagInCollection == Tags.PQDIFTag.tagRecDataSource)
                   {
                       dataSourceRecord = new PQDIFDataSourceRecord(null, null);
                       dataSourceRecord.SetDataCollection(record);
                   }

                   // The link is advanced even after a match, so a later GetNextRecord continues
                   // after the data source record instead of reading it again.
                   _LinkToNextRecord = recordHeader.LinkToNexRecord;
                   if (_LinkToNextRecord == 0)
                   {
                       // end of records encountered
                       break;
                   }
               }
               return dataSourceRecord;
           }

        #endregion

        #region Private Functions

        /// <summary>
        /// Parse Container Record.
        /// </summary>
        /// <param name="ContainerDataCollection"></param>
        /// <returns></returns>
        private PQDIFContainerRecord ParseContainerDataRecord(PQDifElementCollection ContainerDataCollection)
        {
            var record = new PQDIFContainerRecord();
            try
            {
                // Any failure while filling the record is rethrown as PQDIFException, with the
                // original exception kept as the inner exception.
                record.SetDataCollection(ContainerDataCollection);
            }
            catch (Exception exception)
            {
                throw new PQDIFException("Fail to create container data collection!", exception);
            }
            return record;
        }

        /// <summary>
        /// Create Data Source Object from Collection
        /// </summary>
        /// <param name="DataSourceCollection"></param>
        /// <returns></returns>
        private PQDIFDataSourceRecord ParseDataSourceRecord(PQDifElementCollection DataSourceCollection)
        {
            var record = new PQDIFDataSourceRecord(null, null);
            try
            {
                // Same wrapping as for container records: failures become PQDIFException carrying
                // the cause.
                record.SetDataCollection(DataSourceCollection);
            }
            catch (Exception exception)
            {
                throw new PQDIFException("Fail to parse Data Source record!", exception);
            }

            return record;
        }

        /// <summary>
        /// Init members.
        /// </summary>
        private void InitStructure(bool RecoverFaults)
        {
            // Resets the reader to no compression and to starting at offset 0 with no record read
            // yet.
            _CompressAlgID = CompressionAlgorihtmID.ID_COMP_ALG_NONE;
            _CompressStyleID = CompressionStyleID.ID_COMP_STYLE_NONE;
            _LinkToNextRecord = 0;

            _IsFirstRecordRead = true;

            PQDifUtils.RECOVER_FAULTS = RecoverFaults;
        }

        /// <summary>
        /// Read all bytes from a Stream.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="SizeOFBytesArray"></param>
        /// <returns></returns>
        private byte[] ReadFully(Stream input, int SizeOFBytesArray)
        {
            // Reads in chunks of SizeOFBytesArray until Read returns 0, so the result holds the
            // whole rest of the stream whatever the chunk size. A size of 0 makes every read
            // return 0, which ends the loop at once.
            var buffer = new byte[SizeOFBytesArray];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Read DataRecord Header from a stream
        /// </summary>
        /// <param name="DataSize">Size of the header to read.</param>
        /// <returns></returns>
        private PQDifBinaryRecordHeader ReadRecordHeader(int DataSize, int Index)
        {
            // Requests smaller than the standard header size are rejected.
            if (DataSize < PQDifUtils.HEADER_SIZE_IN_BYTES)
                throw new ArgumentOutOfRangeException("Requested header size is larger then default header size - 64 bytes");

            // This bound is checked against the current position, before the seek to Index below.
            if (this.BaseStream.Position + DataSize > this.BaseStream.Length)
                throw new ArgumentOutOfRangeException("Requested header size out of limit");

            // Header offsets are absolute from the start of the stream.
            this.BaseStream.Position = Index;
            
            byte[] recordHeaderBytesArray;
            
            Read(out recordHeaderBytesArray, 0, DataSize, false);

            return PQDifReaderUtils.ParseRecordHeader(recordHeaderBytesArray);
        }

        private PQDifElementCollection ReadDataRecordCollection(int? Index, int DataSize, long BodyRecordOffset)
        {
            // A null Index reads from the current position. BodyRecordOffset is where the element
            // count sits inside the decoded buffer.
            if (Index != null)
            {
                BaseStream.Position = Index.Value;
            }

            byte[] dataBytesArray;
            Read(out dataBytesArray, 0, DataSize, true);

            return ParseDataRecordCollection(dataBytesArray, BodyRecordOffset);
        }

        private byte[] ReadBytes(byte[] BytesArray, int Index, int NumberOfBytes)
        {
            // Clamps the count to the bytes left after Index. For example, a 100-byte array with
            // Index 90 and 20 requested gives 10 bytes. An Index past the end makes the count
            // negative, and the allocation then throws.
            if (NumberOfBytes > BytesArray.Length - Index)
            {
                NumberOfBytes = BytesArray.Length - Index;
            }
            var valueBytesArray = new byte[NumberOfBytes];
            Array.Copy(BytesArray, Index, valueBytesArray, 0, NumberOfBytes);
            return valueBytesArray;
        }

        /// <summary>
        /// Read and Pasrse Binary record to DataRecord Collection.
        /// </summary>
        /// <returns></returns>
        private PQDifElementCollection ParseDataRecordCollection(byte[] DataRecordBytesArray, long BodyRecordOffset)
        {
            // Add returns false if this offset is already open further up the recursion, which
            // means the data loops back on itself.
            if (!_OpenCollectionOffsets.Add(BodyRecordOffset))
            {
                throw new PQDIFException("Nested collection refers to an enclosing collection");
            }

            try
            {
                var lengthBuffer = new byte[4];

                long offset = BodyRecordOffset;
                int numElements = 0;

                // The layout is a 4-byte element count followed by fixed 28-byte element entries.
                Array.Copy(DataRecordBytesArray, offset, lengthBuffer, 0, 4);
                offset += 4;
                numElements = BitConverter.ToInt32(lengthBuffer, 0);
 
                var dataCollection = new PQDifElementCollection();
                // The loop also stops when a whole entry no longer fits. For example, a count of
                // 10 in a 100-byte buffer at offset 0 gives entries at 4, 32 and 60; the next one
                // at 88 would need 116 bytes, so only three are parsed.
                for (int recordIndex = 0;
                     recordIndex < numElements && offset + 28 <= DataRecordBytesArray.Length;
                     recordIndex++)
                {
                    // Any exception from one element, including a nested collection's cycle error,
                    // is swallowed and only that element is dropped. Unknown tags come back as
                    // null and are skipped as well.
                    try
                    {
                        PQDifElement element = ParseDataElement(DataRecordBytesArray, offset, BodyRecordOffset);

                        if (element != null)
                        {
                           dataCollection.Add(element);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Entries have a fixed width, and values that do not fit are stored elsewhere
                    // by offset, so the step is the same whether or not parsing succeeded.
                    offset += 28;
                }
                return dataCollection;
            }
            finally
            {
                // Removing the offset in finally lets sibling collections that share an offset
                // still be parsed once this branch has returned or failed.
                _OpenCollectionOffsets.Remove(BodyRecordOffset);
            }
        }

        /// <summary>
        /// Read and Parse a single DataElement from a binary Stream
        /// </summary>
        /// <returns></returns>
        private PQDifElement ParseDataElement(byte[] DataElementBytesArray, long Index, long BodyRecordOffset)
                {
            // Entry layout: a 16-byte tag GUID, then one byte each for element type, physical
            // type, embedded flag and a skipped byte, then either the embedded value bytes or a
            // 4-byte offset and a 4-byte length.
            Guid recordTag;
            RecordType recordType;
            PhysicalDataType physicalDataType = PhysicalDataType.NONE;
            bool isEmbedded = false;

            var tempValue = new byte[PQDifUtils.GUID_SIZE_IN_BYTES];
            Array.Copy(DataElementBytesArray, Index, tempValue, 0, PQDifUtils.GUID_SIZE_IN_BYTES);
            recordTag = new Guid(tempValue);
            Index += PQDifUtils.GUID_SIZE_IN_BYTES;

            Tags.PQDIFTag tagType;

            // Unknown tags give null, and the caller drops them.
            if (PQDifUtils.TagsFactory.TryGetPQDIFTag(recordTag, out tagType) == false)
            {
                return null;
            }

            recordType = PQDifReaderUtils.GetRecordType(DataElementBytesArray[Index]);
            Index++;

            byte typeGuidByte = DataElementBytesArray[Index];

            // A new lookup table is built and filled for every element parsed.
            var pdTypes = new PhysicalDataTypes();
            pdTypes.PopulatePhysicalDataType();
            physicalDataType = pdTypes.GetPhysicalDataType(typeGuidByte);

            Index++;

            try
            {
                // Any nonzero byte counts as embedded.
                isEmbedded = (Convert.ToBoolean(DataElementBytesArray[Index]));
                Index++;
            }
            catch (Exception argEx)
            {
                throw new ArgumentException("Is embeded is not valid argument, PQDifReader/ReadCollectionElement !", argEx);
            }            

            // This byte is read and not used.
            _ = DataElementBytesArray[Index];
            Index++;

            IPQDIFData valueData;
            int length;
            if (isEmbedded)
            {
                var embeddedValueBytesArray = new byte[PQDifUtils.VALUE_EMBEDDED_LENGTH_IN_BYTES];
                Array.Copy(DataElementBytesArray, Index, embeddedValueBytesArray, 0, 
                    PQDifUtils.VALUE_EMBEDDED_LENGTH_IN_BYTES);

                Index += PQDifUtils.VALUE_EMBEDDED_LENGTH_IN_BYTES;

                valueData = PQDifReaderUtils.BuildValueData(physicalDataType, embeddedValueBytesArray, recordType);
            }
            else
            {
                var dataTemp = new byte[4];
                Array.Copy(DataElementBytesArray, Index, dataTemp, 0, 4);
                // The offset and length point into this same record buffer. ReadBytes clamps the
                // length to the end of the buffer.
                var offset = BitConverter.ToInt32(dataTemp, 0);
                Index += 4;

                Array.Copy(DataElementBytesArray, Index, dataTemp, 0, 4);
                length = BitConverter.ToInt32(dataTemp, 0);
                Index += 4;

                if (recordType != RecordType.Collection)
                {
                    var valueBytesArray = ReadBytes(DataElementBytesArray, offset, length);
                    valueData = PQDifReaderUtils.BuildValueData(physicalDataType, valueBytesArray, recordType);
                }
                else
                {
                    // Nested collection offsets are measured from the start of the record buffer,
                    // not from the enclosing collection, which is why the base is reset to 0
                    // before the offset is added.
                    BodyRecordOffset = 0;
                    valueData = ParseDataRecordCollection(DataElementBytesArray, (int)BodyRecordOffset + offset);
                }
            }

            var element = new PQDifElement(PQDifUtils.TagsFactory.GetPQDIFTag(recordTag));
            element.SetData(valueData);

            return element;
        }

        /// <summary>
        /// Read Binary data from Stream
        /// </summary>
        /// <returns></returns>
        private  void Read(out byte[] buffer, int index, int count, bool DoUncompress)
        {
            buffer = null;

            // Negative sizes from a corrupt header stop here with PQDIFException.
            if (count < 0)
            {
                throw new PQDIFException("Invalid record size - " + count);
            }

            // A count past the end of the stream is cut to what remains, so a truncated file
            // yields a short buffer rather than an exception at this point.
            long available = this.BaseStream.Length - this.BaseStream.Position;
            if (count > available)
            {
                count = (int)Math.Max(0, available);
            }

            var tempBytesArray = new byte[count];
            base.Read(tempBytesArray, index, count);

            // Only record bodies ask for decompression; headers pass false.
            if (DoUncompress)
            {
                switch (_CompressStyleID)
                {
                    // Style values not listed in this switch leave the bytes unchanged.
                    case CompressionStyleID.ID_COMP_STYLE_NONE:
                        // not compressed
                        break;
                    // Record-level zlib inflates each body on its own. If the algorithm is none
                    // the bytes pass through unchanged, and any other algorithm throws.
                    case CompressionStyleID.ID_COMP_STYLE_RECORDLEVEL:
                        if (_CompressAlgID == CompressionAlgorihtmID.ID_COMP_ALG_ZLIB)
                        {
                            byte[] uncompressed;
                            try
                            {
                                uncompressed = ZLibWrapper.Uncompress(tempBytesArray);
                            }
                            catch (Exception exception)
                            {
                                throw new PQDIFException("Fail to uncompress data", exception);    
                            }

                            tempBytesArray = uncompressed;
                            break;
                        }
                        if (_CompressAlgID != CompressionAlgorihtmID.ID_COMP_ALG_NONE)
                        {
                            throw new Exception("Not implement compression ! (" + _CompressAlgID + ")");
                        }
                        break;

                    // Whole-file compression is rejected when the first record body is read under
                    // that style.
                    case CompressionStyleID.ID_COMP_STYLE_TOTALFILE:
                        throw new Exception("Total file compression isnt supported");
                }
            }

            buffer = tempBytesArray;
        }

        #endregion
    }
}
