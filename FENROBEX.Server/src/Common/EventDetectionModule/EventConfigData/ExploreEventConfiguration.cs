/*
 * Turns one event's entry in a keyed configuration container into typed event-detection settings.
 * Each value is either stored, replaced by a default, or rejected with an exception. The container
 * constructor works in stages. It reads the general event flags first, then the start, end,
 * optional cancel and pre-start stage parameters into locals. A final switch on SubEngineType
 * decides which EventDetection objects are built from those locals and which of their settings are
 * forced. For VoltageDipComplexFlag it also builds a two-level threshold table through
 * FromFloatToValRange. The field-by-field constructor stores its arguments unchanged, and Clone
 * uses it to make a copy with freshly cloned detection stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;

namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
    /// <summary>
    /// After construction only ConfigID, IsSharedEvent and IsEventPreDetectionAvailable can still
    /// change, because they are the only properties with public setters; every other property is
    /// fixed by one of the two constructors.
    /// </summary>
    public class ExploreEventConfiguration
    {
        #region Props

        public UInt32 ConfigID { get; set; }

        /// <summary>
        /// Assigned only by the container constructor. The field-by-field constructor does not take
        /// it, so instances built there, including every result of Clone, leave it null.
        /// </summary>
        public ConfigurationParameterAndValueContainer Configurations { get; private set; }

        public EventCreatingStatusEnum EventsStatusType { get; private set; }

        public Byte UserTagClassification { get; private set; }

        /// <summary>
        /// When the container has no description key the container constructor stores an empty
        /// string rather than null.
        /// </summary>
        public string EventDesc { get; private set; } // v1.9

        /// <summary>
        /// Neither constructor requires this. The container constructor sets it only when the key
        /// exists, otherwise it stays false. Clone copies it after construction because the
        /// field-by-field constructor has no parameter for it.
        /// </summary>
        public bool IsSharedEvent { get; set; } // v6

        public bool IsEventIsAggregated { get; private set; } // Like Under v - Not define now

        public bool IsNeededSendStartNotify { get; private set; }

        public bool IsNeededSendEndNotify { get; private set; }

        public bool IsNeededStartWaveformCapture { get; private set; }

        public bool IsNeededEndWaveformCapture { get; private set; }

        public bool IsNeededStartEvent { get; private set; } // v.1.9

        public bool IsNeededEndEvent { get; private set; } // v.1.9

        /// <summary>
        /// The container constructor has no else branch for this key, so a missing entry leaves the
        /// property at false.
        /// </summary>
        public bool IsCanBeStartEvent { get; private set; } // v7

        public EventClass EventClassType { get; private set; }

        /// <summary>
        /// A missing key yields int.MaxValue, the largest possible threshold.
        /// </summary>
        public int EventCountPerMinuteThreshold { get; private set; }

        public SubEngineEnum SubEngineType { get; private set; }

        /// <summary>
        /// When true, the container constructor accepts a configuration with no event class, and
        /// EventClassType then keeps the enum's zero value.
        /// </summary>
        public bool IsClassDynamic { get; private set; }

        /// <summary>
        /// Together with the two range properties below, this is read with defaults that span the
        /// whole UInt32 range (Low 0, High UInt32.MaxValue) when the keys are absent.
        /// </summary>
        public DuplicationFlagEnum DuplicationTypeFlag { get; private set; }

        public UInt32 HighDuplicationRange { get; private set; } // v.1.9

        public UInt32 LowDuplicationRange { get; private set; } // v.1.9

        /// <summary>
        /// When this is true, the container constructor requires both condition range values below
        /// and throws if either is missing.
        /// </summary>
        public bool IsEventConditionedEnabled { get; private set; } // v.1.6

        /// <summary>
        /// Resolved from a stored code string by parsing it into a StandardConfigurationEnum member
        /// and looking that member up in StandardConfigurationMapping.Instance; null when the code
        /// key is absent.
        /// </summary>
        public ConfigurationParameterBase EventConditionConfiguration { get; private set; } // v.1.9

        /// <summary>
        /// If the range end key is missing and conditioning is disabled, the constructor does not
        /// assign this property, so it keeps the float default 0 rather than NaN.
        /// </summary>
        public float HighConditionVal { get; private set; } // v.1.6

        public float LowConditionVal { get; private set; } // v.1.6

        public EventDetection StartEventDetection { get; private set; }

        public EventDetection EndEventDetection { get; private set; }

        /// <summary>
        /// Null unless the sub engine branch builds a list. ValErrorVoltReference builds one only
        /// when a cancel code exists, and RapidVoltageChange builds it in every case. Clone checks
        /// for null before copying.
        /// </summary>
        public List<EventDetection> CancelEventList { get; private set; }

        /// <summary>
        /// Built by each branch of the container constructor's switch, even when
        /// IsEventPreDetectionAvailable ends up false.
        /// </summary>
        public EventDetection StartEventPreDetection { get; private set; }

        public bool IsEventPreDetectionAvailable { get; set; }

        /// <summary>
        /// Has a private setter but no constructor parameter; Clone assigns it directly after
        /// calling the field-by-field constructor, and in the container constructor it must be read
        /// before the two duration-unit flags derived from it.
        /// </summary>
        public EventDetectionTimeFormatEnum TimeFormatEnum { get; private set; }

        /// <summary>
        /// Defaults to long.MaxValue when unconfigured, so any measured duration compares below it.
        /// </summary>
        public long MaximumEventDuration { get; private set; }

        public long MinimumEventDuration { get; private set; }

        /// <summary>
        /// Not read from the container; both this and IsMinEventDurationInTicks are derived from
        /// TimeFormatEnum.
        /// </summary>
        public bool IsMaxEventDurationInTicks { get; private set; }

        public bool IsMinEventDurationInTicks { get; private set; }

        /// <summary>
        /// The container constructor inverts the stored byte, so a stored 0 makes this true. A
        /// missing key gives false.
        /// </summary>
        public bool IsMagnitudeIsPeak { get; private set; } // 0x3C67: 15463: True means the magintude is peaks - false means average.

        public bool IsDeviationIsPercent { get; private set; } // 0x3C68: 15464: True means the deviation is percent (default) - false means magnitude.

        /// <summary>
        /// Filled only by the VoltageDipComplexFlag branch. Clone passes the same instance to the
        /// copy, so both configurations share one table.
        /// </summary>
        public NominalToThresholds NominalToThresholdsIEEE519 { get; private set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Stores every argument exactly as given, with no defaults, validation or inversion.
        /// Configurations and TimeFormatEnum are not parameters, so callers set TimeFormatEnum
        /// themselves, as Clone does. The argument order is minimum before maximum duration, low
        /// before high duplication range, and low before high condition value. Positional callers
        /// must keep that order.
        /// </summary>
        public ExploreEventConfiguration(UInt32 configID, EventCreatingStatusEnum eventsStatusType,
            byte userTagClassification, string eventDesc,
            bool isEventIsAggregated, bool isNeededSendStartNotify, bool isNeededSendEndNotify,
            bool isNeededStartWaveformCapture,
            bool isNeededEndWaveformCapture, bool isNeededStartEvent, bool isNeededEndEvent,
            SubEngineEnum subEngineType, bool isClassDynamic, EventDetection startEventDetection,
            EventDetection endEventDetection, List<EventDetection> cancelEventList,
            EventDetection startEventPreDetection, bool isEventPreDetectionAvailable,
            long minimumEventDuration,
            long maximumEventDuration, bool isMinEventDurationInTicks, bool isMaxEventDurationInTicks,
            bool isMagnitudeIsPeakOrAverage, bool isDeviationIsPercentOrMagnitude,
            EventClass eventClassType, DuplicationFlagEnum duplicationTypeFlag,
            UInt32 lowDuplicationRange, UInt32 highDuplicationRange,
            bool isEventConditionedEnabled,
            ConfigurationParameterBase eventConditionConfiguration,
            float lowConditionVal, float highConditionVal, int eventCountPerMinuteThreshold,
            bool isCanBeStartEvent, NominalToThresholds nominalToThresholdsIEEE519 = null)
        {
            ConfigID = configID;
            DuplicationTypeFlag = duplicationTypeFlag;
            HighDuplicationRange = highDuplicationRange;
            LowDuplicationRange = lowDuplicationRange;
            IsEventConditionedEnabled = isEventConditionedEnabled;
            EventConditionConfiguration = eventConditionConfiguration;
            HighConditionVal = highConditionVal;
            LowConditionVal = lowConditionVal;
            EventCountPerMinuteThreshold = eventCountPerMinuteThreshold;

            EventsStatusType = eventsStatusType;
            UserTagClassification = userTagClassification; // v.1.4
            EventDesc = eventDesc; // v.1.9
            IsEventIsAggregated = isEventIsAggregated;
            IsNeededSendStartNotify = isNeededSendStartNotify;
            IsNeededSendEndNotify = isNeededSendEndNotify;
            IsNeededStartWaveformCapture = isNeededStartWaveformCapture;
            IsNeededEndWaveformCapture = isNeededEndWaveformCapture;
            IsNeededStartEvent = isNeededStartEvent;
            IsNeededEndEvent = isNeededEndEvent;
            EventClassType = eventClassType;
            StartEventDetection = startEventDetection;
            EndEventDetection = endEventDetection;
            CancelEventList = cancelEventList;
            StartEventPreDetection = startEventPreDetection;
            SubEngineType = subEngineType;
            IsClassDynamic = isClassDynamic;
            IsEventPreDetectionAvailable = isEventPreDetectionAvailable; // v.4
            MaximumEventDuration = maximumEventDuration;
            MinimumEventDuration = minimumEventDuration; // v.3
            IsMaxEventDurationInTicks = isMaxEventDurationInTicks;
            IsMinEventDurationInTicks = isMinEventDurationInTicks;
            // Unlike the container constructor, no inversion is applied here: true passed in means
            // peak and percent respectively.
            IsMagnitudeIsPeak = isMagnitudeIsPeakOrAverage;
            IsDeviationIsPercent = isDeviationIsPercentOrMagnitude;
            IsCanBeStartEvent = isCanBeStartEvent;
            NominalToThresholdsIEEE519 = nominalToThresholdsIEEE519;
        }

        /// <summary>
        /// Reads keys in a fixed order because later steps depend on earlier ones. TimeFormatEnum
        /// feeds the duration-unit flags, IsClassDynamic decides whether the class is required, and
        /// SubEngineType selects the reference parameter kind and the final switch branch. Missing
        /// mandatory keys throw ArgumentException: the ID, the start and end codes, the start and
        /// end reference types, a non-dynamic class, or a cancel reference type when a cancel code
        /// exists. Missing condition range values throw Exception when conditioning is enabled.
        /// </summary>
        public ExploreEventConfiguration(ConfigurationParameterAndValueContainer configurations)
        {
            Configurations = configurations;
            uint configID;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_GROUP_EVENT_CONFIG_ID,
                out configID))
            {
                ConfigID = configID;
            }
            else
            {
                // This error will be set from the eventEngine outside.
                throw new ArgumentException("Events Configuration Must Hold Event Configuration ID");
            }

            byte eventsStatusType;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_CREATE_TYPE,
                out eventsStatusType))
            {
                // The byte is cast without a range check, so a number that is not a defined member
                // is stored as that numeric enum value.
                EventsStatusType = (EventCreatingStatusEnum) eventsStatusType;
            }
            else
            {
                EventsStatusType = EventCreatingStatusEnum.Active; // Default Configuration Value: 1 -Actives  
            }

            byte isEventIsAggregated;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_IS_AGGREGATED,
                out isEventIsAggregated))
            {
                // Exact comparison with 1: a stored 2 yields false here, while the notify and
                // waveform flags below use Convert.ToBoolean and would treat the same 2 as true.
                IsEventIsAggregated = (isEventIsAggregated == 1);
            }
            else
            {
                IsEventIsAggregated = false;
            }

            byte userTagClassification;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_USER_TAG_CLASSIFICATION,
                out userTagClassification))
            {
                UserTagClassification = userTagClassification;
            }
            else
            {
                UserTagClassification = 0;
            }

            string eventDesc;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_DESCRIPTION,
                out eventDesc))
            {
                EventDesc = eventDesc;
            }
            else
            {
                EventDesc = "";
            }

            // This block must run before the duration reads below, since IsMinEventDurationInTicks
            // and IsMaxEventDurationInTicks are chosen from the value it sets.
            TimeFormatEnum = EventDetectionTimeFormatEnum.TimeFormatState; //Default as in v6.6.016
            byte timeFormatEnum;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_TIME_FORMAT,
                out timeFormatEnum))
            {
                TimeFormatEnum = (EventDetectionTimeFormatEnum) timeFormatEnum;
            }
            else
            {
                TimeFormatEnum = EventDetectionTimeFormatEnum.TimeFormatState; //Default as in v6.6.016
            }

            bool isSharedEvent;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_IS_SHARED_EVENT,
                out isSharedEvent))
            {
                IsSharedEvent = isSharedEvent;
            }

            // Read before the event class because the class lookup below only throws when this
            // flag is false.
            byte isClassDynamic;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENT_CLASS_TYPE_BY_RULE_RANGE_AND_DURATION,
                out isClassDynamic))
            {
                IsClassDynamic = (isClassDynamic == 1);
            }
            else
            {
                IsClassDynamic = false;
            }

            UInt16 eventClassType;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_CLASS,
                out eventClassType))
            {
                EventClassType = (EventClass) eventClassType;
            }
            else if (!IsClassDynamic) // if dynamic - No configuration is needed
            {
                throw new ArgumentException("Events Configuration Must Hold Event Event Class"); // Not Exists In v6.6.016
            }

            bool isCanBeStartEvent; 
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_IS_CAN_BES_TART_EVENT,
                out isCanBeStartEvent))
            {
                IsCanBeStartEvent = isCanBeStartEvent;
            }

            int eventCountPerMinuteThreshold;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_NOTI_EVENT_COUNT_PER_MINUTE_THRESHOLD,
                out eventCountPerMinuteThreshold))
            {
                EventCountPerMinuteThreshold = eventCountPerMinuteThreshold;
            }
            else
            {
                EventCountPerMinuteThreshold = int.MaxValue;
            }

            byte isNeededSendStartNotify;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_NOTI_START_EVENT_NOTIFY,
                out isNeededSendStartNotify))
            {
                // Convert.ToBoolean on a byte gives true for any nonzero value, so 1, 2 or 255 all
                // enable the notification.
                IsNeededSendStartNotify = Convert.ToBoolean(isNeededSendStartNotify);
            }
            else
            {
                IsNeededSendStartNotify = false;
            }

            byte isNeededSendEndNotify;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_NOTI_END_EVENT_NOTIFY,
                out isNeededSendEndNotify))
            {
                IsNeededSendEndNotify = Convert.ToBoolean(isNeededSendEndNotify);
            }
            else
            {
                IsNeededSendEndNotify = false;
            }

            byte isNeededStartWaveformCapture;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_WAV_TAKE_WAVEFORM_FRAGMENT_ON_START, out isNeededStartWaveformCapture))
            {
                IsNeededStartWaveformCapture = Convert.ToBoolean(isNeededStartWaveformCapture);
            }
            else
            {
                IsNeededStartWaveformCapture = false;
            }

            byte isNeededEndWaveformCapture;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_WAV_TAKE_WAVEFORM_FRAGMENT_ON_END, out isNeededEndWaveformCapture))
            {
                IsNeededEndWaveformCapture = Convert.ToBoolean(isNeededEndWaveformCapture);
            }
            else
            {
                IsNeededEndWaveformCapture = false;
            }

            byte isNeededStartEvent;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_ON_START_EVENT,
                out isNeededStartEvent))
            {
                IsNeededStartEvent = Convert.ToBoolean(isNeededStartEvent);
            }
            else
            {
                IsNeededStartEvent = false;
            }

            byte isNeededEndEvent;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EVENT_ON_END_EVENT,
                out isNeededEndEvent))
            {
                IsNeededEndEvent = Convert.ToBoolean(isNeededEndEvent);
            }
            else
            {
                IsNeededEndEvent = false;
            }

            byte subEngineType;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENTS_SUBENGINE_TYPE_EDIT_ONLY,
                out subEngineType))
            {
                SubEngineType = (SubEngineEnum) subEngineType;
            }
            else
            {
                // The default ValErrorVoltReference matters beyond this property. It selects the
                // measurement-or-configuration reference branches for every stage and the first
                // case of the final switch.
                SubEngineType = SubEngineEnum.ValErrorVoltReference;
            }

            long minimumEventDuration;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENT_MINIMUM_EVENT_DURATION, out minimumEventDuration))
            {
                MinimumEventDuration = minimumEventDuration;
            }
            else
            {
                MinimumEventDuration = 0;
            }

            // Only TimeFormatState maps to ticks. Every other time format value, including
            // undefined numbers cast from the byte, maps to samples.
            if (TimeFormatEnum == EventDetectionTimeFormatEnum.TimeFormatState)
            {
                IsMinEventDurationInTicks = true; // Default value - 0x0 - ticks (by seconds and by ms - as v6.6.016).
            }
            else
            {
                IsMinEventDurationInTicks = false; // By Samples.
            }

            long maximumEventDuration;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENT_MAXIMUM_EVENT_DURATION, out maximumEventDuration))
            {
                MaximumEventDuration = maximumEventDuration;
            }
            else
            {
                // A missing maximum is replaced by long.MaxValue, while a missing minimum above
                // becomes 0, so the default window accepts every duration.
                MaximumEventDuration = long.MaxValue;
            }

            if (TimeFormatEnum == EventDetectionTimeFormatEnum.TimeFormatState)
            {
                IsMaxEventDurationInTicks = true; // Default value - 0x0 - ticks (by seconds and by ms - as v6.6.016).
            }
            else
            {
                IsMaxEventDurationInTicks = false;
            }

            byte isMagnitudeIsPeakOrAverage;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENT_MAGNITUDE_IS_PEAK_OR_AVERAGE, out isMagnitudeIsPeakOrAverage))
            {
                // Inverted encoding: stored 0 means peak, any other byte means average, and a
                // missing key means average.
                IsMagnitudeIsPeak = isMagnitudeIsPeakOrAverage == 0;
            }
            else
            {
                IsMagnitudeIsPeak = false;
            }

            byte isDeviationIsPercentOrMagnitude;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENT_DEVIATION_IS_PERCENT_OR_MAGNITUDE,
                out isDeviationIsPercentOrMagnitude))
            {
                // Same inverted encoding as the peak flag, but a missing key gives true (percent),
                // the opposite of the peak default.
                IsDeviationIsPercent = isDeviationIsPercentOrMagnitude == 0;
            }
            else
            {
                IsDeviationIsPercent = true;
            }

            byte duplicationTypeFlag;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EVENT_DUPLICATION_EVENT_TYPE_FLAG, out duplicationTypeFlag))
            {
                DuplicationTypeFlag = (DuplicationFlagEnum) duplicationTypeFlag;
            }
            else
            {
                DuplicationTypeFlag = DuplicationFlagEnum.WithTimeRange;
            }

            UInt32 lowDuplicationRange;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_DUPLICATION_TIME_EVENT_TYPE_FLAG_RANGE_START, out lowDuplicationRange))
            {
                LowDuplicationRange = lowDuplicationRange;
            }
            else
            {
                LowDuplicationRange = 0; // DEFAULT VALUE - AS PER V7
            }
            UInt32 highDuplicationRange;
            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_DUPLICATION_TIME_EVENT_TYPE_FLAG_RANGE_END, out highDuplicationRange))
            {
                HighDuplicationRange = highDuplicationRange;
            }
            else
            {
                // Paired with LowDuplicationRange's default of 0, a configuration without either
                // key covers the full UInt32 range.
                HighDuplicationRange = UInt32.MaxValue;
            }

            byte isEventConditionedEnabled;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CONDITIONED_IS_ENABLED,
                out isEventConditionedEnabled))
            {
                IsEventConditionedEnabled = Convert.ToBoolean(isEventConditionedEnabled);
            }
            else
            {
                IsEventConditionedEnabled = false;
            }

            string x58123STDEVCONDITIONEDREFSTYPE;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CONDITIONED_REF_CODE,
                out x58123STDEVCONDITIONEDREFSTYPE))
            {
                StandardConfigurationEnum conditionedRefEnum;
                // Enum.TryParse accepts a member name or a numeric string, and the parsed member
                // is then used as the key into StandardConfigurationMapping.Instance.
                Enum.TryParse(x58123STDEVCONDITIONEDREFSTYPE, out conditionedRefEnum);
                EventConditionConfiguration = StandardConfigurationMapping.Instance[conditionedRefEnum];
            }
            else
            {
                EventConditionConfiguration = null;
            }

            float lowConditionVal = Single.NaN;

            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EV_CONDITIONED_VAL_RANGE_START,
                out lowConditionVal))
            {
                // The range start is mandatory only while conditioning is enabled; the enabled
                // flag is read above, so that read must stay before this check.
                LowConditionVal = lowConditionVal;
            }
            else
            {
                // Because event range depend on ConditioningVal being in a specific range:
                if (IsEventConditionedEnabled)
                {
                    throw new Exception("STD_EV_CONDITIONED_VAL_RANGE_START without value");
                }
            }

            float highConditionVal = float.NaN;

            if (configurations.TryGetConfigurationValue(
                StandardConfigurationEnum.STD_LOCAL_EV_CONDITIONED_VAL_RANGE_END,
                out highConditionVal))
            {
                HighConditionVal = highConditionVal;
            }
            else
            {
                // Because event range depend on ConditioningVal being in a specific range:
                if (IsEventConditionedEnabled)
                {
                    throw new Exception("STD_EV_CONDITIONED_VAL_RANGE_END without value");
                }
            }

            //Start Event Common parameters
            string x58112STD_EV_START_XCODE;
            // The start code is mandatory and is passed unchanged as the first argument of
            // StartEventDetection in every switch branch.
            if (!configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_XCODE,
                out x58112STD_EV_START_XCODE))
            {
                // This error will be set from the eventEngine outside.
                throw new ArgumentException("Events Configuration Must Hold Event X Code");
            }

            byte x58116STDEVSTARTREDTYPE;
            ReferenceTypeEnum startReferenceType;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_REF_TYPE,
                out x58116STDEVSTARTREDTYPE))
            {
                startReferenceType = (ReferenceTypeEnum) x58116STDEVSTARTREDTYPE;
            }
            else
            {
                // This error will be set from the eventEngine outside.
                throw new ArgumentException("Events Configuration Must Hold Reference Type");
            }

            MeasurementParameterBase startMeasurementParameter = null; // Either this
            ConfigurationParameterBase startConfigurationParameter = null; // Or this
            // Because && binds tighter than ||, this reads as (ValErrorVoltReference with Scope)
            // or OscillationCapture or NPlusOneEvent or NPlusOneEventAtt. Those cases take a
            // measurement parameter. ValErrorVoltReference with Config, or VoltageDipComplexFlag,
            // takes a configuration parameter instead. Any other combination leaves both null. The
            // same split is repeated for the end, cancel and pre-start stages.
            if (SubEngineType == SubEngineEnum.ValErrorVoltReference && startReferenceType == ReferenceTypeEnum.Scope ||
                SubEngineType == SubEngineEnum.OscillationCapture ||
                SubEngineType == SubEngineEnum.NPlusOneEvent || SubEngineType == SubEngineEnum.NPlusOneEventAtt)
            {
                string x58117STDEVSTARTREDCODE; // Code to conf parameter
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_REF_CODE,
                    out x58117STDEVSTARTREDCODE))
                {
                    // At most one of the two reference locals becomes non-null, and both stay null
                    // when the reference code key is missing even in a matching branch.
                    startMeasurementParameter =
                        MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(x58117STDEVSTARTREDCODE);
                }
            }
            else if (SubEngineType == SubEngineEnum.ValErrorVoltReference &&
                     startReferenceType == ReferenceTypeEnum.Config ||
                     SubEngineType == SubEngineEnum.VoltageDipComplexFlag)
            {
                string x58117STDEVSTARTREDCODE; // Code to conf parameter
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_REF_CODE,
                    out x58117STDEVSTARTREDCODE))
                {
                    startConfigurationParameter =
                        ConfigurationParametersUtils.GetConfigurationBase(x58117STDEVSTARTREDCODE);
                }
            }

            float x58114STDEVSTARTVAL = Single.NaN;
            // If MeasurementQuantity - this value is used where is no 3phase.
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_VAL, out x58114STDEVSTARTVAL);

            UInt32 x58115STDEVSTARTPERSISTENCEDURATION = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_PERSISTENCE_DURATION,
                out x58115STDEVSTARTPERSISTENCEDURATION);

            // Use reference as AND instead of OR
            bool isUseReferenceStart = true;
            byte x58124STDEVSTARTUSEREF;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_USE_REF,
                out x58124STDEVSTARTUSEREF))
            {
                // Inverted byte: a stored 0 sets the flag true, any other value sets it false, and
                // a missing key keeps it true. The end, cancel and pre-start stages use the same
                // encoding.
                isUseReferenceStart = x58124STDEVSTARTUSEREF == 0;
            }

            float x58118STDEVSTARTMAXOFVAL = float.NaN;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_MAX_TRESH,
                out x58118STDEVSTARTMAXOFVAL);

            float x58119STDEVSTARTMINOFVAL = float.NaN;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_MIN_TRESH,
                out x58119STDEVSTARTMINOFVAL);

            // The start minimum and maximum comparisons both default to AboveOrEqual when their
            // bytes are absent; a present byte is cast without range checking.
            DeviationEqualityEnum x58121STDEVSTARTMIN = DeviationEqualityEnum.AboveOrEqual;
            byte x58834STDEVSTARTMIN;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_MIN_EQUALITY,
                out x58834STDEVSTARTMIN))
            {
                x58121STDEVSTARTMIN = (DeviationEqualityEnum) x58834STDEVSTARTMIN;
            }

            DeviationEqualityEnum x58122STDEVSTARTMAX = DeviationEqualityEnum.AboveOrEqual;
            byte x58835STDEVSTARTMAX;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_MAX_EQUALITY,
                out x58835STDEVSTARTMAX))
            {
                x58122STDEVSTARTMAX = (DeviationEqualityEnum) x58835STDEVSTARTMAX;
            }

            // The start logic defaults to AOnly, whereas the end, cancel and pre-start logic types
            // default to ANotB.
            LogicBetweenOperatorsEnum x58125STDEVSTARTLOGICTYPE = LogicBetweenOperatorsEnum.AOnly;
            byte x58125STDEVSTARTLLOGICTYPE;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_LOGIC_TYPE,
                out x58125STDEVSTARTLLOGICTYPE))
            {
                x58125STDEVSTARTLOGICTYPE = (LogicBetweenOperatorsEnum) x58125STDEVSTARTLLOGICTYPE;
            }

            long x58126STDEVSTARTMINIMUMDURATION = 1;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_START_MINIMUM_DURATION,
                out x58126STDEVSTARTMINIMUMDURATION);

            //End Event Common parameters
            string x58143STD_EV_START_XCODE;
            // The end code is mandatory like the start code, and it reuses the same exception
            // message, so the message alone does not say which of the two was missing.
            if (!configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_XCODE,
                out x58143STD_EV_START_XCODE))
            {
                // This error will be set from the eventEngine outside.
                throw new ArgumentException("Events Configuration Must Hold Event X Code");
            }

            byte x58147STDEVENDREFTYPE;
            ReferenceTypeEnum endReferenceType;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_REF_TYPE,
                out x58147STDEVENDREFTYPE))
            {
                endReferenceType = (ReferenceTypeEnum) x58147STDEVENDREFTYPE;
            }
            else
            {
                // This error will be set from the eventEngine outside.
                throw new ArgumentException("Events Configuration Must Hold Reference Type");
            }

            MeasurementParameterBase endMeasurementParameter = null; // Either this
            ConfigurationParameterBase endConfigurationParameter = null; // Or this
            if (SubEngineType == SubEngineEnum.ValErrorVoltReference && endReferenceType == ReferenceTypeEnum.Scope ||
                SubEngineType == SubEngineEnum.OscillationCapture ||
                SubEngineType == SubEngineEnum.NPlusOneEvent || SubEngineType == SubEngineEnum.NPlusOneEventAtt)
            {
                string x58148STDEVENDREFCODE; // Code to conf parameter
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_REF_CODE,
                    out x58148STDEVENDREFCODE))
                {
                    endMeasurementParameter =
                        MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(x58148STDEVENDREFCODE);
                }
            }
            else if (SubEngineType == SubEngineEnum.ValErrorVoltReference && endReferenceType == ReferenceTypeEnum.Config ||
                     SubEngineType == SubEngineEnum.VoltageDipComplexFlag)
            {
                string x58148STDEVENDREFCODE; // Code to conf parameter
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_REF_CODE,
                    out x58148STDEVENDREFCODE))
                {
                    endConfigurationParameter =
                        ConfigurationParametersUtils.GetConfigurationBase(x58148STDEVENDREFCODE);
                }
            }

            float x58145STDEVENDVAL = Single.NaN;
            // If MeasurementQuantity - this value is used where is no 3phase.
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_VAL, out x58145STDEVENDVAL);

            UInt32 x58146STDEVENDPERSISTENCEDURATION = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_PERSISTENCE_DURATION,
                out x58146STDEVENDPERSISTENCEDURATION);

            // Use reference as AND instead of OR
            bool isUseReferenceEnd = true;
            byte x58155STDEVENDUSEREF;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_USE_REF,
                out x58155STDEVENDUSEREF))
            {
                isUseReferenceEnd = x58155STDEVENDUSEREF == 0;
            }

            float x58149STDEVENDMAXOFVAL = float.NaN;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_MAX_TRESH, out x58149STDEVENDMAXOFVAL);

            float x58150STDEVENDMINOFVAL = float.NaN;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_MIN_TRESH, out x58150STDEVENDMINOFVAL);

            DeviationEqualityEnum x58152STDEVENDMIN = DeviationEqualityEnum.AboveOrEqual;
            byte x58851STDEVENDMIN;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_MIN_EQUALITY,
                out x58851STDEVENDMIN))
            {
                x58152STDEVENDMIN = (DeviationEqualityEnum) x58851STDEVENDMIN;
            }

            DeviationEqualityEnum x58153STDEVENDMAX = DeviationEqualityEnum.AboveOrEqual;
            byte x58851STDEVENDMAX;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_MAX_EQUALITY,
                out x58851STDEVENDMAX))
            {
                x58153STDEVENDMAX = (DeviationEqualityEnum) x58851STDEVENDMAX;
            }

            // The end logic default differs from the start stage: ANotB here versus AOnly for the
            // start.
            LogicBetweenOperatorsEnum x58156STDEVENDLOGICTYPE = LogicBetweenOperatorsEnum.ANotB;
            byte x58156STDEVENDLLOGICTYPE;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_LOGIC_TYPE,
                out x58156STDEVENDLLOGICTYPE))
            {
                x58156STDEVENDLOGICTYPE = (LogicBetweenOperatorsEnum) x58156STDEVENDLLOGICTYPE;
            }


            long x58157STDEVENDMINIMUMDURATION = 1;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_END_MINIMUM_DURATION,
                out x58157STDEVENDMINIMUMDURATION);

            //Cancel Event Common parameters
            ReferenceTypeEnum cancelReferenceType = ReferenceTypeEnum.Threshold;
            // These cancel locals are declared with defaults outside the availability check so
            // they exist for the switch even when no cancel stage is configured. The
            // RapidVoltageChange branch builds a cancel detection from them regardless of whether
            // a cancel code was found.
            MeasurementParameterBase cancelMeasurementParameter = null; // Either this
            ConfigurationParameterBase cancelConfigurationParameter = null; // Or this
            float x58166STDEVCANCELVAL = Single.NaN;
            UInt32 x58167PERSISTENCEDURATION = 0;
            // Use reference as AND instead of OR
            bool isUseReferenceCancel = true;
            float x58171STDEVCANCELMAXOFVAL = float.NaN;
            float x58172STDEVCANCELMINOFVAL = float.NaN;
            long x58159STDEVCANCEMINIMUMDURATION = 1;
            DeviationEqualityEnum x58173STDEVCANCELMIN = DeviationEqualityEnum.AboveOrEqual;
            DeviationEqualityEnum x58174STDEVCANCELMAX = DeviationEqualityEnum.AboveOrEqual;
            LogicBetweenOperatorsEnum x58175STDEVCANCELLOGICTYPE = LogicBetweenOperatorsEnum.ANotB;

            // The presence of the cancel code key alone decides whether the other cancel keys are
            // read at all.
            bool isCancelEventDetectionAvailable = false;
            string x58164STD_EV_CANCEL_XCODE;
            if (!configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_XCODE,
                out x58164STD_EV_CANCEL_XCODE))
            {
                isCancelEventDetectionAvailable = false; // Because missing.
            }
            else
            {
                isCancelEventDetectionAvailable = true;
            }

            if (isCancelEventDetectionAvailable)
            {
                byte x58168STDEVCANCELREFTYPE;
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_REF_TYPE,
                    out x58168STDEVCANCELREFTYPE))
                {
                    cancelReferenceType = (ReferenceTypeEnum)x58168STDEVCANCELREFTYPE;
                }
                else
                {
                    // A cancel reference type is optional only when the cancel code is absent;
                    // once the code exists, a missing type throws.
                    throw new ArgumentException("Events Configuration Must Hold Reference Type");
                }

                if (SubEngineType == SubEngineEnum.ValErrorVoltReference && cancelReferenceType == ReferenceTypeEnum.Scope ||
                    SubEngineType == SubEngineEnum.OscillationCapture ||
                    SubEngineType == SubEngineEnum.NPlusOneEvent || SubEngineType == SubEngineEnum.NPlusOneEventAtt)
                {
                    string x58169STDEVCANCELREFCODE; // Code to conf parameter
                    if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_REF_CODE,
                        out x58169STDEVCANCELREFCODE))
                    {
                        cancelMeasurementParameter =
                            MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(x58169STDEVCANCELREFCODE);
                    }
                }
                else if (SubEngineType == SubEngineEnum.ValErrorVoltReference && cancelReferenceType == ReferenceTypeEnum.Config ||
                         SubEngineType == SubEngineEnum.VoltageDipComplexFlag)
                {
                    string x58169STDEVCANCELREFCODE; // Code to conf parameter
                    if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_REF_CODE,
                        out x58169STDEVCANCELREFCODE))
                    {
                        cancelConfigurationParameter =
                            ConfigurationParametersUtils.GetConfigurationBase(x58169STDEVCANCELREFCODE);
                    }
                }

                // If MeasurementQuantity - this value is used where is no 3phase.
                configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_VAL, out x58166STDEVCANCELVAL);

                // The remaining cancel keys are optional; each one that is absent keeps the
                // default assigned before the availability check, for locals that are not out
                // targets.
                configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_PERSISTENCE_DURATION,
                    out x58167PERSISTENCEDURATION);

                byte x58170STDUSEREF;
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_USE_REF,
                    out x58170STDUSEREF))
                {
                    isUseReferenceCancel = x58170STDUSEREF == 0;
                }

                configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_MAX_TRESH,
                    out x58171STDEVCANCELMAXOFVAL);

                configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_MIN_TRESH,
                    out x58172STDEVCANCELMINOFVAL);

                byte x58173STDEVCANCELMINBYTE;
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_MIN_EQUALITY,
                    out x58173STDEVCANCELMINBYTE))
                {
                    x58173STDEVCANCELMIN = (DeviationEqualityEnum) x58173STDEVCANCELMINBYTE;
                }

                byte x58174STDEVCANCELMAXBYTE;
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_MAX_EQUALITY,
                    out x58174STDEVCANCELMAXBYTE))
                {
                    x58174STDEVCANCELMAX = (DeviationEqualityEnum) x58174STDEVCANCELMAXBYTE;
                }

                byte x58175STDEVCANCELLLOGICTYPE;
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_LOGIC_TYPE,
                    out x58175STDEVCANCELLLOGICTYPE))
                {
                    x58175STDEVCANCELLOGICTYPE = (LogicBetweenOperatorsEnum) x58175STDEVCANCELLLOGICTYPE;
                }

                configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_CANCEL_MINIMUM_DURATION,
                    out x58159STDEVCANCEMINIMUMDURATION);
            }


            /*v1.16: - Started*/

            IsEventPreDetectionAvailable = true; // Default 
            // Only the flag is cleared when the pre-start code is missing. The rest of the
            // pre-start keys are still read, and each switch branch still constructs
            // StartEventPreDetection.
            string x58160STDEVPREDSTARTXCODE;
            if (!configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_XCODE,
                out x58160STDEVPREDSTARTXCODE))
            {
                IsEventPreDetectionAvailable = false; // Because missing.
            }

            // Unlike the start and end stages, a missing pre-start reference type does not throw;
            // it falls back to Threshold.
            ReferenceTypeEnum prestartReferenceType = ReferenceTypeEnum.Threshold;
            byte x58161STDEVPREDSTARTREFTYPE;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_REF_TYPE,
                out x58161STDEVPREDSTARTREFTYPE))
            {
                prestartReferenceType = (ReferenceTypeEnum)x58161STDEVPREDSTARTREFTYPE;
            }

            MeasurementParameterBase prestartMeasurementParameter = null; // Either this
            ConfigurationParameterBase prestartConfigurationParameter = null; // Or this

            if (SubEngineType == SubEngineEnum.ValErrorVoltReference && prestartReferenceType == ReferenceTypeEnum.Scope ||
                SubEngineType == SubEngineEnum.OscillationCapture ||
                SubEngineType == SubEngineEnum.NPlusOneEvent || SubEngineType == SubEngineEnum.NPlusOneEventAtt)
            {
                string x58163STDEVPREDSTARTREFCODE; // Code to conf parameter
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_REF_CODE,
                    out x58163STDEVPREDSTARTREFCODE))
                {
                    prestartMeasurementParameter =
                        MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(x58163STDEVPREDSTARTREFCODE);
                }
            }
            else if (SubEngineType == SubEngineEnum.ValErrorVoltReference && prestartReferenceType == ReferenceTypeEnum.Config ||
                     SubEngineType == SubEngineEnum.VoltageDipComplexFlag)
            {
                string x58163STDEVPREDSTARTREFCODE; // Code to conf parameter
                if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_REF_CODE,
                    out x58163STDEVPREDSTARTREFCODE))
                {
                    prestartConfigurationParameter =
                        ConfigurationParametersUtils.GetConfigurationBase(x58163STDEVPREDSTARTREFCODE);
                }
            }

            float x58159STDEVPREDSTARTVAL = Single.NaN;
            // If MeasurementQuantity - this value is used where is no 3phase.
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_VAL, out x58159STDEVPREDSTARTVAL);

            UInt32 x58165STDEVPREDSTARTPERSISTENCEDURATION = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_PERSISTENCE_DURATION,
                out x58165STDEVPREDSTARTPERSISTENCEDURATION);

            // Use reference as AND instead of OR
            bool isUseReferencePrestart = true;
            byte x58173STDPRESTARTUSEREF;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_USE_REF,
                out x58173STDPRESTARTUSEREF))
            {
                isUseReferencePrestart = x58173STDPRESTARTUSEREF == 0;
            }

            float x58165STDEVPREDSTARTMAXOFVAL = float.NaN;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_MAX_TRESH,
                out x58165STDEVPREDSTARTMAXOFVAL);

            float x58167STDEVPREDSTARTMINOFVAL = float.NaN;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_MIN_TRESH,
                out x58167STDEVPREDSTARTMINOFVAL);

            DeviationEqualityEnum x58177STDEVPREDSTARTMIN = DeviationEqualityEnum.AboveOrEqual;
            byte x58177STDEVPREDSTARTMINBYTE;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_MIN_EQUALITY,
                out x58177STDEVPREDSTARTMINBYTE))
            {
                x58177STDEVPREDSTARTMIN = (DeviationEqualityEnum) x58177STDEVPREDSTARTMINBYTE;
            }

            DeviationEqualityEnum x58178STDEVPREDSTARTMAX = DeviationEqualityEnum.AboveOrEqual;
            byte x58178STDEVPREDSTARTMAXBYTE;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_MAX_EQUALITY,
                out x58178STDEVPREDSTARTMAXBYTE))
            {
                x58178STDEVPREDSTARTMAX = (DeviationEqualityEnum) x58178STDEVPREDSTARTMAXBYTE;
            }

            LogicBetweenOperatorsEnum x58179STDEVPREDSTARTLOGICTYPE = LogicBetweenOperatorsEnum.ANotB;
            byte x58179STDEVPREDSTARTLLOGICTYPE;

            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_LOGIC_TYPE,
                out x58179STDEVPREDSTARTLLOGICTYPE))
            {
                x58179STDEVPREDSTARTLOGICTYPE = (LogicBetweenOperatorsEnum) x58179STDEVPREDSTARTLLOGICTYPE;
            }

            long x58180STDEVPREDSTARTMINIMUMDURATION = 1;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_EV_PRE_START_MINIMUM_DURATION,
                out x58180STDEVPREDSTARTMINIMUMDURATION);


            // A sub engine value with no matching case leaves the start, end and pre-start
            // detections null and CancelEventList null. Clone calls Clone on the three detections,
            // so it needs one of these branches to have run.
            switch (SubEngineType)
            {
                case SubEngineEnum.ValErrorVoltReference:

                    // For ValErrorVoltReference with a sliding or declared pre-start reference,
                    // the pre-start stage survives only with BOrA logic; any other logic discards
                    // its code and clears IsEventPreDetectionAvailable.
                    if (prestartReferenceType == ReferenceTypeEnum.SlidingReference ||
                        prestartReferenceType == ReferenceTypeEnum.DeclaredReference)
                    {
                        if (x58179STDEVPREDSTARTLOGICTYPE != LogicBetweenOperatorsEnum.BOrA)
                        {
                            // E.g. MD4/MD5/IEC61000-4-30_FlickerVoltages-rv1.0.9.5.6.19
                            x58160STDEVPREDSTARTXCODE = null;
                            IsEventPreDetectionAvailable = false;
                        }
                    }

                    // The pre-start stage is always built with minimum duration 1 and the ticks
                    // flag false, regardless of the configured pre-start minimum duration or time
                    // format.
                    StartEventPreDetection = new EventDetection(x58160STDEVPREDSTARTXCODE, prestartReferenceType,
                            prestartMeasurementParameter, x58159STDEVPREDSTARTVAL,
                            x58165STDEVPREDSTARTPERSISTENCEDURATION, isUseReferencePrestart,
                            x58165STDEVPREDSTARTMAXOFVAL, x58167STDEVPREDSTARTMINOFVAL, x58177STDEVPREDSTARTMIN,
                            x58178STDEVPREDSTARTMAX, prestartConfigurationParameter,
                            x58179STDEVPREDSTARTLOGICTYPE, 1, false);

                    // This branch passes every configured start setting through unchanged,
                    // including the use-reference flag, both comparisons and the logic type; the
                    // ticks flag comes from IsMaxEventDurationInTicks.
                    StartEventDetection = new EventDetection(x58112STD_EV_START_XCODE, startReferenceType,
                        startMeasurementParameter, x58114STDEVSTARTVAL,
                        x58115STDEVSTARTPERSISTENCEDURATION, isUseReferenceStart, x58118STDEVSTARTMAXOFVAL,
                        x58119STDEVSTARTMINOFVAL, x58121STDEVSTARTMIN, x58122STDEVSTARTMAX, startConfigurationParameter,
                        x58125STDEVSTARTLOGICTYPE, x58126STDEVSTARTMINIMUMDURATION, IsMaxEventDurationInTicks);

                    EndEventDetection = new EventDetection(x58143STD_EV_START_XCODE, endReferenceType,
                        endMeasurementParameter, x58145STDEVENDVAL,
                        x58146STDEVENDPERSISTENCEDURATION, isUseReferenceEnd, x58149STDEVENDMAXOFVAL,
                        x58150STDEVENDMINOFVAL, x58152STDEVENDMIN, x58153STDEVENDMAX, endConfigurationParameter,
                        x58156STDEVENDLOGICTYPE, x58157STDEVENDMINIMUMDURATION, IsMaxEventDurationInTicks);

                    // The cancel list is created only when a cancel code was found; otherwise
                    // CancelEventList remains null for this sub engine.
                    if (isCancelEventDetectionAvailable)
                    {
                        CancelEventList = new List<EventDetection>(){new EventDetection(x58164STD_EV_CANCEL_XCODE, cancelReferenceType,
                        cancelMeasurementParameter, x58166STDEVCANCELVAL,
                        x58167PERSISTENCEDURATION, isUseReferenceCancel, x58171STDEVCANCELMAXOFVAL,
                        x58172STDEVCANCELMINOFVAL, x58173STDEVCANCELMIN, x58174STDEVCANCELMAX, cancelConfigurationParameter,
                        x58175STDEVCANCELLOGICTYPE, x58159STDEVCANCEMINIMUMDURATION, IsMaxEventDurationInTicks)
                    };
                    }
                    
                    break;

                // RapidVoltageChange overrides several configured values in each stage.
                // Use-reference is forced true, the minimum comparison is forced Above (the end
                // stage uses AboveOrEqual), and the logic is forced to BOrA, or BAndA for the end
                // stage. The configured maximum comparisons are still used.
                case SubEngineEnum.RapidVoltageChange:

                    StartEventPreDetection = new EventDetection(x58160STDEVPREDSTARTXCODE, prestartReferenceType,
                            prestartMeasurementParameter, x58159STDEVPREDSTARTVAL,
                            x58165STDEVPREDSTARTPERSISTENCEDURATION, true,
                            x58165STDEVPREDSTARTMAXOFVAL, x58167STDEVPREDSTARTMINOFVAL, DeviationEqualityEnum.Above,
                            x58178STDEVPREDSTARTMAX, prestartConfigurationParameter,
                            LogicBetweenOperatorsEnum.BOrA, 1, false);

                    StartEventDetection = new EventDetection(x58112STD_EV_START_XCODE, startReferenceType, startMeasurementParameter, x58114STDEVSTARTVAL,
                        x58115STDEVSTARTPERSISTENCEDURATION, true, x58118STDEVSTARTMAXOFVAL, x58119STDEVSTARTMINOFVAL,
                        DeviationEqualityEnum.Above, x58122STDEVSTARTMAX, startConfigurationParameter,
                        LogicBetweenOperatorsEnum.BOrA, x58126STDEVSTARTMINIMUMDURATION, IsMaxEventDurationInTicks);

                    EndEventDetection = new EventDetection(x58143STD_EV_START_XCODE, endReferenceType,
                        endMeasurementParameter, x58145STDEVENDVAL,
                        x58146STDEVENDPERSISTENCEDURATION, true, x58149STDEVENDMAXOFVAL, x58150STDEVENDMINOFVAL,
                        DeviationEqualityEnum.AboveOrEqual, x58153STDEVENDMAX, endConfigurationParameter,
                        LogicBetweenOperatorsEnum.BAndA, x58157STDEVENDMINIMUMDURATION, IsMaxEventDurationInTicks);

                    // The list always gets exactly one entry here. Its reference type is fixed to
                    // Threshold and its comparisons to AboveOrEqual and Above, whatever the cancel
                    // keys held.
                    CancelEventList = new List<EventDetection>();

                        // Set Cancel Conf for Beginning P1 - v1.11
                        EventDetection cancel1Config = new EventDetection(x58164STD_EV_CANCEL_XCODE,
                        ReferenceTypeEnum.Threshold, cancelMeasurementParameter, x58166STDEVCANCELVAL,
                        x58167PERSISTENCEDURATION, true, x58171STDEVCANCELMAXOFVAL, x58172STDEVCANCELMINOFVAL,
                        DeviationEqualityEnum.AboveOrEqual, DeviationEqualityEnum.Above, cancelConfigurationParameter,
                        LogicBetweenOperatorsEnum.BOrA, x58159STDEVCANCEMINIMUMDURATION, IsMaxEventDurationInTicks);

                        CancelEventList.Add(cancel1Config);

                    // Both flags are overwritten after being read above, so for this sub engine
                    // the configured peak and percent bytes have no effect on the stored values.
                    IsMagnitudeIsPeak = true; // Configuration is not actively used here.
                    IsDeviationIsPercent = true; // Configuration is not actively used here.
                    break;
                // The three sub engine values share one body. The start and end stages use AOnly
                // logic and a forced Above or AboveOrEqual minimum comparison. The pre-start stage
                // forces both comparisons to Above and uses BOrA. No cancel list is created.
                case SubEngineEnum.OscillationCapture:
                case SubEngineEnum.NPlusOneEvent:
                case SubEngineEnum.NPlusOneEventAtt:

                    StartEventPreDetection = new EventDetection(x58160STDEVPREDSTARTXCODE, prestartReferenceType,
                            prestartMeasurementParameter, x58159STDEVPREDSTARTVAL,
                            x58165STDEVPREDSTARTPERSISTENCEDURATION, true,
                            x58165STDEVPREDSTARTMAXOFVAL, x58167STDEVPREDSTARTMINOFVAL, 
                            DeviationEqualityEnum.Above, DeviationEqualityEnum.Above, prestartConfigurationParameter,
                            LogicBetweenOperatorsEnum.BOrA, 1, false);

                    StartEventDetection = new EventDetection(x58112STD_EV_START_XCODE, startReferenceType,
                        startMeasurementParameter, x58114STDEVSTARTVAL,
                        x58115STDEVSTARTPERSISTENCEDURATION, true, x58118STDEVSTARTMAXOFVAL, x58119STDEVSTARTMINOFVAL,
                        DeviationEqualityEnum.Above, x58122STDEVSTARTMAX, startConfigurationParameter,
                        LogicBetweenOperatorsEnum.AOnly, x58126STDEVSTARTMINIMUMDURATION, IsMaxEventDurationInTicks);

                    EndEventDetection = new EventDetection(x58143STD_EV_START_XCODE, endReferenceType,
                        endMeasurementParameter, x58145STDEVENDVAL,
                        x58146STDEVENDPERSISTENCEDURATION, true, x58149STDEVENDMAXOFVAL, x58150STDEVENDMINOFVAL,
                        DeviationEqualityEnum.AboveOrEqual, x58153STDEVENDMAX, endConfigurationParameter,
                        LogicBetweenOperatorsEnum.AOnly, x58157STDEVENDMINIMUMDURATION, IsMaxEventDurationInTicks);

                    IsMagnitudeIsPeak = true; // Configuration is not actively used here.
                    IsDeviationIsPercent = true; // Configuration is not actively used here.
                    break;

                // Same forced pattern as the dip case below for the detection stages; it differs
                // by adjusting the end persistence and by not building the threshold table.
                case SubEngineEnum.VoltageHighPattenComplexFlag:
                    StartEventPreDetection = new EventDetection(x58160STDEVPREDSTARTXCODE, prestartReferenceType,
                            prestartMeasurementParameter, x58159STDEVPREDSTARTVAL,
                            x58165STDEVPREDSTARTPERSISTENCEDURATION, true,
                            x58165STDEVPREDSTARTMAXOFVAL, x58167STDEVPREDSTARTMINOFVAL, 
                            DeviationEqualityEnum.Above, x58178STDEVPREDSTARTMAX, prestartConfigurationParameter,
                            LogicBetweenOperatorsEnum.AOnly, 1, false);

                    StartEventDetection = new EventDetection(x58112STD_EV_START_XCODE, startReferenceType,
                        startMeasurementParameter, x58114STDEVSTARTVAL,
                        x58115STDEVSTARTPERSISTENCEDURATION, true, x58118STDEVSTARTMAXOFVAL, x58119STDEVSTARTMINOFVAL,
                        DeviationEqualityEnum.Above, x58122STDEVSTARTMAX, startConfigurationParameter,
                        LogicBetweenOperatorsEnum.AOnly, x58126STDEVSTARTMINIMUMDURATION, IsMaxEventDurationInTicks);

                    // The persistence value is a UInt32, so "< 1" only matches 0; a configured 0
                    // becomes 2 while 1 or more is kept, for example 5 stays 5.
                    if (x58146STDEVENDPERSISTENCEDURATION < 1) x58146STDEVENDPERSISTENCEDURATION = 2;// Default. Incase no end event.
                    EndEventDetection = new EventDetection(x58143STD_EV_START_XCODE, endReferenceType,
                            endMeasurementParameter, x58145STDEVENDVAL,
                            x58146STDEVENDPERSISTENCEDURATION, true, x58149STDEVENDMAXOFVAL, x58150STDEVENDMINOFVAL,
                            DeviationEqualityEnum.AboveOrEqual, x58153STDEVENDMAX, endConfigurationParameter,
                            LogicBetweenOperatorsEnum.AOnly, x58157STDEVENDMINIMUMDURATION, IsMaxEventDurationInTicks);

                    IsMagnitudeIsPeak = true; // Configuration is not actively used here.
                    IsDeviationIsPercent = true; // Configuration is not actively used here.
                    break;

                // Besides the three detection stages, this branch builds
                // NominalToThresholdsIEEE519. The peak and percent flags are not overridden here,
                // so the configured values stay in effect.
                case SubEngineEnum.VoltageDipComplexFlag:
                    StartEventPreDetection = new EventDetection(x58160STDEVPREDSTARTXCODE, prestartReferenceType,
                       prestartMeasurementParameter, x58159STDEVPREDSTARTVAL,
                       x58165STDEVPREDSTARTPERSISTENCEDURATION, true,
                       x58165STDEVPREDSTARTMAXOFVAL, x58167STDEVPREDSTARTMINOFVAL, 
                       DeviationEqualityEnum.Above, x58178STDEVPREDSTARTMAX, prestartConfigurationParameter,
                       LogicBetweenOperatorsEnum.AOnly, 1, false);

                    StartEventDetection = new EventDetection(x58112STD_EV_START_XCODE, startReferenceType,
                        startMeasurementParameter, x58114STDEVSTARTVAL,
                        x58115STDEVSTARTPERSISTENCEDURATION, true, x58118STDEVSTARTMAXOFVAL, x58119STDEVSTARTMINOFVAL,
                        DeviationEqualityEnum.Above, x58122STDEVSTARTMAX, startConfigurationParameter,
                        LogicBetweenOperatorsEnum.AOnly, x58126STDEVSTARTMINIMUMDURATION, IsMaxEventDurationInTicks);

                    EndEventDetection = new EventDetection(x58143STD_EV_START_XCODE, endReferenceType,
                        endMeasurementParameter, x58145STDEVENDVAL,
                        x58146STDEVENDPERSISTENCEDURATION, true,
                        x58149STDEVENDMAXOFVAL, x58150STDEVENDMINOFVAL, 
                        DeviationEqualityEnum.AboveOrEqual, x58153STDEVENDMAX, endConfigurationParameter,
                        LogicBetweenOperatorsEnum.AOnly, x58157STDEVENDMINIMUMDURATION, IsMaxEventDurationInTicks);
             
                    // All three lists are required here: each one is copied into a new List, and
                    // the code below indexes the last element of two of them, so an empty
                    // magnitude or nominal list makes the index -1 and throws
                    // ArgumentOutOfRangeException.
                    List<float> xMagnitudeThresholds = null;
                    ListValuesContainer<float> x58132RANGESVALUES = null;
                    configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_IEE5519_RANGE_THRESHOLDS, out x58132RANGESVALUES);
                    xMagnitudeThresholds = new List<float>(x58132RANGESVALUES);

                    List<float> xNominalThresholds = null;
                    ListValuesContainer<float> x58131NOMINALVALUES = null;
                    configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_IEE5519_NOMINAL_THRESHOLDS,out x58131NOMINALVALUES);
                    xNominalThresholds = new List<float>(x58131NOMINALVALUES);

                    List<float> duplicationThresholds = null;
                    ListValuesContainer<float> x58133DUPLICATION = null;
                    configurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCAL_IEE5519_DURATION_THRESHOLDS, out x58133DUPLICATION);
                    duplicationThresholds = new List<float>(x58133DUPLICATION);

                    // Repeating the last value gives FromFloatToValRange an extra trailing entry,
                    // which it turns into an open-ended top range. For example, magnitudes [10,
                    // 20, 30] become [10, 20, 30, 30], producing four rows: below 10, 10 to 20, 20
                    // to 30, and 30 upward.
                    xMagnitudeThresholds.Add(xMagnitudeThresholds[xMagnitudeThresholds.Count - 1]);
                    xNominalThresholds.Add(xNominalThresholds[xNominalThresholds.Count - 1]);
                    // Taken after the append, so the column count is the configured nominal count
                    // plus one. For nominals [1, 2] this gives 3, and the duration list must then
                    // hold rows × 3 values.
                    int durationCount = xNominalThresholds.Count;

                    // Each row is keyed by a threshold range, each column by a range of the second list.

                    Dictionary<ValRange, IEEE519EventsLimits> thresholdsByValRanges =
                        new Dictionary<ValRange, IEEE519EventsLimits>();
                    Dictionary<ValRange, float> timeDurationLimits = null;

                    // One pass per magnitude row. Each row gets a fresh inner dictionary keyed by
                    // nominal range, so rows do not share entries.
                    for (int i = 0; i < xMagnitudeThresholds.Count; i++)
                    {
                        timeDurationLimits = new Dictionary<ValRange, float>(); // Init new row.

                        ValRange thresholdKey = FromFloatToValRange(xMagnitudeThresholds, i,RangeEnum.RangeExcludeMax);
                        IEEE519EventsLimits ieee519EventLimit;

                        for (int duplicationThresholdsIndex = 0;
                            duplicationThresholdsIndex < durationCount;
                            duplicationThresholdsIndex++)
                        {
                            // Columns use RangeExcludeMin. For nominals [1, 2, 2] the keys are up
                            // to 1 (index 0 keeps RangeNone), 1 to 2 flagged RangeExcludeMin, and
                            // 2 to float.MaxValue flagged RangeExcludeMin.
                            ValRange x519DurationRange = FromFloatToValRange(xNominalThresholds, duplicationThresholdsIndex ,
                                RangeEnum.RangeExcludeMin);
                            // The flat duration list is read row-major. For example, with
                            // durationCount 3, row i = 1 and column 2 read index 2 + 3 × 1 = 5.
                            // The list therefore needs at least (configured magnitudes + 1) ×
                            // (configured nominals + 1) values.
                            float xBasedOnIEC519BasedOnThresholdRMS = duplicationThresholds[
                                duplicationThresholdsIndex + durationCount * i];
                            timeDurationLimits.Add(x519DurationRange, xBasedOnIEC519BasedOnThresholdRMS);
                        }

                        ieee519EventLimit = new IEEE519EventsLimits(timeDurationLimits);
                        // Dictionary.Add throws ArgumentException if an equal key is already
                        // present, so two rows must not produce equal ValRange keys.
                        thresholdsByValRanges.Add(thresholdKey, ieee519EventLimit);
                    }

                    NominalToThresholdsIEEE519 = new NominalToThresholds(thresholdsByValRanges);
                    break;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The result has its own clones of the pre-start, start and end detections and of each
        /// cancel entry. EventConditionConfiguration and NominalToThresholdsIEEE519 are passed by
        /// reference and shared, and Configurations is left null. All three single detections must
        /// be non-null.
        /// </summary>
        public ExploreEventConfiguration Clone()
        {
            EventDetection startPreConfig = StartEventPreDetection.Clone();
            
            EventDetection startConfig = StartEventDetection.Clone();
            EventDetection endConfig = EndEventDetection.Clone();
            List<EventDetection> cancelConfig = null;
            // A null cancel list stays null in the copy, while an empty list becomes a new empty
            // list.
            if (CancelEventList != null)
            {
                cancelConfig = new List<EventDetection>(); //v1.15
                for (int i = 0; i < CancelEventList.Count; i++)
                {
                    cancelConfig.Add(CancelEventList[i].Clone());
                }
            }
            
            // Argument order must match the field-by-field constructor exactly, for example
            // MinimumEventDuration before MaximumEventDuration and LowDuplicationRange before
            // HighDuplicationRange.
            ExploreEventConfiguration clone = new ExploreEventConfiguration(ConfigID, EventsStatusType, UserTagClassification, EventDesc,
                IsEventIsAggregated,
                IsNeededSendStartNotify, IsNeededSendEndNotify, IsNeededStartWaveformCapture, IsNeededEndWaveformCapture,
                IsNeededStartEvent, IsNeededEndEvent, SubEngineType, IsClassDynamic, startConfig, endConfig,
                cancelConfig, 
                startPreConfig,
                IsEventPreDetectionAvailable, MinimumEventDuration, MaximumEventDuration, IsMinEventDurationInTicks, IsMaxEventDurationInTicks,
                IsMagnitudeIsPeak, IsDeviationIsPercent, EventClassType, DuplicationTypeFlag, LowDuplicationRange, HighDuplicationRange,
                IsEventConditionedEnabled, EventConditionConfiguration, LowConditionVal, HighConditionVal,
                EventCountPerMinuteThreshold, IsCanBeStartEvent, NominalToThresholdsIEEE519);
            // These two values have no constructor parameter, so they are copied after
            // construction; without these lines the copy would lose its shared flag and revert to
            // the enum's zero time format.
            clone.IsSharedEvent = IsSharedEvent;
            clone.TimeFormatEnum = TimeFormatEnum;
            return clone;
        }

        /// <summary>
        /// Builds the range for one entry of a sorted threshold list. The first entry runs from
        /// float.MinValue to its own value, and a middle entry runs from the previous value to its
        /// own. The last entry runs from the previous value to float.MaxValue. With
        /// RangeExcludeMax, [10, 20, 30, 30] gives RangeExcludeMax for indexes 0 to 2 and RangeNone
        /// for index 3, whose range is 30 to MaxValue.
        /// </summary>
        public ValRange FromFloatToValRange(List<float> floatList, int indexInList, RangeEnum rangeType)
        {
            ValRange valRange = new ValRange();
            valRange.RangeType = RangeEnum.RangeNone;

            // The last entry ignores its own value and uses the one before it as the minimum,
            // which is why callers append a copy of the final threshold before looping.
            if (indexInList == floatList.Count - 1)
            {
                // If Last Threshold Row.
                if (rangeType == RangeEnum.RangeExcludeMin)
                {
                    valRange.RangeType = RangeEnum.RangeExcludeMin;
                }
                else
                {
                    valRange.RangeType = RangeEnum.RangeNone;
                }

                valRange.MaxVal = float.MaxValue;
                // Index Count - 1 minus one must be valid, so the list needs at least two entries;
                // a one-element list would read index -1 and throw.
                valRange.MinVal = floatList[indexInList - 1];
            }
            else
            {
                if (rangeType == RangeEnum.RangeExcludeMax)
                {
                    valRange.RangeType = RangeEnum.RangeExcludeMax;
                }

                // With RangeExcludeMin the first entry keeps RangeNone, because the exclude-min
                // flag is applied only in the middle branch below.
                if (indexInList == 0)
                {
                    // If the first Threshold Row -> (MaxVal)1.
                    valRange.MaxVal = floatList[indexInList]; // upper val.
                    valRange.MinVal = float.MinValue;
                }
                else
                {
                    if (rangeType == RangeEnum.RangeExcludeMin)
                    {
                        valRange.RangeType = RangeEnum.RangeExcludeMin;
                    }

                    valRange.MaxVal = floatList[indexInList]; // upper val.
                    valRange.MinVal = floatList[indexInList - 1]; // lower val.
                }
            }


            return valRange;
        }

        /// <summary>
        /// A negative input has its sign bit set, and that bit marks a time-based value; ANDing
        /// with long.MaxValue clears only that bit. For example, long.MinValue + 5 becomes 5 with
        /// isTimeFormat true, and -1 becomes long.MaxValue, not 1. Non-negative inputs come back
        /// unchanged with isTimeFormat false, meaning samples.
        /// </summary>
        private static long CheckTimeOrSamples(long stableTimeInNSamplesActive, out bool isTimeFormat)
        {
            long maskCutTimeFormat = long.MaxValue; // 01111 1111
            if (stableTimeInNSamplesActive < 0)
            {
                isTimeFormat = true;
                stableTimeInNSamplesActive = stableTimeInNSamplesActive &
                                             maskCutTimeFormat; // Replace configuration value to be positive.
            }
            else // After cutting bit it's samples.
            {
                isTimeFormat = false; // by samples
            }

            // ReSharper disable once RedundantAssignment
            return stableTimeInNSamplesActive;
        }
        #endregion
    }

}
