using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Represents the view model for viewing/interacting with the electrical components present on a given system/site
    /// </summary>
    public class SelectTemplatesComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        private readonly IInvestigationDialogController _investigationDialogController;
        private readonly IEventAggregator _eventAggregator;

        private bool _isSelected;
        public bool IsSelected 
        {
            get { return _isSelected; }
            set 
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets the selected feeders of this component
        /// </summary>
        public HashSet<uint> SelectedFeeders { get; set; } = new HashSet<uint>(); 

        /// <summary>
        /// Initializes a new instance of the SelectTemplatesComponentTreeItemViewModel class
        /// </summary>
        /// <param name="compID">The ID of the component being represented</param>
        /// <param name="serverKey">The host composite key of the component being represented</param>
        /// <param name="rootServerKey">The root composite key of the component being represented</param>
        /// <param name="configurations">Component configuration parameters and values</param>
        /// <param name="dataservice">The IDataService instance</param>
        public SelectTemplatesComponentTreeItemViewModel(Guid compID, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations, IDataService dataservice, IInvestigationDialogController investigationDialogController, IEventAggregator eventAggregator)
            : base(compID, serverKey, rootServerKey, configurations, dataservice)
        {
            _investigationDialogController = investigationDialogController;
            _eventAggregator = eventAggregator;

            ConfigurationParameterBase sysMapParameter =
                StandardConfigurationMapping.Instance.
                GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP);

            // A feeder tree is built for every configuration entry that is the system electrical
            // map parameter.
            foreach (ConfigurationParameterAndValue configVal in configurations)
            {
                if (configVal.ConfigurationParameter.Equals(sysMapParameter))
                {
                    BuildFeederNetworkMap(compID, serverKey, rootServerKey, configVal);
                }
            }
        }

        private void BuildFeederNetworkMap(Guid componentKey, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, ConfigurationParameterAndValue val)
        {
            try
            {
                if (val != null && val.ConfigurationValue != null)
                {
                    FENROBEX.Data.Common.Values.FENROBEXValue<string> fenrobexValue = val.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>;

                    if (fenrobexValue != null)
                    {
                        String xmlMap = fenrobexValue.Value;
                        BuildTree(componentKey, serverKey, rootServerKey, xmlMap);
                    }
                }
                else
                {
                    // Without a map value, the component shows no feeders.
                    Children.Clear();
                }

                // A component with a single feeder counts as having feeders even if it has no
                // children.
                HasFeeders = Children.Count > 0 || IsOneNetworkFeederConfiguration;
                this.RaisePropertyChanged("HasFeeders");
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Rebuilds the feeder children from the XML map. Parse errors are logged, and in that case
        /// the children are left as they were before the failure.
        /// </summary>
        private void BuildTree(Guid componentKey, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, String sMap)
        {
            try
            {
                Dictionary<uint, Tuple<String, uint>> networksAndFeedersMap;

                FENROBEX.Data.Configurations.Utilities.XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(sMap, out networksAndFeedersMap);

                Children.Clear();

                //Following the familiar one network / one feeder scenario, meaning: no networks, or one network with one feeder
                if (networksAndFeedersMap.Count == 1)
                {
                    Network = 0;
                    Feeder = networksAndFeedersMap.First().Key;
                    IsOneNetworkFeederConfiguration = true;

                    FeederTreeItemViewModel fci = new FeederTreeItemViewModel(rootServerKey, serverKey, componentKey, 0, networksAndFeedersMap.First().Key, SelectedFeeders);
                    fci.DisplayName = networksAndFeedersMap.First().Value.Item1;
                    Children.Add(fci);
                }
                else
                {
                    foreach (var dictionaryItem in networksAndFeedersMap)
                    {
                        // Network is always passed as 0. Every child shares the component's
                        // SelectedFeeders set.
                        FeederTreeItemViewModel fci = new FeederTreeItemViewModel(rootServerKey, serverKey, componentKey, 0, dictionaryItem.Key, SelectedFeeders);
                        fci.DisplayName = dictionaryItem.Value.Item1;
                        Children.Add(fci);
                    }
                }

            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Gets whether or not this component has exactly one feeder
        /// </summary>
        public bool IsOneNetworkFeederConfiguration { get; private set; }

        /// <summary>
        /// Gets whether or not the component has feeders (or feeders+networks)
        /// </summary>
        public bool HasFeeders { get; set; }

        public uint Network { get; set; }
        public uint Feeder { get; set; }
    }
}
