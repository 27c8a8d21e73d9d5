/*
 * Code-behind for a DevExpress dialog window; its constructor only builds the markup-defined
 * content through InitializeComponent and adds no logic.
 */
using DevExpress.Xpf.Core;
using System.Windows.Controls;
namespace FENROBEX.Client.Investigation.CustomControls
{
    public partial class FilterEventsByComponentDataAvailabilityView : DXWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FilterEventsByComponentDataAvailabilityView()
        {
            InitializeComponent();
        }
    }
}
