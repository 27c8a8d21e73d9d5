/*
 * Creates the schedule module's versions of the server, component and tag nodes for a components
 * tree. Each node receives the data service and, where needed, the schedule dialog controller
 * captured at construction. The factory passes itself as the ITreeItemFactory to server and tag
 * nodes, so the nodes they create below them are schedule nodes too.
 */
namespace FENROBEX.Client.ScheduleModule.ViewModels
{
    using System.Collections.Generic;

    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Client.ScheduleModule.Services;
    using FENROBEX.Client.ScheduleModule.ViewModels.Components;
    using FENROBEX.Data.Configurations;

    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Logging;

    public class ScheduleTreeItemFactory : ITreeItemFactory
    {
        private readonly IEventAggregator _eventAggregator;

        private readonly ILoggerFacade _logger;
        
        private readonly IDataService _dataService;

        private readonly IDialogController _dialogController;
        private readonly IScheduleDialogController _scheduleDialogController;

        private readonly TreeViewModel _treeView;

        public ScheduleTreeItemFactory(IEventAggregator eventAggregator,
                                       ILoggerFacade logger,
                                       IDataService dataService,
                                       IDialogController dialogController,
                                       IScheduleDialogController scheduleDialogController)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;

            _dataService = dataService;

            _dialogController = dialogController;
            _scheduleDialogController = scheduleDialogController;
        }

        /// <summary>
        /// The optional root and parent keys pass through unchanged. A null parentServerKey is what
        /// later makes the server node offer the disconnect item.
        /// </summary>
        public ServerTreeItemViewModel CreateServerTreeItemViewModel(TreeViewModel treeView,
                                                                     ServerCompositeKey serverKey,
                                                                     ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
                                                                     ConnectionState connectionState,
                                                                     bool supportRemoteServersHierarchy,
                                                                     ServerCompositeKey? rootServerKey = null,
                                                                     ServerCompositeKey? parentServerKey = null)
        {
            return new ScheduleServerTreeItemViewModel(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServersHierarchy, _scheduleDialogController, _dataService, this, rootServerKey, parentServerKey);
        }

        /// <summary>
        /// The treeView argument is not passed on, and parentServerKey becomes the component's
        /// serverKey. The component node can reach its server node only through its Parent chain.
        /// </summary>
        public ComponentTreeItemViewModel CreateComponentTreeItemViewModel(TreeViewModel treeView, System.Guid guid, ServerCompositeKey parentServerKey, ServerCompositeKey rootServerKey, IEnumerable<ConfigurationParameterAndValue> configurations)
        {
            return new ScheduleComponentTreeItemViewModel(guid, parentServerKey, rootServerKey, configurations, _dataService, _scheduleDialogController);
        }

        public TagTreeItemViewModel CreateTagTreeItemViewModel(ServerCompositeKey rootServerKey, ConfigurationParameterAndValue tagAndValue, TreeViewModel tvm)
        {
            // Only the data service from this factory is forwarded; tag nodes do not receive the
            // schedule dialog controller.
            return new ScheduleTagTreeItemViewModel(rootServerKey, tagAndValue, _dataService, this, tvm);
        }
    }
}
