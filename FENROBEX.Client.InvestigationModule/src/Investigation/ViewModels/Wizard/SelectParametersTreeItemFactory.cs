/*
 * Builds the wizard-specific server, component and tag nodes for the parameter-selection tree. The
 * server and tag nodes receive this factory as their ITreeItemFactory, so nodes created beneath
 * them also come from here. Each component node gets a hasParameters flag, which is worked out
 * from the per-component parameter map for the configured chart type. The shared
 * SelectedComponentsDataSource goes to every server node to limit which components appear.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectParametersTreeItemFactory : ITreeItemFactory
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IDataService _dataService;
        private readonly IInvestigationDialogController _investigationDialogController;
        /// <summary>
        /// This map is keyed by component id. A null map turns off the parameter check, and every
        /// component is treated as having parameters. A component missing from a non-null map is
        /// treated as having none.
        /// </summary>
        private readonly Dictionary<Guid, ComponentAvailableParametersContainer> _availableParametersMap;
        private readonly SelectedComponentsDataSource _selectedComponentsDataSource;
        /// <summary>
        /// The chart type decides which channel and feeder parameters count when hasParameters is
        /// worked out.
        /// </summary>
        private readonly ChartDisplayType _chartType;

        public SelectParametersTreeItemFactory(IEventAggregator eventAggregator,
                                               ILoggerFacade logger,
                                               IDataService dataService,
                                               IInvestigationDialogController investigationDialogController,
                                               SelectedComponentsDataSource selectedComponentsataSource,
                                               Dictionary<Guid, ComponentAvailableParametersContainer> availableParametersMap,
                                               ChartDisplayType chartType)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _dataService = dataService;
            _investigationDialogController = investigationDialogController;
            _selectedComponentsDataSource = selectedComponentsataSource;
            _availableParametersMap = availableParametersMap;
            _chartType = chartType;
        }

        #region ITreeItemFactory Members

        public virtual ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView,
                                                                             ServerCompositeKey serverKey,
                                                                             ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
                                                                             ConnectionState connectionState,
                                                                             bool supportRemoteServersHierarchy,
                                                                             ServerCompositeKey? rootServerKey = null,
                                                                             ServerCompositeKey? parentServerKey = null)
        {
            // The factory passes itself as the tree item factory, so components and tags under
            // this server are built by this class too.
            return new SelectParametersServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState,
                                                       supportRemoteServersHierarchy, 
                                                       _investigationDialogController, _dataService, _eventAggregator,
                                                       this, _selectedComponentsDataSource, rootServerKey, parentServerKey);
        }

        public virtual ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView,
                                                  Guid guid,
                                                  ServerCompositeKey parentServerKey,
                                                  ServerCompositeKey rootServerKey,
                                                  IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            // The default is false. A component id absent from a non-null map ends up with
            // hasParameters false, and its node shows the error flag.
            bool hasParameters = false;
            if (_availableParametersMap == null)
            {
                hasParameters = true;
            }
            else
            {
                ComponentAvailableParametersContainer container = null;
                if (_availableParametersMap.TryGetValue(guid, out container))
                {
                    // The checks stop at the first one that is true. For example, a container with
                    // no channel or feeder parameters for the chart type but one custom group name
                    // gives Count() of 1, so the result is true.
                    hasParameters = container.IsChannelParametersExist(_chartType) ||
                                    container.IsNetworkFeederParametersExist(_chartType) ||
                                    container.GetSupportedCustomParametersGroupNames().Count() != 0;
                }
            }

            // parentServerKey goes into the component's serverKey parameter, and rootServerKey
            // goes into its root key.
            return new SelectParametersComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService,
                                                                      _investigationDialogController, _eventAggregator, hasParameters);
        }

        public virtual TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
            // this is passed again, so children of tag nodes are also created by this factory.
            return new SelectParametersTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }

        #endregion
    }
}
