/*
 * Chart manipulation payload carrying the event data source to add to an investigation view.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class AddEventInvestigationViewEventArgs : ChartManipulationEventArgsBase
    {
        public EventDataSource EventDataSource { get; set; }
    }
}
