/*
 * A component node in the energy tree that turns the component's system electrical map
 * configuration into feeder entries. The map string is parsed both at construction and whenever a
 * configuration update carries that parameter. A map with exactly one feeder makes this node stand
 * for the feeder itself, with Network 0 and Feeder set and no children. Any other count adds one
 * feeder child per entry instead. HasFeeders and GetFeeders expose the result, and GetFeeders
 * returns this node or the children depending on that mode.
 */
using System;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Data;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Enums;
using System.Linq;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class EnergyComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        public EnergyComponentTreeItemViewModel(Guid componentKey, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice, IEventAggregator eventAgregator, TreeViewModel treeView)
          : base(componentKey, serverKey, rootServerKey, configurations, dataservice)
        {
            // Every configuration matching the map parameter triggers a rebuild, so if it appears
            // twice the last match wins.
            var nameParm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP);
            foreach (var val in configurations)
                if (val.ConfigurationParameter.Equals(nameParm))
                    BuildFeederNetworkMap(componentKey, serverKey, rootServerKey, val);
        }


        public bool HasFeeders { get; set; }

        /// <summary>
        /// A null value clears the children. A value that is not a string value leaves the children
        /// and the one-feeder flag as they were. HasFeeders is recomputed in each case that does
        /// not throw.
        /// </summary>
        void BuildFeederNetworkMap(Guid componentKey, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, ConfigurationParameterAndValue val)
        {
            try
            {
                if (val != null && val.ConfigurationValue != null)
                {
                    var feederMap = val.ConfigurationValue as FENROBEXValue<string>;

                    if (feederMap != null)
                    {
                        var sMap = feederMap.Value;

                        BuildTree(componentKey, serverKey, rootServerKey, sMap);
                    }
                }
                else
                    Children.Clear();

                // Example: one feeder gives no children but a true flag, so HasFeeders is true;
                // three feeders give three children; an empty map gives false. A null value does
                // not reset the flag, so an earlier one-feeder state keeps this true.
                HasFeeders = (Children.Count > 0) || IsOneNetworkFeederConfiguration;

                // HasFeeders is an auto-property with no notification, so the change is raised
                // explicitly.
                RaisePropertyChanged(nameof(HasFeeders));
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        void BuildTree(Guid componentKey, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, string sMap)
        {
            try
            {
                var feederInfo = new Dictionary<uint, Tuple<string, uint>>();
                
                // The dictionary is keyed by feeder number, and Item1 of each value is used as the
                // display name; the out argument replaces the instance created above.
                XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(sMap, out feederInfo);

                // Parsing runs before this clear, so a map that fails to parse keeps the previous
                // children and flag.
                Children.Clear();
                IsOneNetworkFeederConfiguration = false;


                if (feederInfo.Count == 1)
                {
                    // Network is fixed at 0, as it is for the feeder children built below.
                    Network = 0;
                    Feeder = feederInfo.First().Key;
                    // Reset to false above on every rebuild, so a later map with several feeders
                    // no longer counts as a one-feeder setup.
                    IsOneNetworkFeederConfiguration = true;
                }
                else
                {
                    // An empty map reaches this loop and leaves no children with the flag false.
                    foreach (var feeder in feederInfo)
                    {
                        EnergyFeederTreeItemViewModel t = new EnergyFeederTreeItemViewModel(rootServerKey, serverKey, componentKey, 0, feeder.Key);
                        t.DisplayName = feeder.Value.Item1;

                        Children.Add(t);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        public override void UpdateConfiguration(List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> values)
        {
            try
            {
                // The base update runs first; the feeder map is then rebuilt from the first
                // matching entry, since List.Find returns the first match.
                base.UpdateConfiguration(values);

                var nameParm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP);
                var val = values.Find(p => p.Item1.ConfigurationParameter.Equals(nameParm));

                if (val != null)
                    BuildFeederNetworkMap(ComponentKey, ParentServerKey, RootServerKey, val.Item1);

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        public bool IsOneNetworkFeederConfiguration { get; private set; }


        #region NETWORK STATUS

        public ComplianceResultEnum ComplianceStatus { get; private set; }
        #endregion


        /// <summary>
        /// In one-feeder mode returns a list holding only this node; otherwise returns a copy of
        /// the children, which may be empty.
        /// </summary>
        public List<TreeItemViewModel> GetFeeders()
        {
            if (IsOneNetworkFeederConfiguration) return new List<TreeItemViewModel>() { this };

            return Children.ToList();
        }
        /// <summary>
        /// Network and Feeder are set by BuildTree only in one-feeder mode.
        /// </summary>
        public uint Network { get; set; }
        public uint Feeder { get; set; }
    }
}
