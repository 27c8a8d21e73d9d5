using System.Windows;
using DevExpress.Xpf.Core;
using FENROBEX.Client.CoreModule.ViewModels;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml: the server login of LoginViewModule, closed when the view model raises
    /// RequestClose. A PasswordBox can't be bound, so its text is handed to the view model as it changes.
    /// </summary>
    public partial class LoginDialog : DXWindow
    {
        public LoginDialog()
        {
            InitializeComponent();
        }

        private void PasswordChangedHandler(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginViewModule vm)
                vm.Password = PasswordBox.Password;
        }
    }
}
