/*
 * Outcome of checking whether a digital run's pattern bits are uniform.
 */
namespace FENROBEX.Data.Binary.Chunks.Data.Channels.Digital
{
    internal enum ControlBitsForDigitalData
    {
        AllZeroes, AllOnes, NotUnified
    }
}
