/*
 * Pairs an enable flag with a date-time value and uses sentinel times for "disabled": turning the
 * flag off saves the current time and writes PQZDateTime.MinValue for the exclude-start parameter
 * or MaxValue for any other. Turning it on restores the saved time, or, if none was saved or it is
 * a sentinel, computes a new one from now or from the OppositeDateTime bound plus or minus seven
 * days. During construction _onInit is set, so the overridden SetEnableDisabled ignores calls
 * while InitPair turns off pairs whose stored time is already a sentinel.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Data.Common.Values;
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using TelroLor;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class DateTimeEnabledPairViewModel : PairedEnabledConfigurationViewModel
    {
        /// <summary>
        /// Time restored on re-enable; starts as the configured value and is replaced each time the
        /// pair is disabled.
        /// </summary>
        private FENROBEXValue<PQZDateTime> _lastValue;
        private bool _onInit;

        public DateTimeEnabledPairViewModel(IClientConfigurationParameterAndValue enableConfiguration, IClientConfigurationParameterAndValue valueConfiguration, IConfigurationDataSource configurations, bool shouldChangesBeIgnored = false, bool isEditable = true)
          :base(enableConfiguration, valueConfiguration, configurations, shouldChangesBeIgnored, isEditable)
        {
            _lastValue = valueConfiguration.ConfigurationValue as FENROBEXValue<PQZDateTime>;
            _onInit = true;
            InitPair();
           _onInit = false;
        }

        private void InitPair()
        {
            // Only an enabled pair holding a sentinel time needs correcting; a disabled pair is
            // left as loaded.
            if (!IsPairEnabled)
                return;

            if (IsDateTimeHasDefaultValueValue())
            {
                EnableConfiguration.SetValue(new FENROBEXValue<bool>(false, FENROBEXType.BOOL),false);
                // Calls the base method directly because the override returns at once while
                // _onInit is set.
                base.SetEnableDisabled(new FENROBEXValue<bool>(false, FENROBEXType.BOOL), true);
                //Since this is inited, and not realy updated. just when creating it, should set to false
                this.Configuration.IsChanged = false;
            }
        }
       

        /// <summary>
        /// The other bound of the range (start for an end, end for a start); when null, new times
        /// are based only on the current time.
        /// </summary>
        public DateTimeEnabledPairViewModel OppositeDateTime { get; set; }

        protected override void SetEnableDisabled(BaseValue value, bool onInit = false)
        {
            if (_onInit)
                return;
                

            FENROBEXValue<bool> valueBoolean = value as FENROBEXValue<bool>;
            
            if (valueBoolean == null)
                return;

            if (valueBoolean.Value)
            {
                EnableDateTimeConfiguration(onInit);
            }
            else
            {
                DisableDateTimeConfiguration(onInit);
            }
        }

        private void DisableDateTimeConfiguration(bool onInit)
        {
            // Saved before the sentinel is written, so re-enabling brings back the user's time.
            SaveLastValue();
            base.SetEnableDisabled(new FENROBEXValue<bool>(false, FENROBEXType.BOOL), onInit);
            if (onInit)
                return;

            PQZDateTime defaultValue;
            // Only the exclude-start parameter counts as a start; any other parameter is treated
            // as an end.
            if (IsStartDateTime())
            {
                defaultValue = PQZDateTime.MinValue;
            }
            else
            {
                defaultValue = PQZDateTime.MaxValue;
            }

            Configuration.SetNewValue(new FENROBEXValue<PQZDateTime>(defaultValue, FENROBEXType.PQZTIME));
        }

        private void SaveLastValue()
        {
            _lastValue = Configuration.Value as FENROBEXValue<PQZDateTime>;
        }

        private void EnableDateTimeConfiguration(bool onInit)
        {
            base.SetEnableDisabled(new FENROBEXValue<bool>(true, FENROBEXType.BOOL), onInit);
            if (onInit)
                return;
            
            if (_lastValue != null)
            {
                // The range check treats values at or below the minimum control time, or from the
                // year-2099 cutoff onward, as sentinels, so a disabled value is never restored as
                // a real time.
                if (IsDateTimeHasDefaultValueValue(_lastValue))
                {
                    if (IsStartDateTime())
                    {
                        _lastValue = new FENROBEXValue<PQZDateTime>(CalculateTheBestStartTime(), FENROBEXType.PQZTIME);
                    }
                    else
                    {
                        _lastValue = new FENROBEXValue<PQZDateTime>(CalculateTheBestEndTime(), FENROBEXType.PQZTIME);
                    }
                }
            }
            else
            {
                if (IsStartDateTime())
                {
                    _lastValue = new FENROBEXValue<PQZDateTime>(CalculateTheBestStartTime(), FENROBEXType.PQZTIME);
                }
                else
                {
                    _lastValue = new FENROBEXValue<PQZDateTime>(CalculateTheBestEndTime(), FENROBEXType.PQZTIME);
                }
            }

            if (_lastValue != null)
            {
                Configuration.SetNewValue(_lastValue);
            }

           
        }

        /// <summary>
        /// End time is seven days after the opposite start if that pair is enabled and holds a
        /// time, otherwise seven days after now; for example, a start on day 10 gives an end on day
        /// 17.
        /// </summary>
        private PQZDateTime CalculateTheBestEndTime()
        {
            if (OppositeDateTime == null)
                return PQZDateTime.UtcNowTelroLor + PQZTimeSpan.FromDays(7);

            if (OppositeDateTime.IsPairEnabled)
            {
                FENROBEXValue<PQZDateTime> oppositeValue = OppositeDateTime.Configuration.Value as FENROBEXValue<PQZDateTime>;
                if (oppositeValue != null)
                {
                    return oppositeValue.Value + PQZTimeSpan.FromDays(7);
                }
                else
                {
                    return GetUTCDateTimeWithoutNano() + PQZTimeSpan.FromDays(7);
                }
            }
            else
            {
                return GetUTCDateTimeWithoutNano() + PQZTimeSpan.FromDays(7);
            }
        }

        /// <summary>
        /// Start time is seven days before the opposite end if that pair is enabled and holds a
        /// time, otherwise now.
        /// </summary>
        private PQZDateTime CalculateTheBestStartTime()
        {
            if (OppositeDateTime == null)
                return PQZDateTime.UtcNowTelroLor;

            if (OppositeDateTime.IsPairEnabled)
            {
                FENROBEXValue<PQZDateTime> oppositeValue = OppositeDateTime.Configuration.Value as FENROBEXValue<PQZDateTime>;
                if (oppositeValue != null)
                {
                    return oppositeValue.Value - PQZTimeSpan.FromDays(7);
                }
                else
                {
                    return GetUTCDateTimeWithoutNano();
                }
            }
            else
            {
                return GetUTCDateTimeWithoutNano();
            }
        }

        /// <summary>
        /// Subtracts the current Nanosecond part, converted with PQZTimeSpan.FromPQZTicks, from the
        /// current UTC time; used only when an opposite bound exists.
        /// </summary>
        private PQZDateTime GetUTCDateTimeWithoutNano()
        {
            var now = PQZDateTime.UtcNowTelroLor;

            now -= PQZTimeSpan.FromPQZTicks(now.Nanosecond);

            return now;
        }

        private bool IsStartDateTime()
        {
            var p = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ExcludeStart);

            return this.Configuration.Parameter.Equals(p);
        }

        /// <summary>
        /// Requires Configuration.Value to be a FENROBEXValue&lt;PQZDateTime&gt;; matches only an
        /// exact equality with the minimum control time or MaxValue, unlike the range-based
        /// overload below.
        /// </summary>
        private bool IsDateTimeHasDefaultValueValue()
        {
            bool defaultvalue = false;
            if (new PQZDateTime((this.Configuration.Value as FENROBEXValue<PQZDateTime>).Value.TicksTelroLor)  == new PQZDateTime(FENROBEXClientGlobals.MIN_CONTROL_PQZ_TIME.TicksTelroLor))
                defaultvalue = true;
            else
                if (new PQZDateTime((this.Configuration.Value as FENROBEXValue<PQZDateTime>).Value.TicksTelroLor) == new PQZDateTime(PQZDateTime.MaxValue.TicksTelroLor))
                defaultvalue = true;

            return defaultvalue;
        }

        private bool IsDateTimeHasDefaultValueValue(FENROBEXValue<PQZDateTime> datetime)
        {
            bool defaultvalue = false;
            // Any time at or before the minimum control time, or at or after midnight on 30
            // December 2099, counts as a sentinel; for example, 31 December 2099 qualifies.
            if (datetime.Value.TicksTelroLor <= FENROBEXClientGlobals.MIN_CONTROL_PQZ_TIME.TicksTelroLor)
                defaultvalue = true;
            else
                if (datetime.Value.TicksTelroLor >= new PQZDateTime(2099, 12, 30, 0, 0, 0).TicksTelroLor)
                defaultvalue = true;

            return defaultvalue;
        }


    }
}
