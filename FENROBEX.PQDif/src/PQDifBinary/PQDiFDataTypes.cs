/*
 * Declares the physical value-type codes, the three record kinds and IData. IData is the contract
 * for a value that writes itself to a BinaryWriter, reports its size two ways and converts itself
 * to bytes.
 */
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// Declared with no access modifier, so it is internal and visible only within this assembly.
    /// DataTypeConstants holds the same codes publicly as ints.
    /// </summary>
    enum PhysicalDataType
    {
        ID_PHYS_TYPE_BOOLEAN1 = 1,
        ID_PHYS_TYPE_BOOLEAN2 = 2,
        ID_PHYS_TYPE_BOOLEAN4 = 3,
        ID_PHYS_TYPE_CHAR1 = 10,
        ID_PHYS_TYPE_CHAR2 = 11,
        ID_PHYS_TYPE_INTEGER1 = 20,
        ID_PHYS_TYPE_INTEGER2 = 21,
        ID_PHYS_TYPE_INTEGER4 = 22,
        ID_PHYS_TYPE_UNS_INTEGER1 = 30,
        ID_PHYS_TYPE_UNS_INTEGER2 = 31,
        ID_PHYS_TYPE_UNS_INTEGER4 = 32,
        ID_PHYS_TYPE_REAL4 = 40,
        ID_PHYS_TYPE_REAL8 = 41,
        ID_PHYS_TYPE_COMPLEX8 = 42,
        ID_PHYS_TYPE_COMPLEX16 = 43,
        ID_PHYS_TYPE_TIMESTAMPPQDIF = 50,
        ID_PHYS_TYPE_GUID = 60
    }

    public enum RecordType
    {
        Collection = 1,
        Scalar = 2,
        Vector = 3,
    }

    interface IData
    {
        void Write(BinaryWriter bw);
        int DataSize { get; }
        int GetFullDataSize();
        byte[] ToByteArray();
    }
}
