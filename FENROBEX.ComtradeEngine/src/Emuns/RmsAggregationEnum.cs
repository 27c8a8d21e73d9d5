namespace FENROBEX.ComtradeEngine.Emuns
{
    /// <summary>
    /// Written for the build: how a channel's RMS values are aggregated; the engine writes its
    /// frequency channel with VECTOR.
    /// </summary>
    enum RmsAggregationEnum : byte
    {
        VECTOR
    }
}
