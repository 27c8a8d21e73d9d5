/*
 * Exposes the Comtrade export wizard as a System.AddIn add-in. The host may pass configuration
 * strings through Init, then calls GetUI, which builds the wizard view model from the
 * configuration text and two request callbacks, binds it to a new wizard control and returns both
 * in a UIElementWrapper. The wrapper relays the view model's wizard-state events to the host and
 * unhooks everything on Dispose.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Windows.Controls;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels;
using FENROBEX.Tasks.ExportComtradeTaskUI.Views;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Pipeline
{
    /// <summary>
    /// The AddIn attribute registers the class with the add-in pipeline under the name
    /// ExportComtrade; the qualification entries are key/value metadata the host can read when it
    /// activates the add-in.
    /// </summary>
    [QualificationData("Isolation", "ExportComtradeAppDomain")]
    [QualificationData("AddOnCode", "ExportComtrade")]
    [AddIn("ExportComtrade", Version = "1.0.0.53")]
    public class ExportComtradeGetUIManager : TaskUIFactory_AddOnView, IDisposable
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

        /// <summary>
        /// Each call stores the callbacks, replacing earlier ones, and builds a fresh view model
        /// and control.
        /// </summary>
        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;

            var viewModel = new ExportComtradeWizardViewModel(pqzConfiguration, _binaryRequest, _xmlRequest);
            var view = new ExportComtradeWizardControl { DataContext = viewModel };
            return new UIElementWrapper(viewModel, view);
        }

        public void Close()
        {
        }


        public void Dispose()
        {
        }
    }

    public class UIElementWrapper : IUIElementWrapper
    {
        private ExportComtradeWizardViewModel _wizardVM;

        public UIElementView FrameworkElement { get; set; }

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

        public UIElementWrapper(ExportComtradeWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            _wizardVM = wizardVM;
            FrameworkElement = frameworkElement;
            FrameworkElement.DataContext = _wizardVM;
            _wizardVM.WizardStateChangedEvent += _wizardVM_WizardStateChangedEvent;
        }

        /// <summary>
        /// Re-raises the event with the wrapper as sender; exceptions from subscribers are caught
        /// here and never reach the view model.
        /// </summary>
        private void _wizardVM_WizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            if (WizardStateChangedEvent != null)
            {
                try
                {
                    WizardStateChangedEvent(this, e);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Unsubscribing releases the view model's reference to this wrapper, and clearing Pages
        /// and DataContext drops the remaining links between view and view model.
        /// </summary>
        public void Dispose()
        {
            _wizardVM.WizardStateChangedEvent -= _wizardVM_WizardStateChangedEvent;
            _wizardVM.Pages.Clear();
            FrameworkElement.DataContext = null;
        }
    }
}
