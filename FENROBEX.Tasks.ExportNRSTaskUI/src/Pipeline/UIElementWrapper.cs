/*
 * Holds a wizard view model and its view together so the host can treat them as one object. It
 * relays the view model's wizard-state changes to the host under the wrapper's own identity.
 * Dispose undoes the links that the constructor makes.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.ExportNRSTaskUI.ViewModels;
using System;
using System.Windows;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Tasks.ExportNRSTaskUI.Pipeline
{
    public class UIElementWrapper : IUIElementWrapper, IDisposable
    {
        #region fields

        private ExportNRSReportWizardViewModel _wizardVM;
        public UIElementView FrameworkElement { get; set; }

        #endregion

        #region ctors

        public UIElementWrapper(ExportNRSReportWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            this._wizardVM = wizardVM;

            FrameworkElement = frameworkElement;
            // Sets DataContext again, so the view is bound to this wrapper's view model even if
            // the caller had not set it.
            FrameworkElement.DataContext = this._wizardVM;

             this._wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        #endregion

        #region events

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        /// <summary>
        /// Re-raises the event with the wrapper as sender, and catches any exception from a host
        /// handler so that it does not propagate back into the view model's raise.
        /// </summary>
        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (WizardStateChangedEvent != null)
            {
                try
                {
                    this.WizardStateChangedEvent(this, e);
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion

        #region IDisposable 
        /// <summary>
        /// Removing the handler first drops the view model's delegate reference to this wrapper.
        /// Clearing DataContext then detaches the view from the view model.
        /// </summary>
        public void Dispose()
        {
            this._wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
			this._wizardVM.Pages.Clear();

            this.FrameworkElement.DataContext = null;
        }
        #endregion
    }
}
