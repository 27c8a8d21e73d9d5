/*
 * Code-behind for a WPF real-time top panel user control that only builds the content declared in
 * its markup and keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Investigation.ViewModels;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for RealTimeInvestigationViewTopPanelView.xaml
    /// </summary>
    public partial class RealTimeInvestigationViewTopPanelView : System.Windows.Controls.UserControl
    {
        public RealTimeInvestigationViewTopPanelView()
        {
            // Creates the declared elements; nothing may reach them before this call runs.
            InitializeComponent();
        } //RealTimeInvestigationViewTopPanelView
    }
}
