/*
 * Pairs a PQDIF tag with a data value and forwards every size, serialization, and type member to
 * that value; the tag is only carried along. Data starts null and is set through SetData, so every
 * forwarding member throws NullReferenceException before SetData is called.
 */
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Tags;
using System.IO;

namespace FENROBEX.PQDif.Common.PQDifBinary
{
    public sealed class PQDifElement : IPQDIFData
    {
        private const int SCALAR_SIZE = 8;

        /// <summary>
        /// Return PQDIF Tag
        /// </summary>
        public PQDIFTag Tag { get; private set; }

        /// <summary>
        /// Return Data
        /// </summary>
        public IPQDIFData Data { get; private set; }

        public PQDifElement(PQDIFTag tag)
        {
            Tag = tag;
            this.Data = null;
        }

        public void SetData(IPQDIFData data)
        {
            // Replaces any earlier value, and it does no null check.
            this.Data = data;
        }

        public int DataSize
        {
            get { return Data.DataSize; }
        }

        public int GetFullDataSize()
        {
            return Data.GetFullDataSize();
        }

        public byte[] ToByteArray()
        {
            return Data.ToByteArray();
        }

        public void Write(System.IO.BinaryWriter bw)
        {
            this.Data.Write(bw);
        }


        public RecordType DataType
        {
            get { return Data.DataType; }
        }

        public PhysicalDataType PhysicalDataType
        {
            get { return Data.PhysicalDataType; }
        }

    }
}
