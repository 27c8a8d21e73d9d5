/*
 * Wraps a Syncfusion SfChart reference that cannot change after construction.
 */
using Com.Syncfusion.Charts;

namespace FENROBEX.Mobile.Data
{
    public class MyChart
    {
        public SfChart Chart { get; }
        public MyChart(SfChart chart)
        {
            Chart = chart;
        }
    }
}
