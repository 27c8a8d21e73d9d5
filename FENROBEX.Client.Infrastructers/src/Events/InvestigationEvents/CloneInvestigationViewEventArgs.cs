/*
 * Chart manipulation payload carrying the one investigation view data source to clone.
 */
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class CloneInvestigationViewEventArgs : ChartManipulationEventArgsBase
    {
         public InvestigationViewDataSource ViewDataSource { get; set; }
    }
}
