/*
 * Names a selected user by ID on one server, with an admin flag, all fixed at construction; no
 * parent server key is set.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class SelectUserEventArgs : BaseDataUpdatedEventArgs
    {
        public Guid ID { get; private set; }

        public bool IsAdmin { get; private set; }

        public SelectUserEventArgs(ServerCompositeKey serverKey, Guid id, bool isAdmin)
            : base(serverKey)
        {
            this.ID = id;
            this.IsAdmin = isAdmin;
        }
    }
}
