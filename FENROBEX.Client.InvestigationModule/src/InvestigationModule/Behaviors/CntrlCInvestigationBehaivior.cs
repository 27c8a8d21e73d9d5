/*
 * Turns Ctrl+C pressed anywhere inside a user control into a copy of the selected investigation
 * view to the clipboard, unless keyboard focus is in a TextBox. It listens on the tunnelling
 * PreviewKeyDown event, so it sees the keystroke before child controls do. It then walks the data
 * context from MainInvestigationViewModel to the selected InvestigationViewModel, and from there
 * to its selected view's MasterVM.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class CntrlCInvestigationBehaivior : Behavior<UserControl>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        #region Private methods

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must be exactly Control, so Ctrl+Shift+C and a plain C both fall through
            // untouched.
            if (e.Key != Key.C || Keyboard.Modifiers != ModifierKeys.Control)
            {
                return;
            }
            try
            {
                object focusedElement = Keyboard.FocusedElement;
                // Returning without setting Handled leaves the event free, so a focused TextBox
                // can perform its own text copy.
                if (focusedElement != null && focusedElement is TextBox)
                {
                    return;
                }
                MainInvestigationViewModel vm = AssociatedObject.DataContext as MainInvestigationViewModel;
                if (vm != null)
                {
                    // The copy runs only when more than one investigation exists and the selected
                    // one is an InvestigationViewModel with a selected view.
                    if (vm.Investigations.Count > 1)
                    {
                        if (vm.SelectedInvestigation != null && vm.SelectedInvestigation is InvestigationViewModel)
                        {
                            InvestigationViewModel invVm = vm.SelectedInvestigation as InvestigationViewModel;
                            if (invVm.Views.Count > 0)
                            {
                                if (invVm.SelectedView != null)
                                {
                                    invVm.SelectedView.MasterVM.CopyViewToClipboard();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
            // This is reached for every Ctrl+C outside a TextBox, even when no copy happened or an
            // exception was logged, so the keystroke never reaches later handlers.
            e.Handled = true;
        }
        #endregion
    }
}
