/*
 * Runs a window bound to a MainViewModel that is initialised when the window is built. One button
 * either starts the view model's Run or, once the status is finished or failed, closes the
 * application. Another button lets the user pick a client installation folder, then initialises
 * the view model again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using FENROBEX.Data;

namespace UpdateApplicationModified
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        MainViewModel _vm = new MainViewModel();
     
        public MainWindow()
        {
            InitializeComponent();

            _vm.Init();

            DataContext = _vm;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Finished and both failure states turn the button into a close button instead of
            // running again.
            if(_vm.Status== StatusEnum.Finished || _vm.Status==StatusEnum.FailToUpdateClient || _vm.Status==StatusEnum.FailToUpdateServer)
            {
                _vm.CloseApplication();
                return;
            }

            _vm.Run();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dlg.SelectedPath))
                {
                    _vm.ClientInstallationPath = dlg.SelectedPath;

                    // Init runs again so the view model picks up the newly chosen installation
                    // path.
                    _vm.Init();

                }
            }
        } 
    }
}
