/*
 * The two event kinds, Url and UrlStatus, that IHighlightManager.GenerateEvent receives.
 */
namespace DravoTec.WebForms.Internal.Highlight {
	public enum HighlightEvent {
		Url, UrlStatus,
    };

}
