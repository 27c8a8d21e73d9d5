/*
 * Code-behind for a WPF real-time view user control that only loads the content declared in its
 * markup, with no fields or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Investigation.ViewModels;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for RealTimeInvestigationViewView.xaml
    /// </summary>
    public partial class RealTimeInvestigationViewView : System.Windows.Controls.UserControl
    {
        public RealTimeInvestigationViewView()
        {
            // Builds the visual tree so named elements exist once construction ends.
            InitializeComponent();
        } //RealTimeInvestigationViewView
    }
}
