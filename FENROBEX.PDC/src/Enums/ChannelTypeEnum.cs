/*
 * Channel kinds: none, voltage, current, analog, digital or frequency.
 */
namespace FENROBEX.PDC.Enums
{
    public enum ChannelTypeEnum
    {
        None,
        Voltage,
        Current,
        Analog,
        Digital,
        Frequency
    }
}
