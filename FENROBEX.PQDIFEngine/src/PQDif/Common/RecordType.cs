namespace FENROBEX.PQDif.Common
{
    /// <summary>
    /// The Record Type
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// Collection
        /// </summary>
        Collection = 1,
        /// <summary>
        /// Scalar
        /// </summary>
        Scalar = 2,
        /// <summary>
        /// Vector
        /// </summary>
        Vector = 3
    }
}
