namespace FENROBEX.Data.RecordsContainer
{
    /// <summary>
    /// Indicates if binary data in Response object are compressed.
    /// </summary>
    public enum BinaryCompressionType : byte
    {
        /// <summary>
        /// NoCompression is 0, so a default value means the data is uncompressed.
        /// </summary>
        NoCompression,
        Zlib
    }
}
