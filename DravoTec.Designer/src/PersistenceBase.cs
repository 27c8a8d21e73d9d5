/*
 * Reads a persisted object graph back into live objects. Derived classes supply the storage
 * through the abstract lookup, node and attribute methods. The Serialize overloads read one named
 * value each. If the value is missing, they either keep the caller's current value or reset it to
 * a default, depending on the KeepOldValues flag. SerializeObject opens an element and resolves
 * and creates the object's type. It then hands collections and arrays to their own readers before
 * letting the object read its members through this instance. Every object it finishes is appended
 * to a reference table that Start empties, so reference flags can return an earlier object by its
 * position.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer {
	internal abstract class PersistenceBase: IPersistBase {
		/// <summary>
		/// Assembly used to resolve type names; it is swapped while an element names its own
		/// assembly and restored from the stack afterwards.
		/// </summary>
		Assembly persistAssembly;
		/// <summary>
		/// Fixed at construction and always passed to object creation, unlike the swappable
		/// assembly above.
		/// </summary>
		Assembly asm;
		/// <summary>
		/// Namespace of the constructor's object plus a dot, e.g. an object of type A.B.C gives
		/// "A.B.", so a caller's type name "X" resolves as "A.B.X".
		/// </summary>
		string nsPrefix;
		Stack stack;
		PersFlags m_Flags;
		int m_nContents;
		int m_nVersion;
		EventHandler createObjectDelegate;
		/// <summary>
		/// Created on first use, only when an element is missing and old values are not kept.
		/// </summary>
		InMemoryPersister memoryPersister;
		CultureInfo culture;
		/// <summary>
		/// Name prefix built up by PrefixName objects and exposed by AccumulatedName.
		/// </summary>
		string dir;
		/// <summary>
		/// Objects created for opened elements, innermost on top; OpenElement and CloseElement keep
		/// it balanced.
		/// </summary>
		Stack elements;
		/// <summary>
		/// Objects in the order SerializeObject finished them; reference values are indices into
		/// this list.
		/// </summary>
		private ArrayList refs;

		protected abstract string GetStoredValue(string name);
		protected abstract object CreateObject(object node);
		protected abstract void ReleaseObject(object node);
		protected abstract string GetItemName(object node);
		protected abstract object LookupElement(string name);
		protected abstract void CloseItem(object node);
		protected abstract string ReadAttribute(string name);
		protected abstract IEnumerable GetChildren();

		protected PersistenceBase(): this(null, null) {
		}

		protected PersistenceBase(object o, CultureInfo culture) {
			if (culture == null) {
                this.culture = System.Globalization.CultureInfo.CurrentCulture;
			} else {
				this.culture = culture;
			}
			if (o != null) {
				Type type = o.GetType();
				nsPrefix = type.Namespace;
				nsPrefix += ".";
				persistAssembly = type.Assembly;
				asm = persistAssembly;
				stack = new Stack();
			}
			// Default flags include KeepOldValues, so missing values leave the caller's fields
			// unchanged.
			m_Flags = PersFlags.KeepOldValues | PersFlags.User;
			elements = new Stack();
			refs = new ArrayList();
		}

		/// <summary>
		/// Only resets the reference table, so reference indices restart at zero for each run.
		/// </summary>
		public virtual bool Start(object o, string file, PersFlags flags) {
			refs.Clear();
			return true;
		}

		/// <summary>
		/// Enumerating a Stack runs from the most recently opened element outward; entries are
		/// closed but not popped.
		/// </summary>
		public virtual void CloseOpenItems() {
			object o = null;
			foreach(object tempObj in elements) {
				o = tempObj;
				if (o == null) continue;
				CloseItem(o);
			}
		}

		public void Dispose() {
			CloseOpenItems();
			if (memoryPersister != null) {
				memoryPersister.Dispose();
			}
		}

		protected string AccumulatedName() {
			return dir;
		}

		/// <summary>
		/// Returns true only when a stored value exists. With KeepOldValues set, a missing value
		/// leaves val as it was; otherwise val becomes defVal, e.g. false.
		/// </summary>
		public bool Serialize(string name, ref bool val, bool defVal) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = defVal;
				return false;
			}
			// The parse outcome is not checked; a stored value always yields true.
			DateConverter.ParseBool(s, out val);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref int val, int def) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = def;
				return false;
			}
			// Parsed with the configured culture; text that is not a number throws from int.Parse.
			val = int.Parse(s, culture);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref short val, short def) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = def;
				return false;
			}
			val = short.Parse(s, culture);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref double val, double def) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = def;
				return false;
			}
			val = double.Parse(s, culture);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref float val, float def) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = def;
				return false;
			}
			val = float.Parse(s, culture);
			return true;
		}

		/// <summary>
		/// Without KeepOldValues a missing string resets val to null rather than to a default.
		/// </summary>
		public bool Serialize(string name, ref string val) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = null;
				return false;
			}
			val = s;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Color val) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = Color.Empty;
				return false;
			}
			val = DateConverter.ParseColor(s);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Point val) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return false;
				val = Point.Empty;
				return false;
			}
			val = DateConverter.ParsePoint(s);
			return true;
		}

		/// <summary>
		/// The stored string is a file path; the old image is disposed before the new one replaces
		/// it.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Image val) {
			string s = null;
			if (!Serialize(name, ref s)) return false;
			if (val != null) val.Dispose();
			val = Image.FromFile(s);
			return false;
		}

		/// <summary>
		/// Font data lives in a child element with Name, Size, Bold, Italic, Underline and
		/// Strikeout values. Reading starts from the existing font, or Arial 8, so kept old values
		/// come from the current font.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Font val) {
			string n;
			float sz;
			bool bold, italic, underline, strikeout;
			FontStyle style;

			if (!OpenElement(name)) return false;
			bold = italic = underline = strikeout = false;
			sz = 8;
			if (val != null) {
				n = val.Name;
				bold = val.Bold;
				italic = val.Italic;
				underline = val.Underline;
				strikeout = val.Strikeout;
				sz = val.Size;
			} else n = "Arial";
			Serialize("Name", ref n);
			// A missing name without KeepOldValues comes back null and falls back to Arial.
			if (n == null) n = "Arial";
			((IPersistBase)this).Serialize("Size", ref sz, 8f);
			Serialize("Bold", ref bold, false);
			Serialize("Italic", ref italic, false);
			Serialize("Underline", ref underline, false);
			Serialize("Strikeout", ref strikeout, false);
			style = FontStyle.Regular;
			if (bold) style |= (FontStyle.Bold);
			if (italic) style |= (FontStyle.Italic);
			if (underline) style |= (FontStyle.Underline);
			if (strikeout) style |= (FontStyle.Strikeout);
			val = new Font(n, sz, style, GraphicsUnit.Point);
			CloseElement();
			return true;
		}

		/// <summary>
		/// Parses case-insensitively into val's runtime type, so val must not be null even when the
		/// value is missing.
		/// </summary>
		public Enum SerializeEnum(string name, Enum val, Enum def) {
			string s = GetStoredValue(name);
			if (s == null) {
				if ((m_Flags & PersFlags.KeepOldValues) != 0) return val;
				return def;
			}
			return (Enum)Enum.Parse(val.GetType(), s, true);
		}

		Enum IPersistBase.Serialize(string name, Enum val, Enum def) {
			return SerializeEnum(name, val, def);
		}

		public object Serialize(string name, object o, string typeName, ObjFlags flags) {
			return SerializeObject(name, o, typeName, flags);
		}

		PersFlags IPersistBase.Flags {
			get {return m_Flags;}
			set {m_Flags = value;}
		}

		int IPersistBase.FileContents {
			get {return m_nContents;}
			set {m_nContents = value;}
		}
		int IPersistBase.FileVersion {
			get {return m_nVersion;}
			set {m_nVersion = value;}
		}

		CultureInfo IPersistBase.Culture {
			get {return culture;}
			set {culture = value;}
		}

		public bool CanSerialize(string name) {
			return GetStoredValue(name) != null;
		}

		EventHandler IPersistBase.CreateObjectDelegate {
			get { return createObjectDelegate; }
			set { createObjectDelegate = value; }
		}

		/// <summary>
		/// A true result pushes an object that the caller must pop with CloseElement; on false
		/// nothing is pushed.
		/// </summary>
		public bool OpenElement(string name) {
			object node = LookupElement(name);
			if (node == null) return false;
			object o = CreateObject(node);
			if (o == null) return false;
			elements.Push(o);
			return true;
		}

		public void CloseElement() {
			object o = elements.Pop();
			ReleaseObject(o);
		}

		/// <summary>
		/// With IListPersist, existing items are located by the integer indices in each ITEM's
		/// attributes and read in place. Otherwise the collection is cleared and refilled from the
		/// ITEM children.
		/// </summary>
		private object SerializeCollection(object o, Type type, ObjFlags flags) {
			// External collections store their items as reference indices rather than full
			// objects.
			ObjFlags itemFlags = (flags & ObjFlags.External) != 0 ? ObjFlags.Reference : 0;
			IListPersist p = o as IListPersist;

			if (p != null) {
				string[] indexNames;
				int nIndexes = p.GetIndexes(out indexNames);
				int[] indexes = new int[nIndexes];
				foreach(object node in GetChildren()) {
					if (string.Compare(GetItemName(node), "ITEM", true, culture) != 0) continue;
					object item = CreateObject(node);
					int count = 0;
					foreach(string indexName in indexNames) {
						string s = ReadAttribute(indexName);
						// A missing attribute stops the loop. With index names row and col,
						// row="2" col="5" gives [2,5], but a missing col leaves count at 1 and the
						// item is skipped.
						if (s == null) break;
						indexes[count++] = int.Parse(s, culture);
					}
					if (count == nIndexes) {
						SerializeObject(null, p.ItemFromIndex(indexes), null, itemFlags);
					}
					ReleaseObject(item);
				}
				return o;
			}

			if (type == null) type = o.GetType();
			Type itemType;
			// ItemType means each item names its own type through its "type" attribute, so no item
			// type is taken from the indexer.
			if ((flags & ObjFlags.ItemType) != 0) {
				itemType = null;
			} else {
				PropertyInfo itemProp = type.GetProperty("Item");
				// Without an Item property the collection is returned untouched and is not
				// cleared.
				if (itemProp == null) return o;
				itemType = itemProp.PropertyType;
			}

			TypeHelper.TryClearCollection(o);
			foreach(object node in GetChildren()) {
				if (string.Compare(GetItemName(node), "ITEM", true, culture) != 0) continue;
				object item = CreateObject(node);
				object value = null;
				if (itemType != null && TypeHelper.IsSimpleType(itemType)) {
					TypeConverter converter = TypeDescriptor.GetConverter(itemType);
					// Simple items are converted from the node's own text, read with a null name.
					string s = GetStoredValue(null);
					value = converter.ConvertFrom(null, culture, s);
				} else {
					if (itemType != null) value = TypeHelper.CreateSerializedObject(itemType, createObjectDelegate, asm);
					value = SerializeObject(null, value, null, itemFlags);
				}
				// Items that could not be created are skipped rather than added as null.
				if (value != null) TypeHelper.TryAddToCollection(o, value);
				ReleaseObject(item);
			}
			return o;
		}

		/// <summary>
		/// Children carry an "index" attribute; a missing or malformed index counts as 0. All
		/// values are read first, then the array is grown if needed and filled.
		/// </summary>
		private object SerializeArray(object o) {
			int maxIndex = -1;
			Array a = o as Array;
			if (a == null) return o;

			Type itemType = a.GetType().GetElementType();
			ArrayList values = new ArrayList();
			ArrayList indexes = new ArrayList();
			foreach(object node in GetChildren()) {
				object item = CreateObject(node);
				int idx;
				try {
					idx = int.Parse(ReadAttribute("index"), culture);
				} catch(FormatException) {
					idx = 0;
				} catch(ArgumentNullException) {
					idx = 0;
				}
				if (idx > maxIndex) maxIndex = idx;
				indexes.Add(idx);
				object value = null;
				if (TypeHelper.IsSimpleType(itemType)) {
					TypeConverter converter = TypeDescriptor.GetConverter(itemType);
					string s = GetStoredValue(null);
					value = converter.ConvertFrom(null, culture, s);
				} else {
					// Existing non-simple elements are reused in place when the index lies inside
					// the current array.
					if (idx < a.Length) value = a.GetValue(idx);
					if (value == null) value = TypeHelper.CreateSerializedObject(itemType, createObjectDelegate, asm);
					value = SerializeObject(null, value, null, ObjFlags.NoName);
				}
				values.Add(value);
				ReleaseObject(item);
			}

			// The array only grows. With length 3 and indices 0 and 5, a length-6 copy replaces
			// it, so callers must use the returned array.
			if (maxIndex >= a.Length) {
				Array a2 = Array.CreateInstance(itemType, maxIndex + 1);
				a.CopyTo(a2, 0);
				a = a2;
				o = a;
			}
			int i = 0;
			foreach(object value in values) {
				a.SetValue(value, (int)indexes[i]);
				i++;
			}
			return o;
		}

		/// <summary>
		/// Every call except the reference path appends exactly one entry to refs, including when
		/// the element is missing or no type resolves.
		/// </summary>
		private object SerializeObject(string name, object o, string typeName, ObjFlags flags) {
			bool isOpen = false;
			bool pushedAssembly = false;
			Type type = null;

			if ((flags & ObjFlags.Reference) != 0) {
				string serRef = GetStoredValue(name);
				int n = 0;
				// A non-numeric or too-large reference leaves o unchanged instead of failing.
				if (!int.TryParse(serRef, out n)) return o;
				if (n >= refs.Count) return o;
				return refs[n];
			}

			// Only plainly named objects get their own element; PrefixName and NoName objects read
			// from the current element.
			if ((flags & (ObjFlags.PrefixName | ObjFlags.NoName)) == 0 && name != null) {
				if (!OpenElement(name)) {
					if (o != null && (m_Flags & PersFlags.KeepOldValues) == 0) {
						IPersistable defaults = o as IPersistable;
						if (defaults != null) {
							// A missing element with KeepOldValues off passes the object to the
							// in-memory persister instead of this one.
							if (memoryPersister == null) memoryPersister = new InMemoryPersister(default(PersFlags));
							defaults.Serialize(false, memoryPersister);
						}
					}
					refs.Add(o);
					return o;
				}
				isOpen = true;
			}

			if (typeName != null) {
				typeName = nsPrefix + typeName;
			} else {
				// Without a caller-supplied type name, the element's "type" and "assembly"
				// attributes decide; the assembly swaps only when both are present.
				typeName = ReadAttribute("type");
				string serAssembly = ReadAttribute("assembly");
				if (typeName != null && serAssembly != null) {
					stack.Push(persistAssembly);
					persistAssembly = TypeHelper.LoadAssembly(serAssembly, (m_Flags & PersFlags.FullName) != 0);
					pushedAssembly = true;
					// An existing object of a different type than the stored one is dropped so a
					// new one of the stored type is built.
					if (o != null && o.GetType().FullName != typeName) o = null;
				}
			}

			bool ready = true;
			// An existing object is kept only under KeepOldValues; otherwise a fresh instance
			// replaces it. If no type or object results, nothing is read, but the element is still
			// closed.
			if (o == null || (m_Flags & PersFlags.KeepOldValues) == 0) {
				if (typeName != null || o != null)
					type = TypeHelper.ResolveType(persistAssembly, typeName);
				if (type != null)
					o = TypeHelper.CreateSerializedObject(type, createObjectDelegate, asm);
				ready = type != null && o != null;
			}

			if (ready) {
				if ((flags & ObjFlags.Collection) != 0) {
					o = SerializeCollection(o, type, flags);
				} else if ((flags & ObjFlags.Array) != 0) {
					o = SerializeArray(o);
				}
				IPersistable pe = o as IPersistable;
				if (pe != null) {
					string oldPrefix = null;
					// PrefixName concatenates names, e.g. prefix "Grid" plus "Header" gives
					// "GridHeader", and the old prefix is restored afterwards.
					if ((flags & ObjFlags.PrefixName) != 0) {
						oldPrefix = dir;
						if (oldPrefix == null) dir = name;
						else dir += name;
					}
					// Runs while this object's element is open and its assembly is active, so
					// nested reads happen inside it.
					pe.Serialize(false, this);
					if ((flags & ObjFlags.PrefixName) != 0) dir = oldPrefix;
				}
			}

			// Undone in reverse order: the element is closed first, then the previous assembly is
			// restored.
			if (isOpen) CloseElement();
			if (pushedAssembly) persistAssembly = (Assembly)stack.Pop();
			refs.Add(o);
			return o;
		}
	}
}
