using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Tasks.ExportIEEE519TaskUI.ViewModels;
using System;

namespace FENROBEX.Tasks.ExportIEEE519ReportTaskUI.Pipeline
{
    /// <summary>
    /// The IEEE 519 report wizard's add-in (missing from the sources; written like FENROBEX.Tasks.ExportNRSTaskUI's
    /// ExportNRSReportGetUIManager). The add-in name and version are the server-side ReportIEEE519 task's, as
    /// TaskService looks the wizard up by them.
    /// </summary>
    [AddIn("ReportIEEE519", Version = "1.0.0.21")]
    [QualificationData("Isolation", "ReportIEEE519AppDomain")]
    [QualificationData("AddOnCode", "ReportIEEE519")]
    public class ExportIEEE519ReportGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {
        private const string TASK_TYPE = "IEEE519";
        private const string TASK_VERSION = "1.0.0.21";
        private const string TASK_ADD_ON_CODE = "ReportIEEE519";

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
        }

        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            var wizardViewModel = new ExportIEEE519ReportWizardViewModel(pqzConfiguration, TASK_TYPE, TASK_VERSION, TASK_ADD_ON_CODE, binaryRequest, xmlRequest);
            var element = new FENROBEX.CommonUI.ExportWizard.Views.Pages.ExportCommonReportWizardControl();
            element.DataContext = wizardViewModel;

            return new UIElementWrapper(wizardViewModel, element);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
