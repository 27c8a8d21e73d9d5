using System.Drawing;
using DravoTec.WebForms.Adornments;

namespace DravoTec.WebForms.Internal
{
	/// <summary>
	/// Painting state passed by value; r, rClient, rAll and rMain are different areas of the paint
	/// region.
	/// </summary>
	public struct PaintInfo
	{
		public IGraphicsEx gx;					// graphics
		public System.Drawing.Rectangle r;		// paint area, currently inner bounds
		public Rectangle rClient;				// paint area
		public Rectangle rAll;					// paint area, no border
		public Rectangle rMain;					// paint area, no toolbar/menu/logo
		public IAdornment adornment;			// currently set adornment
		public IAdornment adornmentBack;		// background adornment
		public AdornmentInfo adornmentInfo;		// currently set adornment attribute info
		/// <summary>
		/// Flags that choose which parts of this paint pass run.
		/// </summary>
		public PaintBar paintBar;
	}
}
