/*
 * Configures the IEEE 519 report export wizard on top of the generic export report wizard. It
 * gives the locations of the task's message resources, stops the wizard from finishing while it is
 * in a blocking state, and supplies the IEEE 519 parameter page. The constructor reads the stored
 * task configuration and copies its compliance code into the shared wizard data source. The
 * chapter selection is held in that data source as a map keyed by chapter enum.
 * CreatePrmSelectionMap writes it out keyed by enum name, and LoadPrmSelectionToDataSource reads
 * such a selection back and fills in every chapter, which gives the writer all the keys it reads.
 */
using System.Collections.Generic;
using System.IO;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.ViewModels.CommonReports;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.ExportIEEE519TaskUI.ViewModels
{
    /// <summary>
    /// Wizard for the IEEE 519 report task; it supplies the IEEE 519 parameter page and converts
    /// the chapter selection to and from the stored task configuration.
    /// </summary>
    public class ExportIEEE519ReportWizardViewModel : ExportReportWizardViewModel
    {
        private const int INDEX_OF_TASK_TAKSNAME_PAGE = 0;
        private const int INDEX_OF_TASK_TRIGGER_PAGE = 1;
        private const string TASK_ADD_ON_CODE = "ReportGeneric";
        /// <summary>
        /// Stored as the ComplianceType of every selection that CreatePrmSelectionMap builds.
        /// </summary>
        private const string TASK_TYPE = "IEEE519";
        /// <summary>
        /// Joined to the folder from GetAsseblyFolder to form LocalDefaultLanguageAssemblyPath.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportIEEE519Messages.dll";
        /// <summary>
        /// Returned as is by LocalDefaultLanguageResourcePath; unlike the assembly name, it is not
        /// combined with any folder.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.Tasks.ExportIEEE519Messages.Messages.PQSIEEE519.xml";
        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";
        private const string DEFAULT_LANGUAGE = "en-US";

        protected override string LocalDefaultLanguageAssemblyPath
        {
            get
            {
                // Path.Combine adds the separator between the folder and the assembly file name;
                // the path is only built here and is not checked for existence.
                return Path.Combine(GetAsseblyFolder(), LOCAL_ASSEMBLY_NAME);
            }
        }

        protected override string LocalDefaultLanguageResourcePath
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH;
            }
        }

        protected override string TaskMessagesDirectoryPath
        {
            get
            {
                // A Messages subfolder under the same folder used for the message assembly path;
                // it is not checked for existence here either.
                var directory = Path.Combine(GetAsseblyFolder(), "Messages");
                return directory;
            }
        }

        /// <summary>
        /// The blocking states below never count as the last page, whatever the page index, so the
        /// wizard cannot finish from them.
        /// </summary>
        public override bool IsOnLastPage
        {
            get
            {
                // The state comes from the base class and is read once, so the switch tests a
                // single value.
                ExportReportWizardState exportReportWizardState = _wizardState;
                switch (exportReportWizardState)
                {
                    case ExportReportWizardState.NotDetected:
                    case ExportReportWizardState.PDFAdobeAcrobatNotDetected:
                    case ExportReportWizardState.ReportSessionLocked:
                    case ExportReportWizardState.Disposed:
                        return false;
                }
                // With no pages this falls through to true; otherwise only the final index counts
                // as last.
                if (Pages.Count > 0 && CurrentPageIndex != Pages.Count - 1)
                {
                    // Any page before the final one is not last; for example, index 1 of 3 pages
                    // returns false here.
                    return false;
                }
                // Reached either at index Pages.Count - 1, for example index 2 of 3 pages, or when
                // Pages is empty, whatever CurrentPageIndex holds.
                return true;
            }
        }

        /// <summary>
        /// All six arguments go unchanged to the base constructor, and by the rules of the language
        /// it runs before the compliance-code lookup below.
        /// </summary>
        public ExportIEEE519ReportWizardViewModel(string initialConf, string taskType, string taskVersion, string taskAddOnCode, System.Func<byte[], byte[]> binaryRequest, System.Func<string, string> xmlRequest)
              : base(initialConf, taskType, taskVersion, taskAddOnCode, binaryRequest, xmlRequest)
        {
            // The compliance code is copied into the data source only when the stored
            // configuration contains one; otherwise the data source keeps its existing value.
            ConfigurationParameterAndValueContainer conf = PQZxmlReader.ReadConfigurationAndValueContainer(initialConf, null);
            string complianceCode = string.Empty;
            // Looks up the compliance code under the standard task configuration key as a string;
            // the out value is used only when the lookup succeeds.
            if (conf.TryGetConfigurationValue<string>(StandardConfigurationEnum.PQNETzTaskConfigurationComplianceCode, out complianceCode))
            {
                _wizardDataSource.ComplianceCode = complianceCode;
            }
        }

        /// <summary>
        /// Override that returns the IEEE 519 parameter page in place of a generic one; the data
        /// source and the edit-mode flag are passed through unchanged.
        /// </summary>
        protected override SelectComplianceParamsViewModel CreateSelectComplianceParametersPage(ExportWizardDataSource wizardDataSource, bool isWizardRunningInEditMode)
        {
            return new SelectIEEE519ParamsViewModel(wizardDataSource, isWizardRunningInEditMode);
        }

        /// <summary>
        /// Each chapter is keyed by its enum name, the same keys that LoadPrmSelectionToDataSource
        /// reads back. The indexer throws KeyNotFoundException if any of the ten chapters is
        /// missing from the map, so the map must hold all of them before this runs.
        /// </summary>
        protected override ComplianceParametersSelection CreatePrmSelectionMap()
        {
            // The nested collection initializer calls Add on the existing
            // ComplianceParamSelectionMap, so that property must already be non-null. Each key is
            // the exact enum spelling, for example RecondctedServiceCurrents. If an enum member is
            // renamed, its stored key changes, and on load the old key would be missed and the
            // chapter would fall back to true.
            return new ComplianceParametersSelection
            {
                ComplianceType = TASK_TYPE,
                ComplianceParamSelectionMap =
                {
                    {ComplianceChapterEnum.General.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General]},
                    {ComplianceChapterEnum.RecondctedServiceCurrents.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceCurrents]},
                    {ComplianceChapterEnum.RecondctedServiceVoltage.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceVoltage]},
                    {ComplianceChapterEnum.ShortCircuitRatio.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.ShortCircuitRatio]},
                    {ComplianceChapterEnum.CurrentDisortion.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CurrentDisortion]},
                    {ComplianceChapterEnum.VoltageDisortion.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.VoltageDisortion]},
                    {ComplianceChapterEnum.Consummery.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Consummery]},
                    {ComplianceChapterEnum.TableList.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.TableList]},
                    {ComplianceChapterEnum.Ieee519AppandixAChapter.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppandixAChapter]},
                    {ComplianceChapterEnum.Ieee519AppendixCChapter.ToString(), _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppendixCChapter]}
                }
            };
        }

        /// <summary>
        /// Rebuilds the map of all ten chapters from a stored selection. Each chapter first
        /// defaults to true and is overwritten only if its key is present. For example, a stored
        /// map holding just General=false gives General excluded and the other nine included.
        /// </summary>
        protected override void LoadPrmSelectionToDataSource(ComplianceParametersSelection complianceParametersSelection)
        {
            // The indexer writes below need an existing dictionary.
            if (_wizardDataSource.CompliancePrmToClientReqMap == null)
            {
                // A new empty map is created only when none exists; an existing map keeps any
                // other keys it already holds.
                _wizardDataSource.CompliancePrmToClientReqMap = new Dictionary<ComplianceChapterEnum, bool>();
            }

            // initial value definitions
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] = true; ;
            // Serves as the out target for all ten lookups; its value after a failed lookup is
            // never used.
            bool isSelected;
            // A missing key keeps the true just assigned; a key that is present replaces it with
            // its stored value, whether true or false.
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.General.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.General] = isSelected;
            }

            // The same default-then-override step as for General: true unless the stored selection
            // has this chapter's key.
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceCurrents] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.RecondctedServiceCurrents.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceCurrents] = isSelected;
            }

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceVoltage] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.RecondctedServiceVoltage.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.RecondctedServiceVoltage] = isSelected;
            }

            // ShortCircuitRatio follows the same pattern; a stored false here excludes only this
            // chapter and leaves the others unchanged.
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.ShortCircuitRatio] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.ShortCircuitRatio.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.ShortCircuitRatio] = isSelected;
            }

            // CurrentDisortion and the VoltageDisortion chapter after it are matched by these
            // exact enum spellings, the same ones CreatePrmSelectionMap writes.
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CurrentDisortion] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.CurrentDisortion.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.CurrentDisortion] = isSelected;
            }

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.VoltageDisortion] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.VoltageDisortion.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.VoltageDisortion] = isSelected;
            }


            // Consummery is handled the same way, keyed by its enum name as spelled.
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Consummery] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.Consummery.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Consummery] = isSelected;
            }

            // TableList defaults to true like every other chapter, so an empty stored selection
            // turns on all ten chapters.
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.TableList] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.TableList.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.TableList] = isSelected;
            }

            // The appendix keys are the enum names exactly as spelled, Ieee519AppandixAChapter
            // and, below, Ieee519AppendixCChapter, so stored keys must match these spellings.
            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppandixAChapter] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.Ieee519AppandixAChapter.ToString(), out isSelected))
            {
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppandixAChapter] = isSelected;
            }

            _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppendixCChapter] = true;
            if (complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(ComplianceChapterEnum.Ieee519AppendixCChapter.ToString(), out isSelected))
            {
                // After this last step all ten chapters are present in the map, so
                // CreatePrmSelectionMap can read each of them by indexer without a missing key.
                _wizardDataSource.CompliancePrmToClientReqMap[ComplianceChapterEnum.Ieee519AppendixCChapter] = isSelected;
            }
        }
    }
}
