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
        Zlib,
        // Names the server and other parts use.
        Snappy,
        Lz4Standard,
        BZIP2,
        LZ4
    }
}
