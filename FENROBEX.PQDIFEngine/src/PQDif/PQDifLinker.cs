using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace FENROBEX.PQDif
{
    /// <summary>
    /// Helper class for linking binary PQDIF files.
    /// </summary>
    public class PQDifLinker
    {
        public enum RecordType
        {
            Unknown = 0,
            Container = 1,
            RecDataSource = 2,
            RecMonitorSettings = 3,
            RecObservation = 4
        }

        [Flags]
        public enum HeaderReadOption
        {
            None = 0x00,
            FindLastRecordOffset = 0x01,
            FirstNonContainerRecordOffset = 0x02,
            ReadRecord = 0x04
        }

        private const int SIZE_INT4 = 4;
        private const int SIZE_GUID = 16;

        private const int HEADER_SIZE = 64;
        private const int HEAD_SIZE_OFFSET = 32;
        private const int DATA_SIZE_OFFSET = 36;
        private const int NEXT_RECORD_OFFSET = 40;
        private const int HEADER_REC_TYPE_OFFSET = 16;

        private static readonly Guid TAG_CONTAINER = new Guid("89738606-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_DATASOURCE = new Guid("89738619-f1c3-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_MONITORSETTINGS = new Guid("b48d858c-f5f5-11cf-9d89-0080c72e70a3");
        private static readonly Guid TAG_REC_OBSERVATION = new Guid("8973861a-f1c3-11cf-9d89-0080c72e70a3");

        /// <summary>
        /// Appends content of a PQDIF binary file to the main PQDIF file.
        /// </summary>
        /// <remarks>
        /// <para>This method searches File2 for container records. If found, it 
        /// appends the binary data to the MainFilePath PQDIF file
        /// which should only have the standard 64-bytes header record and no other records.
        /// The container records in File2 are adjusted so that the header
        /// offset and length of the container header are not overlapping with
        /// the data segment.
        /// </para>
        /// <para>This method can be used to merge data from multiple PQDIF
        /// files into the main PQDIF file.
        /// </para>
        /// </remarks>
        /// <param name="sMainFilePath">MainFilePath path to a PQDIF binary file</param>
        /// <param name="sFileToAppendPath">path to a PQDIF binary file to be appended to the MainFilePath</param>
        /// <exception cref="System.ArgumentNullException">MainFilePath value = null</exception>
        /// <exception cref="System.IO.FileNotFoundException">MainFilePath file not found</exception>
        public void AppendPQDifBinaryFile(string sMainFilePath, string sFileToAppendPath)
        {
            int lastRecordOffset = -1;
            AppendPQDifBinaryFile(sMainFilePath, sFileToAppendPath, ref lastRecordOffset);
        }

        /// <summary>
        /// Appends content of a PQDIF binary file to the main PQDIF file.
        /// </summary>
        /// <remarks>
        /// <para>This method searches File2 for container records. If found, it 
        /// appends the binary data to the MainFilePath PQDIF file
        /// which should only have the standard 64-bytes header record and no other records.
        /// The container records in File2 are adjusted so that the header
        /// offset and length of the container header are not overlapping with
        /// the data segment.
        /// </para>
        /// <para>This method can be used to merge data from multiple PQDIF
        /// files into the main PQDIF file.
        /// </para>
        /// </remarks>
        /// <param name="sMainFilePath">MainFilePath path to a PQDIF binary file</param>
        /// <param name="sFileToAppendPath">path to a PQDIF binary file to be appended to the MainFilePath</param>
        /// <param name="lastRecordOffset">pointer to the last record that needs change after linking the MainFilePath with File2</param>
        /// <exception cref="System.ArgumentNullException">MainFilePath value = null</exception>
        /// <exception cref="System.IO.FileNotFoundException">MainFilePath file not found</exception>
        public void AppendPQDifBinaryFile(string sMainFilePath, string sFileToAppendPath, ref int lastRecordOffset)
        {
            if (System.String.IsNullOrEmpty(sMainFilePath))
            {
                throw new ArgumentNullException(nameof(sMainFilePath));
            }

            if (System.IO.File.Exists(sMainFilePath) == false)
            {
                throw new FileNotFoundException("AppendPQDifFiles: main file does NOT exist", sMainFilePath);
            }

            if (System.String.IsNullOrEmpty(sFileToAppendPath) ||
                File.Exists(sFileToAppendPath) == false)
            {
                return;
            }

            var mainFileInfo = new FileInfo(sMainFilePath);
            int mainFileSize = Convert.ToInt32(mainFileInfo.Length);

            var appendFileInfo = new FileInfo(sFileToAppendPath);

            using (Stream mainStream = mainFileInfo.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                if (lastRecordOffset <= 0)
                {
                    // scan headers for last record offset
                    lastRecordOffset = FindLastRecord(mainStream);
                }

                // append file to mainfile
                mainStream.Seek(0, SeekOrigin.End);

                bool recordsAppended = false;

                using (Stream appendStream = appendFileInfo.OpenRead())
                {
                    int fileToAppendReadOffset = 0;
                    RecordType recType;
                    bool hasMoreRecords;

                    int containerExtend = 0;
                    int firstRecordOfsRelativeAfter = mainFileSize;
                    do
                    {
                        byte[] recordBuffer = ReadRecord(appendStream, ref fileToAppendReadOffset,
                            out recType, out hasMoreRecords);

                        if (recordBuffer != null)
                        {
                            if (recType == RecordType.Container)
                            {
                                containerExtend += recordBuffer.Length;
                            }
                            else
                            {
                                int nextRecordOffset =
                                    BitConverter.ToInt32(recordBuffer, NEXT_RECORD_OFFSET);

                                if (nextRecordOffset > 0)
                                {
                                    firstRecordOfsRelativeAfter = (nextRecordOffset + mainFileSize) - containerExtend;

                                    var buf =
                                        BitConverter.GetBytes(firstRecordOfsRelativeAfter);
                                    for (int idx = 0; idx < buf.Length; idx++)
                                    {
                                        recordBuffer[NEXT_RECORD_OFFSET + idx] = buf[idx];
                                    }
                                }
                                WriteRecord(mainStream, recordBuffer);
                                recordsAppended = true;
                            }
                        }
                    } while (hasMoreRecords);

                    if (recordsAppended)
                    {
                        // update the link value in the last record in the main file
                        mainStream.Seek(lastRecordOffset, SeekOrigin.Begin);
                        mainStream.Write(BitConverter.GetBytes(mainFileSize), 0, SIZE_INT4);

                        if (firstRecordOfsRelativeAfter > 0)
                        {
                            lastRecordOffset = firstRecordOfsRelativeAfter + NEXT_RECORD_OFFSET;
                        }
                    }
                }
            }
        }

        #region Private Methods

        private int FindLastRecord(Stream stream)
        {
            return FindInHeader(stream, HeaderReadOption.FindLastRecordOffset);
        }

        private int FindFirstNonContainerRecord(Stream stream) 
        {
            return FindInHeader(stream, HeaderReadOption.FirstNonContainerRecordOffset);
        }

        private int FindInHeader(Stream stream, HeaderReadOption searchOption)
        {
            int lastRecordPosition = 0;
            int nextRecordOffset = 0;

            bool hasMoreRecords;
            RecordType recordType;

            ReadRecord(stream, searchOption, ref lastRecordPosition,
                out nextRecordOffset, out recordType, out hasMoreRecords);

            if (searchOption == HeaderReadOption.FindLastRecordOffset)
            {
                return (lastRecordPosition + NEXT_RECORD_OFFSET);
            }
            return lastRecordPosition;
        }

        private byte[] ReadRecord(Stream stream, ref int position,
            out RecordType recordType, out bool hasMoreRecords)
        {
            int nextRecordOffset;
            return ReadRecord(stream, HeaderReadOption.ReadRecord, ref position,
                out nextRecordOffset, out recordType, out hasMoreRecords);
        }

        private byte[] ReadRecord(Stream stream, HeaderReadOption option, 
                                        ref int nextRecordOffset, 
                                        out int firstNonContainerRecordOffset,
                                        out RecordType recordType, out bool hasMoreRecords)
        {
            firstNonContainerRecordOffset = 0;

            recordType = RecordType.Unknown;
            hasMoreRecords = true;

            byte[] dword = new byte[SIZE_INT4];
            byte[] recordTypeGuid = new byte[SIZE_GUID];
            byte[] headerBuffer = null;

            Guid headerTypeGuid;
            int headerNextOffset = 0;

            long recordOffset = stream.Position;
            do
            {
                // record type guid
                stream.Seek(nextRecordOffset + HEADER_REC_TYPE_OFFSET, SeekOrigin.Begin);
                stream.Read(recordTypeGuid, 0, SIZE_GUID);

                headerTypeGuid = new Guid(recordTypeGuid);
                if (headerTypeGuid == TAG_CONTAINER)
                {
                    recordType = RecordType.Container;
                }
                else
                {
                    if (headerTypeGuid == TAG_REC_DATASOURCE)
                    {
                        recordType = RecordType.RecDataSource;
                    }
                    else if (headerTypeGuid == TAG_REC_MONITORSETTINGS)
                    {
                        recordType = RecordType.RecMonitorSettings;
                    }
                    else if (headerTypeGuid == TAG_REC_OBSERVATION)
                    {
                        recordType = RecordType.RecObservation;
                    }

                    firstNonContainerRecordOffset = nextRecordOffset;

                    if (option == HeaderReadOption.FirstNonContainerRecordOffset)
                    {
                        break;
                    }
                }
                
                // offset to next record
                stream.Seek(nextRecordOffset + NEXT_RECORD_OFFSET, SeekOrigin.Begin);
                stream.Read(dword, 0, SIZE_INT4);
                headerNextOffset = BitConverter.ToInt32(dword, 0);

                if (headerNextOffset > 0)
                {
                    nextRecordOffset = headerNextOffset;
                }
                else
                {
                    hasMoreRecords = false;
                }
            } while ((option & HeaderReadOption.FindLastRecordOffset) != 0 && headerNextOffset != 0);

            if ((option & HeaderReadOption.ReadRecord) != 0)
            {
                // header size
                stream.Seek(recordOffset + HEAD_SIZE_OFFSET, SeekOrigin.Begin);
                stream.Read(dword, 0, SIZE_INT4);
                int headerSize = BitConverter.ToInt32(dword, 0);

                // data size
                stream.Seek(recordOffset + DATA_SIZE_OFFSET, SeekOrigin.Begin);
                stream.Read(dword, 0, SIZE_INT4);
                int dataSize = BitConverter.ToInt32(dword, 0);

                // read whole record into buffer
                stream.Seek(recordOffset, SeekOrigin.Begin);
                headerBuffer = new byte[headerSize + dataSize];

                int readed;
                if ((readed = stream.Read(headerBuffer, 0, headerBuffer.Length)) != headerBuffer.Length)
                {
                    System.Diagnostics.Trace.TraceError(
                        "PQDifLinker: Stream read error, expected: {0}, read: {1}", headerBuffer.Length, readed);
                    return null;
                }

                // in first file, store new record offset
                nextRecordOffset = Convert.ToInt32(stream.Position);
            }
            return headerBuffer;
        }

        private void WriteRecord(Stream stream, byte[] bufRecord)
        {
            stream.Write(bufRecord, 0, bufRecord.Length);

            Debug.WriteLine("writing record at offset " + Convert.ToInt32(stream.Position));
        }

        #endregion
    }
}
