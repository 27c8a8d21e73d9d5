/*
 * Explicit uint values for event configuration kinds. The numbers are the identity and are sparse,
 * with gaps between groups, so members must keep their values when the list is edited. Related
 * kinds sit in numbered blocks, such as 100 to 106 and 110 to 116.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    public enum EventConfigurationIDEnum : uint
    {
        Dip = 1,
        Fault_Dip = 2,
        USR_Fault_Dip = 3,
        Swell = 10,
        Transient = 20,
        Notch = 25,
        Interuption = 30,
        RVC_UMAX = 40,
        RVC_USS = 45,
        InrushCurrent = 50, 
        USR_InrushCurrent = 51, // USR Inrush Current
        /// <summary>
        /// Listed before the distortion series but holds the highest value, 130; declaration order
        /// has no effect on explicit numbers.
        /// </summary>
        Oscillation = 130,
        LongCurrentDistortionTHD = 100,
        LongCurrentDistortionTDD = 101,
        LongCurrentDistortionH_0_10 = 102,
        LongCurrentDistortionH_11_16 = 103,
        LongCurrentDistortionH_17_22 = 104,
        LongCurrentDistortionH_23_34 = 105,
        LongCurrentDistortionH_35 = 106,
        ShortCurrentDistortionTHD = 110,
        ShortCurrentDistortionTDD = 111,
        ShortCurrentDistortionH_0_10 = 112,
        ShortCurrentDistortionH_11_16 = 113,
        ShortCurrentDistortionH_17_22 = 114,
        ShortCurrentDistortionH_23_34 = 115,
        ShortCurrentDistortionH_35 = 116
      
    }
    
 
}
