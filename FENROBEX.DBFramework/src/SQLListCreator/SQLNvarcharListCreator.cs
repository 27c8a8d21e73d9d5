/*
 * Writes strings as UTF-16 entries, each a two-byte byte count followed by the characters; a null
 * entry is short.MinValue.
 */
using System;

namespace FENROBEX.DBFramework.SQLListCreator
{
	[FirstByteSQLTypeIndicator(0x66)]
	public class SQLNvarcharListCreator : SQLListCreator
	{
		public SQLNvarcharListCreator() : this( 16 ) {}
		public SQLNvarcharListCreator( int size ) : base( 16 * size ) {}

		public void AddNull()
		{
			this.SetNullInt16();
		}

		public void AddValue( string value )
		{
			if (value == null)	{ this.AddNull(); return; }

			// Capping at 4000 characters keeps the byte count, at most 8000, within the Int16
			// prefix.
			if( value.Length > 4000 )
				value = value.Substring( 0, 4000);

			// Room is reserved first so GetBytes can write the characters straight into _Data at
			// _Ptr, after the prefix; "ab" adds the prefix 4 and then four bytes.
			this.CheckArrayBounds( value.Length * 2 + 4 );
			this.SetInt16( value.Length * 2 );
			System.Text.Encoding.Unicode.GetBytes( value, 0, value.Length, this._Data, this._Ptr );
			this._Ptr += value.Length * 2;
		}

		#region IListCreator Members
		public override void AddValue( object value )
		{
			if( IsNull(value) ) { this.AddNull(); return; }

			IConvertible convertible = value as IConvertible;
			if( convertible != null)
				this.AddValue(convertible.ToString(System.Globalization.CultureInfo.CurrentCulture));
			else
				this.AddValue((string)value);
		}
		#endregion
	}
}
