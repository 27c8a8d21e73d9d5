namespace FENROBEX.Server.DataBase.AbstractLayer
{
    /// <summary>
    /// Names of the Historicaly_DataMapping table: the parameters that have historical data columns.
    /// </summary>
    public static class HistoricalyDataMapping
    {
        public const string TableName = "Historicaly_DataMapping";
        public const string ParameterNameCol = "ParameterName";
    }
}
