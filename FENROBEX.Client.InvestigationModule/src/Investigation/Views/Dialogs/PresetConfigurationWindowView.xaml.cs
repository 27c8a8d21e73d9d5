using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for PresetConfigurationWindowView.xaml: the dialog of PresetConfigurationWindowViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class PresetConfigurationWindowView : DXWindow
    {
        public PresetConfigurationWindowView()
        {
            InitializeComponent();
        }
    }
}
