/*
 * Adds a float Factor and Tolerance to a signal descriptor, both starting as NaN.
 */
namespace FENROBEX.PQZIP.SignalDescriptors
{
    class Integer16BitParameter : SignalDescriptor
    {
        public float Factor;
        public float Tolerance;

        public Integer16BitParameter()
        {
            Factor = float.NaN;
            Tolerance = float.NaN;
        }
    }
}
