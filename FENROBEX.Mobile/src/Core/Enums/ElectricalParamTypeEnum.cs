/*
 * Byte codes for volt, current and power, each with a neutral variant, and None at 6.
 */
namespace FENROBEX.Mobile.Core.Enums
{
    public enum ElectricalParamTypeEnum : byte
    {
        Volt = (byte)0,
        Current = (byte)1,
        Power = (byte)2,
        VoltNeutral = (byte)3,
        CurrentNeutral = (byte)4,
        PowerNeutral = (byte)5,
        None = (byte)6,
    }  
}
