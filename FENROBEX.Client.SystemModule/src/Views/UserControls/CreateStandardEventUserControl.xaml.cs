using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Lógica de interacción para CreateStandardEventUserControl.xaml
    /// </summary>
    public partial class CreateStandardEventUserControl : UserControl
    {
        public CreateStandardEventUserControl()
        {
            // All behavior is defined in XAML and the bound view model.
            InitializeComponent();
        }
    }
}
