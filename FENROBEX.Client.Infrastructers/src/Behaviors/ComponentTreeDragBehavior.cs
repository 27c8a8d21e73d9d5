/*
 * Lets a DevExpress tree list act as both a drag source and a drop target for component items. A
 * press on a component row arms an internal drag. The next move over a data row then either starts
 * a move/copy drag or gives up; it starts only if the security service grants write access and the
 * component is writable. Files dragged in from outside set a second flag, are refused over nodes
 * that are not components, and when dropped on a component their paths go to the tree's view
 * model. Mouse release clears both flags.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Permissions.Enums;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ComponentTreeDragBehavior : Behavior<TreeListControl>
    {
        /// <summary>
        /// Set by a press on a component row; cleared by the next move over a data row or by mouse
        /// release. While set, drag-over reports a move.
        /// </summary>
        bool _innerDragStarted;
        /// <summary>
        /// Set when a drag carrying a file list enters the view, cleared on mouse release.
        /// </summary>
        bool _isFileDragStarted;
        ISecurityService _securityService;

        protected override void OnAttached()
        {
            // Removing handlers that were never added does nothing, and removing first keeps a
            // repeated attach from subscribing every handler twice.
            UnsubscribeFromEvents();
            SubscribeToEvents();
            base.OnAttached();
            // Fetched after the handlers are wired; only the mouse-move handler reads it, when it
            // checks write rights.
            _securityService = ServiceLocator.Current.GetInstance<ISecurityService>();
        }

        /// <summary>
        /// Resolved from the control's Tag on each access, so it is null whenever Tag holds
        /// anything other than a TreeViewModel.
        /// </summary>
        protected TreeViewModel TreeViewModel => AssociatedObject.Tag as TreeViewModel;

        void View_Drop(object sender, DragEventArgs e)
        {
            var dopRowHandle = AssociatedObject.View.GetRowHandleByTreeElement(e.OriginalSource as DependencyObject);
            // A negative handle means the pointer is not over a data row, so nothing is dropped.
            if (dopRowHandle < 0) return;
            var node = AssociatedObject.View.GetNodeByRowHandle(dopRowHandle);
            if (node == null)
                return;
            if (node.Content is ComponentTreeItemViewModel target)
            {
                if (e.Data != null)
                {
                    // Only file lists are handled here; an internal drag carries a component
                    // object rather than a file list, so it passes through this method without
                    // effect.
                    if (e.Data is DataObject dataObj && dataObj.ContainsFileDropList())
                    {
                        var droppedFilePaths = dataObj.GetFileDropList();
                        // The files go to the target's parent server key and component key; the
                        // call is skipped when Tag holds no TreeViewModel.
                        TreeViewModel?.StartDropFiles(target.ParentServerKey, target.ComponentKey, droppedFilePaths);
                    }
                }
            }
            else
            {
                // A drop on a node that is not a component is refused.
                e.Effects = DragDropEffects.None;
            }
        }

        void View_DragEnter(object sender, DragEventArgs e)
        {
            // Anything other than a DataObject holding a file list is refused and marked handled,
            // and the file flag stays unset.
            if (e.Data == null || !(e.Data is DataObject) ||
                !((DataObject) e.Data).ContainsFileDropList())
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            _isFileDragStarted = true;
        }

        void View_DragOver(object sender, DragEventArgs e)
        {
            // While the internal flag is set, the effect is forced to move and no target check is
            // made.
            if (_innerDragStarted)
            {
                e.Effects = DragDropEffects.Move;
                return;
            }

            if (_isFileDragStarted)
            {
                var dopRowHandle = AssociatedObject.View.GetRowHandleByTreeElement(e.OriginalSource as DependencyObject);
                if (dopRowHandle < 0) return;
                var node = AssociatedObject.View.GetNodeByRowHandle(dopRowHandle);
                if (node == null)
                    return;
                // Over a data row whose node is not a component, a file drop is refused; elsewhere
                // the effect is left as it is.
                if (!(node.Content is ComponentTreeItemViewModel))
                {
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// Mouse release ends either drag state, so a press that never turned into a drag does not
        /// leave a flag set.
        /// </summary>
        void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_innerDragStarted)
            {
                _innerDragStarted = false;
            }
            if (_isFileDragStarted)
            {
                _isFileDragStarted = false;
            }
        }

        protected override void OnDetaching()
        {
            // Unsubscribing needs the control's View, so it is skipped when no control is
            // attached.
            if (AssociatedObject != null)
            {
                UnsubscribeFromEvents();
            }
            base.OnDetaching();
        }

        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A second press is ignored while an internal drag is already armed.
            if (_innerDragStarted)
                return;
            var rowHandle = AssociatedObject.View.GetRowHandleByMouseEventArgs(e);
            var node = AssociatedObject.View.GetNodeByRowHandle(rowHandle);
            // Only presses on component rows arm a drag; presses on other rows keep their normal
            // handling.
            if (node == null || !((node.Content as ComponentTreeItemViewModel) != null))
                return;
            _innerDragStarted = true;
            // Marking the preview event handled keeps the press from reaching the view's own mouse
            // handlers.
            e.Handled = true;
        }

        void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_innerDragStarted)
            {
                var rowHandle = AssociatedObject.View.GetRowHandleByMouseEventArgs(e);
                // A move outside any data row keeps the drag armed, so it can still start once the
                // pointer reaches a row.
                if (rowHandle < 0) return;
                // Disarmed before the checks, so a failed permission check or a missing row
                // element ends the attempt until the next press.
                _innerDragStarted = false;
                var node = AssociatedObject.View.GetNodeByRowHandle(rowHandle);
                if (node != null && node.Content is ComponentTreeItemViewModel selectedNode)
                {
                    // The drag starts only when the write check on the root server returns Default
                    // and the component itself is writable.
                    if (_securityService.Validate(SecurityActions.Write, selectedNode.RootServerKey.InnerID, selectedNode.RootServerKey.RootURL) == SecurityState.Default &&
                        _securityService.IsComponentWritable(selectedNode.RootServerKey, selectedNode.ComponentKey))
                    {
                        var data = new DataObject(typeof(ComponentTreeItemViewModel), node.Content as ComponentTreeItemViewModel);
                        var row = AssociatedObject.View.GetRowElementByMouseEventArgs(e);
                        if (row == null)
                            return;
                        // DoDragDrop blocks until the drag ends; the item travels with its own
                        // type as the data format, and both move and copy are allowed.
                        DragDrop.DoDragDrop(row, data, DragDropEffects.Move | DragDropEffects.Copy);
                        e.Handled = true;
                    }
                }
            }
        }

        void SubscribeToEvents()
        {
            AssociatedObject.View.PreviewMouseDown += OnPreviewMouseDown;
            AssociatedObject.View.PreviewMouseMove += OnPreviewMouseMove;
            AssociatedObject.View.PreviewMouseUp += OnPreviewMouseUp;

            AssociatedObject.View.DragOver += View_DragOver;
            AssociatedObject.View.DragEnter += View_DragEnter;
            AssociatedObject.View.Drop += View_Drop;
        }

        void UnsubscribeFromEvents()
        {
            AssociatedObject.View.PreviewMouseDown -= OnPreviewMouseDown;
            AssociatedObject.View.PreviewMouseMove -= OnPreviewMouseMove;
            AssociatedObject.View.PreviewMouseUp -= OnPreviewMouseUp;

            AssociatedObject.View.DragOver -= View_DragOver;
            AssociatedObject.View.DragEnter -= View_DragEnter;
            AssociatedObject.View.Drop -= View_Drop;
        }
    }
}
