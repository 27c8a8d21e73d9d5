/*
 * Entry point of the add-in, which the System.AddIn host finds through the AddIn and
 * QualificationData attributes and asks for the export wizard UI. Init stores two configuration
 * strings. GetUI keeps the two request delegates, builds the view model from the configuration
 * string, pairs it with a new view and returns both inside a UIElementWrapper. The wrapper relays
 * the view model's wizard-state events to its own subscribers. On Dispose it unhooks from the view
 * model, empties the page list and detaches the view from its DataContext.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.ExportExcelTaskUI.View;
using FENROBEX.Tasks.NotificationTaskUI.ViewModels;
using System;
using System.AddIn;
using System.AddIn.Pipeline;


namespace FENROBEX.Tasks.NotificationTaskUI.Pipeline
{
    [AddIn("ExportExcel", Version = "1.0.0.72")]
    [QualificationData("Isolation", "ExportExcelAppDomain")]
    [QualificationData("AddOnCode", "ExportExcel")]

    public class ExportExcelGetUIManager : TaskUIFactory_AddOnView, IDisposable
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
        public IUIElementWrapper GetUI(string excelConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            ExportExcelWizardViewModel wizard = new ExportExcelWizardViewModel(excelConfiguration, _binaryRequest, _xmlRequest);
            ExportExcelWizardView wizardView = new ExportExcelWizardView();
            // The UIElementWrapper constructor sets the same DataContext again, so the view ends
            // up bound to this view model either way.
            wizardView.DataContext = wizard;
            return new UIElementWrapper(wizard, wizardView);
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
        public UIElementView FrameworkElement { get; set; }

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;


        ExportExcelWizardViewModel _wizardVM;

        public UIElementWrapper( ExportExcelWizardViewModel wizardVM, UIElementView frameworkElement)
        {
            _wizardVM = wizardVM;
            this.FrameworkElement = frameworkElement;
            this.FrameworkElement.DataContext = this._wizardVM;

            _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;

        }

        /// <summary>
        /// Exceptions from host-side handlers are caught here, so they never propagate back into
        /// the view model's close path.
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
        /// Unsubscribes first, so no further state event is forwarded. It then empties the view
        /// model's pages and breaks the view's binding to it.
        /// </summary>
        public void Dispose()
        {
            _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
            _wizardVM.Pages.Clear();
            this.FrameworkElement.DataContext = null;
        }
    }
}
