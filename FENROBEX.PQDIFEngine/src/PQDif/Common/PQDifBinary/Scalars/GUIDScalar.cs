/*
 * Wraps a Guid as a fixed 16-byte scalar record. The byte constructor decodes with Guid's own
 * byte-array constructor, which throws unless given exactly 16 bytes, while Write and ToByteArray
 * both encode through PQDifUtils.FromTagToByteArray, so streamed bytes match ToByteArray output.
 */
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;

namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    class GUIDScalar : IPQDIFData
    {
		protected const int GUID_SIZE = 16;

		public Guid Value { get; private set; }

		public GUIDScalar(Guid guid)
		{
			this.Value = guid;
		}

		public GUIDScalar(byte[] BytesArray)
		{
			this.Value = new Guid(BytesArray);
		}

		public void Write(System.IO.BinaryWriter bw)
		{
			bw.Write(PQDifUtils.FromTagToByteArray(this.Value));
		}

		public int DataSize
		{
			get { return GUID_SIZE; }
		}

		public int GetFullDataSize()
		{
			return DataSize;
		}

        public byte[] ToByteArray()
        {
            return PQDifUtils.FromTagToByteArray(this.Value);
        }

        public RecordType DataType
        {
            get { return RecordType.Scalar; }
        }

        public PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_GUID; }
        }
    }
}
