using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Data.EventTemplates
{
    /// <summary>
    /// Duration limitation
    /// </summary>
    [DataContract]
    public enum EventDurationLimitation
    {
        /// <summary> Zero Duration </summary>
        [EnumMember]
        ZeroDuration,
        /// <summary> Non-Zero Duration </summary>
        [EnumMember]
        NonZeroDuration,
        /// <summary> Zero Duraion and Non-Zero Duration </summary>
        [EnumMember]
        ZeroDuraionAndNonZeroDuration
    }
}
