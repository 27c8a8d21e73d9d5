/*
 * Code-behind for a WPF real-time container user control that only builds the content declared in
 * its markup and adds no state or logic.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for RealTimeInvestigationViewViewContainerView.xaml
    /// </summary>
    public partial class RealTimeInvestigationViewViewContainerView : System.Windows.Controls.UserControl
    {
        public RealTimeInvestigationViewViewContainerView()
        {
            // Creates the declared elements; anything using them must come after this call.
            InitializeComponent();
        } //RealTimeInvestigationViewViewContainerView
    }
}
