/*
 * Prism event whose args pair a master ID with a SlaveActions value; both are settable, and there
 * are no constructor checks.
 */
using Microsoft.Practices.Prism.Events;
using System;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.InvestigationEvents.DualPane
{
    public class SlaveActionsEvent : CompositePresentationEvent<SlaveActionsEventsArgs>
    {
    }

    public class SlaveActionsEventsArgs
    {
        public Guid MasterID { get; set; }
        public SlaveActions SlaveAction { get; set; }
    }
}
