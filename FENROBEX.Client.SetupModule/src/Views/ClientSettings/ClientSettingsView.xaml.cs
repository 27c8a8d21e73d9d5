/*
 * Shows a settings view that the composition container creates fresh for each request and places
 * in the main region, with its view model injected as DataContext. Two tree-list handlers work
 * together: the filter handler decides whether server nodes are visible, and the change handler
 * makes the filter run again when a top-level node is added or removed.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.SetupModule.Enums;
using FENROBEX.Client.SetupModule.ViewModels.ClientSettings;
using FENROBEX.Client.SetupModule.Views.ClientSettings.Workspace;

namespace FENROBEX.Client.SetupModule.Views.ClientSettings;

/// <summary>
/// Interaction logic for ClientSettingsView.xaml
/// </summary>
[ViewExport(ViewName = "SetupClientSettingsModuleCode", RegionName = "MainRegion")]
[PartCreationPolicy(CreationPolicy.NonShared)]
public partial class ClientSettingsView : UserControl
{
    public ClientSettingsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// MEF sets this once during composition, with no recomposition. The getter returns null
    /// whenever DataContext holds any other type.
    /// </summary>
    [Import(AllowRecomposition = false)]
    public ClientSettingsViewModel ViewModel
    {
        get => DataContext as ClientSettingsViewModel;
        set => DataContext = value;
    }

    /// <summary>
    /// This only acts when DataContext is a users view model. With exactly one root server, its
    /// node is hidden but expanded. With any other count, every server node is shown and expanded.
    /// </summary>
    private void TreeListView_CustomNodeFilter(object sender, TreeListNodeFilterEventArgs e)
    {
        if (e.Node.Content is ViewModels.Users.UsersServerTreeItemViewModel)
        {
            var vm = DataContext as ViewModels.Users.UsersViewModel;
            if (vm != null)
            {
                if (vm.RootServers.Count == 1)
                {
                    e.Node.IsExpanded = true;
                    e.Visible = false;
                }
                else
                {
                    e.Visible = true;
                    e.Node.IsExpanded = true;
                }
            }
        }
        e.Handled = true;
    }

    private void TreeListView_NodeChanged(object sender, TreeListNodeChangedEventArgs e)
    {
        if (e.ChangeType is DevExpress.Data.TreeList.NodeChangeType.Add or DevExpress.Data.TreeList.NodeChangeType.Remove)
        {
            // Setting the search string to a value and back to empty makes the view reapply its
            // search and filter, so the root-server rule runs again.
            if (e.Node.ParentNode == null)
            {
                ((sender as TreeListView)!).SearchString = "a";
                ((sender as TreeListView)!).SearchString = "";
            }
        }
    }
}
