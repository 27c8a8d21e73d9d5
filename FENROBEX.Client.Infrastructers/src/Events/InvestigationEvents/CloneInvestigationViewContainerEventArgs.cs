/*
 * Chart manipulation payload holding two investigation view data sources, a master and a slave, on
 * top of the base investigation ID and flag.
 */
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents
{
    public class CloneInvestigationViewContainerEventArgs : ChartManipulationEventArgsBase
    {
        public InvestigationViewDataSource MasterViewDataSource { get; set; }

        public InvestigationViewDataSource SlaveViewDataSource { get; set; }
    }
}
