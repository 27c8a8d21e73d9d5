/*
 * Code-behind for the users/groups view, which MEF exports into "MainRegion" under the
 * user-settings module code. A new instance is created for each request. MEF injects the view
 * model through the ViewModel property, which stores it as the DataContext. One tree-list handler
 * keeps server nodes visible and expanded during filtering. The other re-runs the search whenever
 * a root node is added or removed.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using DevExpress.Data.TreeList;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;

using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.SetupModule.ViewModels.Users;

namespace FENROBEX.Client.SetupModule.Views.Users;

[ViewExport(RegionName = "MainRegion",
    ViewName = Globals.SetupUserSettingsModuleCode)]
[PartCreationPolicy(CreationPolicy.NonShared)]
public partial class UsersView : UserControl
{
    public UsersView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// ViewModel of the View
    /// </summary>
    [Import(AllowRecomposition = false)]
    public UsersViewModel ViewModel
    {
        get
        {
            // Returns null when DataContext is unset or holds another type.
            return DataContext as UsersViewModel;
        }

        set
        {
            DataContext = value;
        }
    }

    private void TreeListView_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
    {
        // Only server items are forced visible and expanded, so they stay shown even when the
        // search matches none of their children.
        if (e.Node.Content is UsersServerTreeItemViewModel && DataContext is UsersViewModel)
        {
            e.Visible = true;
            e.Node.IsExpanded = true;
        }
        
        // Marking every node handled makes the tree list use the visibility decided here rather
        // than its own filter result.
        e.Handled = true;
    }

    private void TreeListView_NodeChanged(object sender, TreeListNodeChangedEventArgs e)

    {
        // Setting the search text to a value and back to empty makes the tree list run its
        // filtering again, so added or removed root nodes pass through the custom node filter.
        if ((e.ChangeType == NodeChangeType.Add || e.ChangeType == NodeChangeType.Remove) &&
            e.Node.ParentNode == null)
        {
            (sender as TreeListView).SearchString = "a";
            (sender as TreeListView).SearchString = "";
        }
    }
}
