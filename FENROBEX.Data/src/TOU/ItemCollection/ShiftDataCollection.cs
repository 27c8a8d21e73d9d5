/*
 * Holds shifts in a dictionary keyed by shift ID. Items builds a new list on every call, and
 * TryGetShift uses it to find the shift that contains a local time stamp.
 */
using FENROBEX.Data.TOU.Item;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.TOU.ItemCollection
{
	public class ShiftDataCollection
	{
		private Dictionary<int, ShiftData> _shiftfCollection;

		public int Count
		{
			get
			{
				return this._shiftfCollection.Count;
			}
		}

		public List<ShiftData> Items
		{
			get
			{
				return this._shiftfCollection.Values.ToList<ShiftData>();
			}
		}

		public ShiftDataCollection()
		{
			this._shiftfCollection = new Dictionary<int, ShiftData>();
		}

		public void Add(ShiftData data)
		{
			// Throws ArgumentException if a shift with the same ID is already stored.
			this._shiftfCollection.Add(data.ID, data);
		}

		public void Remove(ShiftData rec)
		{
			this._shiftfCollection.Remove(rec.ID);
		}

		/// <summary>
		/// For an unknown ID it returns the first shift in dictionary order rather than null; on an
		/// empty collection ElementAt throws.
		/// </summary>
		public ShiftData Find(int id)
		{
			if (this._shiftfCollection.ContainsKey(id))
			{
				return this._shiftfCollection[id];
			}
			return this._shiftfCollection[this._shiftfCollection.ElementAt<KeyValuePair<int, ShiftData>>(0).Key];
		}

		public bool IsExist(ShiftData sD)
		{
			return this._shiftfCollection.ContainsKey(sD.ID);
		}

		/// <summary>
		/// Returns one more than the highest ID, so gaps are not reused: IDs 1 and 5 give 6, and an
		/// empty collection gives 1.
		/// </summary>
		public int GetFirstAvailableID()
		{
			int num = 1;
			if (this._shiftfCollection.Keys.Count > 0)
			{
				List<int> list = this._shiftfCollection.Keys.ToList<int>();
				list.Sort();
				num = list.Last<int>() + 1;
			}
			return num;
		}

		public void Clear()
		{
			this._shiftfCollection.Clear();
		}

		/// <summary>
		/// Returns the first shift in Items order whose IsTimeStampInShift accepts the time stamp;
		/// shift is null when the result is false.
		/// </summary>
		public bool TryGetShift(PQZDateTime localTimeStamp, out ShiftData shift)
		{
			shift = null;
			foreach (ShiftData item in this.Items)
			{
				if (!item.IsTimeStampInShift(localTimeStamp))
				{
					continue;
				}
				shift = item;
				return true;
			}
			return false;
		}
	}
}
