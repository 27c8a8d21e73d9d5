/*
 * Keeps the objects added to a chart in one ordered main list. Extensions are also filed into
 * per-interface lists (paint, mouse, keyboard, data), so InvokeExtensionMethod only calls objects
 * that implement the requested interface. AttachExtension is the single entry point for adding: it
 * sets the ambient chart, adds toolbar commands for galleries and attaches extensions.
 * AttachToChart(null), Remove and Clear undo that work. A hashtable maps integer keys to a gallery
 * and an index; it is filled through RegisterGallery and updated when a gallery is replaced by
 * another of the same type. Persistence writes a count plus the items in order, and loading
 * replaces existing entries of a matching type instead of duplicating them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms {
	/// <summary>
	/// A collection of extensions that can be added by the user to a chart.
	/// </summary>
	public sealed class ExtensionCollection : ICollection, IPersistable {
		/// <summary>
		/// Parallel to extensionTypes: lists[i] holds the members that are instances of
		/// extensionTypes[i]. Slot 0 (typeof(object)) is the main list and always exists; the other
		/// slots stay null until an extension of that interface is added.
		/// </summary>
		private ArrayList[] lists;
		private Chart chart;
		/// <summary>
		/// Integer key to GalleryEntry; created lazily by RegisterGallery and set back to null when
		/// detaching from the chart.
		/// </summary>
		private Hashtable galleries;
		/// <summary>
		/// Fallback handler that OnCreateSerializedObject forwards to when no existing member
		/// matches the requested type.
		/// </summary>
		private EventHandler createObjectHandler;
		private static Type[] extensionTypes;

		/// <summary>
		/// Creates a new instance of the <see cref="ExtensionCollection"/> class.
		/// </summary>
		public ExtensionCollection() {
			// Only the main list is allocated here; AttachExtension creates the typed lists on
			// demand.
			this.lists = new ArrayList[extensionTypes.Length];
			this.lists[0] = new ArrayList();
		}

		/// <summary>
		/// Without a chart, additions skip setting the ambient chart, toolbar registration and
		/// extension attachment.
		/// </summary>
		internal ExtensionCollection(Chart chart) : this() {
			this.chart = chart;
		}

		void IPersistable.Serialize(bool bSave, IPersistBase ib) {
			// n is reused: first as the count to write or read, then as the running item index
			// while saving.
			int n = 0;
			CultureInfo culture = ib.Culture;
			if (bSave) {
				n = this.MainList.Count;
				ib.Serialize("Count", ref n, 0);
				n = 0;
				foreach (object ext in this.MainList) {
					// Items are written as Item0, Item1 and so on, in main-list order, with the
					// index formatted using the persistence culture; loading rebuilds the same
					// names.
					ib.Serialize("Item" + n.ToString(culture), ext, null, ObjFlags.CreateIfNull);
					n++;
				}
			}
			else {
				ib.Serialize("Count", ref n, 0);
				for (int i = 0; i < n; i++) {
					object item = ib.Serialize("Item" + i.ToString(culture), null, null, ObjFlags.CreateIfNull);
					// Loading into a populated collection updates members of a matching type in
					// place instead of adding duplicates.
					this.ReplaceOrAdd(item);
				}
			}
		}

		private void RemoveFromTypeLists(object obj) {
			Type[] array = ExtensionCollection.extensionTypes;
			for (int i = 0; i < array.Length; i++) {
				// Because slot 0 is typeof(object), this also removes the object from the main
				// list.
				if (array[i].IsInstanceOfType(obj) && this.lists[i] != null) {
					this.lists[i].Remove(obj);
				}
			}
		}

		private void ReplaceOrAdd(object obj) {
			bool flag = false;
			Type[] array = ExtensionCollection.extensionTypes;
			for (int i = 0; i < array.Length; i++) {
				if (!array[i].IsInstanceOfType(obj) || this.lists[i] == null) {
					continue;
				}
				for (int num = 0; num < this.lists[i].Count; num++) {
					// An entry is replaced when obj is an instance of the entry's runtime type,
					// that is the same class or a subclass. Every such entry in every matching
					// list is overwritten, not just the first.
					if (this.lists[i][num] == null || !this.lists[i][num].GetType().IsInstanceOfType(obj)) {
						continue;
					}
					this.lists[i][num] = obj;
					flag = true;
				}
			}
			if (!flag) {
				// Called with a null container, so a newly added extension is filed but its Attach
				// method is not called here.
				this.AttachExtension(null, obj);
			}
		}

		private void RemoveGallery(object obj) {
			IGalleryType galleryType = obj as IGalleryType;
			if (galleryType == null) {
				return;
			}
			// If the gallery was never registered, GetKeyOfGallery returns its fixed fallback key,
			// and that key is the one removed.
			int key = this.GetKeyOfGallery(galleryType, out int index);
			this.galleries?.Remove(key);
			if (this.chart != null) {
				ToolBarBuilder.RemoveSubCommand(this.chart, key);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.MainList.GetEnumerator();
		}

		internal int InsertExtension(object obj) {
			return this.AttachExtension(this.chart, obj);
		}

		internal void ClearAll(bool detach) {
			Chart savedChart = this.chart;
			if (detach) {
				foreach (object item in this.MainList) {
					// At most one member can be the chart's current gallery type, so the scan
					// stops after the first reset.
					if (ResetGalleryIfOwned(item, this.chart)) {
						break;
					}
				}
				// AttachToChart(null) clears this.chart; it is restored afterwards, so a cleared
				// collection stays bound to its chart for later Add calls.
				this.AttachToChart(null);
			}
			// Typed lists go back to null so they are lazily recreated; the main list is cleared
			// but kept, because other members assume slot 0 exists.
			for (int i = 1; i < this.lists.Length; i++) {
				if (this.lists[i] != null) {
					this.lists[i].Clear();
					this.lists[i] = null;
				}
			}
			this.lists[0].Clear();
			if (detach) {
				this.chart = savedChart;
			}
		}

		private ArrayList MainList {
			get {
				return lists[0];
			}
		}

		internal IGalleryType GetGalleryByKey(int key, out int index) {
			if (this.galleries != null && this.galleries.ContainsKey(key)) {
				GalleryEntry entry = (GalleryEntry)galleries[key];
				index = entry.Index;
				return entry.Gallery;
			}
			index = 0;
			return null;
		}

		/// <summary>
		/// The gallery value of a built-in gallery type, or 0 for a gallery an extension brings.
		/// A type that draws several galleries gives the first of them.
		/// </summary>
		internal int d(object gallery) {
			// Tests run in this order and the first match wins. A null argument or any other type
			// falls through to 0.
			if (gallery is Galleries.Line) return (int)Gallery.Lines;
			if (gallery is Galleries.Bar) return (int)Gallery.Bar;
			if (gallery is Galleries.Area) return (int)Gallery.Area;
			if (gallery is Galleries.Scatter) return (int)Gallery.Scatter;
			if (gallery is Galleries.Pie) return (int)Gallery.Pie;
			if (gallery is Galleries.Curve) return (int)Gallery.Curve;
			if (gallery is Galleries.Pareto) return (int)Gallery.Pareto;
			if (gallery is Galleries.HighLow) return (int)Gallery.HighLowClose;
			if (gallery is Galleries.Surface) return (int)Gallery.Surface;
			if (gallery is Galleries.Radar) return (int)Gallery.Radar;
			if (gallery is Galleries.Pyramid) return (int)Gallery.Pyramid;
			if (gallery is Galleries.Bubble) return (int)Gallery.Bubble;
			return 0;
		}

		internal int GetKeyOfGallery(IGalleryType gallery, out int index) {
			if (this.galleries != null) {
				// Linear search by reference identity over all registered entries.
				foreach (DictionaryEntry dictionaryEntry in this.galleries) {
					GalleryEntry entry = (GalleryEntry)dictionaryEntry.Value;
					if (entry.Gallery == gallery) {
						int result = (int)dictionaryEntry.Key;
						index = entry.Index;
						return result;
					}
				}
			}
			index = 0;
			// Not registered: index is 0 and a fixed fallback key is returned.
			return 29482;
		}

		internal int AttachExtension(IContainerX container, object obj) {
			if (this.chart != null) {
				AmbientUtils.SetAmbient(obj, this.chart);
			}
			IGalleryType gallery = obj as IGalleryType;
			IExtensionX extensionX = obj as IExtensionX;
			if (gallery != null) {
				for (int n = 0; n < lists[0].Count; n++) {
					object existing = lists[0][n];
					// A gallery replaces an existing member only when the runtime types are
					// exactly equal; subclasses are treated as distinct.
					if (existing.GetType() != obj.GetType()) {
						continue;
					}
					if (obj != existing) {
						lists[0][n] = obj;
					}
					if (this.galleries == null) {
						return 0;
					}
					// A gallery can occupy NumTypes consecutive keys starting at its own key.
					// Example: key K with NumTypes 3 repoints entries K, K+1 and K+2 to the new
					// instance.
					int key = this.GetKeyOfGallery(existing as IGalleryType, out int index);
					int attr = (int)gallery.GetAttr(0, GalleryAttribute.NumTypes, 0, null);
					for (int i = 0; i < attr; i++) {
						GalleryEntry entry = (GalleryEntry)galleries[key + i];
						entry.Gallery = gallery;
					}
					return key;
				}
				// Objects that are also extensions are added to the main list by the typed-list
				// loop below, because slot 0 matches every object; adding them here as well would
				// list them twice.
				if (extensionX == null) {
					lists[0].Add(gallery);
				}
				if (this.chart != null) {
					ToolBarBuilder.AddGalleryCommands(this.chart, gallery);
				}
			}
			if (extensionX != null) {
				ToolBarBuilder.EnsureCmdUi();
				Type[] array = ExtensionCollection.extensionTypes;
				// Index 0 always matches, so every extension lands in the main list, plus each
				// interface list it implements.
				for (int j = 0; j < array.Length; j++) {
					Type type = array[j];
					if (type.IsInstanceOfType(extensionX)) {
						if (lists[j] == null) {
							lists[j] = new ArrayList();
						}
						lists[j].Add(extensionX);
					}
				}
				// Callers pass this.chart as the container, so a non-null container implies a
				// chart and this.chart is safe to use below.
				if (container != null) {
					extensionX.Attach(container);
					this.UpdateFlag(extensionX);
					if (this.chart.ShouldSerializeCommands()) {
						ICommandCollection commands = this.chart.Commands;
						bool ignoreDirty = commands.IgnoreDirty;
						// Initializing commands with IgnoreDirty set keeps those changes from
						// marking the command collection dirty; the previous setting is restored
						// afterwards.
						commands.IgnoreDirty = true;
						extensionX.InitializeCommands(this.chart.Commands);
						commands.IgnoreDirty = ignoreDirty;
					}
				}
			}
			IAmbient ambient = this.chart;
			if (ambient != null && ambient.DesignMode) {
				TypeDescriptor.Refresh(this.chart);
			}
			// Newly added items always return 0; only replacing a registered gallery returns its
			// key.
			return 0;
		}

		internal void RegisterGallery(int key, IGalleryType gallery, int index) {
			if (this.galleries == null) {
				this.galleries = new Hashtable();
			}
			// Re-registering a key overwrites the earlier entry.
			this.galleries[key] = new GalleryEntry(gallery, index);
		}

		private static bool SkipsSeriesSerialization(IExtensionX extension) {
			return (extension.ExtensionInfo.Flags & ExtensionInfo.Flag.NoDesignTimeSerializeSeries) != 0;
		}

		private void UpdateFlag(IExtensionX extension) {
			if (ExtensionCollection.SkipsSeriesSerialization(extension)) {
				// UpdateFlag only ever sets the bit. Clearing it needs UpdateFlags, which
				// recomputes it from every member.
				this.chart.InternalFlag |= ChartStateFlags.q;
			}
		}

		private void UpdateFlags() {
			if (chart == null) {
				return;
			}
			// Clear first, then set again if any remaining extension still carries the flag.
			chart.InternalFlag &= ~ChartStateFlags.q;
			foreach (object item in this.MainList) {
				IExtensionX extensionX = item as IExtensionX;
				if (extensionX != null && SkipsSeriesSerialization(extensionX)) {
					this.chart.InternalFlag |= ChartStateFlags.q;
					break;
				}
			}
		}

		internal bool InvokeExtensionMethod(ExtensionKind kind, Enum method, params object[] args) {
			// The enum's integer value indexes lists and extensionTypes, so ExtensionKind values
			// must follow the order set in the static constructor.
			int num = (int)kind;
			if (lists[num] != null) {
				string name = method.ToString();
				foreach (object item in lists[num]) {
					MethodInfo methodInfo = ExtensionCollection.extensionTypes[num].GetMethod(name);
					// The method is found by name on the interface type and must return bool.
					// Dispatch stops at the first member that returns true, so earlier-added
					// members get priority.
					if (methodInfo != null && (bool)methodInfo.Invoke(item, BindingFlags.Default, null, args, CultureInfo.InvariantCulture)) {
						return true;
					}
				}
			}
			return false;
		}

		internal void InitializeAllCommands(CommandCollection commandCollection) {
			ICommandCollection commands = commandCollection;
			// The previous IgnoreDirty value is saved so that the loop's command initialization
			// does not change the dirty state.
			object obj = commands.IgnoreDirty;
			commands.IgnoreDirty = true;
			foreach (object item in this.MainList) {
				IExtensionX extensionX = item as IExtensionX;
				extensionX?.InitializeCommands(commandCollection);
			}
			commands.IgnoreDirty = (bool)obj;
		}

		internal void AttachToChart(Chart newChart) {
			if (newChart != null) {
				chart = newChart;
				if (chart.ShouldSerializeCommands()) {
					((ICommandCollection)chart.Commands).ResetReserved();
				}
				// Each extension gets the ambient chart and is attached before commands are
				// initialized for all of them at once.
				foreach (object item in this.MainList) {
					IExtensionX extensionX = item as IExtensionX;
					if (extensionX != null) {
						AmbientUtils.SetAmbient(item, newChart);
						extensionX.Attach(newChart);
						this.UpdateFlag(extensionX);
					}
				}
				if (chart != null && chart.ShouldSerializeCommands()) {
					InitializeAllCommands(chart.Commands);
				}
				// Galleries add their toolbar commands last, after the extensions have set up the
				// command collection.
				foreach (object item in this.MainList) {
					IGalleryType galleryType = item as IGalleryType;
					if (galleryType != null) {
						ToolBarBuilder.AddGalleryCommands(newChart, galleryType);
					}
				}
			}
			else {
				if (chart != null && chart.ShouldSerializeCommands()) {
					((ICommandCollection)chart.Commands).ResetReserved();
				}
				// Toolbar sub-commands for every registered key are removed, and the whole gallery
				// table is dropped rather than emptied.
				if (chart != null && galleries != null) {
					foreach (DictionaryEntry entry in galleries) {
						ToolBarBuilder.RemoveSubCommand(chart, (int)entry.Key);
					}
					galleries = null;
				}
				// Extensions are detached from last to first, the reverse of the order they were
				// added.
				int num = this.MainList.Count - 1;
				while (num >= 0) {
					IExtensionX extensionX = this.MainList[num] as IExtensionX;
					if (extensionX != null) {
						extensionX.Attach(null);
					}
					num--;
				}
				// Must run before chart is set to null, because UpdateFlags does nothing without a
				// chart.
				UpdateFlags();
				chart = null;
			}
		}

		private static bool ResetGalleryIfOwned(object obj, Chart owner) {
			// Only the object the chart currently uses as its gallery type (compared by reference)
			// is reset, and the reset switches the chart to the line gallery.
			if (owner != null && obj is IGalleryTypeEx iGalleryTypeEx && (object)owner.AllSeries.GalleryTypeEx == iGalleryTypeEx) {
				GlobalAttributes galleryAttributes = owner.AllSeries;
				Gallery gallery = Gallery.Lines;
				galleryAttributes.ApplyGalleryType(gallery, (int)gallery, galleryAttributes.GetGalleryType(gallery), null, false);
				return true;
			}
			return false;
		}

		internal void OnCreateSerializedObject(object sender, EventArgs e) {
			CreateSerializedObjectEventArgs createSerializedObjectEventArgs = (CreateSerializedObjectEventArgs)e;
			foreach (object item in this.MainList) {
				// Types are compared by their name strings rather than as Type objects, so any
				// existing component whose type has the requested name is reused.
				if (item is IComponent && item.GetType().ToString() == createSerializedObjectEventArgs.Type.ToString()) {
					createSerializedObjectEventArgs.Object = item;
					return;
				}
			}
			this.createObjectHandler?.Invoke(sender, e);
		}

		internal EventHandler CreateObjectDelegate {
			get {
				return this.createObjectHandler;
			}
			set {
				this.createObjectHandler = value;
			}
		}

		/// <summary>
		/// Gets the number of extensions in the collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Count {
			get {
				return this.MainList.Count;
			}
		}

		/// <summary>
		/// Adds an extension to the collection.
		/// </summary>
		/// <param name="obj">The extension to add.</param>
		public void Add(object obj) {
			this.AttachExtension(this.chart, obj);
		}

		/// <summary>
		/// Removes an extension from the collection.
		/// </summary>
		/// <param name="obj">The extension to remove.</param>
		public void Remove(object obj) {
			// Clears the object from the main list and every typed list it sits in.
			this.RemoveFromTypeLists(obj);
			ExtensionCollection.ResetGalleryIfOwned(obj, this.chart);
			IExtensionX extensionX = obj as IExtensionX;
			if (extensionX != null) {
				extensionX.Attach(null);
				this.UpdateFlags();
			}
			this.RemoveGallery(obj);
		}

		/// <summary>
		/// Gets an extension in the collection at the specified index.
		/// </summary>
		/// <param name="n"></param>
		/// <returns>The extension, if found, else <c>null</c>.</returns>
		public object this[int n] {
			get {
				ArrayList mainList = this.MainList;
				// Indexes at or past Count return null; a negative index reaches ArrayList and
				// throws.
				if (n >= mainList.Count) {
					return null;
				}
				return mainList[n];
			}
		}

		/// <summary>
		/// Given a type, finds an implmenting intance in the collection.
		/// </summary>
		/// <returns>The instance of the type, if found, or <c>null</c> otherwise.</returns>
		public object Find(Type type) {
			ArrayList mainList = this.MainList;
			// Returns the earliest-added match, which can be a subclass of the requested type.
			foreach (object item in mainList) {
				if (type.IsInstanceOfType(item)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the index of the given extension in the collection.
		/// </summary>
		/// <param name="extension">The extension.</param>
		/// <returns>The index, or -1 if not found.</returns>
		public int IndexOf(object extension) {
			ArrayList mainList = this.MainList;
			return mainList.IndexOf(extension);
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear() {
			this.ClearAll(true);
		}

		/// <summary>
		/// Copies the contents of the collection to the given array, starting at the given index.
		/// </summary>
		/// <param name="array">The target array.</param>
		/// <param name="index">The index to start copying the contents of the collection into.</param>
		public void CopyTo(Array array, int index) {
			ArrayList mainList = this.MainList;
			mainList.CopyTo(array, index);
		}

		object ICollection.SyncRoot {
			get {
				ArrayList mainList = this.MainList;
				return mainList.SyncRoot;
			}
		}

		bool ICollection.IsSynchronized {
			get {
				ArrayList mainList = this.MainList;
				return mainList.IsSynchronized;
			}
		}

		static ExtensionCollection() {
			// The order fixes the list slots: 0 for object (the main list), then IPaintX, IMouseX,
			// IKeyboardX and IDataX.
			extensionTypes = new Type[5]
			{
				typeof(object),
				typeof(IPaintX),
				typeof(IMouseX),
				typeof(IKeyboardX),
				typeof(IDataX)
			};
		}

		/// <summary>
		/// Pairs a gallery with the index stored alongside its key; AttachExtension changes Gallery
		/// in place when a same-type gallery replaces it.
		/// </summary>
		internal sealed class GalleryEntry { 
			internal IGalleryType Gallery;
			internal int Index;
			public GalleryEntry(IGalleryType gallery, int index) { 
				this.Gallery = gallery; 
				this.Index = index; 
			} 
		}
	}

}
