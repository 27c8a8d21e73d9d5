/*
 * Backs a system component's node in the components tree. It tracks the component's connection
 * status and a firmware-update flag, and builds the node's context menu from the user's
 * permissions, the component's database status and the application type. The constructor resolves
 * its controllers and event aggregator from the service locator and subscribes to connection-state
 * and server-data events. Connection events update ComponentStatus on the dispatcher captured at
 * construction, and show/hide events rebuild the menu. CreateContextMenuItems clears MenuItems and
 * then adds entries, sending each change to the tree view's dispatcher when it is called from
 * another thread. Most entries pass the keys of every selected component item, with the root
 * server key, to a controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Utils;

namespace FENROBEX.Client.SystemModule.ViewModels.TreeItems
{
    /// <summary>
    /// Class for system component tree view item.
    /// </summary>
    internal class SystemComponentTreeItemViewModel : ComponentTreeItemViewModel
    {
        /// <summary>
        /// The system controller.
        /// </summary>
        private readonly ISystemController _systemController;

        /// <summary>
        /// The tree view model.
        /// </summary>
        private TreeViewModel _treeView;

        /// <summary>
        /// The event aggregator.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Backing field for ComponentStatus. The constructor sets it to Disconnected through the
        /// property, and connection events addressed to this component replace it.
        /// </summary>
        private DeviceConnectionStatusEnum _connectedComponentStatus;

        /// <summary>
        /// Dispatcher of the thread that built this item. Connection-status updates, the
        /// FirmareUpdateAvailable notification and menu rebuilds on show/hide events run through
        /// it. Menu collection edits use the tree view's own dispatcher instead.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <summary>
        /// Setup dialog controller; its UpgradeComponentsCommand runs the database upgrade entry
        /// for outdated components.
        /// </summary>
        private ISetupDialogController _setupController;

        /// <summary>
        /// Backing field for FirmareUpdateAvailable. The firmware upgrade entry is offered only
        /// when this is true and the user is an administrator of the parent server.
        /// </summary>
        private bool _firmareUpdateAvailable;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemComponentTreeItemViewModel" /> class.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        /// <param name="serverKey">The server key.</param>
        /// <param name="rootServerKey">The root server key.</param>
        /// <param name="configurations">The configurations.</param>
        /// <param name="dataservice">The data service.</param>
        /// <param name="treeView">The tree view model</param>
        public SystemComponentTreeItemViewModel(Guid guid, ServerCompositeKey serverKey, ServerCompositeKey rootServerKey, IEnumerable<FENROBEX.Data.Configurations.ConfigurationParameterAndValue> configurations, IDataService dataservice, TreeViewModel treeView)
            : base(guid, serverKey, rootServerKey, configurations, dataservice)
        {
            // The services are looked up through the global locator rather than passed in, so a
            // matching registration for each must exist before any item is built.
            var serviceLocator = ServiceLocator.Current;

            this._eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            this._systemController = serviceLocator.GetInstance<ISystemController>();
            this._setupController = serviceLocator.GetInstance<ISetupDialogController>();

            this._treeView = treeView;
            // Set through the property rather than the field, so a ComponentStatus change
            // notification is raised here too.
            this.ComponentStatus = FENROBEX.Data.Device.DeviceConnectionStatusEnum.Disconnected;
            // Later Invoke calls on this dispatcher run on the constructing thread, so the item
            // should be built on a thread with a running dispatcher loop, normally the UI thread.
            this._dispatcher = Dispatcher.CurrentDispatcher;
            this._firmareUpdateAvailable = false;

            // Every item subscribes to the same event. The handler drops events for other
            // components by comparing keys, and CleanUp removes this subscription.
            this._eventAggregator.GetEvent<ComponentConnectionStateChangedEvent>().Subscribe(this.OnConnectionStatusChangeArrived);
            // Any server data update reaches the handler, but only ServerShowHideEventArg
            // instances trigger a menu rebuild.
            this._eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(this.OnServerConfigurationsChanged);
        }

        /// <summary>
        /// Gets or sets the component status.
        /// </summary>
        /// <value>
        /// The component status.
        /// </value>
        public DeviceConnectionStatusEnum ComponentStatus
        {
            get
            {
                return this._connectedComponentStatus;
            }

            set
            {
                // There is no equality check, so assigning the current value still raises a change
                // notification.
                this._connectedComponentStatus = value;
                this.RaisePropertyChanged("ComponentStatus");
            }
        }

        /// <summary>
        /// Changing the flag rebuilds the context menu, so the firmware upgrade entry appears or
        /// disappears with it. The field is written first, so the rebuild sees the new value. A
        /// failing rebuild is logged rather than thrown, so the notification is still raised.
        /// </summary>
        public bool FirmareUpdateAvailable
        {
            get
            {
                return this._firmareUpdateAvailable;
            }

            set
            {
                this._firmareUpdateAvailable = value;
                try
                {
                    this.RebuildContextMenu();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

                // The notification is raised on the captured dispatcher. Invoke blocks the setter
                // until that thread has run it.
                this._dispatcher.Invoke(() =>
                {
                    this.RaisePropertyChanged("FirmareUpdateAvailable");
                });
            }
        }

        /// <summary>
        /// The firmware upgrade entry pairs this value with the component key. Setting it raises no
        /// notification and does not rebuild the menu.
        /// </summary>
        public Version FirmwareVersion
        {
            get;
            set;
        }


        /// <summary>
        /// Do some clean up before closing.
        /// </summary>
        public override void CleanUp()
        {
            // Base cleanup runs first. After that, connection events no longer reach this item.
            base.CleanUp();
            this._eventAggregator.GetEvent<ComponentConnectionStateChangedEvent>().Unsubscribe(this.OnConnectionStatusChangeArrived);
        }

        /// <summary>
        /// Create all the context menu items
        /// </summary>
        protected override void CreateContextMenuItems()
        {
            // An item without a tree view gets no context menu, because every add step below goes
            // through the tree view's dispatcher.
            if (this._treeView == null)
            {
                return;
            }

            try
            {
                // Write access is checked once per rebuild. It gates the delete, detach and
                // database purge entries, but not the upgrade, save-as-default, firmware or
                // show/hide entries.
                var securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
                var componentWritable = securityService.IsComponentWritable(this.ParentServerKey, this.ComponentKey);
                // The first build creates the collection. Later builds clear the existing instance
                // so that bindings keep pointing at the same object. A collection bound in WPF
                // must be changed on its owning thread, hence the CheckAccess split.
                if (this.MenuItems == null)
                {
                    this.MenuItems = new System.Collections.ObjectModel.ObservableCollection<BaseMenuItemViewModel>();
                }
                else if (this._treeView.Dispatcher.CheckAccess())
                {
                    if (this.MenuItems != null)
                    {
                        this.MenuItems.Clear();
                    }
                }
                else
                {
                    // Invoke blocks until the clear has run, so the entries added below land in an
                    // emptied collection.
                    this._treeView.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            if (this.MenuItems != null)
                            {
                                this.MenuItems.Clear();
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    });
                }

                // Detach and delete has to be writable
                if (componentWritable)
                {
                    // Each entry starts as null and is built only when its own condition holds.
                    // The add step skips nulls and keeps the order delete, detach, files and
                    // folders purge, time range purge.
                    BaseMenuItemViewModel deleteMenuItem = null;
                    BaseMenuItemViewModel detachMenuItem = null;
                    BaseMenuItemViewModel deleteFilesAndFoldersMenuItem = null;
                    BaseMenuItemViewModel deleteDataFromDBInTimeRangeMenuItem = null;

                    string context;

                    // Delete needs both write access and the server-level delete permission.
                    // Detach needs only write access.
                    if (securityService.CanDeleteComponents(this.ParentServerKey))
                    {
                        context = TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsDeleteComponent", "Delete");
                        deleteMenuItem = new BaseMenuItemViewModel(
                             context,
                             new DelegateCommand(() =>
                             {
                                 try
                                 {
                                     IEnumerable<Guid> selectedServerIDs = null;

                                     if (this._treeView == null)
                                     {
                                         selectedServerIDs = new List<Guid> { this.ComponentKey };
                                     }
                                     else
                                     {
                                         // The query is deferred, so the selection is read when
                                         // DeleteComponents enumerates it. For example, if two
                                         // component items and one non-component item are
                                         // selected, two keys are passed.
                                         selectedServerIDs = from n in this._treeView.GetSelectedTreeItems()
                                                             where n is ComponentTreeItemViewModel
                                                             select ((n as ComponentTreeItemViewModel).ComponentKey);
                                     }

                                     // The final true argument separates delete from detach; the
                                     // detach entry calls the same method with false.
                                     this._systemController.DeleteComponents(this.RootServerKey, selectedServerIDs, true);
                                 }
                                 catch (Exception ex)
                                 {
                                     UILoggerUtils.LogException(ex, false);
                                 }
                             }),
                             null);
                    }

                    // Detach and both database purge entries are built only when the database
                    // status is not CanNotFindADC.
                    if (this.ComponentDBStatus != DataBaseStatus.CanNotFindADC)
                    {
                        context = TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsDetachComponent", "Detach");
                        detachMenuItem = new BaseMenuItemViewModel(
                            context,
                            new DelegateCommand(() =>
                            {
                                try
                                {
                                    IEnumerable<Guid> selectedServerIDs = null;

                                    if (this._treeView == null)
                                    {
                                        selectedServerIDs = new List<Guid> { this.ComponentKey };
                                    }
                                    else
                                    {
                                        selectedServerIDs = from n in this._treeView.GetSelectedTreeItems()
                                                            where n is ComponentTreeItemViewModel
                                                            select ((n as ComponentTreeItemViewModel).ComponentKey);
                                    }

                                    this._systemController.DeleteComponents(this.RootServerKey, selectedServerIDs, false);
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex, false);
                                }
                            }),
                            null);

                        // The two database-purge entries are offered only when the application
                        // runs as FENROBEXClient.
                        if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client)
                        {
                            // Both purge entries send the selected component keys and the root
                            // server key to the system controller, one call per entry.
                            context = TranslationManager.Instance.TranslateOrSetDefault("System_ComponentTreeItem_DeleteFileAndFoldersFromDB", "Delete files and folders from database");
                            deleteFilesAndFoldersMenuItem = new BaseMenuItemViewModel(
                               context,
                               new DelegateCommand(() =>
                               {
                                   try
                                   {
                                       IEnumerable<Guid> selectedServerIDs = null;

                                       if (this._treeView == null)
                                       {
                                           selectedServerIDs = new List<Guid> { this.ComponentKey };
                                       }
                                       else
                                       {
                                           selectedServerIDs = from n in this._treeView.GetSelectedTreeItems()
                                                               where n is ComponentTreeItemViewModel
                                                               select ((n as ComponentTreeItemViewModel).ComponentKey);
                                       }

                                       this._systemController.DeleteFilesAndFoldersFromDB(this.RootServerKey, selectedServerIDs);
                                   }
                                   catch (Exception ex)
                                   {
                                       UILoggerUtils.LogException(ex, false);
                                   }
                               }),
                               null);

                            context = TranslationManager.Instance.TranslateOrSetDefault("System_ComponentTreeItem_DeleteDataFromDBInTimeRange", "Delete data from database in time range");
                            deleteDataFromDBInTimeRangeMenuItem = new BaseMenuItemViewModel(
                               context,
                               new DelegateCommand(() =>
                               {
                                   try
                                   {
                                       IEnumerable<Guid> selectedServerIDs = null;

                                       if (this._treeView == null)
                                       {
                                           selectedServerIDs = new List<Guid> { this.ComponentKey };
                                       }
                                       else
                                       {
                                           selectedServerIDs = from n in this._treeView.GetSelectedTreeItems()
                                                               where n is ComponentTreeItemViewModel
                                                               select ((n as ComponentTreeItemViewModel).ComponentKey);
                                       }

                                       this._systemController.DeleteDataFromDBInTimeRange(this.RootServerKey, selectedServerIDs);
                                   }
                                   catch (Exception ex)
                                   {
                                       UILoggerUtils.LogException(ex, false);
                                   }
                               }),
                               null);
                        }
                    }

                    // On the tree view's thread the non-null entries are added directly, in the
                    // fixed order.
                    if (this._treeView.Dispatcher.CheckAccess())
                    {
                        if (deleteMenuItem != null)
                        {
                            this.MenuItems.Add(deleteMenuItem);
                        }

                        if (detachMenuItem != null)
                        {
                            this.MenuItems.Add(detachMenuItem);
                        }

                        if (deleteFilesAndFoldersMenuItem != null)
                        {
                            this.MenuItems.Add(deleteFilesAndFoldersMenuItem);
                        }

                        if (deleteDataFromDBInTimeRangeMenuItem != null)
                        {
                            this.MenuItems.Add(deleteDataFromDBInTimeRangeMenuItem);
                        }
                    }
                    else
                    {
                        // From another thread the same additions run synchronously on the tree
                        // view's dispatcher. Inside the delegate MenuItems is checked again before
                        // use, and failures are logged.
                        this._treeView.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                if (this.MenuItems != null)
                                {
                                    if (deleteMenuItem != null)
                                    {
                                        this.MenuItems.Add(deleteMenuItem);
                                    }

                                    if (detachMenuItem != null)
                                    {
                                        this.MenuItems.Add(detachMenuItem);
                                    }

                                    if (deleteFilesAndFoldersMenuItem != null)
                                    {
                                        this.MenuItems.Add(deleteFilesAndFoldersMenuItem);
                                    }

                                    if (deleteDataFromDBInTimeRangeMenuItem != null)
                                    {
                                        this.MenuItems.Add(deleteDataFromDBInTimeRangeMenuItem);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        });
                    }
                }

                // Component view is always available except when ADC turned OFF.
                if (this.ComponentDBStatus != DataBaseStatus.CanNotFindADC)
                {
                    // Upgrades component.
                    bool? isAdmin = securityService.IsAdmin(this.ParentServerKey);
                    // IsAdmin can return null, and null is treated the same as false. Both the
                    // database upgrade and the save-as-default entries need a true result.
                    if (isAdmin.HasValue && isAdmin.Value)
                    {
                        // The upgrade entry exists only while the database status is exactly
                        // Outdated.
                        if (this.ComponentDBStatus == DataBaseStatus.Outdated)
                        {
                            BaseMenuItemViewModel upgradeComponentMenuItem = new BaseMenuItemViewModel(
                                 TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsUpgradeComponent", "Upgrade"),
                                 new DelegateCommand(() =>
                                    {
                                        IEnumerable<Guid> selectedServerIDs = null;

                                        if (this._treeView == null)
                                        {
                                            selectedServerIDs = new List<Guid> { this.ComponentKey };
                                        }
                                        else
                                        {
                                            selectedServerIDs = from n in this._treeView.GetSelectedTreeItems()
                                                                where n is ComponentTreeItemViewModel
                                                                select ((n as ComponentTreeItemViewModel).ComponentKey);
                                        }

                                        // The root server key and the deferred selection of
                                        // component keys are handed to the setup controller's
                                        // upgrade command.
                                        this._setupController.UpgradeComponentsCommand.Invoke(this.RootServerKey, selectedServerIDs);
                                    }
                                 ),
                                 null);
                            if (this._treeView.Dispatcher.CheckAccess())
                            {
                                this.MenuItems.Add(upgradeComponentMenuItem);
                            }
                            else
                            {
                                // The entry is passed as the delegate's argument and added on the
                                // tree view's thread.
                                this._treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>((d) =>
                                {
                                    try
                                    {
                                        if (this.MenuItems != null)
                                        {
                                            this.MenuItems.Add(d);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        UILoggerUtils.LogException(ex, false);
                                    }
                                }),
                                upgradeComponentMenuItem);
                            }
                        }

                        // save as default
                        if (this.ComponentDBStatus != DataBaseStatus.Outdated &&
                            this.ComponentDBStatus != DataBaseStatus.Upgrading)
                        {
                            // Save as default is considered only when the database is neither
                            // Outdated nor Upgrading. The data service must also know the parent
                            // server, and that server must contain this component. The lookup acts
                            // as an existence check.
                            var server = this._dataservice.GetServer(this.ParentServerKey);
                            if (server != null && server.TryGetComponent(this.ComponentKey, out Component component))
                            {
                                this.AddSaveAsDefaultOption();
                            }
                        }
                    }

                    // The firmware entry needs administrator rights and a true
                    // FirmareUpdateAvailable. It does not depend on whether the database is
                    // Outdated.
                    if (isAdmin.HasValue && isAdmin.Value && this._firmareUpdateAvailable)
                    {
                        BaseMenuItemViewModel upgradeComponentFirmwareMenuItem = new BaseMenuItemViewModel(
                                TranslationManager.Instance.TranslateOrSetDefault("System_ServerActionsUpgradeviceFirmware", "Upgrade device firmware"),
                                new DelegateCommand(() =>
                                {
                                    IEnumerable<Tuple<Guid, Version>> idAndVersion = null;

                                    if (this._treeView == null)
                                    {
                                        idAndVersion = new List<Tuple<Guid, Version>> { new Tuple<Guid, Version>(this.ComponentKey, this.FirmwareVersion) };
                                    }
                                    else
                                    {
                                        // Each selected component key is paired with that item's
                                        // own FirmwareVersion. For example, two selected items
                                        // with versions 1.2 and 1.3 yield two tuples, each
                                        // carrying its own version.
                                        idAndVersion = from n in this._treeView.GetSelectedTreeItems()
                                                            where n is ComponentTreeItemViewModel
                                                            select (new Tuple<Guid, Version>((n as ComponentTreeItemViewModel).ComponentKey, (n as SystemComponentTreeItemViewModel).FirmwareVersion));
                                    }

                                    // The deferred pairs are handed to the system controller
                                    // together with the root server key.
                                    this._systemController.UpgradeComponentsFirmwareCommand(this.RootServerKey, idAndVersion);
                                }
                                ),
                                null);
                        if (this._treeView.Dispatcher.CheckAccess())
                        {
                            this.MenuItems.Add(upgradeComponentFirmwareMenuItem);
                        }
                        else
                        {
                            this._treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>((d) =>
                            {
                                try
                                {
                                    if (this.MenuItems != null)
                                    {
                                        this.MenuItems.Add(d);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex, false);
                                }
                            }),
                            upgradeComponentFirmwareMenuItem);
                        }
                    }


                    // Show/Hide local server.
                    if (TreeUtils.IsLocalServerHideable(this._treeView))
                    {
                        // The entry shown depends on HideLocal at build time. When the local
                        // server is visible, the entry hides it by passing true; otherwise it
                        // shows it by passing false. A ServerShowHideEventArg arriving later
                        // rebuilds the menu.
                        BaseMenuItemViewModel hideServerMenuItem = null;
                        string context;

                        if (FENROBEXClientWorkspace.Instance.HideLocal == false)
                        {
                            context = TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsHideLocalServer", "Hide local server");
                            hideServerMenuItem = new BaseMenuItemViewModel(
                                context,
                                new DelegateCommand(() =>
                                {
                                    TreeUtils.HideLocalSever(true);
                                }),
                                null);
                        }
                        else
                        {
                            context = TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsShowLocalServer", "Show local server");
                            hideServerMenuItem = new BaseMenuItemViewModel(
                                context,
                                new DelegateCommand(() =>
                                {
                                    TreeUtils.HideLocalSever(false);
                                }),
                                null);
                        }

                        // Dispatcher.Invoke runs the delegate directly when called on the
                        // dispatcher's own thread, so here no CheckAccess split is needed.
                        this._treeView.Dispatcher.Invoke(() =>
                        {
                            this.MenuItems.Add(hideServerMenuItem);
                        });
                    }

                    // MenuItems and IsMenuAvailable notifications are raised only in this branch.
                    // A component whose status is CanNotFindADC gets its delete entry without
                    // these notifications.
                    if (this._treeView.Dispatcher.CheckAccess())
                    {
                        this.RaisePropertyChanged("MenuItems", "IsMenuAvailable");
                    }
                    else
                    {
                        this._treeView.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                this.RaisePropertyChanged("MenuItems", "IsMenuAvailable");
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex, false);
                            }
                        });
                    }
                }      
            }
            catch (Exception ex)
            {
                // Any failure while building is logged and swallowed. The menu then keeps whatever
                // entries were added before the failure.
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Called when the connection status of a component changed.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnConnectionStatusChangeArrived(ComponentConnectionStateChangedEventArgs args)
        {
            // Only events whose ComponentID equals this item's key are handled.
            if (this.ComponentKey == args.ComponentID)
            {
                // The new status is passed as the Invoke argument and applied on the captured
                // dispatcher thread.
                this._dispatcher.Invoke(new Action<DeviceConnectionStatusEnum>((status) =>
                {
                    try
                    {
                        this.ComponentStatus = status;
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }
                }), args.ConnectionStatus);
            }
        }

        /// <summary>
        /// Called when [server configurations changed].
        /// </summary>
        /// <param name="args">The <see cref="BaseDataUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnServerConfigurationsChanged(BaseDataUpdatedEventArgs args)
        {
            try
            {
                // Every server data update blocks the publishing thread until the captured
                // dispatcher has run this delegate, even when the argument type does not match.
                this._dispatcher.Invoke(() =>
                {
                    if (args is ServerShowHideEventArg)
                    {
                        // A show/hide change rebuilds the whole menu, so the local-server entry
                        // flips between its hide and show forms.
                        this.CreateContextMenuItems();
                    }
                });
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Adds the operation to save as default when exactly one component is selected.
        /// </summary>
        private void AddSaveAsDefaultOption()
        {
            // The deferred query is enumerated by Count(). For example, one selected component
            // item gives the entry, while two selected component items give none.
            var selectedServerIDs = from n in this._treeView.GetSelectedTreeItems()
                                    where n is ComponentTreeItemViewModel
                                    select ((n as ComponentTreeItemViewModel).ComponentKey);

            if (selectedServerIDs != null && selectedServerIDs.Count() == 1)
            {
                BaseMenuItemViewModel upgradeComponentMenuItem = new BaseMenuItemViewModel(
                            TranslationManager.Instance.TranslateOrSetDefault("Setup_ComponentsActions_SaveAsDefault", "Save as default"),
                            new DelegateCommand(() =>
                            {
                                // The event carries plain EventArgs with no component key, so
                                // subscribers find the target themselves.
                                this._eventAggregator.GetEvent<FENROBEX.Client.Infrastructers.Events.SaveAsDefaultEvent>().Publish(new EventArgs());
                            }),
                            null);
                // As with the other entries, the add runs directly on the tree view's thread or
                // through a blocking Invoke from any other thread.
                if (this._treeView.Dispatcher.CheckAccess())
                {
                    this.MenuItems.Add(upgradeComponentMenuItem);
                }
                else
                {
                    this._treeView.Dispatcher.Invoke(new Action<BaseMenuItemViewModel>((d) =>
                    {
                        try
                        {
                            if (this.MenuItems != null)
                            {
                                this.MenuItems.Add(d);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }),
                    upgradeComponentMenuItem);
                }
            }
        }
    }
}
