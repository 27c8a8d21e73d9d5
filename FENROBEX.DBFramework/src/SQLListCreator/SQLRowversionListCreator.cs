/*
 * Writes rowversion values as fixed eight-byte entries with no length prefix, and marks a null
 * with the eight-byte _nullRowversion pattern.
 */
namespace FENROBEX.DBFramework.SQLListCreator
{
	[FirstByteSQLTypeIndicator(0x6D)]
	public class SQLRowversionListCreator : SQLListCreator
	{
		private const int UNIT_SIZE = 8;
		public SQLRowversionListCreator() : this( 16 ) {}
		/// <summary>
		/// Size counts values, so the default constructor reserves 128 bytes plus the indicator
		/// byte.
		/// </summary>
		public SQLRowversionListCreator( int size ) : base( UNIT_SIZE * size ) {}

		public void AddNull()
		{
			this.CheckArrayBounds( UNIT_SIZE );
			_nullRowversion.CopyTo( this._Data, this._Ptr );
			this._Ptr += UNIT_SIZE;
		}

		public void AddValue( byte[] value )
		{
			if( value == null ) { throw new System.ArgumentNullException(); }
			// Only exactly eight bytes are accepted, because entries carry no length and must keep
			// the same width.
			if( value.Length != UNIT_SIZE ) { throw new System.ArgumentException();	}
			if( object.Equals(value, _nullRowversion) ) { throw new BadLuckArgumentException (); }

			this.CheckArrayBounds( UNIT_SIZE );
			value.CopyTo( this._Data, this._Ptr );
			this._Ptr += UNIT_SIZE;
		}

		#region IListCreator Members
		public override void AddValue( object value )
		{
			if( IsNull(value) ) { this.AddNull(); return; }
			// Any non-null value other than a byte[] makes this cast throw InvalidCastException.
			this.AddValue( (byte[])value ) ;
		}
		#endregion

		private static readonly byte[] _nullRowversion = { 0x4C, 0x75, 0x6D, 0x75, 0x6D, 0x62, 0x61, 0x21 };
	}
}
