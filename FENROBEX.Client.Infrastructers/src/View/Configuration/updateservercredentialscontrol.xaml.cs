/*
 * Code-behind for UpdateServerCredentialsControl that only loads the layout defined in its XAML
 * and adds no logic of its own.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.View.Configuration
{
    /// <summary>
    /// Interaction logic for UpdateServerCredentialsControl.xaml
    /// </summary>
    public partial class UpdateServerCredentialsControl : UserControl
    {
        public UpdateServerCredentialsControl()
        {
            this.InitializeComponent();
        }
    }
}
