/*
 * Declares a Prism event whose arguments name one component by server key and id, together with
 * the publishing object, all fixed at construction.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ShowHideConnectingLineEvent : CompositePresentationEvent<ShowHideConnectingLineEventArgs> { }

    public class ShowHideConnectingLineEventArgs : EventArgs
    {
        public readonly ServerCompositeKey ServerKey;
        public readonly Guid ComponentID;        
        public readonly object Source;
        public ShowHideConnectingLineEventArgs(
            ServerCompositeKey serverKey,
            Guid componentID, 
            object source)
        {
            ServerKey = serverKey;
            ComponentID = componentID;
            Source = source;
        }
    }
}
