/*
 * Holds the fields of a 64-byte record header and writes them in order: the PQDIF signature tag,
 * the record type tag, the header size, the data size, and the link to the next record. A checksum
 * follows, and zero padding fills the rest up to 64 bytes. The checksum is computed over the bytes
 * written before it, unless the header is marked compressed, in which case the value set through
 * CheckSum is used. DataSize and the link stay -1 until the owning record sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.Data;
using System.IO;

namespace FENROBEX.PQDif.Common.PQDifBinary
{
    public class PQDifBinaryRecordHeader
    {
        
        public const int RECORD_BYTE_SIZE = 64;
        protected Guid _TagRecordType;
        protected Guid _RecordSignature;
        protected UInt32 _CheckSum;
        protected bool _IsCompressed = false;
        protected int _HeaderSize = -1;
        protected int _DataSize = -1;
        protected int _LinkNextRecord = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="TagRecordType">Tag of record</param>
        public PQDifBinaryRecordHeader(Guid TagRecordType)
        {
            _TagRecordType = TagRecordType;
        }

        public Guid RecordSignature
        {
            get
            {
                return _RecordSignature;
            }

            set
            {
                _RecordSignature = value;
            }
        }

        public Guid TagRecordType
        {
            get
            {
                return _TagRecordType;
            }
        }

        public int DataSize
        {
            get
            {
                return _DataSize;
            }

            set
            {
                _DataSize = value;
            }
        }

        public int LinkToNexRecord
        {
            get
            {
                return _LinkNextRecord;
            }

            set
            {
                _LinkNextRecord = value;
            }
        }

        public uint CheckSum
        {
            set
            {
                _CheckSum = value;
            }
        }

        public int HeaderSize
        {
            get
            {
                return _HeaderSize;
            }

            set
            {
                _HeaderSize = value;
            }
        }

        public void Write(BinaryWriter bw)
        {
            // Counts the written bytes so that the padding can bring the header to exactly 64.
            int headerSize = 0;
            List<byte> byteCHecker = new List<byte>();
            byte[] signatureTag = PQDifUtils.FromTagToByteArray(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.guidRecordSignaturePQDIF));
            byteCHecker.AddRange(signatureTag);
            headerSize += signatureTag.Length;
            bw.Write(signatureTag);
            byte[] recTypeTag = PQDifUtils.FromTagToByteArray(_TagRecordType);
            byteCHecker.AddRange(recTypeTag);
            bw.Write(recTypeTag);
            headerSize += recTypeTag.Length;
            // The written header size is always the constant 64.
            bw.Write(RECORD_BYTE_SIZE);
            byteCHecker.AddRange(BitConverter.GetBytes(RECORD_BYTE_SIZE));
            bw.Write(_DataSize);
            byteCHecker.AddRange(BitConverter.GetBytes(_DataSize));
            // Written as is, so a link that was never set goes out as -1.
            int realLink = _LinkNextRecord;
            byteCHecker.AddRange(BitConverter.GetBytes(realLink));
            bw.Write(realLink);

            // The checksum covers exactly the bytes collected so far: both tags and the three
            // ints.
            byte[] checkSumArray = PQDifUtils.Calculate(byteCHecker.ToArray());
            if (_IsCompressed)
            {
                checkSumArray = BitConverter.GetBytes(_CheckSum);
            }

            bw.Write(checkSumArray);
            // Adds the three 4-byte ints; the padding also subtracts 4 for the checksum, so two
            // 16-byte tags give 64 - 44 - 4 = 16 zero bytes.
            headerSize += 12;
            // just to pad to 64
            byte[] padToArray = new byte[(RECORD_BYTE_SIZE - headerSize - 4)];
            bw.Write(padToArray);
        }

    }
}
