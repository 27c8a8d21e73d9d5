namespace FENROBEX.Compression
{
    /// <summary>
    /// The algorithm a <see cref="Compressor"/> works with. GZip and Deflate use the framework's
    /// streams; Zlib goes through ZLibWrapper.
    /// </summary>
    public enum CompressionAlgorithm
    {
        GZip,
        Deflate,
        Zlib
    }
}
