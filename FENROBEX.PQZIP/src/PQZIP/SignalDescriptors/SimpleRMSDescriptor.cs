/*
 * RMS signal settings kept in four public fields, with no validation.
 */
namespace FENROBEX.PQZIP.SignalDescriptors
{
    class SimpleRMSDescriptor : SignalDescriptor
    {
        public ushort NumberOfHarmonics;

        public float Nominal;

        public float Multiplier;

        public float Tolerance;
    }
}
