/*
 * Writes persisted settings as indented UTF-8 XML through the IPersistBase callbacks. Start writes
 * the declaration and the root tag, each Serialize overload writes one non-default value as an
 * uppercase element, and Dispose closes the root and flushes. Opening tags for nested objects,
 * fonts and items wait in builder instead of being written, so an element that gets no content can
 * be cut out again. Writing any value first flushes these pending tags, and childStack remembers
 * each one so CloseElementNoChild knows how much text to remove.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Security;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
{
	#region XmlWritePersister
	sealed class XmlWritePersister : IPersistBase
	{
		#region private members
		private System.IO.TextWriter writer;
		private PersFlags _flags;
		private int _contents;
		/// <summary>
		/// Prefix put in front of every value tag while a PrefixName object is being written; null
		/// when there is none.
		/// </summary>
		private string ext;
		private StringBuilder builder;
		/// <summary>
		/// Indentation depth in tabs; Start raises it to 1 for children of the root.
		/// </summary>
		private int level;
		private int version;
		private CultureInfo ci;
		private string rootname;
		private ElementStack childStack;
		#endregion

		#region public methods
		public XmlWritePersister(System.IO.Stream stream, CultureInfo culture, PersFlags flags)
		{
			writer = new System.IO.StreamWriter(stream, System.Text.Encoding.UTF8);
			// The User flag is always set, whatever the caller passes.
			_flags = PersFlags.User | flags;
			builder = new StringBuilder(256);
			ci = culture != null ? culture : CultureInfo.CurrentCulture;
			childStack = new ElementStack();
		}

		public bool Start(object obj, string name, PersFlags flags)
		{
			rootname = name;
			writer.WriteLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
			writer.WriteLine("<{0}>", rootname);
			level++;
			childStack.Clear();

			return true;
		}

		/// <summary>
		/// Indents by the current level, so every caller must keep level matched with its nesting.
		/// </summary>
		void WriteLine(string format, params object[] prms)
		{
			StringBuilder tabs = new StringBuilder();
			tabs.Append('\t', level);
			writer.Write(tabs);
			writer.WriteLine(format, prms);
		}

		bool Serialize(string name, object o, object def)
		{
			if (o == null)
				return false;

			// Null values and values equal to def write nothing and report false.
			if (o.Equals(def))
				return false;

			// Pending opening tags must reach the writer before the value, so that the value lands
			// inside them.
			FlushChild();
			// A null name writes bare escaped text, as used for simple collection items. Otherwise
			// ext "BORDER" and name "Width" give <BORDERWIDTH>.
			if (name == null)
				WriteLine("{0}", SecurityElement.Escape(Convert.ToString(o, ci)));
			else
				WriteLine("<{2}{0}>{1}</{2}{0}>", name.ToUpper(ci), SecurityElement.Escape(Convert.ToString(o, ci)), ext);
			return true;
		}

		void FlushChild()
		{
			int sz = builder.Length;
			if (sz != 0)
			{
				writer.Write(builder);
				builder.Length = 0;
			}
		}

		public bool Serialize(string name, ref bool value, bool def)
		{
			return Serialize(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref int value, int def)
		{
			return Serialize(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref short value, short def)
		{
			return Serialize(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref double value, double def)
		{
			return Serialize(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref float value, float def)
		{
			return Serialize(name, value, def);
		}

		public bool Serialize(string name, ref string value)
		{
			return Serialize(name, value, null);
		}

		bool IPersistBase.Serialize(string name, ref Color value)
		{
			// Named colors write their name. Other non-empty colors write '#' plus the ARGB hex
			// from Color.Name, such as #ff102030, and Color.Empty writes nothing.
			if (value.IsNamedColor)
				return Serialize(name, value.Name, null);
			else if (!value.IsEmpty)
				return Serialize(name, '#' + value.Name, null);
			return false;
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			// Point.Empty is skipped; any other point is stored as its ToString text, such as
			// {X=3,Y=4}.
			return !value.IsEmpty && Serialize(name, value.ToString(), null);
		}

		bool IPersistBase.Serialize(string name, ref Image value)
		{
			// Images are never written.
			return false;
		}

		bool IPersistBase.Serialize(string name, ref Font font)
		{
			if (font == null)
				return false;

			// The font's opening tag waits in builder and reaches the writer only if a property
			// below differs from its default and flushes it.
			int savepos = builder.Length;
			builder.Append('\t', level++);

			string newname;
			newname = name.ToUpper(ci);
			builder.Append(String.Format(ci, "<{0}>\r\n", newname));

			string Name = font.Name;
			float Size = font.Size;
			bool Bold = font.Bold;
			bool Italic = font.Italic;
			bool Underline = font.Underline;
			bool Strikeout = font.Strikeout;

			// The defaults are Arial, size 8 and no styles, so a font matching all of them leaves
			// no output.
			Serialize("Name", Name, "Arial");
			Serialize("Size", (double)Size, 8d);
			Serialize("Bold", Bold, false);
			Serialize("Italic", Italic, false);
			Serialize("Underline", Underline, false);
			Serialize("Strikeout", Strikeout, false);

			--level;

			// If nothing was flushed, trimming back to savepos drops the unused opening tag;
			// otherwise it gets its closing line. True is returned either way.
			if (builder.Length != 0)
				builder.Length = savepos;
			else
				WriteLine("</{0}>", newname);
			return true;
		}

		public Enum SerializeEnum(string name, Enum member, Enum def)
		{
			// The inner result is ignored, and the member comes back unchanged.
			Serialize(name, (object)member, (object)def);
			return member;
		}

		Enum IPersistBase.Serialize(string name, Enum member, Enum def)
		{
			return SerializeEnum(name, member, def);
		}

		public object Serialize(string targetname, object target, string elemname, ObjFlags compflags)
		{
			return Serialize(targetname, target, elemname, null, compflags);
		}

		PersFlags IPersistBase.Flags
		{
			get
			{
				return _flags;
			}
			set
			{
				_flags = value;
			}
		}

		int IPersistBase.FileContents
		{
			get
			{
				return _contents;
			}
			set
			{
				_contents = value;
			}
		}

		int IPersistBase.FileVersion
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		CultureInfo IPersistBase.Culture
		{
			get
			{
				return ci;
			}
			set
			{
				ci = value;
			}
		}

		/// <summary>
		/// The writer is flushed but not closed, so the stream stays open.
		/// </summary>
		public void Dispose()
		{
			--level;
			writer.WriteLine("</{0}>", rootname);
			writer.Flush();
		}

		public bool CanSerialize(string name)
		{
			return true;
		}

		/// <summary>
		/// No creation callback is exposed, and assignments are ignored.
		/// </summary>
		EventHandler IPersistBase.CreateObjectDelegate
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public bool OpenElement(string name)
		{
			return OpenElement(name, String.Empty);
		}

		/// <summary>
		/// Appends the indented opening tag, with type as raw attribute text, to builder and raises
		/// level. Nothing is written until a value flushes it.
		/// </summary>
		bool OpenElement(string name, string type)
		{
			if (type == null)
				type = String.Empty;

			name = name.ToUpper();
			string str;
			builder.Append('\t', level++);
			builder.Append(str = String.Format(ci, "<{0}{1}>\r\n", name, type));

			childStack.Push(new ElementRecord(name, str));
			return true;
		}

		public void CloseElement()
		{
			CloseElementNoChild(true);
		}

		private bool CloseElementNoChild(bool closing)
		{
			ElementRecord sp = childStack.Pop();

			// Lowering level first makes it equal again to the tab count used for the opening tag.
			--level;

			// An empty builder means some content flushed the opening tag, so a closing tag is
			// needed.
			if (builder.Length == 0)
			{
				WriteLine("</{0}>", sp.Name);
				return true;
			}
			else if (closing)
			{
				// The unused opening tag and its tabs are cut from the end. At level 2, a pending
				// "\t\t<FOO>\r\n" loses 7 + 2 characters.
				builder.Length -= sp.Text.Length + level;
				return false;
			}
			else
			{
				// empty element, written as a self-closing tag
				builder.Insert(builder.Length - 3, '/');
				// The '/' went in before the trailing ">\r\n", turning <ITEM index="0"> into <ITEM
				// index="0"/>; any outer pending tags are written along with it.
				FlushChild();
			}

			return true;
		}

		object Serialize(string objname, object obj, string type, string itemtype, ObjFlags flags)
		{
			if (obj == null)
				return null;

			bool opened = false;
			if (objname != null)
				objname = objname.ToUpper(ci);

			// PrefixName and NoName write no element. PrefixName instead folds objname into ext,
			// so the object's values carry it in their tag names.
			if (objname != null && (flags & (ObjFlags.PrefixName | ObjFlags.NoName)) == 0)
			{
				string attributes = itemtype != null ? itemtype : String.Empty;
				// A caller-supplied type or NoType leaves out the type attribute; External objects
				// from another assembly also get an assembly attribute.
				if (type == null && (flags & ObjFlags.NoType) == 0)
				{
					Type objecttype = obj.GetType();
					type = objecttype.ToString();
					Assembly assembly = objecttype.Assembly;
					if ((flags & ObjFlags.External) != 0 && assembly != GetType().Assembly)
						attributes += String.Format(ci, " type=\"{0}\" assembly=\"{1}\"", type, Serialize(assembly));
					else
						attributes += String.Format(ci, " type=\"{0}\"", type);
				}
				OpenElement(objname, attributes);
				opened = true;
			}

			IPersistable per = obj as IPersistable;
			if (per != null)
			{
				string savedExt;
				if ((flags & ObjFlags.PrefixName) != 0)
				{
					// Saving and restoring ext lets prefixes nest: BORDER inside OUTER gives
					// OUTERBORDER only while the inner object is written.
					savedExt = ext;
					if (ext == null)
						ext = objname;
					else
						ext += objname;
				}
				else
					savedExt = null;

				per.Serialize(true, this);

				if ((flags & ObjFlags.PrefixName) != 0)
					ext = savedExt;
			}

			if ((flags & (ObjFlags.Collection | ObjFlags.Array)) != 0)
				Serialize(obj, flags);

			// An empty element is dropped unless it is External or carries item attributes, in
			// which case it stays as a self-closing tag so its index survives.
			if (opened)
				CloseElementNoChild((flags & ObjFlags.External) == 0 && String.IsNullOrEmpty(itemtype));

			return obj;
		}

		private void Serialize(object list, ObjFlags flags)
		{
			IEnumerable coll;
			IListPersist pers;
			coll = list as IEnumerable;
			pers = list as IListPersist;
			ObjFlags itemflags;
			// Items get no type attribute unless ItemType is set.
			if ((flags & ObjFlags.ItemType) != 0)
				itemflags = default(ObjFlags);
			else
				itemflags = ObjFlags.NoType;
			if (coll == null)
				return;
			int indexCount;
			string[] attrNames;
			if (pers != null)
				indexCount = pers.GetIndexes(out attrNames);
			else
			{
				indexCount = 0;
				attrNames = null;
			}
			int index = 0;
			IEnumerator enm = coll.GetEnumerator();
			try
			{
				while (enm.MoveNext())
				{
					object obj = enm.Current;
					// Null entries write nothing but still advance the position, so an array [a,
					// null, b] labels its items index="0" and index="2".
					if (obj == null)
					{
						index++;
						continue;
					}
					object item = obj;
					Type t = obj.GetType();
					StringBuilder attrsSb = new StringBuilder();
					if (pers != null)
					{
						int[] indexVals;
						pers.EnumeratedItemToIndex(obj, out indexVals, out item);
						for (int idx = 0; idx < indexCount; idx++)
						{
							// When the list gives no index values, the running position fills
							// every index attribute.
							int indexVal = indexVals != null ? indexVals[idx] : index;
							attrsSb.Append(String.Format(ci, " {0}=\"{1}\"", attrNames[idx], indexVal));
						}
						Serialize("ITEM", item, null, attrsSb.ToString(), itemflags);
					}
					else
					{
						if ((flags & ObjFlags.Array) != 0)
							attrsSb.Append(String.Format(ci, " index=\"{0}\"", index));
						// Complex items recurse as ITEM objects. Simple types become
						// culture-specific text through their TypeConverter, written inside an
						// ITEM element.
						if (!TypeHelper.IsSimpleType(t))
							Serialize("ITEM", item, null, attrsSb.ToString(), itemflags);
						else
						{
							TypeConverter conv = TypeDescriptor.GetConverter(t);
							OpenElement("ITEM", attrsSb.ToString());
							Serialize(null, conv.ConvertTo(null, ci, item, typeof(string)), null);
							CloseElementNoChild(false);
						}
					}
					index++;
				}
			}
			finally
			{
				// The enumerator is disposed even if writing an item throws.
				IDisposable dispose = enm as IDisposable;
				if (dispose != null)
					dispose.Dispose();
			}
		}

		string Serialize(Assembly assemb)
		{
			return TypeHelper.GetAssemblyFullName(assemb, (_flags & PersFlags.FullName) != 0);
		}
		#endregion

		#region private classes
		/// <summary>
		/// Last-in, first-out record of pending opening tags; Start clears it for each document.
		/// </summary>
		private class ElementStack
		{
			Stack elements;

			public ElementStack()
			{
				elements = new Stack();
			}

			public void Push(ElementRecord frame)
			{
				elements.Push(frame);
			}

			public ElementRecord Pop()
			{
				return (ElementRecord)elements.Pop();
			}

			public void Clear()
			{
				elements.Clear();
			}
		}

		/// <summary>
		/// Keeps the uppercased name for the closing tag and the exact opening text, so its length
		/// can be cut from builder.
		/// </summary>
		private class ElementRecord
		{
			public string Name;
			public string Text;

			public ElementRecord(string name, string data)
			{
				this.Name = name;
				this.Text = data;
			}
		}
		#endregion
	}
	#endregion
}
