/*
 * Turns a server node of the components tree into an overview node by building two menus: a
 * context menu and a top panel menu grouped under an "Actions" item. The context menu adds an
 * "Add/Remove parameters" entry when components are selected under the root server. The top panel
 * menu adds it only when the root server also reports real-time support for those components.
 * Clicking the entry hands this server's current selection to the overview controller. A
 * "Disconnect server" entry, for parentless servers that are not inner servers, asks the setup
 * dialog controller to delete the server. Context menu changes are marshalled onto the tree's
 * dispatcher when needed.
 */
#define TRACE
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
   using Infrastructers.Data;
   using Infrastructers.Enums;
   using Infrastructers.Services;
   using Infrastructers.ViewModels.ComponentsTree;
   using Microsoft.Practices.Prism;
   using Microsoft.Practices.Prism.Commands;
   using Microsoft.Practices.Prism.Events;
   using FENROBEX.CommonUI.Utils;
   using FENROBEX.CommonUI.ViewModels;
   using FENROBEX.Data.Configurations;
   using FENROBEX.Translator;
   using System;
   using System.Collections.Generic;
   using System.Linq;

   public class OverviewServerTreeItemViewModel : ServerTreeItemViewModel
   {

      private readonly IOverviewController _overviewController;

      /// <summary>
      /// Used only by UnlinkServer; when it is null the disconnect command does nothing.
      /// </summary>
      private ISetupDialogController _setupDialogcontroller;

      private IEventAggregator _eventAgregator;

      /// <summary>
      /// Initializes a new instance of the <see cref="OverviewServerTreeItemViewModel"/> class.
      /// </summary>
      /// <param name="treeView">The treeview</param>
      /// <param name="serverKey">The server key</param>
      /// <param name="configurationParameterAndValueContainer">The configuration parameters</param>
      /// <param name="connectionState">The connection state of the server</param>
      /// <param name="supportRemoteServerHierarchy">Boolean indicating if the ceator support remote server hierarchy or not</param>
      /// <param name="dataservice">The data service</param>
      /// <param name="setupDialogcontroller"> The setup dialog controller service</param>
      /// <param name="eventAgregator">The event aggregator service </param>
      /// <param name="treeItemFactory">The tree item factory service</param>
      /// <param name="overviewController"> The overview controller service </param>
      /// <param name="rootServerKey">(optional) The root server key</param>
      /// <param name="parentServerKey">(optional) The 'parent' server key</param>
      public OverviewServerTreeItemViewModel(TreeViewModel treeView, ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, ConnectionState connectionState, Boolean supportRemoteServerHierarchy,
         IDataService dataservice, ITreeItemFactory treeItemFactory, ISetupDialogController setupDialogcontroller, IEventAggregator eventAgregator,IOverviewController overviewController, ServerCompositeKey? rootServerKey = null, 
         ServerCompositeKey? parentServerKey = null)
         : base(treeView, serverKey, configurationParameterAndValueContainer, connectionState, supportRemoteServerHierarchy, dataservice, treeItemFactory, rootServerKey, parentServerKey)
      {
         _overviewController = overviewController;
         _setupDialogcontroller = setupDialogcontroller;
         _eventAgregator = eventAgregator;
         // Both menus are built as soon as the services their commands read have been stored.
         CreateContextMenuItems();
         this.CreateTopPanelMenuItems();
      }

      /// <summary>
      /// Creates the context menu items.
      /// </summary>
      protected override void CreateContextMenuItems()
      {
         try
         {
            // Clearing first makes a rebuild replace the entries instead of appending to them; the
            // clear goes through the tree's dispatcher when the caller is on another thread.
            if (_treeView.Dispatcher.CheckAccess())
               base.MenuItems.Clear();
            else
               _treeView.Dispatcher.Invoke(() => base.MenuItems.Clear());
            // Whether the entry appears depends on the selection under the root server, while the
            // command reads the selection again, without a key, when it is clicked.
            IEnumerable<Guid> components = this.GetSelectedComponents(this.RootServerKey);
            if (components != null && components.Count<Guid>() > 0)
            {
               string currentCaption = TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_AddRemoveRTParameters_CommandCaption", "Add/Remove parameters");
               BaseMenuItemViewModel addRemoveRTParameters = new BaseMenuItemViewModel(currentCaption, new DelegateCommand(() =>
               {
                  // The controller receives a map with one entry, keyed by this server, holding
                  // the selection at click time rather than at menu creation.
                  Dictionary<ServerCompositeKey, IEnumerable<Guid>> components1 = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                  components1[this.ServerKey] = this.GetSelectedComponents();
                  _overviewController.AddRemoveRTParameters.Invoke(components1);
               }), null);
               if (_treeView.Dispatcher.CheckAccess())
               {
                  base.MenuItems.Add(addRemoveRTParameters);
               }
               else
               {
                  _treeView.Dispatcher.Invoke(() =>
                  {
                     try
                     {
                        base.MenuItems.Add(addRemoveRTParameters);
                        // On the dispatched path the notifications for MenuItems and
                        // IsMenuAvailable are raised inside the same invocation, after the item is
                        // in the collection.
                        this.RaisePropertyChanged(new string[2]
                        {
                        "MenuItems",
                        "IsMenuAvailable"
                        });
                     }
                     catch (Exception ex)
                     {
                        // Logged here so a failing add on the dispatcher does not reach the outer
                        // handler and skip the disconnect entry.
                        UILoggerUtils.LogException(ex);
                     }
                  });
               }
            }
            // Only servers without a parent key can be disconnected, and inner servers among them
            // get no entry; the command object is created either way.
            if (!this._parentServerKey.HasValue)
            {
               BaseMenuItemViewModel disconnectServer = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_DisconnectServer", "Disconnect server"), new DelegateCommand(() =>
               {
                  UnlinkServer();
               }), null);
               if (!this.IsInnerServer)
               {
                  if (_treeView.Dispatcher.CheckAccess())
                     base.MenuItems.Add(disconnectServer);
                  else
                     _treeView.Dispatcher.Invoke(() => base.MenuItems.Add(disconnectServer));
               }
            }
            
            // Raised on every path that gets here, so bindings recheck whether any entry exists.
            this.RaisePropertyChanged("IsMenuAvailable");
         }
         catch (Exception ex)
         {
            // A failure part-way through leaves whatever entries were already added and is only
            // logged.
            UILoggerUtils.LogException(ex);
         }
      }

      /// <summary>
      ///  Creates top panel Menu item
      /// </summary>
      protected override void CreateTopPanelMenuItems()
      {
         try
         {
            BaseMenuItemViewModel addRemoveRTParameters;
            // Rebuilding starts from an empty list, and all entries go under a single parent item.
            base.TopPanelMenuItems.Clear();
            var mainMenuCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActions", "Actions");
            // The parent item has no command and only groups its children; it is added at the end
            // even when it has none.
            BaseMenuItemViewModel mainManu = new BaseMenuItemViewModel(mainMenuCaption, null);
            IEnumerable<Guid> components = this.GetSelectedComponents(this.RootServerKey);
            // Unlike the context menu, the entry also requires that every selected component known
            // to the root server supports real-time parameters.
            if (components != null && components.Count() > 0 && this.AreComponentsSupportRealTimeParameters(components, this.RootServerKey))
            {
               //AddRemoveRTParameters submenu
               string currentCaption = TranslationManager.Instance.TranslateOrSetDefault("Setup_Overview_AddRemoveRTParameters_CommandCaption", "Add/Remove parameters");
               addRemoveRTParameters = new BaseMenuItemViewModel(currentCaption, new DelegateCommand(() =>
               {
                  Dictionary<ServerCompositeKey, IEnumerable<Guid>> components1 = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                  components1[this.ServerKey] = this.GetSelectedComponents();
                  _overviewController.AddRemoveRTParameters.Invoke(components1);
               }), null);
               if (_treeView.Dispatcher.CheckAccess())
               {
                  mainManu.Children.Add(addRemoveRTParameters);
               }
               else
               {
                  _treeView.Dispatcher.Invoke(() =>
                  {
                     try
                     {
                        mainManu.Children.Add(addRemoveRTParameters);
                     }
                     catch (Exception ex)
                     {
                        UILoggerUtils.LogException(ex);
                     }
                  });
               }
            }
            if (!this._parentServerKey.HasValue)
            {
               BaseMenuItemViewModel disconnectServer = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Common_DisconnectServer", "Disconnect server"), new DelegateCommand(() =>
               {
                  UnlinkServer();
               }), null);
               // Children of the parent item are added directly, without dispatcher marshalling.
               if (!this.IsInnerServer)
               mainManu.Children.Add(disconnectServer);
            }

            // Adding the parent last means listeners see it with its children already attached.
            base.TopPanelMenuItems.Add(mainManu);
         }
         catch (Exception ex)
         {
            UILoggerUtils.LogException(ex);
         }
      }

      /// <summary>
      /// Checks whether the selected components support real-time parameters.
      /// </summary>
      /// <param name="selectedComponents">The selected components</param>
      /// <param name="rootServerKey">The root server key</param>
      /// <returns>True if the selected components support real-time parameters, otherwise false</returns>
      private bool AreComponentsSupportRealTimeParameters(IEnumerable<Guid> selectedComponents, ServerCompositeKey rootServerKey)
      {
         // A root server that cannot be found disables the entry.
         Server server = _dataService.GetServer(rootServerKey);
         if (server == null)
         {
            return false;
         }
         foreach (Guid item in selectedComponents)
         {
            Component component;
            // Components the server does not know are ignored, and the first known component
            // without support returns false. For example, for {A, B} where A is unknown and B
            // supports it, the result is true; an empty selection also gives true.
            if (server.TryGetComponent(item, out component) && !component.SupportRealtimeParametersOverview)
            {
               return false;
            }
         }

         return true;
      }

      /// <summary>
      /// Removes the server from everything
      /// </summary>
      private void UnlinkServer()
      {
         if (_setupDialogcontroller != null)
            _setupDialogcontroller.DeleteServerCommand(ServerKey);
      }

      /// <summary>
      /// Gets the gel all components.
      /// </summary>
      /// <returns>The component tree items as overview component tree items</returns>
      public IEnumerable<OverviewComponentTreeItemViewModel> GelAllComponents()
      {
         // Walks the component map lazily; entries that are not overview component items come out
         // as null rather than being skipped.
         foreach (ComponentTreeItemViewModel item in _allComponentsMap.Values)
         {
            yield return item as OverviewComponentTreeItemViewModel;
         }
      }

   }
}
