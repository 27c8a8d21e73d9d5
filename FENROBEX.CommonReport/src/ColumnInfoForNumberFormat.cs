/*
 * Holds two float fields that start at float.MinValue, the lowest finite float, plus a rule limit
 * type.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.CommonReport
{
	public class ColumnInfoForNumberFormat
	{
		public ColumnInfoForNumberFormat()
		{
			this.BiggestNum = float.MinValue;
			this.BiggestPower = float.MinValue;
		}

		public float BiggestNum { get; set; }
		public float BiggestPower { get; set; }
		public RuleLimitTypeEnum RuleLimitType { get; set; }
	}
}
