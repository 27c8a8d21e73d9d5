/*
 * Prism event reporting an electrical diagram change as component locations keyed by component ID,
 * plus the server key they belong to, both fixed at construction.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Events.OverviewEvents
{
    public class ElectricalDiagramChangedArgs: EventArgs
    {
        public readonly Dictionary<Guid, ComponentLocation> ComponentsLocationDict;
        public readonly ServerCompositeKey ServerKey;

        public ElectricalDiagramChangedArgs(Dictionary<Guid, ComponentLocation> compLocations, 
            ServerCompositeKey serverKey)
        {
            ServerKey = serverKey;
            // readonly stops the reference from being swapped, but the dictionary itself is not
            // copied, so its entries can still change after publishing.
            ComponentsLocationDict = compLocations;
        }
    }

    public class ElectricalDiagramChangedEvent: CompositePresentationEvent<ElectricalDiagramChangedArgs>
    {
    }

}
