/*
 * Drives one wizard page where the user picks a waveform resolution and the parameters exported at
 * it, for either the periodic or the events part of an export, as chosen by the
 * ResolutionPageSource given to the constructor. The constructor sets a default resolution. Init
 * builds the nested SelectWaveformParametersViewModelExportData workspace and, in edit mode,
 * restores saved choices. SaveData writes the chosen parameters and resolution back into the
 * matching slots of the shared ExportDataWizardDataSource. Every change of SelectedResolution
 * reruns a point-count check, which estimates how many samples the trigger's time span yields at
 * that resolution and flags counts above one million.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages
{
    /// <summary>
    /// it is the view model used to allow the user to select the events and periodic parameters resolution type and parameters
    /// </summary>
    public class SelectWaveformParametersPageViewModelData : WizardPageBase, IDataErrorInfo
    {
        #region Private members

        /// <summary>
        /// Returned as the validation error text when no resolution is selected, marking the field
        /// as required.
        /// </summary>
        private const string MANDATORY_FIELD = "*";

        /// <summary>
        /// Ceiling on estimated exported points; a count exactly equal to it still passes because
        /// the checks use &lt;=.
        /// </summary>
        private const double MAX_NUM_OF_POINTS_ALLOWED = 1000*1000;
        /// <summary>
        /// Each cycle is taken as 20 ms, so the estimate is duration in ms / 20 * samples per
        /// cycle.
        /// </summary>
        private const double NUM_OF_MILLIS_IN_CYCLE = 20;

        /// <summary>
        /// Samples per cycle for each of the three waveform resolutions, used as the multiplier in
        /// UpdateNumOfPointsAccordingToTimes.
        /// </summary>
        private const double NUMBER_OF_SAMPLES_IN_64 = 64;
        private const double NUMBER_OF_SAMPLES_IN_128 = 128;
        private const double NUMBER_OF_SAMPLES_IN_1024 = 1024;

        /// <summary>
        /// Shown only through NumberOfRequestedPointsOverWarning on the periodic page; the text is
        /// translated once, when the page object is built.
        /// </summary>
        private readonly string _numberOfRequestedPointsOverWarning =
            TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_NumOfPointsTooHigh",
                "Number of points above 1,000,000 is not recommended. Please choose lower resolution or change running times");

        private ExportDataWizardDataSource _wizardDataSource;
        private WizardDialogController _wizardDialogController;
        /// <summary>
        /// Nullable so validation can report a missing choice; always assigned through
        /// SelectedResolution so the setter's side effects run.
        /// </summary>
        private ResolutionTypeData? _selectedResolution;

        protected SelectComponentsSelectedItemsDataSource _dataSource;

        /// <summary>
        /// Events or Period; decides the page header, which data-source slots Init and SaveData
        /// read and write, and whether the warning text is shown.
        /// </summary>
        private ResolutionPageSource _resolutionPageSource;

        /// <summary>
        /// Result of the last point-count check; the constructor's resolution assignment runs the
        /// first check.
        /// </summary>
        private bool _isNumberOfRequestedPointsOK;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the resolutions options
        /// </summary>
        public IEnumerable<ValueAndDescription> ResolutionTypes
        {
            // Lists only ResolutionTypeData values whose resolution group is WaveformResolution.
            // If the current selection is not among them, the getter itself resets it to the first
            // listed value. That goes through the setter, so it reruns the point check and
            // notifies the view. The group must hold at least one value, since First throws on an
            // empty sequence.
            get
            {
                var getAllOptions = EnumHelper.GetAllValuesAndDescriptions<ResolutionTypeData>().Where(r => AttributeHelper.GetResolutionGroup((Enum)r.Value) == ResolutionTypeGroup.WaveformResolution); //show only waveform  options
                if (!getAllOptions.Select(x => x.Value).Contains(SelectedResolution))
                {
                    SelectedResolution = (ResolutionTypeData)(getAllOptions.First().Value);
                }
                return getAllOptions;
            }
        }

        public ResolutionTypeData? SelectedResolution
        {
            get { return _selectedResolution; }
            // Pushes the new value into the workspace when one exists; before Init assigns it,
            // nothing is pushed. It then recomputes IsNumberOfRequestedPointsOK so the flag
            // matches the current resolution, and raises the change last.
            set
            {
                _selectedResolution = value;
                if (CurrentWorkspace != null)
                {
                    CurrentWorkspace.UpdateResolution(_selectedResolution.Value);
                }
                UpdateIfNumberOfRequestedPointsIsOK();
                RaisePropertyChanged("SelectedResolution");
            }
        }
        /// <summary>
        /// The nested parameter-selection view model, assigned by Init, so IsParamsValid, SaveData
        /// and IsValid need Init to have run first.
        /// </summary>
        public SelectWaveformParametersViewModelExportData CurrentWorkspace { get; private set; }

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
            // The periodic page returns the translated warning; the events page returns an empty
            // string, so no warning shows there.
            get
            {
                if (_resolutionPageSource == ResolutionPageSource.Period)
                {
                    return _numberOfRequestedPointsOverWarning;
                }
                return "";
            }
        }

        #endregion

        #region C'tor

        public SelectWaveformParametersPageViewModelData(ExportDataWizardDataSource wizardDataSource,
            bool isInEditMode, ResolutionPageSource resolutionPageSource)
            : base(resolutionPageSource == ResolutionPageSource.Period? TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_WaveformParametersForPeriodic", "Waveform Parameters for Periodic")
                : TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_WaveformParametersForEvents", "Waveform Parameters for Events"))
        {
            _wizardDialogController = new WizardDialogController();
            // Fixed because this page offers only waveform resolutions.
            ParametersResolutionType = ExportWizard.Enums.ParametersSelectionResolutionType.WaveformResolution; //fixed value
            _resolutionPageSource = resolutionPageSource;
            // Must be assigned before the next line, because setting SelectedResolution runs
            // UpdateIfNumberOfRequestedPointsIsOK, which reads the trigger type from the data
            // source.
            _wizardDataSource = wizardDataSource;
            SelectedResolution = ResolutionTypeData.Cycle64;
        }

        public void Init(bool doWorkingInEditMode)
        {
            _dataSource = new SelectComponentsSelectedItemsDataSource(_wizardDataSource.SelectedComponents, _wizardDataSource.SelectedTags);
            var viewModel = new SelectWaveformParametersViewModelExportData(true, _wizardDialogController, _wizardDataSource,
                ExportWizard.Enums.ParametersSelectionResolutionType.WaveformResolution);

            // A new task resets to Cycle64; edit mode restores the resolution from the Events or
            // Period slot matching this page. This happens before CurrentWorkspace is set to the
            // new view model, so the setter does not pass the value to that view model through
            // UpdateResolution here.
            if (!doWorkingInEditMode)
            {
                SelectedResolution = ResolutionTypeData.Cycle64; //default in the first time
            }
            else if (_resolutionPageSource == ResolutionPageSource.Events)
            {
                SelectedResolution = _wizardDataSource.SelectedEventsWaveformResolution;
            }
            else
            {
                SelectedResolution = _wizardDataSource.SelectedPeriodWaveformResolution;
            }

            CurrentWorkspace = viewModel;

            // Edit mode seeds the workspace with the parameter set saved for this page's source; a
            // new task passes null instead.
            if (doWorkingInEditMode)
            {
                if (_resolutionPageSource == ResolutionPageSource.Events)
                {
                    viewModel.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, false,
                        _wizardDataSource.SelectedEventsWaveformResParameters);
                }
                else
                {
                    viewModel.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, false,
                         _wizardDataSource.SelectedPeriodWaveformResParameters);
                }
            }
            else
            {
                viewModel.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, false, null);
            }

            // Reruns the check now that both the resolution and the workspace are in place.
            UpdateIfNumberOfRequestedPointsIsOK();
        }

        /// <summary>
        /// Sets the calculation base of every saved periodic waveform parameter to SyncVolCYC,
        /// touching the Period set whatever this page's source is. It overwrites the
        /// resolution-based base that SaveData assigned.
        /// </summary>
        public void ChangeSyncOfSelectedParametersToBaseCYC()
        {
            foreach (var param in _wizardDataSource.SelectedPeriodWaveformResParameters)
            {
                param.CalcultionBase = CalculationBase.SyncVolCYC;
            }
        }

        /// <summary>
        /// True when the workspace reports at least one selected parameter.
        /// </summary>
        public bool IsParamsValid()
        {
            return !CurrentWorkspace.IsSelectedParametersEmpty;
        }

        #endregion

        #region Public Methods

        public override void CleanUp()
        {
            // Replaces the events high-resolution map with an empty one before the base cleanup
            // runs.
            _wizardDataSource.SelectedEventsHighResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>(); //reset data
            base.CleanUp();
        }

        public override void SaveData()
        {
            //save parameters
            List<MeasurementParameterBase> parameters = CurrentWorkspace.GetSelectedParameters();
            // Each selected parameter is stamped with the calculation base of the current
            // resolution before it is stored. An unsupported resolution throws here, before any
            // slot of the data source changes.
            foreach (MeasurementParameterBase measurementParameterBase in parameters)
            {
                measurementParameterBase.CalcultionBase = GetCalcBaseFromResolution();
            }

            // Writes into the slot pair for this page's source. The set is created if missing and
            // cleared before refilling, so it holds just the current selection, with duplicates
            // merged by HashSet equality. The resolution is stored beside it, so that Init in edit
            // mode can restore both.
            switch (_resolutionPageSource)
            {
                case ResolutionPageSource.Events:
                    if (_wizardDataSource != null)
                    {
                        if (_wizardDataSource.SelectedEventsWaveformResParameters == null)
                        {
                            _wizardDataSource.SelectedEventsWaveformResParameters =
                                new HashSet<MeasurementParameterBase>();
                        }
                        _wizardDataSource.SelectedEventsWaveformResParameters.Clear();
                        foreach (MeasurementParameterBase measurementParameterBase in parameters)
                        {
                            _wizardDataSource.SelectedEventsWaveformResParameters.Add(measurementParameterBase);
                        }
                        _wizardDataSource.SelectedEventsWaveformResolution = SelectedResolution.Value;
                    }
                    break;

                case ResolutionPageSource.Period:
                    if (_wizardDataSource != null)
                    {
                        if (_wizardDataSource.SelectedPeriodWaveformResParameters == null)
                        {
                            _wizardDataSource.SelectedPeriodWaveformResParameters =
                                new HashSet<MeasurementParameterBase>();
                        }
                        _wizardDataSource.SelectedPeriodWaveformResParameters.Clear();
                        foreach (MeasurementParameterBase measurementParameterBase in parameters)
                        {
                            _wizardDataSource.SelectedPeriodWaveformResParameters.Add(measurementParameterBase);
                        }
                        _wizardDataSource.SelectedPeriodWaveformResolution = SelectedResolution.Value;
                    }
                    break;
            }
        }

        public override void OnMoveBack()
        {
            // Going back resets the stored periodic parameters to the SyncVolCYC calculation base.
            ChangeSyncOfSelectedParametersToBaseCYC();
        }

        /// <summary>
        /// Maps Cycle64 to B64SPC, SamplePerCycle128 to B128SPC and SamplePerCycle1024 to B1024SPC;
        /// any other value throws NotSupportedException with a translated message. It reads the
        /// field directly, so a resolution must be selected.
        /// </summary>
        private CalculationBase GetCalcBaseFromResolution()
        {
            switch (_selectedResolution.Value)
            {
                case ResolutionTypeData.Cycle64:
                    return CalculationBase.B64SPC;
                case ResolutionTypeData.SamplePerCycle128:
                    return CalculationBase.B128SPC;
                case ResolutionTypeData.SamplePerCycle1024:
                    return CalculationBase.B1024SPC;
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_ResolutionTypeNotSupported", "Resolution type not supported"));
            }
        }

        /// <summary>
        /// Works out the time span the trigger covers, in PQZTimeSpan ticks, and passes it to
        /// UpdateNumOfPointsAccordingToTimes. Triggers without a fixed span (None, EventBase and
        /// any other) skip the estimate and pass.
        /// </summary>
        public void UpdateIfNumberOfRequestedPointsIsOK()
        {
            long durTicks = 1;
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.Schedule:
                    //find the schedule params dur
                    FENROBEXScheduleTrigger dur = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                    // A Schedule trigger type whose trigger object is not a
                    // FENROBEXScheduleTrigger gives no duration, so the check fails.
                    if (dur == null)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }

                    durTicks = 1;
                    // Converts DataTimeDurationAccordingToType by its unit, taking weeks as 7 days
                    // and months as a fixed 30 days; for example, 2 months becomes FromDays(60). A
                    // unit not listed leaves durTicks at 1.
                    switch (dur.DataDurationType)
                    {
                        case FENROBEX.Data.Tasks.Enums.DataDurationLength.Minutes:
                            durTicks = TelroLor.PQZTimeSpan.FromMinutes(dur.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case FENROBEX.Data.Tasks.Enums.DataDurationLength.Hours:
                            durTicks = TelroLor.PQZTimeSpan.FromHours(dur.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case FENROBEX.Data.Tasks.Enums.DataDurationLength.Days:
                            durTicks = TelroLor.PQZTimeSpan.FromDays(dur.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case FENROBEX.Data.Tasks.Enums.DataDurationLength.Weeks:
                            durTicks = TelroLor.PQZTimeSpan.FromDays(dur.DataTimeDurationAccordingToType * 7).TicksTelroLor;
                            break;
                        case FENROBEX.Data.Tasks.Enums.DataDurationLength.Month:
                            durTicks = TelroLor.PQZTimeSpan.FromDays(dur.DataTimeDurationAccordingToType * 30).TicksTelroLor;
                            break;
                    }
                    UpdateNumOfPointsAccordingToTimes(durTicks);
                    break;
                case TriggerType.Single:
                    // A single run spans from the data start time to the data end time.
                    durTicks = _wizardDataSource.DataEndTime.TicksTelroLor - _wizardDataSource.DataStartTime.TicksTelroLor;
                    UpdateNumOfPointsAccordingToTimes(durTicks);
                    break;
                case TriggerType.None:
                case TriggerType.EventBase:
                default:
                    IsNumberOfRequestedPointsOK = true;
                    break;
            }
        }

        /// <summary>
        /// Estimates points as milliseconds / 20 * samples per cycle and compares them with
        /// 1,000,000. For example, one minute is 60,000 ms, or 3,000 cycles: at Cycle64 that is
        /// 192,000 points (OK), but at SamplePerCycle1024 it is 3,072,000 (not OK). The longest
        /// spans that pass are 312,500 ms at 64, 156,250 ms at 128 and 19,531.25 ms at 1024.
        /// </summary>
        private void UpdateNumOfPointsAccordingToTimes(long dataDurationPQZTicks)
        {
            // With no resolution chosen, the check fails.
            if (!SelectedResolution.HasValue)
            {
                IsNumberOfRequestedPointsOK = false;
                return;
            }

            ResolutionTypeData selectedType = SelectedResolution.Value;
            // Wraps the raw ticks so TotalMilliseconds can be read.
            TelroLor.PQZTimeSpan dataDurationTimeFormat = new TelroLor.PQZTimeSpan(dataDurationPQZTicks);
            switch (selectedType)
            {
                case ResolutionTypeData.Cycle64:
                    if (dataDurationTimeFormat.TotalMilliseconds/NUM_OF_MILLIS_IN_CYCLE*NUMBER_OF_SAMPLES_IN_64 <=
                        MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case ResolutionTypeData.SamplePerCycle128:
                    if (dataDurationTimeFormat.TotalMilliseconds/NUM_OF_MILLIS_IN_CYCLE*NUMBER_OF_SAMPLES_IN_128 <=
                        MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case ResolutionTypeData.SamplePerCycle1024:
                    if (dataDurationTimeFormat.TotalMilliseconds/NUM_OF_MILLIS_IN_CYCLE*NUMBER_OF_SAMPLES_IN_1024 <=
                        MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                default:
                    // Any resolution outside the three waveform ones fails the check.
                    IsNumberOfRequestedPointsOK = false;
                    break;
            }
        }

        #endregion

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // No object-level error; validation is reported per property.
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            // Lets the binding show "*" beside the resolution field when it is empty.
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// The page is valid when every validated property has no error and the workspace is valid;
        /// this needs Init to have set CurrentWorkspace.
        /// </summary>
        public override bool IsValid()
        {
            foreach (string propName in ValidatedProperties)
            {
                if (GetValidationError(propName) != null)
                {
                    return false;
                }
            }
            return CurrentWorkspace.IsValid;
        }

        private string GetValidationError(string propertyName)
        {
            // Property names outside ValidatedProperties get no error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                // property name not valid
                return null;
            }

            string validationError = null;

            if (propertyName == "SelectedResolution")
            {
                validationError = ValidateSelectedResolution();
            }

            return validationError;
        }

        /// <summary>
        /// Only SelectedResolution is validated; IsValid loops over this list.
        /// </summary>
        private static readonly string[] ValidatedProperties = new[]
		{
			"SelectedResolution"
        };

        /// <summary>
        /// True for null, empty or whitespace-only text.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return String.IsNullOrEmpty(value) || value.Trim() == String.Empty;
        }

        private string ValidateSelectedResolution()
        {
            // A missing selection returns the "*" marker.
            if (!SelectedResolution.HasValue)
            {
                return MANDATORY_FIELD;
            }
            return null;
        }

        #endregion
    }
}
