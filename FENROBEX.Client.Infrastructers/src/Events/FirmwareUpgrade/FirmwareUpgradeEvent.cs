/*
 * Prism event whose args name a server and map component IDs to versions; both properties are
 * settable and start null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.FirmwareUpgrade
{
    public class FirmwareUpgradeEvent : CompositePresentationEvent<FirmwareUpgradeEventArgs>
    {
    }

    public class FirmwareUpgradeEventArgs : EventArgs
    {
        public Data.ServerCompositeKey Server { get; set; }
        public Dictionary<Guid, Version> ComponentIdsAndVersions { get; set; }
    }
}
