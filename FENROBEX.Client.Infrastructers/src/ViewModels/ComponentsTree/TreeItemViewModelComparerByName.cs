/*
 * Orders tree items by display name using string CompareTo, and returns zero at once when both
 * names are equal.
 */
using FENROBEX.Data.Configurations;
using System.Collections.Generic;
namespace FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree
{
    public class TreeItemViewModelComparerByName : IComparer<TreeItemViewModel>
    {
        public int Compare(TreeItemViewModel first, TreeItemViewModel second)
        {
            if (first.DisplayName == second.DisplayName)
            {
                return 0;
            }
            return first.DisplayName.CompareTo(second.DisplayName);
        }
    }
}
