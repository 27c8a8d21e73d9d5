/*
 * Code-behind for the bin-count window; it only loads the window's XAML markup.
 */
using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.CustomControls.SetNumberBins
{
    /// <summary>
    /// Interaction logic for SetNumberBinsView.xaml
    /// </summary>
    public partial class SetNumberBinsView : DXWindow
    {
        public SetNumberBinsView()
        {
            this.InitializeComponent();
        }

    }
}
