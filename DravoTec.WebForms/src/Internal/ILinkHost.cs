/*
 * Builds link URLs for a host: cross-page and postback URLs, macro expansion against an owning UI
 * object, and resolution of relative URLs.
 */
namespace DravoTec.WebForms.Internal
{
	public interface ILinkHost
	{
		bool HasUrls{get;set;}
		string GetCrossPostUrl(string url, string postbackParams);
		string GetPostBackUrl(string postbackParams, bool forceCallback);
		string ExpandMacros(string url, IUIObject owner);
		string ResolveUrl(string relativeUrl);
		int GetExtensionIndex(object extension);
	}
}
