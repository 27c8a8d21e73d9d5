/*
 * A tree node for one network that adds one feeder child per number given, passing each child the
 * same keys.
 */
using System;
using FENROBEX.Data.PowerQuality.Enums;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class NetworkTreeItemViewModel : TreeItemViewModel
    {
        public NetworkTreeItemViewModel(ServerCompositeKey rootServer, ServerCompositeKey server, Guid componentID, uint network, IEnumerable<uint> feeders)
        {
            // This caption is not translated, so network 2 shows as "Network 2".
            DisplayName = "Network " + network;
            ServerKey = server;
            ComponetID = componentID;
            RootServerKey = rootServer;
            // A null sequence throws here; an empty one leaves no children; duplicate numbers give
            // duplicate children.
            foreach (uint feeder in feeders)
                this.Children.Add(new FeederTreeItemViewModel(rootServer, server, componentID, network, feeder));
        }

        public ComplianceResultEnum ComplianceStatus { get; set; }
        public ServerCompositeKey ServerKey { get; set; }
        public Guid ComponetID { get; set; }
    }
}
