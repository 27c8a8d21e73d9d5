/*
 * Chart manipulation payload carrying a MaxOffset value for the chart container named by the base
 * ID.
 */
namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class SetChartOffsetEventArgs : ChartManipulationEventArgsBase
    {
        public double MaxOffset { get; set; }
    }
}
