/*
 * Read-only license state: trial and expiry status, serial, message and days remaining.
 */
namespace DravoTec.WebForms.Internal
{
	public interface ILicense
	{
		bool Trial{get;}
		bool Expired{get;}
		string Extra{get;}
		string Serial{get;}
		string Message{get;}
		int DaysRemaining{get;}
	}
}
