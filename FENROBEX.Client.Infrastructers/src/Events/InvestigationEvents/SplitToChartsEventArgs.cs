/*
 * Chart manipulation payload naming, by ChartID, the chart a split-to-charts request applies to.
 */
using FENROBEX.CommonUI.Data;
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class SplitToChartsEventArgs : ChartManipulationEventArgsBase
    {
         public Guid ChartID { get; set; }
    }
}
