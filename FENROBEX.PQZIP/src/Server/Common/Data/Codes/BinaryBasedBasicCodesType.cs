/*
 * Byte codes for basic quantities computed from binary data: voltages, currents, their pairings,
 * frequency, I/O and user values. Members are numbered implicitly from 0, so inserting one shifts
 * every later value.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum BinaryBasedBasicCodesType : byte
    {
        V1,
        V2,
        V3,
        VN,
        V5,
        V12,
        V23,
        V31,
        V123,
        I1,
        I2,
        I3,
        IN,
        I5,
        I12,
        I23,
        I31,
        I123,
        V1I1,
        V2I2,
        V3I3,
        V12I12,
        V23I23,
        V31I31,
        V123I123,
        VNIN,
        Frequency,
        IODigitalInput,
        IODigitalOutput,
        IOAnalogInput,
        IOAnalogOutput,
        IORelay,
        UserValues,
        None
    }
}
