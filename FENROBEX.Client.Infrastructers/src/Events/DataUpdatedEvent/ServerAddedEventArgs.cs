/*
 * Carries a server's key and connection state, plus an optional configuration container and parent
 * server key. The configuration container is stored as given and stays null when omitted.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class ServerAddedEventArgs : BaseDataUpdatedEventArgs
    {
        public ConnectionState ServerConnectionState { get; private set; }

        public ConfigurationParameterAndValueContainer ServerConfigurations { get; private set; }

        public ServerAddedEventArgs(ServerCompositeKey serverKey, ConnectionState serverConnectionState, ConfigurationParameterAndValueContainer serverConfigurations = null, ServerCompositeKey? parentServerKey = null)
            : base(serverKey, parentServerKey)
        {
            this.ServerConnectionState = serverConnectionState;
            this.ServerConfigurations = serverConfigurations;
        }
    }

}
