/*
 * Lets the user pick a high-resolution type and its parameters for either the periodic or the
 * event part of a data export, then writes that choice back into the shared
 * ExportDataWizardDataSource. The constructor only stores the data source and the page kind, and
 * Init must run next to build CurrentWorkspace, restore the saved resolution and load parameters;
 * SaveData, IsValid and IsParamsValid all read CurrentWorkspace. Each change of SelectedResolution
 * is pushed to the workspace and re-runs the point-count check against the trigger's duration.
 * SaveData sets each parameter's sync interval from its resolution, and OnMoveBack resets the
 * stored parameters to ISN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using PZT = TelroLor;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages
{
    public class SelectHighParametersPageViewModelData : WizardPageBase,  IDataErrorInfo
    {
        private const string MANDATORY_FIELD = "*";
        /// <summary>
        /// Upper limit for the estimated point count; UpdateNumOfPointsAccordingToTimes compares
        /// the duration in milliseconds divided by a per-resolution step against this value.
        /// </summary>
        private const double MAX_NUM_OF_POINTS_ALLOWED = 1000000;
        /// <summary>
        /// The step, in milliseconds, that the point-count check uses for Base10_12; the three
        /// constants below serve the other resolutions in the same way.
        /// </summary>
        private const double NUM_OF_MILLIS_IN_10_12 = 200;
        private const double NUM_OF_MILLIS_IN_CYCLE = 20;
        private const double NUM_OF_MILLIS_IN_150_180 = 3000;
        private const double NUM_OF_MILLIS_IN_HALF_CYCLE = 10;
        private const string FREQ_GROUP_CODE = "FREQ";

        private ExportDataWizardDataSource _wizardDataSource;
        /// <summary>
        /// Read once per instance. NumberOfRequestedPointsOverWarning shows it only on the periodic
        /// page.
        /// </summary>
        private readonly string _numberOfRequestedPointsOverWarning = 
            TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_NumOfPointsTooHigh" ,"Number of points above 1,000,000 is not recommended. Please choose lower resolution or change running times");

        private readonly WizardDialogController _wizardDialogController;

        /// <summary>
        /// Rebuilt on every read: it holds each ResolutionTypeData value whose resolution group is
        /// Standard, paired with its description.
        /// </summary>
        public IEnumerable<ValueAndDescription> ResolutionTypes => EnumHelper.GetAllValuesAndDescriptions<ResolutionTypeData>().Where(
                                                                r => ((Enum)r.Value).GetResolutionGroup() == ResolutionTypeGroup.Standard);

        private ResolutionTypeData? _selectedResolution;
        /// <summary>
        /// The order in the setter matters: the workspace gets the new resolution and rebuilds its
        /// parameter list before the point count is checked again. Both workspace calls are skipped
        /// while CurrentWorkspace is still null, as on the first Init. The point-count check still
        /// runs either way.
        /// </summary>
        public ResolutionTypeData? SelectedResolution
        {
            get { return _selectedResolution; }
            set
            {
                _selectedResolution = value;
                if (_selectedResolution != null && CurrentWorkspace != null)
                {
                    CurrentWorkspace.UpdateHighResolution(_selectedResolution.Value);
                    CurrentWorkspace.BuildAvailableParameters();
                }
                UpdateIfNumberOfRequestedPointsIsOK();
                RaisePropertyChanged(nameof(SelectedResolution));
            }
        }

        /// <summary>
        /// Null from construction until Init assigns it. Members that read it without a null check
        /// need Init to have run first.
        /// </summary>
        public SelectHighParametersViewModelExportData CurrentWorkspace { get; private set; }

        protected SelectComponentsSelectedItemsDataSource _dataSource;

        /// <summary>
        /// Decides which half of the data source (Events or Period) this page reads and writes, and
        /// which header and warning text it shows.
        /// </summary>
        private ResolutionPageSource _resolutionPageSource;

        /// <summary>
        /// Starts false. It is set by UpdateIfNumberOfRequestedPointsIsOK and is not part of
        /// IsValid.
        /// </summary>
        private bool _isNumberOfRequestedPointsOK = false;
        public bool IsNumberOfRequestedPointsOK
        {
            get { return _isNumberOfRequestedPointsOK; }
            set
            {
                _isNumberOfRequestedPointsOK = value;
                RaisePropertyChanged(nameof(IsNumberOfRequestedPointsOK));
            }
        }

        /// <summary>
        /// On the events page this is an empty string, so only the periodic page can show the
        /// over-limit text.
        /// </summary>
        public string NumberOfRequestedPointsOverWarning
        {
            get
            {
                if (_resolutionPageSource ==ResolutionPageSource.Period)
                   return _numberOfRequestedPointsOverWarning;
                else
                    return "";
            }
        }

        /// <summary>
        /// The page header is picked from the page kind before the body runs. No workspace is
        /// created here, so Init must follow.
        /// </summary>
        public SelectHighParametersPageViewModelData(ExportDataWizardDataSource wizardDataSource, bool isInEditMode, ResolutionPageSource resolutionPageSource)
            : base(resolutionPageSource == ResolutionPageSource.Period ?
                                                    TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_HighParametersResolutionForPeriodic", "High Resolution Parameters for Periodic") :
                                                     TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_HighParametersResolutionForEvents", "High Resolution Parameters for Events"))
        {
            _wizardDialogController = new WizardDialogController();
            ParametersResolutionType = ParametersSelectionResolutionType.HighResolution;
            _resolutionPageSource = resolutionPageSource;
            _wizardDataSource = wizardDataSource;
        }

        public void Init(bool doWorkingInEditMode)
        {
            // Recreated on every Init call from the components and tags currently selected in the
            // wizard.
            _dataSource = new SelectComponentsSelectedItemsDataSource(_wizardDataSource.SelectedComponents, _wizardDataSource.SelectedTags);

            SelectHighParametersViewModelExportData tmpWorkspace = new SelectHighParametersViewModelExportData(false, _wizardDialogController, _wizardDataSource);

            // Setting the property, not the field, restores the saved resolution. Because
            // CurrentWorkspace may still be null at this point, the workspace update is repeated
            // below once the new workspace is assigned.
            if (_resolutionPageSource == ResolutionPageSource.Events)
            {
                SelectedResolution = _wizardDataSource.SelectedEventsHighResolution;
            }
            else
            {
                SelectedResolution = _wizardDataSource.SelectedPeriodHighResolution;
            }                                                    

            CurrentWorkspace = tmpWorkspace;
            // Only UpdateHighResolution is repeated here, not BuildAvailableParameters. The
            // workspace's Init or InitBaseParameters call below loads its parameters.
            if (_selectedResolution != null && CurrentWorkspace != null)
            {
                CurrentWorkspace.UpdateHighResolution(_selectedResolution.Value);
            }

            bool isBaseParamOnly = true;

            // In edit mode the workspace is seeded with the parameters saved earlier for this page
            // kind. Otherwise it starts from base parameters only for the selected tree
            // components.
            if (doWorkingInEditMode)
            {
                if (_resolutionPageSource == ResolutionPageSource.Events)
                    tmpWorkspace.Init(_wizardDataSource.SelectedTreeComponents, isBaseParamOnly, _wizardDataSource.SelectedEventsHighResParameters);
                else
                    tmpWorkspace.Init(_wizardDataSource.SelectedTreeComponents, isBaseParamOnly, _wizardDataSource.SelectedPeriodHighResParameters);
            }
            else
            {
                tmpWorkspace.InitBaseParameters(_wizardDataSource.SelectedTreeComponents, isBaseParamOnly);
            }

            // Run again last, so the flag reflects the trigger and times as they stand now.
            UpdateIfNumberOfRequestedPointsIsOK();
        }

        /// <summary>
        /// True when the workspace reports a non-empty selection. Needs Init to have assigned
        /// CurrentWorkspace.
        /// </summary>
        public bool IsParamsValid()
        {
            return !CurrentWorkspace.IsSelectedParametersEmpty;
        }

        public override void CleanUp()
        {
                // Only the events dictionary is replaced with an empty one, whichever page kind
                // this is. The periodic selection stays in the data source.
                _wizardDataSource.SelectedEventsHighResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            base.CleanUp();
        }

        public override void OnMoveBack()
        {
            // Undoes the sync intervals that SaveData set, so the stored parameters go back to ISN
            // when the user steps back.
            ChangeSyncOfSelectedParametersToISN();
        }

        /// <summary>
        /// Precondition: SelectedResolution has a value, since .Value is read at the end of each
        /// branch and throws InvalidOperationException when it is null. IsValid checks the same
        /// thing.
        /// </summary>
        public override void SaveData()
        {
            if (_wizardDataSource != null)
            {
                // The workspace's selection is keyed by resolution. Each key maps to the
                // parameters chosen at that resolution.
                Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> selectedHighEventsParameters = CurrentWorkspace.GetSelectedParametrsAndResolutions();
                switch (_resolutionPageSource)
                {
                    case ResolutionPageSource.Events:

                        if (_wizardDataSource.SelectedEventsHighResParameters == null)
                        {
                            _wizardDataSource.SelectedEventsHighResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
                        }
                        // Cleared before refilling, so Add below cannot hit a duplicate key. The
                        // result mirrors exactly the workspace's current keys.
                        _wizardDataSource.SelectedEventsHighResParameters.Clear();

                        foreach (var paramPair in selectedHighEventsParameters)
                        {
                            HashSet<MeasurementParameterBase> currentHighResParams = new HashSet<MeasurementParameterBase>();
                            foreach (var param in paramPair.Value)
                            {
                                // May return a different object (an ExtremeMax clone) or null.
                                // Null results are dropped, so a resolution key can end up with an
                                // empty set.
                                MeasurementParameterBase tmpParam = UpdateSynchAndBase(param, paramPair.Key);

                                if (tmpParam != null)
                                    currentHighResParams.Add(tmpParam);
                            }
                            // A key is added even when its set is empty.
                            _wizardDataSource.SelectedEventsHighResParameters.Add(paramPair.Key, currentHighResParams);
                        }
                        _wizardDataSource.SelectedEventsHighResolution = SelectedResolution.Value;
                        break;
                    case ResolutionPageSource.Period:
                        // Same steps as the Events branch, applied to the periodic dictionary and
                        // resolution.
                        if (_wizardDataSource.SelectedPeriodHighResParameters == null)
                        {
                            _wizardDataSource.SelectedPeriodHighResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
                        }
                        _wizardDataSource.SelectedPeriodHighResParameters.Clear();

                        foreach (var paramPair in selectedHighEventsParameters)
                        {
                            HashSet<MeasurementParameterBase> currentHighResParams = new HashSet<MeasurementParameterBase>();
                            foreach(var param in paramPair.Value)
                            {
                                MeasurementParameterBase tmpParam = UpdateSynchAndBase(param, paramPair.Key);

                                if(tmpParam != null)
                                    currentHighResParams.Add(tmpParam);
                            }                            
                            _wizardDataSource.SelectedPeriodHighResParameters.Add(paramPair.Key, currentHighResParams);                            
                        }
                        _wizardDataSource.SelectedPeriodHighResolution = SelectedResolution.Value;
                        break;                        
                }
            }
        }

        /// <summary>
        /// Turns one selected parameter into what gets stored, and may change the parameter in
        /// place. Power-factor groups can be switched to their Source variants, and the sync
        /// interval is set from the resolution. For QuantityEnum.ALL it returns an ExtremeMax
        /// clone. For QAVG it returns the same object, and for any other quantity it returns null.
        /// </summary>
        private  MeasurementParameterBase UpdateSynchAndBase(MeasurementParameterBase paramBase, ResolutionTypeData resolution)
        {            
            // Each check below tests the group that the previous lines may already have changed.
            // No Source group equals a later plain group, so at most one change happens per
            // parameter.
            if(_wizardDataSource.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Source)
            {
                NetworkFeederMeasurementParameter paramCasted = paramBase as NetworkFeederMeasurementParameter;

                if (paramCasted != null)
                {
                    if(paramCasted.Group == Group.PowerFactorTotal)
                        paramCasted.Group = Group.PowerFactorTotalSource;

                    if (paramCasted.Group == Group.PowerFactorA)
                        paramCasted.Group = Group.PowerFactorASource;

                    if (paramCasted.Group == Group.PowerFactorT1)
                        paramCasted.Group = Group.PowerFactorT1Source;

                    if (paramCasted.Group == Group.PowerFactorT2)
                        paramCasted.Group = Group.PowerFactorT2Source;

                    if (paramCasted.Group == Group.PowerFactorT3)
                        paramCasted.Group = Group.PowerFactorT3Source;

                }
            }

            // Stays null for quantities the switch does not handle, and SaveData then drops the
            // parameter.
            MeasurementParameterBase extraParameter = null;
           
            switch (paramBase.Quantity)
            {
                case QuantityEnum.ALL:
                    // switch synch of parameter                    
                    SyncInterval syncExtremeValues;
                    ChangeSyncAccordingToQuantity(paramBase, resolution, out syncExtremeValues);

                    paramBase.SyncInterval = syncExtremeValues;
                    // The original object receives the sync interval and is not returned. The
                    // clone carries the same settings with Quantity set to ExtremeMax. If Clone
                    // does not yield a MeasurementParameterBase, the result is null and the
                    // parameter is dropped.
                    extraParameter = paramBase.Clone() as MeasurementParameterBase;
                    if (extraParameter != null)
                        extraParameter.Quantity = QuantityEnum.ExtremeMax;
                    break;

                case QuantityEnum.QAVG:
                    SyncInterval syncForAverage;
                    ChangeSyncAccordingToQuantity(paramBase, resolution, out syncForAverage);
                    paramBase.SyncInterval = syncForAverage;

                    //frequency specific behavior
                    if (paramBase.GroupCode.Equals(FREQ_GROUP_CODE))
                    {
                        // GroupCode must not be null for QAVG parameters, because Equals is called
                        // on it. A frequency average is switched to nominal calculation base.
                        paramBase.CalcultionBase = CalculationBase.Nominal;
                    }
                   
                    return paramBase;                   
            }

            return extraParameter;
        }

        /// <summary>
        /// Maps the resolution to a sync interval. Any resolution not listed throws
        /// NotSupportedException, and that exception leaves SaveData without the remaining
        /// parameters being stored.
        /// </summary>
        private void ChangeSyncAccordingToQuantity(MeasurementParameterBase paramBase, ResolutionTypeData resolution,  out SyncInterval sync)
        {
            switch (resolution)
            {
                case ResolutionTypeData.Res200ms:
                    sync = new SyncInterval(IntervalSynchronized.ISHC);
                    break;

                case ResolutionTypeData.Res50HzRate:
                    sync = new SyncInterval(IntervalSynchronized.ISCYC);
                    break;

                case ResolutionTypeData.Base10_12:
                    sync = new SyncInterval(IntervalSynchronized.Res10_12Cycle);
                    break;

                case ResolutionTypeData.Base150_180:
                    sync = new SyncInterval(IntervalSynchronized.Res150_180Cycle);
                    break;

                case ResolutionTypeData.TenMinutes:
                    sync = new SyncInterval(IntervalSynchronized.IS10MIN);
                    break;
                
                // A custom resolution gets a numeric interval built from 0.05 instead of a named
                // synchronization.
                case ResolutionTypeData.ResolutionCustom:
                    sync = new SyncInterval(0.05);
                    break;

                default:
                    throw new NotSupportedException(
                        TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_SyncNotSupported", "Sync not supported"));                    
            }
        }

        /// <summary>
        /// Walks every parameter stored for this page's kind. That dictionary must not be null,
        /// since Keys is read on it directly, so SaveData or another writer must have created it.
        /// </summary>
        public void ChangeSyncOfSelectedParametersToISN()
        {
            switch (_resolutionPageSource)
            {
                case ResolutionPageSource.Events:
                    foreach (ResolutionTypeData hzType in _wizardDataSource.SelectedEventsHighResParameters.Keys)
                    {
                        foreach (MeasurementParameterBase param in _wizardDataSource.SelectedEventsHighResParameters[hzType])
                        {
                            param.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);
                        }
                    }
                    break;
                case ResolutionPageSource.Period:
                    foreach (ResolutionTypeData hzType in _wizardDataSource.SelectedPeriodHighResParameters.Keys)
                    {
                        foreach (MeasurementParameterBase param in _wizardDataSource.SelectedPeriodHighResParameters[hzType])
                        {
                            param.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Works out the data duration from the trigger and asks UpdateNumOfPointsAccordingToTimes
        /// whether the point count fits. Trigger types without a measurable period set the flag to
        /// true.
        /// </summary>
        public void UpdateIfNumberOfRequestedPointsIsOK()
        {
            // Stays 1 for a schedule whose DataDurationType matches no case below.
            long dataDurationPQZTicks = 1;
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.Schedule:
                    FENROBEXScheduleTrigger triger = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
                    // A Schedule trigger type without an FENROBEXScheduleTrigger instance has no
                    // duration to measure, so the flag is cleared and the check stops here.
                    if (triger == null)
                    {
                        IsNumberOfRequestedPointsOK = false;
                        return;
                    }
                    dataDurationPQZTicks = 1;
                    switch (triger.DataDurationType)
                    {
                        case DataDurationLength.Minutes:
                            dataDurationPQZTicks = PZT.PQZTimeSpan.FromMinutes(triger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Hours:
                            dataDurationPQZTicks = PZT.PQZTimeSpan.FromHours(triger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Days:
                            dataDurationPQZTicks = PZT.PQZTimeSpan.FromDays(triger.DataTimeDurationAccordingToType).TicksTelroLor;
                            break;
                        case DataDurationLength.Weeks:
                            // Weeks are counted as 7 days each. For example, 2 weeks gives
                            // FromDays(14).
                            dataDurationPQZTicks = PZT.PQZTimeSpan.FromDays(triger.DataTimeDurationAccordingToType * 7).TicksTelroLor;
                            break;
                        case DataDurationLength.Month:
                            dataDurationPQZTicks = PZT.PQZTimeSpan.FromDays(triger.DataTimeDurationAccordingToType * 30).TicksTelroLor;// 1Month = 30Days
                            break;                       
                    }
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    break;
                case TriggerType.Single:
                    // For a single run, the duration is the difference between the end and start
                    // times in TelroLor ticks.
                    dataDurationPQZTicks = _wizardDataSource.DataEndTime.TicksTelroLor - _wizardDataSource.DataStartTime.TicksTelroLor;
                    UpdateNumOfPointsAccordingToTimes(dataDurationPQZTicks);
                    break;
                // Event-based, none and any unlisted trigger types are not limited by point count.
                case TriggerType.EventBase:
                case TriggerType.None:
                default:
                    IsNumberOfRequestedPointsOK = true;
                    break;
            }
        }

        /// <summary>
        /// Divides the duration in milliseconds by the step for the selected resolution and
        /// compares the result with 1,000,000. If TotalMilliseconds is 86,400,000 (one day),
        /// Res200ms gives 8,640,000 and Res50HzRate gives 4,320,000, so both fail. Base10_12 gives
        /// 432,000 and Base150_180 gives 28,800, so both pass. For Res200ms the limit is reached at
        /// 10,000,000 ms.
        /// </summary>
        private void  UpdateNumOfPointsAccordingToTimes(long dataDurationPQZTicks)
        {            
            // With no resolution chosen there is no step to divide by, so the count is treated as
            // not OK.
            if (SelectedResolution == null)
            {
                IsNumberOfRequestedPointsOK = false;
                return;
            }
            var resType = SelectedResolution.Value;
            PZT.PQZTimeSpan dataDurationSpan = new PZT.PQZTimeSpan(dataDurationPQZTicks);
            switch (resType)
            {
                case ResolutionTypeData.Res200ms:
                    if ((dataDurationSpan.TotalMilliseconds / NUM_OF_MILLIS_IN_HALF_CYCLE) <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case ResolutionTypeData.Res50HzRate:
                    if ((dataDurationSpan.TotalMilliseconds / NUM_OF_MILLIS_IN_CYCLE) <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case ResolutionTypeData.Base10_12:
                    if ((dataDurationSpan.TotalMilliseconds / NUM_OF_MILLIS_IN_10_12) <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;
                case ResolutionTypeData.Base150_180:
                    if ((dataDurationSpan.TotalMilliseconds / NUM_OF_MILLIS_IN_150_180) <= MAX_NUM_OF_POINTS_ALLOWED)
                    {
                        IsNumberOfRequestedPointsOK = true;
                    }
                    else
                    {
                        IsNumberOfRequestedPointsOK = false;
                    }
                    break;                
                // Any other resolution, such as TenMinutes or ResolutionCustom, clears the flag
                // whatever the duration.
                default:
                    IsNumberOfRequestedPointsOK = false;
                    break;
            }
        }

        #region Implementation of IDataErrorInfo 

        /// <summary>
        /// No object-level error is reported. All validation goes through the property indexer.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }

        /// <summary>
        /// Binding asks this indexer for each property. Properties not listed in
        /// ValidatedProperties get null, which means no error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName] { get { return GetValidationError(propertyName); } }

        #endregion Implementation of IDataErrorInfo 

        #region Validation
        /// <summary>
        /// Only SelectedResolution is validated at page level. Parameter validity comes from the
        /// workspace.
        /// </summary>
        private static readonly string[] ValidatedProperties =
        {
            nameof(SelectedResolution)
        };

        /// <summary>
        /// Fails on the first property with an error, then defers to the workspace. Needs Init to
        /// have assigned CurrentWorkspace.
        /// </summary>
        public override bool IsValid()
        {
            foreach (string property in ValidatedProperties)
                if (GetValidationError(property) != null)
                    return false;

            return CurrentWorkspace.IsValid;
        }

        // return : returns First Validation Error On Property
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string valiationError = null;

            if(propertyName == nameof(SelectedResolution))
                valiationError = ValidateSelectedResolution();

            return valiationError;
        }

        private static bool IsStringMissing(string value)
        {
            return string.IsNullOrEmpty(value) || value.Trim() == string.Empty;
        }

        /// <summary>
        /// Returns the mandatory-field marker "*" as the error text when no resolution is chosen.
        /// </summary>
        private string ValidateSelectedResolution()
        {
            if (SelectedResolution == null)
                return MANDATORY_FIELD;

            return null;
        }

        #endregion Validation
    }
}
