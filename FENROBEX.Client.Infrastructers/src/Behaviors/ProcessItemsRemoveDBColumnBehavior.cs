/*
 * Removes a column from a ListView when it loads. If the Tag's ProcessItemsViewModel has
 * ShowDBColumn set to false and the GridView has exactly three columns, the middle column, at
 * index 1, is removed.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class ProcessItemsRemoveDBColumnBehavior : Behavior<System.Windows.Controls.ListView>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        void AssociatedObject_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            GridView view = AssociatedObject.View as GridView;
            ProcessItemsViewModel viewModel = AssociatedObject.Tag as ProcessItemsViewModel;
            // Because the check requires exactly three columns, a second Loaded event does not
            // remove another column once one is gone.
            if ((view != null)
                && (viewModel != null)
                && (viewModel.ShowDBColumn == false)
                && (view.Columns.Count == 3))
            {
                view.Columns.RemoveAt(1);
            }
        }
    }
}
