/*
 * Declares an empty class whose nested HarmonicParameter enum numbers ten parameters, V1 as 0
 * through Frequency as 9.
 */
namespace FENROBEX.Common.Data
{
    public class HarmonicParameters
    {
        public HarmonicParameters()
        {
        }

        public enum HarmonicParameter : int
        {
            V1 = 0,
            V2 = 1,
            V3 = 2,
            VN = 3,
            I1 = 4,
            I2 = 5,
            I3 = 6,
            IN = 7,
            DigitalIO = 8,
            Frequency = 9
        }
    }
}
