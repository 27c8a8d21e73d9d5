using System.Linq;

namespace FENROBEX.Data.Configurations.Enums
{
    /// <summary>
    /// Ordinals are implicit from zero, so reordering changes the meaning of stored values.
    /// </summary>
    public enum GatwaySupportPhasorAngleEnum 
    {
        /// <summary>
        /// Gateway support PHASOR_AMP and PHASOR_ANG if its not supported - all sub scada will use HRMS and ANG from comtrede component
        /// </summary>
        SupportPhasorAmpAng ,

        /// <summary>
        /// Gateway support Only PHASOR_ANG but at the same cycle - per cycle , and still do not have PHASOR_AMP
        /// </summary>
        SupportOnlyPHASORANGWithHRMSCycle,

        /// <summary>
        /// Support only HRMS and ANG 
        /// </summary>
        SupportOnlyHRMSANG,

        /// <summary>
        /// gateway support HRMS and PHASOR_ANG but not fully simultaneous at the same cycl - edge effect
        /// </summary>
        SupportOnlyPHASORANGWithHRMS,
        // Names the server and other parts use.
        fifty_sixty_hz,
        none,
        fifty_60_Hz,
        hz50_60Hz_special_Set

    }
}
