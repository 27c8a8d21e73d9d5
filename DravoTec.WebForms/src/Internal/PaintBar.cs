using System;

namespace DravoTec.WebForms.Internal
{
	// repaint flags
	[Flags]
	public enum PaintBar : long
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
		Interactive			= 0x4000, // paint interactive elements
		// Names the chart code uses for these passes.
		Printer = Print,
		Printing = Print,
		ModeNormal = Normal,
		Data = 0x40,
		ActiveElement = 0x8000,
		BackgroundDone = 0x10000,
		BarArea = 0x20000,
		BorderBackground = 0x40000,
		Client = 0x80000,
		ControlGraphics = 0x100000,
		DontRecalcLayout = 0x200000,
		Export = 0x400000,
		ForceBorder = 0x800000,
		FrameClient = 0x1000000,
		// An image for a page is painted whole: content, background and border.
		HTML = Normal | Background | Border,
		Inside = 0x4000000,
		ModeUnknown = 0x8000000,
		NoAutoBorder = 0x10000000,
		NoBars = 0x20000000,
		Punched = 0x40000000,
		Recalc = 0x80000000L,
		Screen = 0x100000000L,
		TopLevelOnly = 0x200000000L,
		Group = 0x400000000L,
 
	}
}
