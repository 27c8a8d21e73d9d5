/*
 * Two combining modes: Sum as 0 and MaxValue implicitly 1.
 */
namespace FENROBEX.Data.EnergyModule.Enums
{
	public enum AggregationSetType
	{
		Sum = 0,
		MaxValue
	}
}
