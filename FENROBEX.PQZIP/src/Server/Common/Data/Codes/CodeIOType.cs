/*
 * Byte codes for the kinds of I/O channel, including relays and Vdc.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeIOType : byte
    {
        DigitalInput,
        DigitalOutput,
        AnalogueInput,
        AnalogueOutput,
        Relay,
        Vdc
    }
}
