using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule;
using TelroLor;
using System.ComponentModel;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Controllers;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages
{
    /// <summary>
    /// Wizard page allowing to select measurement parameters
    /// This logic is common and is shared by both WizardWindow and WizardDialog.
    /// </summary>
    public class SelectLowParametersPageViewModelData : WizardPageBase, IDataErrorInfo
    {
        /// <summary>
        /// ViewModel filling the middle part of this page
        /// </summary>
        public SelectLowParametersViewModelExportData CurrentWorkspace { get; private set; }

        /// <summary>
        /// List of available resolution types
        /// </summary>
        public IEnumerable<ValueAndDescription> ResolutionTypes => EnumHelper.GetAllValuesAndDescriptions<ResolutionTypeData>()
            .Where(r => AttributeHelper.GetResolutionGroup((Enum)r.Value) == ResolutionTypeGroup.LowResolution);

        private const string MANDATORY_FIELD = "*";
        
        private ExportDataWizardDataSource _wizardDataSource;

        /// <summary>
        /// Each page creates its own controller instance and passes it to the workspace in Init.
        /// </summary>
        private WizardDialogController _wizardDialogController = new WizardDialogController();

        private ResolutionTypeData? _selectedResolution = null;
        /// <summary>
        /// Holds the selected resolution
        /// </summary>
        public ResolutionTypeData? SelectedResolution
        {
            get { return _selectedResolution; }
            set
            {
                _selectedResolution = value;
                // The workspace is updated only once both a value and a workspace exist. Init
                // covers the case where the resolution was set before the workspace.
                if (_selectedResolution.HasValue && CurrentWorkspace != null)
                {
                    CurrentWorkspace.UpdateResolution(_selectedResolution.Value);
                    CurrentWorkspace.BuildAvailableParameters();
                }
                // The point-count flag depends on the resolution, so it is recomputed on every
                // change, even to null.
                UpdateIfNumberOfRequestedPointsIsOK();
                RaisePropertyChanged(nameof(SelectedResolution));
            }
        }
        /// <summary>
        /// Holds the data sources for tags and measurement points
        /// </summary>
        protected SelectComponentsSelectedItemsDataSource _dataSource;

        private bool _isNumberOfRequestedPointsOK = false;
        /// <summary>
        /// Is true if the number of requsted point is lower than "MAX_NUM_OF_POINTS_ALLOWED"
        /// </summary>
        public bool IsNumberOfRequestedPointsOK
        {
            get { return _isNumberOfRequestedPointsOK; }
            set
            {
                _isNumberOfRequestedPointsOK = value;
                RaisePropertyChanged(nameof(IsNumberOfRequestedPointsOK));
            }
        }

        private readonly string _numberOfRequestedPointsOverWarning = TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_NumOfPointsTooHigh", "Number of points above 1,000,000 is not recommended. Please choose lower resolution or change running times");
        /// <summary>
        /// The string for the warning in case number of records per channel is higher than 1,000,000
        /// </summary>
        public string NumberOfRequestedPointsOverWarning => _numberOfRequestedPointsOverWarning;

        /// <summary>
        /// This is the divisor used for the three-second resolution point count.
        /// </summary>
        private const double NUM_OF_SECS_IN_150_180 = 3; // (150Hz * 10Certs) / (180Hz * 10Certs)
        /// <summary>
        /// This is the point-count threshold compared against the derived count for each
        /// resolution.
        /// </summary>
        private const double MAX_NUM_OF_POINTS_ALLOWED = 1000000;
        /// <summary>
        /// This is compared with GroupCode by ordinal, case-sensitive string equality.
        /// </summary>
        private const string FREQ_GROUP_CODE = "FREQ";

        /// <summary>
        /// Constructor for this wizard page.
        /// </summary>
        /// <param name="wizardDataSource">The <see cref="ExportDataWizardDataSource"/> object that the wizard creator instantiated. This object is used to pass data between UI stages/pages.</param>
        public SelectLowParametersPageViewModelData(ExportDataWizardDataSource wizardDataSource, bool isInEditMode) : base(TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_LowResolutionParametersForPeriodic", "Low Resolution Parameters for Periodic"))
        {
            // This marks the page as low resolution, matching the LowResolution filter in
            // ResolutionTypes.
            ParametersResolutionType = ParametersSelectionResolutionType.LowResolution;

            this._wizardDataSource = wizardDataSource;
        }

        /// <summary>
        /// Init of this part - called from SelectLowParametersPageViewModelCombined - LowResPage
        /// </summary>
        /// <param name="doWorkingInEditMode"></param>
        public void Init(bool doWorkingInEditMode)
        {
            this._dataSource = new SelectComponentsSelectedItemsDataSource(_wizardDataSource.SelectedComponents, _wizardDataSource.SelectedTags);
            SelectLowParametersViewModelExportData workspace = new SelectLowParametersViewModelExportData(false, 
                                                                                                          this._wizardDialogController, 
                                                                                                          this._wizardDataSource);
            // SelectedResolution was not set in the constructor because CurrentWorkspace was not yet defined. So do that now.
            if (SelectedResolution != _wizardDataSource.SelectedLowResolution)
            {
                SelectedResolution = _wizardDataSource.SelectedLowResolution;
            }
            // The workspace must be published before the repeated UpdateResolution below can reach
            // it.
            this.CurrentWorkspace = workspace;

            // We call this again in case SelectedResolution was set before CurrentWorkspace was defined.
            if (_selectedResolution.HasValue && CurrentWorkspace != null)
            {
                // BuildAvailableParameters is not repeated here. Parameter population instead
                // comes from the Init or InitBaseParameters call below.
                CurrentWorkspace.UpdateResolution(_selectedResolution.Value);
            }

            if (doWorkingInEditMode)
            {
                // In edit mode, previously saved low-resolution parameters are restored, and
                // bindings on SelectedParameters are refreshed.
                workspace.Init(_wizardDataSource.SelectedTreeComponents, true, _wizardDataSource.SelectedLowResParameters);

                RaisePropertyChanged("SelectedParameters");
            }
            else
            {
                // In a new task, no saved selection is passed, so the workspace starts from base
                // parameters only.
                workspace.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, true, null);
            }

            // This is run last so the check sees the final resolution and workspace state.
            UpdateIfNumberOfRequestedPointsIsOK();
        }


        /// <summary>
        /// Callback for it the user interface allows moving forward
        /// </summary>
        /// <returns></returns>
        public bool IsParamValid()
        {
            // This throws NullReferenceException if called before Init has created the workspace.
            return !CurrentWorkspace.IsSelectedParametersEmpty;
        }

        /// <summary>
        /// Called by the wizard when the wizard closes
        /// </summary>
        public override void CleanUp()
        {
            // This leaves an empty dictionary rather than null, so later readers such as
            // ChangeSyncOfSelectedParametersToISN can enumerate it without a null check.
            _wizardDataSource.SelectedLowResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();

            base.CleanUp();
        }

        /// <summary>
        /// Called by the wizard before handing control to the previous wizard page
        /// </summary>
        public override void OnMoveBack()
        {
            ChangeSyncOfSelectedParametersToISN();
        }

        /// <summary>
        /// Called by the wizard before leaving this wizard page
        /// </summary>
        public override void SaveData()
        {
            if (_wizardDataSource != null)
            {
                if (_wizardDataSource.SelectedLowResParameters == null)
                {
                    _wizardDataSource.SelectedLowResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
                }

                // The dictionary is cleared and rebuilt on every save, so parameters from earlier
                // visits never accumulate. Keys come from the workspace, so Add does not meet
                // duplicates unless the workspace returns them.
                _wizardDataSource.SelectedLowResParameters.Clear();

                // Each parameter is rewritten with resolution-based sync before it is stored, and
                // OnMoveBack resets these to ISN.
                foreach (var kvp in CurrentWorkspace.GetSelectedParametrsAndResolutions())
                {
                    HashSet<MeasurementParameterBase> parameters = new HashSet<MeasurementParameterBase>();

                    foreach (var param in kvp.Value)
                    {
                        var paramToAdd = UpdateSynchAndBase(param, kvp.Key);
                        if (paramToAdd != null)
                        {
                            parameters.Add(paramToAdd);
                        }
                    }

                    _wizardDataSource.SelectedLowResParameters.Add(kvp.Key, parameters);
                }

                // SelectedResolution must hold a value here; otherwise .Value throws
                // InvalidOperationException. IsValid guards this through
                // ValidateSelectedResolution.
                _wizardDataSource.SelectedLowResolution = SelectedResolution.Value;
            }
        }

        /// <summary>
        /// If not mid parameter and not quantity then update according to resolution
        /// </summary>
        /// <param name="paramBase"></param>
        /// <param name="resolution"></param>
        private MeasurementParameterBase UpdateSynchAndBase(MeasurementParameterBase paramBase, ResolutionTypeData resolution)
        {
            MeasurementParameterBase extraMinParam = null;

            //Low resolution - change the group of network feeder always for the scheduled task
            if (_wizardDataSource.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Source &&
                paramBase as NetworkFeederMeasurementParameter != null)
            {
                var netFeederParams = paramBase as NetworkFeederMeasurementParameter;

                // This mutates the parameter object passed in, so the change is visible wherever
                // that object is referenced.
                if (netFeederParams.Group == Group.CosfD) netFeederParams.Group = Group.CosfDs;
                if (netFeederParams.Group == Group.emaxPF) netFeederParams.Group = Group.emaxPFs;
                if (netFeederParams.Group == Group.PF) netFeederParams.Group = Group.PFs;
                if (netFeederParams.Group == Group.Q1_kvarh) netFeederParams.Group = Group.Q1s_kvarh;
                if (netFeederParams.Group == Group.DPF) netFeederParams.Group = Group.DPFs;
            }

            // Only MID and MAX parameters survive into the saved set. MID yields a MIN clone with
            // the same sync, and any other quantity returns null and is dropped by SaveData.
            switch (paramBase.Quantity)
            {
                case QuantityEnum.MID:
                    {
                        // The resolution must be one of the seven handled by
                        // ChangeSyncAccordingToQuantity; any other resolution throws
                        // NotSupportedException here and aborts SaveData.
                        ChangeSyncAccordingToQuantity(paramBase, resolution, out SyncInterval sync);
                        paramBase.SyncInterval = sync;
                        // The clone is made after SyncInterval is set, so the MIN copy carries the
                        // same sync. The original MID object itself is not returned.
                        extraMinParam = paramBase.Clone() as MeasurementParameterBase;
                        if (extraMinParam != null)
                        {
                            extraMinParam.Quantity = QuantityEnum.QMIN;
                        }
                        break;
                    }
                case QuantityEnum.QMAX:
                    {
                        ChangeSyncAccordingToQuantity(paramBase, resolution, out SyncInterval sync);
                        paramBase.SyncInterval = sync;
                        // Frequency MAX values use the original stored values as calculation base.
                        // All other groups keep theirs.
                        if (paramBase.GroupCode.Equals(FREQ_GROUP_CODE))
                        {
                            paramBase.CalcultionBase = CalculationBase.OriginalStoredValues;
                        }
                        return paramBase;
                    }
            }

            return extraMinParam;
        }

        public void ChangeSyncOfSelectedParametersToISN()
        {
            // This resets every stored parameter to ISN. Going back and forward again re-derives
            // sync from the resolution in SaveData. SelectedLowResParameters must not be null
            // here.
            foreach (var key in _wizardDataSource.SelectedLowResParameters.Keys)
            {
                foreach (var param in _wizardDataSource.SelectedLowResParameters[key])
                {
                    param.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);
                }
            }
        }

        private void ChangeSyncAccordingToQuantity(MeasurementParameterBase paramBase, ResolutionTypeData resolution, out SyncInterval sync)
        {
            switch (resolution)
            {
                case ResolutionTypeData.threeSeconds450grid150hz:
                    sync = new SyncInterval(IntervalSynchronized.ThreeSeconds450Grid150Hz);
                    break;
                case ResolutionTypeData.minute150grid150hz:
                    sync = new SyncInterval(IntervalSynchronized.Minute150Grid150Hz);
                    break;
                case ResolutionTypeData.fiveMinutesgrid150hz:
                    sync = new SyncInterval(IntervalSynchronized.FiveMinutesGrid150Hz);
                    break;
                case ResolutionTypeData.tenMinutes23172grid150hz:
                    sync = new SyncInterval(IntervalSynchronized.TenMinutes23172Grid150Hz);
                    break;
                case ResolutionTypeData.halfHour17364grid150hz:
                    sync = new SyncInterval(IntervalSynchronized.HalfHour17364Grid150Hz);
                    break;
                case ResolutionTypeData.hour15876grid150hz:
                    sync = new SyncInterval(IntervalSynchronized.Hour15876Grid150Hz);
                    break;
                case ResolutionTypeData.twoHours9360grid150hz:
                    sync = new SyncInterval(IntervalSynchronized.TwoHours9360Grid150Hz);
                    break;
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_SyncNotSupported", "Sync not supported"));
            }
        }

        public void UpdateIfNumberOfRequestedPointsIsOK()
        {
            long dataDurationPQZTicks = 1;
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.Schedule:
                    FENROBEXScheduleTrigger scheduleTrigger = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                    // A schedule trigger type without an FENROBEXScheduleTrigger instance gives no
                    // duration to measure, so the flag is cleared.
                    if (scheduleTrigger == null)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    // The default of one tick stays if the duration type matches no case, giving
                    // an almost zero duration.
                    dataDurationPQZTicks = 1;
                    switch (scheduleTrigger.DataDurationType)
                    {
                        case DataDurationLength.Minutes:
                            dataDurationPQZTicks = PQZTimeSpan.FromMinutes(scheduleTrigger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Hours:
                            dataDurationPQZTicks = PQZTimeSpan.FromHours(scheduleTrigger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Days:
                            dataDurationPQZTicks = PQZTimeSpan.FromDays(scheduleTrigger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Weeks:
                            // A week is counted as 7 days and a month as a fixed 30 days. Month
                            // lengths are not taken from the calendar.
                            dataDurationPQZTicks = PQZTimeSpan.FromDays(scheduleTrigger.DataTimeDurationAccordingToType * 7d).TicksTelroLor;
                            break;
                        case DataDurationLength.Month:
                            dataDurationPQZTicks = PQZTimeSpan.FromDays(scheduleTrigger.DataTimeDurationAccordingToType * 30d).TicksTelroLor;
                            break;
                    }
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    return;
                case TriggerType.Single:
                    // For a one-time export the duration is end minus start in PQZ ticks. If the
                    // end precedes the start, the value is negative, and so is the derived point
                    // count.
                    dataDurationPQZTicks = _wizardDataSource.DataEndTime.TicksTelroLor - _wizardDataSource.DataStartTime.TicksTelroLor;
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    return;
            }
            // Trigger types other than Schedule and Single skip the point count and always mark
            // the count as acceptable.
            IsNumberOfRequestedPointsOK = true;
        }

        private void UpdateNumOfPointsAccordingToTimes(long dataDurationPQZTicks)
        {
            // With no resolution chosen, no point count can be derived, so the flag is cleared.
            if (!SelectedResolution.HasValue)
            {
                IsNumberOfRequestedPointsOK = false;
                return;
            }
            var selectedResolution = SelectedResolution.Value;
            PQZTimeSpan pQZTimeSpan = new PQZTimeSpan(dataDurationPQZTicks);

            switch (selectedResolution)
            {
                case ResolutionTypeData.threeSeconds450grid150hz:
                    // The duration in seconds is divided by this constant to get a point count at
                    // this resolution. For example, one week is 604,800 seconds, and 604,800 / 3
                    // gives 201,600 points.
                    if (pQZTimeSpan.TotalSeconds / NUM_OF_SECS_IN_150_180 > MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    IsNumberOfRequestedPointsOK = true;
                    return;
                case ResolutionTypeData.minute150grid150hz:
                    // At this resolution the point count equals the number of minutes. For
                    // example, 30 days gives 43,200 points.
                    if (pQZTimeSpan.TotalMinutes > MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    IsNumberOfRequestedPointsOK = true;
                    return;
                case ResolutionTypeData.tenMinutes23172grid150hz:
                    // The point count is minutes divided by ten. A duration must exceed 10,000,000
                    // minutes before this branch changes the flag.
                    if (pQZTimeSpan.TotalMinutes / 10 > MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    IsNumberOfRequestedPointsOK = true;
                    return;
                case ResolutionTypeData.twoHours9360grid150hz:
                    // The point count is hours divided by two. For example, 30 days is 720 hours,
                    // giving 360 points.
                    if (pQZTimeSpan.TotalHours / 2 > MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    IsNumberOfRequestedPointsOK = true;
                    return;
                // Resolutions with no case here, such as five minutes, half hour and hour, always
                // set the flag to true whatever the duration.
                default:
                    IsNumberOfRequestedPointsOK = true;
                    return;
            }
        }

        #region Methods - Data Validation
        /// <summary>
        /// Not used
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// WPF data Binding mechanism will call this
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Validation will be applied only for the following properties: ...
        /// </summary>
        static readonly string[] ValidatedProperties =
         { 
             nameof(SelectedResolution),
         };

        /// <summary>
        /// Checks if the data is valid; if so, allows the user to continue to the next UI page
        /// </summary>
        /// <returns></returns>
        public override bool IsValid()
        {
            // Check if current page is valid
            foreach (string property in ValidatedProperties)
                if (GetValidationError(property) != null)
                    return false;

            // Page validity needs both a chosen resolution and a valid workspace. Init must have
            // run first.
            return CurrentWorkspace.IsValid;
        }

        /// <summary>
        /// Perform structure validation for data entered by user in the wizard page
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        string GetValidationError(string propertyName)
        {
            // Properties outside ValidatedProperties report no error to WPF binding.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                // Property being validated is not handled.
                return null;

            string error = null;

            if (propertyName == nameof(this.SelectedResolution))
            {
                error = this.ValidateSelectedResolution();
            }

            return error;
        }

        /// <summary>
        /// Validate if the content of the input string is valid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool IsStringMissing(string value)
        {
            // Whitespace-only strings count as missing.
            return
                String.IsNullOrEmpty(value) ||
                value.Trim() == String.Empty;
        }

        /// <summary>
        /// Checks if the Selected resolution valid
        /// </summary>
        /// <returns></returns>
        private string ValidateSelectedResolution()
        {
            if (SelectedResolution.HasValue == false)
            {
                // The asterisk marks the field as required in the binding error display.
                return MANDATORY_FIELD;
            }

            return null;
        }
        #endregion
    }
}
