/*
 * Plain payload for switching to an investigation, holding only a settable string array.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchToInvestigationEventArgs
    {
        public string[] Args { get; set; }
    }
}
