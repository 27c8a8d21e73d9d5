/*
 * Code-behind for a DevExpress dialog window; the constructor only loads the markup-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
namespace FENROBEX.Client.Investigation.CustomControls
{
    public partial class SetLimitValueView : DXWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetLimitValueView()
        {
            InitializeComponent();
        }
    }
}
