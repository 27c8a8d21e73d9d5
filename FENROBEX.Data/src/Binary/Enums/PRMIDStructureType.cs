using System;

namespace FENROBEX.Data.Binary.Enums
{
    /// <summary>
    /// Known structures of the Channel/Analog subchunk ID fields
    /// </summary>
    public enum PRMIDStructureType: int
    {
        /// <summary>
        /// Just ID with some fixed length (10 bytes in current version)
        /// Example: 'p','t','m',ID[7]
        /// </summary>
        ID = 0x01,
        /// <summary>
        /// Channel Name string compared in PRMID to determine the PRM Type
        /// </summary>
        Name = 0x02,
        /// <summary>
        /// Example: ':RefNom:'0 3489660969 'ID'
        /// CSUM = sum i=1 n (3489660969 [1+frac(i/ID[10]-1)])
        /// </summary>
        NameAndTypeStr = 0x03,
        /// <summary>
        /// Extension of previous with csum
        /// Example: ':RefNom:'0 3489660969 'ID'CSUM 6
        /// </summary>
        NameAndTypeANDCSUM = 0x04,
        /// <summary>
        /// Type is encoded as binary structure usually
        /// </summary>
        NameAndTypeBinary = 0x05,
        /// <summary>
        /// Example: ':RefNom:'0 3489660969 'ID':RefName:'
        /// </summary>
        NameAndTypeStrAndName = 0x06
    }
}
