namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Values are implicit from zero and stored as a byte. Each member fixes which quantities are
    /// allowed for instant fetches and, in the later members, for historical fetches too.
    /// </summary>
    public enum SupportInstantParameterEnum : byte
    {
        NotSupported, //Parameter not supported in instant
        SupportAllQuntities, //Parameter supported all [min,max,avg,sample,sum,Not defined(null) or Support all]
        SupportOnlySampleQuantity, //Parameter support only sample instant measure [Sample]
        SupportOnlySumQuantity, //Parameter support only sum for instant fetch only [Sum]
        SupportAllQuntitiesForInstantAndSampleForHistorical, //Parameter supports all quantities for instant and Sample only for Historical 
        SupportOnlySampleForInstantAndAllQuntitiesForHistorical, //Parameter supports smaple only for instant and All QUantities for Historical
        /// <summary>
        /// The last three members split the rule between instant and historical use, unlike the
        /// earlier members, which cover instant only.
        /// </summary>
        NotSupportedForInstantAndSampleForHistorical, //Parameter not supported in instant and sample quantity only in historical
        // Names the server and other parts use.
        PowerTrend,
        RmsVoltageTrendByEvents,
        EnergyCase,
        IsSupport_FetchValue,
        IsSupport_Energy,
        IsSupport_Sample,
        IsSupport_ActiveEnergy,
        IsSupport_SumEnergy,
        INSTANT_VALUE,
        INSTANT_VALUE_WITH_SAMPLE,
        INSTANT_ENERGY_SUM_VALUES,
        REALTIME_VALUE,
        SAMPLE_CURRENT_PERIOD,
        No,
        Active,
        Cumulative,
        SampleOnly,
        Instant,
        InstantCustom,
        Interval,
        InstantAndInterval,
        IntervalCustom,
        NONE,
        IL1InitializationAtUTCSync,
        IL2InitializationAtUTCSync,
        L1InitializationAtUTCSync,
        L2InitializationAtUTCSync,
        Supported,
        SupportedOneTime,
        InstantMean,
        Channel,
        Network,
        CALCULATED,
        DIRECTLY_FETCHED,
        OnInstantVIF_OnSync,
        OnInstantVIF_OnSync_And_OnInstantPQ,
        OnInstantPQ_OnSync,
        None,
        InstantWithSynch,
        InstantWithEnergySynch,
        Always,
        CannotSupportInstantParameter,
    }
}
