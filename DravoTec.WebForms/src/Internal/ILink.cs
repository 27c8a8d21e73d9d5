/*
 * Read-only link data: the target, the final URL, and the reload, empty and postback flags.
 */
namespace DravoTec.WebForms.Internal
{
	public interface ILink
	{
		string Target{get;}
		string FinalUrl{get;}
		bool Reload{get;}
		bool IsEmpty{get;}
		bool PostBack{get;}
	}
}
