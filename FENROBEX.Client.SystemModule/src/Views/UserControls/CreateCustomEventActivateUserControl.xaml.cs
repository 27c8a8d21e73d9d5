/*
 * Hosts the custom-event activation form. It focuses textBoxToFocus on construction, and the
 * public SetFocus lets callers focus it again.
 */
using FENROBEX.Client.Infrastructers.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Lógica de interacción para CreateCustomEventActivateUserControl.xaml
    /// </summary>
    public partial class CreateCustomEventActivateUserControl : UserControl
    {

        public CreateCustomEventActivateUserControl()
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
            // Once the Image has loaded, its source is set to LogicAND.png, read from the
            // application's bin folder.
            BitmapImage logo = IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\LogicAND.png");
            (sender as Image).Source = logo;
        }
    }
}
