namespace FENROBEX.PowerQuality.Results
{
    /// <summary>
    /// Written for the build: the common interface of the rule results (StatisticSummary,
    /// EventBaseSummary). No caller reads a result through it, so it holds no members.
    /// </summary>
    public interface ISummary
    {
    }
}
