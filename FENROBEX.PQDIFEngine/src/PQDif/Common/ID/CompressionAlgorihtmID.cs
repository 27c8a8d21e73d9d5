namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Compression Algorihtm ID
    /// </summary>
    public enum CompressionAlgorihtmID
    {
        /// <summary>
        /// None
        /// </summary>
        ID_COMP_ALG_NONE = 0,
        /// <summary>
        /// ZLIB
        /// </summary>
        ID_COMP_ALG_ZLIB = 1,

        /// <summary>
        /// The gap after 1 is deliberate, because these numbers are stored codes and not a running
        /// sequence.
        /// </summary>
        ID_COMP_ALG_PKZIPCL = 64
    }
}
