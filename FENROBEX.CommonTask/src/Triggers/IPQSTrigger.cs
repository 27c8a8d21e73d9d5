namespace FENROBEX.Data.Triggers
{
    /// <summary>
    /// Common type of every task trigger (immediate, schedule, event, continuous); callers test
    /// for the concrete trigger class.
    /// </summary>
    public interface IPQSTrigger
    {
    }
}
