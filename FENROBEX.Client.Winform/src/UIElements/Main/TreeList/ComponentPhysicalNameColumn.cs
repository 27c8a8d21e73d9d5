using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.EventTemplates;
using FENROBEX.Client.Winform.Properties;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// The Class which represents the component physical name column
    /// </summary>
    public class ComponentPhysicalNameColumn : ColumnBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentPhysicalNameColumn"/> class.
        /// </summary>
        public ComponentPhysicalNameColumn()
        {
        }

        /// <summary>
        /// Called when [get column data].
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns></returns>
        protected override object OnGetColumnData(TreeListNode node)
        {
            try
            {
                // A missing node or column yields null instead of an exception, so the cell shows
                // as empty.
                return node.GetValue(_TreeListColumn.Name);
            }
            catch (System.NullReferenceException)
            {
                // Only NullReferenceException is caught here; any other exception from GetValue
                // propagates to the caller.
                return null;
            }

        }


    }
}
