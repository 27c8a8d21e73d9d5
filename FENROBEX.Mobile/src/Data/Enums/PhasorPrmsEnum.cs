/*
 * Short-backed phasor parameter layouts numbered 0 to 6, with UnsupportedPrms last.
 */
namespace FENROBEX.Mobile.Data.Enums
{
    public enum PhasorPrmsEnum : short
    {
        SinglePrm = 0,
        PhasorSeperated = 1,
        PureAndG5Phasor = 2,
        // Names the app uses elsewhere.
        PhasorTogether = 3,
        Unbalance = 4,
        MagnitudeAndAngle = 5,
        UnsupportedPrms = 6
    }
}
