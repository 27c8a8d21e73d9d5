using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.G3.Enums
{
    /// <summary>
    /// TargetUpdateFaultActionEnum
    /// </summary>
    public enum TargetUpdateFaultActionEnum : ushort
    {
        /// <summary>
        /// StayOnCurrentVolLevel
        /// </summary>
        [LocalizedDescription("Common_G3_TargetUpdateFaultAction_StayOnCurrentVolLevel", "Stay on the current voltage level")]
        STAYONCURRENTVOLLEVEL = 0,
        /// <summary>
        /// RampToDefaultLevel
        /// </summary>
        [LocalizedDescription("Common_G3_TargetUpdateFaultAction_RampToDefaultLevel", "Ramp to the default level")]
        RAMPTODEFAULTLEVEL = 1
    }
}
