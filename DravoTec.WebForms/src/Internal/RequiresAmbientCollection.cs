/*
 * Base for collections whose items receive the owner's ambient and, optionally, their position
 * index. Add, AddRange, Insert and the indexer setter route items through PrepareItemBeforeAdding,
 * which hands over the ambient and index. RemoveAt and Insert renumber the items that follow when
 * positions are supported. Every mutation except Sort and the indexer setter then requests a
 * repaint with the flags given at construction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using DravoTec.WebForms;

namespace DravoTec.WebForms.Internal {
	[TypeConverter(typeof(CollectionItemsConverter))]
	[DebuggerDisplay("Count = {Count} ({this.ToString()})")]
	[DebuggerTypeProxy(typeof(CollectionDebugView))]
	public abstract class RequiresAmbientCollection : MarshalByRefObject, ICollection, IRequiresAmbient, IDisposable {
		#region Ambient

		IAmbient ambient;

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.SetAmbient(ambient);
		}

		/// <summary>
		/// The ambient is stored before the items are walked, so items added later also receive it.
		/// </summary>
		protected virtual void SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
			foreach (object item in (IEnumerable)this)
				AmbientUtils.SetAmbient(item, ambient);
		}

		#endregion

		#region List

		ArrayList list;
		bool supportPosition;
		RepaintFlags repaintFlags;

		void ICollection.CopyTo(Array array, int index) {
			this.list.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized {
			get {
				return this.list.IsSynchronized;
			}
		}

		object ICollection.SyncRoot {
			get {
				return this.list.SyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.list.GetEnumerator();
		}

		/// <summary>
		/// Only items implementing IDisposable are disposed; the list itself is not cleared.
		/// </summary>
		void IDisposable.Dispose() {
			foreach (object obj in this.list)
				if (obj is IDisposable)
					((IDisposable)obj).Dispose();
		}

		#endregion

		#region Constructors

		protected RequiresAmbientCollection(bool supportPosition, RepaintFlags repaintFlags)
			: this(null, supportPosition, repaintFlags) {
		}

		protected RequiresAmbientCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags) {
			this.ambient = ambient;
			this.repaintFlags = repaintFlags;
			this.list = new ArrayList();
			this.supportPosition = supportPosition;
		}

		#endregion

		#region Repaint

		protected void Repaint() {
			// Requires the ambient to also implement IAmbientDisplay, otherwise the cast throws.
			if (ambient != null)
				((IAmbientDisplay)ambient).Repaint();
		}

		protected void Repaint(RepaintFlags flags) {
			if (ambient != null)
				ambient.Repaint(flags);
		}

		#endregion

		#region Miscellaneous Methods

		/// <summary>
		/// Runs before the item is stored. With no ambient set, items keep whatever ambient they
		/// already had.
		/// </summary>
		protected virtual void PrepareItemBeforeAdding(object item, int index) {
			if (ambient != null)
				AmbientUtils.SetAmbient(item, ambient);
			if (supportPosition)
				SetPosition(item, index);
		}

		protected object this[int index] {
			get {
				return list[index];
			}
			set {
				// Stores and prepares the item but does not request a repaint.
				this.list[index] = value;
				this.PrepareItemBeforeAdding(value, index);
			}
		}

		protected IAmbient Ambient {
			get {
				return ambient;
			}
			set {
				ambient = value;
			}
		}

		static void SetPosition(object obj, int index) {
			IRequiresIndex requiresPosition = obj as IRequiresIndex;
			if (requiresPosition != null)
				requiresPosition.SetIndex(index);
		}

		#endregion Miscellaneous Methods

		#region List members

		protected void Remove(object item) {
			int index = list.IndexOf(item);
			if (index >= 0)
				RemoveAt(index);
		}

		protected void Add(object item) {
			// Count before adding is the new item's index, e.g. with 3 items the new one gets
			// index 3.
			this.PrepareItemBeforeAdding(item, Count);
			this.list.Add(item);
			this.Repaint(repaintFlags);
		}

		protected void AddRange(ICollection collection) {
			int index = Count;
			// Indices continue from the current Count, so items appended after 2 existing ones get
			// 2, 3 and so on.
			foreach (object obj in collection)
				PrepareItemBeforeAdding(obj, index++);
			this.list.AddRange(collection);
			Repaint(repaintFlags);
		}

		protected void Insert(int index, object item) {
			// Passes -1 as a placeholder position; the renumbering loop below gives the new item
			// and each later item its actual index.
			this.PrepareItemBeforeAdding(item, -1);
			this.list.Insert(index, item);
			if (supportPosition) {
				// Inserting x at 1 into [a,b] gives [a,x,b], where x gets 1 and b gets 2.
				for (int i = index; i < this.list.Count; ++i)
					SetPosition(this.list[i], i);
				SetPosition(item, index);
			}
			Repaint(repaintFlags);
		}

		protected void CopyTo(object[] items, int index) {
			this.list.CopyTo(items, index);
		}

		protected void Sort(IComparer comparer) {
			this.list.Sort(comparer);
		}

		[Browsable(false)]
		public int Count {
			get {
				return this.list.Count;
			}
		}

		public virtual void Clear() {
			list.Clear();
			Repaint(repaintFlags);
		}

		public virtual void RemoveAt(int index) {
			this.list.RemoveAt(index);
			// Shifts later items down by one, e.g. removing index 0 of [a,b,c] renumbers b to 0
			// and c to 1.
			if (supportPosition)
				for (int i = index; i < this.list.Count; ++i)
					SetPosition(this.list[i], i);
			Repaint(repaintFlags);
		}

		public int IndexOf(object obj) {
			return this.list.IndexOf(obj);
		}

		public bool Contains(Object item) {
			return this.list.Contains(item);
		}

		/// <summary>
		/// Creates a new item
		/// </summary>
		protected abstract object NewItem();

		#endregion

		/// <summary>
		/// Debugger proxy that shows the items as a flat array.
		/// </summary>
		private class CollectionDebugView {
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private RequiresAmbientCollection collection;

			public CollectionDebugView (RequiresAmbientCollection collection) {
				this.collection = collection;
			}

			[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
			public object[] Items {
				get {
					if (this.collection.list == null)
						return null;
					return this.collection.list.ToArray();
				}
			}

		}
	}
}
