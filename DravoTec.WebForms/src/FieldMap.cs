using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms {
	#region FieldMapCollection

	public sealed class FieldMapCollection : ICollection {
		private ArrayList m_list;
		private DataSourceSettings m_dataSourceSettings;

		public FieldMapCollection() { 
			this.m_list = new ArrayList();
		}

		public FieldMapCollection(DataSourceSettings dataSourceSettings)
            : this() {   
			this.m_dataSourceSettings = dataSourceSettings;
		}

		internal DataSourceSettings DataSourceSettings {
			get {
				return this.m_dataSourceSettings;
			}
		}

		/// <summary>
		/// Replaces the whole list with one FieldMap per descriptor, in descriptor order, then
		/// fixes roles so the set is usable. Requires a DataSourceSettings, since its Style is read
		/// here and in GetDefaultUsage.
		/// </summary>
		internal void LoadFromDescriptors(PropertyDescriptorCollection descriptors) {
			int count = descriptors.Count;
			this.m_list.Clear();
			this.m_list.Capacity = count;
			DataSourceStyles style = this.m_dataSourceSettings.Style;
			int valueCount = 0;
			int xValueCount = 0;
			int labelCount = 0;

			for (int i = 0; i < count; i++) {
				PropertyDescriptor descriptor = descriptors[i];
				FieldUsage usage = this.GetDefaultUsage(Type.GetTypeCode(descriptor.PropertyType));

				// Only the first X value field is kept; later date fields become NotUsed.
				if (usage == FieldUsage.XValue) {
					xValueCount++;
					if (xValueCount > 1) {
						usage = FieldUsage.NotUsed;
					}
				}
				else if (usage == FieldUsage.Label) {
					labelCount++;
					if (labelCount > 1) {
						usage = FieldUsage.NotUsed;
					}
				}
				else if (usage == FieldUsage.Value) {
					if ((style & DataSourceStyles.ReadXValues) != DataSourceStyles.Default) {
						// Value fields alternate in pairs: with ReadXValues the 1st, 3rd, 5th
						// value field become X values and the 2nd, 4th, 6th stay values. For four
						// numeric fields that gives X, Y, X, Y. ReadXValues is checked first, so
						// it wins over ReadYFromValues when both are set.
						if ((valueCount & 1) == 0) {
							usage = FieldUsage.XValue;
						}
					}
					else if ((style & DataSourceStyles.ReadYFromValues) != DataSourceStyles.Default) {
						// Same pairing as above, but the even-counted field becomes the range
						// start (FromValue) of the value that follows it.
						if ((valueCount & 1) == 0) {
							usage = FieldUsage.FromValue;
						}
					}
					// Counted after the pairing test, so valueCount counts every numeric field,
					// including the ones turned into X values or range starts.
					valueCount++;
				}

				FieldMap fieldMap = new FieldMap();
				fieldMap.Usage = usage;
				fieldMap.Name = descriptor.Name;
				fieldMap.DisplayName = descriptor.DisplayName;
				this.m_list.Add(fieldMap);
			}

			// With no value field, any label or X field alone cannot form a chart, so every field
			// is reset to NotUsed; with no fields at all nothing changes.
			if (valueCount == 0) {
				if (labelCount > 0 || xValueCount > 0) {
					foreach (FieldMap fieldMap in this.m_list) {
						fieldMap.Usage = FieldUsage.NotUsed;
					}
				}
			}
			else if (labelCount > 0 && xValueCount > 0) {
				foreach (FieldMap fieldMap in this.m_list) {
					if (fieldMap.Usage == FieldUsage.Label) {
						fieldMap.Usage = FieldUsage.NotUsed;
					}
				}
			}
		}

		/// <summary>
		/// Maps a field's type code to its starting role: numbers and booleans are values,
		/// characters and strings are labels, and dates are X values unless DatesAsLabels is set.
		/// Anything else, including a null type code, is NotUsed.
		/// </summary>
		private FieldUsage GetDefaultUsage(TypeCode typeCode)
		{
			switch (typeCode)
			{
			case TypeCode.Boolean:
			case TypeCode.Byte:
            case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
			case TypeCode.Int64:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
			case TypeCode.Single:
			case TypeCode.Double:
			case TypeCode.Decimal:
				return FieldUsage.Value;
			case TypeCode.Char:
			case TypeCode.String:
				return FieldUsage.Label;
			case TypeCode.DateTime:
				if ((this.m_dataSourceSettings.Style & DataSourceStyles.DatesAsLabels) != DataSourceStyles.Default)
				{
					return FieldUsage.Label;
				}
				else 
				{
					// default usage for datetime when
					// the developer hasn't specified that
					// dates should be used as labels
					return FieldUsage.XValue;
				}
			case TypeCode.Empty:
			default:
				return FieldUsage.NotUsed;
			}

		}

		/// <summary>
		/// The mapping rule at the corresponding index.
		/// </summary>
		/// <param name="index">
		/// The index of the mapping rule to retrieve.
		/// </param>
		/// <returns>
		/// The mapping rule at the corresponding index.
		/// </returns>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public FieldMap this[int n] {
			get { return (FieldMap)this.m_list[n]; }
			set { this.m_list[n] = value; }
		}

		/// <summary>
		/// Fills the field map collection based on the 
		/// fields in the chained data source.
		/// </summary>
		public void FillFromSchema() {
			// Both the settings and their data provider are needed to read the schema; the
			// collection built by the parameterless constructor has no settings and always fails
			// here.
			if (this.m_dataSourceSettings == null || this.m_dataSourceSettings.DataProvider == null) {
				throw new InvalidOperationException(Chart.GetResourceString("ErrNoDataSource"));
			}

			// Any existing entries, including ones added by hand, are discarded.
			this.LoadFromDescriptors(this.m_dataSourceSettings.DataProvider.GetItemProperties());
		}

		/// <summary>
		/// The number of <see cref="FieldMap"/>'s in this collection.
		/// </summary>
		public int Count {
			get {
				return this.m_list.Count;
			}
		}

		/// <summary>
		/// Empties this collection.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]		
		public void Clear() {
			this.m_list.Clear();
		}


		/// <summary>
		/// Returns <code>true</code> if fields is null or its <see cref="Count"/> is zero.
		/// </summary>
		/// <param name="fields">Fields to test.</param>
		/// <returns>Returns <code>true</code> if fields is null or its Count is zero.</returns>
		public static bool IsNullOrEmpty(FieldMapCollection fields) {
            return (fields == null || fields.Count == 0);
        }

		void ICollection.CopyTo(Array array, int index) {
			this.m_list.CopyTo(array, index);
		}

		object ICollection.SyncRoot {
			get { return this.m_list.SyncRoot; }
		}

		bool ICollection.IsSynchronized {
			get { return this.m_list.IsSynchronized; }
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.m_list.GetEnumerator();
		}

		/// <summary>
		/// Removes FieldMap at the specified zero-based index.
		/// </summary>
		/// <param name="index">Specifies the index of FieldMap to remove.</param>
		public void RemoveAt(int index) {
			this.m_list.RemoveAt(index);
		}

		/// <summary>
		/// Index of the object in the collection.
		/// </summary>
		/// <param name="obj">The object to search for.</param>
		/// <returns></returns>
		public int IndexOf(FieldMap obj) {
			return this.m_list.IndexOf(obj);
		}

		/// <summary>
		/// Returns true if this collection contains the specified item.
		/// </summary>
		/// <param name="item">The item to search for.</param>
		/// <returns></returns>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]	
		public bool Contains(FieldMap item) {
			return this.m_list.Contains(item);
		}

		/// <summary>
		/// Removes the matching item from this collection if it is found.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		public void Remove(FieldMap item) {
			this.m_list.Remove(item);
		}

		/// <summary>
		/// Adds the specified array to this collection.
		/// </summary>
		/// <param name="items"></param>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]		
		public void AddRange(FieldMap[] items) {
			this.m_list.AddRange(items);
		}

		/// <summary>
		/// Adds the specified items to this collection.
		/// </summary>
		/// <param name="item"></param>
		public void Add(FieldMap item) {
			this.m_list.Add(item);
		}

		/// <summary>
		/// Used to add a new item to this collection.
		/// </summary>
		/// <param name="index">The position in the collection to insert this item.</param>
		/// <param name="item">The new item to insert.</param>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]		
		public void Insert(int index, FieldMap item) {
			this.m_list.Insert(index, item);
		}

		/// <summary>
		/// Copies the items from the collection into the specified target array.
		/// </summary>
		/// <param name="items">The target array to copy the items too.</param>
		/// <param name="index">The one-dimensional zero-based index in the collection on where to start copying.</param>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]		
		public void CopyTo(FieldMap[] items, int index) {
			this.m_list.CopyTo(items, index);
		}
	}

	#endregion

	#region FieldMap

	[TypeConverter(typeof(DravoTec.WebForms.Internal.InstanceDescriptorConverter))]
	public class FieldMap : IPersistable {
		
		public FieldMap() {}

		public FieldMap(string fieldName, FieldUsage usage) {
			this.m_Name = fieldName;
			this.m_Usage= usage;
		}

		void IPersistable.Serialize(bool storing, IPersistBase storage) {
			storage.Serialize("Name", ref this.m_Name);
			storage.Serialize("DisplayName", ref this.m_DisplayName);
			// Usage is written and read with FieldUsage.Default as the default value, and the
			// returned value is stored back so a load takes effect.
			this.m_Usage = (FieldUsage)storage.Serialize("Usage", this.m_Usage, FieldUsage.Default);
		}

        /// <summary>
        /// Field name to be used as source of data.
        /// </summary>
        public string Name {
            get { return this.m_Name; }
            set { this.m_Name = value; }
        }

		/// <summary>
		/// Field display name.
		/// </summary>
		public string DisplayName {
			get {
				// With no display name of its own, the field name is shown instead, so DisplayName
				// returns null only when Name is null too.
				if (this.m_DisplayName == null) {
					return this.m_Name;
				}
				else {
					return this.m_DisplayName;
				}
			}
			set {
				this.m_DisplayName = value;
			}
		}

		/// <summary>
        /// Field usage, for more information <see cref="FieldUsage"/>.
		/// </summary>
		public FieldUsage Usage {
			get {return this.m_Usage;}
			set {this.m_Usage = value;}
		}

		private string m_Name;
		private string m_DisplayName;
		private FieldUsage m_Usage;
	}

	#endregion
}
