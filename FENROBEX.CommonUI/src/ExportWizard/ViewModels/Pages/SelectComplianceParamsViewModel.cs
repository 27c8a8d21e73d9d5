/*
 * Holds the compliance-summary export options for one export-wizard page and exchanges them with
 * the shared ExportWizardDataSource. The constructor stores the data source and then calls
 * SetInitialInput, which either applies defaults for a new task or copies the previously saved
 * values in edit mode. SaveData writes the three summary settings back to the data source. Each
 * summary setter raises a property-changed notification so bound views refresh. Page validity
 * depends on six chapter flags, and IDataErrorInfo lookups are routed through GetValidationError.
 */
using FENROBEX.CommonUI.ViewModels.Tags;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages;
using FENROBEX.Data;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Tasks;
using FENROBEX.Translator;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class SelectComplianceParamsViewModel : WizardPageBase, IDataErrorInfo
    {
        /// <summary>
        /// Shared wizard state: SetInitialInput reads it in edit mode and SaveData writes to it, so
        /// it must be assigned before either runs.
        /// </summary>
        protected ExportWizardDataSource _wizardDataSource;

        public ObservableCollection<ComplianceParameterViewModel> ComplianceParameters { get; set; }

        public bool PowerFreq { get; set; }

        public bool SupplyVoltVariation { get; set; }

        public bool FlickerSeverity { get; set; }

        public bool SupplyVoltUnbalance { get; set; }

        public bool HarmonicVoltage { get; set; }

        public bool THD { get; set; }

        private bool _isThereEditTaskError;

        #region Compliance Summary Properties

        private bool _createComplianceSummary;
        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly, or bound
        /// controls will not refresh.
        /// </summary>
        public bool CreateComplianceSummary
        {
            get
            {
                return _createComplianceSummary;
            }
            set
            {
                _createComplianceSummary = value;
                RaisePropertyChanged("CreateComplianceSummary");
            }
        }

        private bool _createComplianceSummaryInLandscape;
        public bool CreateComplianceSummaryInLandscape
        {
            get
            {
                return _createComplianceSummaryInLandscape;
            }
            set
            {
                _createComplianceSummaryInLandscape = value;
                RaisePropertyChanged("CreateComplianceSummaryInLandscape");
            }
        }

        private FilePerComponentSettingEnum _complianceSummaryFilePerComponentSetting;
        public FilePerComponentSettingEnum ComplianceSummaryFilePerComponentSetting
        {
            get
            {
                return _complianceSummaryFilePerComponentSetting;
            }
            set
            {
                _complianceSummaryFilePerComponentSetting = value;
                RaisePropertyChanged("ComplianceSummaryFilePerComponentSetting");
            }
        }
        #endregion

        /// <summary>
        /// The data source is assigned before SetInitialInput because edit mode reads from it;
        /// since SetInitialInput is virtual and called here, a derived override runs before the
        /// derived constructor body.
        /// </summary>
        public SelectComplianceParamsViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_Compliance_SelectComplianceParameters", "Select Compliance Chapters"))
        {
            _wizardDataSource = wizardDataSource;

            this.ComplianceParameters = new ObservableCollection<ComplianceParameterViewModel>();

            SetInitialInput(isInEditMode);
        }

        /// <summary>
        /// The page is valid when at least one of the six chapter flags is set; for example, only
        /// THD true gives true, and all six false gives false.
        /// </summary>
        public override bool IsValid()
        {
            if (!PowerFreq && !SupplyVoltVariation && !FlickerSeverity && !SupplyVoltUnbalance && !HarmonicVoltage && !THD)
                return false;

            return true;
        }

        /// <summary>
        /// Only the three summary settings are written back; the chapter flags and
        /// ComplianceParameters are not copied to the data source here.
        /// </summary>
        public override void SaveData()
        {
            _wizardDataSource.CreateComplianceSummary = CreateComplianceSummary;
            _wizardDataSource.ComplianceSummaryFilePerComponent = ComplianceSummaryFilePerComponentSetting;
            _wizardDataSource.CreateComplianceSummaryInLandscape = CreateComplianceSummaryInLandscape;
        }


        #region Validation

        private static readonly String[] PropertiesToValidate = new String[] { "TaskName" };

        string IDataErrorInfo.Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Binding asks for an error per property name; a null result means the property shows no
        /// error.
        /// </summary>
        string IDataErrorInfo.this[String propertyName]
        {
            get
            {
                return this.GetValidationError(propertyName);
            }
        }
        #endregion Validation

        #region Private Methods
        /// <summary>
        /// Names not listed in PropertiesToValidate return null immediately, so "TaskName" is the
        /// only name that reaches ValidateNewTaskName.
        /// </summary>
        private String GetValidationError(String propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;

            String error = null;

            if (propertyName == "TaskName")
            {
                error = ValidateNewTaskName();
            }

            return error;
        }

        private String ValidateNewTaskName()
        {
            return null;
        }

        #endregion Private Methods

        /// <summary>
        /// A new task starts with the summary off, landscape on and one file per component; edit
        /// mode restores the values last saved by SaveData.
        /// </summary>
        protected virtual void SetInitialInput(bool isInEditMode)
        {
            if (!isInEditMode)
            {
                // default values
                CreateComplianceSummaryInLandscape = true;
                CreateComplianceSummary = false;
                ComplianceSummaryFilePerComponentSetting = FilePerComponentSettingEnum.FilePerComponent;
            }
            else
            {
                // copy user input
                CreateComplianceSummary = _wizardDataSource.CreateComplianceSummary;
                ComplianceSummaryFilePerComponentSetting = _wizardDataSource.ComplianceSummaryFilePerComponent;
                CreateComplianceSummaryInLandscape = _wizardDataSource.CreateComplianceSummaryInLandscape;
            }
        }
    }
}
