using FENROBEX.PQDif.Common.ID;
using System.IO;

namespace FENROBEX.PQDif.Common.Data
{
    /// <summary>
    /// The PQDIFData interface
    /// </summary>
    public interface IPQDIFData
    {
        /// <summary>
        /// Write to file
        /// </summary>
        /// <param name="bw"></param>
        void Write(BinaryWriter bw);

        /// <summary>
        /// The Data Size
        /// </summary>
        int DataSize { get; }

        /// <summary>
        /// get full data size
        /// </summary>
        /// <returns></returns>
        int GetFullDataSize();

        /// <summary>
        /// Convert Data to Byte Array.
        /// </summary>
        /// <returns></returns>
        byte[] ToByteArray();

        /// <summary>
        /// The Data Type
        /// </summary>
        RecordType DataType { get; }

        /// <summary>
        /// the Physical Data Type
        /// </summary>
        PhysicalDataType PhysicalDataType { get; }
    }
}
