/*
 * Code-behind for the wizard's initial configuration step. It only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.EnergyModule.View.Wizard
{
    /// <summary>
    /// Interaction logic for InitialConfigurationView.xaml
    /// </summary>
    public partial class InitialConfigurationView : UserControl
    {
        public InitialConfigurationView()
        {
            InitializeComponent();
        }
    }
}
