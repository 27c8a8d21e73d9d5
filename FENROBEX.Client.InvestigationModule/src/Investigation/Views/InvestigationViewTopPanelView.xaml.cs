/*
 * Code-behind for a WPF top panel user control that only builds its markup-defined content and
 * keeps no state or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Investigation.ViewModels;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for InvestigationViewTopPanelView.xaml
    /// </summary>
    public partial class InvestigationViewTopPanelView : System.Windows.Controls.UserControl
    {
        public InvestigationViewTopPanelView()
        {
            // Creates the declared elements; must run before any of them is used.
            InitializeComponent();
        } //InvestigationViewTopPanelView
    }
}
