using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Extension to vector. All values here are uints and every uint has size of 4 byte representation.
    /// </summary>
    class UIntVector : Vector
    {
        protected IList<uint> _values = null;

        /// <summary>
        /// Initializes instance of UIntVector.
        /// </summary>
        /// <param name="values">Elements which are stored in vector. Each value should be 
        /// representable with 4 bytes.</param>
        public UIntVector(IList<uint> values)
        {
            _values = values;
        }

        /// <summary>
        /// Initializes instance of UIntVector.
        /// </summary>
        /// <param name="values">Elements which are stored in vector. Each value should be 
        /// representable with 4 bytes.</param>
        public UIntVector(IList<int> values)
        {
            _values = new List<uint>();
            foreach (int value in values)
            {
                // A negative int is cast unchecked to its two's-complement uint value; -1 becomes
                // 4294967295.
                _values.Add((uint)value);
            }
        }

        /// <summary>
        /// Number of elements the vector contains.
        /// </summary>
        public override int Count
        {
            get 
            { 
                return _values.Count; 
            }
        }

        /// <summary>
        /// Stores size of vector + number of its elements.
        /// </summary>
        public override int DataSize
        {
            get
            {
                // Four bytes for the count plus four per value; five values give 24 bytes.
                return 4 * _values.Count + 4;
            }
        }

        /// <summary>
        /// Overrides inherited Write method. Writes 4 bytes per unsigned int value.
        /// </summary>
        /// <param name="bw">Represents the binary writer to write the unsigned int values to.</param>
        public override void Write(BinaryWriter bw)
        {
            // Write how many elements we have in the collection.
            bw.Write(_values.Count);

            // At the end write the unsigned int elements one by one as INT values.
            foreach (uint value in _values)
            {
                // Zero is written through the int overload; every other value, UInt32.MaxValue
                // included, is written as is.
                if (value <= 0)
                {
                    // The int overload keeps the slot at four bytes, so DataSize stays correct.
                    bw.Write((int)0);
                }
                else
                {
                    bw.Write(value);
                }
            }
        }

        /// <summary>
        /// Get array of bytes representing current element.
        /// </summary>
        /// <returns>Byte array representing current element.</returns>
        public override byte[] ToByteArray()
        {
            List<byte> ret = new List<byte>();

            // Add number of elements first
            ret.AddRange(BitConverter.GetBytes(_values.Count));

            // Call for each element instance recursively
            foreach (int elem in _values)
            {
                ret.AddRange(BitConverter.GetBytes(elem));
            }

            return ret.ToArray();
        }
    }
}
