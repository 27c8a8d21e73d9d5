/*
 * Gives each real-time parameter a fixed integer code from 0 to 103, grouped as measured analog
 * values, relay and digital outputs, digital inputs, and a final run of named values. Each member
 * sets its number explicitly, so reordering or inserting lines does not change any code. The enum
 * is a data contract, and DataContractSerializer writes enum members by name. Renaming a member
 * therefore changes what goes over the wire, even when its number stays the same.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Node {

    /// <summary>
    /// The contract name is set explicitly, so renaming the C# type does not change the serialized
    /// contract name.
    /// </summary>
    [DataContract(Name = "RealTimeDataParameterCode")]
    public enum RealTimeDataParameterCode
    {
        #region RealTime measured analog parameters
        /// <summary>
        /// Codes 0 to 8 cover RMS: V1, V2 and V3 are 0 to 2, V12, V23 and V31 are 3 to 5, and I1,
        /// I2 and I3 are 6 to 8.
        /// </summary>
        [EnumMember]
        RMS_V1 = 0,
        [EnumMember]
        RMS_V2 = 1,
        [EnumMember]
        RMS_V3 = 2,
        [EnumMember]
        RMS_V12 = 3,
        [EnumMember]
        RMS_V23 = 4,
        [EnumMember]
        RMS_V31 = 5,
        [EnumMember]
        RMS_I1 = 6,
        [EnumMember]
        RMS_I2 = 7,
        [EnumMember]
        RMS_I3 = 8,

        /// <summary>
        /// THD runs from 9 to 20, starting with VN and placing IN and IDC at 16 and 17, before I1
        /// to I3.
        /// </summary>
        [EnumMember]
        THD_VN = 9,
        [EnumMember]
        THD_V1 = 10,
        [EnumMember]
        THD_V2 = 11,
        [EnumMember]
        THD_V3 = 12,
        [EnumMember]
        THD_V12 = 13,
        [EnumMember]
        THD_V23 = 14,
        [EnumMember]
        THD_V31 = 15,
        [EnumMember]
        THD_IN = 16,
        [EnumMember]
        THD_IDC = 17,
        [EnumMember]
        THD_I1 = 18,
        [EnumMember]
        THD_I2 = 19,
        [EnumMember]
        THD_I3 = 20,

        /// <summary>
        /// Active, reactive and apparent power each take four codes in the order L1, L2, L3, Total,
        /// giving 21–24, 25–28 and 29–32.
        /// </summary>
        [EnumMember]
        ActivePower_L1 = 21,
        [EnumMember]
        ActivePower_L2 = 22,
        [EnumMember]
        ActivePower_L3 = 23,
        [EnumMember]
        ActivePower_Total = 24,

        [EnumMember]
        ReactivePower_L1 = 25,
        [EnumMember]
        ReactivePower_L2 = 26,
        [EnumMember]
        ReactivePower_L3 = 27,
        [EnumMember]
        ReactivePower_Total = 28,

        [EnumMember]
        ApparentPower_L1 = 29,
        [EnumMember]
        ApparentPower_L2 = 30,
        [EnumMember]
        ApparentPower_L3 = 31,
        [EnumMember]
        ApparentPower_Total = 32,
        #endregion

        #region RealTime MODBUS out parameters
        /// <summary>
        /// Relay outputs use four cards of three outputs each, so the code is 33 + (card−1)×3 +
        /// (output−1). For example, card 3 DO2 is 33 + 6 + 1 = 40.
        /// </summary>
        [EnumMember] IO_RELAY_CARD_1_DO1 = 33,
        [EnumMember] IO_RELAY_CARD_1_DO2 = 34,
        [EnumMember] IO_RELAY_CARD_1_DO3 = 35,
        [EnumMember] IO_RELAY_CARD_2_DO1 = 36,
        [EnumMember] IO_RELAY_CARD_2_DO2 = 37,
        [EnumMember] IO_RELAY_CARD_2_DO3 = 38,
        [EnumMember] IO_RELAY_CARD_3_DO1 = 39,
        [EnumMember] IO_RELAY_CARD_3_DO2 = 40,
        [EnumMember] IO_RELAY_CARD_3_DO3 = 41,
        [EnumMember] IO_RELAY_CARD_4_DO1 = 42,
        [EnumMember] IO_RELAY_CARD_4_DO2 = 43,
        [EnumMember] IO_RELAY_CARD_4_DO3 = 44,

        /// <summary>
        /// Digital outputs use four cards of four outputs, so the code is 45 + (card−1)×4 +
        /// (output−1). For example, card 2 DO3 is 45 + 4 + 2 = 51.
        /// </summary>
        [EnumMember] IO_DIGITAL_OUT_CARD_1_DO1 = 45,
        [EnumMember] IO_DIGITAL_OUT_CARD_1_DO2 = 46,
        [EnumMember] IO_DIGITAL_OUT_CARD_1_DO3 = 47,
        [EnumMember] IO_DIGITAL_OUT_CARD_1_DO4 = 48,
        [EnumMember] IO_DIGITAL_OUT_CARD_2_DO1 = 49,
        [EnumMember] IO_DIGITAL_OUT_CARD_2_DO2 = 50,
        [EnumMember] IO_DIGITAL_OUT_CARD_2_DO3 = 51,
        [EnumMember] IO_DIGITAL_OUT_CARD_2_DO4 = 52,
        [EnumMember] IO_DIGITAL_OUT_CARD_3_DO1 = 53,
        [EnumMember] IO_DIGITAL_OUT_CARD_3_DO2 = 54,
        [EnumMember] IO_DIGITAL_OUT_CARD_3_DO3 = 55,
        [EnumMember] IO_DIGITAL_OUT_CARD_3_DO4 = 56,
        [EnumMember] IO_DIGITAL_OUT_CARD_4_DO1 = 57,
        [EnumMember] IO_DIGITAL_OUT_CARD_4_DO2 = 58,
        [EnumMember] IO_DIGITAL_OUT_CARD_4_DO3 = 59,
        [EnumMember] IO_DIGITAL_OUT_CARD_4_DO4 = 60,
        #endregion

        #region RealTime MODBUS in parameters
        /// <summary>
        /// Digital inputs use four cards of eight, so the code is 61 + (card−1)×8 + (n−1). For
        /// example, card 4 DO5 is 61 + 24 + 4 = 89.
        /// </summary>
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO1 = 61,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO2 = 62,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO3 = 63,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO4 = 64,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO5 = 65,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO6 = 66,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO7 = 67,
        [EnumMember] IO_DIGITAL_IN_CARD_1_DO8 = 68,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO1 = 69,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO2 = 70,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO3 = 71,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO4 = 72,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO5 = 73,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO6 = 74,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO7 = 75,
        [EnumMember] IO_DIGITAL_IN_CARD_2_DO8 = 76,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO1 = 77,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO2 = 78,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO3 = 79,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO4 = 80,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO5 = 81,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO6 = 82,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO7 = 83,
        [EnumMember] IO_DIGITAL_IN_CARD_3_DO8 = 84,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO1 = 85,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO2 = 86,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO3 = 87,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO4 = 88,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO5 = 89,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO6 = 90,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO7 = 91,
        [EnumMember] IO_DIGITAL_IN_CARD_4_DO8 = 92,
        // Names the server and other parts use.
        Vab2 = 93,
        /// <summary>
        /// Vbc2 through Seq_I2 continue one by one from Vab2 = 93 and end the enum at 103, so the
        /// next free code is 104.
        /// </summary>
        Vbc2 = 94,
        Vca2 = 95,
        Va2 = 96,
        Vb2 = 97,
        Vc2 = 98,
        Ia2 = 99,
        Ib2 = 100,
        Ic2 = 101,
        Seq_V2 = 102,
        Seq_I2 = 103,
        #endregion
    }
}
