using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// One 28-byte element entry of a collection: the 16-byte tag, the element type, the physical
    /// type, the embedded flag and one zero byte, then either the value padded to 8 bytes
    /// (embedded) or the link to the value and its size.
    /// </summary>
    class PQDifBinaryElement
    {
        public const int ELEMENT_HEADER_SIZE = 28;
        private const int SCALAR_SIZE = 8;
        private readonly byte[] _tag;
        private readonly RecordType _recordType;
        private readonly PhysicalDataType _physicalType;
        private readonly bool _isEmbedded;
        private int _link = -1;

        public PQDifBinaryElement(string tag, RecordType recordType, PhysicalDataType physicalType, bool isEmbedded)
        {
            _tag = PQDifUtils.FromTagToByteArray(tag);
            _recordType = recordType;
            _physicalType = physicalType;
            _isEmbedded = isEmbedded;
        }

        /// <summary>
        /// The value of the element: written inside the entry when embedded, else at Link.
        /// </summary>
        public IData Data { get; set; }

        /// <summary>
        /// Where the value is written, set by the collection the element is added to.
        /// </summary>
        public int Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public bool IsEmbedded
        {
            get { return _isEmbedded; }
        }

        /// <summary>
        /// The 28 bytes of the entry.
        /// </summary>
        public byte[] ToByteArray()
        {
            List<byte> bytes = new List<byte>(ELEMENT_HEADER_SIZE);
            bytes.AddRange(_tag);
            bytes.Add((byte)_recordType);
            bytes.Add((byte)_physicalType);
            bytes.Add((byte)(_isEmbedded ? 1 : 0));
            bytes.Add(0);
            if (_isEmbedded)
            {
                bytes.AddRange(Data.ToByteArray());
                bytes.AddRange(new byte[SCALAR_SIZE - Data.DataSize]);
            }
            else
            {
                bytes.AddRange(BitConverter.GetBytes(_link));
                bytes.AddRange(BitConverter.GetBytes(Data.DataSize));
            }
            return bytes.ToArray();
        }
    }
}
