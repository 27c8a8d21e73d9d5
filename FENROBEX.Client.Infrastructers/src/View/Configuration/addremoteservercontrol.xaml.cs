/*
 * Code-behind for AddRemoteServerControl that only loads the layout defined in its XAML and adds
 * no logic.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.View.Configuration
{
    /// <summary>
    /// Interaction logic for AddRemoteServerControl.xaml
    /// </summary>
    public partial class AddRemoteServerControl : UserControl
    {
        public AddRemoteServerControl()
        {
            this.InitializeComponent();
        }
    }
}
