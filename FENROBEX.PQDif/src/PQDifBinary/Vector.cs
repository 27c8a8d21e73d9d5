using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Vector is an encapsulation of element which has dynamic size.
    /// First four bytes of vector represents number of vector elements.
    /// </summary>
    class Vector : IData
    {
        /// <summary>
        /// Subclasses such as UIntVector override Count, DataSize, Write and ToByteArray and do not
        /// use this list.
        /// </summary>
        private IList<IData> m_elements = new List<IData>();

        /// <summary>
        /// Number of elements the vector contains.
        /// </summary>
        public virtual int Count
        {
            get 
            { 
                return m_elements.Count; 
            }
        }

        /// <summary>
        /// Gets or sets container of the elements.
        /// </summary>
        public virtual IList<IData> Elements
        {
            get
            {
                return m_elements;
            }
            // The list is replaced by reference, not copied.
            set
            {
                m_elements = value;
            }
        }

        /// <summary>
        /// Writes vector on provided <paramref name="bw"/>. If the vector is empty
        /// it is represented as only INT 0 value. If there are elements inside vector
        /// first we write number of them as INT, and then all elements.
        /// </summary>
        /// <param name="bw">Represents .NET binary writer for the file.</param>
        public virtual void Write(BinaryWriter bw)
        {
            // First add number of elements the vector contains.
            bw.Write(m_elements.Count);

            // At the end for each element of the vector call write method.
            foreach (IData elem in m_elements)
            {
                // Each element writes its own bytes, so the vector size is 4 plus the sum of
                // element sizes.
                elem.Write(bw);
            }
        }

        /// <summary>
        /// Stores size of vector + number of its elements.
        /// </summary>
        public virtual int DataSize
        {
            get
            {
                // The four bytes hold the element count. For example, three 16-byte elements give
                // 4 + 48 = 52.
                int ret = 4;
                foreach (IData elem in m_elements)
                {
                    ret += elem.DataSize;
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets full data size, this property is used only for vector.
        /// </summary>
        /// <returns>Total data size including preceding 4 bytes for number of elements.</returns>
        public int GetFullDataSize()
        {
            // Vector has no headers beyond the count, so its full size is the same as DataSize.
            return DataSize;
        }

        /// <summary>
        /// Get array of bytes representing current element.
        /// </summary>
        /// <returns>Byte array representing current element.</returns>
        public virtual byte[] ToByteArray()
        {
            List<byte> ret = new List<byte>();

            // Add number of elements first
            ret.AddRange(BitConverter.GetBytes(m_elements.Count));

            // Call for each element instance recursively
            foreach (IData elem in m_elements)
            {
                ret.AddRange(elem.ToByteArray());
            }

            return ret.ToArray();
        }
    }
}
