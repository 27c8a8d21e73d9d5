/*
 * Hosts the aggregated-event creation form. It focuses textBoxToFocus on construction, and the
 * public SetFocus lets callers move focus back there later.
 */
using FENROBEX.Client.Infrastructers.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Lógica de interacción para CreateAggregatedEventUserControl.xaml
    /// </summary>
    public partial class CreateAggregatedEventUserControl : UserControl
    {

        public CreateAggregatedEventUserControl()
        {
            InitializeComponent();

            SetFocus();
        }

        public void SetFocus()
        {
            textBoxToFocus.Focus();
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            // The Image's source is set in its Loaded handler from the LogicAND.png picture found
            // in the application's bin folder.
            BitmapImage logo = IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\LogicAND.png");
            (sender as Image).Source = logo;
        }
    }
}
