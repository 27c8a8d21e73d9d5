/*
 * Holds tariffs in a dictionary keyed by tariff ID, with lookups and a way to pick an unused ID.
 */
using FENROBEX.Data.TOU.Item;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.TOU.ItemCollection
{
	public class TariffDataCollection
	{
		private Dictionary<int, TariffData> _tariffCollection;

		public int Count
		{
			get
			{
				return this._tariffCollection.Count;
			}
		}

		public List<TariffData> Items
		{
			get
			{
				return this._tariffCollection.Values.ToList<TariffData>();
			}
		}

		public TariffDataCollection()
		{
			this._tariffCollection = new Dictionary<int, TariffData>();
		}

		public void Add(TariffData data)
		{
			this._tariffCollection.Add(data.ID, data);
		}

		public void Remove(TariffData rec)
		{
			this._tariffCollection.Remove(rec.ID);
		}

		/// <summary>
		/// Returns null only when the collection is empty; an unknown ID falls back to the first
		/// tariff in dictionary order.
		/// </summary>
		public TariffData Find(int id)
		{
			if (this._tariffCollection.Keys.Count == 0)
			{
				return null;
			}
			if (this._tariffCollection.ContainsKey(id))
			{
				return this._tariffCollection[id];
			}
			return this._tariffCollection[this._tariffCollection.ElementAt<KeyValuePair<int, TariffData>>(0).Key];
		}

		public bool IsExist(TariffData tD)
		{
			return this._tariffCollection.ContainsKey(tD.ID);
		}

		public bool IsExist(int tId)
		{
			return this._tariffCollection.ContainsKey(tId);
		}

		/// <summary>
		/// Returns the smallest positive unused ID, so gaps are reused: IDs 1, 2 and 4 give 3,
		/// unlike ShiftDataCollection.
		/// </summary>
		public int GetFirstAvailableID()
		{
			int num = 1;
			while (this._tariffCollection.ContainsKey(num))
			{
				num++;
			}
			return num;
		}

		public void Clear()
		{
			this._tariffCollection.Clear();
		}
	}
}
