/*
 * A client-settings change event subtype that adds no members to its base class.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents;

namespace FENROBEX.Client.Infrastructers.Events.ProxyEvents
{
    public class ProxyChangedEvent : ClientSettingsChangedEventBase
    {

    }
}
