/*
 * Builds the right-click and top-panel menus for a server node in the schedule tree. Items are
 * chosen from the connection state, the user's AddTasks permission and whether the server is
 * nested or an inner server. Both builders run again on the UI thread whenever a permission update
 * event arrives, so the menus follow changes in rights without the node being rebuilt. Menu
 * commands hand off to dialog controllers for adding a task, login, logout and removing the server
 * link. The node also gathers the component keys selected anywhere in its tree view, and component
 * nodes reach that list by walking up to this node.
 */
namespace FENROBEX.Client.ScheduleModule.ViewModels.Components
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
    using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.Client.Infrastructers.ViewModels;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using FENROBEX.Client.ScheduleModule.Services;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Permissions.Enums;
    using FENROBEX.Translator;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.ServiceLocation;

    public class ScheduleServerTreeItemViewModel : ServerTreeItemViewModel
    {
        readonly IScheduleDialogController _scheduleDialogController;
        readonly ISetupDialogController _setupDialogController;
        readonly IDialogController _commonDialogController;

        public ScheduleServerTreeItemViewModel(TreeViewModel treeView,
                                               ServerCompositeKey serverKey,
                                               ConfigurationParameterAndValueContainer configurationParameterAndValueContainer,
                                               ConnectionState connectionState,
                                               bool supportRemoteServerHierarchy,
                                               IScheduleDialogController scheduleDialogController,
                                               IDataService dataservice,
                                               ITreeItemFactory treeItemFactory,
                                               ServerCompositeKey? rootServerKey = null,
                                               ServerCompositeKey? parentServerKey = null) : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey)
        {

            // Only the schedule controller comes in as an argument. The setup and common dialog
            // controllers and the event aggregator are taken from the global ServiceLocator, so
            // the locator must be set up before any server node is built.
            _scheduleDialogController = scheduleDialogController;
            var serviceLocator = ServiceLocator.Current;
            serviceLocator.GetInstance<IEventAggregator>().GetEvent<UserAuthorizedOperationsUpdatedEvent>().Subscribe(OnPermissionUpdate);
            _setupDialogController = serviceLocator.GetInstance<ISetupDialogController>();
            _commonDialogController = serviceLocator.GetInstance<IDialogController>();
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the publishing thread until both menus are rebuilt on the tree
        /// view's UI thread. The event arguments are not read, so any permission update rebuilds
        /// every menu of this node.
        /// </summary>
        void OnPermissionUpdate(ServerDataUpdatedEventArgs args)
        {
            try
            {
                _treeView.Dispatcher.Invoke(
                    () =>
                    {
                        try
                        {
                            // Rebuilds the context menu through this class's override.
                            CreateContextMenuItems();
                            CreateTopPanelMenuItems();
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e, false);
                        }
                    });
            }
            catch (Exception e)
            {
                // Catches exceptions raised by the Invoke call itself, which fall outside the
                // lambda's own try block.
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Builds the list from scratch on each call. If an exception occurs, it is logged and the
        /// previous MenuItems stay in place, because the collection is only swapped at the end.
        /// </summary>
        protected override void CreateContextMenuItems()
        {
            try
            {
                ISecurityService securityService = ServiceLocator.Current.GetInstance<ISecurityService>();

                List<BaseMenuItemViewModel> menuItems = new List<BaseMenuItemViewModel>();

                switch (ConnectionState)
                {
                    case ConnectionState.LoggedIn:
                        // The check uses this node's InnerID and RootURL. Add Task appears only
                        // when the result is exactly Valid; any other SecurityState hides it.
                        if (securityService.Validate(SecurityActions.AddTasks, ServerKey.InnerID, ServerKey.RootURL) == SecurityState.Valid)
                        {
                            BaseMenuItemViewModel addTaskMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Schedule_AddTask", "Add Task"), new DelegateCommand(() =>
                            {
                                // Get selected components
                                string selectedComponentsString = null;
                                // The context menu takes the selection from the tag map. When
                                // SelectedTagsValuesAndComponents is null, the controller receives
                                // a null string, whereas the top-panel item always reads the tree
                                // view's selected items.
                                if (SelectedTagsValuesAndComponents != null)
                                {
                                    selectedComponentsString = Schedule.Utils.Utils.ConvertTagMapToConfigurationString(this);
                                }

                                _scheduleDialogController.AddTaskCommand(ServerKey, selectedComponentsString);
                            }));

                            menuItems.Add(addTaskMenuItem);
                        }

                        // Logout is offered only on a node that has no tree parent, and only when
                        // the server supports authorization.
                        if (Parent == null)
                        {
                            if (securityService.IsSupportAutorization(ServerKey))
                            {
                                BaseMenuItemViewModel logoutMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsLogout", "Logout"), new DelegateCommand(() =>
                                {
                                    _commonDialogController.Logout(ServerKey);
                                }));

                                menuItems.Add(logoutMenuItem);
                            }
                        }

                        break;
                    case ConnectionState.DISCONNECTED:
                        // Login appears only for a disconnected top-level node that is not an
                        // inner server and whose key equals RootServerKey.
                        if (!IsInnerServer && Parent == null)
                        {
                            if (RootServerKey.Equals(ServerKey))
                            {
                                BaseMenuItemViewModel loginMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsLogin", "Login"), new DelegateCommand(() =>
                                {
                                    _commonDialogController.Login(ServerKey);
                                }));

                                menuItems.Add(loginMenuItem);
                            }
                        }

                        break;
                    // These three states add no state-specific items; only the disconnect item
                    // below can still appear.
                    case ConnectionState.Initializing:
                        break;
                    case ConnectionState.FailToConnect:
                        break;
                    case ConnectionState.CheckConnection:
                        break;
                }

                // Disconnect requires both that there is no parent server key and that the node is
                // not an inner server. The item is built first and then left out when
                // IsInnerServer is true.
                if (!_parentServerKey.HasValue)
                {
                    BaseMenuItemViewModel disconnectServerMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_DisconnectServer", "Disconnect server"), new DelegateCommand(() =>
                    {
                        UnlinkServer();
                    }));

                    if (!IsInnerServer)
                    {
                        menuItems.Add(disconnectServerMenuItem);
                    }
                }

                // The old collection is emptied before a new one replaces it. Both property names
                // are then raised, so bindings pick up the new list and re-evaluate
                // IsMenuAvailable.
                MenuItems.Clear();
                MenuItems = new ObservableCollection<BaseMenuItemViewModel>(menuItems);

                RaisePropertyChanged("MenuItems", "IsMenuAvailable");
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Does nothing when the setup controller could not be resolved; otherwise it deletes this
        /// server by its key through the setup dialog controller.
        /// </summary>
        private void UnlinkServer()
        {
            if (_setupDialogController != null)
                _setupDialogController.DeleteServerCommand(ServerKey);
        }

        /// <summary>
        /// Unlike the context menu, every item sits under a single Actions parent whose command is
        /// null, and no login or logout items are added. Actions is added even when it ends up with
        /// no children, for example for an inner server that is not logged in.
        /// </summary>
        protected override void CreateTopPanelMenuItems()
        {
            List<BaseMenuItemViewModel> topPanelMenuItems = new List<BaseMenuItemViewModel>();

            BaseMenuItemViewModel actionsMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Schedule_Actions", "Actions"), null);

            var serviceLocator = ServiceLocator.Current;
            if (ConnectionState == ConnectionState.LoggedIn)
            {
                ISecurityService securityService = serviceLocator.GetInstance<ISecurityService>();
                if (securityService.Validate(SecurityActions.AddTasks, ServerKey.InnerID, ServerKey.RootURL) == SecurityState.Valid)
                {
                    BaseMenuItemViewModel addTaskMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Schedule_AddTask", "Add Task"), new DelegateCommand(() =>
                    {
                        // The selection is read when the item is clicked, not when the menu is
                        // built, so it reflects the tree view's selection at that moment.
                        _scheduleDialogController.AddTaskCommand(ServerKey, GetSelectedComponentsList());
                    }));

                    actionsMenuItem.Children.Add(addTaskMenuItem);
                }
            }

            if (!_parentServerKey.HasValue)
            {
                BaseMenuItemViewModel disconnectServerMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_DisconnectServer", "Disconnect server"), new DelegateCommand(() =>
                {
                    UnlinkServer();
                }));

                if (!IsInnerServer)
                {
                    actionsMenuItem.Children.Add(disconnectServerMenuItem);

                }
            }

            topPanelMenuItems.Add(actionsMenuItem);

            // This is the same swap as in the context menu but without a try block, so an
            // exception here reaches the caller, which in OnPermissionUpdate is the inner catch.
            TopPanelMenuItems.Clear();
            TopPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>(topPanelMenuItems);

            RaisePropertyChanged("TopPanelMenuItems");
        }

        /// <summary>
        /// Converts the deduplicated selection into the configuration string passed to
        /// AddTaskCommand; component nodes reach this method through their server ancestor.
        /// </summary>
        internal string GetSelectedComponentsList()
        {
            return Schedule.Utils.Utils.ConvertListOfComponentsToConfigurationString(GetSelectedComponents());
        }

        public IEnumerable<Guid> GetSelectedComponents()
        {
            List<Guid> components = new List<Guid>();
            // Only ComponentTreeItemViewModel items count, so server and tag nodes in the
            // selection are skipped. Keys keep their first-seen order without duplicates:
            // selecting A, a tag, A again and then B yields [A, B].
            foreach (TreeItemViewModel vm in _treeView.GetSelectedTreeItems())
            {
                ComponentTreeItemViewModel componentVm = vm as ComponentTreeItemViewModel;
                if (componentVm != null)
                {
                    if (!components.Contains(componentVm.ComponentKey))
                        components.Add(componentVm.ComponentKey);
                }
            }

            return components;
        }
    }
}
