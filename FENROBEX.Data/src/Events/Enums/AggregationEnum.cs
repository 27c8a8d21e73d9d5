namespace FENROBEX.Data.Events.Enums
{
	/// <summary>
	/// Byte-backed with two explicit values.
	/// </summary>
	public enum AggregationEnum : byte
	{
		NotAggregated = 0,

		Aggregated = 1,
		// Names the server and other parts use.
		PerCurve = 2,
		Aggreagatable = 3
	}
}
