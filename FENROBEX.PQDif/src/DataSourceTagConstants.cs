namespace FENROBEX.PQDif
{
    /// <summary>
    /// Tags of the data source record that the writer names through constants.
    /// </summary>
    public static class DataSourceTagConstants
    {
        public const string TAG_SERIES_NOMINAL_QUANTITY = "0fa118c8-cb4a-11d2-b30b-fe25cb9a1760";
    }
}
