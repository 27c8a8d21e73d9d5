/*
 * Scale-state bits, each a single bit from 0x0020 to 0x4000, combined with bitwise OR.
 */
using System;
namespace DravoTec.WebForms.Internal {
	[Flags]
	public enum ScaleFlags {
		EvenSpacing				= 0x0020,
		Print					= 0x0040,
		Floor					= 0x0080,
		AutoLoaded				= 0x0400,
		PersLoading				= 0x0800,				
		IgnoreInvalDraw			= 0x1000,
		InvalidGallery			= 0x2000,
		// Set while tooltip hints are computed.
		CalcTipHint = 0x4000,
	};
}
