/*
 * Serializes PQDIF building blocks as little-endian binary: integer and string vectors as
 * count-prefixed arrays, and the fixed 64-byte record header. Each vector reports a Count and a
 * DataSize that callers can use for size fields before Write emits the bytes, and ToByteArray
 * builds the count-prefixed layout in memory. The header writes signature, tag, three integer
 * fields and a checksum computed over those fields, then pads up to RECORD_BYTE_SIZE.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    internal class IntVector : Vector
    {
        protected IList<int> _values;

        public IntVector(IList<int> values)
        {
            _values = values;
        }

        public override int Count
        {
            get { return _values.Count; }
        }

        public override int DataSize
        {
            // Four bytes per value plus four for the leading count, e.g. three values give 16.
            get { return (sizeof(int) * _values.Count) + 4; }
        }

        public override void Write(BinaryWriter bw)
        {
            bw.Write(_values.Count);
            foreach (int v in _values)
            {
                // Only Int32.MaxValue and Int32.MinValue meet these tests, and they are written as
                // 0; ToByteArray writes every value unchanged.
                if (v >= Int32.MaxValue || v <= int.MinValue)
                {
                    bw.Write((int)0);
                }
                else
                {
                    bw.Write(v);
                }
            }
        }

        public override Byte[] ToByteArray()
        {
            List<byte> content = new List<byte>();
            content.AddRange(BitConverter.GetBytes(_values.Count));
            foreach (int v in _values) content.AddRange(BitConverter.GetBytes(v));

            return content.ToArray();
        }
    }

    internal class StringVector : Vector
    {
        protected string _value = String.Empty;
        protected bool _toAscii;

        public StringVector(string value, bool toAscii)
        {
            _value = value;
            _toAscii = toAscii;
        }

        public override int Count
        {
            // Character count plus one for the terminating zero byte, e.g. "ABC" gives 4.
            get { return _value.Length + 1; }
        }

        public override void Write(BinaryWriter bw)
        {
            bw.Write(Count);

            if (_toAscii)
            {
                // One byte per character; Encoding.ASCII turns characters outside ASCII into '?'.
                byte[] asciiEncoded = Encoding.ASCII.GetBytes(_value);
                bw.Write(asciiEncoded);
            }
            else
            {
                // Uses BinaryWriter's own string form, a length prefix followed by the characters
                // in the writer's encoding.
                bw.Write(_value);
            }

            // Zero bytes up to DataSize; on the ASCII path they supply the terminating zero plus
            // alignment, e.g. "ABC" gets 1 byte and "ABCD" gets 4.
            bw.Write(new byte[DataSize - RealDataSize() - 4]);
        }

        public override int DataSize
        {
            get
            {
                // Rounds the terminated string up to a multiple of 4 and adds 4 for the count:
                // "ABC" (4 with null) gives 8, "ABCD" (5) gives 5 + 4 - 1 + 4 = 12.
                if (RealDataSizeIncludingNull() % 4 == 0)
                    return (RealDataSizeIncludingNull() + sizeof(int));

                return
                RealDataSizeIncludingNull() + sizeof(int) -
                RealDataSizeIncludingNull() % 4 +
                sizeof(int);
            }
        }

        protected int RealDataSize()
        {
            // Counts UTF-16 chars, which matches the byte count only for ASCII encoding.
            return _value.ToCharArray().Length;
        }

        protected int RealDataSizeIncludingNull()
        {
            return RealDataSize() + 1;
        }

        public override string ToString()
        {
            return _value;
        }

        public override byte[] ToByteArray()
        {
            List<byte> content = new List<byte>();

            content.AddRange(BitConverter.GetBytes(Count));
            content.AddRange(Encoding.ASCII.GetBytes(_value));

            // add "padding"
            content.AddRange(new byte[DataSize - RealDataSize() - 4]);

            return content.ToArray();
        }
    }
    
    // PQDifBinaryRecordHeader represents the 64-byte record header
    //   and writes it to bw - BinaryWriter
    internal class PQDifBinaryRecordHeader
    {
        protected const string RECORD_SIGNATURE_PQDIF = "4a111440-e49f-11cf-9900-505144494600";
        public const int RECORD_BYTE_SIZE = 64;
        /// <summary>
        /// When true, Write emits the value given through CheckSum instead of the computed
        /// checksum.
        /// </summary>
        protected bool _compressed = false;

        protected string _recordTag = String.Empty;

        protected int m_sizeHeader = -1;
        /// <summary>
        /// DataSize and LinkToNexRecord are written as -1 unless set before Write.
        /// </summary>
        protected int m_SizeData = -1;
        protected int m_link = -1;
        protected byte[] _checkSum = null;

        public PQDifBinaryRecordHeader(String recordTag)
        {
            _recordTag = recordTag;
        }

        public int DataSize
        {
            get { return m_SizeData; }
            set { m_SizeData = value; }
        }

        public int LinkToNexRecord
        {
            get { return m_link; }
            set { m_link = value; }
        }

        public byte[] CheckSum
        {
            set { _checkSum = value; }
        }

        /// <summary>
        /// If the signature and tag each encode to 16 bytes, the fields land at the offsets
        /// PQDifLinker reads: tag at 16, header size at 32, data size at 36, link at 40, checksum
        /// at 44.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            int numberOfbytes = 0;
            List<byte> checksumContent = new List<byte>();

            // Record Signature - has a hardcoded value
            byte[] recordSignature = PQDifUtils.FromTagToByteArray(RECORD_SIGNATURE_PQDIF);
            checksumContent.AddRange(recordSignature);
            numberOfbytes += recordSignature.Length;
            bw.Write(recordSignature);

            // RecordTag
            byte[] recordTagByteArray = PQDifUtils.FromTagToByteArray(_recordTag);
            checksumContent.AddRange(recordTagByteArray);
            bw.Write(recordTagByteArray);
            numberOfbytes += recordTagByteArray.Length;

            // See the description of "4.2.3.2.1.1 Record Header"
            bw.Write(RECORD_BYTE_SIZE);
            checksumContent.AddRange(BitConverter.GetBytes(RECORD_BYTE_SIZE));

            // Type Spec Field Size in Bytes - DataSize
            bw.Write(m_SizeData);
            checksumContent.AddRange(BitConverter.GetBytes(m_SizeData));

            // Link To Next Record
            int lastObservationLine = m_link;
            checksumContent.AddRange(BitConverter.GetBytes(lastObservationLine));
            bw.Write(lastObservationLine);

            // Checksum
            byte[] chksum = PQDifUtils.Calculate(checksumContent.ToArray());
            if (_compressed)
                chksum = _checkSum;
            bw.Write(chksum);
            // Counts the three integer fields; the checksum is left out of numberOfbytes and taken
            // as 4 bytes by the padding below.
            numberOfbytes += 3 * sizeof(int);
                        
            // "padding"
            byte[] padding = new byte[RECORD_BYTE_SIZE - numberOfbytes - 4];
            // With 16-byte signature and tag this is 64 - 44 - 4 = 16 zero bytes, ending the
            // header at byte 64.
            bw.Write(padding);
        }
    }
}
