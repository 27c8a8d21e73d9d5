namespace DravoTec.WebForms.Internal.Highlight
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Describes a highlight request: the mode, the resolver that decides each item's state, and
	/// the mouse button that started it.
	/// </summary>
	public class HighlightEventArgs : EventArgs
	{
		HighlightModes mode;
		IHighlightResolver resolver;
		MouseButtons mouseButton;

		public HighlightEventArgs()
		{}

		public HighlightEventArgs( HighlightModes mode )
		{
			this.mode = mode;
		}

		public HighlightModes Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		public IHighlightResolver Resolver
		{
			get { return resolver; }
			set { resolver = value; }
		}

		public MouseButtons MouseButton
		{
			get { return mouseButton; }
			set { mouseButton = value; }
		}
	}
}
