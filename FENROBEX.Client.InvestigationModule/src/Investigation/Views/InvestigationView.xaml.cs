/*
 * Code-behind for a WPF user control that only builds the content declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for InvestigationView.xaml
    /// </summary>
    public partial class InvestigationView : System.Windows.Controls.UserControl
    {
        public InvestigationView()
        {
            // Creates the markup's elements, so nothing may touch them before this call.
            InitializeComponent();
        } //InvestigationView
    }
}
