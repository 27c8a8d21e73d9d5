/*
 * Byte codes for how a value is computed: from cycle, class A or waveform binary data, harmonics,
 * frequency, I/O, user values, time stamps, or end and duration.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesComputationType : byte
    {
        BinaryCycleBased,
        BinaryClassABased,
        BinaryWaveBased,
        BinaryWaveBasedClassA,
        Frequency,
        FrequencyWaveBased,
        BinaryCycleBasedHarmonic,
        BinaryClassABasedHarmonic,
        IO,
        UserValue,
        TimeStampValue,
        EndDurationValue
    }
}
