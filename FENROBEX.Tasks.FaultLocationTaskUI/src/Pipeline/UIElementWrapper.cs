/*
 * Pairs the wizard view model with its view for the host. It re-raises the wizard's state-change
 * events as its own, with this wrapper as the sender. The constructor binds the view and
 * subscribes. Dispose unsubscribes, clears the wizard's pages and unbinds the view, so the wrapper
 * and wizard are not usable afterwards.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.FaultLocationTaskUI.ViewModel;
using System;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Tasks.FaultLocationTaskUI.Pipeline {
    public class UIElementWrapper : IUIElementWrapper {
        private ExportFaultLocationWizardViewModel _wizard;

        /// <summary>
        /// Gets or sets the UI of the task
        /// </summary>
        public UIElementView FrameworkElement { get; set; }

        /// <summary>
        /// Occurs when the state of the wizard of the task changes
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public UIElementWrapper(ExportFaultLocationWizardViewModel wizardVM, UIElementView frameworkElement) {
            _wizard = wizardVM;
            FrameworkElement = frameworkElement;
            // The view's DataContext is set again here, so the view is bound no matter how the
            // caller created it.
            FrameworkElement.DataContext = _wizard;
            _wizard.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e) {
            // Any exception from a host handler is swallowed, so it never reaches the wizard code
            // that raised the event.
            if (WizardStateChangedEvent != null)
                try {
                    WizardStateChangedEvent(this, e);
                } catch {
                }
        }
        public void Dispose() {
            _wizard.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            _wizard.Pages.Clear();
            FrameworkElement.DataContext = null;
        }
    }
}
