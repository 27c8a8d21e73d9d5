/*
 * Byte status of a summary record; Ignore takes 255, the top byte value.
 */
namespace FENROBEX.Node.Common.Data.Enums
{
	public enum SummaryStatus : byte
	{
		Ok = 0,
		PartialData = 1,
		NoSync = 2,
		Ignore = (byte)255
	}
}
