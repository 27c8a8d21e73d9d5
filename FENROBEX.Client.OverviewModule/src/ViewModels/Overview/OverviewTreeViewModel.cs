/*
 * Builds the overview components tree from root servers and leaves out any server whose read-only
 * access the security service does not allow. Initialize checks every root server. AddServer
 * checks an added server against its parent key, or against its own key when it has no parent. A
 * license update can add a root server later, once it is allowed and not already in the tree. Each
 * of these paths logs exceptions instead of throwing them.
 */
#define TRACE
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
   using Infrastructers.Data;
   using Infrastructers.Events.DataUpdatedEvent;
   using Infrastructers.Services;
   using Infrastructers.ViewModels.ComponentsTree;
   using Microsoft.Practices.Prism.Events;
   using Microsoft.Practices.Prism.Logging;
   using Microsoft.Practices.ServiceLocation;
   using FENROBEX.CommonUI.Utils;
   using FENROBEX.Data.Permissions.Enums;
   using System;
   using System.Collections.Generic;
   using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
   using FENROBEX.CommonUI.Security;

   public class OverviewTreeViewModel : TreeViewModel
   {
      /// <summary>
      /// Resolved through the service locator instead of injected; AddServer adds nothing when it
      /// is null.
      /// </summary>
      private ISecurityService _securityService;

      /// <summary>
      /// Initializes a new instance of the <see cref="OverviewTreeViewModel"/> class.
      /// </summary>
      /// <param name="eventAggregator">The event aggregator service</param>
      /// <param name="dataService">The data service</param>
      /// <param name="logger">The logger</param>
      /// <param name="dialogController">The dialog controller service</param>
      /// <param name="treeItemFactory">The tree item factory service</param>
      public OverviewTreeViewModel(IEventAggregator eventAggregator, IDataService dataService, ILoggerFacade logger, IDialogController dialogController, ITreeItemFactory treeItemFactory)
         : base(eventAggregator, dataService, logger, dialogController, treeItemFactory)
      {
         this._securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
         // License updates can make a root server that was refused earlier visible, so each update
         // triggers a new check.
         eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(OnLicenseChanged);
      }

      /// <summary>
		/// Adds the server to tree view
		/// </summary>
		/// <param name="args">the event</param>
		protected override void AddServer(ServerAddedEventArgs args)
      {
         try
         {
            // The check uses the parent when one is given: a server added under parent P is
            // validated with P's inner ID and root URL.
            ServerCompositeKey rootServerKey = args.ParentServerKey.HasValue? args.ParentServerKey.Value : args.ServerKey;
            if (this._securityService != null)
            {
               var securityState = this._securityService.Validate(SecurityActions.ReadOnly, rootServerKey.InnerID, rootServerKey.RootURL);
               // Any state other than Allowed drops the server without notice.
               if (securityState == SecurityState.Allowed)
               {
                  base.AddServer(args);
               }
            }
         }
         catch (Exception ex)
         {
            UILoggerUtils.LogException(ex);
         }
      }

      /// <summary>
		/// Called when license changed.
		/// </summary>
		/// <param name="args">The event arguments</param>
		private void OnLicenseChanged(ServerDataUpdatedEventArgs args)
      {
         Server server;
         try
         {
            server = this._dataService.GetServer(args.ServerKey);
            // Unknown servers, non-root servers and roots already in the map are ignored, so
            // repeated license events do not add the same root twice.
            if (server == null)
            {
               return;
            }
            else if (!server.IsRoot)
            {
               return;
            }
            else if (this._rootServersMap.ContainsKey(args.ServerKey))
            {
               return;
            }
            else
            {
               var securityState = this._securityService.Validate(SecurityActions.ReadOnly, server.InnerID, server.URL);
               if (securityState == SecurityState.Allowed)
               {
                  // Adding the root and building its tree run on the tree's dispatcher, and run
                  // directly when already on that thread.
                  if (this.Dispatcher.CheckAccess())
                  {
                     base.AddRootServer(server.GetServerCompositeKey());
                     ServerTreeItemViewModel tree;
                     // The tree is built only if AddRootServer actually put the key into the map.
                     if (this._rootServersMap.TryGetValue(server.GetServerCompositeKey(), out tree))
                     {
                        tree.CreateTree();
                     }
                  }
                  else
                  {
                     this.Dispatcher.Invoke(() =>
                     {
                        try
                        {
                           base.AddRootServer(server.GetServerCompositeKey());
                           ServerTreeItemViewModel tree;
                           if (this._rootServersMap.TryGetValue(server.GetServerCompositeKey(), out tree))
                           {
                              tree.CreateTree();
                           }
                        }
                        catch (Exception ex)
                        {
                           UILoggerUtils.LogException(ex);
                        }
                     });
                  }
               }
            }
         }
         catch (Exception ex)
         {
            UILoggerUtils.LogException(ex);
         }
      }
      
      /// <summary>
      /// Initialize the tree, call it when the tree will show
      /// </summary>
      public override void Initialize()
      {
         try
         {
            // Denied roots stay out until a license update for them passes the check in
            // OnLicenseChanged.
            IEnumerable<Server> rootServers = this._dataService.GetAllRootServers();
            foreach (Server root in rootServers)
            {
               var securityState = this._securityService.Validate(SecurityActions.ReadOnly, root.InnerID, root.URL);
               if (securityState == SecurityState.Allowed)
               {
                  base.AddRootServer(root.GetServerCompositeKey());
               }
            }
         }
         catch (Exception ex)
         {
            // An exception ends the loop, so roots after the failing one are not added.
            UILoggerUtils.LogException(ex);
         }
      }
   }
}
