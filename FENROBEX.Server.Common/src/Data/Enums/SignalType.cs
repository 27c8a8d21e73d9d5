/*
 * Named signals per phase and phase pair, numbered in declaration order.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum CodeSignals
    {
        /// <summary>
        /// V1 to VN take 0 to 3 and I1 starts at 4, whereas I1 is 9 in BinaryBasedBasicCodesType.
        /// Values must be mapped by name between the two.
        /// </summary>
        V1,
        V2,
        V3,
        VN,
        I1,
        I2,
        I3,
        IN,
        I5,       
        P1,
        P2,
        P3,
        PN,        
        V12,
        V23,
        V31,
        I12,
        I23,
        I31,
        P12,
        P23,
        P31,
        V123,
        V123Delta,
        I123,
        I123Delta,
        P123,
        P123Delta
    }

    public enum VoltageCurrent
    {
        Voltage,
        Current
    }
}
