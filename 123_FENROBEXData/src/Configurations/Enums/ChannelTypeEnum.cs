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
        NotDefine = 255,
        STATUS_BIT = 16,
        COMMUNICATION_STATUS_BIT = 17,
        COUNTER = 18
    }
}
