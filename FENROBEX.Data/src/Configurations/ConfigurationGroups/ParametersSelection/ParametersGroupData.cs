using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems;

using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection
{
    /// <summary>
    /// Data class that defined a parameter group.
    /// </summary>
    public class ParametersGroupData
    {
        /// <summary>
        /// Gets or sets the Shogun Group Code.
        /// </summary>
        public ParameterGroupTypeEnum GroupCode { get; set; }

        /// <summary>
        /// Gets or sets the Components node.
        /// </summary>
        public List<BaseParametersTreeItem> ComponentsNodes { get; set; }

        /// <summary>
        /// Gets or sets the IsChecked boolean indicating whether this item should be checked.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Gets or sets the selected FENROBEX Data Option.
        /// </summary>
        public DataSourceTypeEnum SelectedGroupAction { get; set; }

        /// <summary>
        /// Gets or sets the available fetching methods for this group.
        /// </summary>
        public AvailableFetchingMethodsEnum AvailableFetchingMethods { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersGroupData"/> class.
        /// </summary>
        /// <param name="groupCode">Thge group's code.</param>
        /// <param name="availableFetchingMethods">Availables fetching methods for this group.</param>
        /// <param name="isGroupChecked">Boolean value to indicate whther this group is checked.</param>
        /// <param name="sourceType">The defaukt selected source.</param>
        /// <param name="components">The list of components to bein included.</param>
        public ParametersGroupData(ParameterGroupTypeEnum groupCode, AvailableFetchingMethodsEnum availableFetchingMethods, bool isGroupChecked, DataSourceTypeEnum sourceType, List<BaseParametersTreeItem> components = null)
        {
            // Holds a parameter group, its selection state, the selected source and the fetching
            // methods available to it.
            GroupCode = groupCode;
            IsChecked = isGroupChecked;
            AvailableFetchingMethods = availableFetchingMethods;
            SelectedGroupAction = sourceType;
            // The tree-item list is copied, so later adds or removes on the caller's list do not
            // affect this group, although the items themselves are shared. A null or empty
            // argument gives a new empty list, so ComponentsNodes is never null after
            // construction.
            if (components != null && components.Count > 0)
            {
                ComponentsNodes = new List<BaseParametersTreeItem>(components);
            }
            else { ComponentsNodes = new List<BaseParametersTreeItem>(); }
        }
    }
}
