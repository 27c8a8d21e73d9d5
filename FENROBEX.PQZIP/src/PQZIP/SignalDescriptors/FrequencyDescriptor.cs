/*
 * Frequency signal descriptor with a nominal value and a tolerance, each given a four-byte length
 * matching a float.
 */
namespace FENROBEX.PQZIP.SignalDescriptors
{
    class FrequencyDescriptor : SignalDescriptor
    {
        public const byte NOMINAL_LENGTH = 4;
        public const byte TOLERANCE_LENGTH = 4;

        public float Nominal;
        public float Tolerance;
        public bool IsDSPTimer;
        public bool Is64BitFrequency;
    }
}
