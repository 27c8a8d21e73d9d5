using System.Collections.Generic;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Data.TOU.ItemCollection
{
	/// <summary>
	/// The day groups of a plan, in the order they were added.
	/// </summary>
	public class GroupDataCollection
	{
		private List<DailyGroupData> _groupCollection;

		public GroupDataCollection()
		{
			this._groupCollection = new List<DailyGroupData>();
		}

		public List<DailyGroupData> Items
		{
			get
			{
				return this._groupCollection;
			}
		}

		public void Add(DailyGroupData data)
		{
			this._groupCollection.Add(data);
		}
	}
}
