/*
 * An immutable selection payload. It holds a server key and a component Guid in readonly fields.
 * Only the constructor sets them, and it stores the componentKey argument as ComponentID.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.SelectionEvents
{
    public class SelectComponentArgs
    {
        public readonly ServerCompositeKey ServerKey;

        public readonly Guid ComponentID;

        public SelectComponentArgs(ServerCompositeKey serverKey, Guid componentKey)
        {
            this.ComponentID = componentKey;
            this.ServerKey = serverKey;
        }
    }
}
