/*
 * Power-quality component node in the component tree that shows the component's feeders. The
 * feeder-network-map configuration value, an XML string, is parsed into feeder ids and names,
 * either from the initial configurations or from later updates. A map with one entry marks the
 * component as a single network/feeder configuration with no child nodes. Otherwise each entry
 * becomes a FeederTreeItemViewModel child. HasFeeders is recomputed after every rebuild.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Utilities;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class PQComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        public PQComponentTreeItemViewModel(Guid componentKey, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice, IEventAggregator eventAgregator, TreeViewModel treeView)
            : base(componentKey, serverKey, rootServerKey, configurations, dataservice)
        {

            ConfigurationParameterBase nameConf = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MonitoringPointFeederNetworkMap);
            // Every configuration matching the feeder map parameter triggers a rebuild, and each
            // rebuild clears the children first, so the last match wins.
            foreach (var v in configurations)
            {
                if (!v.ConfigurationParameter.Equals(nameConf)) continue;               
                BuildFeederNetworkMap(componentKey, serverKey, rootServerKey, v);

            }

        }
        /// <summary>
        /// Rebuilds the feeder children from one configuration value and refreshes HasFeeders.
        /// Errors are logged instead of thrown.
        /// </summary>
        private void BuildFeederNetworkMap(Guid componentKey,
            ServerCompositeKey serverKey,
            ServerCompositeKey rootServerKey, ConfigurationParameterAndValue val)
        {
            try
            {
                // A null value clears the children. A non-null value that is not a string leaves
                // the current children unchanged.
                if (val != null && val.ConfigurationValue != null)
                {
                    if (val.ConfigurationValue is FENROBEX.Data.Common.Values.FENROBEXValue<string> xmlVal)
                    {
                        var sMap = xmlVal.Value;
                        BuildTree(componentKey, serverKey, rootServerKey, sMap);
                    }

                }
                else
                {
                    Children.Clear();
                }
                // HasFeeders is an auto-property, so the change notification is raised by hand for
                // the view to pick it up.
                HasFeeders = Children.Count > 0 || IsOneNetworkFeederConfiguration;
                RaisePropertyChanged(nameof(HasFeeders));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }

        /// <summary>
        /// Parses the map into a dictionary keyed by feeder id, whose value holds the display name
        /// in Item1. It then rebuilds the children from that dictionary.
        /// </summary>
        private void BuildTree(Guid componentKey,
            ServerCompositeKey serverKey,
            ServerCompositeKey rootServerKey, string sMap)
        {
            try
            {
                var map = new Dictionary<uint, Tuple<string, uint>>();
                XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(sMap, out map);              
                Children.Clear();
                    // One entry: Network is 0 and Feeder is that entry's key, and no child nodes
                    // are added. An empty map adds no children and sets neither field.
                    if (map.Count == 1)// one network one feeder configuration
                    {
                        Network = 0;
                        Feeder = map.First().Key;
                        IsOneNetworkFeederConfiguration = true;
                    }
                    else
                    {
                        foreach (KeyValuePair<uint, Tuple<string, uint>> kvp in map)
                        {
                            // Every child is created with network 0 and its feeder id, and is
                            // parented to this node so the tree can navigate upward.
                            FeederTreeItemViewModel ftivm = new FeederTreeItemViewModel(rootServerKey, serverKey, componentKey, 0, kvp.Key);
                            ftivm.DisplayName = kvp.Value.Item1;
                            ftivm.Parent = this;
                            Children.Add(ftivm);
                        }
                    }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
        public bool IsOneNetworkFeederConfiguration { get; private set; }
        public bool HasFeeders { get; set; }

        public ComplianceResultEnum ComplianceStatus { get; private set; }

        public uint Network { get; set; }
        public uint Feeder { get; set; }
        /// <summary>
        /// Runs the base update first, then rebuilds feeders only if the batch contains the feeder
        /// map parameter. List.Find returns null when no tuple matches.
        /// </summary>
        public override void UpdateConfiguration(List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> values)
        {
            try
            {
                base.UpdateConfiguration(values);
                ConfigurationParameterBase nameParm = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MonitoringPointFeederNetworkMap);
                var nameValue = values.Find(p => p.Item1.ConfigurationParameter.Equals(nameParm));
                if (nameValue != null)
                {
                    BuildFeederNetworkMap(ComponentKey, ParentServerKey, RootServerKey, nameValue.Item1);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
