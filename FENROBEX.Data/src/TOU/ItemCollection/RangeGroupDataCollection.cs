/*
 * Holds range groups in a list in insertion order and looks them up by ID with linear scans. Add
 * does not check IDs, so GetFirstAvailableID is how new unique IDs are chosen.
 */
using FENROBEX.Data.TOU.Item;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.TOU.ItemCollection
{
	public class RangeGroupDataCollection
	{
		/// <summary>
		/// Exposed directly through Items, so callers can change it without going through these
		/// methods.
		/// </summary>
		private List<RageGroupData> _GroupDataCollection;

		public int Count
		{
			get
			{
				return this._GroupDataCollection.Count;
			}
		}

		public List<RageGroupData> Items
		{
			get
			{
				return this._GroupDataCollection;
			}
		}

		public RangeGroupDataCollection()
		{
			this._GroupDataCollection = new List<RageGroupData>();
		}

		public List<int> GetIDsList()
		{
			List<int> nums = new List<int>();
			foreach (RageGroupData rageGroupDatum in this._GroupDataCollection)
			{
				nums.Add(rageGroupDatum.ID);
			}
			return nums;
		}

		public void Add(RageGroupData rec)
		{
			this._GroupDataCollection.Add(rec);
		}

		public void Remove(RageGroupData rec)
		{
			this._GroupDataCollection.Remove(rec);
		}

		/// <summary>
		/// Removes only the first group with this ID, and does nothing when no group has it.
		/// </summary>
		public void Remove(int id)
		{
			RageGroupData rageGroupDatum = this.Find(id);
			if (rageGroupDatum != null)
			{
				this.Remove(rageGroupDatum);
			}
		}

		/// <summary>
		/// Returns the first group with a matching ID, or null when there is none.
		/// </summary>
		public RageGroupData Find(int id)
		{
			foreach (RageGroupData rageGroupDatum in this._GroupDataCollection)
			{
				if (rageGroupDatum.ID.Equals(id))
				{
					return rageGroupDatum;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares with RageGroupData.Equals, not by ID.
		/// </summary>
		public bool Contains(RageGroupData group)
		{
			foreach (RageGroupData rageGroupDatum in this._GroupDataCollection)
			{
				if (!rageGroupDatum.Equals(group))
				{
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the smallest positive ID not in use; IDs 1, 2 and 4 give 3.
		/// </summary>
		public int GetFirstAvailableID()
		{
			List<int> nums = new List<int>();
			foreach (RageGroupData rageGroupDatum in this._GroupDataCollection)
			{
				nums.Add(rageGroupDatum.ID);
			}
			int num = 1;
			while (nums.Contains(num))
			{
				num++;
			}
			return num;
		}
	}
}
