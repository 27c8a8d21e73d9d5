/*
 * A tree node for one feeder of a component. It carries the root server, server, component key,
 * network and feeder numbers that identify that feeder. Its default display name is the translated
 * feeder caption plus the number, for example "Feeder 4", and BuildTree overwrites it with the
 * name from the map.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class EnergyFeederTreeItemViewModel : TreeItemViewModel
    {
        public EnergyFeederTreeItemViewModel(ServerCompositeKey rootServer, ServerCompositeKey server, Guid compositeKey, uint network, uint feeder)
        {
            RootServerKey = rootServer;
            Network = network;
            Feeder = feeder;
            ServerKey = server;
            ComponentKey = compositeKey;
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("PQ_FeederCaption", "Feeder") + " " + Feeder;
        }
        
        public uint Network { get; set; }
        public uint Feeder { get; set; }
        public ServerCompositeKey ServerKey { get; set; }

        public Guid ComponentKey { get; set; }
    }
}
