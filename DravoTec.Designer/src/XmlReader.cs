/*
 * Reads persisted settings from an XML stream for PersistenceBase. Child elements act as nested
 * objects, and their trimmed inner text is the stored value. Names are matched ignoring case in
 * the persister's culture, after the AccumulatedName prefix is put in front. CreateObject and
 * ReleaseObject swap the current node in and out around a nested read. XmlNodeEnumerator walks a
 * node's child list by index and is its own enumerable.
 */
using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Security;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
{
	#region XmlNodeEnumerator
	sealed class XmlNodeEnumerator : IEnumerator, IEnumerable
	{
		XmlNodeList list;
		int index = -1;

		public XmlNodeEnumerator(XmlNode nd)
		{
			list = nd.ChildNodes;
		}

		object IEnumerator.Current
		{
			get
			{
				return list[index];
			}
		}

		bool IEnumerator.MoveNext()
		{
			++index;

			return index < list.Count;
		}

		void IEnumerator.Reset()
		{
			index = -1;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this;
		}
	}
	#endregion

	#region XmlReadPersister
	sealed class XmlReadPersister : PersistenceBase, IPersistBase
	{
		#region private members
		private XmlDocument document;
		private XmlNode current;
		#endregion

		#region public methods
		public XmlReadPersister(Stream stream, object root, CultureInfo culture)
			: base(root, culture)
		{
			XmlDocument doc = new XmlDocument();
			// With XmlResolver left null, Load does not resolve external resources such as DTDs or
			// entities.
			doc.XmlResolver = null;
			try
			{
				doc.Load(stream);
				current = doc.DocumentElement;
			}
			catch (XmlException)
			{
				// Malformed XML leaves document and current null, so every named lookup returns
				// null. Other exceptions from Load propagate.
				doc = null;
			}
			document = doc;
		}
		#endregion

		protected override object LookupElement(string name)
		{
			if (document == null)
				return null;

			// With an accumulated prefix of "BORDER", a request for "Color" matches a child named
			// BORDERCOLOR in any case.
			string fullName = AccumulatedName();
			if (fullName == null)
				fullName = name;
			else
				fullName += name; // gets the full name (with parent)

			foreach (XmlNode nd in current)
			{
				if (String.Compare(fullName, nd.Name, true, ((IPersistBase)this).Culture) != 0)
					continue;
				return nd;
			}

			return null;
		}

		protected override string GetStoredValue(string name)
		{
			XmlNode nd;
			// A null name reads the current node's own text, while a named child that does not
			// exist yields null.
			if (name == null)
				nd = current;
			else if ((nd = (XmlNode)LookupElement(name)) == null)
				return null;

			return nd.InnerText.Trim();
		}

		// returns the parent node
		protected override object CreateObject(object parent)
		{
			// Makes the given node current and returns the previous one, which ReleaseObject puts
			// back.
			XmlNode node = current;
			current = (XmlNode)parent;
			return node;
		}

		protected override void ReleaseObject(object parent)
		{
			current = (XmlNode)parent;
		}

		protected override string GetItemName(object child)
		{
			return ((XmlNode)child).Name;
		}

		protected override string ReadAttribute(string name)
		{
			XmlAttribute attribute;
			if ((attribute = current.Attributes[name]) != null)
				return attribute.Value;
			else
				return null;
		}

		protected override IEnumerable GetChildren()
		{
			return new XmlNodeEnumerator(current);
		}

		protected override void CloseItem(object child)
		{
		}
	}
	#endregion
}
