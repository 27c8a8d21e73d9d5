/*
 * Entry point of the ExportPQDIF add-in for the System.AddIn pipeline. The host calls Init with
 * two configuration strings, then calls GetUI to get the wizard. GetUI creates the wizard view
 * model from the PQDIF configuration and the two request delegates, binds it to the wizard
 * control, and returns both inside a UIElementWrapper. The wrapper passes the view model's
 * state-changed event on to the host. When disposed, it detaches that handler and empties the
 * wizard's pages.
 */
using FENROBEX.Tasks.ExportPQDIFTaskUI.View;
using FENROBEX.Tasks.ExportPQDIFTaskUI.ViewModels;
using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView;
using System.AddIn;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;

namespace FENROBEX.Tasks.ExportPQDIFTaskUI.Pipeline
{
    /// <summary>
    /// This version string is the same as the _taskVersion that ExportPQDIFWizardViewModel sets in
    /// SetAddonCodeAndTaskCode.
    /// </summary>
    [AddIn("ExportPQDIF", Version = "1.0.0.49")]
    [QualificationData("Isolation", "ExportPQDIFAppDomain")]
    [QualificationData("AddOnCode", "ExportPQDIF")]
    public class ExportPQDIFGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {
        private String _commonConfigurationXml;
        private String _customConfigurationXml;
        private Func<Byte[], Byte[]> _binaryRequest;
        private Func<String, String> _xmlRequest;

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }
        /// <summary>
        /// Each call overwrites the stored request delegates, so the fields always hold the ones
        /// passed to the most recent wizard.
        /// </summary>
        public IUIElementWrapper GetUI(String pqdifConfiguration, Func<Byte[], Byte[]> binaryRequest, Func<String, String> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;

            ExportPQDIFWizardViewModel wizardVM = new ExportPQDIFWizardViewModel(pqdifConfiguration, _binaryRequest, _xmlRequest);
            ExportPQDiffWizardControl wizardControl = new ExportPQDiffWizardControl();
            wizardControl.DataContext = wizardVM;

            return new UIElementWrapper(wizardVM, wizardControl);

        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    internal class UIElementWrapper : IUIElementWrapper, IDisposable
    {
#pragma warning disable CS0414
        ExportPQDIFWizardViewModel _wizardVM;
#pragma warning restore CS0414
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
        public UIElementView FrameworkElement { get; set; }

        public UIElementWrapper(ExportPQDIFWizardViewModel wizardVM, View.ExportPQDiffWizardControl frameworkElement)
        {
            _wizardVM = wizardVM;
            FrameworkElement = frameworkElement;
            FrameworkElement.DataContext = _wizardVM;

            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;

        }

        /// <summary>
        /// Exceptions thrown by subscribers are caught and dropped, so a failing host handler does
        /// not propagate back into the view model that raised the event.
        /// </summary>
        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (WizardStateChangedEvent != null)
            {
                try
                {
                    WizardStateChangedEvent(this, e);
                }
                catch (Exception)
                {
                }
            }

        }

        public void Dispose()
        {
            // Unsubscribing first stops any further forwarding before the pages and the
            // DataContext are cleared.
            _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            _wizardVM.Pages.Clear();
            FrameworkElement.DataContext = null;
        }
    }
}
