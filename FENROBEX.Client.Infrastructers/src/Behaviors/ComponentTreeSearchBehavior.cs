/*
 * Links a TreeListControl to the TreeViewModel held in its Tag. AssociatedObject_Loaded reads that
 * model and subscribes to its OnSearchChanged event, removing any earlier subscription first so
 * the handler runs at most once per event.
 */
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ComponentTreeSearchBehavior : Behavior<DevExpress.Xpf.Grid.TreeListControl>
    {
        #region Fields

        /// <summary>
        /// Holds the model whose OnSearchChanged event this behavior listens to.
        /// </summary>
        private TreeViewModel _treeViewModel;
        #endregion

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            _treeViewModel = this.AssociatedObject.Tag as TreeViewModel;
            _treeViewModel.OnSearchChanged -= _treeViewModel_OnSearchChanged;
            _treeViewModel.OnSearchChanged += _treeViewModel_OnSearchChanged;
        }

        private void _treeViewModel_OnSearchChanged(object sender, SearchCriteriaArgs e)
        {

        }
        #endregion
    }
}
