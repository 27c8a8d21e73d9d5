/*
 * Flattens one event definition from a ConfigurationParameterAndValueContainer into settable
 * properties. The constructor reads the name, tag and limits and converts every length stored in
 * PQZ ticks to milliseconds through PQZTimeSpan. It then works out DeviationMode and uses it to
 * choose which keys feed ActivateDA, DeactivateDA and CancelDA, and it folds an AndNot or OrNot
 * logic operator into OperatorA. Later steps read values set by earlier ones, so the order of
 * steps matters. GetEventType maps a raw header type id to an event class and is shared with
 * AggEventConfigurationArgs.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using TelroLor;

namespace FENROBEX.Client.SystemModule.Events
{
    public class EventConfigurationArgs
    {
        public EventClassEventConfigEnum EventType { get; set; }
        public string EventName { get; set; }
        public byte UserTag { get; set; }

        /// <summary>
        /// ActivateDA, DeactivateDA and CancelDA hold either absolute values or deviations,
        /// depending on DeviationMode. The constructor fills them near its end.
        /// </summary>
        public float ActivateDA { get; set; }
        public float DeactivateDA { get; set; }
        public float CancelDA { get; set; }

        public float MinDuration { get; set; }
        public float MaxDuration { get; set; }
        /// <summary>
        /// Stays 2 unless the container yields EVT_FIX_MIN_CYCLES_OSCILLATION.
        /// </summary>
        public uint OscilationMinimumCycles { get; set; } = 2;

        public float CancelSwell { get; set; }
        public float DeltaSteadyState { get; set; }

        //additional fields
        public uint EventConfigurationID { get; set; }

        public float ActivateDB { get; set; }
        /// <summary>
        /// Set only inside this assembly, and only when the EVT_FIX_V_VALUE_TH_VALUE read succeeds;
        /// otherwise it stays 0.
        /// </summary>
        public float ActivateV_VALUE { get; internal set; }
        public string SelectedParameter { get; set; }

        public CustomEventOperatorEnum OperatorA { get; set; }
        public DeviationModeEnum DeviationMode { get; set; }
        public ReferenceValueTypeEnum ReferenceType { get; set; }



        public float DeactivateDB { get; set; }
        /// <summary>
        /// Read from EVT_FIX_TH_MAX_ABS_VALUE, the same key as DeltaSteadyState, and left at 0 when
        /// that read fails.
        /// </summary>
        public float DeActivateV_VALUE { get; internal set; }

        public float CancelDB { get; set; }

        public float MinDurationActivate { get; set; }
        public float MinDurationDeactivate { get; set; }
        public float MinDurationCancel { get; set; }
     


        public EventLogicOperatorEnum LogicOperator { get; set; }
        public uint AvgSamples { get; set; }
        /// <summary>
        /// True exactly when the container held a cancel recovery length. MinDurationCancel is
        /// filled only then and otherwise stays 0.
        /// </summary>
        public bool IsCancelationChecked { get; set; }
        public DuplicationFlagEnum DuplicateFlag { get; set; }
        public EventConfigurationArgs(ConfigurationParameterAndValueContainer eventConfigurations)
        {
            EventType = GetEventType(eventConfigurations.GetConfigurationValue<ushort>(StandardConfigurationEnum.EVT_RAW_EVENT_HEADER_TYPE_ID));
            EventName = eventConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.EVT_EVENT_TYPE);
            UserTag = eventConfigurations.GetConfigurationValue<byte>(StandardConfigurationEnum.EVT_TYPE_USER_TAG);


            var length = eventConfigurations.GetConfigurationValue<long>(StandardConfigurationEnum.EVT_FIX_TOT_LENGTH);
            // Lengths arrive as a long count of PQZ ticks and are stored as milliseconds, narrowed
            // from the double TotalMilliseconds to float.
            MinDuration = (float)PQZTimeSpan.FromPQZTicks(length).TotalMilliseconds;

            var maxLength = eventConfigurations.GetConfigurationValue<long>(StandardConfigurationEnum.EVT_FIX_MAX_TOT_LENGTH);
            MaxDuration = (float)PQZTimeSpan.FromPQZTicks(maxLength).TotalMilliseconds;

            // CancelSwell and CancelDB both read EVT_FIX_MAX_CANCEL_VALUE, so they hold the same
            // stored value.
            CancelSwell = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_MAX_CANCEL_VALUE);
            DeltaSteadyState = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_TH_MAX_ABS_VALUE);

            //additional fields
            EventConfigurationID = eventConfigurations.GetConfigurationValue<uint>(StandardConfigurationEnum.EVT_ID);
            float threshold;
            if (eventConfigurations.TryGetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_V_VALUE_TH_VALUE, out threshold))
                this.ActivateV_VALUE = threshold;

            float anotherthreshold;
            if (eventConfigurations.TryGetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_TH_MAX_ABS_VALUE, out anotherthreshold))
                this.DeActivateV_VALUE = anotherthreshold;

            ActivateDB = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_THRESHOLD_FLD);
            SelectedParameter = eventConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.EVT_GENERIC_REFERENCE_TYPE);


            // The raw operator byte is cast without validation. It may be replaced further down
            // once LogicOperator is known, so this read must come first.
            OperatorA = (CustomEventOperatorEnum)eventConfigurations.GetConfigurationValue<byte>(StandardConfigurationEnum.EVT_GENERIC_LOGIC_OPERATOR);
            //deviation mode
            if (eventConfigurations.Contains(StandardConfigurationEnum.EVT_FIX_V_VALUE_TH_VALUE) && eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_V_VALUE_DEVIATION) == 0)
            {
                // Values mode needs two conditions: the absolute threshold key is present and the
                // stored deviation is exactly 0. Example: threshold key present with deviation 0
                // gives Values. Deviation 5 with EVT_IS_PERCENTAGE_V_DEVIATION equal to 1 gives
                // Percentage, and deviation 5 with any other flag gives Default.
                this.DeviationMode = DeviationModeEnum.Values;
            }
            else
            {
                this.DeviationMode = eventConfigurations.GetConfigurationValue<byte>(StandardConfigurationEnum.EVT_IS_PERCENTAGE_V_DEVIATION) == 1 ? DeviationModeEnum.Percentage : DeviationModeEnum.Default;
            }

            this.ReferenceType = (ReferenceValueTypeEnum)eventConfigurations.GetConfigurationValue<byte>(StandardConfigurationEnum.EVT_GENERIC_USE_V_SAMPLING);


            // This check relies on ReferenceType being assigned just above. AvgSamples is read
            // only for a moving-average reference and otherwise stays 0.
            if (this.ReferenceType== ReferenceValueTypeEnum.MovingAverage)
            {
                this.AvgSamples = eventConfigurations.GetConfigurationValue<uint>(StandardConfigurationEnum.EVT_GENERIC_NUM_OF_SAMPLES);
            }
            uint minCycles;
            if (eventConfigurations.TryGetConfigurationValue<uint>(StandardConfigurationEnum.EVT_FIX_MIN_CYCLES_OSCILLATION, out minCycles))
            {
                this.OscilationMinimumCycles = minCycles;
            }


            DeactivateDB = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_HYSTERESIS_FLD);
            CancelDB = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_MAX_CANCEL_VALUE);

            var durationActivate = eventConfigurations.GetConfigurationValue<long>(StandardConfigurationEnum.EVT_FIX_MIN_LENGTH);
            MinDurationActivate = (float)PQZTimeSpan.FromPQZTicks(durationActivate).TotalMilliseconds;

            var durationDeactivate = eventConfigurations.GetConfigurationValue<long>(StandardConfigurationEnum.EVT_FIX_T_ACT_LENGTH);
            MinDurationDeactivate = (float)PQZTimeSpan.FromPQZTicks(durationDeactivate).TotalMilliseconds;

            long PQZTicks;
            if (eventConfigurations.TryGetConfigurationValue<long>(StandardConfigurationEnum.EVT_FIX_CANCEL_RECOVERY_LENGTH,out PQZTicks))
            {
                MinDurationCancel = (float)PQZTimeSpan.FromPQZTicks(PQZTicks).TotalMilliseconds;
                this.IsCancelationChecked = true;
            }
            else
            {
                this.IsCancelationChecked = false;
            }

            this.LogicOperator = (EventLogicOperatorEnum)eventConfigurations.GetConfigurationValue<byte>(StandardConfigurationEnum.EVT_LOGIC);

            // OperatorA is replaced for four pairings only and otherwise keeps its raw value.
            // Example: AndNot with MoreOrEqual becomes AndNot_IsLess, and AndNot with Less becomes
            // AndNot_IsLessOrEqual. OrNot with More becomes OrNot_IsMore, and OrNot with
            // LessOrEqual becomes OrNot_IsMoreOrEqual. AndNot with More stays More.
            if (LogicOperator == EventLogicOperatorEnum.AndNot)
            {
                if (OperatorA == CustomEventOperatorEnum.MoreOrEqual)
                {
                    OperatorA = CustomEventOperatorEnum.AndNot_IsLess;
                }
                else if (OperatorA == CustomEventOperatorEnum.Less)
                {
                    OperatorA = CustomEventOperatorEnum.AndNot_IsLessOrEqual;
                }
            }
            else if (LogicOperator == EventLogicOperatorEnum.OrNot)
            {
                if (OperatorA == CustomEventOperatorEnum.More)
                {
                    OperatorA = CustomEventOperatorEnum.OrNot_IsMore;
                }
                else if (OperatorA == CustomEventOperatorEnum.LessOrEqual)
                {
                    OperatorA = CustomEventOperatorEnum.OrNot_IsMoreOrEqual;
                }
            }

            // Uses the DeviationMode set earlier. Values mode reads the absolute keys, so
            // ActivateDA matches ActivateV_VALUE and DeactivateDA matches DeActivateV_VALUE when
            // those reads succeeded. Percentage and Default both read the deviation keys and
            // differ only in DeviationMode.
            if (this.DeviationMode == DeviationModeEnum.Values)
            {
                ActivateDA = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_V_VALUE_TH_VALUE);
                DeactivateDA = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_TH_MAX_ABS_VALUE);
                CancelDA = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_GENERIC_CANCEL_VALUE);
            }
            else
            {
                ActivateDA = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_V_VALUE_DEVIATION);
                DeactivateDA = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_TH_MAX_RELATIVE_VALUE);
                CancelDA = eventConfigurations.GetConfigurationValue<float>(StandardConfigurationEnum.EVT_FIX_CANCEL_DEVIATION);
            }



            DuplicateFlag = (DuplicationFlagEnum)eventConfigurations.GetConfigurationValue<byte>(StandardConfigurationEnum.DUPLICATE_FLAG);
        }

        /// <summary>
        /// Returns a specific class for twelve listed raw ids and AggEvent for every other value,
        /// so 40000 and an unlisted id such as 12345 give the same result. Example: 30013 returns
        /// Interruption and 30003 returns Swell.
        /// </summary>
        internal static EventClassEventConfigEnum GetEventType(ushort eventId)
        {
            switch (eventId)
            {
                case 30000:
                    {
                        return EventClassEventConfigEnum.Dip_Swell;
                    }

                case 30001:
                    {
                        return EventClassEventConfigEnum.Dip;
                    }
                case 30002:
                    {
                        return EventClassEventConfigEnum.OverDeviationDip;
                    }
                case 30013:
                    {
                        return EventClassEventConfigEnum.Interruption;
                    }
                case 30003:
                    {
                        return EventClassEventConfigEnum.Swell;
                    }
                case 30015:
                    {
                        return EventClassEventConfigEnum.Transient_Oscilation;
                    }
                case 30016:
                    {
                        return EventClassEventConfigEnum.Transient_Peak;
                    }
                case 30020:
                    {
                        return EventClassEventConfigEnum.TransientRMS;
                    }
                case 30021:
                    {
                        return EventClassEventConfigEnum.RVC;
                    }
                case 30022:
                    {
                        return EventClassEventConfigEnum.LongRMSVariation;
                    }
                case 40000:
                    {
                        return EventClassEventConfigEnum.AggEvent;
                    }
                case 40033:
                    {
                        return EventClassEventConfigEnum.InRushEvent;
                    }
            }
            return EventClassEventConfigEnum.AggEvent;
        }
    }
}
