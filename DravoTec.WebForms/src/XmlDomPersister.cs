/*
 * Reads persisted data back from an XML document through PersistBase's hooks. XmlPersistReader
 * parses the whole stream in its constructor and keeps one cursor node. LoadObject moves the
 * cursor to a child and returns the previous node, and ReleaseElement puts it back, so nested
 * reads walk down and back up the tree. Children are matched by element name, and values come from
 * trimmed inner text. XmlChildEnumerator walks a node's child list and serves as its own
 * enumerator.
 */
namespace DravoTec.WebForms
{
	#region Imports

	using System;
	using System.Collections;
	using System.Drawing.Design;
	using System.IO;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Serialization;
	using System.ComponentModel.Design;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Runtime.Remoting;
	using System.Web;

	using System.Runtime.Remoting.Lifetime;
	using System.Security.Permissions;
	using Microsoft.Win32;
	using System.Collections.Generic;
	using System.Linq;

	using DravoTec.WebForms.Internal;

	#endregion

	sealed class XmlChildEnumerator : IEnumerator, IEnumerable
	{
		#region Fields (2) 

		XmlNodeList childNodes;
		/// <summary>
		/// Starts before the first child so the first MoveNext moves to index 0; with no children
		/// it returns false at once.
		/// </summary>
		int count = -1;

		#endregion Fields 

		#region Constructors (1) 

		public XmlChildEnumerator( XmlNode e )
		{
			this.childNodes = e.ChildNodes;
		}

		#endregion Constructors 

		#region IEnumerator Members (3)

		object IEnumerator.Current
		{
			get
			{
				return childNodes[count];
			}
		}

		bool IEnumerator.MoveNext()
		{
			count++;
			return count < childNodes.Count;
		}

		void IEnumerator.Reset()
		{
			count = -1;
		}

		#endregion IEnumerator Members

		#region IEnumerable Members (1)

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Returns itself, so the position is shared with every caller; EnumerateChildren
			// creates a new instance each time.
			return this;
		}

		#endregion IEnumerable Members
	}

	sealed class XmlPersistReader : PersistBase, IPersistBase
	{
		#region Fields (2) 

		XmlDocument xmlDom;
		XmlNode xmlNode;

		#endregion Fields 

		#region Constructors (1) 

		public XmlPersistReader( Stream inputStream, object instance, CultureInfo culture )
			: base( instance, culture )
		{
            // load the document and node
            XmlDocument doc = new XmlDocument();
            // Without a resolver, external DTDs and entities referenced by the input are not
            // fetched.
            doc.XmlResolver = null;
			try
			{
                doc.Load(inputStream);
				xmlNode = doc.DocumentElement;
			}
			catch( XmlException )
			{
				// On malformed XML xmlDom stays null, and FindObject then returns null for every
				// name.
				doc = null;
			}
			this.xmlDom = doc;
		}

		#endregion Constructors 

		#region Methods (8) 

		#region Protected (8) 

		protected override object FindObject( string name )
		{
            if ( this.xmlDom == null )
                return null;

            // build the path from the node name
            string path = this.CurrentContent();
            if ( path == null )
                path = name;
            else
                path += name;

            // get the node
			foreach( System.Xml.XmlNode childNode in this.xmlNode )
			{
				// The comparison ignores case under the reader's culture, and the first matching
				// direct child wins.
				if( string.Compare( path, childNode.Name, true, ((IPersistBase)this).Culture )
					== 0 )
				{
					return childNode;
				}
			}
			return null;
		}

		protected override string ReadValue( string name )
		{
			XmlNode node = this.xmlNode;
			if ( name != null )
			{
				node = (XmlNode)this.FindObject( name );
				if ( node == null )
					return null;
			}

			// get the node and return the value
			return node.InnerText.Trim();
		}

		protected override object LoadObject( object element )
		{
			XmlNode old = this.xmlNode;
			this.xmlNode = (XmlNode)element;
			return old;
		}

		protected override void ReleaseElement( object element )
		{
			this.xmlNode = (XmlNode)element;
		}

		protected override string GetItemName( object element )
		{
			return ((XmlNode)element).Name;
		}

		protected override string ReadAttribute( string name )
		{
			XmlAttribute attrib = this.xmlNode.Attributes[name];
			if( attrib == null )
				return null;
			else
				return attrib.Value;
		}

		protected override IEnumerable EnumerateChildren()
		{
			return new XmlChildEnumerator( this.xmlNode );
		}

		protected override void EndObject( object element )
		{
		}

		#endregion Protected 

		#endregion Methods 
	}
}
