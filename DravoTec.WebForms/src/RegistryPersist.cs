/*
 * Reads persisted settings from a registry key tree by supplying PersistBase's read hooks. Element
 * names are subkey names, and both values and attributes are read as values of whichever key is
 * current. Descending swaps currentKey for the opened subkey and hands back the parent key, which
 * ReleaseElement restores after closing the child.
 */
using Microsoft.Win32;
using System.Collections;

namespace DravoTec.WebForms
{
	#region Imports

	using DravoTec.WebForms.Internal;

	#endregion

	sealed class RegistryPersist : PersistBase
	{
		RegistryKey currentKey;

		public RegistryPersist( RegistryKey key, string subKey )
		{
			// open the key
			this.currentKey = key.OpenSubKey( subKey );
		}
		
		
		#region Methods (10) 

		#region Protected (8) 

		protected override object FindObject( string name )
		{
			return name;
		}

		protected override string ReadValue( string name )
		{
			object o = this.currentKey.GetValue( name );
			return o == null ? null : o.ToString();
		}

		protected override object LoadObject( object element )
		{
			RegistryKey key = this.currentKey.OpenSubKey( (string)element );
			if ( key == null )
				return null;
			// The parent is returned rather than stored so the caller can pass it back to
			// ReleaseElement. A missing subkey returns null and leaves currentKey unchanged.
			RegistryKey oldKey = this.currentKey;
			this.currentKey = key;
			return oldKey;
		}

		protected override void ReleaseElement( object element )
		{
			this.currentKey.Close();
			this.currentKey = (RegistryKey)element;
		}

		protected override string GetItemName( object element )
		{
			return (string)element;
		}

		protected override string ReadAttribute( string name )
		{
			return ReadValue(name);
		}

		protected override IEnumerable EnumerateChildren()
		{
			return this.currentKey.GetSubKeyNames();
		}

		protected override void EndObject( object element )
		{
			RegistryKey key = element as RegistryKey;
			if ( key != null )
				key.Close();
		}

		#endregion Protected 

		#region Public (2) 

		public override void CloseAllElements()
		{
			base.CloseAllElements();
			this.currentKey.Close();
		}

		public override bool Start( object instance, string file, PersFlags flags )
		{
			// OpenSubKey in the constructor yields null for a missing subkey, so Start fails
			// instead of reading.
			if ( this.currentKey == null )
				return false;
			return base.Start( instance, file, flags );
		}

		#endregion Public 

		#endregion Methods 
	}
}
