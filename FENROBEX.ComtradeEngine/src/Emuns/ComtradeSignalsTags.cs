/*
 * Public list of signal tag names. Each line groups alternative spellings, following the order of
 * phase voltages, line-to-line voltages, neutral, phase and earth currents, line-to-line currents,
 * and frequency. After these come the bare phase letters in both cases, then Unknown and V. Values
 * are assigned from zero in declaration order, so inserting a member shifts every value after it.
 */
namespace FENROBEX.ComtradeEngine.Emuns
{
    public enum ComtradeSignalsTags
    {
        VA, VAN, VAB, VL1, VL1N, UL1, UL1E, UR, VOLTAGE_V1, V1, 
        VB, VBN, VBC, VL2, VL2N, UL2, UL2E, VOLTAGE_V2, US, V2,
        VC, VCN, VCA, VL3, VL3N, UL3, UL3E, VOLTAGE_V3, UT, V3, 
        UL12, VOLTAGE_V12, VL12, V12, VRY, UL23, VOLTAGE_V23, VL23, V23, VYB,
        UL31, VOLTAGE_V31, VL31, V31, VBR, U, VS, Uen, VOLTAGE_VN, VN, 
        Vn, V4, V5, VOLTAGE_V5, VDC,
        IR, IA, IL1, CURRENT_I1, I1, IS, IB, IL2, CURRENT_I2, I2, 
        IT, IC, IL3, CURRENT_I3, I3,IY,I,IG, IN, IE,IEP, CURRENT_IE, CURRENT_IN,
        IL12, CURRENT_I12, I12, IL23, CURRENT_I23, I23, IL31, CURRENT_I31, I31,
        VOLTAGE_PHYSICAL, CURRENT_PHYSICAL,
        Freq,Frequency,

        A, a, B, b, C, c, N, n, Neutral, NEUTRAL,
        Unknown,
        V
    }
}
