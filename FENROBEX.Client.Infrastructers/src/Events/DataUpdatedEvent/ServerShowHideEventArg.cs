/*
 * Carries a server key, an optional parent key and a ShowServer flag, all fixed at construction,
 * for toggling a server's visibility.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;
using System.Diagnostics.CodeAnalysis;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class ServerShowHideEventArg : Events.DataUpdatedEvent.BaseDataUpdatedEventArgs
    {
        public ServerShowHideEventArg(ServerCompositeKey serverKey, ServerCompositeKey? parentKey, bool showServer)
            : base(serverKey, parentKey)
        {
            ShowServer = showServer;
        }

        public bool ShowServer { get; private set; }
    }
}
