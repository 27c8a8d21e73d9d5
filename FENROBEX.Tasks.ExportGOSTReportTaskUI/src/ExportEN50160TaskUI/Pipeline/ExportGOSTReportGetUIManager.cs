/*
 * Add-in entry point that the host finds through the AddIn and QualificationData attributes and
 * uses to build the GOST report wizard. Init keeps the two configuration strings, and GetUI keeps
 * the two request callbacks. GetUI then builds a wizard view model from the configuration string
 * and those callbacks, binds it to a shared export wizard control, and hands both to a
 * UIElementWrapper, whose Dispose later unbinds them. Each GetUI call creates a new view model,
 * view and wrapper.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;

using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.CommonUI.ExportWizard.Views.Pages;
using FENROBEX.Tasks.ExportEN50160ReportTaskUI.Pipeline;
using FENROBEX.Tasks.ExportEN50160TaskUI.ViewModels;

namespace FENROBEX.Tasks.ExportEN50160TaskUI.Pipeline
{
    [AddIn("ReportGOST", Version = "1.0.0.49")]
    [QualificationData("Isolation", "ReportGOSTAppDomain")]
    [QualificationData("AddOnCode", "ReportGOST")]

    public class ExportGOSTReportGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {
        #region Private fields

        private string _commonConfigurationXml;
        private string _customConfigurationXml;

        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;

        #endregion

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }

        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;

            // The task type, version and add-on code passed here repeat the literals in the class
            // attributes, so any change must be made in both places.
            ExportGOSTReportWizardViewModel vm = new ExportGOSTReportWizardViewModel(pqzConfiguration,
                                                                                "GOST",
                                                                                "1.0.0.49",
                                                                                "ReportGOST",
                                                                                _binaryRequest,
                                                                                _xmlRequest);

            ExportCommonReportWizardControl view = new ExportCommonReportWizardControl();
            view.DataContext = vm;
            UIElementView frameworkElement = view;

            IUIElementWrapper wrapper = new UIElementWrapper(vm, frameworkElement);

            return wrapper;
        }
        public void Close()
        {
        }

        public void Dispose() { }
    }
}
