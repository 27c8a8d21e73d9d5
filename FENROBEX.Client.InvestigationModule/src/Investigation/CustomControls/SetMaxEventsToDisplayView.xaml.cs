/*
 * Code-behind for a DevExpress dialog window; the constructor only loads the markup-defined
 * content.
 */
using DevExpress.Xpf.Core;
using System.Windows.Controls;
namespace FENROBEX.Client.Investigation.CustomControls
{
    public partial class SetMaxEventsToDisplayView : DXWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetMaxEventsToDisplayView()
        {
            InitializeComponent();
        }
    }
}
