/*
 * Runs the selected investigation view's query when Enter is pressed, with no modifier keys,
 * anywhere inside a user control. It walks the same chain as the Ctrl+C behavior: from
 * MainInvestigationViewModel to the selected InvestigationViewModel, then to its selected view's
 * MasterVM. It executes QueryCommand only when CanExecute allows it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Views;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class RunViewQueryOnEnterBehaivior : Behavior<UserControl>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Enter, Ctrl+Enter and other modified presses pass through to the focused
            // control.
            if (e.Key != Key.Return || Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }
            try
            {
                MainInvestigationViewModel vm = AssociatedObject.DataContext as MainInvestigationViewModel;
                if (vm != null)
                {
                    // A query runs only when there is more than one investigation, a selected
                    // InvestigationViewModel and a selected view.
                    if (vm.Investigations.Count > 1)
                    {
                        if (vm.SelectedInvestigation != null && vm.SelectedInvestigation is InvestigationViewModel)
                        {
                            InvestigationViewModel invVm = vm.SelectedInvestigation as InvestigationViewModel;
                            if (invVm.Views.Count > 0)
                            {
                                if (invVm.SelectedView != null)
                                {
                                    if (invVm.SelectedView.MasterVM.QueryCommand.CanExecute())
                                    {
                                        // IsQueryRunning is raised before Execute, so it is
                                        // already true while the command runs.
                                        invVm.SelectedView.MasterVM.IsQueryRunning = true;
                                        invVm.SelectedView.MasterVM.QueryCommand.Execute();
                                    }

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
            // There is no TextBox focus check here, so every plain Enter inside the control is
            // swallowed, whether or not a query started.
            e.Handled = true;
        }
    }
}
