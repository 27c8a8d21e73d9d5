using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// Interaction logic for StartUpView.xaml
    /// </summary>
    public partial class StartUpView : Window
    {
        /// <summary>
        /// Loads the XAML window. It carries no logic of its own.
        /// </summary>
        public StartUpView()
        {
            this.InitializeComponent();
        }
    }
}
