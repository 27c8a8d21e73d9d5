/*
 * Wizard page that, once loaded, makes NumOfLCMTestsTxtBox focusable and gives it focus within
 * this control's focus scope.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for G3LCMTestConfigurationView.xaml
    /// </summary>
    public partial class G3LCMTestConfigurationView : UserControl
    {
        #region Public constructor
        public G3LCMTestConfigurationView()
        {
            InitializeComponent();

            Loaded += TaskInitialConfigurationView_Loaded;
        }

        private void TaskInitialConfigurationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set in the Loaded handler rather than the constructor because the element
            // must be in the visual tree first.
            NumOfLCMTestsTxtBox.Focusable = true;
            FocusManager.SetFocusedElement(this, NumOfLCMTestsTxtBox);
        }
        #endregion
    }
}
