/*
 * Common base for server data update args: every instance names the server key and may also name a
 * parent server key, which stays null when omitted.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Configurations;
using System;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public abstract class BaseDataUpdatedEventArgs:EventArgs
    {
        public ServerCompositeKey ServerKey { get; private set; }

        public ServerCompositeKey? ParentServerKey { get; private set; }

        public BaseDataUpdatedEventArgs(ServerCompositeKey serverKey, ServerCompositeKey? parentServerKey = null)
        {
            ServerKey = serverKey;
            ParentServerKey = parentServerKey;
        }
    }
}
