/*
 * Edits an EventLogFilter in a dialog. The constructor copies the filter's period, custom range,
 * entry count and severity choices into bindable properties. Only ApplySettings writes them back
 * into that same filter instance, then sets Result to OK and raises RequestClose, while Cancel
 * leaves the filter untouched and sets Result to Cancel. OK is enabled while the entry-count text
 * parses to a positive number and, for a custom period, the start precedes the end; the
 * IDataErrorInfo indexer reports messages for the count text only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    /// <summary>
    /// Defines functionality of LogFilterDialog
    /// </summary>
    public class LogFilterDialogViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        #region Events
        public event EventHandler RequestClose;
        #endregion Events

        #region Constructor

        public LogFilterDialogViewModel(EventLogFilter filter)
        {
            // Commands are created before any property is set because the CustomStartTime,
            // CustomEndTime and LogEntriesNumberVal setters raise CanExecuteChanged on them.
            CancelCommand = new DelegateCommand(Cancel);
            OKCommand = new DelegateCommand(ApplySettings, IsFilterValid);

            _filter = filter;
            LoggedPeriodType = filter.PeriodType;
            CustomStartTime = filter.CustomStartTime;
            CustomEndTime = filter.CustomEndTime;
            LogEntriesNumber = filter.LogEntriesNumber;
            // The text and the number start equal; after this, the text is the source that
            // validation reads.
            LogEntriesNumberVal = filter.LogEntriesNumber.ToString();

            // Each checkbox starts from whether its severity is present in the filter's set.
            IncludeErrors = filter.LogSeverityFilter.Contains(EventLogSeverity.Error);
            IncludeInfo = filter.LogSeverityFilter.Contains(EventLogSeverity.Info);
            IncludeWarning = filter.LogSeverityFilter.Contains(EventLogSeverity.Warning);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets all values and descriptions of the <see cref="LoggedPeriodType"/>
        /// </summary>
        public IEnumerable<ValueAndDescription> LoggedPeriodTypes
        {
            get
            {
                // Built on each read, listing every LoggedPeriodType value with its description
                // for the period selector.
                return EnumHelper.GetAllValuesAndDescriptions<LoggedPeriodType>();
            }
        }

        /// <summary>
        /// Gets or sets period type
        /// </summary>
        public LoggedPeriodType LoggedPeriodType
        {
            get
            {
                return _periodType;
            }
            set
            {
                _periodType = value;

                RaisePropertyChanged("LoggedPerioadType");
            }
        }

        public PQZDateTime CustomStartTime
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
                // Each range edit re-evaluates OK, whose predicate checks the range only for a
                // custom period.
                ValidateCustomTimeRange();

                RaisePropertyChanged("CustomStartTime");
            }
        }

        public PQZDateTime CustomEndTime
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
                ValidateCustomTimeRange();

                RaisePropertyChanged("CustomEndTime");
            }
        }

        /// <summary>
        /// Auto-property that does not announce changes; it keeps its last value when
        /// LogEntriesNumberVal holds text that is not a number.
        /// </summary>
        public int LogEntriesNumber
        {
            get;
            set;
        }

        public string LogEntriesNumberVal
        {
            get
            {
                return _maxEventNumbervalue;
            }
            set
            {
                // Text that does not parse keeps the previous number: "abc" leaves
                // LogEntriesNumber unchanged, while "0" stores 0. OK is disabled in both cases
                // because validity is judged from the text.
                _maxEventNumbervalue = value;
                int temp;
                if (int.TryParse(value, out temp))
                {
                    LogEntriesNumber = temp;
                }

                ValidateCommands();
            }
        }

        /// <summary>
        /// The three severity flags do not raise PropertyChanged; they are read only when
        /// ApplySettings runs.
        /// </summary>
        public Boolean IncludeInfo
        {
            get;
            set;
        }

        public Boolean IncludeWarning
        {
            get;
            set;
        }

        public Boolean IncludeErrors
        {
            get;
            set;
        }

        /// <summary>
        /// Checks is current filter is valid
        /// </summary>
        private bool IsFilterValid()
        {
            // The time range is checked only for CustomRange, so a start after the end is ignored
            // for other period types.
            if (LoggedPeriodType == LoggedPeriodType.CustomRange)
            {
                return IsDateTimeRangeValid() && IsMaxNumberOfEventsValid();
            }

            return IsMaxNumberOfEventsValid();
        }

        private bool IsMaxNumberOfEventsValid()
        {
            int intVal;
            if (int.TryParse(_maxEventNumbervalue, out intVal))
            {
                // Zero and negatives fail, e.g. "0" or "-3"; "12" passes.
                return intVal > 0;
            }

            return false;
        }

        private void ValidateCustomTimeRange()
        {
            ValidateCommands();
        }

        /// <summary>
        /// Checks is current start and end are valid
        /// </summary>
        /// <returns>True if start date time is valid. Otherwise</returns>
        private bool IsDateTimeRangeValid()
        {
            // Strict comparison, so an equal start and end count as invalid.
            return CustomStartTime < CustomEndTime;
        }

        private void ApplySettings()
        {
            // Result is set before Close, so a RequestClose handler already sees OK.
            Result = PQZStatus.OK;
            _filter.PeriodType = _periodType;
            _filter.CustomStartTime = CustomStartTime;
            _filter.CustomEndTime = CustomEndTime;

            // Assigning through the setters again raises PropertyChanged and re-evaluates the
            // commands.
            CustomStartTime = _filter.CustomStartTime;
            CustomEndTime = _filter.CustomEndTime;
            _filter.LogEntriesNumber = LogEntriesNumber;

            // Each flag either adds its severity to the filter's set or removes it, so the set
            // ends up matching the three checkboxes.
            if (IncludeErrors)
            {
                _filter.LogSeverityFilter.Add(EventLogSeverity.Error);
            }
            else
            {
                _filter.LogSeverityFilter.Remove(EventLogSeverity.Error);
            }

            if (IncludeInfo)
            {
                _filter.LogSeverityFilter.Add(EventLogSeverity.Info);
            }
            else
            {
                _filter.LogSeverityFilter.Remove(EventLogSeverity.Info);
            }

            if (IncludeWarning)
            {
                _filter.LogSeverityFilter.Add(EventLogSeverity.Warning);
            }
            else
            {
                _filter.LogSeverityFilter.Remove(EventLogSeverity.Warning);
            }

            Close();
        }

        private void ValidateCommands()
        {
            OKCommand.RaiseCanExecuteChanged();
            // Cancel was created without a predicate, so it stays enabled whatever this raises.
            CancelCommand.RaiseCanExecuteChanged();
        }

        public void Cancel()
        {
            // Leaves _filter exactly as the caller passed it.
            Result = PQZStatus.Cancel;
            Close();
        }

        /// <summary>
        /// Invokes <see cref="RequestClose"/> event
        /// </summary>
        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, EventArgs.Empty);
            }
        }

        public PQZStatus Result
        {
            get;
            set;
        }

        public DelegateCommand OKCommand
        {
            get;
            set;
        }

        public DelegateCommand CancelCommand
        {
            get;
            set;
        }

        public bool CanClose
        {
            get { return true; }
        }

        #endregion Methods

        public string Error
        {
            get
            {
                // Null means no object-level error; per-property errors come from the indexer.
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Only the entry-count text is validated: "-5" yields the greater-than-zero
                // message, "abc" the numeric message and "10" null.
                if (columnName == "LogEntriesNumberVal")
                {
                    int intVal;
                    if (int.TryParse(LogEntriesNumberVal, out intVal))
                    {
                        if (intVal <= 0)
                        {
                            return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeGreateThanZero", "Value should be greater than zero");
                        }
                        else
                        {
                            return null;
                        }
                    }
                    return TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_ValueShouldBeNumeric", "Value should be numeric");
                }
                return null;
            }
        }

        #region Fields
        /// <summary>
        /// The caller's filter object, changed in place by ApplySettings.
        /// </summary>
        private EventLogFilter _filter;
        private LoggedPeriodType _periodType;

        private PQZDateTime _start;
        private PQZDateTime _end;
        private string _maxEventNumbervalue;
        #endregion Fields
    }
}
