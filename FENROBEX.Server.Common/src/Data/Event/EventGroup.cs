using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Data.Event
{
    /// <summary>
    /// Values below 50 are G4K groups. FENROBEX groups start at 50 and are spaced apart.
    /// </summary>
    [DataContract]
    public enum EventGroup
    {
        [EnumMember]
        G4KGeneral = 0,
        [EnumMember]
        G4KPowerQuality = 1,
        [EnumMember]
        G4KSystem = 2,
        [EnumMember]
        G4KUserDefined = 3,
        [EnumMember]
        FENROBEXNodeSystem = 50,
        [EnumMember]
        FENROBEXSiteSystem = 150,
        [EnumMember]
        FENROBEXGeneral = 200,
        [EnumMember]
        FENROBEXJob = 250
    }
}
