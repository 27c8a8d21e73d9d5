/*
 * Add-in entry point that the add-in pipeline finds through its attributes. Init stores the
 * configuration strings. GetUI builds the unit-maintenance wizard view model from the
 * configuration and request callbacks passed to that call, pairs it with a new view and returns
 * both in a wrapper. The wrapper relays the view model's wizard-state events to the host. On
 * Dispose it removes that relay, clears the wizard pages and detaches the data context.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using System;
using FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels;
using FENROBEX.Tasks.UnitMaintenanceTaskUI.View;
using System.Windows;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.Pipeline
{
    [AddIn("UnitMaintenance", Version = "1.0.0.25")]
    [QualificationData("Isolation", "UnitMaintenanceAppDomain")]
    [QualificationData("AddOnCode", "UnitMaintenance")]
    public class UnitMaintenanceTaskUIGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {
        private string _commonConfigurationXml;
        private string _customConfigurationXml;
        /// <summary>
        /// Request callbacks from the latest GetUI call; each call overwrites them and hands them
        /// to a new view model.
        /// </summary>
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        /// <summary>
        /// Initialise the TaskUIFactory.
        /// </summary>
        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }

        public IUIElementWrapper GetUI(string configuration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            // Each call builds a fresh view model and view, so no wizard state carries over
            // between calls.
            UnitMaintenanceWizardViewModel wizardVM = new UnitMaintenanceWizardViewModel(configuration, _binaryRequest, _xmlRequest);
            UnitMaintenanceWizardView wizardView = new UnitMaintenanceWizardView();
            wizardView.DataContext = wizardVM;
            return new UIElementWrapper(wizardVM, wizardView);
        }

        public void Close()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
           
        }
    }

    /// <summary>
    /// Wrapper for UI Element (user control). 
    /// </summary>
    internal class UIElementWrapper : IUIElementWrapper, IDisposable
    {
        private UnitMaintenanceWizardViewModel _wizardVM;
        public UIElementView FrameworkElement { get; set; }

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public UIElementWrapper(UnitMaintenanceWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            this._wizardVM = wizardVM;
            this.FrameworkElement = frameworkElement;
            FrameworkElement.DataContext = _wizardVM;
            // This subscription keeps the wrapper reachable from the view model until Dispose
            // removes it.
            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (WizardStateChangedEvent != null)
            {
                // Exceptions thrown by host subscribers are swallowed here, so they never reach
                // the view model that raised the event.
                try
                {
                    WizardStateChangedEvent(this, e);
                }
                catch (Exception)
                {
                    // Suppressed exception.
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
