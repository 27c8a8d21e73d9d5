using System;
using System.Collections;
using System.ComponentModel;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Attributes of data grid cells, keyed by series and point; -1 for either stands for the
	/// whole column or the whole row. Reading a cell that has none creates an empty set, assigning
	/// null removes it.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class CellAttributesCollection : ICollection, IRequiresAmbient, IListPersist
	{
		private IAmbient ambient;
		private Hashtable table = new Hashtable();

		public CellAttributesCollection()
			: this(null)
		{
		}

		internal CellAttributesCollection(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (CellAttributes item in table.Values)
				AmbientUtils.SetAmbient(item, ambient);
		}

		private static long Key(int series, int point)
		{
			return ((long)series << 32) | (uint)point;
		}

		public CellAttributes this[int series, int point]
		{
			get
			{
				CellAttributes item = (CellAttributes)table[Key(series, point)];
				if (item == null)
				{
					item = new CellAttributes(ambient);
					table[Key(series, point)] = item;
				}
				return item;
			}
			set
			{
				if (value == null)
					table.Remove(Key(series, point));
				else
				{
					AmbientUtils.SetAmbient(value, ambient);
					table[Key(series, point)] = value;
				}
				if (ambient != null)
					ambient.Repaint(RepaintFlags.DataGrid);
			}
		}

		public int Count
		{
			get { return table.Count; }
		}

		public void Clear()
		{
			table.Clear();
		}

		/// <summary>
		/// Copies into cell what is set for the column of point, then for the row of series, then
		/// for the cell itself; false when none of them is set.
		/// </summary>
		internal bool a(CellAttributes cell, int series, int point)
		{
			bool applied = cell.TryCopyFrom((CellAttributes)table[Key(-1, point)]);
			applied |= cell.TryCopyFrom((CellAttributes)table[Key(series, -1)]);
			applied |= cell.TryCopyFrom((CellAttributes)table[Key(series, point)]);
			return applied;
		}

		public IEnumerator GetEnumerator()
		{
			return table.Values.GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			table.Values.CopyTo(array, index);
		}

		object ICollection.SyncRoot
		{
			get { return table.SyncRoot; }
		}

		bool ICollection.IsSynchronized
		{
			get { return table.IsSynchronized; }
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "series", "point" };
			return 2;
		}

		void IListPersist.SetItem(int[] index, object item)
		{
			this[index[0], index[1]] = (CellAttributes)item;
		}

		void IListPersist.EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item)
		{
			index = new int[2];
			item = null;
			foreach (DictionaryEntry entry in table)
			{
				if (entry.Value == enumeratedItem)
				{
					long key = (long)entry.Key;
					index[0] = (int)(key >> 32);
					index[1] = (int)key;
					item = entry.Value;
					break;
				}
			}
		}

		void IListPersist.Clear()
		{
			table.Clear();
		}

		object IListPersist.ItemFromIndex(int[] index)
		{
			return this[index[0], index[1]];
		}
	}
}
