/*
 * Declares a byte-backed summary status code and int-backed compression and base-frequency codes,
 * each member with an explicit value, so reordering members keeps their numbers; 255 sits apart
 * from the sequential values.
 */
namespace FENROBEX.Node.Common.Data.Enums
{
    #region Event Data Access Layer Enums

    public enum SummaryStatus : byte
    {
        Ok = 0,
        PartialData = 1,
        NoSync = 2,
        Ignore = 255,
    }

    #endregion 

    ///////////////// New Enums /////////////////////

    #region New Enums

    public enum CompressionType
    {
        Uncompressed = 0,
        Zlib = 1,
        LZOx = 2,
        LZOy = 3,
        LZOz = 4,
        CompressionAtStartOfBinary = 255
    }

    public enum BaseFrequency
    {
        Freq50Hz = 0,
        Freq60Hz = 1
    }

    #endregion //New Enums
}
