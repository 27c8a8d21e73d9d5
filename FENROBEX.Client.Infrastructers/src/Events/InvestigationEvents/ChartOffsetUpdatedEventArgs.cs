/*
 * Chart manipulation payload naming, by ChartID, the chart whose offset was updated.
 */
using System;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
   
        public class ChartOffsetUpdatedEventArgs : ChartManipulationEventArgsBase
    {
        public Guid ChartID { get; set; }
    }
}
