/*
 * Code-behind for the wizard's feeder step. It only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.EnergyModule.View.Wizard
{
    /// <summary>
    /// Interaction logic for FeederView.xaml
    /// </summary>
    public partial class FeederView : UserControl
    {
        public FeederView()
        {
            InitializeComponent();
        }
    }
}
