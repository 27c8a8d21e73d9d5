/*
 * Chooses chart or table display; each value carries a localized label and fallback.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.PQModule.Enums
{
	public enum DisplayOptions
	{
		[LocalizedDescription("PQ_DisplayOptions_Chart", "Chart")]
		Chart = 0,
		[LocalizedDescription("PQ_DisplayOptions_Table", "Table")]
		Table,
	}
}
