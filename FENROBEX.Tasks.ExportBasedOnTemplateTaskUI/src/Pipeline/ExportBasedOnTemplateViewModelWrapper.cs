/*
 * Exposes the export-based-on-template wizard to a hosting add-in pipeline. The host calls Init
 * with the configuration XML and then calls GetUI. GetUI stores the two request delegates, builds
 * the wizard view model from the configuration string and those delegates, binds it to a new
 * wizard control, and returns both inside a UIElementWrapper. The wrapper forwards the view
 * model's wizard-state events to its own subscribers. When disposed, it unhooks that handler,
 * clears the wizard pages and detaches the control's data context.
 */
using System.Windows;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels;
using FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.Views;
using System;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.Pipeline
{
    [System.AddIn.Pipeline.QualificationData("Isolation", "ExportBasedOnTemplateAppDomain")]
    [System.AddIn.Pipeline.QualificationData("AddOnCode", "ExportBasedOnTemplate")]
    [System.AddIn.AddInAttribute("ExportBasedOnTemplate", Version = "1.0.0.14")]
    public class ExportBasedOnTemplateGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {
        private string _commonConfigurationXml;
        private string _customConfigurationXml;
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }

        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            ExportBasedOnTemplateWizardViewModel wizardVM = new ExportBasedOnTemplateWizardViewModel(pqzConfiguration, _binaryRequest, _xmlRequest);
            ExportBasedOnTemplateWizardControl wizardControl = new ExportBasedOnTemplateWizardControl();
            wizardControl.DataContext = wizardVM;
            return new UIElementWrapper(wizardVM, wizardControl);
        }

        public void Close()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }

    class UIElementWrapper : IUIElementWrapper, IDisposable
    {
        private ExportBasedOnTemplateWizardViewModel _wizardVM;
        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public UIElementView FrameworkElement { get; set; }

        public UIElementWrapper(ExportBasedOnTemplateWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            _wizardVM = wizardVM;
            this.FrameworkElement = frameworkElement;
            this.FrameworkElement.DataContext = _wizardVM;
            // This subscription is removed again in Dispose; until then the view model holds a
            // reference to this wrapper through the handler.
            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (this.WizardStateChangedEvent != null)
            {
                // Exceptions thrown by the host's handlers are swallowed, so a failing subscriber
                // cannot propagate back into the view model that raised the state change.
                try
                {
                    this.WizardStateChangedEvent(this, e);
                }
                catch
                {
                }
            }
        }

        public void Dispose()
        {
            _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            // Clearing the pages and nulling the DataContext breaks the bindings between the
            // control and the view model once the wrapper is released.
            _wizardVM.Pages.Clear();
            this.FrameworkElement.DataContext = null;
        }
    }
}
