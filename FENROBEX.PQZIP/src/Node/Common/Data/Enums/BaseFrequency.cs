/*
 * Byte code for the nominal grid frequency: 50 Hz is 0, 60 Hz is 1.
 */
namespace FENROBEX.Node.Common.Data.Enums
{
	public enum BaseFrequency : byte
	{
		Freq50Hz = 0,
		Freq60Hz = 1
	}
}
