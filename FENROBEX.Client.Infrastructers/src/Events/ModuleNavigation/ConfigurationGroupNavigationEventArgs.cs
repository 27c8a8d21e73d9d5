/*
 * A navigation payload that extends the switch-to-component arguments with a group code. The
 * constructor forwards the destination, server key and component IDs unchanged to the base.
 * GroupCode stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.ModuleNavigation
{
    public class ConfigurationGroupNavigationEventArgs : SwitchToComponentViewArgs
    {
        public ConfigurationGroupNavigationEventArgs(ModuleEnumeration destination, ServerCompositeKey serverKey, IEnumerable<Guid> componentID)
            : base(destination, serverKey,componentID)
        { }

        public string GroupCode { get; set; }
    }
}
