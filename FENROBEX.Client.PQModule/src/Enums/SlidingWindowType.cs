using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.PQModule.Enums
{
	/// <summary>
	/// enumeration of sliding window types.
	/// </summary>
	public enum SlidingWindowType
	{
		/// <summary>
		/// Standard is zero, so an unset SlidingWindowType value means the sliding window.
		/// </summary>
		[LocalizedDescription("PQ_SlidingWindowType_Standard", "Sliding window")]
		Standard = 0,
		[LocalizedDescription("PQ_SlidingWindowType_AllPeriod", "All the period")]
		AllPeriod,
	}
}
