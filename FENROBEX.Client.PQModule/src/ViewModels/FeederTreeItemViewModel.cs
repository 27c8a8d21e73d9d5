/*
 * A tree node for one feeder of a network, carrying its network and feeder numbers and the root
 * server, server and component keys it was built with.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Translator;
using System;
using System.Runtime.CompilerServices;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class FeederTreeItemViewModel : TreeItemViewModel
    {
        public FeederTreeItemViewModel(ServerCompositeKey rootServer, ServerCompositeKey server, Guid compositeKey, uint network, uint feeder)
        {
            base.RootServerKey = rootServer;
            Network = network;
            Feeder = feeder;
            ServerKey = server;
            ComponentKey = compositeKey;
            // The number is appended with no space after the translated or default caption, so
            // feeder 3 shows as "Feeder3".
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("PQ_FeederCaption", "Feeder") + Feeder.ToString();
        }

        public uint Network
        {
            get;
            set;
        }

        public uint Feeder
        {
            get;
            set;
        }

        public ServerCompositeKey ServerKey
        {
            get;
            set;
        }

        public Guid ComponentKey
        {
            get;
            set;
        }
    }
}
