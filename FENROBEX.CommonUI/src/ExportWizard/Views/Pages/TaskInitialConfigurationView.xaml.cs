/*
 * Builds a WPF user control and, once it has loaded, gives the task name text box logical focus
 * within the control.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for TaskInitialConfigurationView.xaml
    /// </summary>
    public partial class TaskInitialConfigurationView : UserControl
    {
        public TaskInitialConfigurationView()
        {
            InitializeComponent();
            this.Loaded += TaskInitialConfigurationView_Loaded;
        }

        private void TaskInitialConfigurationView_Loaded(object sender, RoutedEventArgs e)
        {
            // The box is made focusable first so that the focus request below can take effect.
            NewTaskNameTxtBox.Focusable = true;
            FocusManager.SetFocusedElement(this,NewTaskNameTxtBox);
        }
    }
}
