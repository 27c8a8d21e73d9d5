using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Data.Enums
{
    /// <summary>
    /// With DataContract, only members marked EnumMember can be serialized; a new member without
    /// the attribute fails serialization.
    /// </summary>
    [DataContract]
    public enum  BinaryParameter
    {
        [EnumMember]
        V1,
        [EnumMember]
        V2,
        [EnumMember]
        V3,
        [EnumMember]
        VN,
        [EnumMember]
        V5,
        [EnumMember]
        I1,
        [EnumMember]
        I2,
        [EnumMember]
        I3,
        [EnumMember]
        IN,
        [EnumMember]
        I5,
        [EnumMember]
        Frequency,

        [EnumMember]
        IODigitalInput,
        [EnumMember]
        DSPTimer,
        [EnumMember]
        IODigitalOutput,
        [EnumMember]
        IORelay,
        [EnumMember]
        IOAnalogInput,
        [EnumMember]
        IOAnalogOutput,
        [EnumMember]
        UserValues,
        [EnumMember]
        Vdc
    }
}
