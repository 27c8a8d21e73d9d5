/*
 * Code-behind for a WPF container user control that only builds the content declared in its markup
 * and adds no state or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.CommonUI.CustomControls;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for InvestigationViewViewContainerView.xaml
    /// </summary>
    public partial class InvestigationViewViewContainerView : System.Windows.Controls.UserControl
    {
        public InvestigationViewViewContainerView()
        {
            // Creates the declared elements; anything touching them must come after this call.
            InitializeComponent();
        } //InvestigationViewViewContainerView
    }
}
