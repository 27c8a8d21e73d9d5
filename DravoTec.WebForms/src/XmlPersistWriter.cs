/*
 * Writes objects as indented XML to a UTF-8 stream through IPersistBase's Serialize calls. Start
 * writes the declaration and root element, and Dispose closes the root and flushes, so every other
 * call must fall between them. Opening tags are not written at once: they collect in strBuilder,
 * each with an ElementStack entry, and are flushed only when a value is written. Elements whose
 * content is all defaults can therefore be dropped or self-closed when they close. Scalar values
 * equal to their compareTo default are skipped, and level tracks indentation depth.
 */
namespace DravoTec.WebForms
{
	#region Imports

	using System;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Globalization;
	using System.ComponentModel;
	using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Reflection;

    using DravoTec.WebForms.Internal;

	#endregion

	sealed class XmlPersistWriter : IPersistBase
	{
		#region Fields (10) 

		CultureInfo culture;
		ElementStack elements;
		string elementPrefix;
		int fileContents;
		string rootElement;
		TextWriter stream;
		StringBuilder strBuilder;
		PersFlags flags;
		int level;
		int fileVersion;

		#endregion Fields 

		#region Constructors (1) 

		public XmlPersistWriter( Stream outputStream, CultureInfo culture, PersFlags flags )
		{
			this.stream = new StreamWriter( outputStream, Encoding.UTF8);
			this.flags = PersFlags.Elements | flags;
			this.strBuilder = new StringBuilder( 256 );
			this.culture = culture == null ? CultureInfo.CurrentCulture : culture;
			this.elements = new ElementStack();
		}

		#endregion Constructors 

		#region Methods (29) 

		#region Public (17) 

		public bool Start( object instance, string file, PersFlags flags )
		{
			// The file argument becomes the root element name, and level 1 is the depth of its
			// children.
			this.rootElement = file;
			stream.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			stream.WriteLine( "<{0}>", rootElement );
			level++;
			this.elements.Clear();
			return true;
		}

		void WriteSpecial( string format, params object[] args )
		{
			StringBuilder sb = new StringBuilder();
			sb.Append('\t', level);
			stream.Write( sb );
			stream.WriteLine( format, args );
		}

		bool WriteToStream( string element, object value, object compareTo )
		{
			// Nothing is written for null or for a value equal to compareTo, for example Bold
			// false against a default of false. The false result tells callers nothing was
			// emitted.
			if ( value == null )
				return false;
			if ( value.Equals( compareTo ) )
				return false;
			// Writing a value first flushes the buffered opening tags of every enclosing element,
			// which makes them permanent.
			this.FlushStringBuilder();
			if ( element != null )
			{
				// The tag is the uppercased name after any inline prefix, so prefix "FONT" and
				// element "Size" give <FONTSIZE>. The text is culture-formatted and XML-escaped.
				WriteSpecial( "<{2}{0}>{1}</{2}{0}>", element.ToUpper( this.culture ), 
							  SecurityElement.Escape( Convert.ToString( value, this.culture ) ), 
							  this.elementPrefix );
			}
			else
			{
				// With no element name, the value goes out as a bare escaped text line inside the
				// current element.
				WriteSpecial( "{0}", SecurityElement.Escape( value.ToString() ) );
			}
			return true;
		}

		void FlushStringBuilder()
		{
			while( this.strBuilder.Length > 0 )
			{
				this.stream.Write( this.strBuilder );
				this.strBuilder.Length = 0;
			}
		}

		public bool Serialize( string element, ref bool value, bool compareTo )
		{
			return WriteToStream( element, value, compareTo );
		}

		bool IPersistBase.Serialize( string element, ref int value, int compareTo )
		{
			return WriteToStream( element, value, compareTo );
		}

		bool IPersistBase.Serialize( string element, ref short value, short compareTo )
		{
			return WriteToStream( element, value, compareTo );
		}

		bool IPersistBase.Serialize( string element, ref double value, double compareTo )
		{
			return WriteToStream( element, value, compareTo );
		}

		bool IPersistBase.Serialize( string element, ref float value, float compareTo )
		{
			return WriteToStream( element, value, compareTo );
		}
		
		public bool Serialize( string element, ref string value )
		{
			return WriteToStream( element, value, null );
		}

		bool IPersistBase.Serialize( string element, ref Color value )
		{
			if ( value.IsEmpty )
				return false;
			// Named colors are written by name. Others use Name, which for an unnamed Color is its
			// ARGB hex, giving for example "#ff102030".
			if ( value.IsNamedColor )
				return WriteToStream( element, value.Name, null );
			else
				return WriteToStream( element, "#" + value.Name, null );
		}

		bool IPersistBase.Serialize( string element, ref Point value )
		{
			// Point (0,0) counts as empty and is skipped; other points are written via ToString,
			// for example "{X=3,Y=4}".
			return !value.IsEmpty && WriteToStream( element, value.ToString(), null );
		}

		bool IPersistBase.Serialize( string element, ref Image value )
		{
			return false;
		}

		bool IPersistBase.Serialize( string element, ref Font value )
		{
			if ( value == null )
				return false;
			// state marks the buffer length before this font's opening tag, so the tag can be cut
			// off if no property is written.
			int state = strBuilder.Length;
			strBuilder.Append( '\t', level++ );
			string f = element.ToUpper( this.culture );
			strBuilder.Append( string.Format( this.culture, "<{0}>\r\n", f ) );
			string name = value.Name;
			float size = value.Size;
			bool bold = value.Bold;
			bool italic = value.Italic;
			bool underline = value.Underline;
			bool strikeout = value.Strikeout;

			// Each property is written only when it differs from these defaults, and the first one
			// written flushes the opening tag.
			WriteToStream( "Name", name, "Arial" );
			WriteToStream( "Size", (double)size, 8d );
			WriteToStream( "Bold", bold, false );
			WriteToStream( "Italic", italic, false );
			WriteToStream( "Underline", underline, false );
			WriteToStream( "Strikeout", strikeout, false );
			level--;
			// A non-empty buffer means every property matched its default, so the buffered tag is
			// dropped. An 8-point regular Arial, for example, produces no output but still returns
			// true.
			if ( strBuilder.Length != 0 )
			{
				strBuilder.Length = state;
				return true;
			}
			WriteSpecial( "</{0}>", f );
			return true;
		}

		public Enum SerializeEnum( string element, Enum value, Enum compareTo )
		{
			this.WriteToStream( element, value, compareTo );
			return value;
		}

		Enum IPersistBase.Serialize( string element, Enum value, Enum compareTo )
		{
			return SerializeEnum( element, value, compareTo );
		}

		public object Serialize( string element, object value, string type, ObjFlags objFlags )
		{
            return SerializeObject(element, value, type, null, objFlags);
		}

		PersFlags IPersistBase.Flags 
		{
			get { return this.flags; }
			set { this.flags = value; }
		}
		int IPersistBase.FileContents
		{
			get { return this.fileContents; }
			set { this.fileContents = (int)value; }
		}

		int IPersistBase.FileVersion
		{
			get { return this.fileVersion; }
			set { this.fileVersion = (int)value; }
		}

		CultureInfo IPersistBase.Culture
		{
			get { return this.culture; }
			set { this.culture = value; }
		}

		public void Dispose()
		{
			level--;
			// Closes the root opened by Start and flushes the StreamWriter; the underlying stream
			// is not closed here.
			stream.WriteLine( "</{0}>", rootElement );
			stream.Flush();
		}

		public bool CanSerialize( string element )
		{
			return true;
		}

		EventHandler IPersistBase.CreateObjectDelegate
		{
			get { return null; }
			set {}
		}

		public bool OpenElement( string element )
		{
			return this.OpenElementInternal( element, string.Empty );
		}

		public void CloseElement()
		{
			CloseElementInternal( true );
		}

		#endregion Public 

		#region Private (5) 

		bool OpenElementInternal( string element, string type )
		{

			if ( type == null )
				type = string.Empty;
			element = element.ToUpper();
			string elementStr;
			// Indentation and tag are buffered, not written, and the exact markup is kept on the
			// stack so CloseElementInternal can cut it back out. The type argument carries any
			// attribute text.
			strBuilder.Append( '\t', level++ );
			elementStr = string.Format( this.culture, "<{0}{1}>\r\n", element, type);
			strBuilder.Append( elementStr );
			elements.Push( new ElementEntry( element, elementStr ) );
			return true;
		}

		bool CloseElementInternal( bool write )
		{
			ElementEntry xe = elements.Pop();
			level--;
			// An empty buffer means content was written and the opening tag already flushed, so a
			// closing tag is written at the restored indentation.
			if ( strBuilder.Length == 0 )
			{
				WriteSpecial( "</{0}>", xe.TagName );
				return true;
			}

			if ( write )
			{
				// Nothing was written inside, so the tag and its indentation are removed. The
				// indentation's tab count equals level after the decrement, so at level 2 the
				// markup plus two tabs are removed. Enclosing tags stay buffered, and false
				// reports that nothing was written.
				strBuilder.Length -= xe.OpenMarkup.Length + level;
				return false;
			}
			// The buffer ends with ">\r\n", so inserting at Length - 3 puts '/' before '>'. This
			// turns <ITEM index="0"> into <ITEM index="0"/>, which is then written.
			strBuilder.Insert( strBuilder.Length - 3, '/' );
			FlushStringBuilder();
			return true;
		}

		object SerializeObject( string name, object instance, string type, string typeval, ObjFlags flag )
		{
			if ( instance == null )
				return null;
			bool isOpen = false;
			if ( name != null )
				name = name.ToUpper( this.culture );
			// Inline and NoElement write the object's members without a wrapping element. typeval
			// holds extra attribute text supplied by the caller.
			if ( name != null && ( flag & ( ObjFlags.Inline | ObjFlags.NoElement ) ) == 0 )
			{
				string str = typeval == null ? string.Empty : typeval;
				// A type attribute is added only when none was passed in and NoType is off. A
				// top-level object from another assembly also gets its assembly name.
				if ( type == null && ( flag & ObjFlags.NoType ) == 0 )
				{
					Type t = instance.GetType();
					type = t.ToString();
					Assembly a = t.Assembly;
					if ( ( flag & ObjFlags.Top ) != 0 && a != this.GetType().Assembly )
						str += string.Format( this.culture, " type=\"{0}\" assembly=\"{1}\"", type, this.GetFileName( a ) );
					else
						str += string.Format( this.culture, " type=\"{0}\"", type );
				}
				OpenElementInternal( name, str );
				isOpen = true;
			}

            // if we have the IPersistable interface then serialize
            IPersistable persistable = instance as IPersistable;
            if ( persistable != null )
            {
                string oldPrefix = null;
                // Inline members get this object's name as a prefix on their tags, appended to any
                // outer prefix. The old prefix is restored afterward.
                if ( ( flag & ObjFlags.Inline ) != 0 )
                {
                    oldPrefix = this.elementPrefix;
                    if ( this.elementPrefix == null )
                        this.elementPrefix = name;
                    else
                        this.elementPrefix += name;
                }
                persistable.Serialize( true, this );
                if ( ( flag & ObjFlags.Inline ) != 0 )
                    this.elementPrefix = oldPrefix;
            }
            if ( ( flag & ( ObjFlags.Items | ObjFlags.Index ) ) != 0 )
                this.SerializeElement( instance, flag );
			if ( isOpen )
                this.CloseElementInternal( ( flag & ObjFlags.Top ) == 0 && string.IsNullOrEmpty( typeval ) );

            return instance;
		}

		void SerializeElement( object instance, ObjFlags flag )
		{
			// serialize elements using TypeConverter
			IEnumerable col = instance as IEnumerable;
			IListPersist lp = instance as IListPersist;
			// Items are written without type attributes unless ItemTypes is set.
			ObjFlags itemFlags = ( flag & ObjFlags.ItemTypes ) == 0 ? ObjFlags.NoType : 0;
			if ( col == null )
				return;

			string[] fields = null;
			int count = 0;
			if ( lp != null )
				count = lp.GetIndexes( out fields );

			int index = 0;
			foreach ( object item in col )
			{
				if ( item == null )
				{
					// Null items are skipped but still advance index, so written indexes match
					// positions in the collection.
					index++;
					continue;
				}
				object value = item;
				Type type = item.GetType();
				StringBuilder sb = new StringBuilder();
				if ( lp != null )
				{
					int[] t;
					lp.EnumeratedItemToIndex( item, out t, out value );
					for ( int n = 0; n < count; n++ )
					{
						// With no index array from EnumeratedItemToIndex, every field gets the
						// running index. Otherwise fields row and col with t {1,3} give row="1"
						// col="3".
						int v = t != null ? t[n] : index;
						sb.Append( string.Format( this.culture, " {0}=\"{1}\"", fields[n], v ) );
					}
					SerializeObject( "ITEM", value, null, sb.ToString(), itemFlags );
				}
				else
				{
					// set attributes
					if ( ( flag & ObjFlags.Index ) != 0 )
						sb.Append( string.Format( this.culture, " index=\"{0}\"", index ) );
					if ( TypeHelper.IsSimpleType( type ) )
					{
						TypeConverter typeConv = TypeDescriptor.GetConverter( type );
						OpenElementInternal( "ITEM", sb.ToString() );
						// Simple types become text through their TypeConverter. Passing false to
						// the close keeps an empty item as a self-closed tag.
						WriteToStream( null, typeConv.ConvertTo( null, this.culture, value, typeof( string ) ), null );
						CloseElementInternal( false );
					}
					else
						SerializeObject( "ITEM", value, null, sb.ToString(), itemFlags );
				}
				index++;
			}
        }

		string GetFileName( Assembly assembly )
		{
			return TypeHelper.GetAssemblyName( assembly, ( this.flags & PersFlags.FullAssemblyName ) != 0 );
		}

		#endregion Private 

		#endregion Methods 

		#region Nested Types (2) 

		/// <summary>
		/// Holds open elements in nesting order; Pop on an empty stack throws
		/// InvalidOperationException.
		/// </summary>
		class ElementStack
		{
			#region Fields (1) 

			Stack stack;

			#endregion Fields 

			#region Constructors (1) 

			public ElementStack()
			{
				stack = new Stack();
			}

			#endregion Constructors 

			#region Methods (3) 

			public void Push( ElementEntry element )
			{
				stack.Push( element );
			}

			public ElementEntry Pop()
			{
				return (ElementEntry)stack.Pop();
			}

			public void Clear()
			{
				stack.Clear();
			}

			#endregion Methods 
		}

		class ElementEntry
		{
			#region Fields (2) 

			public string TagName;
			/// <summary>
			/// OpenMarkup is the exact buffered opening tag text, including its line break, so its
			/// length can be subtracted.
			/// </summary>
			public string OpenMarkup;

			#endregion Fields 

			#region Constructors (1) 

			public ElementEntry( string name, string startString )
			{
				this.TagName = name;
				this.OpenMarkup = startString;
			}

			#endregion Constructors 
		}

		#endregion Nested Types 
	}
}
