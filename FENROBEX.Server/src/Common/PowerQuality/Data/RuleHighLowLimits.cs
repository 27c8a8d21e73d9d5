/*
 * Stores a rule's low and high limits, fixed when constructed, together with a settable percentage
 * limit.
 */
namespace FENROBEX.Server.Common.PowerQuality.Data
{
	public class RuleHighLowLimits
	{
		public float HighLimit { get; private set; }
		public float LowLimit { get; private set; }
		public float PercentageLimit { get; set; }

		public RuleHighLowLimits(float lowLimit, float highLimit)
		{
			HighLimit = highLimit;
			LowLimit = lowLimit;
		}
	}
}
