namespace FENROBEX.Server.DataBase.AbstractLayer
{
    /// <summary>
    /// Names of the HistoricalRecalcPrms table: the parameter configuration of each recalc group
    /// and resolution of HistoricalCalc.
    /// </summary>
    public static class HistoricalRecalcPrms
    {
        public const string TableName = "HistoricalRecalcPrms";
        public const string ResolutionCol = "Resolution";
        public const string RecalcGroupCol = "RecalcGroup";
        public const string GroupConfigurationCol = "GroupConfiguration";
    }
}
