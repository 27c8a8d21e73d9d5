/*
 * Wraps the GOST report wizard view model and its view for the host. The constructor binds the
 * view to the view model and subscribes to the view model's state-change event, which the wrapper
 * raises again with itself as sender. Dispose removes that subscription, empties the wizard's
 * pages and unbinds the view, so the host must be done with the UI before calling it.
 */
using System;
using System.Windows;

using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Tasks.ExportEN50160TaskUI.ViewModels;

namespace FENROBEX.Tasks.ExportEN50160ReportTaskUI.Pipeline
{
    public class UIElementWrapper : IUIElementWrapper, IDisposable
    {
        Tasks.ExportEN50160TaskUI.ViewModels.ExportGOSTReportWizardViewModel _wizardVM;

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public UIElementView FrameworkElement { get; set; }

        public UIElementWrapper(Tasks.ExportEN50160TaskUI.ViewModels.ExportGOSTReportWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            _wizardVM = wizardVM;
            FrameworkElement = frameworkElement;

            FrameworkElement.DataContext = _wizardVM;
            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (WizardStateChangedEvent != null)
            {
                try
                {
                    // Any exception thrown by the host's handlers is caught here, so it never
                    // reaches the view model that raised the event.
                    WizardStateChangedEvent(this, e);
                }
                catch
                {
                    // prevent host crash
                }
            }
        }

        public void Dispose()
        {
            _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            _wizardVM.Pages.Clear();
            FrameworkElement.DataContext = null;
        }
    }
}
