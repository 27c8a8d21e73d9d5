/*
 * Dialog window hosting a wizard whose view model is supplied through the write-only ViewModel
 * property, which sets DataContext. It intercepts Tab so keyboard focus cycles through the
 * wizard's navigation buttons rather than following normal traversal.
 */
using DevExpress.Xpf.Core;
using FENROBEX.CommonUI.Views;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI.ViewModels.Wizard;
using System.Windows.Controls.Primitives;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Utils;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.Views
{
    /// <summary>
    /// Interaction logic for WizardDialog.xaml
    /// </summary>
    public partial class WizardDialog : DXWindow
    {
        public WizardDialog()
        {
            InitializeComponent();
            PreviewKeyDown += new KeyEventHandler(WizardDialog_PreviewKeyDown);
        }

        /// <summary>
        /// Tab is handled only while a Button has focus, so normal traversal is suppressed; a
        /// non-navigation button sends focus to the first valid navigation button, a navigation
        /// button to the next one. Other keys, or Tab elsewhere, pass through.
        /// </summary>
        private void WizardDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                IInputElement eleWithFocus = FocusManager.GetFocusedElement(this);
                if (eleWithFocus is Button)
                {
                    e.Handled = true;
                    if (!Wizard.IsNavigationButton(eleWithFocus))
                    {
                        Wizard.NavigateToFirstValidNavigateButton();
                    }
                    else
                    {
                        Wizard.NavigateToNextValidNavigateButton(eleWithFocus as Button);
                    }
                }
            }
        }

        public WizardViewModel ViewModel
        {
            set
            {
                DataContext = value;
            }
        }
    }
}
