/*
 * Prism event reporting that a component's connection status changed, identified by server key and
 * component ID. The constructor fills all three values.
 */
using System.Runtime.CompilerServices;
using System;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Device;

namespace FENROBEX.Client.Infrastructers.Events.RealtimeEvents
{
    public class ComponentConnectionStateChangedEvent : CompositePresentationEvent<ComponentConnectionStateChangedEventArgs>
    {
    }

    public class ComponentConnectionStateChangedEventArgs : EventArgs
    {
        public ComponentConnectionStateChangedEventArgs(ServerCompositeKey serverKey, Guid componentID, DeviceConnectionStatusEnum status)
        {
            ConnectionStatus = status;
            ServerKey = serverKey;
            ComponentID = componentID;
        }

        /// <summary>
        /// Every setter is public, so the status, server key and component ID can be overwritten
        /// after construction by the publisher or by any code holding the payload.
        /// </summary>
        public DeviceConnectionStatusEnum ConnectionStatus { get; set; }

        public ServerCompositeKey ServerKey { get; set; }

        public Guid ComponentID { get; set; }
    }
}
