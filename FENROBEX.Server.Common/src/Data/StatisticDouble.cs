namespace FENROBEX.Server.Common.Data
{
    /// <summary>
    /// A double held by reference, so a value kept in a statistics map can be summed up in place.
    /// </summary>
    public class StatisticDouble
    {
        public double Value;

        public StatisticDouble(double Value)
        {
            this.Value = Value;
        }
    }
}
