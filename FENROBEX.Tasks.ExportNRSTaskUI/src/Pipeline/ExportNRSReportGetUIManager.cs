/*
 * Serves as the add-in entry point that the host finds through the AddIn and QualificationData
 * attributes. The host calls Init with two configuration XML strings, then GetUI. GetUI builds the
 * NRS wizard view model from the supplied configuration, this class's type, version and add-in
 * code constants, and the two request delegates. It binds that view model to the shared export
 * wizard control and returns the pair in a UIElementWrapper.
 */
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Tasks.ExportNRSTaskUI.ViewModels;
using System;
using System.Windows;

namespace FENROBEX.Tasks.ExportNRSTaskUI.Pipeline
{
    [AddIn("ReportNRS", Version = "1.0.0.61")]
    [QualificationData("Isolation", "ReportNRSAppDomain")]
    [QualificationData("AddOnCode", "ReportNRS")]
    public class ExportNRSReportGetUIManager : TaskUIFactory_AddOnView, IDisposable 
    {
        #region fields

        private const string TASK_TYPE = "NRS";
        private const string TASK_VERSION = "1.0.0.61";
        private const string TASK_ADD_ON_CODE = "ReportNRS";

        private string _commonConfigurationXml;
        private string _customConfigurationXml;
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        #endregion

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            this._commonConfigurationXml = commonConfigurationXml;
            this._customConfigurationXml = customConfigurationXml;
        }

        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;

            // pqzConfiguration becomes the wizard's initial configuration, and the delegates pass
            // straight through, so the wizard makes its binary and XML requests through the host's
            // functions.
            var wizardViewModel = new ExportNRSReportWizardViewModel(pqzConfiguration, TASK_TYPE, TASK_VERSION, TASK_ADD_ON_CODE, this._binaryRequest, this._xmlRequest);
            var element = new FENROBEX.CommonUI.ExportWizard.Views.Pages.ExportCommonReportWizardControl();
            element.DataContext = wizardViewModel;

            return new UIElementWrapper(wizardViewModel, element);
        }

        /// <summary>
        /// Close and Dispose do no cleanup; unbinding the view and view model is done by
        /// UIElementWrapper.Dispose.
        /// </summary>
        public void Close()
        {
        }

        #region IDisposable
        public void Dispose()
        {
        }
        #endregion
    }
}
