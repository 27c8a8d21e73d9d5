/*
 * Reads, from a tree list node, the value stored under the name of the column this object wraps.
 */
using System;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTreeList.Nodes;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public class UsersGroupsIDsColumn : ColumnBase
    {
        #region Overrides
        protected override object OnGetColumnData(TreeListNode node)
        {
            try 
            {
                return node.GetValue(this._TreeListColumn.Name); 
            }
            catch (NullReferenceException)
            {
                // A null node or an unset wrapped column throws here, so the cell reads as null
                // and the exception does not propagate.
                return null;
            }
        }
        #endregion Overrides
    }
}
