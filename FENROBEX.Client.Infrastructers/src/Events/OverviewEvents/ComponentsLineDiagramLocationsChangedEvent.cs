/*
 * Prism event reporting line diagram locations that changed, keyed by component ID, together with
 * the server, a drop flag, the sender and a map object that publishers set after construction.
 */
using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Events.OverviewEvents
{
    public class ComponentsLineDiagramLocationChangedArgs : EventArgs
    {
        /// <summary>
        /// A public field that publishers may set to true after construction; both this initializer
        /// and the constructor leave it false.
        /// </summary>
        public bool OnOutsideUpdate = false;
        public ComponentsLineDiagramLocationChangedArgs(Dictionary<Guid, LineDiagramLocation> componentsWithChangedLocation)
        {
            // The dictionary is kept by reference, not copied, so a publisher that changes it
            // afterwards changes what subscribers read.
            ComponentsWithChangedLocation = componentsWithChangedLocation;
            OnOutsideUpdate = false;
        }

        public ServerCompositeKey Server { get; set; }

        public Dictionary<Guid, LineDiagramLocation> ComponentsWithChangedLocation { get; private set; }

        public bool OnDrop { get; set; } 

        public object Sender { get; set; }

        public object Map { get; set; }
    }

    public class ComponentsLineDiagramLocationsChangedEvent : CompositePresentationEvent<ComponentsLineDiagramLocationChangedArgs>
    {
    }


}
