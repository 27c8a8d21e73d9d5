/*
 * Edits a signed time shift stored as a TimeSpan-typed long tick count, split into
 * day-to-nanosecond fields plus a direction. The sign of the stored value carries the direction:
 * positive means TimeInAdvance, negative means TimeLate, and zero means no shift with editing left
 * off. Each field setter range-checks its input and rebuilds the whole value through
 * UpdateTimeSpan. Switching the direction instead negates the stored ticks without rebuilding. The
 * fields are kept non-negative, so the sign lives only in the option.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.QuerySettings
{
    public class TimeSynchronizationConfigurationViewModel : ConfigurationParameterViewModel
    {
        private int _days;
        private int _hours;
        private int _minutes;
        private int _seconds;
        private int _milliseconds;
        private int _microseconds;
        private int _nanoseconds;
        private TimeShiftOptions _option;
        private bool _enableTSEdit;

        public TimeSynchronizationConfigurationViewModel(Client.Infrastructers.Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false)
            : base(paramValue, shouldChangedBeIgnored)
        {
            if (this.Value != null)
            {
                // Values of another type leave all fields at zero and editing off.
                FENROBEXValue<long> val = Value as FENROBEXValue<long>;

                if (val != null)
                {
                    // A zero value leaves editing off and the option at its default. Otherwise the
                    // sign picks the direction; for example, a positive tick count gives
                    // TimeInAdvance.
                    this._enableTSEdit = val.Value != 0;
                    if (_enableTSEdit)
                    {
                        this._option = val.Value > 0 ? TimeShiftOptions.TimeInAdvance : TimeShiftOptions.TimeLate;
                    }
                    // Each component is taken as an absolute value, so the fields stay
                    // non-negative whatever the sign of the span.
                    PQZTimeSpan tVal = new PQZTimeSpan(val.Value);

                    this._hours = Math.Abs(tVal.Hours);
                    this._minutes = Math.Abs(tVal.Minutes);
                    this._seconds = Math.Abs(tVal.Seconds);
                    this._milliseconds = Math.Abs(tVal.Milliseconds);
                    this._microseconds = Math.Abs(tVal.Microseconds);
                    this._nanoseconds = Math.Abs(tVal.Nanoseconds);
                    this._days = Math.Abs(tVal.Days);
                }
            }
        }

        public bool EnableTimeShift
        {
            get
            {
                return _enableTSEdit;
            }
            // Turning the shift off zeroes every field, stores 0 through UpdateTimeSpan, then
            // notifies each field so the bindings refresh. Turning it on changes no value.
            set
            {
                this._enableTSEdit = value;
                if (!value)
                {
                    this._hours = 0;
                    this._minutes = 0;
                    this._seconds = 0;
                    this._milliseconds = 0;
                    this._microseconds = 0;
                    this._nanoseconds = 0;
                    this._days = 0;
                    UpdateTimeSpan();
                    RaisePropertyChanged("Days");
                    RaisePropertyChanged("Hours");
                    RaisePropertyChanged("Minutes");
                    RaisePropertyChanged("Seconds");
                    RaisePropertyChanged("MilliSeconds");
                    RaisePropertyChanged("MicroSeconds");
                    RaisePropertyChanged("NanoSeconds");
                }
            }
        }

        public TimeShiftOptions TimeShiftOption
        {
            get
            {
                return _option;
            }
            set
            {
                // Changing direction flips the sign of the stored ticks and keeps the magnitude,
                // so 5000 becomes -5000. A zero value needs no flip, and the option is updated
                // even when the value isn't a long.
                if (_option != value)
                {
                    FENROBEXValue<long> bValue = this.Value as FENROBEXValue<long>;
                    if (bValue != null)
                    {
                        try
                        {
                            long tmpVal = -1 * bValue.Value; // Reverse Value ticks into applied value
                            if (tmpVal != 0)
                            {
                                bValue = new FENROBEXValue<long>(tmpVal, FENROBEXType.TimeSpan);
                                this.Value = bValue;
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                    this._option = value;
                }
            }
        }

        /// <summary>
        /// Lists every TimeShiftOptions member with its description for a selection control.
        /// </summary>
        public IEnumerable<ValueAndDescription> Options
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<TimeShiftOptions>();
            }
        }

        public int Days
        {
            get
            {
                return _days;
            }
            set
            {
                // Days accept 0 to 29999. Anything else, negative values included, resets the
                // field to 0 and still rebuilds the value.
                if (value >= 0 && value < 30000)
                {
                    // An equal value skips the rebuild.
                    if (_days != value)
                    {
                        _days = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _days = 0;
                    UpdateTimeSpan();
                }
            }
        }

        public int Hours
        {
            get
            {
                return _hours;
            }
            set
            {
                // Same pattern with an exclusive upper bound of 24, so setting 25 stores 0 hours
                // and rebuilds the value.
                if (value >= 0 && value < 24)
                {
                    if (_hours != value)
                    {
                        _hours = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _hours = 0;
                    UpdateTimeSpan();
                }
            }
        }

        public int Minutes
        {
            get
            {
                return _minutes;
            }
            set
            {
                // Minutes take 0 to 59.
                if(value >= 0 && value < 60)
                {
                    if (_minutes != value)
                    {
                        _minutes = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _minutes = 0;
                    UpdateTimeSpan();
                }
            }
        }

        public int Seconds
        {
            get
            {
                return _seconds;
            }
            set
            {
                // Seconds take 0 to 59.
                if(value >= 0 && value < 60)
                {
                    if (_seconds != value)
                    {
                        _seconds = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _seconds = 0;
                    UpdateTimeSpan();
                }
            }
        }

        public int MilliSeconds
        {
            get
            {
                return _milliseconds;
            }
            set
            {
                // Accepts 0 to 999, as do the microsecond and nanosecond fields.
                if(value >= 0 && value < 1000)
                {
                    if (_milliseconds != value)
                    {
                        _milliseconds = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _milliseconds = 0;
                    UpdateTimeSpan();
                }
            }
        }

        public int MicroSeconds
        {
            get
            {
                return _microseconds;
            }
            set
            {
                if(value >= 0 && value < 1000)
                {
                    if (_microseconds != value)
                    {
                        _microseconds = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _microseconds = 0;
                    UpdateTimeSpan();
                }
            }
        }

        public int NanoSeconds
        {
            get
            {
                return _nanoseconds;
            }
            set
            {
                if(value >= 0 && value < 1000)
                {
                    if (_nanoseconds != value)
                    {
                        _nanoseconds = value;
                        UpdateTimeSpan();
                    }
                }
                else
                {
                    _nanoseconds = 0;
                    UpdateTimeSpan();
                }
            }
        }

        /// <summary>
        /// Sums all fields into one span, applies the sign from the direction, and stores the ticks
        /// as a TimeSpan-typed value. Nanoseconds are added through the raw tick constructor rather
        /// than a From method.
        /// </summary>
        private void UpdateTimeSpan()
        {
            try
            {
                PQZTimeSpan tmpTimeSpan = PQZTimeSpan.FromDays(_days);
                tmpTimeSpan = tmpTimeSpan + PQZTimeSpan.FromHours(_hours) + PQZTimeSpan.FromMinutes(_minutes) + PQZTimeSpan.FromSeconds(_seconds) +
                               PQZTimeSpan.FromMilliseconds(_milliseconds) + PQZTimeSpan.FromMicroseconds(_microseconds) + new PQZTimeSpan(_nanoseconds);

                // Only TimeInAdvance gives a positive value and any other option negates, so one
                // hour with TimeLate is stored as minus one hour's ticks.
                long tmpLong = (_option == TimeShiftOptions.TimeInAdvance ? 1 : -1) * tmpTimeSpan.TicksTelroLor;

                FENROBEXValue<long> value = new FENROBEXValue<long>(tmpLong, FENROBEXType.TimeSpan);

                this.Value = value;
            }
            catch (Exception ex)
            {
                // A failure is logged and the previous Value stays.
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
