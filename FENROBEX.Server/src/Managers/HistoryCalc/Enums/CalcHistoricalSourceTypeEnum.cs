namespace FENROBEX.Server.Managers.HistoryCalc.Enums
{
    /// <summary>
    /// Values are implicit, from Calc at 0 to Refetch at 3.
    /// </summary>
    public enum CalcHistoricalSourceTypeEnum
    {
        Calc,
        Recalc,
        Fetch,
        Refetch,
        // Names the server and other parts use.
        Push
    }
}
