namespace FENROBEX.Tasks.ExportPriredorTaskUI.Pipeline
{
    using AddOn.TaskUI.AddOnView;
    using AddOn.TaskUI.AddOnView.Events;
    using FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel;
    using System;
    using System.Windows;

    /// <summary>
    /// Wrapper class for UIElementView
    /// </summary>
    public class UIElementWrapper : IUIElementWrapper
    {
        //WIZARD
        private ExportPriredorReportWizardViewModel _wizard;

        /// <summary>
        /// Intializes wrapper for IUIElementWrapper object.
        /// </summary>
        /// <param name="wizardVM">Wizard view model.</param>
        /// <param name="frameworkElement">UIElementView element.</param>
        public UIElementWrapper(ExportPriredorReportWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            this._wizard = wizardVM;
            this.FrameworkElement = frameworkElement;
            this.FrameworkElement.DataContext = _wizard;
            // The subscription is removed in Dispose; without that, the view model would keep this
            // wrapper alive.
            this._wizard.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        /// <summary>
        /// Wrapped UIElementView element.
        /// </summary>
        public UIElementView FrameworkElement { get; set; }

        /// <summary>
        /// When wizard state changed, dispatch it to the listener.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event argumnets.</param>
        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            // Exceptions thrown by the listener are swallowed so they do not propagate back into
            // the wizard.
            if (WizardStateChangedEvent != null)
            {
                try
                {
                    WizardStateChangedEvent(this, e);
                }
                catch
                { /*AddOn exception is not our problem*/ }
            }
        }

        /// <summary>
        /// Event which is fired when wizard state changes.
        /// </summary>
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// Dispose and cleanup method.
        /// </summary>
        public void Dispose()
        {
            //Detach event.
            this._wizard.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            //Remove view models.
            this._wizard.Pages.Clear();
            //Detach the view from the wizard view model.
            this.FrameworkElement.DataContext = null;
        }
    }
}
