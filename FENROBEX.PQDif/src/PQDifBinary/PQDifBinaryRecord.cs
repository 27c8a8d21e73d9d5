#region [ using ]

using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.Compression.Zlib;
#endregion

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Summary description for PQDifBinaryRecord.
    /// </summary>
    class PQDifBinaryRecord
    {
        /// <summary>
        /// This is the fixed header length that is added into every link to the next record.
        /// </summary>
        public const int RECORD_BYTE_SIZE = 64;
        private PQDifBinaryRecordHeader _recordHeader;
        /// <summary>
        /// Defines RecordBody.
        /// Value may be a lists of <see cref="DataBags"/>,or <see cref="OperationField"/>
        /// </summary>
        private List<IData> _recordData = new List<IData>();

        /// <summary>
        /// Define whether the data body will be compressed.
        /// </summary>
        private bool _compressed;

        private int _externalOffset = 0;
        private bool _lastRecord = false;

        /// <summary>
        /// Construct a PQDifBinaryRecord
        /// </summary>
        /// <param name="compressed"></param>
        public PQDifBinaryRecord(bool compressed)
        {
            _compressed = compressed;
        }

        /// <summary>
        /// Construct a PQDifBinaryRecord
        /// </summary>
        /// <param name="compressed"></param>
        /// <param name="last"></param>
        public PQDifBinaryRecord(bool compressed, bool last)
        {
            _compressed = compressed;
            _lastRecord = last;
        }

        /// <summary>
        /// Gets or sets the record header for the header.
        /// </summary>
        /// <value>The header of the record.</value>
        public PQDifBinaryRecordHeader RecordHeader
        {
            get
            {
                return _recordHeader;
            }
            set
            {
                _recordHeader = value;
            }
        }

        /// <summary>
        /// Gets and sets the binary data.
        /// </summary>
        public List<IData> RecordBody
        {
            get
            {
                return _recordData;
            }
            set
            {
                _recordData = value;
            }
        }

        /// <summary>
        /// Gets and sets the external Offset.
        /// </summary>
        public int ExternalOffset
        {
            get
            {
                return _externalOffset;
            }
            set
            {
                _externalOffset = value;
            }
        }

        /// <summary>
        /// Sets size of the array and the position of the next record in the file. 
        /// </summary>
        public void SetOffsets()
        {
            // Precondition: RecordHeader must be assigned first. Example: items of 120 and 80
            // bytes with no external offset give DataSize 200 and a link of 200 + 64 + 0 = 264.
            _recordHeader.DataSize = GetRecordBodySize();
            _recordHeader.LinkToNexRecord = SetLink();
        }

        /// <summary>
        /// Writes the record.
        /// </summary>
        /// <param name="bw">Stream to write to.</param>
        public void WriteToBinary(BinaryWriter bw)
        {
            //to get the recordBody as whole byte array
            List<byte> recordBody = new List<byte>();
            // Items are concatenated in list order, so the body follows the order of RecordBody.
            // An empty list yields an empty body.
            foreach (IData ibagBytes in _recordData)
            {
                recordBody.AddRange(ibagBytes.ToByteArray());
            }

            byte[] dataBytes = recordBody.ToArray();

            // if the record is to be compressed.
            if (_compressed)
            {
                Trace.TraceInformation("Start to compress data." + "Original size is {0}", dataBytes.Length);
                dataBytes = ZLibWrapper.Compress(dataBytes);

                Trace.TraceInformation("Finished to compress data." + "Compressed size is {0}", dataBytes.Length);

                PQDifUtils.Calculate(dataBytes);

                // The header must describe the bytes actually written, so the compressed length
                // replaces the size computed from the uncompressed items.
                _recordHeader.DataSize = dataBytes.Length;
                // A last record links to 0; any other record links past its 64-byte header, its
                // compressed body and the external offset.
                _recordHeader.LinkToNexRecord = SetLink();
            }

            // The header goes first because the reader finds the body directly after it. Without
            // compression, the size and link come only from an earlier SetOffsets call.
            _recordHeader.Write(bw);

            bw.Write(dataBytes);
        }

        /// <summary>
        /// The link is the size of the header plus the body plus the external offset. It is 0 when
        /// this record is the last one.
        /// </summary>
        private int SetLink()
        {
            if (_lastRecord)
            {
                return 0;
            }
            else
            {
                return _recordHeader.DataSize + RECORD_BYTE_SIZE + _externalOffset;
            }
        }

        /// <summary>
        /// Get recordBodySize
        /// </summary>
        /// <returns>The record body size in bytes.</returns>
        protected int GetRecordBodySize()
        {
            // This sums the sizes the items report, not the length of their serialized bytes, and
            // it ignores compression.
            int recordBodySize = 0;

            foreach (IData trb in _recordData)
            {
                recordBodySize += trb.DataSize;
            }

            return recordBodySize;
        }
    }
}
