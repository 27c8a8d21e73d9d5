/*
 * Creates the preview versions of server, component and tag tree items, giving each the data
 * service passed in at construction. Server and tag items also receive this factory and the tree
 * view. Component items receive neither.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Tags
{
    public class PreviewTreeItemsFactory : ITreeItemFactory
    {
        /// <summary>
        /// Set once in the constructor and passed to every item this factory creates.
        /// </summary>
        IDataService _dataservice;
        public PreviewTreeItemsFactory(IDataService dataservice)
        {
            _dataservice = dataservice;
        }
        public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView
              , ServerCompositeKey serverKey
              , ConfigurationParameterAndValueContainer configurationParameterAndValueContainer
              , ConnectionState connectionState
              , bool supportRemoteServersHierarchy
              , ServerCompositeKey? rootServerKey = null
              , ServerCompositeKey? parentServerKey = null)
        {
            // The supportRemoteServersHierarchy argument is not passed on. The constructor gets a
            // constant false instead, whatever the caller supplied. The optional root and parent
            // keys pass through unchanged, including null.
            return new PreviewServerTreeItemViewModel(treeView
               , serverKey
               , configurationParameterAndValueContainer
               , connectionState
               , false
               , _dataservice
               , this
               , rootServerKey
               , parentServerKey);
        }

        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView
            , Guid guid
            , ServerCompositeKey parentServerKey
            , ServerCompositeKey rootServerKey
            , IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // The treeView argument is not used here. The component item gets only its guid, keys,
            // configurations and the data service.
            return new PreviewComponentTreeItemViewModel(guid
                , parentServerKey
                , rootServerKey
                , configurations
                , _dataservice);
        }

        public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel treeView)
        {
            // The tree view is passed last here, although it is the last parameter of this method
            // and the first of the other two.
            return new PreviewTagTreeItemViewModel(rootServerKey
                , tagAndValue
                , _dataservice
                , this
                , treeView);
        }
    }
}
