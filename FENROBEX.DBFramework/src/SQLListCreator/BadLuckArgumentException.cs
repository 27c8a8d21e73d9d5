/*
 * Fixed-message argument exception the rowversion creator throws for a value matching its null
 * pattern; only this assembly constructs it.
 */
namespace FENROBEX.DBFramework.SQLListCreator
{
	#region "..:: class BadLuckArgumentException ::.."
	public class BadLuckArgumentException : System.ArgumentException
	{
		internal BadLuckArgumentException() : base( "The chances of this value being passed in by chance along are 1 in " + 66.ToString() + ", I smell a Rat." )
		{}
	}//End of class BadLuckArgumentException
	#endregion
}
