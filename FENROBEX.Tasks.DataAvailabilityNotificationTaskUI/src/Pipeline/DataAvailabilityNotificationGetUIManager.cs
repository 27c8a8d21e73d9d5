/*
 * Exposes the data availability notification wizard to a host through the System.AddIn pipeline.
 * The host calls Init with two configuration XML strings, then calls GetUI with an Excel
 * configuration string and two request delegates. GetUI builds the wizard view model, binds a new
 * wizard view to it and returns both inside a UIElementWrapper. The wrapper passes the view
 * model's wizard state changes on to the host, and on Dispose it detaches from the view model.
 */
using System;
using System.Windows;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Tasks.DataAvailabilityNotificationTaskUI.View;
using FENROBEX.Tasks.DataAvailabilityNotificationTaskUI.ViewModels;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTaskUI.Pipeline
{
    /// <summary>
    /// The AddIn name and version and the QualificationData key/value pairs are metadata that
    /// System.AddIn discovery records for this factory; the host can read the qualification pairs
    /// when it chooses how to activate the add-in.
    /// </summary>
    [AddIn("DataAvailabilityNotification", Version = "1.0.0.8"),
        QualificationData("Isolation", "DataAvailabilityNotificationAppDomain"),
        QualificationData("AddOnCode", "DataAvailabilityNotification")]
    public class  DataAvailabilityNotificationGetUIManager : TaskUIFactory_AddOnView , IDisposable
    {
        private string _commonConfigurationXml;
        private string _customConfigurationXml;
        private Func<Byte[], Byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        public void Init(string commonConfigurationXml,string customConfigurationXml)
        {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }

        /// <summary>
        /// Each call creates a fresh view model and view. The delegates are stored in fields, so a
        /// later call replaces the ones from an earlier call.
        /// </summary>
        public IUIElementWrapper GetUI(string excelConfiguration, Func<Byte[], Byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;

            var wizardVM = new DataAvailabilityNotificationWizardViewModel(excelConfiguration, _binaryRequest, _xmlRequest);

            UIElementView view = new DataAvailabilityNotificationWizardView() { DataContext = wizardVM };
            return new UIElementWrapper(wizardVM, view);
        }

        public void Close() { }

        public void Dispose()
        {
        }
    }

    public class UIElementWrapper : IUIElementWrapper, IDisposable
    {
        private DataAvailabilityNotificationWizardViewModel _wizardVM;
        public UIElementView FrameworkElement { get; set; }

        public UIElementWrapper(DataAvailabilityNotificationWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            _wizardVM = wizardVM;
            FrameworkElement = frameworkElement;
            FrameworkElement.DataContext = _wizardVM; 
            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        /// <summary>
        /// Re-raises the view model's event with the wrapper as sender, so host subscribers see the
        /// object GetUI returned rather than the view model.
        /// </summary>
        private void OnWizardStateChangedEvent(object sender, FENROBEX.AddOn.TaskUI.AddOnView.Events.WizardStateChangedEventArgs e)
        {
            if (WizardStateChangedEvent != null)
            {
                try
                {
                    WizardStateChangedEvent(this, e);
                }
                catch
                {
                    // the add-in framework may throw here repeatedly; ignore
                }
            }
        }

        public event EventHandler<FENROBEX.AddOn.TaskUI.AddOnView.Events.WizardStateChangedEventArgs> WizardStateChangedEvent;
        /// <summary>
        /// Unhooks from the view model first, so no state change reaches the host while the pages
        /// are cleared and the view loses its data context.
        /// </summary>
        public void Dispose()
        {
            _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            _wizardVM.Pages.Clear();
            FrameworkElement.DataContext = null;
        }
    }
}
