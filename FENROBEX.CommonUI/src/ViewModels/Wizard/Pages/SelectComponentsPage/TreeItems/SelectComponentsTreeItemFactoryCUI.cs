/*
 * Creates the select-components variants of the server, component and tag tree items. Every item
 * it creates shares one WizardDialogController and the same selected-items data source. A
 * component item's type depends on how many feeders the component has. When IgnoreFeeders is set,
 * it always gets a single-feeder item with the unknown feeder id. Otherwise the factory fetches
 * the component's feeder-names configuration through the XML request delegate and chooses by the
 * resulting feeder count.
 */
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Data;
using System.Windows;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.PQZxml;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class SelectComponentsTreeItemFactoryCUI : ITreeItemFactoryCUI
    {
        #region Member vars
        /// <summary>
        /// Created once in the constructor and passed to every item this factory creates, so all of
        /// them share one controller.
        /// </summary>
        protected readonly IWizardDialogController _wizardDialogController;
        protected readonly SelectComponentsSelectedItemsDataSource _selectedComponentsDataSource;
        protected Func<byte[], byte[]> _binaryRequest;
        protected Func<string, string> _xmlRequest;
        #endregion

        #region Ctor
        /// <summary>
        /// binaryRequest and xmlRequest are stored for later calls; only the XML delegate is used
        /// by the methods shown here.
        /// </summary>
        public SelectComponentsTreeItemFactoryCUI(Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, SelectComponentsSelectedItemsDataSource selectedComponentsataSource, bool ignoreFeeders)
        {
            _wizardDialogController = new WizardDialogController();
            _selectedComponentsDataSource = selectedComponentsataSource;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            IgnoreFeeders = ignoreFeeders;
        }
        #endregion
        /// <summary>
        /// Read on each component creation, so changing it affects only items created afterwards.
        /// </summary>
        public bool IgnoreFeeders { get; set; }
        #region ITreeItemFactory implementation

        public virtual ServerTreeItemViewModelCUI CreateServerTreeItemViewModel(TreeViewModelCUI treeView, ServerCUI server, bool supportRemoteServersHierarchy, PQZDateTime start, PQZDateTime end
                                                                                , ServerCompositeKeyCUI? rootServerKey = null, ServerCompositeKeyCUI? parentServerKey = null)
        {
            // The factory passes itself in, so the server item can create its children through the
            // same factory.
            return new SelectComponentsServerTreeItemViewModelCUI(treeView, server, supportRemoteServersHierarchy, _wizardDialogController, this, _selectedComponentsDataSource, start, end, rootServerKey, parentServerKey);
        }

        public virtual ComponentTreeItemViewModelCUI CreateComponentTreeItemViewModel(TreeViewModelCUI treeView, Guid guid, ServerCompositeKeyCUI parentServerKey, ServerCompositeKeyCUI rootServerKey,
                                                                                      IEnumerable<ConfigurationParameterAndValue> configurations, PQZDateTime start, PQZDateTime end)
        {
            // Skips the server round trip entirely and treats the component as having one unknown
            // feeder.
            if(IgnoreFeeders)
            {
                return new SelectComponentsSingleFeederComponentTreeItemViewModelCUI(guid, 
                                                                                     parentServerKey, 
                                                                                     rootServerKey, 
                                                                                     configurations, 
                                                                                     _wizardDialogController, 
                                                                                     _selectedComponentsDataSource,
                                                                                     (uint)FeederAndNetworkNameTable.Unknown.Id);
            }

            StandardConfiguration feedersNamesStringCofig = new(StandardConfigurationEnum.FeedersNamesStringList, FENROBEXType.STRING);
            List<ConfigurationParameterBase> parameters = new() { feedersNamesStringCofig };
            // Asks for the single feeder-names string configuration of this component over the
            // start to end range.
            GetBaseConfigurationRecord record = new(guid, start, end, parameters, false, false);

            FENROBEXRequest request = new(Guid.NewGuid(), Guid.Empty);

            request.AddRecord(record);

            var xml = PQZxmlWriter.WriteMessage(request, true);
            // The request is serialised to XML and sent through the delegate, and the call waits
            // for the reply string.
            var xmlRes = _xmlRequest.Invoke(xml);
            // Expects the response's first record to be a BaseConfigurationRecord; any other shape
            // makes the following lines throw.
            var response = (PQZxmlReader.ReadMessage(xmlRes) as FENROBEXResponse).GetRecord(0) as BaseConfigurationRecord;
            // Uses the first time entry's value; First() throws InvalidOperationException if the
            // response holds no entries.
            string feedersAndNetworksNames = response.TimeToConfigurationContainerDictionary.First().Value.GetConfigurationValue<string>(StandardConfigurationEnum.FeedersNamesStringList);
            Dictionary<uint, Tuple<string, uint>>? feedersNamesAndNetworkId = null;
            // Parses the string into a map from feeder id to a pair of feeder name and network id.
            XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(feedersAndNetworksNames, out feedersNamesAndNetworkId);
            SimpleElectricalFeederMap feedersMap = new SimpleElectricalFeederMap(feedersNamesAndNetworkId);
            int feedersCount = feedersMap.FeedersCount;
            // feederId stays at the unknown id unless there is exactly one feeder, in which case
            // it takes that feeder's id.
            uint feederId = FeederAndNetworkNameTable.Unknown.Id;
            if (feedersCount == 1)
                feederId = feedersMap.GetFeedersIDs().First();

            // With no feeders, the item gets the unknown id and is flagged as having no feeder
            // found.
            if (feedersCount < 1)
                return new SelectComponentsSingleFeederComponentTreeItemViewModelCUI(guid,
                                                                                     parentServerKey,
                                                                                     rootServerKey,
                                                                                     configurations,
                                                                                     _wizardDialogController,
                                                                                     _selectedComponentsDataSource,
                                                                                     feederId,
                                                                                     isNoFeederFound: true);

            if (feedersCount == 1)
                return new SelectComponentsSingleFeederComponentTreeItemViewModelCUI(guid,
                                                                                     parentServerKey,
                                                                                     rootServerKey,
                                                                                     configurations,
                                                                                     _wizardDialogController,
                                                                                     _selectedComponentsDataSource,
                                                                                     feederId);

            // Two or more feeders give a multi-feeder item that receives the whole feeder map
            // instead of a single id.
            return new SelectComponentsMultiFeedersComponentTreeItemViewModelCUI(guid, parentServerKey, rootServerKey, configurations, _wizardDialogController,
                                                                                 _selectedComponentsDataSource, feedersMap);
        }

        public virtual TagTreeItemViewModelCUI CreateTagTreeItemViewModel(ServerCompositeKeyCUI rootServerKey, ConfigurationParameterAndValue tagAndValue)
        {
            // Tag items get this factory and the shared data source but not the dialog controller.
            return new SelectComponentsTagTreeItemViewModelCUI(rootServerKey, tagAndValue, this, _selectedComponentsDataSource);
        }
        #endregion
    }
}
