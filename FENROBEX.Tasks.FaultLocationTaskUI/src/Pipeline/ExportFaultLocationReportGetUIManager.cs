/*
 * Acts as the add-in entry point, which the host finds through the AddIn and QualificationData
 * attributes; it asks to run isolated in its own application domain. Init stores two configuration
 * XML strings, which this class does not read again. GetUI keeps the two request callbacks and
 * builds the wizard view model from the configuration text. It then binds that view model to a new
 * wizard control and returns both inside a UIElementWrapper. Close and Dispose do nothing.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Tasks.FaultLocationTaskUI.View;
using FENROBEX.Tasks.FaultLocationTaskUI.ViewModel;
using System;
using System.AddIn;
using System.AddIn.Pipeline;

namespace FENROBEX.Tasks.FaultLocationTaskUI.Pipeline {
    [AddIn("ReportFaultLocation", Version = "1.0.0.21")]                   
    [QualificationData("Isolation", "ReportFaultLocationAppDomain")]                                
    [QualificationData("AddOnCode", "ReportFaultLocation")]                               
    public class ExportFaultLocationReportGetUIManager : TaskUIFactory_AddOnView {

        private string _commonConfigurationXml;
        private string _customConfigurationXml;
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        public void Close() {
        }

        public void Dispose() {
        }

        // Passes the Pqz_Xml 
        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest) {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            // The add-in name and version passed here repeat the values in the AddIn attribute, so
            // a change to one must be made in both places.
            ExportFaultLocationWizardViewModel wizardVM = new ExportFaultLocationWizardViewModel(pqzConfiguration, "ReportFaultLocation", "1.0.0.21", "ReportFaultLocation", _binaryRequest, _xmlRequest);
            FaultLocationWizardControl conf = new FaultLocationWizardControl() { DataContext = wizardVM };
            return new UIElementWrapper(wizardVM, conf);
        }

        public void Init(string commonConfigurationXml, string customConfigurationXml) {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }
    }
}
