/*
 * A client settings change event that has no members of its own and reuses the base args.
 */
using FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents;

namespace FENROBEX.Client.Infrastructers.Events.ClientSettingsEvents.ProxyEvents
{
    public class DataAvailabilityPeriodChangedEvent:ClientSettingsChangedEventBase
    {
        
    }
}
