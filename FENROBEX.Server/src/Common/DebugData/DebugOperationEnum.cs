namespace FENROBEX.Server.Common.DebugData
{
    /// <summary>
    /// Values are implicit, 0 to 2 in declaration order. Inserting a member shifts the later ones.
    /// </summary>
    public enum DebugOperationEnum
    {
        IsCross1MinSummarySync,
        IsConfigChange,
        IsHoleExistsInTimeRange,
        // Names the server and other parts use.
        Is1minRegressionCrossSummarySync
    }
}
