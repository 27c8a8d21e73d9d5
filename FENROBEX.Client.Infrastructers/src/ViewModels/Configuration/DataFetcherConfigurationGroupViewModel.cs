/*
 * Groups download configuration parameters and ties three standard ones together: a flag that
 * enables a time range, a start time and an end time. CreateParameter keeps the start and end view
 * models and reads the flag's value as they are created. EnableDisableTimeRange then applies that
 * to their editability after construction, Reload and AssignDataSource. When a value changes,
 * OnUpdateValue either toggles editability of both time fields (flag) or checks that start is
 * before end. A failed check puts both fields in an error state and registers the changed
 * parameter as invalid in the shared data source.
 */
using System;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using FENROBEX.Translator;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DataFetcherConfigurationGroupViewModel : ConfigurationGroupViewModel
    {
        /// <summary>
        /// The three parameter definitions are looked up once per type and compared with Equals to
        /// recognise the group's parameters.
        /// </summary>
        private static ConfigurationParameterBase _enableTimeRangeParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_DOWNLOAD_TIME_RANGE_SET);
        private static ConfigurationParameterBase _startTimePattern = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_TIME_RANGE_START_TIME);
        private static ConfigurationParameterBase _endTimePattern = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DOWNLOAD_TIME_RANGE_END_TIME);

        /// <summary>
        /// Null until CreateParameter meets the matching parameter, and null again after CleanUp.
        /// That is why every use is null-checked.
        /// </summary>
        private ConfigurationParameterViewModel _startTime, _endTime;
        /// <summary>
        /// Instance field initializers run before the base constructor, so this default is in place
        /// even if CreateParameter runs during base construction. Only CreateParameter changes it.
        /// The later flag toggles in OnUpdateValue do not.
        /// </summary>
        private bool _enableDisableOnInit = true;

        public DataFetcherConfigurationGroupViewModel(string groupName, IConfigurationDataSource configurations, bool shouldChangesBeIgnored = false, bool isEditable = true)
            : base(groupName, configurations, shouldChangesBeIgnored, isEditable)
        {
            EnableDisableTimeRange();
        }

        /// <summary>
        /// Both fields become editable only if the flag allowed it and the whole group is editable.
        /// </summary>
        private void EnableDisableTimeRange()
        {
            if (_startTime != null)
            {
                _startTime.IsEditable = _enableDisableOnInit && IsEditable;
            }

            if (_endTime != null)
            {
                _endTime.IsEditable = _enableDisableOnInit && IsEditable;
            }
        }

        protected override ConfigurationParameterViewModel CreateParameter(bool shouldChangesBeIgnored, IClientConfigurationParameterAndValue paramAndValue)
        {
            ConfigurationParameterViewModel param = base.CreateParameter(shouldChangesBeIgnored, paramAndValue);

            // A flag whose value is not a bool value leaves the previous setting in place.
            if (IsSetTimeRangeParameter(param.Parameter))
            {
                FENROBEXValue<bool> v = param.Value as FENROBEXValue<bool>;

                if (v != null)
                {
                    _enableDisableOnInit = v.Value && IsEditable;
                }
            }

            if (IsStartDateTimeParameter(param.Parameter))
            {
                _startTime = param;
                _startTime.SupportInputValidation = true;
            }

            if (IsEndDateTimeParameter(param.Parameter))
            {
                _endTime = param;
                _endTime.SupportInputValidation = true;
            }

            return param;
        }

        /// <summary>
        /// The base handles the update first. The time-range logic only adds editability and
        /// validation on top.
        /// </summary>
        protected override void OnUpdateValue(object sender, ConfigurationUpdateArgs e)
        {
            base.OnUpdateValue(sender, e);

            if (IsSetTimeRangeParameter(e.Parameter))
            {
                EnableDisableDateTimeRange(e.Value);
            }
            else if (IsStartDateTimeParameter(e.Parameter)
                || IsEndDateTimeParameter(e.Parameter))
            {
                ValidateTimeRange(e.Parameter, e.Value, sender as ConfigurationParameterViewModel);
            }
        }

        /// <summary>
        /// Only the new value and the other field's current value, both as PQZDateTime, are
        /// compared. If either is missing or of another type, the pair counts as valid. Example:
        /// start 10:00 with end 09:00, or both 09:00, gives start &gt;= end, so an error. Start
        /// 08:00 with end 09:00 is valid.
        /// </summary>
        private void ValidateTimeRange(ConfigurationParameterBase configurationParameterBase, FENROBEX.Data.Common.Values.BaseValue baseValue, ConfigurationParameterViewModel vm)
        {
            bool markAsError = false;

            if (IsStartDateTimeParameter(configurationParameterBase))
            {
                FENROBEXValue<PQZDateTime> start_time = baseValue as FENROBEXValue<PQZDateTime>;

                if (
                    start_time != null
                    && _endTime != null
                    && _endTime.Value != null
                    )
                {
                    FENROBEXValue<PQZDateTime> end_time = _endTime.Value as FENROBEXValue<PQZDateTime>;

                    if(end_time != null)
                    {
                        markAsError = start_time.Value >= end_time.Value;
                    }
                }
            }
            else if (IsEndDateTimeParameter(configurationParameterBase))
            {
                FENROBEXValue<PQZDateTime> end_time = baseValue as FENROBEXValue<PQZDateTime>;

                if (
                    end_time != null
                    && _startTime != null
                    && _startTime.Value != null
                    )
                {
                    FENROBEXValue<PQZDateTime> start_time = _startTime.Value as FENROBEXValue<PQZDateTime>;

                    if (start_time != null)
                    {
                        markAsError = start_time.Value >= end_time.Value;
                    }
                }
            }

            if (markAsError)
            {
                // Only the parameter that just changed is registered as invalid, but both fields
                // get their tooltips and error state.
                _configurationsDataSource.AddInvalidParameter(configurationParameterBase);

                if (_startTime != null)
                {
                    _startTime.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InvalidDownloadStartTime_Msg", "Download start time must be less than download end time");
                    _startTime.IsInErrorState = true;
                }

                if (_endTime != null)
                {
                    _endTime.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault("Inf_InvalidDownloadEndTime_Msg", "Download end time must be more than download start time");
                    _endTime.IsInErrorState = true;
                }
            }
            else
            {
                // On success both fields are cleared and both parameters are removed from the
                // invalid set. This clears an error registered earlier through the other field.
                if (_startTime != null)
                {
                    _startTime.IsInErrorState = false;
                }

                if (_endTime != null)
                {
                    _endTime.IsInErrorState = false;
                }

                if (_startTime != null)
                {
                    _configurationsDataSource.RemoveInvalidParameter(_startTime.Parameter);
                }

                if (_endTime != null)
                {
                    _configurationsDataSource.RemoveInvalidParameter(_endTime.Parameter);
                }
            }
        }

        /// <summary>
        /// Values that are not bool are ignored. Both fields take the flag's value directly as
        /// their editability.
        /// </summary>
        private void EnableDisableDateTimeRange(FENROBEX.Data.Common.Values.BaseValue baseValue)
        {
            FENROBEXValue<bool> value = baseValue as FENROBEXValue<bool>;

            if (value != null)
            {
                if (_startTime != null)
                {
                    _startTime.IsEditable = value.Value;
                }

                if (_endTime != null)
                {
                    _endTime.IsEditable = value.Value;
                }

                // Revalidates the pair through the start side, so the error state matches the
                // current start and end after toggling. This is skipped if there is no start
                // field.
                if (_startTime != null)
                {
                    ValidateTimeRange(
                        _startTime.Parameter,
                        _startTime.Value,
                        _startTime
                        );
                }
            }
        }

        private bool IsSetTimeRangeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(_enableTimeRangeParameter);
        }

        private bool IsStartDateTimeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(_startTimePattern);
        }

        private bool IsEndDateTimeParameter(ConfigurationParameterBase param)
        {
            return param.Equals(_endTimePattern);
        }

        public override void Reload()
        {
            base.Reload();
            EnableDisableTimeRange();
        }

        /// <summary>
        /// Dropping the references makes the later time-range steps skip their work through the
        /// null checks.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _startTime = null;
            _endTime = null;
        }

        /// <summary>
        /// Editability is reapplied because the new source may bring a different flag value.
        /// </summary>
        public override void AssignDataSource(string groupName, IConfigurationDataSource dataSource)
        {
            base.AssignDataSource(groupName, dataSource);
            EnableDisableTimeRange();
        }
    }
}
