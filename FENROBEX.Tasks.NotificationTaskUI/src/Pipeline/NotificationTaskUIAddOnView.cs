/*
 * Exposes a notification wizard as an add-in UI. The host calls Init with configuration XML, then
 * GetUI, which builds a NotificationWizardViewModel from the Excel configuration and two request
 * callbacks, binds it to a NotificationWizardView and returns both inside a UIElementWrapper. The
 * wrapper forwards the view model's wizard state changes to its own subscribers. On Dispose, it
 * detaches that relay, clears the pages and unbinds the view.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.NotificationTaskUI.View;
using FENROBEX.Tasks.NotificationTaskUI.ViewModels;
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Windows;

namespace FENROBEX.Tasks.NotificationTaskUI.Pipeline
{
    /// <summary>
    /// The AddIn attribute registers the class with the System.AddIn pipeline under this name and
    /// version, and the qualification pairs are metadata the host can read from the add-in token.
    /// </summary>
    [AddIn("Notification", Version = "1.0.0.23")]
    [QualificationData("Isolation", "NotificationAppDomain")]
    [QualificationData("AddOnCode", "Notification")]
    public class ExportExcelGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {
        private string _commonConfigurationXml;
        private string _customConfigurationXml;
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            this._commonConfigurationXml = commonConfigurationXml;
            this._customConfigurationXml = customConfigurationXml;
        }

        public IUIElementWrapper GetUI(string excelConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            var wizardVM = new NotificationWizardViewModel(excelConfiguration, _binaryRequest, _xmlRequest);
            var wizard = new NotificationWizardView();
            wizard.DataContext = wizardVM;

            // The wrapper constructor sets the view's DataContext again to the same view model, so
            // the binding is repeated, not changed.
            var wrapper = new UIElementWrapper(wizardVM, wizard);
            return wrapper;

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
        public UIElementView FrameworkElement
        {
            get; set;
        }

        public UIElementWrapper(NotificationWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            _wizardVM = wizardVM;
            this.FrameworkElement = frameworkElement;
            this.FrameworkElement.DataContext = _wizardVM;

            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
        }

        /// <summary>
        /// Re-raises the event with the wrapper as sender and swallows any subscriber exception, so
        /// it cannot escape back into the view model's raise.
        /// </summary>
        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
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
        /// Unsubscribing first drops the view model's reference to this wrapper. Pages are then
        /// cleared and the view unbound.
        /// </summary>
        public void Dispose()
        {
            _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            _wizardVM.Pages.Clear();
            FrameworkElement.DataContext = null;
        }

        private NotificationWizardViewModel _wizardVM;

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
    }


}
