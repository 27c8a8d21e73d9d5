/*
 * Builds the advanced section of a component's configuration page. It holds an optional
 * download-period block and, when present, a validate-certificate setting. The download-period
 * block is a caption plus two date-time pickers that share one enable-time-range entry. The
 * constructor takes the matching entries out of the caller's map, wraps them in view models and
 * subscribes to their update events. Every change then flows through OnUpdateConfigurationValue,
 * which either writes the value to the data source under the component's group or first
 * cross-checks the start and end times. The check's result is kept as error states on the pickers,
 * which IsInvalid reads back, and in the data source's invalid-parameter list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class AddComponentAdvancedConfigurationViewModel : BaseNamedViewModel, IConfigurationElement
    {
        #region Private field's

        /// <summary>
        /// Parameter keys fetched once for the type and compared with incoming event parameters to
        /// recognise start and end time changes.
        /// </summary>
        private static ConfigurationParameterBase _startTimePattern = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQTStartDT);
        private static ConfigurationParameterBase _endTimePattern = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQTEndDT);
        /// <summary>
        /// _startTime and _endTime stay null when the map lacks any of the three time-range
        /// entries; IsInvalid tests them for null before reading their error states.
        /// </summary>
        private PairedEnabledConfigurationViewModel _startTime;
        private PairedEnabledConfigurationViewModel _endTime;
        /// <summary>
        /// Holds the enable-time-range key only once the pair has been built; otherwise it stays
        /// null.
        /// </summary>
        private ConfigurationParameterBase _enableTimeRangeParameter;
        protected Data.Configurations.IConfigurationDataSource _configurationsDataSource;
        /// <summary>
        /// Group name passed to every UpdateConfigurationProperty call, so values are stored under
        /// this component's section.
        /// </summary>
        private string _group;
        #endregion
        /// <summary>
        /// configurationMap is changed in place: each entry turned into a view model here is
        /// removed from it, so the map the caller keeps holds only entries not shown in this
        /// section. Any exception during setup is logged and swallowed, leaving whatever elements
        /// were already added.
        /// </summary>
        public AddComponentAdvancedConfigurationViewModel(string group, Dictionary<ConfigurationParameterBase, Data.Configurations.IClientConfigurationParameterAndValue> configurationMap, Data.Configurations.IConfigurationDataSource configurations)
            : base("AdvancedSettings")
        {
            IsInvalid = false;
            AdvancedConfigurations = new ObservableCollection<IConfigurationElement>();
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Inf_ConfigurationSectonName_AdvancedComponentConfiguration", "Advanced configurations");
            _group = group; _configurationsDataSource = configurations;

            Data.Configurations.IClientConfigurationParameterAndValue outEnableDisableConfiguration;
            var enableTimeRange = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EnableTimeRange);
            var startTimeOfTimeRange = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQTStartDT);
            var endTimeOfTimeRange = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQTEndDT);
            var validateCert = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ValidateCert);
            try
            {
                // set time range 
                Data.Configurations.IClientConfigurationParameterAndValue startDTValue, endDTValue;
                // The download-period block is built only when all three entries exist; if any is
                // missing, none of them is consumed and the time-range fields stay null.
                if ((configurationMap.TryGetValue(enableTimeRange, out outEnableDisableConfiguration)
                    && configurationMap.TryGetValue(startTimeOfTimeRange, out startDTValue)
                    && configurationMap.TryGetValue(endTimeOfTimeRange, out endDTValue)))
                {

                    CaptionViewModule caption = new CaptionViewModule("LimitDownloadPeriod");
                    AdvancedConfigurations.Add(caption);

                    // Both pickers are given the same enable entry, so one stored flag governs the
                    // whole range.
                    var startTime = new DateTimeEnabledPairViewModel(outEnableDisableConfiguration, startDTValue, configurations, true, true);
                    var endTime = new DateTimeEnabledPairViewModel(outEnableDisableConfiguration, endDTValue, configurations, true, true);
                    endTime.OppositeDateTime = startTime;
                    startTime.OppositeDateTime = endTime;
                    _startTime = startTime;
                    _endTime = endTime;
                    _enableTimeRangeParameter = enableTimeRange;

                    // Enable toggles go through OnEnableDisableDateTimeConfiguration, which
                    // rewrites the shared flag, while time edits go straight to
                    // OnUpdateConfigurationValue.
                    startTime.EnableConfiguration.UpdateValueEvent += OnEnableDisableDateTimeConfiguration;
                    startTime.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                    endTime.Configuration.UpdateValueEvent += OnUpdateConfigurationValue;
                    endTime.EnableConfiguration.UpdateValueEvent += OnEnableDisableDateTimeConfiguration;

                    startTime.Configuration.SupportInputValidation = true;
                    endTime.Configuration.SupportInputValidation = true;
                    AdvancedConfigurations.Add(startTime);
                    AdvancedConfigurations.Add(endTime);

                    configurationMap.Remove(enableTimeRange);
                    configurationMap.Remove(startTimeOfTimeRange);
                    configurationMap.Remove(endTimeOfTimeRange);
                }
                // Add validate cert
                AddAdvancedConfig(configurationMap, validateCert);

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Adds the entry for the given key as a parameter view model wired to
        /// OnUpdateConfigurationValue, then removes it from the map; a missing key adds nothing.
        /// </summary>
        private void AddAdvancedConfig(Dictionary<ConfigurationParameterBase, Data.Configurations.IClientConfigurationParameterAndValue> configurationMap, ConfigurationParameterBase validateCert)
        {
            if (configurationMap.TryGetValue(validateCert, out var envCsiInfoDataNanoValue))
            {
                var item = ConfigurationParameterFactory.CreateParameter(envCsiInfoDataNanoValue, true);
                item.UpdateValueEvent += OnUpdateConfigurationValue;
                AdvancedConfigurations.Add(item);
                configurationMap.Remove(validateCert);
            }
        }

        #region Public property's
        /// <summary>
        /// Derived from the pickers rather than stored: true when either picker is in its error
        /// state, false when no time-range pair was built.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return (this._endTime != null && this._endTime.Configuration.IsInErrorState) || (this._startTime != null && this._startTime.Configuration.IsInErrorState);
            }
            set
            {

            }
        }

        /// <summary>
        /// Elements the view shows in order: caption, start picker, end picker, then the
        /// validate-certificate setting when present.
        /// </summary>
        public ObservableCollection<IConfigurationElement> AdvancedConfigurations { get; set; }

        #endregion

        #region Private method's

        /// <summary>
        /// Both pickers share one enable entry, so unticking one side must not clear the range
        /// while the other side is still ticked. When the new value is false, the forwarded value
        /// becomes the counterpart's enabled state. With the start unticked and the end still
        /// enabled, true is written; with both unticked, false is written. A ticked value is
        /// forwarded unchanged, and a non-boolean value is ignored.
        /// </summary>
        private void OnEnableDisableDateTimeConfiguration(object sender, ConfigurationUpdateArgs e)
        {
            FENROBEXValue<bool> value = e.Value as FENROBEXValue<bool>;
            if (value == null)
            {
                return;
            }
            if (value.Value)
            {
                OnUpdateConfigurationValue(sender, e);
            }
            else
            {
                bool pairIsEnable;
                // The sender is compared by reference with the start pair's enable view model to
                // tell which side changed.
                if (sender == this._startTime.EnableConfiguration)
                    pairIsEnable = this._endTime.IsPairEnabled;
                else
                    pairIsEnable = this._startTime.IsPairEnabled;

                ConfigurationUpdateArgs arg = new ConfigurationUpdateArgs(e.Parameter, new FENROBEXValue<bool>(pairIsEnable, FENROBEXType.BOOL), false);
                OnUpdateConfigurationValue(sender, arg);
            }
        }

        private bool IsStartDateTimeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(_startTimePattern);
        }

        private bool IsEndDateTimeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(_endTimePattern);
        }

        /// <summary>
        /// Re-checks the range after the enable flag changes. Ticking a side validates that side's
        /// time against its counterpart. Unticking validates the opposite side, whose check then
        /// sees this side disabled and so clears the error flags.
        /// </summary>
        private void ValidateTimeRange(BaseValue enableDisableValue, ConfigurationParameterViewModel vm)
        {
            FENROBEXValue<bool> value = enableDisableValue as FENROBEXValue<bool>;
            if (value != null)
            {
                PairedEnabledConfigurationViewModel time;
                if (this._startTime.EnableConfiguration == vm)
                    time = value.Value ? this._startTime : this._endTime;
                else
                    time = value.Value ? this._endTime : this._startTime;
                ValidateTimeRange(time.Configuration.Parameter, time.Configuration.Value, time.Configuration);
            }

        }
        /// <summary>
        /// isValidPair ends true only when the changed value and the counterpart's value are both
        /// date-times, the counterpart is enabled and start is not earlier than end. In that case
        /// the changed parameter is marked invalid and both pickers show an error. Example: start
        /// 10:00 with end 09:00 or 10:00 gives true; start 08:00 with end 09:00 gives false. Any
        /// other outcome clears both error states, drops both parameters from the invalid list and
        /// writes both current values.
        /// </summary>
        private void ValidateTimeRange(ConfigurationParameterBase configurationParameterBase, BaseValue baseValue, ConfigurationParameterViewModel vm)
        {
            bool isValidPair = false;
            if (this.IsStartDateTimeParameter(configurationParameterBase))
            {
                var startTime = baseValue as FENROBEXValue<TelroLor.PQZDateTime>;
                if (startTime != null && this._endTime.Configuration.Value != null)
                {
                    var endTime = this._endTime.Configuration.Value as FENROBEXValue<TelroLor.PQZDateTime>;
                    if (endTime != null)
                    {
                        if (this._endTime.IsPairEnabled)
                        {
                            // Equal times count as a conflict too, because the comparison is >=.
                            isValidPair = startTime.Value >= endTime.Value;
                        }
                        else
                        {
                            isValidPair = false;
                        }
                    }
                }
            }
            else if (this.IsEndDateTimeParameter(configurationParameterBase))
            {
                var endTime = baseValue as FENROBEXValue<TelroLor.PQZDateTime>;
                if (endTime != null && this._startTime.Configuration.Value != null)
                {
                    var startTime = this._startTime.Configuration.Value as FENROBEXValue<TelroLor.PQZDateTime>;
                    if (startTime != null)
                    {
                        if (this._startTime.IsPairEnabled)
                        {
                            isValidPair = startTime.Value >= endTime.Value;
                        }
                        else
                        {
                            isValidPair = false;
                        }
                    }
                }
            }
            if (isValidPair)
            {
                // Only the changed parameter is listed as invalid, but both pickers are flagged,
                // so an edit on either side can clear the pair.
                _configurationsDataSource.AddInvalidParameter(configurationParameterBase);
                if (this._startTime != null)
                {
                    this._startTime.Configuration.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InvalidDownloadStartTime_Msg", "Download start time must be less than download end time");
                    this._startTime.Configuration.IsInErrorState = true;
                }
                if (this._endTime != null)
                {
                    this._endTime.Configuration.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InvalidDownloadEndTime_Msg", "Download end time must be more than download start time");
                    this._endTime.Configuration.IsInErrorState = true;
                }
            }
            else
            {
                if (this._startTime != null)
                {
                    this._startTime.Configuration.IsInErrorState = false;
                }
                if (this._endTime != null)
                {
                    this._endTime.Configuration.IsInErrorState = false;
                }
                // A time in conflict is never written while the range is invalid, so both sides
                // are stored together here once it resolves.
                _configurationsDataSource.RemoveInvalidParameter(this._startTime.Configuration.Parameter);
                _configurationsDataSource.RemoveInvalidParameter(this._endTime.Configuration.Parameter);
                _configurationsDataSource.UpdateConfigurationProperty(_group, this._startTime.Configuration.Value, this._startTime.Configuration.Parameter);
                _configurationsDataSource.UpdateConfigurationProperty(_group, this._endTime.Configuration.Value, this._endTime.Configuration.Parameter);
            }
        }
        /// <summary>
        /// Central handler for every subscribed view model. Start and end time changes go to the
        /// range check, which decides itself whether to store them. Other changes are stored unless
        /// the sender reports itself invalid, in which case its parameter is added to the data
        /// source's invalid list. Exceptions are logged and not rethrown.
        /// </summary>
        private void OnUpdateConfigurationValue(object sender, ConfigurationUpdateArgs e)
        {
            try
            {
                if (this.IsStartDateTimeParameter(e.Parameter) || this.IsEndDateTimeParameter(e.Parameter))
                {
                    this.ValidateTimeRange(e.Parameter, e.Value, sender as ConfigurationParameterViewModel);
                }
                else
                {
                    ConfigurationParameterViewModel configurationParameterViewModel = sender as ConfigurationParameterViewModel;
                    if (configurationParameterViewModel != null)
                    {
                        if (configurationParameterViewModel.IsInvalid)
                        {
                            _configurationsDataSource.AddInvalidParameter(configurationParameterViewModel.Parameter);
                        }
                        else
                        {
                            _configurationsDataSource.RemoveInvalidParameter(configurationParameterViewModel.Parameter);
                            _configurationsDataSource.UpdateConfigurationProperty(_group, e.Value, e.Parameter);
                        }
                    }

                    // For the enable entry this runs after the rewritten shared flag has been
                    // stored, so the range re-check sees the current enabled states.
                    if (this.IsSetTimeRangeParameter(e.Parameter))
                    {
                        this.ValidateTimeRange(e.Value, sender as ConfigurationParameterViewModel);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Compares against the enable key captured when the pair was built.
        /// </summary>
        bool IsSetTimeRangeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(this._enableTimeRangeParameter);
        }
        #endregion
    }
}
