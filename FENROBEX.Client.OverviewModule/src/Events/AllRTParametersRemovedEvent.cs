/*
 * Prism event and its payload, which holds a single component Guid set by the constructor and
 * readonly afterwards.
 */
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class AllRTParametersRemovedEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<AllRTParametersRemovedEventArgs>
    {
    }

    public class AllRTParametersRemovedEventArgs : EventArgs
    {
        public readonly Guid ComponentID;
        public AllRTParametersRemovedEventArgs(Guid compID) 
        {
            ComponentID = compID;
        }
    }
}
