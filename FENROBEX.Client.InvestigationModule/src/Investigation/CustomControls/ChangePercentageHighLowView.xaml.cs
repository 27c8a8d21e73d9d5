using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.CustomControls
{
    /// <summary>
    /// UI for change percentage high low custom control
    /// </summary>
    public partial class ChangePercentageHighLowView : DXWindow
    {
        /// <summary>
        /// Loads the layout. Its bindings expect a ChangePercentageHighLowViewModel as DataContext.
        /// </summary>
        public ChangePercentageHighLowView()
        {
            InitializeComponent();
        }
    }
}
