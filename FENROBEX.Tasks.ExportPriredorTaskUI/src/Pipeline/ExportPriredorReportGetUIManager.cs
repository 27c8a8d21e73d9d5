/*
 * Serves as the add-in entry point that the host pipeline discovers and loads, and builds the
 * Priredor export wizard on request. Init stores the two configuration XML strings. GetUI stores
 * the host's binary and XML request delegates and builds the wizard view model from them and the
 * configuration string. It binds that view model to the wizard control and returns both in a
 * UIElementWrapper. Close and Dispose do nothing.
 */
namespace FENROBEX.Tasks.ExportPriredorTaskUI.Pipeline
{
    using AddOn.TaskUI.AddOnView;
    using FENROBEX.Tasks.ExportPriredorTaskUI.View;
    using FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel;
    using System;
    using System.AddIn;
    using System.AddIn.Pipeline;

    /// <summary>
    /// The System.AddIn pipeline finds this class through these attributes; the same add-in name is
    /// passed to the wizard view model in GetUI.
    /// </summary>
    [AddIn("ReportPriredor", Version = "1.0.0.14")]
    [QualificationData("Isolation", "ReportPriredorAppDomain")]
    [QualificationData("AddOnCode", "ReportPriredor")]
    public class ExportPriredorReportGetUIManager : TaskUIFactory_AddOnView, IDisposable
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
            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;

            var wizardVM = new ExportPriredorReportWizardViewModel(pqzConfiguration, "ReportPriredor", "1.0.0.14", "ReportPriredor", this._binaryRequest, this._xmlRequest);
            // UIElementWrapper assigns this same view model as the DataContext again in its
            // constructor.
            var uIElementView = new PriredorWizardControl() { DataContext = wizardVM };
            return new UIElementWrapper(wizardVM, uIElementView);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
