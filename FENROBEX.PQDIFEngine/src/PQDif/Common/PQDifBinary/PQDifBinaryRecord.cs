/*
 * Assembles one record as a 64-byte header followed by a body of IPQDIFData items; RecordHeader
 * must be assigned before any sizing or writing. SetOffsets fills the header from uncompressed
 * sizes. WriteToBinary serializes each item through ToByteArray, compresses the result with zlib
 * when requested, and then recomputes the size and link from the compressed length before writing.
 * WriteData instead writes each element's bytes at that element's own Link position.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Compression.Zlib;
using FENROBEX.PQDif.Common.Data;

namespace FENROBEX.PQDif.Common.PQDifBinary
{
    class PQDifBinaryRecord
    {
        public const int RECORD_BYTE_SIZE = 64;
        private List<IPQDIFData> _RecordData = new List<IPQDIFData>();
        private PQDifBinaryRecordHeader _RecordHeader;
        private bool _Compressed;
        /// <summary>
        /// Added into the next-record link: with a 200-byte body and ExternalOffset 1000, the link
        /// is 200 + 64 + 1000 = 1264.
        /// </summary>
        private int _ExternalOffset;
        /// <summary>
        /// A last record writes a link of 0.
        /// </summary>
        private bool _LastRecord;
        public PQDifBinaryRecord(bool compressed)
        {
            _Compressed = compressed;
        }
        public PQDifBinaryRecord(bool compressed, bool last)
        {
            _Compressed = compressed;
            _LastRecord = last;
        }
        public PQDifBinaryRecordHeader RecordHeader
        {
            get
            {
                return _RecordHeader;
            }
            set
            {
                _RecordHeader = value;
            }
        }

        public List<IPQDIFData> RecordBody
        {
            get
            {
                return _RecordData;
            }
            set
            {
                _RecordData = value;
            }
        }

        public int ExternalOffset
        {
            get
            {
                return _ExternalOffset;
            }
            set
            {
                _ExternalOffset = value;
            }
        }

        /// <summary>
        /// Uncompressed sizing: the body is the sum of each item's DataSize, and the link is body +
        /// 64 + ExternalOffset, or 0 for the last record.
        /// </summary>
        public void SetOffsets()
        {
            _RecordHeader.DataSize = GetRecordBodySize();
            _RecordHeader.LinkToNexRecord = SetLink();
        }

        public void WriteToBinary(System.IO.BinaryWriter bw)
        {
            List<byte> recordBin = new List<byte>();
            foreach (IPQDIFData item in _RecordData)
            {
                // The body is each item's ToByteArray concatenated; for a collection that is its
                // count and headers only.
                recordBin.AddRange(item.ToByteArray());
            }
            byte[] data = recordBin.ToArray();
            if (_Compressed)
            {
                Trace.TraceInformation("Start to compress data.Original size is {0}", data.Length);
                data = ZLibWrapper.Compress(data);
                Trace.TraceInformation("Finished to compress data.Compressed size is {0}", data.Length);
                PQDifUtils.Calculate(data);
                // Compression replaces any size and link from SetOffsets: a body that shrinks to
                // 150 bytes gets DataSize 150 and a link of 150 + 64 + ExternalOffset.
                _RecordHeader.DataSize = data.Length;
                _RecordHeader.LinkToNexRecord = SetLink();
            }
            _RecordHeader.Write(bw);
            bw.Write(data);
        }

        public void WriteHeader(System.IO.BinaryWriter bw)
        {
            _RecordHeader.Write(bw);
        }

        public void WriteData(System.IO.BinaryWriter bw)
        {
            foreach (var item in _RecordData)
            {
                // Every item must be a PQDifBinaryElement; any other type gives null here and
                // throws at the IsEmbedded check.
                PQDifBinaryElement element = item as PQDifBinaryElement;

                byte[] data = new byte[item.DataSize];
                if (_Compressed)
                {
                    data = ZLibWrapper.Compress(item.ToByteArray());
                }
                else
                {
                    data = item.ToByteArray();
                }

                if (!element.IsEmbedded)
                {
                    // A non-embedded element is written at its Link by seeking, and the position
                    // is then restored so sequential writing carries on; this needs a seekable
                    // stream.
                    long actPos = bw.BaseStream.Position;
                    bw.BaseStream.Position = element.Link;
                    bw.Write(data);
                    // jump again to start pos
                    bw.BaseStream.Position = actPos;
                }
                else
                {
                    bw.Write(data);
                }
            }
        }

        private int GetRecordBodySize()
        {
            int size = 0;
            foreach (IPQDIFData item in _RecordData)
            {
                size += item.DataSize;
            }
            return size;
        }

        private int SetLink()
        {
            // The link counts from the header start across the 64-byte header, the body, and
            // ExternalOffset.
            if (_LastRecord)
                return 0;
            else
                return (int)(_RecordHeader.DataSize + RECORD_BYTE_SIZE + _ExternalOffset);
        }
    }
}
