namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Compression Style ID
    /// </summary>
    public enum CompressionStyleID
    {
        /// <summary>
        /// None
        /// </summary>
        ID_COMP_STYLE_NONE = 0,
        /// <summary>
        /// Based on whole file
        /// </summary>
        ID_COMP_STYLE_TOTALFILE = 1,
        /// <summary>
        /// Based on record
        /// </summary>
        ID_COMP_STYLE_RECORDLEVEL = 2
    }
}
