/*
 * Base for stored records, holding descriptions of invalid data in a list that the getter creates
 * on first read, so reading it never returns null, even after null was set.
 */
namespace FENROBEX.Server.Common.Data
{
	public abstract class DataRecord
	{
		protected System.Collections.Generic.List<string> _InvalidData;

		/// <summary>
		/// Get or sets  descripiton of invalid data. 
		/// </summary>
		public System.Collections.Generic.List< string > InvalidData 
		{
			get 
			{ 
				if( _InvalidData == null ) 
				{
					_InvalidData = new System.Collections.Generic.List< string >() ; 
				}
				return _InvalidData ;
			}
			set 
			{ 
				_InvalidData = value;
			}
		}
	}
}
