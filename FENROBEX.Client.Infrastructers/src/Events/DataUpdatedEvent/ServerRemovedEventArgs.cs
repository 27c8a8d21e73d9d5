/*
 * Names a removed server, its optional parent key and the component IDs tied to it. Components is
 * a copy of the given sequence, and null gives an empty list rather than null.
 */
using FENROBEX.Client.Infrastructers.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class ServerRemovedEventArgs : BaseDataUpdatedEventArgs
    {
        public ServerRemovedEventArgs(ServerCompositeKey serverKey, ServerCompositeKey? parentKey, IEnumerable<Guid> components) 
            : base(serverKey, parentKey)
        {
            if (components != null)
            {
                Components = new List<Guid>(components);
            }
            else
            {
                Components = new List<Guid>();
            }
        }

        public IEnumerable<Guid> Components { get; private set; }
    }
}
