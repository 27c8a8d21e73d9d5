/*
 * Wraps one DevExpress TreeList column and gives derived column types a fixed set of public entry
 * points, each forwarding to a protected virtual On* hook that the derived type overrides.
 * CreateColumn must run first, because it assigns _TreeListColumn, which the properties,
 * LoadLanguage, ShowColumn, SetColumnVisibleIndex and UpdateColumnValue all dereference. The base
 * hooks return neutral results: null data, empty strings, zero progress, Normal style and no menu
 * items. Derived columns raise eContextMenuItemActivated through NotifyContextMenuItemActivated to
 * report a chosen menu operation.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public class ColumnBase
    {
		/// <summary>
		/// Stays null until CreateColumn runs, so the members that dereference it throw
		/// NullReferenceException before that call.
		/// </summary>
		protected TreeListColumn _TreeListColumn = null;

		public bool Visible
		{
			get
			{
				return _TreeListColumn.Visible;
			}
		}

		public string Name
		{
			get
			{
				return _TreeListColumn.Name;
			}
		}
        public ColumnBase()
        {
        }

        /// <summary>
        /// header becomes both Name and FieldName, so UpdateColumnValue later writes node values
        /// under that same key. OnCreateColumn runs last, after the field is assigned, so overrides
        /// can use the column.
        /// </summary>
        public void CreateColumn(DevExpress.XtraTreeList.TreeList treelist, string caption, string header, bool isVisible, bool allowSort)
		{
			TreeListColumn col = treelist.Columns.Add();
			col.Name = header;
			col.Caption = caption;
			col.FieldName = header;
            // Count already includes the column just added, so with two existing columns this one
            // gets VisibleIndex 3.
            col.VisibleIndex = treelist.Columns.Count;
			col.OptionsColumn.AllowSize = true;
			col.OptionsColumn.AllowMove = false;
			col.OptionsColumn.AllowSort = allowSort;
			col.OptionsColumn.ReadOnly = true;
			col.OptionsColumn.AllowEdit = false;
			col.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			col.AppearanceCell.Options.UseTextOptions = true;
			col.Visible = isVisible;

			_TreeListColumn = col;

			OnCreateColumn();
		}

		public void LoadLanguage()
		{
			// With the base OnLoadLanguage, the caption set in CreateColumn is replaced by an
			// empty string unless a derived class overrides it.
			_TreeListColumn.Caption = OnLoadLanguage();
		}

        public void ShowColumn(bool isVisible)
        {
            _TreeListColumn.Visible = isVisible;
        }

		public void SetColumnVisibleIndex(int index)
		{
			_TreeListColumn.VisibleIndex = index;
		}

        public object GetColumnData(TreeListNode node)
        {
            return OnGetColumnData(node);
        }

        /// <summary>
        /// A positive progress wins and value is ignored; for example, progress 0.5 stores 0.5,
        /// while progress 0 or below stores value. Any exception from SetValue is caught and
        /// discarded, leaving the cell unchanged.
        /// </summary>
        public void UpdateColumnValue(TreeListNode node, double progress, object value)
        {
            try
            {                
                if (progress > 0)
                {
                    node.SetValue(_TreeListColumn.Name, progress);
                }
                else
                {
                    node.SetValue(_TreeListColumn.Name, value);
                }
            }
            catch
            {
            }
        }

        public void CreateContextMenu(
            ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView, 
            string serverPhysicalName, List<object> selectedObjects, 
            bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent, 
            string cellValue, object statusValue, bool isUpgradeRequired, bool isLockEnabled
            )
        {
            // Clearing first means the menu shows only what this column's override adds, so the
            // base hook leaves it empty.
            contextMenu.Items.Clear();
            OnCreateContextMenu(contextMenu, treeView, serverPhysicalName, selectedObjects, isListHomogenous, isListHasSingleRoot, isObjectParent, cellValue, statusValue, isUpgradeRequired, isLockEnabled);
        }

		/// <summary>
		/// Both overloads pass every argument and out value straight through; this one identifies
		/// the cell by component physical name, the other by a JobRecord.
		/// </summary>
		public string GetStatusForCell(
			string ServerPhysicalName, string ComponentPhysicalName,
			out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle,
			bool ReturnDisplayCell, bool ReturnDisplayTooltip)
		{
			string ret = OnGetStatusForCell(ServerPhysicalName, ComponentPhysicalName,
				out DisplayCell, out DisplayProgress, out DisplayTooltip, out CellStyle, 
				ReturnDisplayCell, ReturnDisplayTooltip);

			return ret;
		}

		public string GetStatusForCell(
			string ServerPhysicalName, JobRecord job,
			out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle,
			bool ReturnDisplayCell, bool ReturnDisplayTooltip)
		{
			string ret = OnGetStatusForCell(ServerPhysicalName, job,
				out DisplayCell, out DisplayProgress, out DisplayTooltip, out CellStyle,
				ReturnDisplayCell, ReturnDisplayTooltip);

			return ret;
		}

		public string GetStatusBarValue(TreeListNode node)
		{
			return OnGetStatusBarValue(node);
		}



		#region Events
		public delegate void ContextMenuItemActivatedHandler(object Sender, ucMainTreeList.ColumnOperations Op);
		public event ContextMenuItemActivatedHandler eContextMenuItemActivated;

		/// <summary>
		/// Passes this column as the sender; the null check skips the call when nothing is
		/// subscribed.
		/// </summary>
		protected void NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations Op) {
			if (eContextMenuItemActivated != null) {
				eContextMenuItemActivated(this, Op);
			}
		}
		#endregion

		#region Pure Virtual Functions
		protected virtual object OnGetColumnData(TreeListNode node)
		{
			return null;
		}

		protected virtual string OnLoadLanguage()
		{
			return string.Empty;
		}

		protected virtual void OnCreateContextMenu(ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView,
            string serverPhysicalName, List<object> selectedObjects,
            bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent,
            string cellValue, object statusValue, bool isUpgradeRequired, bool isLockEnabled
            )
        {
        }
		#endregion

		#region Virtual Functions
		/// <summary>
		/// Sets every out parameter to a neutral value and ignores both Return flags, so a column
		/// that does not override this reports an empty status.
		/// </summary>
		protected virtual string OnGetStatusForCell(
			string ServerPhysicalName, string ComponentPhysicalName,
			out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle,
			bool ReturnDisplayCell, bool ReturnDisplayTooltip)
		{
			DisplayCell = null;
			DisplayTooltip = string.Empty;
			DisplayProgress = 0;
			CellStyle = ucMainTreeList.CellStatusStyle.Normal;

			return string.Empty;
		}

		protected virtual string OnGetStatusForCell(string ServerPhysicalName, JobRecord job,
			out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle,
			bool ReturnDisplayCell, bool ReturnDisplayTooltip) {
                DisplayCell = null;
				DisplayTooltip = string.Empty;
				DisplayProgress = 0;
				CellStyle = ucMainTreeList.CellStatusStyle.Normal;

				return string.Empty;
		}

		/// <summary>
		/// Default gives the status bar an empty string for any node.
		/// </summary>
		protected virtual string OnGetStatusBarValue(DevExpress.XtraTreeList.Nodes.TreeListNode node)
		{
			return string.Empty;
		}
		#endregion

		#region Virtual from Implementor
		/// <summary>
		/// Runs at the end of CreateColumn, once _TreeListColumn holds the new column.
		/// </summary>
		protected virtual void OnCreateColumn()
		{

		}
		#endregion

    }
}
