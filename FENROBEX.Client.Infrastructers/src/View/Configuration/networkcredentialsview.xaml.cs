/*
 * Code-behind for NetworkCredentialsView that only loads the layout defined in its XAML and adds
 * no logic.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.View.Configuration
{
    /// <summary>
    /// Interaction logic for NetworkCredentialsView.xaml
    /// </summary>
    public partial class NetworkCredentialsView : UserControl
    {
        public NetworkCredentialsView()
        {
            this.InitializeComponent();
        }
    }
}
