using System;

namespace FENROBEX.PQDif.Common
{
    /// <summary>
    /// The Element Type
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// DataRecord
        /// </summary>
        DataRecord,
        /// <summary>
        /// HeaderRecord
        /// </summary>
        HeaderRecord,
        /// <summary>
        /// FullRecord
        /// </summary>
        FullRecord
    }
}
