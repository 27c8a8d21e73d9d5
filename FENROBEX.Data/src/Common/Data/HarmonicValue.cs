/*
 * Holds a mutable pair of floats, X and Y, set through the constructor or the public setters.
 */
namespace FENROBEX.Data.Common.Data
{
    public class HarmonicValue
    {
        public float XParam { get; set; }
        public float YParam { get; set; }

        public HarmonicValue()
        {
        }

        public HarmonicValue(float x, float y)
        {
            XParam = x;
            YParam = y;
        }
    }
}
