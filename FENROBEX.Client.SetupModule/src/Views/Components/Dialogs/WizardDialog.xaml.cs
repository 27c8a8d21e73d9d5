/*
 * Defines a wizard dialog window that takes over Tab navigation among buttons. Its view model is
 * applied through a set-only property that replaces DataContext. Key handling is attached in the
 * constructor, so it is active before the window is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using DevExpress.Xpf.Core;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.SetupModule.Views.Components.Dialogs;

/// <summary>
/// Interaction logic for WizardDialog.xaml
/// </summary>
public partial class WizardDialog : DXWindow
{
    public WizardDialog()
    {
        InitializeComponent();
        PreviewKeyDown += WizardDialog_PreviewKeyDown;
    }

    /// <summary>
    /// PreviewKeyDown tunnels, so this runs before the focused button gets the key. Tab on a
    /// non-button element keeps its default behavior.
    /// </summary>
    private void WizardDialog_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Tab)
        {
            var element = FocusManager.GetFocusedElement(this);
            if (element is Button)
            {
                // The Tab is consumed, so focus only moves as the wizard directs. From any other
                // button it jumps to the first valid navigation button, and from a navigation
                // button to the next valid one.
                e.Handled = true;
                if (!(Wizard.IsNavigationButton(element)))
                    Wizard.NavigateToFirstValidNavigateButton();
                else
                    Wizard.NavigateToNextValidNavigateButton(element as Button);
            }
        }
    }

    public WizardViewModel ViewModel
    {
        set { DataContext = value; }
    }
}
