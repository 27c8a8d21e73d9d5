/*
 * Byte codes for measurement units. Only NoUnit takes the implicit 0; every other unit has a fixed
 * number with gaps, so a new unit needs an explicit value.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesQuantityUnit : byte
    {
		NoUnit,
		Volt = 6,
		Ampere = 7,
		VA = 8,
		Watt = 9,
		VAr = 10,
		Hertz = 15,
		Celsius = 16,
		Percent = 19,
		PerUnit = 20,
		PF = 21,
		WattHour = 22,
		VAHour = 23,
		VArHour = 24,
        Bool = 25,
		Analog = 26,
		Radians = 27
    }
}
