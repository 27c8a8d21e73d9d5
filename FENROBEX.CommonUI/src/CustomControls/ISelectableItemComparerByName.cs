/*
 * Orders ISelectableItem instances by their DisplayName strings, returning 0 for equal names and
 * otherwise the result of string CompareTo.
 */
using System.Collections.Generic;

namespace FENROBEX.CommonUI.CustomControls
{
    public class ISelectableItemComparerByName : IComparer<ISelectableItem>
    {
        public int Compare(ISelectableItem first, ISelectableItem second)
        {
            if (first.DisplayName == second.DisplayName)
            {
                return 0;
            }

            return first.DisplayName.CompareTo(second.DisplayName);
        }
    }
}
