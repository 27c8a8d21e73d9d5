/*
 * Builds the CSV export wizard UI that this add-in hands back to its host. Init only stores the
 * two configuration strings. GetUI keeps the binary and XML request functions, creates an
 * ExportCSVWizardViewModel from the PQZ configuration and those functions, sets it as the
 * DataContext of a new ExportCSVWizardControl, and returns the view model and control wrapped
 * together. Close and Dispose do nothing.
 */
using System.Windows.Controls;
using FENROBEX.AddOn.TaskUI.AddOnView;
using System.AddIn.Pipeline;
using FENROBEX.Tasks.ExportCSVTaskUI.ViewModels;
using System.AddIn;
using FENROBEX.Tasks.ExportCSVTaskUI.Views;
using System;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using System.Windows;

namespace FENROBEX.Tasks.ExportCSVTaskUI.Pipeline
{
    /// <summary>
    /// The System.AddIn attributes declare this type as the add-in "ExportCSV" and attach
    /// qualification pairs that the host can read when it discovers and activates add-ins.
    /// </summary>
    [AddIn("ExportCSV", Version = "1.0.0.53")]
    [QualificationData("Isolation", "ExportCSVAppDomain")]
    [QualificationData("AddOnCode", "ExportCSV")]

    public class ExportCSVGetUIManager : TaskUIFactory_AddOnView, IDisposable
    {

        #region Members
        /// <summary>
        /// Export config xml
        /// </summary>
        private string _commonConfigurationXml = null;
        /// <summary>
        /// Export Parameter config xml
        /// </summary>
        private string _customConfigurationXml = null;

        /// <summary>
        /// Function to use when making a PQZ Binary Request
        /// </summary>
        private Func<byte[], byte[]> _binaryRequest = null;
        private Func<string, string> _xmlRequest = null;

        #endregion

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _commonConfigurationXml = commonConfigurationXml;
            _customConfigurationXml = customConfigurationXml;
        }

        public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            // Each GetUI call overwrites the stored request functions, so these fields hold only
            // those of the latest caller.
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            ExportCSVWizardViewModel exportCSVWizardViewModel = new ExportCSVWizardViewModel(pqzConfiguration, _binaryRequest, _xmlRequest);
            ExportCSVWizardControl exportCSVWizardControl = new ExportCSVWizardControl()
            {
                DataContext = exportCSVWizardViewModel
            };
            return new UIElementWrapper(exportCSVWizardViewModel, exportCSVWizardControl);
        }

        public void Close()
        {
        }

        public void Dispose()
        {

        }
    }


}
