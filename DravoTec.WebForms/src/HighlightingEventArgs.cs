using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	/// <summary>
	/// Provides data for highlighting events.
	/// </summary>
	public class HighlightingEventArgs: HitTestEventArgs
	{
		/// <summary>
		/// Set by handlers or the highlight system to carry the object describing what is
		/// highlighted.
		/// </summary>
		private IHighlightResolver highResolver;
		/// <summary>
		/// Constructor method.
		/// </summary> 
		/// <param name="hitElement"></param>
		public HighlightingEventArgs (DravoTec.WebForms.Internal.IHitTestElement hitElement) : base(hitElement)
		{
		}
		/// <summary>
		/// The highlight object
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public IHighlightResolver Resolver
		{
			get { return highResolver; }
			set { highResolver = value; }
		}
	}
}
