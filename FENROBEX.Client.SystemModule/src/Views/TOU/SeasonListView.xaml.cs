using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// Interaction logic for SeasonListView.xaml
    /// </summary>
    public partial class SeasonListView : UserControl
    {
        /// <summary>
        /// Layout and bindings come from the XAML only.
        /// </summary>
        public SeasonListView()
        {
            InitializeComponent();
        }
    }
}
