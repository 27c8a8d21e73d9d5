/*
 * Names a selected group by ID on one server, with an admin flag, all fixed at construction; no
 * parent server key is set.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class SelectGroupEventArgs : BaseDataUpdatedEventArgs
    {
        public Guid ID { get; private set; }

        public bool IsAdmin { get; private set; }

        public SelectGroupEventArgs(ServerCompositeKey serverKey, Guid id, bool isAdmin)
            : base(serverKey)
        {
            this.ID = id;
            this.IsAdmin = isAdmin;
        }
    }
}
