/*
 * Pairs the export wizard's view model with its view and passes the view model's wizard-state
 * changes on to outside listeners. The constructor makes the view model the view's data context
 * and subscribes to its state event. Each change is re-raised through this object's own event.
 * Dispose drops that subscription, empties the wizard's pages and clears the binding.
 */
using System;
using System.Windows;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Tasks.ExportIEEE519TaskUI.ViewModels;

namespace FENROBEX.Tasks.ExportIEEE519ReportTaskUI.Pipeline
{
    public class UIElementWrapper : IUIElementWrapper, IDisposable
    {
        private ExportIEEE519ReportWizardViewModel _wizardVM;

        public UIElementView FrameworkElement { get; set; }

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public UIElementWrapper(ExportIEEE519ReportWizardViewModel wizardVM, UIElementView frameworkElement)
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
                    // Listeners see this wrapper as the sender, and any exception a listener
                    // throws is swallowed, so it never reaches the view model that raised the
                    // change.
                    WizardStateChangedEvent(this, e);
                }
                catch { }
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
