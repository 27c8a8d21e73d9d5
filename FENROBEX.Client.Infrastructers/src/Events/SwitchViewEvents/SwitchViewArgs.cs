/*
 * Base payload for view switches, holding the destination module fixed at construction; derived
 * payloads set it through their base constructor call.
 */
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchViewArgs
    {
        public SwitchViewArgs(ModuleEnumeration destination)
        {
            Destination = destination;
        }

        public ModuleEnumeration Destination { get; private set; }
    }
}
