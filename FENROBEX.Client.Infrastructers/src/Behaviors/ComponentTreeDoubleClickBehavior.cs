/*
 * On a row double click in a TreeListControl, selects the focused node and passes its content, as
 * a TreeItemViewModel, to a handler given to the constructor. This happens only when a predicate,
 * also given to the constructor, returns true. Both delegates come only from the two-argument
 * constructor; with the parameterless one, double clicks do nothing.
 */
namespace FENROBEX.Client.Infrastructers.Behaviors
{
    using System;
    using DevExpress.Xpf.Grid;
    using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
    using System.Windows.Interactivity;

    public class ComponentTreeDoubleClickBehavior :Behavior<DevExpress.Xpf.Grid.TreeListControl>
    {
        #region Fields

        /// <summary>
        /// Receives the focused node's content, which arrives as null when that content is not a
        /// TreeItemViewModel.
        /// </summary>
        private Action<TreeItemViewModel> _selectionTreeItemHandler;
        private Func<bool> _isDoubleClickEnabled;

        #endregion

        #region Constructors

        public ComponentTreeDoubleClickBehavior() 
        {
        }

        public ComponentTreeDoubleClickBehavior(Action<TreeItemViewModel> selectionTreeItemHandler, Func<bool> isDoubleClickEnabled)
        {
            _selectionTreeItemHandler = selectionTreeItemHandler;
            _isDoubleClickEnabled = isDoubleClickEnabled;
        }
        #endregion

        #region Methods

        protected override void OnAttached()
        {
            this.AssociatedObject.View.RowDoubleClick += OnRowDoubleClick;
            base.OnAttached();
        }

        private void OnRowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // The predicate is evaluated on every double click, so enabling can change while the
            // behavior stays attached.
            if (_selectionTreeItemHandler != null && _isDoubleClickEnabled != null && _isDoubleClickEnabled())
            {
                AssociatedObject.SelectItem(AssociatedObject.View.FocusedNode);
                _selectionTreeItemHandler(AssociatedObject.View.FocusedNode.Content as TreeItemViewModel);
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
                AssociatedObject.View.RowDoubleClick -= this.OnRowDoubleClick;
        }
        #endregion
    }
}
