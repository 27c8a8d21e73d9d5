using System;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Represents encapsulation of one GUID value in PQDIF.
    /// </summary>
    class GUIDScalar : IData
    {
        /// <summary>
        /// A GUID always takes 16 bytes, regardless of the string passed in.
        /// </summary>
        protected const int GUID_SIZE = 16;
        private string _guid;

        /// <summary>
        /// Initializes instance of GUID scalar.
        /// </summary>
        /// <param name="guid">GUID value.</param>
        public GUIDScalar(string guid)
        {
            _guid = guid;
        }

        /// <summary>
        /// Writes the object into the BinaryWriter.
        /// </summary>
        /// <param name="bw">Represents .NET binary writer for the file.</param>
        public void Write(BinaryWriter bw)
        {
            // The GUID is written as the byte form produced by FromTagToByteArray, so Write and
            // ToByteArray give the same bytes.
            bw.Write(PQDifUtils.FromTagToByteArray(_guid));
        }

        /// <summary>
        /// Stores size of element in bytes.
        /// </summary>
        public int DataSize
        {
            get
            {
                return GUID_SIZE;
            }
        }

        /// <summary>
        /// Get total bytes which needs to be written to the PQDIF file. This value
        /// is called <see cref="DataSize"/> for all elements except vector, where this property
        /// must be overriden.
        /// </summary>
        /// <returns>Total number of bytes needed to store the data.</returns>
        public int GetFullDataSize()
        {
            return DataSize;
        }

        /// <summary>
        /// Get array of bytes representing current element.
        /// </summary>
        /// <returns>Byte array representing current element.</returns>
        public byte[] ToByteArray()
        {
            return PQDifUtils.FromTagToByteArray(_guid);
        }
    }
}
