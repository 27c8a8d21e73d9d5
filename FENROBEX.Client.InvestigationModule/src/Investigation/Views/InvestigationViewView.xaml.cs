/*
 * Code-behind for a WPF user control with no behaviour beyond loading the content declared in its
 * markup, and no fields or event handlers.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Investigation.ViewModels;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for InvestigationViewView.xaml
    /// </summary>
    public partial class InvestigationViewView : System.Windows.Controls.UserControl
    {
        public InvestigationViewView()
        {
            // Builds the visual tree so named elements exist after construction.
            InitializeComponent();
        } //InvestigationViewView
    }
}
