/*
 * Numbers channel kinds in a single byte. Values 0 to 14 are set explicitly, and all of them
 * except ElectricalVoltageOrCurrent carry a LocalizedDescription key with default text. Values 16
 * to 18 are set explicitly without text, and every member after COUNTER takes the next value by
 * position, up to Transient at 124. NotDefine is pinned at 255, and no member uses 15.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Stored as a byte. NotDefine uses the top value, 255, which keeps it apart from the real
    /// channel types that count up from 0.
    /// </summary>
    public enum ChannelTypeEnum : byte
    {
        [LocalizedDescription("Common_ChannelTypeEnum_ElectricalVoltage", "Voltage")]
        ElectricalVoltage = 0,
        [LocalizedDescription("Common_ChannelTypeEnum_ElectricalCurrent", "Current")]
        ElectricalCurrent = 1,
        [LocalizedDescription("Common_ChannelTypeEnum_ElectricalFrequency", "Frequency")]
        ElectricalFrequency = 2,
        [LocalizedDescription("Common_ChannelTypeEnum_DigitalInput", "Digital input")]
        DigitalInput = 3,
        [LocalizedDescription("Common_ChannelTypeEnum_DigitalOutput", "Digital output")]
        DigitalOutput = 4,
        /// <summary>
        /// AnalogInputA (5) and AnalogInputV (10) are the current and voltage forms of analog
        /// input; they are not adjacent, and the attribute-free AnalogInput further down is 69.
        /// </summary>
        [LocalizedDescription("Common_ChannelTypeEnum_AnalogInputA", "Analog input current")]
        AnalogInputA = 5,
        [LocalizedDescription("Common_ChannelTypeEnum_AnalogOutputA", "Analog output current")]
        AnalogOutputA = 6,
        [LocalizedDescription("Common_ChannelTypeEnum_Relay", "Relay")]
        Relay = 7,
        [LocalizedDescription("Common_ChannelTypeEnum_Custom", "Custom")]
        Custom = 8,
        [LocalizedDescription("Common_ChannelTypeEnum_Vdc", "Vdc")]
        Vdc = 9,
        [LocalizedDescription("Common_ChannelTypeEnum_AnalogInputV", "Analog input voltage")]
        AnalogInputV = 10,
        [LocalizedDescription("Common_ChannelTypeEnum_AnalogOutputV", "Analog output voltage")]
        AnalogOutputV = 11,
        /// <summary>
        /// Has no display text.
        /// </summary>
        ElectricalVoltageOrCurrent = 12,
        [LocalizedDescription("Common_ChannelTypeEnum_VirtualDigitalInput", "Virtual digital input")]
        VirtualDigitalInput = 13,
        /// <summary>
        /// Shows the same "Frequency" text as ElectricalFrequency, so the two look the same in the
        /// interface.
        /// </summary>
        [LocalizedDescription("Common_ChannelTypeEnum_FrequencyCBC", "Frequency")]
        FrequencyCBC = 14,
        /// <summary>
        /// Its place in the list does not affect numbering, because STATUS_BIT sets 16 explicitly
        /// right after it; without that explicit value STATUS_BIT would need 256, which does not
        /// fit a byte and would not compile.
        /// </summary>
        NotDefine = 255,
        STATUS_BIT = 16,
        COMMUNICATION_STATUS_BIT = 17,
        /// <summary>
        /// Last explicit value; FeederV below becomes 19 and each following line adds one, so
        /// inserting a member shifts all later values.
        /// </summary>
        COUNTER = 18,
        FeederV,
        CT_VOLTAGE_AC,
        CT_CURRENT_AC,
        CT_VOLTAGE_DC,
        CT_BINARY_INPUT,
        CT_BINARY_INPUT_DRY_CONTACTS,
        CT_BINARY_OUTPUT,
        CT_RELAY_OUTPUT,
        CT_CURRENT_AC_IN,
        CT_CURRENT_DC_IN,
        CT_VOLTAGE_DC_IN,
        CT_VOLTAGE_AC_IN,
        ChannelIsVoltage,
        ChannelIsCurrent,
        AIVolt,
        AOVolt,
        DigitalOut,
        CHANNEL_AMVM,
        CHANNEL_AVVM,
        CHANNEL_A,
        CHANNEL_V,
        V,
        A,
        CURRENT_CF_CLOSE,
        CURRENT_CR_OPEN,
        VIRTUAL,
        VIRTUAL_SCALED,
        // Names the server and other parts use.
        Standard,
        Physical,
        PhysicalPhasor,
        CurrentChannel,
        /// <summary>
        /// Lower-case none is 50 and is unrelated to NotDefine (255) or NotExists (99).
        /// </summary>
        none,
        Current,
        VirtualDigital,
        /// <summary>
        /// Frequency (53) and Freq (64) are distinct from ElectricalFrequency (2) and FrequencyCBC
        /// (14).
        /// </summary>
        Frequency,
        Q,
        C,
        RMSC,
        InlineCurrentSensor,
        CurrentTransformator,
        InlineVoltageSensor,
        DividedByResistorDiv,
        PMU,
        TriPhase,
        SinglePhase,
        Freq,
        ANALOG_INPUT,
        ANALOG_OUTPUT,
        ANALOG_INPUT_SECONDARY,
        ANALOG_OUTPUT_SECONDARY,
        AnalogInput,
        AnalogOutput,
        Voltage,
        uChannel,
        iChannel,
        U,
        I,
        Aux,
        Basic,
        Mapping,
        Merge,
        Power,
        ISOURCE,
        VSOURCE,
        UNKNOWN,
        ENERGY_SMI,
        LL_Feeder,
        LN_Feeder,
        RealLL_Feeder,
        RealLN_Feeder,
        Input1,
        Input2,
        LineChannel,
        DigitalChannel,
        VirtualChannel,
        VirtualI,
        AnalogInputPosStep,
        AnalogInputNegStep,
        VirtualITimeAvg,
        AnalogOutputBack,
        NotExists,
        ChannelType_FullPhaseVoltage,
        ChannelType_FullPhaseCurrent,
        ChannelType_ReceivedSinglePhase,
        ChannelType_Neutral,
        ChannelType_Ground,
        MillAmpTransformer,
        Electric,
        Temperatur,
        Vibration,
        OpticalPower,
        DigitalIO,
        CH_STATUS_MONITORING,
        CH_ANALOG_INPUTS,
        Analog,
        Phasor,
        Digital,
        Binary,
        Reserved,
        Logic,
        MeasuredOrCalculated,
        Model,
        ModelPlus,
        Line,
        ModelLine,
        /// <summary>
        /// Transient is 124, so the implicit run stays well below NotDefine; 131 more appended
        /// members would make the last one equal 255, which C# accepts as a duplicate of NotDefine
        /// without error.
        /// </summary>
        Transient
    }
}
