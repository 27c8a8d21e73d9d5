using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse
{
    /// <summary>
    /// Defines type of compression
    /// </summary>
    [DataContractAttribute()]
    public enum CompressionType
    {
        /// <summary>
        /// None
        /// </summary>
        [EnumMember()]
        None = 0,
        /// <summary>
        /// Compress With Gzip then base64
        /// </summary>
        [EnumMember()]
        GZipBase64 = 1,
        /// <summary>
        /// Compress With DotNetZip then Base64
        /// </summary>
        [EnumMember()]
        ZlibBase64 = 2
    }
}
