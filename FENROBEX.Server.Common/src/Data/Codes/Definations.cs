/*
 * Byte-backed enums (one is ushort-backed) that together describe a measurement code: which signal
 * it reads, how it is computed, which attribute and phase it carries, its unit, IO kind,
 * compliance standard, energy direction, aggregation period and group. Almost every member takes
 * an implicit number, counting up from the one before it. This includes the members after each
 * "Names the server and other parts use" comment, which carry on from the preceding member.
 * Inserting or reordering a member therefore changes the number of every later member, and any
 * value already held as a number would then read as a different member.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Members are numbered 0 to 106 in declaration order. For example, None is 33 and Ap is 34. A
    /// byte holds up to 256 members, so there is room for more.
    /// </summary>
    public enum BinaryBasedBasicCodesType : byte
    {
        V1,
        V2,
        V3,
        VN,
        V5,
        V12,
        V23,
        V31,
        V123,
        I1,
        I2,
        I3,
        IN,
        I5,
        I12,
        I23,
        I31,
        I123,
        V1I1,
        V2I2,
        V3I3,
        V12I12,
        V23I23,
        V31I31,
        V123I123,
        VNIN,
        Frequency,
        IODigitalInput,
        IODigitalOutput,
        IOAnalogInput,
        IOAnalogOutput,
        IORelay,
        UserValues,
        None,
        // Names the server and other parts use.
        Ap,
        Aq,
        As,
        Freq,
        Pq,
        Qs,
        Sp,
        Wave,
        PP,
        PQ,
        PS,
        FlickerWave,
        Volume,
        Q,
        S,
        P,
        SPQ,
        ApPhase,
        AqPhase,
        AsPhase,
        AphaseQs,
        AqAsPhase,
        AsApPhase,
        AaqAsPhase,
        DemandIntervalEnergyIndication,
        SubInterval,
        PQPMLimitingValueIndication,
        FlickerFilterCode,
        FlickerShortCode,
        FlickerLongCode,
        Vrms3P,
        PowerA,
        PowerB,
        PowerC,
        PowerTotal3P,
        KFactor,
        PowerAB,
        PowerBC,
        PowerAC,
        PowerABC3P,
        VA,
        VB,
        VC,
        VATotal,
        VBTotal,
        VCTotal,
        VABCTotal,
        OtherNeutralCurrent,
        TYPE_A,
        TYPE_B,
        TYPE_C,
        TYPE_D,
        TYPE_AB,
        TYPE_BC,
        TYPE_CA,
        TYPE_ABC,
        TYPE_An,
        TYPE_Bn,
        TYPE_Cn,
        TYPE_Dn,
        TYPE_N,
        TYPE_ABn,
        TYPE_BCn,
        TYPE_CAn,
        TYPE_ABCn,
        TYPE_ABn_N,
        TYPE_BCn_N,
        TYPE_CAn_N,
        TYPE_LLNN,
        TYPE_NnLLn,
        TYPE_LnNLn,
        TYPE_LLLnnn,
        TYPE_EARTH
    }

    /// <summary>
    /// Frequency is 4 here but 26 in BinaryBasedBasicCodesType. Mapping between the two enums must
    /// therefore go by name, not by a numeric cast.
    /// </summary>
    public enum CodesComputationType : byte
    {
        BinaryCycleBased,           
        BinaryClassABased,          
        BinaryWaveBased,             
        BinaryWaveBasedClassA,
        Frequency,                  
        FrequencyWaveBased,
        BinaryCycleBasedHarmonic,
        BinaryClassABasedHarmonic,
        IO,
        UserValue,
        TimeStampValue,
        EndDurationValue,
        // Names the server and other parts use.
        PhasorAngle,
        Wave,
        RMS,
        Unb,
        Polyphase,
        Flicker,
        Raw,
        FFT,
        Ang,
        Cycle
    }

    /// <summary>
    /// Base is 0 and so is the default value. MinMaxAvg is 5, and _Peak continues at 6.
    /// </summary>
    public enum CodesAttribute : byte
    {
        Base,
        Min,
        Max,
        Avg,
        Sum,
        MinMaxAvg,
        // Names the server and other parts use.
        _Peak,
        MaxInCycle,
        MAIN_META_CURVE,
        MAIN_CURVE,
        Heavy_Duty,
        STATISTICS
    }

    /// <summary>
    /// None is 11 here but 33 in BinaryBasedBasicCodesType, so a cast between the two enums does
    /// not keep the name.
    /// </summary>
    public enum CodesPhase : byte
    {
        L1,
        L12,
        L2,
        L23,
        L3,
        L31,
        L5,
        LN,
        L123,
        L123Delta,
        L123TopologyDependent,
        None,
        // Names the server and other parts use.
        G,
        Va,
        VAB,
        VBC,
        VCA,
        Vb,
        Vc,
        VN,
        v1_AN,
        v12,
        v2_BN,
        v23,
        v3_CN,
        v31
    }

    /// <summary>
    /// Numbering has gaps. Volt jumps to 6, Ampere to VAr follow as 7 to 10, then Hertz is 15,
    /// Celsius 16 and Percent 19, running to _degree at 28. Casting a gap number such as 3 or 12
    /// gives a value with no name.
    /// </summary>
    public enum CodesQuantityUnit : byte
    {
        NoUnit,
        Volt = 6,
        Ampere,
        VA,
        Watt,
        VAr,
        Hertz = 15,
        Celsius,
        Percent = 19,
        PerUnit,
        PF,
        WattHour,
        VAHour,
        VArHour,
        Bool,
        Analog,
        Radians,
        // Names the server and other parts use.
        _degree
    }

    /// <summary>
    /// NotExist is 0 and is the default.
    /// </summary>
    public enum DigitalStatus : byte
    {
        NotExist,
        Off,
        On,
        OnOff
    }

    public enum CodeIOType : byte
    {
        DigitalInput,
        DigitalOutput,
        AnalogueInput,
        AnalogueOutput,
        Relay,
        Vdc,
        // Names the server and other parts use.
        IO1,
        IO2,
        IO3,
        FKT,
        ISH,
        ILT,
        Current1,
        Current2,
        Current4,
        ThermalCapacity,
        ThermalLife,
        THD
    }

    /// <summary>
    /// UserConfiguration to CER99 take 0 to 18. Ignore is pinned at 255, the byte maximum, so
    /// members added before it cannot reach it.
    /// </summary>
    public enum CodeComplianceStandard : byte
    {
        UserConfiguration,
        EN50160,
        NVE,
        EN50160_ASYNC,
        ID4,
        ID5,
        ID6,
        ID7,
        ID8,
        ID9,
        ID10,
        ID11,
        IEC61000_4_30_Ed3_Class_S,
        IEC61000_4_30_Ed3_Class_A,
        IEEE1159_3,
        IEC61000_2_4__EN50160,
        CC,
        ESKOM,
        CER99,
        Ignore = 255
    }

    public enum CodeComplianceMeasuredType : byte
    {
        Status,
        Percent
    }

    public enum CodeComplianceTimeType : byte
    {
        Period,
        Window
    }

    public enum CodeCompliancesType : byte
    {
        OverAll,
        Frequency,
        VoltVariation,
        RapidVoltChange,
        VoltDips,
        ShortVoltInterruptions,
        LongVoltInterruptions,
        TemporaryOverVoltage,
        TransientOverVoltage,
        VoltageUnbalance,
        VoltageHarmonic,
        InterHarmonicVoltageHarmonic,
        FlickerSeverity,
        // Names the server and other parts use.
        PST,
    }

    /// <summary>
    /// The order differs from EnergyType. For example, S is 4 here while kVA is 2 there, so the two
    /// enums cannot be cast into each other.
    /// </summary>
    public enum CodeEnergyType : byte
    {
        P_IN,
        P_OUT,
        Q_IN,
        Q_OUT,
        S
    }

    public enum CodesFlaged : byte
    {
        OK,
        MissingCycles
    }

    /// <summary>
    /// Automatic is 0 and is the default. Sum is 16 and Aggregation_Cycle follows at 17.
    /// </summary>
    public enum CodesAggregationType:byte
    {
        Automatic,
        Base,
        TenMinutes,
        TwoHours,
        BaseClassA,
        ThreeSeconds,
        TenSeconds,
        FiveMinutes,
        FifteenMinutes,
        ThirtyMinutes,
        OneHour,
        OneDay,
        OneMonth,
        OneWeek,
        OneYear,
        Statistical,
        /// <summary>
        /// Values added up over the period rather than averaged, as energy is.
        /// </summary>
        Sum,
        // Names the server and other parts use.
        Aggregation_Cycle,
        RMSAvg,
        CP95,
        DATA_GROUP_WEEKDAY,
        DATA_GROUP_RAW,
    }

    /// <summary>
    /// 89 members numbered 0 to 88. The ushort base type allows values up to 65535, wider than the
    /// byte-backed enums beside it.
    /// </summary>
    public enum CodesGroup : ushort
    {
        Frequency,
        FrequencyWithFilter,
        FrequencyWithFIRFilter,
        FrequencyWithFFTFilter,
        FrequencyDevice,
        Peak,
        PeakFundamental,
        Wave,
        WaveFundamental,
        WaveBase,
        WaveWithFilter,
        WaveWithDigitalFilter,
        WaveWithOverlapingFFTFilter,
        WaveSeparator,
        RMS,
        TrueRMS,
        HarmonicRMS,
        RMSHarmonic,
        RMSHarmonicGroup,
        RMSHarmonicSubGroup,
        RMSHarmonicPercent,
        RMSHarmonicPercentGroup,
        RMSHarmonicPercentSubGroup,
        THD,
        Crest,
        KFactor,
        Negative_Unbalance,
        Zero_Unbalance,
        Positive_Sequence,
        Negative_Sequence,
        Zero_Sequence,
        ActivePower,
        ActivePowerHarmonic,
        ReactivePower,
        ReactivePowerHarmonic,
        ApparentPower,
        PowerFactor,
        UnderDeviation,
        OverDeviation,
        Temperature,
        Tolerance,
        Flickering_PST,
        Flickering_PLT,
        Energy,
        Compliance,
        DigitalInput,
        DigitalOutput,
        Relay,
        AnalogueInput,
        AnalogueOutput,
        InterHarmonicAmplitude,
        InterHarmonicAngle,
        InterHarmonicGroup,
        InterHarmonicSubGroup,
        InterHarmonicPhasorsAngle,
        FundamentalPhasorAngle,
        UserValues,
        Flagging,
        Vdc,
        Statistic,
        // Names the server and other parts use.
        Basic,
        RapidVoltageChange,
        VoltageEvents,
        MISC,
        SingleHarmonicAngle,
        PhasorAngle,
        SingleHarmonic,
        AverageRMSChannelTransfers,
        BatteryOfCapacitors,
        ThreeAnalogInputIndication,
        FourAnalogInputIndication,
        Flicker,
        Harmonic,
        Monitoring,
        Fundamental,
        InterHarmonic,
        TriplenAngle,
        PowerQualityBinary,
        Harmonics,
        Interharmonics,
        Current_Harmonics,
        Current_Interharmonics,
        Power_Harmonics,
        Power_Interharmonics,
        VN,
        VNEVENT,
        V,
        VLLAVG,
        VNAVG
    }

    /// <summary>
    /// None is the last member, at 3, so the default value is Voltage rather than None.
    /// </summary>
    public enum CodesVoltageCurrentType : byte
    {
        Voltage,
        Current,
        VoltageAndCurrent,
        None
    }

    /// <summary>
    /// None sits at 3, after Trigonometric. The default value is Arithmetic.
    /// </summary>
    public enum AvgCalculationType:byte
    {
        Arithmetic,
        RMS,
        // Names the server and other parts use.
        Trigonometric,
        None
    }

    public enum CodeHarmonicsInCalculation : byte
    {
        All,
        AllExceptFirstHarmonic,
        SingleHarmonic,
        Fundamental,
        User
    }

    /// <summary>
    /// Same order as TemperatureParameter, so External, DSP and PSU share the numbers 0, 1 and 2
    /// with its members.
    /// </summary>
    public enum CodeTemperatureType : byte
    {
        External,
        DSP,
        PSU
    }
}
