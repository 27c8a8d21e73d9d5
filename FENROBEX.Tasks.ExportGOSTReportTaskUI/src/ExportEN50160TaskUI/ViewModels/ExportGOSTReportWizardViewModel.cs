/*
 * Adapts the shared export report wizard to the GOST compliance report. It points the base class
 * at this task's message assembly, its resource name and its Messages folder, and it supplies the
 * GOST parameter-selection page. It also converts the chapter choices between the data source's
 * enum-keyed map and a string-keyed ComplianceParametersSelection. CreatePrmSelectionMap and
 * LoadPrmSelectionToDataSource cover the same seven chapters and key them by enum member name, so
 * LoadPrmSelectionToDataSource reads back what CreatePrmSelectionMap produced. The base class
 * decides when each override runs.
 */
using System;
using System.Collections.Generic;
using System.IO;

using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.Tasks.ExportEN50160TaskUI.ViewModels
{
    public class ExportGOSTReportWizardViewModel : ExportReportWizardViewModel
    {
        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;

        #region Constants

        private const string TASK_ADD_ON_CODE = "ReportGOST";
        private const string TASK_TYPE = "GOST";

        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportGOSTMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportGOSTMessages.Messages.PQSGOST.xml";

        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";

        private const string DEFAULT_LANGUAGE = "en-US";

        #endregion

        public ExportGOSTReportWizardViewModel(string initialConf, string taskType,
                                            string taskVersion, string taskAddOnCode,
                                            Func<byte[], byte[]> binaryRequest,
                                            Func<string, string> xmlRequest)
            : base(initialConf, taskType, taskVersion, taskAddOnCode, binaryRequest, xmlRequest)
        {
        }

        #region properties

        /// <summary>
        /// Full path of the message assembly, built from the folder that the base class's
        /// GetAsseblyFolder returns.
        /// </summary>
        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                return Path.Combine(GetAsseblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        /// <summary>
        /// Resource name that goes with LocalDefaultLanguageAssemblyPath; it is returned as is and
        /// not combined with any folder.
        /// </summary>
        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        /// <summary>
        /// The Messages subfolder inside the same folder as LocalDefaultLanguageAssemblyPath.
        /// </summary>
        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                return Path.Combine(GetAsseblyFolder(), "Messages");
            }
        }

        #endregion

        #region PRM SELECTION methods

        /// <summary>
        /// Factory hook for the parameter page: returning the GOST subclass gives the wizard a page
        /// with the seven GOST chapters.
        /// </summary>
        protected override SelectComplianceParamsViewModel CreateSelectComplianceParametersPage(ExportWizardDataSource wizardDataSource,
                                                                                                bool isWizardRunningInEditMode)
        {
            return new SelectGOSTParamsViewModel(wizardDataSource, isWizardRunningInEditMode);
        }

        /// <summary>
        /// Every chapter is read with the indexer, so all seven keys must already be in
        /// CompliancePrmToClientReqMap, as LoadPrmSelectionToDataSource and
        /// SelectGOSTParamsViewModel.SaveData leave them. If a key is missing, the read throws
        /// KeyNotFoundException.
        /// </summary>
        protected override ComplianceParametersSelection CreatePrmSelectionMap()
        {
            ComplianceParametersSelection complianceParametersSelection = new ComplianceParametersSelection();

            // ComplianceType always gets the fixed GOST tag, whatever taskType was passed to the
            // constructor; the caller shown passes the same string.
            complianceParametersSelection.ComplianceType = TASK_TYPE;
            // Keys are enum member names: ComplianceChapterEnum.prmFlicker becomes "prmFlicker",
            // which is the exact string LoadPrmSelectionToDataSource looks up. The order of the
            // Add calls does not matter because lookups go by name.
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prm15min.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm15min]);
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prm150to180.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm150to180]);
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prmTransients.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmTransients]);
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prmFlicker.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFlicker]);
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prmFreqDev.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFreqDev]);
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prmVoltageHarmonics.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmVoltageHarmonics]);
            complianceParametersSelection.ComplianceParamSelectionMap.Add(ComplianceChapterEnum.prmInterHarmonics.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmInterHarmonics]);
            return complianceParametersSelection;
        }

        /// <summary>
        /// Rebuilds the enum-keyed map from a stored selection. Each chapter is first set to true
        /// and then overwritten only if the stored map holds its name. Example: a stored map with
        /// prmFlicker=false and no prmFreqDev entry gives prmFlicker false, prmFreqDev true and the
        /// other five true. Stored entries under any other names are ignored.
        /// </summary>
        protected override void LoadPrmSelectionToDataSource(ComplianceParametersSelection complianceParametersSelection)
        {
            // A data source without a map gets an empty one, so the indexer writes below can add
            // the seven keys.
            if (_wizardDataSource.CompliancePrmToClientReqMap == null)
            {
                _wizardDataSource.CompliancePrmToClientReqMap = new Dictionary<ComplianceChapterEnum, bool>();
            }

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm15min] = true; // default value
            bool isSelected;
            bool isFound;
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prm15min.ToString(), out isSelected);
            // isSelected is used only when TryGetValue found the key; otherwise the true default
            // set on the line before stays.
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm15min] = isSelected;

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm150to180] = true; // default value
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prm150to180.ToString(), out isSelected);
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prm150to180] = isSelected;

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmTransients] = true; // default value
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prmTransients.ToString(), out isSelected);
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmTransients] = isSelected;

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFlicker] = true; // default value
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prmFlicker.ToString(), out isSelected);
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFlicker] = isSelected;

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFreqDev] = true; // default value
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prmFreqDev.ToString(), out isSelected);
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmFreqDev] = isSelected;

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmVoltageHarmonics] = true; // default value
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prmVoltageHarmonics.ToString(), out isSelected);
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmVoltageHarmonics] = isSelected;

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmInterHarmonics] = true; // default value
            isFound = complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.prmInterHarmonics.ToString(), out isSelected);
            if (isFound == true) _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.prmInterHarmonics] = isSelected;

        }
        #endregion
    }
}
