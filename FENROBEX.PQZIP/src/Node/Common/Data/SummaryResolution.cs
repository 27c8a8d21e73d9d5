/*
 * Resolution of stored data: raw binary at 0, four summary levels at 1 to 4, and -1 for unknown.
 */
namespace FENROBEX.Node.Common.Data
{
	public enum SummaryResolution
	{
		Unknown = -1,
		Binary = 0,
		Summary1 = 1,
		Summary2 = 2,
		Summary3 = 3,
		Summary4 = 4
	}
}
