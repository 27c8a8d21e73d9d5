/*
 * Fits the common export report wizard to the generic report. The constructor copies the
 * compliance code, if present, from the initial PQZ configuration into the shared wizard data
 * source. The message overrides point to the task's own messages assembly and Messages folder, and
 * no compliance parameter page is created. Two methods convert between the data source's map of
 * parameter codes to flags and a ComplianceParametersSelection, one for each direction.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Configurations;
using System.IO;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.PowerQuality;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.PQZxml;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Tasks.ExportGenericTaskUI.ViewModels
{
  public class ExportGenericReportWizardViewModel : ExportReportWizardViewModel
  {
    #region Constants

    private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
    private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;
    // ReSharper disable InconsistentNaming
    private const string TASK_ADD_ON_CODE = "ReportGeneric";
    private const string TASK_TYPE = "Generic";
    // ReSharper enable InconsistentNaming

    private const string LOCAL_ASSEMBLY_NAME = @"FENROBEX.Tasks.ExportGenericMessages.dll";
    private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = @"FENROBEX.Tasks.ExportGenericMessages.Messages.FENROBEXGenericReport.xml";
    private const string COMMON_UI_ASSEMBLY_NAME = @"FENROBEX.CommonUI.dll";
    private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = @"FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";
    private const string DEFAULT_LANGUAGE = "en-US";
    #endregion

    #region Constructor
    public ExportGenericReportWizardViewModel(string initialConf, string taskType, string taskVersion, string taskAddOnCode, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
            : base(initialConf, taskType, taskVersion, taskAddOnCode, binaryRequest, xmlRequest)
    {
      // The initial configuration is parsed again here, after the base constructor has run; if the
      // compliance code key is missing, ComplianceCode keeps the value it already had.
      var pqzConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(initialConf, null);
      var complianceCode = string.Empty;
      if (pqzConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ReportGenericComplianceCode,
        out complianceCode))
      {
        _wizardDataSource.ComplianceCode = complianceCode;
      }
    }

    protected override string LocalDefaultLanguageAssemblyPath
    {
      // Resolved against the folder returned by GetAsseblyFolder, so the messages DLL must sit in
      // that folder.
      get { return Path.Combine(GetAsseblyFolder(), LOCAL_ASSEMBLY_NAME); }
    }

    protected override string LocalDefaultLanguageResourcePath
    {
      get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH; }
    }

    protected override string TaskMessagesDirectoryPath
    {
      get { return Path.Combine(GetAsseblyFolder(), @"Messages"); }
    }

    protected override SelectComplianceParamsViewModel CreateSelectComplianceParametersPage(
      ExportWizardDataSource wizardDataSource, bool isWizardRunningInEditMode)
    {
      // Returns null for any arguments, so this wizard builds no compliance parameter page of its
      // own.
      return null;
    }

    protected override bool IsGenericReport()
    {
      return true;
    }

    protected override ComplianceParametersSelection CreatePrmSelectionMap()
    {
      // Copies the compliance code and every map entry into a new selection, e.g. a map {A: true,
      // B: false} gives a selection with those same two entries; a null map makes the foreach
      // throw.
      var complianceParametersSelection = new ComplianceParametersSelection();
      complianceParametersSelection.ComplianceType = _wizardDataSource.ComplianceCode;


      foreach (var prmSelection in _wizardDataSource.CompliancePrmCodeToClientGenericReqMap)
      {
        complianceParametersSelection.ComplianceParamSelectionMap.Add(prmSelection.Key, prmSelection.Value);
      }

      return complianceParametersSelection;
    }

    protected override void LoadPrmSelectionToDataSource(ComplianceParametersSelection complianceParametersSelection)
    {
      if (_wizardDataSource.CompliancePrmCodeToClientGenericReqMap == null)
      {
        // Created on first load so the merge below has a target.
        _wizardDataSource.CompliancePrmCodeToClientGenericReqMap = new Dictionary<string, bool>();
      }
      
      _wizardDataSource.ComplianceCode = complianceParametersSelection.ComplianceType;

      // A code that is already in the map takes the loaded value.
      foreach (var prm in complianceParametersSelection.ComplianceParamSelectionMap)
      {
        // Codes in the map but absent from the loaded selection keep their values, e.g. {A: true,
        // B: true} after loading {A: false} becomes {A: false, B: true}.
        _wizardDataSource.CompliancePrmCodeToClientGenericReqMap[prm.Key] = prm.Value;
      }
    }
    #endregion
  }
}
