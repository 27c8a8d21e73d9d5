/*
 * Hardware models with explicit numbers. Each number matches the digits in its member's name.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum Technology:int
    {
        G4500 = 4500,
        G3500 = 3500,
        G4430 = 4430,
        G4420 = 4420,
        G4410 = 4410,
        // Names the server and other parts use.
        QWavePqNodeDCT_3_2 = 4501,
        SSPExpanded2500_4_40 = 4502,
        NanoExpanded2500_4_42 = 4503,
        NanoExpandedStudy_4_43 = 4504,
        MiniDSPExpanded2500_5_00 = 4505
    }
}
