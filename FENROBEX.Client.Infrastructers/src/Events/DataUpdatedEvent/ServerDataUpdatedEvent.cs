/*
 * Declares the Prism event for server data updates and the args for server state changes. The
 * event's payload type is the base args, so a single subscription receives any derived args and
 * must test the runtime type. Status is the only member that can be set after construction.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class ServerDataUpdatedEvent:CompositePresentationEvent<BaseDataUpdatedEventArgs>
    {
    }

    public class ServerDataUpdatedEventArgs : BaseDataUpdatedEventArgs
    {
        public ConnectionState ServerConnectionState { get; private set; }

        public ConfigurationParameterAndValueContainer ServerConfigurations { get; private set; }

        public PQZStatus? Status { get; set; }

        public ServerDataUpdatedEventArgs(ServerCompositeKey serverKey, ConnectionState serverConnectionState, ConfigurationParameterAndValueContainer serverConfigurations =null, ServerCompositeKey? parentServerKey = null)
            : base(serverKey, parentServerKey)
        {
            this.ServerConnectionState = serverConnectionState;
            this.ServerConfigurations = serverConfigurations;
        }
    }
}
