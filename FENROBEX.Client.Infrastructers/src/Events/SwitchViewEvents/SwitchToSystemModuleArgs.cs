using FENROBEX.Client.Infrastructers.Data;
using System;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    /// <summary>
    /// Names the server and component that the system module should open on; not derived from
    /// SwitchViewArgs, so it has no destination.
    /// </summary>
    public class SwitchToSystemModuleArgs: EventArgs
    {
        public SwitchToSystemModuleArgs(ServerCompositeKey serverKey, Guid componentID)
        {
            ServerKey = serverKey;
            ComponentID = componentID;
        }

        /// <summary>
        /// Both values stay writable after construction.
        /// </summary>
        public ServerCompositeKey ServerKey { get; set; }

        public Guid ComponentID { get; set; }
    }
}
