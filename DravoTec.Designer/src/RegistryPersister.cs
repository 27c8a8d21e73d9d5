/*
 * Reads persisted settings from the Windows registry for PersistenceBase. Subkeys act as nested
 * elements, and named values act as both stored values and attributes. Start returns false when
 * the subkey opened by the constructor was missing.
 */
using System.Collections;
using Microsoft.Win32;
using System.Security;
using System.ComponentModel;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
{
	sealed class RegistryPersister : PersistenceBase
	{
		#region private members
		private RegistryKey current;
		#endregion

		public RegistryPersister(RegistryKey k, string element)
		{
			// OpenSubKey returns null when the subkey is missing; Start then refuses to start.
			current = k.OpenSubKey(element);
		}

		protected override object LookupElement(string name)
		{
			return name;
		}

		protected override string GetStoredValue(string name)
		{
			// Any registry value type is turned into text with ToString, and a missing value
			// yields null.
			object value = current.GetValue(name);
			if (value == null)
				return null;
			return value.ToString();
		}

		protected override object CreateObject(object key)
		{
			// Makes the named subkey current and returns the previous key. ReleaseObject later
			// closes the child and restores that key. A missing subkey returns null and leaves
			// current unchanged.
			RegistryKey parent = current.OpenSubKey((string)key);
			if (parent == null)
				return null;
			RegistryKey old = current;
			current = parent;
			return old;
		}

		protected override void ReleaseObject(object key)
		{
			current.Close();
			current = (RegistryKey)key;
		}

		protected override string GetItemName(object child)
		{
			return (string)child;
		}

		protected override string ReadAttribute(string name)
		{
			return GetStoredValue(name);
		}

		protected override IEnumerable GetChildren()
		{
			return current.GetSubKeyNames();
		}

		protected override void CloseItem(object child)
		{
			RegistryKey key = child as RegistryKey;
			if (key != null)
				key.Close();
		}

		public override void CloseOpenItems()
		{
			base.CloseOpenItems();
			current.Close();
		}
		
		public override bool Start(object obj, string name, PersFlags flags)
		{
			if (current == null)
				return false;
			return base.Start(obj, name, flags);
		}
	}
}
