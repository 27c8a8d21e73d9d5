/*
 * Switch-view payload that names a destination module plus a server key and a set of component IDs
 * to show there. The destination goes to SwitchViewArgs through the base constructor, and the
 * other values are fixed at construction.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchToComponentViewArgs : SwitchViewArgs
    {
        public SwitchToComponentViewArgs(
            ModuleEnumeration destination,
            ServerCompositeKey serverKey,
            IEnumerable<Guid> componentID)
            : base(destination)
        {
            // The ID sequence is stored as given, not copied, so a lazy sequence is evaluated
            // again each time a subscriber enumerates it.
            ComponentIDs = componentID;
            ServerKey = serverKey;
        }

        public IEnumerable<Guid> ComponentIDs { get; private set; }

        public ServerCompositeKey ServerKey { get; private set; }
    }
}
