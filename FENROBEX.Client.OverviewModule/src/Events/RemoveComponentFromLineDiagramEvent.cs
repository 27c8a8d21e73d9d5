/*
 * Declares two Prism events that share one argument type describing a component to remove: its
 * server key, id, sending object and overview element type.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.OverviewModule.Enums;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class RemoveComponentFromLineDiagramEvent : CompositePresentationEvent<RemoveComponentFromMapArgs> { }

    public class RemoveComponentFromMapArgs : EventArgs
    {
        public readonly ServerCompositeKey ServerKey;
        public readonly Guid ComponentID;
        public readonly object Source;
        public OverviewElementType OverviewType;
        /// <summary>
        /// Not set by the constructor; it stays Guid.Empty unless the publisher assigns it
        /// afterwards.
        /// </summary>
        public Guid LineDiagramID;
        public RemoveComponentFromMapArgs(
            ServerCompositeKey serverKey,
            Guid componentID,
            object source, OverviewElementType ovt)
        {
            ServerKey = serverKey;
            ComponentID = componentID;
            Source = source;
            OverviewType = ovt;
        }
    }
    public class RemoveComponentFromMapEvent : CompositePresentationEvent<RemoveComponentFromMapArgs> { }
}
