/*
 * Payload of OpenComponentForUpdateEvent: the Guid of the component to open and the
 * ServerCompositeKey of its server, taken in that order.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.SystemModule.Events
{
    public class OpenComponentForUpdateEventArgs : EventArgs
    {

        public OpenComponentForUpdateEventArgs(Guid ID, ServerCompositeKey key)
        {
            ComponentID = ID;
            ServerKey = key;
        }

        public Guid ComponentID { get; set; }

        public ServerCompositeKey ServerKey { get; set; }
    }
}
