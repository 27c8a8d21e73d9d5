namespace FENROBEX.Data.Common.Fetching
{
    /// <summary>
    /// Represent the fetching type
    /// </summary>
    public enum FetchTypeEnum
    {
        /// <summary>
        /// Implicit values start at 0 with FTP, so reordering members changes any stored or
        /// compared integer value.
        /// </summary>
        FTP,
        FTPS,
        SFTP,
        Browse,
        Http,
        Https,
        IEC61850,
        Modbus,
        Jalrino,
        PMU
    }
}
