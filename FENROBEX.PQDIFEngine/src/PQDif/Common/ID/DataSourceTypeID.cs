namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// the data source type id
    /// </summary>
    public enum DataSourceTypeID
    {
        /// <summary>
        /// Data Source from Incident
        /// </summary>
        MEASURE = 0,
        /// <summary>
        /// Data Source Manual
        /// </summary>
        MANUAL = 1,
        /// <summary>
        /// Data Source from simulation.
        /// </summary>
        SIMULATE = 2,
        /// <summary>
        /// Data Source from benckmark
        /// </summary>
        BENCHMARK = 3,
        /// <summary>
        /// Data Source form Debug
        /// </summary>
        DEBUG = 4,
        // Names the server and other parts use.
        INSTANTANEOUS = 5
    }
}
