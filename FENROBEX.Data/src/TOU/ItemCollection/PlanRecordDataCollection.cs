using System.Collections.Generic;
using FENROBEX.Data.TOU.Item.PlanRecord;

namespace FENROBEX.Data.TOU.ItemCollection
{
	/// <summary>
	/// The plan records of a configuration.
	/// </summary>
	public class PlanRecordDataCollection
	{
		private List<PlanRecordBaseData> _planRecordCollection;

		public PlanRecordDataCollection()
		{
			this._planRecordCollection = new List<PlanRecordBaseData>();
		}

		public List<PlanRecordBaseData> Items
		{
			get
			{
				return this._planRecordCollection;
			}
		}
	}
}
