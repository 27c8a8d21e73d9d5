/*
 * Supplies tree list cell values by looking them up under the wrapped column's name, and passes
 * the language text through from the base class.
 */
using System;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Security.Columns
{
    public class UsersGroupsColumn : UIElements.Main.TreeList.ColumnBase
    {
        #region Overrides
        protected override string OnLoadLanguage()
        {
            // Returns the base class result unchanged.
            return base.OnLoadLanguage();
        }
        protected override object OnGetColumnData(TreeListNode node)
        {
            try 
            {
                return node.GetValue(this._TreeListColumn.Name); 
            }
            catch (NullReferenceException)
            {
                // A null node or an unset wrapped column ends up here, and the cell value becomes
                // null.
                return null;
            }
        }
        #endregion Overrides

    }

}
