/*
 * Combinable bit flags for painting a mark, each value a distinct power of two.
 */
using System;

namespace DravoTec.WebForms.Internal {
	/// <summary>
	/// Flags can be OR-ed together, for example NewBrush | NewPen = 0x0018.
	/// </summary>
	[Flags]
	public enum PaintMarkFlags {
		InBetween			= 0x0001,
		UseXData			= 0x0002,
		NoHighlightAttr		= 0x0004,
		NewBrush			= 0x0008,
		NewPen				= 0x0010,
		HighlightSeries		= 0x0020,
		HighlightPoint		= 0x0040,
		HighlightMarker		= 0x0080,
		// No flag.
		kNone = 0,
	};
}
