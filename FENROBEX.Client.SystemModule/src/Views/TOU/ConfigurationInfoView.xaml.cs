/*
 * Code-behind for a user control that only loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// Interaction logic for ConfigurationInfoView.xaml
    /// </summary>
    public partial class ConfigurationInfoView : UserControl
    {
        public ConfigurationInfoView()
        {
            InitializeComponent();
        }
    }
}
