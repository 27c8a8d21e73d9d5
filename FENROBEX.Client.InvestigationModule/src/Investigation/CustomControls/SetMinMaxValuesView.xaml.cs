using DevExpress.Xpf.Core;
using System.Windows.Controls;
namespace FENROBEX.Client.Investigation.CustomControls
{
    /// <summary>
    /// UI for set Min Max values to each channel in Statistics chart
    /// </summary>
    public partial class SetMinMaxValuesView : DXWindow
    {
        /// <summary>
        /// Loads the layout. The bindings expect a SetMinMaxValuesViewModel.
        /// </summary>
        public SetMinMaxValuesView()
        {
            InitializeComponent();
        }
    }
}
