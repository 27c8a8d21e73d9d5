using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System.IO;

namespace FENROBEX.PQDif.Common.PQDifBinary
{
    /// <summary>
    /// A collection of tagged elements, each with its own new random ID; its layout is a 4-byte
    /// count plus one element header per item.
    /// </summary>
    public class PQDifElementCollection : IPQDIFData
    {

        private const int COUNT_SIZE = 4;

        /// <summary>
        /// Get ID as Guid
        /// </summary>
        public Guid ID { get; private set; }

        public IList<PQDifElement> ElementsCollection { get; private set; }
        public PQDifElementCollection()
        {
            ElementsCollection = new List<PQDifElement>();
            this.ID = Guid.NewGuid();
        }

        public void Add(PQDifElement element)
        {
            ElementsCollection.Add(element);
        }

        public int Count
        {
            get { return ElementsCollection.Count; }
        }

        public int DataSize
        {
            // Header block only, e.g. 5 elements give 4 + 5 * 28 bytes, using the shared header
            // size.
            get { return COUNT_SIZE + ElementsCollection.Count * PQDifUtils.ELEMENT_HEADER_SIZE; }
        }

        /// <summary>
        /// Return the full size of the collection
        /// </summary>
        /// <returns></returns>
        public int GetFullDataSize()
        {
            return GetDataSize();
        }


        public byte[] ToByteArray()
        {
            List<byte> bytes = new List<byte>();
            // Unlike PQDifBinaryCollection, the count written here is always the actual number of
            // items.
            bytes.AddRange(BitConverter.GetBytes(ElementsCollection.Count));
            foreach (var item in ElementsCollection)
            {
                bytes.AddRange(item.ToByteArray());
            }

            return bytes.ToArray();
        }

        public void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(ToByteArray());
        }
        /// <summary>
        /// Return the size of the whole data always full data size
        /// </summary>
        /// <returns></returns>
        private int GetDataSize()
        {
            int fulSize = 0;
            foreach (var item in ElementsCollection)
            {
                // Scalars of up to 8 bytes sit inside their 28-byte element header, already counted
                // by DataSize, so only the data of the other items is added.
                if (item.DataType != RecordType.Scalar || item.DataSize > PQDifUtils.VALUE_EMBEDDED_LENGTH_IN_BYTES)
                    fulSize += item.Data.GetFullDataSize();
            }
            return fulSize + DataSize;
        }

        public RecordType DataType
        {
            get { return RecordType.Collection; }
        }

        public PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_CHAR1; }
        }
    }
}
