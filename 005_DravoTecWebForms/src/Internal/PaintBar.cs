using System;

namespace DravoTec.WebForms.Internal
{
	// repaint flags
	[Flags]
	public enum PaintBar
	{
		None				= 0,		// no extra flags, normal painting
		Normal				= 0x1,		// foreground painting
		Background			= 0x2,		// background painting
		Dispatch			= 0x4,		// dispatch message, 3d mouse over, state indicators
		FullBackground		= 0x8,		// paint background with full area, ignore bars
		Border				= 0x10,		// paint border
		UseBorder			= 0x20,		// paint with border
		/// <summary>
		/// Bit 0x40 is not assigned.
		/// </summary>
		FullBorder			= 0x80,		// paint border with full area
		Metafile			= 0x100,	// paint to metafile
		/// <summary>
		/// Set and reset around frame painting.
		/// </summary>
		PaintingFrame		= 0x200,	// true if currently painting a frame, enables/disables palette definition, NO_CLOCK - MUST BE SET/RESET when that is used
		IgnoreBars			= 0x400,	// ignores toolbars and legends when painting - useful for headers or printing
		ForceAntiAlias		= 0x800,	// force anti-aliasing (for exporter)
		Print				= 0x1000,	// printing mode, leaves headers clipped out
		PrintLike			= 0x2000, 	// like printing mode, enable shadows for printing
		Interactive			= 0x4000	// paint interactive elements 
	}
}
