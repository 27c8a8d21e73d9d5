using System;
using System.Collections;
using System.ComponentModel;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Attributes of single points, keyed by series and point; series -1 stands for that point in
	/// every series. Reading a point that has none creates an empty set, assigning null removes
	/// it. When a point is painted, the attributes for every series are applied first and those of
	/// its own series over them.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PointAttributesCollection : ICollection, IRequiresAmbient, IListPersist, IDisposable
	{
		private IAmbient ambient;
		private Hashtable table = new Hashtable();

		public PointAttributesCollection()
			: this(null)
		{
		}

		internal PointAttributesCollection(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (PointAttributes item in table.Values)
				AmbientUtils.SetAmbient(item, ambient);
		}

		private static long Key(int series, int point)
		{
			return ((long)series << 32) | (uint)point;
		}

		private void Repaint()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.PointLook | RepaintFlags.Legend);
		}

		/// <summary>
		/// The attributes of point in series; created when missing. Setting null removes them.
		/// </summary>
		public PointAttributes this[int series, int point]
		{
			get
			{
				PointAttributes item = a(series, point);
				if (item == null)
				{
					item = new PointAttributes(ambient);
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
				Repaint();
			}
		}

		/// <summary>
		/// The attributes of point in every series.
		/// </summary>
		public PointAttributes this[int point]
		{
			get { return this[-1, point]; }
			set { this[-1, point] = value; }
		}

		public int Count
		{
			get { return table.Count; }
		}

		public void Clear()
		{
			table.Clear();
			Repaint();
		}

		/// <summary>
		/// The attributes stored for series and point, or null.
		/// </summary>
		internal PointAttributes a(int series, int point)
		{
			return (PointAttributes)table[Key(series, point)];
		}

		public PointAttributes GetPointAttributes(int series, int point)
		{
			return a(series, point);
		}

		/// <summary>
		/// Applies to attributes what is set for point in every series and then for point in series;
		/// false when neither is set.
		/// </summary>
		internal bool a(int series, int point, AttributesBase attributes)
		{
			bool applied = false;
			PointAttributes all = a(-1, point);
			if (all != null)
				applied |= all.Apply(attributes);
			PointAttributes own = a(series, point);
			if (own != null)
				applied |= own.Apply(attributes);
			return applied;
		}

		/// <summary>
		/// Removes one attribute from every point.
		/// </summary>
		internal void ClearAttribute(AttributeCode code)
		{
			foreach (PointAttributes item in table.Values)
				item.RemoveAttribute(code);
		}

		#region ICollection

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

		#endregion

		#region IListPersist

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "series", "point" };
			return 2;
		}

		void IListPersist.SetItem(int[] index, object item)
		{
			this[index[0], index[1]] = (PointAttributes)item;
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

		#endregion

		void IDisposable.Dispose()
		{
			foreach (object item in table.Values)
				if (item is IDisposable)
					((IDisposable)item).Dispose();
		}
	}
}
