/*
 * Helpers for the components tree that show or hide the local server node. Both helpers use data
 * and event services resolved once from the service locator when the class is first used. Hiding
 * works by setting a workspace flag and publishing a server update event for listeners to act on.
 */
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.SystemModule.ViewModels.TreeItems;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using FENROBEX.Data.License;

namespace FENROBEX.Client.SystemModule.Utils
{
    public static class TreeUtils
    {
        private static IEventAggregator _eventAggregator;
        private static IDataService _dataService;
        /// <summary>
        /// This runs on first access to any member, so the service locator must already be
        /// configured by then; the services stay in static fields and are not resolved again.
        /// </summary>
        static TreeUtils()
        {
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();
        }      

        public static void HideLocalSever(bool toHide)
        {
            // Nothing happens when there is no local server or it is not a Server.
            if (_dataService.GetLocalServer() is Server localServer)
            {
                // The flag is set before the event is published, so a handler that reads it gets
                // the new value. The event carries the server key, its parent key and a visible
                // flag equal to !toHide.
                FENROBEXClientWorkspace.Instance.HideLocal = toHide;
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>()
                    .Publish(new ServerShowHideEventArg(
                        localServer.GetServerCompositeKey(),
                        localServer.ParentServerKey,
                        !toHide));
            }
        }
        /// <summary>
        /// Returns true only when the local server holds a VU_License and at least one root node is
        /// a system server item whose server holds an EU_License. Every other case, including
        /// having no local server, gives false.
        /// </summary>
        public static bool IsLocalServerHideable(TreeViewModel treeView)
        {
            var localServer = _dataService.GetLocalServer();

            if (localServer != null && (_dataService.GetServer(localServer.GetServerCompositeKey()) as Server).LicenseType == FENROBEXLicenseType.VU_License)
            {
                foreach (var s in treeView.RootServers)
                {
                    if (s is SystemServerTreeItemViewModel item && (_dataService.GetServer(item.ServerKey) as Server).LicenseType == FENROBEXLicenseType.EU_License)
                        return true;
                }

            }
            return false;
        }
    }
}
