/*
 * Plain record base carrying only a Name, which starts as an empty string rather than null.
 */
using FENROBEX.Data.TOU.Item;
using FENROBEX.Logging;
using FENROBEX.Translator;

namespace FENROBEX.Data.TOU.Item
{
	public class BaseRecordData
	{
		protected static readonly decimal DAY_PARTS_DEFAULT_AMOUNT = 5;

        public BaseRecordData()
		{
		}

        public string Name { get; set; } = "";
    }
}
