/*
 * Lists file formats and tags the first ten members, NONE through PQNZ, with a converter name
 * through an attribute. NONE, PQZIP, EPQZIP and PQZ also carry a file extension attribute. Members
 * from Comtrade_87 on carry no attributes and take implicit values 10 to 34.
 */
using FENROBEX.Data.Common.Attributes;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Specifies list of the supported file formats
    /// </summary>
    public enum SupportedFileFormatType
    {
        [ConverterType("")]
        [FileExtension("")]
        NONE = 0,

        [ConverterType("PQZIP")]
        [FileExtension("PQZip")]
        PQZIP = 1,

        /// <summary>
        /// EPQZIP shares the PQZIP converter name but has its own extension.
        /// </summary>
        [ConverterType("PQZIP")]
        [FileExtension("EPQZip")]
        EPQZIP = 2,

        [ConverterType("PQZ")]
        [FileExtension("PQZ")]
        PQZ = 3,

        /// <summary>
        /// COMTRADE, PQDIF and TUBITAK carry a converter name but no file extension attribute.
        /// </summary>
        [ConverterType("COMTRADE")]
        COMTRADE = 4,

        [ConverterType("PQDIF")]
        PQDIF = 5,

        [ConverterType("TUBITAK")]
        TUBITAK = 6,

        [ConverterType("")]
        CSV = 7,

        [ConverterType("")]
        INVESTIGATION = 8,

        [ConverterType("")]
        PQNZ = 9,
        /// <summary>
        /// Numbering continues at 10 after PQNZ = 9.
        /// </summary>
        Comtrade_87,
        Comtrade_99,
        PQZFile,
        ZIPFile,
        IEC61850,
        // Names the server and other parts use.
        Other,
        ComtradeFileFormat,
        EncryptedPQZipFileFormat,
        PQZipFileFormat,
        PQNZ_FileFormat,
        PQDsFileFormat,
        PQZFileFormat,
        InvestigationFileFormat,
        CsvFileFormat,
        TibutakFileFormat,
        PqzipV2,
        PqzSimaris,
        Galrebex,
        PqambStandard,
        PQDIFF,
        CHANNELS,
        COMPONENTBASE,
        COMPOZIP,
        Mcm,
        Txt
    }
}
