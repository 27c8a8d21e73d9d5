/*
 * Deletes the items selected in a DevExpress tree list when the user presses Delete. The
 * constructor resolves a dialog controller and a security service, and attaching the behavior
 * hooks the tree's KeyDown event. The handler groups the selected components by parent server key
 * and sends one delete command per group. If a server item is reached first, the handler stops
 * there, and any components gathered so far are never sent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class DeleteComponentOfPressingDeleteKeyBehavior : System.Windows.Interactivity.Behavior<TreeListControl>
    {

        private readonly ISetupDialogController _setupDialogController;
        private readonly ISecurityService _securityService;

        /// <summary>
        /// Needs ServiceLocator.Current to be set up before the behavior is created, for example
        /// when it is built from XAML.
        /// </summary>
        public DeleteComponentOfPressingDeleteKeyBehavior()
        {
            var locator = ServiceLocator.Current;
            _setupDialogController = locator.GetInstance<ISetupDialogController>();
            _securityService = locator.GetInstance<ISecurityService>();
        }

        #region Overrides of Behavior

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }

        #endregion
        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }
            try
            {
                if (null == AssociatedObject.SelectedItems)
                {
                    return;
                }
                // Maps each parent server key to the component keys to delete under it, so each
                // server gets a single delete call.
                var components = new Dictionary<ServerCompositeKey, List<Guid>>();
                var parentKey = default(ServerCompositeKey);
                foreach (var selectedItem in AssociatedObject.SelectedItems)
                {
                    if (selectedItem is ComponentTreeItemViewModel)
                    {
                        var component = selectedItem as ComponentTreeItemViewModel;
                        // Each component is handed to DeleteComponentsCommand with its own parent
                        // server key.
                        parentKey = component.ParentServerKey;
                        // Components the security service does not report as writable are skipped
                        // without any message.
                        if (_securityService.IsComponentWritable(parentKey, component.ComponentKey))
                        {
                            List<Guid> keys;
                            if (!components.TryGetValue(parentKey, out keys))
                            {
                                keys = new List<Guid>();
                                components.Add(parentKey, keys);
                            }
                            keys.Add(component.ComponentKey);
                        }
                    }
                    else if (selectedItem is ServerTreeItemViewModel)
                    {
                        var server = selectedItem as ServerTreeItemViewModel;
                        if (null == server)
                        {
                            continue;
                        }
                        // An inner server stops the whole handler, so nothing is deleted.
                        if (server.IsInnerServer)
                        {
                            return;
                        }
                        // Only a server with no parent is deleted. Either way the handler returns,
                        // so components selected before it in SelectedItems are dropped.
                        if (null == server.Parent)
                        {
                            _setupDialogController.DeleteServerCommand(server.ServerKey);
                        }
                        return;
                    }
                }
                // Example: two writable components under server A and one under server B give two
                // DeleteComponentsCommand calls.
                if (components.Count > 0)
                {
                    foreach (var group in components)
                    {
                        _setupDialogController.DeleteComponentsCommand(group.Key, group.Value);
                    }
                }
            }
            catch (Exception err)
            {
                // Errors from the lookups or the delete commands are logged here instead of being
                // passed on to the key event.
                UILoggerUtils.LogException(err, false);
            }
        }
    }
}
