using System;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Values are implicit, counting up from zero in declaration order, and stored as a byte, so
    /// inserting or reordering members renumbers every later value. New intervals belong at the
    /// end.
    /// </summary>
    public enum IntervalSynchronized : byte
    {
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1YEAR", "1 Year")]
        IS1YEAR,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1MONTH", "1 Month")]
        IS1MONTH,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1WEEK", "1 Week")]
        IS1WEEK,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1DAY", "1 Day")]
        IS1DAY,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS2HOUR", "2 Hours")]
        IS2HOUR,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1HOUR", "1 Hour")]
        IS1HOUR,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS30MIN", "30 Minutes")]
        IS30MIN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS15MIN", "15 Minutes")]
        IS15MIN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS10MIN", "10 Minutes")]
        IS10MIN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS5MIN", "5 Minutes")]
        IS5MIN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS3MIN", "3 Minutes")]
        IS3MIN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1MIN", "1 Minute")]
        IS1MIN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS30SEC", "30 Seconds")]
        IS30SEC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS10SEC", "10 Seconds")]
        IS10SEC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS5SEC", "5 Seconds")]
        IS5SEC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1SEC", "1 Second")]
        IS1SEC,
        /// <summary>
        /// The member name says seconds but the display text counts cycles. 150/180 cycles covers
        /// both 50 Hz and 60 Hz systems.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS3SEC", "150/180 Cycles")]
        IS3SEC,
        /// <summary>
        /// Same pattern as above: 10/12 cycles is the cycle count for 50 Hz and 60 Hz respectively.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS200MS", "10/12 Cycles")]
        IS200MS,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_ISX", "Auto")]
        ISX,
        /// <summary>
        /// The resource key ends in "_IN" while the member is ISN, so key lookups cannot be derived
        /// from the member name here.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IN", "No Sync")]
        ISN,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_ISHC", "Half Cycle")]
        ISHC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_ISCYC", "Cycle")]
        ISCYC,
        /// <summary>
        /// The members from here on describe sampling density per cycle rather than a time span.
        /// They still share the same implicit numbering.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS16PC", "16 Samples per Cycle")]
        IS16PC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS32PC", "32 Samples per Cycle")]
        IS32PC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS64PC", "64 Samples per Cycle")]
        IS64PC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS128PC", "128 Samples per Cycle")]
        IS128PC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS256PC", "256 Samples per Cycle")]
        IS256PC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS512PC", "512 Samples per Cycle")]
        IS512PC,
        [LocalizedDescriptionAttribute("Common_Measurements_IntervalSynchronized_IS1024PC", "1024 Samples per Cycle")]
        IS1024PC,
        BUF_10cycles,
        C1200ms,
        FiveMinutesGrid150Hz,
        HalfHour17364Grid150Hz,
        Hour15876Grid150Hz,
        Minute150Grid150Hz,
        Period,
        Res10_12Cycle,
        Res150_180Cycle,
        TenMinutes23172Grid150Hz,
        ThreeSeconds450Grid150Hz,
        TwoHours9360Grid150Hz,
        Unsynchronized,
        _10SYNbyTime,
        _12SecSynByTimeD,
        _12SecSynByTimeN,
        _150Cycle,
        _3sSyncDarkNT,
        _3sSyncDayAndDarkNT,
        _3sSyncDayNT,
        Default61ColeResults,
        Default61ColeRT,
        // Names the server and other parts use.
        Cycle10Min,
        INT_1SECOND,
        INT_1MINUTE,
        INT_10SECONDS,
        INT_10MINUTES,
        OneCycle,
        OneInterval,
        OneFundamental,
        One10Cycles,
        Ar1C,
        Sync,
        EventLSXMin,
        MinAggregate1,
        FifteenMinutes,
        MinAggregate10,
        SecondsAggregate10,
        Instantaneous,
        NOT_USE,
        BasedOnCalculationType,
        RequestTime,
        Cycl12_864_768_1024,
        Cycle,
        MAX15MIN,
        MAX30DAY,
        SingleShot,
        INTERVAL_IN,
        _0Milli,
        Sample,
        Second3s,
        Second10,
        Second1,
        Second150,
        Millisecond200,
        CycleType,
        Harmonic,
        TWOHOURS,
        CYCLEDST3,
        CYCLESTD3,
        Cycle3AVRBinary,
        Cycle3MINBinary,
        HOUR1,
        SyncNone,
        Specturm,
        Period200mSec,
        _2Hours,
        _10MIN_Agg,
        _1Hour,
        _1Day,
        Filter,
        All,
        SyncAll_Last600Seconds,
        SyncAll_SubMinute,
        EventTimeSyncedTo180Cycles,
        SynchronizedByConfigs,
        SyncWith15Minutes,
        Diff,
        CalculatedDemand,
        MeasurementOn_16_48_51_352_Hz,
        SecondNone,
        DoublePeriod,
        none,
        Custom,
        ThirteenMinutes24,
        HighRes,
        Dynamic,
        Min1,
        SyncIntervalSec,
        Sync_1min,
        Sync_Binary,
        Sync_5min,
        OnTimeMask,
        Continues,
        Aggregation3,
        Aggregation2,
        Sync_After_Message,
        Sync_Immediately,
        ContinuityOfActualSingleValues,
        WithoutSync,
        DefaultFetchConfigValue,
        SystemDelivery,
        NotSynchronized,
        No,
        NonSynchronized,
        TenPulses,
        MINUTE,
        TenSecond,
        DAY,
        HOUR,
        SyncInSec,
        SecHarmonics,
        SecHarAndSyncInSec,
        ThreeSecondAndPeriodics,
        SyncInHalfPeriod,
        StabilizationHalfSec,
        Msrmnt15MinAggregationExtended,
        MsrmntPeriod,
        ALL,
        GroupBy,
        RMS10_12,
        RMS150_180,
        FifiteenMin,
        SYN_1MIN,
        SYN_1SEC,
        SyncIrregular,
        TEN_MINUTE,
        T1,
        T30,
        AllValues,
        Global,
        No_Synchronization,
        RecurrentCounters,
        ExactlyStartSecond,
        Whole,
        _7Day,
        Sag10msecHalfCycle,
        IntervalAggregated,
        Sliding150270CyclesAndAllAvailable1SecSlidingBy1Cycle,
        Instant,
        Sync10Sec,
        Active,
        INTERVAL_19,
        IntervalPositionInSecond,
        AsMeasured,
        INTER_RealTime,
        Sec2,
        Sec200,
        Sec3,
        Sec6,
        ActivationWhole,
        MaxSynch
    }
}
