/*
 * View model for an export wizard page where the user picks an energy resolution and the energy
 * parameters to export, and where an estimate flags whether the point count stays within a limit.
 * Init builds the parameter workspace from the shared ExportDataWizardDataSource, applies the
 * stored resolution and seeds the selections, with earlier ones only in edit mode. Changing
 * SelectedResolution pushes the value into the workspace, rebuilds its parameters and recomputes
 * the point-count flag. SaveData writes the workspace selections and the resolution back to the
 * shared data source, and CleanUp empties the stored parameter set. IDataErrorInfo validation
 * covers SelectedResolution only.
 */
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages
{
    public class SelectEnergyParametersPageViewModelData : WizardPageBase, IDataErrorInfo
    {
        private const string MANDATORY_FIELD = "*";

        private const double NUM_OF_SECS_IN_150_180 = 3;

        /// <summary>
        /// Upper bound for the estimated point count; an estimate exactly equal to it still counts
        /// as OK.
        /// </summary>
        private const double MAX_NUM_OF_POINTS_ALLOWED = 1000000.0;

        private const string FREQ_GROUP_CODE = "FREQ";
        #region Private Members

        private ExportDataWizardDataSource _wizardDataSource;

        private WizardDialogController _wizardDialogController;

        protected SelectComponentsSelectedItemsDataSource _dataSource;

        /// <summary>
        /// Translated once at construction and exposed unchanged through
        /// NumberOfRequestedPointsOverWarning.
        /// </summary>
        private readonly string _numberOfRequestedPointsOverWarning =
             TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_NumOfPointsTooHigh", "Number of points above 1,000,000 is not recommended. Please choose lower resolution or change running times");
        #endregion
        #region Ctor

        /// <summary>
        /// CurrentWorkspace stays null until Init runs, so IsParamValid, SaveData and IsValid must
        /// not be called before Init.
        /// </summary>
        public SelectEnergyParametersPageViewModelData(ExportDataWizardDataSource wizardDataSource, bool isInEditMode) :
            base(TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_EnergyParametersForPeriodic", "Energy Parameters for Periodic"))
        {
            _wizardDialogController = new WizardDialogController();

            ParametersResolutionType = ParametersSelectionResolutionType.EnergyResolution;

            _wizardDataSource = wizardDataSource;
        }
        #endregion

        #region public functions

        public void Init(bool doWorkingInEditMode)
        {
            // Rebuilt from the wizard's selected components and tags on every Init, replacing any
            // earlier instance.
            _dataSource = new SelectComponentsSelectedItemsDataSource(_wizardDataSource.SelectedComponents,
                                        _wizardDataSource.SelectedTags);

            var workspace = new SelectEnergyParametersViewModelExportData(false, _wizardDialogController,
                                                              _wizardDataSource);

            // Assigned before CurrentWorkspace is replaced, so the setter does not reach the new
            // workspace; the block below applies the resolution to it, without rebuilding
            // available parameters.
            SelectedResolution = _wizardDataSource.SelectedEnergyResolution;
            CurrentWorkspace = workspace;
            if (_selectedResolution.HasValue && CurrentWorkspace != null)
            {
                CurrentWorkspace.UpdateResolution(_selectedResolution.Value);
            }
            // In edit mode the previously saved energy parameters are passed so they start
            // selected; otherwise null is passed and nothing is preselected.
            if (doWorkingInEditMode)
            {
                workspace.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, true,
                                               _wizardDataSource.SelectedEnergyResParameters);
            }
            else
            {
                workspace.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, true, null);
            }

            // Rechecks the count now that the workspace and resolution are both in place.
            UpdateIfNumberOfRequestedPointsIsOK();
        }

        #region public Properties

        public SelectEnergyParametersViewModelExportData CurrentWorkspace { get; private set; }

        public IEnumerable<ValueAndDescription> ResolutionTypes { get { return FENROBEX.Translator.EnumHelper.GetAllValuesAndDescriptions<EnergyResolutionTypeData>(); } }

        private EnergyResolutionTypeData? _selectedResolution;
        /// <summary>
        /// Null is accepted: the workspace is then left unchanged, but the point-count check still
        /// runs and the change is still raised.
        /// </summary>
        public EnergyResolutionTypeData? SelectedResolution
        {
            get { return _selectedResolution; }
            set
            {
                _selectedResolution = value;
                if (_selectedResolution.HasValue && CurrentWorkspace != null)
                {
                    CurrentWorkspace.UpdateResolution(_selectedResolution.Value);
                    CurrentWorkspace.BuildAvailableParameters();
                }
                UpdateIfNumberOfRequestedPointsIsOK();
                RaisePropertyChanged("SelectedResolution");
            }
        }

        private bool _isNumberOfRequestedPointsOK;

        /// <summary>
        /// Recomputed and overwritten by each UpdateIfNumberOfRequestedPointsIsOK call.
        /// </summary>
        public bool IsNumberOfRequestedPointsOK
        {
            get { return _isNumberOfRequestedPointsOK; }
            set
            {
                _isNumberOfRequestedPointsOK = value;
                RaisePropertyChanged("IsNumberOfRequestedPointsOK");
            }
        }

        public string NumberOfRequestedPointsOverWarning
        {
            get { return _numberOfRequestedPointsOverWarning; }
        }

        #endregion

        /// <summary>
        /// True when the workspace reports at least one selected parameter.
        /// </summary>
        public bool IsParamValid()
        {
            return !CurrentWorkspace.IsSelectedParametersEmpty;
        }

        /// <summary>
        /// Replaces the stored parameters with a new empty set before the base cleanup, so earlier
        /// selections are dropped.
        /// </summary>
        public override void CleanUp()
        {
            _wizardDataSource.SelectedEnergyResParameters = new HashSet<MeasurementParameterBase>();
            base.CleanUp();
        }

        /// <summary>
        /// Does nothing when there is no wizard data source.
        /// </summary>
        public override void SaveData()
        {
            if (_wizardDataSource != null)
            {
                if (_wizardDataSource.SelectedEnergyResParameters == null)
                {
                    _wizardDataSource.SelectedEnergyResParameters = new HashSet<MeasurementParameterBase>();
                }
                // Clears the existing set in place, so any other holder of the same set sees the
                // new contents.
                _wizardDataSource.SelectedEnergyResParameters.Clear();
                foreach (var param in CurrentWorkspace.GetSelectedParameters())
                {
                    _wizardDataSource.SelectedEnergyResParameters.Add(param);
                }
                // Requires a selected resolution: reading Value on an empty nullable throws
                // InvalidOperationException.
                _wizardDataSource.SelectedEnergyResolution = SelectedResolution.Value;
            }
        }
        /// <summary>
        /// Turns the trigger into a data duration in PQZ ticks, then hands it to
        /// UpdateNumOfPointsAccordingToTimes, which sets the flag.
        /// </summary>
        public void UpdateIfNumberOfRequestedPointsIsOK()
        {
            // Starts at one tick, so a duration type with no case below leaves a one-tick
            // duration.
            long dataDurationPQZTicks = 1;
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.Schedule:
                    FENROBEXScheduleTrigger triggerSchedule = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                    // A Schedule trigger whose TaskTrigger is not an FENROBEXScheduleTrigger cannot
                    // give a duration, so the count is flagged as not OK and no estimate is made.
                    if (triggerSchedule == null)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    dataDurationPQZTicks = 1;
                    // Weeks are counted as 7 days and a month as a fixed 30 days; for example,
                    // Month with a value of 2 becomes 60 days.
                    switch (triggerSchedule.DataDurationType)
                    {
                        case DataDurationLength.Minutes:
                            dataDurationPQZTicks = TelroLor.PQZTimeSpan.FromMinutes(
                            triggerSchedule.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Hours:
                            dataDurationPQZTicks = TelroLor.PQZTimeSpan.FromHours(
                            triggerSchedule.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Days:
                            dataDurationPQZTicks = TelroLor.PQZTimeSpan.FromDays(
                            triggerSchedule.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Weeks:
                            dataDurationPQZTicks = TelroLor.PQZTimeSpan.FromDays(
                            triggerSchedule.DataTimeDurationAccordingToType * 7).TicksTelroLor;
                            break;
                        case DataDurationLength.Month:
                            dataDurationPQZTicks = TelroLor.PQZTimeSpan.FromDays(
                            triggerSchedule.DataTimeDurationAccordingToType * 30).TicksTelroLor;
                            break;
                    }
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    break;
                case TriggerType.Single:
                    // For a single run the duration is the end time minus the start time, in
                    // ticks.
                    dataDurationPQZTicks = _wizardDataSource.DataEndTime.TicksTelroLor - _wizardDataSource.DataStartTime.TicksTelroLor;
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    break;
                case TriggerType.None:
                case TriggerType.EventBase:
                // Triggers with no schedule or fixed span get no duration-based limit, so the flag
                // is set true.
                default:
                    IsNumberOfRequestedPointsOK = true;
                    break;
            }
        }
        /// <summary>
        /// Sets IsNumberOfRequestedPointsOK from a duration in PQZ ticks and the selected
        /// resolution; no resolution gives false.
        /// </summary>
        private void UpdateNumOfPointsAccordingToTimes(long dataDurationPQZTicks)
        {
            if (!SelectedResolution.HasValue)
            {
                IsNumberOfRequestedPointsOK = false;
                return;
            }
            EnergyResolutionTypeData currentEnergyResType = SelectedResolution.Value;
            // Wrapping the ticks lets the branches read TotalMinutes; the seconds-based cases
            // multiply it by 60 to get seconds.
            var dataDurationPQZTimeSpan = new PQZTimeSpan(dataDurationPQZTicks);
            // Each branch divides the duration by the length of one resolution step (seconds for
            // the seconds-based cases, minutes for the day case) and compares the result with
            // MAX_NUM_OF_POINTS_ALLOWED. For example, a 30-day period is 2,592,000 seconds; under
            // GR60s that gives 43,200. The flag is true only when the quotient does not exceed
            // the limit. Any resolution without its own case sets the flag false.
            switch (currentEnergyResType)
            {
                case EnergyResolutionTypeData.GR1s:
                    // For example, a 12-day span is 17,280 minutes, which is 1,036,800 one-second
                    // points, above the limit, so the flag is false.
                    if (dataDurationPQZTimeSpan.TotalMinutes * 60 <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case EnergyResolutionTypeData.GR5s:

                    // For example, 30 days is 2,592,000 seconds; divided by 5 that is 518,400
                    // points, within the limit.
                    if (dataDurationPQZTimeSpan.TotalMinutes * 60 / 5 <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case EnergyResolutionTypeData.GR10s:

                    if (dataDurationPQZTimeSpan.TotalMinutes * 60 / 10 <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case EnergyResolutionTypeData.GR15s:

                    if (dataDurationPQZTimeSpan.TotalMinutes * 60 / 15 <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case EnergyResolutionTypeData.GR30s:

                    if (dataDurationPQZTimeSpan.TotalMinutes * 60 / 30 <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case EnergyResolutionTypeData.GR60s:

                    if (dataDurationPQZTimeSpan.TotalMinutes * 60 / 60 <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;

                case EnergyResolutionTypeData.OneDay:

                    // Dividing minutes by 1,440 gives days, one point per day; a 30-day span gives
                    // 30 points.
                    if (dataDurationPQZTimeSpan.TotalMinutes / (60*24) <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                // Resolutions without their own case are treated as exceeding the limit.
                default:
                    IsNumberOfRequestedPointsOK = false;
                    break;
            }
        }
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Always null; errors are reported only per property through the indexer.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }

        /// <summary>
        /// Property-level errors for binding come from GetValidationError.
        /// </summary>
        string IDataErrorInfo.this[string propertyName] { get { return GetValidationError(propertyName); } }

        /// <summary>
        /// Fails on the first validated property with an error; otherwise the result is the
        /// workspace's own validity.
        /// </summary>
        public override bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                    return false;
            }
            return CurrentWorkspace.IsValid;
        }

        #endregion

        #region Private helpers

        string GetValidationError(string propertyName)
        {
            // Only names listed in ValidatedProperties are checked; any other name gets null.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                // Unknown propertyName so we have nothing to validate
                return null;
            }
            string error = null;
            if (propertyName == "SelectedResolution")
            {
                error = ValidateSelectedResolution();
            }
            return error;
        }

        /// <summary>
        /// True for null, empty or whitespace-only strings.
        /// </summary>
        static bool IsStringMissing(string value)
        {
            return String.IsNullOrEmpty(value) || value.Trim() == String.Empty;
        }

        /// <summary>
        /// Returns "*" as the error text when no resolution is selected, and null otherwise.
        /// </summary>
        private string ValidateSelectedResolution()
        {
            if (!SelectedResolution.HasValue)
                return "*";
            return null;
        }

        /// <summary>
        /// Shared by GetValidationError and IsValid, so a property added here is checked by both.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "SelectedResolution" };

        #endregion

    }
}
