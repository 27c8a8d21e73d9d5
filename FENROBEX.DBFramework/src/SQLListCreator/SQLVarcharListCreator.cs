/*
 * Writes strings as ASCII entries, each a two-byte length followed by one byte per character; a
 * null entry is short.MinValue.
 */
using System;

namespace FENROBEX.DBFramework.SQLListCreator
{
	[FirstByteSQLTypeIndicator(0x67)]
	public class SQLVarcharListCreator : SQLListCreator
	{
		public SQLVarcharListCreator() : this( 16 ) {}
		/// <summary>
		/// Size counts strings, at 256 bytes each; longer input grows the buffer through
		/// CheckArrayBounds.
		/// </summary>
		public SQLVarcharListCreator( int size ) : base( 256 * size ) {}

		public void AddNull()
		{
			this.SetNullInt16();
		}

		public void AddValue( string value )
		{
			if (value == null)	{ this.AddNull(); return; }

			if( value.Length > 8000 )
				value = value.Substring( 0, 8000);

			this.CheckArrayBounds( value.Length + 4 );
			this.SetInt16( value.Length );
			// Encoding.ASCII turns each non-ASCII character into '?', so the byte count still
			// equals value.Length.
			System.Text.Encoding.ASCII.GetBytes( value, 0, value.Length, this._Data, this._Ptr );
			this._Ptr += value.Length;
		}

		#region IListCreator Members
		public override void AddValue( object value )
		{
			if( IsNull(value) ) { this.AddNull(); return; }

			IConvertible convertible = value as IConvertible;
			if (convertible != null)
				this.AddValue(convertible.ToString(System.Globalization.CultureInfo.CurrentCulture));
			else
				this.AddValue((string)value);
		}
		#endregion
	}
}
