using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Data.TOU.ItemCollection
{
	/// <summary>
	/// The charges of a plan, in the order they were added.
	/// </summary>
	public class ChargeDataCollection
	{
		private List<PlanChargeData> _chargeCollection;

		public ChargeDataCollection()
		{
			this._chargeCollection = new List<PlanChargeData>();
		}

		public List<PlanChargeData> Items
		{
			get
			{
				return this._chargeCollection;
			}
		}

		public void Add(PlanChargeData data)
		{
			this._chargeCollection.Add(data);
		}

		/// <summary>
		/// Null when no charge has this ID.
		/// </summary>
		/// <summary>
		/// Whether an equal charge (same name, ID and type) is in the collection.
		/// </summary>
		public bool IsExist(PlanChargeData data)
		{
			return this._chargeCollection.Contains(data);
		}

		public void Remove(PlanChargeData data)
		{
			this._chargeCollection.Remove(data);
		}

		/// <summary>
		/// The smallest ID from 1 up that no charge uses.
		/// </summary>
		public int GetFirstAvailableID()
		{
			int num = 1;
			while (this._chargeCollection.Any(c => c != null && c.ID == num))
			{
				num++;
			}
			return num;
		}

		public PlanChargeData GetChargeByID(int id)
		{
			return this._chargeCollection.FirstOrDefault(c => c != null && c.ID == id);
		}
	}
}
