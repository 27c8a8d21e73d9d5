/*
 * Add-in factory that builds the UI for a generic report export task; its attributes let it load
 * in its own app domain under the ReportGeneric add-on code. Init keeps the two configuration XML
 * strings it is given. GetUI stores the host's binary and XML request callbacks, creates the
 * wizard view model from the PQZ configuration, binds it to the common report wizard control and
 * returns both in a UIElementWrapper.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.Views.Pages;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Tasks.ExportGenericTaskUI.ViewModels;
using FENROBEX.Tasks.ExportGenericReportTaskUI.Pipeline;

namespace FENROBEX.Tasks.ExportEN50160TaskUI.Pipeline
{
  [AddIn("ReportGeneric", Version = "1.0.0.37")]
  [QualificationData("Isolation", "ReportGenericAppDomain")]
  [QualificationData("AddOnCode", "ReportGeneric")]
  public class ExportGenericReportGetUIManager : TaskUIFactory_AddOnView, IDisposable
  {
    #region Data members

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
      _binaryRequest = binaryRequest;
      _xmlRequest = xmlRequest;

      // The type, version and add-on code literals match the values in the AddIn and
      // QualificationData attributes above.
      var vm = new ExportGenericReportWizardViewModel(pqzConfiguration, "Generic", "1.0.0.37", "ReportGeneric",
        _binaryRequest, _xmlRequest);

      var control = new ExportCommonReportWizardControl();
      control.DataContext = vm;

      return new UIElementWrapper(vm, control);
    }

    public void Close()
    {
    }

    public void Dispose()
    {
    }
  }

}
