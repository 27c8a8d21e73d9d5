/*
 * Chains the records of a second PQDIF file onto an existing one in place. Each record starts with
 * a 64-byte header whose tag GUID gives the record type and whose link field holds the absolute
 * offset of the next record, with 0 marking the last. AppendPQDifBinaryFile finds the main file's
 * last link and copies each non-container record of the other file to the end of the main file,
 * rebasing its link. It then points the old last link at the first copied record. Both link
 * walking and record copying go through one ReadRecord, whose HeaderReadOption flags decide
 * whether it follows links, stops at a non-container record, or loads a record's bytes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using System.Diagnostics;
using System.IO;

namespace FENROBEX.PQDif
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "matching specs")]
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "matching specs")]
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "matching specs")]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "matching specs")]
    [SuppressMessage("Microsoft.Design", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "matching specs")]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "matching specs")]
    public class PQDifLinker
    {
        #region Const fields

        private const int SIZE_INT4 = 4; // int32
        private const int SIZE_GUID = 16;
        /// <summary>
        /// Smallest header size ReadRecord accepts for a record.
        /// </summary>
        private const int HEADER_SIZE = 16 * SIZE_INT4;  // [Guid RecordSignature, Guid RecordTag,...] = 64 bytes

        /// <summary>
        /// Header layout used throughout: tag GUID at 16, header size at 32, data size at 36,
        /// next-record link at 40.
        /// </summary>
        private const int HEAD_SIZE_OFFSET = 2 * SIZE_GUID;
        private const int DATA_SIZE_OFFSET = HEAD_SIZE_OFFSET + SIZE_INT4;
        private const int NEXT_RECORD_OFFSET = DATA_SIZE_OFFSET + SIZE_INT4;
        private const int HEADER_REC_TYPE_OFFSET = SIZE_GUID;

        /// <summary>
        /// Compared with tags built by new Guid(byte[]), which reads the first three GUID fields
        /// little-endian, so the file bytes must be in that order.
        /// </summary>
        private static readonly Guid TAG_CONTAINER = new Guid("89738606-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_DATASOURCE = new Guid("89738619-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_MONITORSETTINGS = new Guid("b48d858c-f5f5-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_OBSERVATION = new Guid("8973861a-f1c3-11cf-9d89-0080c72e70a3");

        #endregion

        public enum RecordType
        {
            Unknown = 0,
            Container = 1,
            RecDataSource = 2,
            RecMonitorSettings = 3,
            RecObservation = 4                        
        }

        /// <summary>
        /// ReadRecord tests FindLastRecordOffset and ReadRecord bitwise but
        /// FirstNonContainerRecordOffset by equality, so the last one takes effect only when passed
        /// alone.
        /// </summary>
        [Flags]
        public enum HeaderReadOption
        {
            None                          = 0x0000,
            FindLastRecordOffset          = 0x0001,
            FirstNonContainerRecordOffset = 0x0002,
            ReadRecord                    = 0x0004
        }        

        #region Private methods

        public void AppendPQDifBinaryFile(string sMainFilePath, string sFileToAppendPath)
        {
            // Passing -1 makes the full overload find the last record by walking the main file's
            // links.
            int lastRecordOffset = -1;
            AppendPQDifBinaryFile(sMainFilePath, sFileToAppendPath, ref lastRecordOffset);
        }

        /// <summary>
        /// lastRecordOffset is the absolute position of the link field in the main file's last
        /// record; 0 or less triggers a search, and on return it holds the link field of the last
        /// copied record so a later append to the same main file can skip that search.
        /// </summary>
        public void AppendPQDifBinaryFile(string sMainFilePath, string sFileToAppendPath, ref int lastRecordOffset)
        {
            #region Preconditions

            if (String.IsNullOrEmpty(sMainFilePath))
            {
                throw new ArgumentNullException(sMainFilePath);
            }
            if (!(File.Exists(sMainFilePath)))
            {
                throw new FileNotFoundException("AppendPQDifFiles: main file does NOT exist", sMainFilePath);
            }
            // A missing or unnamed file to append is not an error: the method returns without
            // opening the main file.
            if ((String.IsNullOrEmpty(sFileToAppendPath)) || (!(File.Exists(sFileToAppendPath))))
            {
                return;
            }

            #endregion

            FileInfo mainFile = new FileInfo(sMainFilePath);
            // The length before appending is where the first copied record will start;
            // Convert.ToInt32 throws OverflowException for files of 2 GiB or more.
            int mainFileDataSize = Convert.ToInt32(mainFile.Length);

            FileInfo fileToAppend = new FileInfo(sFileToAppendPath);

            // FileShare.None keeps other handles out of the main file while links are rewritten.
            using (Stream mainFileStream = mainFile.Open
                (
                    FileMode.Open,
                    FileAccess.ReadWrite,
                    FileShare.None
                ))
            {
                if (lastRecordOffset <= 0)
                    lastRecordOffset = FindLastRecord(mainFileStream);

                // Existing bytes are changed only at lastRecordOffset; everything else is appended
                // here.
                mainFileStream.Seek(0, SeekOrigin.End); // switch to end of stream

                bool somethingWasWritenToMainFile = false;

                using (Stream inputFileStream = fileToAppend.OpenRead())
                {
                    RecordType recordType;
                    bool hasMoreRecords;
                    int nextRecordOffset = 0;
                    int appendedDataSize = 0;
                    int newDataSize = 0;
                    int lastWrittenRecordPosition = 0;
                    do
                    {
                        // Loads the record at the input stream's current position and leaves
                        // nextRecordOffset at its end, so records are taken back to back from
                        // offset 0.
                        byte[] recordBuff = ReadRecord
                            (
                                inputFileStream,
                                ref nextRecordOffset,
                                out recordType,
                                out hasMoreRecords
                            );

                        // continue in a do-while jumps to the hasMoreRecords test; an invalid
                        // record size sets it false and ends the copy.
                        if (recordBuff == null)
                            continue;

                        // Container records are not copied, but their length is kept so later
                        // links can be shifted back by it.
                        if (recordType == RecordType.Container)
                        {
                            appendedDataSize += recordBuff.Length;

                            continue;
                        }
                        else
                        {
                            // Record Data Size -> mainFileDataSize + appendedDataSize
                            int offsetToNextRecord = BitConverter.ToInt32(recordBuff, NEXT_RECORD_OFFSET);

                            // A link of 0 stays 0, so the last copied record still ends the chain.
                            if (offsetToNextRecord > 0)
                            {
                                // Rebases a source-file link into the main file: with a 1000-byte
                                // main file and a 200-byte container, a link of 500 becomes 500 +
                                // 1000 - 200 = 1300, which is where that record lands when the
                                // copied records follow one another as in the source.
                                newDataSize = offsetToNextRecord + mainFileDataSize - appendedDataSize;
                                byte[] newDataSizeBuff = BitConverter.GetBytes(newDataSize);
                                for (int i = 0; i < newDataSizeBuff.Length; i++)
                                {
                                    recordBuff[NEXT_RECORD_OFFSET + i] = newDataSizeBuff[i];
                                }
                            }

                            // Remembered before writing so its link field can become the next
                            // append's starting point.
                            lastWrittenRecordPosition = Convert.ToInt32(mainFileStream.Position);
                            WriteRecord(mainFileStream, recordBuff);

                            somethingWasWritenToMainFile = true;
                        }
                    } while (hasMoreRecords);

                    // If only containers or invalid records were read, the main file's chain is
                    // left unchanged.
                    if (somethingWasWritenToMainFile)
                    {
                        // a link in lastRecord -> to a last record of mainFile
                        mainFileStream.Seek(lastRecordOffset, SeekOrigin.Begin);
                        mainFileStream.Write(BitConverter.GetBytes(mainFileDataSize), 0, SIZE_INT4); // it points to the 1st record of fileToAppend

                        {
                            // This becomes the link field of the last copied record. It is used
                            // by the next append.
                            lastRecordOffset = lastWrittenRecordPosition + NEXT_RECORD_OFFSET;
                        }
                    }
                }
            }
        }

        private int FindLastRecord(Stream stream)
        {
            return FindInHeader(stream, HeaderReadOption.FindLastRecordOffset);
        }

        /// <summary>
        /// Inspects only the record at offset 0: the result is 0 if it is not a container,
        /// otherwise that container's link.
        /// </summary>
        private int FindFirstNonContainerRecord(Stream stream)
        {
            return FindInHeader(stream, HeaderReadOption.FirstNonContainerRecordOffset);
        }

        /// <summary>
        /// With FindLastRecordOffset, returns the position of the last record's link field. For
        /// example, records at 0, 300 and 900, where the link at 900 is 0, give 940. Other options
        /// return nextRecordOffset as ReadRecord leaves it.
        /// </summary>
        private int FindInHeader(Stream stream, HeaderReadOption searchOption)
        {
            int nextRecordOffset = 0;
            int firstNonContainerRecordOffset;
            bool hasMoreRecords;
            RecordType recordType;

            ReadRecord
            (
                stream,
                searchOption,
                ref nextRecordOffset,
                out firstNonContainerRecordOffset,
                out recordType,
                out hasMoreRecords
            );

            switch (searchOption)
            {
                case PQDifLinker.HeaderReadOption.FindLastRecordOffset:
                    return nextRecordOffset + NEXT_RECORD_OFFSET;

                default:
                    return nextRecordOffset;
            }
        }

        private byte[] ReadRecord(Stream stream, ref int position, out RecordType recordType, out bool hasMoreRecords)
        {
            int firstNonContainerRecordOffset;

            return ReadRecord
            (
                stream,
                PQDifLinker.HeaderReadOption.ReadRecord,
                ref position,
                out firstNonContainerRecordOffset,
                out recordType,
                out hasMoreRecords
            );
        }

        /// <summary>
        /// The loop body runs once unless FindLastRecordOffset is set; then it follows links until
        /// one is 0, leaving nextRecordOffset at the last record's start. Nothing is loaded and
        /// null is returned unless the ReadRecord flag is set.
        /// </summary>
        private byte[] ReadRecord(Stream stream, HeaderReadOption option, ref int nextRecordOffset, out int firstNonContainerRecordOffset, out RecordType recordType, out bool hasMoreRecords)
        {
            firstNonContainerRecordOffset = 0;
            recordType = RecordType.Unknown;
            hasMoreRecords = true;
            byte[] buff = new byte[SIZE_INT4];
            byte[] dataBuff = new byte[SIZE_GUID];

            byte[] recordBuff = null;

            Guid recordTagValue;

            int nextRecordOffsetValue = 0;

            // Extraction starts from this entry position, not from nextRecordOffset, so the
            // caller's stream position decides which record is loaded.
            long recordBeginningPosition = stream.Position;

            do
            {
                stream.Seek(nextRecordOffset + HEADER_REC_TYPE_OFFSET, SeekOrigin.Begin);

                stream.Read(dataBuff, 0, SIZE_GUID);

                recordTagValue = new Guid(dataBuff);

                if (recordTagValue == TAG_CONTAINER)
                {
                    recordType = RecordType.Container;
                }
                else
                {
                    // Tags other than the three known ones leave recordType Unknown yet are
                    // handled as non-container records.
                    if (recordTagValue == TAG_REC_DATASOURCE)
                    {
                        recordType = RecordType.RecDataSource;
                    }
                    else if (recordTagValue == TAG_REC_MONITORSETTINGS)
                    {
                        recordType = RecordType.RecMonitorSettings;
                    }
                    else if (recordTagValue == TAG_REC_OBSERVATION)
                    {
                        recordType = RecordType.RecObservation;
                    }

                    // Updated for each non-container record seen, so after a full walk it holds
                    // the last one.
                    firstNonContainerRecordOffset = nextRecordOffset;

                    if (option == HeaderReadOption.FirstNonContainerRecordOffset)
                    {
                        break;
                    }
                }

                stream.Seek(nextRecordOffset + NEXT_RECORD_OFFSET, SeekOrigin.Begin);
                stream.Read(buff, 0, SIZE_INT4);
                nextRecordOffsetValue = BitConverter.ToInt32(buff, 0);

                // A positive link moves to the next record; otherwise hasMoreRecords becomes false
                // and nextRecordOffset keeps the current record's start.
                if (nextRecordOffsetValue > 0)
                {
                    nextRecordOffset = nextRecordOffsetValue;
                }
                else
                {
                    hasMoreRecords = false;
                }

            } while ((option & HeaderReadOption.FindLastRecordOffset) != 0 && nextRecordOffsetValue != 0);

            #region Extracting the record

            if ((option & HeaderReadOption.ReadRecord) != 0)
            {
                int recordBufferSize;
                int dataBufferSize;
                stream.Seek(recordBeginningPosition + HEAD_SIZE_OFFSET, SeekOrigin.Begin);
                stream.Read(buff, 0, SIZE_INT4);
                recordBufferSize = BitConverter.ToInt32(buff, 0);

                stream.Seek(recordBeginningPosition + DATA_SIZE_OFFSET, SeekOrigin.Begin);
                stream.Read(buff, 0, SIZE_INT4);
                dataBufferSize = BitConverter.ToInt32(buff, 0);

                // Summed as long so two large Int32 sizes cannot overflow before the comparison
                // with the remaining stream length.
                long recordTotalSize = (long)recordBufferSize + dataBufferSize;
                // Rejects a header shorter than 64 bytes, a negative data size, or a record
                // running past the end of the stream; returning null with hasMoreRecords false
                // ends the caller's loop.
                if (recordBufferSize < HEADER_SIZE || dataBufferSize < 0 || recordTotalSize > stream.Length - recordBeginningPosition)
                {
                    Trace.TraceError("PQDifLinker: Invalid record size, header: {0}, data: {1}", recordBufferSize, dataBufferSize);
                    hasMoreRecords = false;
                    return null;
                }

                stream.Seek(recordBeginningPosition, SeekOrigin.Begin);
                recordBuff = new byte[recordBufferSize + dataBufferSize];

                int dataRead;
                if ((dataRead = stream.Read(recordBuff, 0, recordBuff.Length)) != recordBuff.Length)
                {
                    Trace.TraceError("PQDifLinker: Stream read error, expected: {0}, read: {1}", recordBuff.Length, dataRead);
                    return null;
                }

                // The position after the record replaces the link read above, so the next call
                // starts right after this record rather than at its link target.
                nextRecordOffset = Convert.ToInt32(stream.Position);
            }
            #endregion

            return recordBuff;
        }

        private void WriteRecord(Stream stream, byte[] bufRecord)
        {
            // Writes at the current position, which the append loop keeps at the end of the main
            // file.
            stream.Write(bufRecord, 0, bufRecord.Length);
        }

        #endregion
    }
}
