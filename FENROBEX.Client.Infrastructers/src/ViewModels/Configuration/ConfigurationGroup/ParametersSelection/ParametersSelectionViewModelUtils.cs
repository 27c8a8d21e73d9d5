/*
 * Converts the parameters-selection tree in both directions between data objects (groups of
 * BaseParametersTreeItem nodes) and their view models. Each public entry point maps a sequence of
 * groups one by one. A private helper rebuilds each group, then recurses depth-first through its
 * nodes and dispatches on the concrete node type. Sub-header and parameter nodes are mapped. Any
 * other node type, including a null node, throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.ParametersSelection.TreeItems;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.ParametersSelection
{
    public static class ParametersSelectionViewModelUtils
    {
        /// <summary>
        /// The result is an ObservableCollection exposed as IEnumerable. A null or empty source
        /// yields an empty collection, not null.
        /// </summary>
        public static IEnumerable<ParametersGroupViewModel> BuildParametersTreeFromDataSource(IEnumerable<ParametersGroupData> source)
        {
            var list = new ObservableCollection<ParametersGroupViewModel>();

            // Count() may enumerate a lazy source once before the foreach enumerates it again.
            if (source != null)
                if (source.Count() > 0)
                {
                    foreach (var group in source)
                    {
                        list.Add(CreateGroupVMFromGroupDS(group));
                    }
                }

            return list;
        }

        /// <summary>
        /// Mirrors BuildParametersTreeFromDataSource and returns a List. Null or empty input again
        /// gives an empty list.
        /// </summary>
        public static IEnumerable<ParametersGroupData> BuildDataSourceFromParametersTree(IEnumerable<ParametersGroupViewModel> source)
        {
            var list = new List<ParametersGroupData>();

            if (source != null)
                if (source.Count() > 0)
                {
                    foreach (var group in source)
                    {
                        list.Add(CreateGroupDSFromGroupVM(group));
                    }
                }

            return list;
        }

        /* DS ==> VM */
        private static ParametersGroupViewModel CreateGroupVMFromGroupDS(ParametersGroupData groupInDS)
        {
            var groupCode = groupInDS.GroupCode;
            var isChecked = groupInDS.IsChecked;
            var selectedGroupAction = groupInDS.SelectedGroupAction;
            var availableFetchingMethods = groupInDS.AvailableFetchingMethods;
            // componentsNodes stays null when the group has no nodes, so the constructor gets null
            // rather than an empty list.
            List<BaseParametersTreeItemViewModel> componentsNodes = null;

            if (groupInDS.ComponentsNodes != null)
                if (groupInDS.ComponentsNodes.Count > 0)
                {
                    componentsNodes = new List<BaseParametersTreeItemViewModel>();
                    foreach (var nodeInDS in groupInDS.ComponentsNodes)
                    {
                        componentsNodes.Add(CreateBaseTreeItemVMFromBaseTreeItemDS(nodeInDS));
                    }
                }

            var groupVM = new ParametersGroupViewModel(groupCode, availableFetchingMethods, isChecked, selectedGroupAction, componentsNodes);
            return groupVM;
        }

        private static BaseParametersTreeItemViewModel CreateBaseTreeItemVMFromBaseTreeItemDS(BaseParametersTreeItem BaseTreeItemDS)
        {
            // A null node fails both as-casts and reaches the throw at the end. It raises
            // NotSupportedException, not NullReferenceException.
            var isSubHeader = BaseTreeItemDS as SubHeaderTreeItem;
            if (isSubHeader != null)
            {
                // Only the code is carried over for a sub-header. Its Children are then filled
                // recursively and are iterated without a null check.
                var nodeVM = new SubHeaderTreeItemViewModel(isSubHeader.TreeItemCode);
                foreach (var child in isSubHeader.Children)
                {
                    nodeVM.Children.Add(CreateBaseTreeItemVMFromBaseTreeItemDS(child));
                }
                return nodeVM;
            }

            var isParameter = BaseTreeItemDS as ParameterTreeItem;
            if (isParameter != null)
            {
                // The view-model constructor may not keep the stored data source type. For
                // example, with OnlyFetch it forces Fetch even if the data holds Calc. The stored
                // IsEnabled is also overridden, because the IsChecked setter assigns IsEnabled
                // last. Children are attached afterwards through Children.Add, and this method
                // does not assign BaseParent.
                var nodeVM = new ParameterTreeItemViewModel(isParameter.TreeItemCode, isParameter.AvailableFetchingMethods, isParameter.IsEnabled, isParameter.IsChecked, isParameter.SelectedDataSourceType);
                foreach (var child in isParameter.Children)
                {
                    nodeVM.Children.Add(CreateBaseTreeItemVMFromBaseTreeItemDS(child));
                }
                return nodeVM;
            }

            throw new System.NotSupportedException("Not supported Base parameter tree item model");
        }


        /* VM ==> DS */
        private static ParametersGroupData CreateGroupDSFromGroupVM(ParametersGroupViewModel groupVM)
        {
            var groupCode = groupVM.GroupCode;
            var isChecked = groupVM.IsChecked;
            var availableFetchingMethods = groupVM.AvailableFetchingMethods;
            var selectedGroupAction = groupVM.SelectedGroupAction;
            List<BaseParametersTreeItem> componentsNodes = null;

            if (groupVM.ComponentsNodes != null)
                if (groupVM.ComponentsNodes.Count > 0)
                {
                    componentsNodes = new List<BaseParametersTreeItem>();
                    foreach (var nodeInDS in groupVM.ComponentsNodes)
                    {
                        componentsNodes.Add(CreateBaseTreeItemDSFromBaseTreeItemVM(nodeInDS));
                    }
                }

            // The groupVM values are passed straight into the data constructor. Only the nodes are
            // rebuilt.
            var groupDS = new ParametersGroupData(groupCode, availableFetchingMethods, isChecked, selectedGroupAction, componentsNodes);
            return groupDS;
        }

        private static BaseParametersTreeItem CreateBaseTreeItemDSFromBaseTreeItemVM(BaseParametersTreeItemViewModel BaseTreeItemVM)
        {
            var isSubHeader = BaseTreeItemVM as SubHeaderTreeItemViewModel;
            if (isSubHeader != null)
            {
                // View models expose the code as ItemCode, while data nodes use TreeItemCode.
                var nodeDS = new SubHeaderTreeItem(isSubHeader.ItemCode);
                // The explicit cast in foreach throws InvalidCastException if a child is a
                // TreeItemViewModel that does not derive from BaseParametersTreeItemViewModel.
                foreach (BaseParametersTreeItemViewModel child in isSubHeader.Children)
                {
                    nodeDS.Children.Add(CreateBaseTreeItemDSFromBaseTreeItemVM(child));
                }
                return nodeDS;
            }

            var isParameter = BaseTreeItemVM as ParameterTreeItemViewModel;
            if (isParameter != null)
            {
                // The currently selected data source type and the check and enable flags are
                // written back as they are.
                var nodeDS = new ParameterTreeItem(isParameter.ItemCode, isParameter.AvailableFetchingMethods, isParameter.IsEnabled, isParameter.IsChecked, isParameter.SelectedDataSourceType);
                foreach (BaseParametersTreeItemViewModel child in isParameter.Children)
                {
                    nodeDS.Children.Add(CreateBaseTreeItemDSFromBaseTreeItemVM(child));
                }
                return nodeDS;
            }

            throw new System.NotSupportedException("Not supported Base parameter tree item view model");
        }
    }
}
