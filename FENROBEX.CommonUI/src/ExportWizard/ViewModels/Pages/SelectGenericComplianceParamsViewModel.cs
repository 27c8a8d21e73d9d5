/*
 * Compliance page: takes the first compliance code from the available map, lists its chapters as
 * selectable parameters, and writes the choices and the summary options back to the export data
 * source. In edit mode the list is rebuilt from the saved chapter map with its saved flags;
 * otherwise every chapter starts selected. IsValid accepts the page only when at least one
 * parameter is selected. The IDataErrorInfo indexer validates only "TaskName", and its validator
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class SelectGenericComplianceParamsViewModel : WizardPageBase, System.ComponentModel.IDataErrorInfo
    {
        private bool _isThereEditTaskError;
        protected ExportWizardDataSource _wizardDataSource;
        public ObservableCollection<ComplianceParameterViewModel> ComplianceParameters { get; set; }
        /// <summary>
        /// Holds the ComplianceType value after the chapter list is first filled. SetInitialInput
        /// checks it so that the non-edit list is filled only once.
        /// </summary>
        private string _selectedCompliance;
        private string _complianceCode;
        public string ComplianceType { get; set; }
        public List<string> CompliancePrmsList { get; private set; }
        private bool _createComplianceSummary;
        public bool CreateComplianceSummary
        {
            get { return _createComplianceSummary; }
            set { _createComplianceSummary = value; RaisePropertyChanged("CreateComplianceSummary"); }
        }

        private bool _createComplianceSummaryInLandscape;
        public bool CreateComplianceSummaryInLandscape
        {
            get { return _createComplianceSummaryInLandscape; }
            set { _createComplianceSummaryInLandscape = value; RaisePropertyChanged("CreateComplianceSummaryInLandscape"); }
        }

        private FilePerComponentSettingEnum _complianceSummaryFilePerComponentSetting;
        public FilePerComponentSettingEnum ComplianceSummaryFilePerComponentSetting
        {
            get { return _complianceSummaryFilePerComponentSetting; }
            set { _complianceSummaryFilePerComponentSetting = value; RaisePropertyChanged("ComplianceSummaryFilePerComponentSetting"); }
        }

        public Dictionary<string, string> ComplianceTranslationToCodeMap;

        public SelectGenericComplianceParamsViewModel(ExportWizardDataSource wizardDataSource, AvailableComplianceAndChapters availableComplianceAndChapters, bool isInEditMode)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_Compliance_SelectComplianceParameters", "Select Compliance Chapters"))
        {
            _wizardDataSource = wizardDataSource;

            ComplianceParameters = new ObservableCollection<ComplianceParameterViewModel>();
            // Only the first entry of the map is used. With an empty map, the code, ComplianceType
            // and CompliancePrmsList stay null, and no chapters are listed outside edit mode.
            if (0 < availableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap.Count)
            {
                string compliance = availableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap.First().Key;
                // ComplianceType holds the translated name, and SaveData stores the untranslated
                // code as ComplianceCode.
                _complianceCode = compliance;
                ComplianceType =
                    TranslationManager.Instance.TranslateOrSetDefault("Common_ComplianceName_" + compliance, compliance);
                CompliancePrmsList = availableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap.First().Value;
            }

            ComplianceTranslationToCodeMap = new Dictionary<string, string>();

            SetInitialInput(isInEditMode);
        }

        public override void SaveData()
        {
            // Stores the raw code rather than the translated ComplianceType shown on the page.
            _wizardDataSource.ComplianceCode = _complianceCode;

            // After the rebuild, the map holds one entry per listed parameter, keyed by ParamCode,
            // with true for selected and false for cleared. SetInitialInput reads these flags back
            // in edit mode.
            _wizardDataSource.CompliancePrmCodeToClientGenericReqMap.Clear();
            foreach (var param in ComplianceParameters)
            {
                _wizardDataSource.CompliancePrmCodeToClientGenericReqMap[param.ParamCode] = param.IsSelected;
            }

            _wizardDataSource.CreateComplianceSummary = this.CreateComplianceSummary;
            _wizardDataSource.CreateComplianceSummaryInLandscape = this.CreateComplianceSummaryInLandscape;
            _wizardDataSource.ComplianceSummaryFilePerComponent = this.ComplianceSummaryFilePerComponentSetting;
        }

        public override bool IsValid()
        {
            // Example: three parameters with one selected give 1, so the page is valid. None
            // selected gives 0, so it is not.
            int selectedParams = ComplianceParameters.Where(x => x.IsSelected == true).Count();

            if (selectedParams == 0)
            {
                return false;
            }

            return true;
        }

        protected void SetInitialInput(bool isInEditMode)
        {
            // Makes sure the map exists before the edit-mode loop reads it and before SaveData
            // clears it.
            if (_wizardDataSource.CompliancePrmCodeToClientGenericReqMap == null)
            {
                _wizardDataSource.CompliancePrmCodeToClientGenericReqMap = new Dictionary<string, bool>();
            }

            if (isInEditMode)
            {
                // In edit mode the list comes only from the saved map, so chapters in
                // CompliancePrmsList that were not saved do not appear. The list follows the map's
                // enumeration order.
                ComplianceParameters.Clear();
                foreach (var compPrm in _wizardDataSource.CompliancePrmCodeToClientGenericReqMap)
                {
                    string compPrmCode = compPrm.Key.ToString();
                    bool isSelected = compPrm.Value;
                    // The display name is looked up under a fixed key prefix plus the chapter
                    // code, and falls back to the raw code.
                    string compPrmName =
                        TranslationManager.Instance.TranslateOrSetDefault(
                            "FENROBEX.Tasks.ExportGenericTask_ExportGenericTask_" + compPrmCode, compPrmCode);
                    ComplianceParameterViewModel compPrmViewModel = new ComplianceParameterViewModel(compPrmCode, compPrmName, isSelected);
                    ComplianceParameters.Add(compPrmViewModel);
                }

                // The summary options are restored from the data source, and the early return
                // skips the defaults set at the end.
                this.CreateComplianceSummary = _wizardDataSource.CreateComplianceSummary;
                this.CreateComplianceSummaryInLandscape = _wizardDataSource.CreateComplianceSummaryInLandscape;
                this.ComplianceSummaryFilePerComponentSetting = _wizardDataSource.ComplianceSummaryFilePerComponent;

                return;
            }

            // The list is only filled when chapters are available and it has not been filled
            // before.
            if (_selectedCompliance == null &&
                    CompliancePrmsList != null && 0 < CompliancePrmsList.Count)
            {
                foreach(var compPrmCode in CompliancePrmsList)
                {
                    string compPrmName =
                        TranslationManager.Instance.TranslateOrSetDefault(
                            "FENROBEX.Tasks.ExportGenericTask_ExportGenericTask_" + compPrmCode, compPrmCode);
                    ComplianceParameterViewModel compPrmViewModel =
                        new ComplianceParameterViewModel(compPrmCode, compPrmName, true);
                    ComplianceParameters.Add(compPrmViewModel);
                }

                _selectedCompliance = ComplianceType;
            }

            // Outside edit mode the defaults are: no summary, landscape orientation, and one file
            // for all components.
            this.CreateComplianceSummary = false;
            this.CreateComplianceSummaryInLandscape = true;
            this.ComplianceSummaryFilePerComponentSetting = FilePerComponentSettingEnum.FileForAllComponents;

            return;
        }

        string System.ComponentModel.IDataErrorInfo.Error { get { return null; } }

        string System.ComponentModel.IDataErrorInfo.this[string propertyName] { get { return this.GetValidationError(propertyName); } }

        /// <summary>
        /// Returns null for any property not listed in PropertiesToValidate. "TaskName" is passed
        /// to ValidateNewTaskName.
        /// </summary>
        string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(SelectGenericComplianceParamsViewModel.PropertiesToValidate, propertyName) < 0)
                return null;

            string error = null;

            if (propertyName == "TaskName")
                error = this.ValidateNewTaskName();

            return error;
        }

        private string ValidateNewTaskName()
        {
            return null;
        }

        static readonly string[] PropertiesToValidate = { "TaskName" };
    }
}
